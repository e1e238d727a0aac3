/*
 * Wizard page that collects SQL Server connection settings and tests them on a BackgroundWorker,
 * so the UI thread is not blocked by the connection attempt. The test button and IsValid both
 * validate the inputs and then start the same worker. The worker's boolean argument says whether
 * to also check if the named database already exists. The worker records its outcome in
 * SqlConnectionException and DatabaseExists, and the completion handler reads them to show an
 * error or the check icon. When IsValid set AdvanceToNextStep, the completion handler also
 * navigates on. For that reason IsValid returns false even when the inputs are good, and
 * navigation happens only after the worker finishes.
 */
namespace EldeMex
{
    using System;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Threading;
    using System.Windows;


    /// <summary>
    /// Interaction logic for SqlServerPage.xaml
    /// </summary>
    public partial class SqlServerPage
    {
        #region Fields

        /// <summary>
        /// One worker is shared by the test button and IsValid. RunWorkerAsync throws if the worker
        /// is already busy, so the button is disabled during a run and IsValid checks IsBusy first.
        /// </summary>
        private readonly BackgroundWorker sqlWorker = new BackgroundWorker();

        /// <summary>
        /// Written on the worker thread and read in the completion handler. Null means the last
        /// attempt connected without error.
        /// </summary>
        private Exception SqlConnectionException;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerPage"/> class.
        /// </summary>
        /// <param name="mainWindow">The MainWindow.</param>
        public SqlServerPage(MainWindow mainWindow)
            : base(mainWindow)
        {
            this.InitializeComponent();

            // PasswordBox.Password cannot be data-bound, so it is copied in from the shared
            // context by hand.
            this.PasswordSecure.Password = this.MainWindow.InstallContext.SqlPassword;

            this.sqlWorker.DoWork += this.SqlWorkerOnDoWork;
            this.sqlWorker.RunWorkerCompleted += this.SqlWorkerOnRunWorkerCompleted;

            // A null value means no authentication type has been chosen yet. Both radio buttons
            // then stay unchecked, and ValidateConnectionProperties reports the missing choice.
            if (this.MainWindow.InstallContext.SqlIntegratedAuthentication.HasValue)
            {
                if (this.MainWindow.InstallContext.SqlIntegratedAuthentication.Value)
                {
                    this.IntegratedSecurity.IsChecked = true;
                }
                else
                {
                    this.SqlServerAuthentication.IsChecked = true;
                }
            }
        }
        #endregion

        #region Public Properties

        /// <summary>Gets or sets a value indicating whether the installer should advance to the next step after checking sql.</summary>
        public bool AdvanceToNextStep { get; set; }

        /// <summary>Gets a value indicating whether the database already exists.</summary>
        public bool DatabaseExists { get; set; }
        #endregion

        #region Public Methods and Operators

        /// <summary>Returns the next UserControl to display.</summary>
        /// <returns>The next UserControl to display.</returns>
        public override UserControlBase GetNextPage()
        {
            return new ElasticSearchConfiguration(this.MainWindow);
        }

        public override UserControlBase GetPrevPage()
        {
            return new IisPage(this.MainWindow);
        }

        private void ButtonSkip_OnClick(object sender, RoutedEventArgs e)
        {
            this.MainWindow.InstallContext.SkippedSql = true;

            // Skipping navigates directly, without validating or testing the connection.
            this.MainWindow.NavigateTo(new ElasticSearchConfiguration(this.MainWindow));
        }

        private void ButtonTestConnection_OnClick(object sender, RoutedEventArgs e)
        {
            // Cleared so that a test run only reports its result and never navigates.
            this.AdvanceToNextStep = false;
            if (this.ValidateConnectionProperties())
            {
                this.TestConnectionButton.IsEnabled = false;
                this.LoadingIcon.Visibility = Visibility.Visible;
                this.CheckIcon.Visibility = Visibility.Hidden;

                // Passing false makes the worker only open a connection, without querying for the
                // database name.
                this.sqlWorker.RunWorkerAsync(false);
            }
        }

        private void ButtonIntegratedSecurity_OnClick(object sender, RoutedEventArgs e)
        {
            // Changing the authentication type makes any earlier successful test stale, so the
            // check icon is hidden.
            if ((sender as System.Windows.Controls.RadioButton).IsChecked.Value)
            {
                this.MainWindow.InstallContext.SqlIntegratedAuthentication = true;
                this.CheckIcon.Visibility = Visibility.Hidden;
            }
        }

