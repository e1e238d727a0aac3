namespace EldeMex
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for SiteConfiguration.xaml
    /// </summary>
    public partial class SiteConfiguration
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SiteConfiguration"/> class.
        /// </summary>
        /// <param name="mainWindow">The MainWindow.</param>
        public SiteConfiguration(MainWindow mainWindow)
            : base(mainWindow)
        {
            this.InitializeComponent();

            // Each navigation builds a new page instance, so earlier choices are restored from the
            // shared InstallContext.
            this.SampleData.IsChecked = this.MainWindow.InstallContext.IncludeSampleData;

            // PasswordBox.Password cannot be data-bound, so it is copied to and from the context
            // by hand.
            this.PasswordSecure.Password = this.MainWindow.InstallContext.AdminPassword;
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
            return new CreateSite(this.MainWindow);
        }

        /// <summary>
        /// Returns a value indicating whether the current UserControl form is valid.
        /// </summary>
        /// <returns>
        /// A value indicating whether the current UserControl form is valid.
        /// </returns>
        public override bool IsValid()
        {
            this.ErrorMessage.Content = "";
            if (string.IsNullOrEmpty(this.MainWindow.InstallContext.AdminUser))
            {
                this.ErrorMessage.Content = "Admin Username is required.";
                return false;
            }

            // While the plain TextBox is shown, its binding already keeps AdminPassword current.
            // Reading the hidden PasswordBox then would overwrite edits made in the visible box.
            if (!this.PasswordText.IsVisible)
            {
                this.MainWindow.InstallContext.AdminPassword = this.PasswordSecure.Password;
            }

            if (string.IsNullOrEmpty(this.MainWindow.InstallContext.AdminPassword))
            {
                this.ErrorMessage.Content = "Admin Password is required.";
                return false;
            }

            return true;
        }


        public override UserControlBase GetPrevPage()
        {
            return new ElasticSearchConfiguration(this.MainWindow);
        }

        private void SampleData_OnClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, and comparing to true maps null to false.
            this.MainWindow.InstallContext.IncludeSampleData = this.SampleData.IsChecked == true;
        }

        private void ShowPasswordCharsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.PasswordSecure.Visibility = Visibility.Collapsed;
            this.PasswordText.Visibility = Visibility.Visible;
            // The typed password is copied into the context before the TextBox is shown, so its
            // binding displays the same value.
            this.MainWindow.InstallContext.AdminPassword = this.PasswordSecure.Password;

            this.PasswordText.Focus();
        }

        private void ShowPasswordCharsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.PasswordText.Visibility = Visibility.Collapsed;
            this.PasswordSecure.Visibility = Visibility.Visible;
            // Edits made in the visible TextBox reached the context through its binding and are
            // pushed back into the PasswordBox here.
            this.PasswordSecure.Password = this.MainWindow.InstallContext.AdminPassword;

            this.PasswordSecure.Focus();
        }
        #endregion
    }
}
