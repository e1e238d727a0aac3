/*
 * Wizard page that checks Elasticsearch install prerequisites and decides where the wizard goes
 * next. IsValid runs its checks in a fixed order: a JDK path is set, bin\java.exe exists under it,
 * a HEAD request for the download archive of the chosen version returns OK, and the versioned
 * install folder does not exist yet. The first check that fails writes a message to ErrorMessage
 * and returns false. GetNextPage and the skip handler both branch on the shared
 * InstallContext.SkippedSql flag. When SQL was skipped they go to CreateSite, and otherwise to
 * SiteConfiguration.
 */
namespace EldeMex
{
    using System.Net;
    using System.Windows;

    /// <summary>Interaction logic for ElasticSearchConfiguration.xaml</summary>
    public partial class ElasticSearchConfiguration
    {
        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="ElasticSearchConfiguration" /> class.</summary>
        /// <param name="mainWindow">The MainWindow.</param>
        public ElasticSearchConfiguration(MainWindow mainWindow)
            : base(mainWindow)
        {
            this.InitializeComponent();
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
            // If the SQL step was skipped, SiteConfiguration is bypassed and the flow goes
            // straight to site creation.
            if (this.MainWindow.InstallContext.SkippedSql)
            {
                return new CreateSite(this.MainWindow);
            }

            return new SiteConfiguration(this.MainWindow);
        }

        /// <summary>
        /// Back always leads to the SQL Server page, whether or not that step was skipped.
        /// </summary>
        public override UserControlBase GetPrevPage()
        {
            return new SqlServerPage(this.MainWindow);
        }

        private void ButtonSkip_OnClick(object sender, RoutedEventArgs e)
        {
            // The skip is recorded in the shared context before navigating, so later pages can see
            // it. NavigateTo is called directly here instead of going through IsValid.
            this.MainWindow.InstallContext.SkippedElasticSearch = true;

            if (this.MainWindow.InstallContext.SkippedSql)
            {
                this.MainWindow.NavigateTo(new CreateSite(this.MainWindow));
            }
            else
            {
                this.MainWindow.NavigateTo(new SiteConfiguration(this.MainWindow));
            }
        }

        /// <summary>Returns a value indicating whether the current UserControl form is valid.</summary>
        /// <returns>A value indicating whether the current UserControl form is valid.</returns>
        public override bool IsValid()
        {
            if (string.IsNullOrEmpty(this.MainWindow.InstallContext.JdkPath))
            {
                this.ErrorMessage.Text = "Jdk Path is required for installing Elasticsearch.";
                return false;
            }

            // For example, a JdkPath of C:\Java\jdk8 gives C:\Java\jdk8\bin\java.exe.
            var testPath = System.IO.Path.Combine(this.MainWindow.InstallContext.JdkPath, "bin\\java.exe");
            if (!System.IO.File.Exists(testPath))
            {
                this.ErrorMessage.Text = "Jdk Path does not appear to be valid. Java.exe was not found at " + testPath;
                return false;
            }

            // The archive counts as available only if the request completes with status OK. A
            // WebException, which also covers connection failures and error statuses, marks it
            // unavailable.
            var exists = true;
            try
            {
                var request = WebRequest.Create("https://artifacts.elastic.co/downloads/elasticsearch/elasticsearch-" + this.MainWindow.InstallContext.ElasticSearchVersion + ".zip") as HttpWebRequest;
                // HEAD fetches only the headers, so the archive is not downloaded just to confirm
                // it exists.
                request.Method = "HEAD";
                var response = request.GetResponse() as HttpWebResponse;

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    exists = false;
                }
                // Exceptions other than WebException are not caught here and propagate to the
                // caller.
                response.Close();
            }
            catch (WebException)
            {
                exists = false;
            }

            if (!exists)
            {
                this.ErrorMessage.Text = "This does not appear to be a valid Elasticsearch version.";
                return false;
            }

            // For example, a location of D:\es and version 7.10.0 are tested as
            // D:\es\elasticsearch-7.10.0.
            if (System.IO.Directory.Exists(System.IO.Path.Combine(this.MainWindow.InstallContext.ElasticSearchInstallationLocation, "elasticsearch-" + this.MainWindow.InstallContext.ElasticSearchVersion)))
            {
                this.ErrorMessage.Text = "The Elasticsearch Installation Location already exists. If you have previously installed Elasticsearch you can skip this step.";
                return false;
            }

            return true;
        }
        #endregion
    }
}