        private void ButtonSqlServerAuthentication_OnClick(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.RadioButton).IsChecked.Value)
            {
                this.MainWindow.InstallContext.SqlIntegratedAuthentication = false;
                this.CheckIcon.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// These checks are shared by the test button and IsValid. For example, SQL authentication
        /// with an empty password stops at "Password is required."
        /// </summary>
        private bool ValidateConnectionProperties()
        {
            this.ErrorMessage.Text = "";
            if (string.IsNullOrEmpty(this.MainWindow.InstallContext.SqlServerName))
            {
                this.ErrorMessage.Text = "Sql Server is required.";
                return false;
            }

            if (!this.MainWindow.InstallContext.SqlIntegratedAuthentication.HasValue)
            {
                this.ErrorMessage.Text = "Authentication Type is required.";
                return false;
            }

            // A user name and password are required only for SQL Server authentication.
            if (this.MainWindow.InstallContext.SqlIntegratedAuthentication.Value == false)
            {
                if (string.IsNullOrEmpty(this.MainWindow.InstallContext.SqlUserName))
                {
                    this.ErrorMessage.Text = "User Name is required.";
                    return false;
                }

                if (string.IsNullOrEmpty(this.MainWindow.InstallContext.SqlPassword))
                {
                    this.ErrorMessage.Text = "Password is required.";
                    return false;
                }
            }

            return true;
        }

        /// <summary>Returns a value indicating whether the current UserControl form is valid.</summary>
        /// <returns>A value indicating whether the current UserControl form is valid.</returns>
        public override bool IsValid()
        {
            // Pauses the calling thread for one second before checking whether a test is still
            // running.
            Thread.Sleep(1000);

            // While a test is running, advancing is refused; this also avoids a second
            // RunWorkerAsync on the busy worker.
            if (this.sqlWorker.IsBusy)
            {
                return false;
            }

            if (!this.ValidateConnectionProperties())
            {
                return false;
            }

            if (string.IsNullOrEmpty(this.MainWindow.InstallContext.SqlDatabaseName))
            {
                this.ErrorMessage.Text = "Database Name is required.";
                return false;
            }

            // The completion handler reads this flag to decide whether to navigate after a
            // successful check.
            this.AdvanceToNextStep = true;

            this.TestConnectionButton.IsEnabled = false;
            this.LoadingIcon.Visibility = Visibility.Visible;
            this.CheckIcon.Visibility = Visibility.Hidden;

            this.sqlWorker.RunWorkerAsync(true);

            // Navigation happens later in SqlWorkerOnRunWorkerCompleted, once the connection and
            // the name check succeed.
            return false;
        }

        /// <summary>
        /// Runs on the thread that started the worker, which is the UI thread here, so it can
        /// update the controls directly.
        /// </summary>
        private void SqlWorkerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            if (this.SqlConnectionException != null)
            {
                this.ErrorMessage.Text = "Error connecting: " + this.SqlConnectionException.Message;
            }
            else
            {
                this.ErrorMessage.Text = "";
                this.CheckIcon.Visibility = Visibility.Visible;
            }

            // An existing database replaces the success text and blocks navigation, even though
            // the check icon may already be visible.
            if (this.DatabaseExists)
            {
                this.ErrorMessage.Text = "A database with this name already exists.";
            }
            else if (this.AdvanceToNextStep && this.SqlConnectionException == null)
            {
                // SQL is now configured, so the skip flag is cleared. ElasticSearchConfiguration
                // then routes to SiteConfiguration.
                this.MainWindow.InstallContext.SkippedSql = false;
                this.MainWindow.NavigateTo(this.GetNextPage());
            }
        
            // The button is re-enabled and the spinner hidden whatever the outcome.
            this.TestConnectionButton.IsEnabled = true;
            this.LoadingIcon.Visibility = Visibility.Hidden;
        }

        private void SqlWorkerOnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // True when the run was started by IsValid, false when started by the test button.
            var checkOnly = (bool)doWorkEventArgs.Argument;
            // Reset first so a result from an earlier run cannot block this one.
            this.DatabaseExists = false;
            using (var sqlConnection = new SqlConnection(this.MainWindow.InstallContext.BuildConnectionString()))
            {
                try
                {
                    sqlConnection.Open();

                    // The existence check runs only for IsValid runs that have a database name.
                    if (checkOnly && !string.IsNullOrEmpty(this.MainWindow.InstallContext.SqlDatabaseName))
                    {
                        // The name is passed as a parameter rather than concatenated into the SQL
                        // text.
                        var checkSql = "SELECT COUNT(*) FROM master.dbo.sysdatabases WHERE name = @databaseName";

                        var cmd = sqlConnection.CreateCommand();
                        cmd.CommandText = checkSql;
                        cmd.Parameters.AddWithValue("databaseName", this.MainWindow.InstallContext.SqlDatabaseName);

                        // COUNT(*) comes back as an int, so the cast matches the scalar type.
                        var count = (int)cmd.ExecuteScalar();
                        this.DatabaseExists = count == 1;
                    }

                    // Clears any error left over from a previous attempt.
                    this.SqlConnectionException = null;
                }
                catch (Exception ex)
                {
                    // Every failure, including a failure to open the connection, is stored rather
                    // than rethrown. The worker therefore completes normally, and the handler
                    // reports the failure.
                    this.SqlConnectionException = ex;
                }
            }
        }

        /// <summary>
        /// Any edit to a connection field makes the earlier test result stale.
        /// </summary>
        private void TextBoxBase_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.CheckIcon.Visibility = Visibility.Hidden;
        }

        private void PasswordBoxBase_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Keeps the context in sync by hand, because the password box is not bound.
            this.MainWindow.InstallContext.SqlPassword = this.PasswordSecure.Password;
            this.CheckIcon.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
