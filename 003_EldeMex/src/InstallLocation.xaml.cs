namespace EldeMex
{
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>Interaction logic for InstallLocation.xaml</summary>
    public partial class InstallLocation
    {
        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="InstallLocation" /> class.</summary>
        /// <param name="mainWindow">The MainWindow.</param>
        public InstallLocation(MainWindow mainWindow)
            : base(mainWindow)
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Methods and Operators

        private void ButtonChange_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    this.MainWindow.InstallContext.InstallLocation = dialog.SelectedPath;
                }
            }
        }

        /// <summary>Returns the next UserControl to display.</summary>
        /// <returns>The next UserControl to display.</returns>
        public override UserControlBase GetNextPage()
        {
            return new IisPage(this.MainWindow);
        }

        /// <summary>Returns a value indicating whether the current UserControl form is valid.</summary>
        /// <returns>A value indicating whether the current UserControl form is valid.</returns>
        public override bool IsValid()
        {
            // Clears an earlier message so a path that is now valid shows none.
            this.ErrorMessage.Content = null;
            var value = this.MainWindow.InstallContext.InstallLocation;
            try
            {
                // A relative path would depend on the working directory, and null is not rooted,
                // so both are rejected. IsPathRooted throws on illegal path characters, hence the
                // catch.
                if (!Path.IsPathRooted(value))
                {
                    this.ErrorMessage.Content = "The selected directory is not valid.";
                    return false;
                }
            }
            catch
            {
                this.ErrorMessage.Content = "The selected directory is not valid.";
                return false;
            }

            var directory = new DirectoryInfo(value);
            // A folder that does not exist yet is accepted. Only an existing folder with any file
            // or subfolder is refused.
            if (directory.Exists)
            {
                var hasContents = directory.GetFiles().Any() || directory.GetDirectories().Any();
                if (hasContents)
                {
                    this.ErrorMessage.Content = "The selected directory is not empty.";
                    return false;
                }
            }

            return true;
        }

        public override UserControlBase GetPrevPage()
        {
            return new Welcome(this.MainWindow);
        }
        #endregion
    }
}
