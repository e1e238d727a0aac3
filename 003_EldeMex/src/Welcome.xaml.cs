namespace EldeMex
{
    using System;

    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Welcome"/> class.
        /// </summary>
        /// <param name="mainWindow">The MainWindow.</param>
        public Welcome(MainWindow mainWindow)
            : base(mainWindow)
        {
            this.InitializeComponent();

            this.WelcomeHeader.Content = "CalraRix SDK Setup";
            this.WelcomeText.Text = "Setup will guide you through installing the CalraRix SDK.\r\n\r\n"
                                    + "Click Next to get started.";

            if (mainWindow.IsCloudInstaller)
            {
                // The cloud installer removes " SDK" together with its leading space, e.g. "X SDK
                // Setup" becomes "X Setup".
                this.WelcomeHeader.Content = this.WelcomeHeader.Content.ToString().Replace(" SDK", "");
                this.WelcomeText.Text = this.WelcomeText.Text.Replace(" SDK", "");
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns the next UserControl to display.
        /// </summary>
        /// <returns>
        /// The next UserControl to display.
        /// </returns>
        public override UserControlBase GetNextPage()
        {
            if (!this.MainWindow.IsCloudInstaller)
            {   
                return new InstallLocation(this.MainWindow);
            }

            // The cloud installer skips the install-location page. An InstallLocation is built
            // only to ask for its next page, so its IsValid never runs.
            return new InstallLocation(this.MainWindow).GetNextPage();
        }

        /// <summary>
        /// Returns a value indicating whether the current UserControl form is valid.
        /// </summary>
        /// <returns>
        /// A value indicating whether the current UserControl form is valid.
        /// </returns>
        public override bool IsValid()
        {
            return true;
        }

        public override UserControlBase GetPrevPage()
        {
            // Null marks the first page, which has no Back target.
            return null;
        }
        #endregion
    }
}
