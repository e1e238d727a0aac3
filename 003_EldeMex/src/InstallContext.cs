/*
 * Holds the answers gathered by the installer's pages in one shared object and turns the SQL
 * answers into a connection string. Only SqlIntegratedAuthentication, AdminPassword,
 * InstallLocation and PrebuiltSolution raise PropertyChanged, so data-bound controls refresh when
 * those change in code; the other properties are plain auto-properties. The constructor and
 * initializers give defaults for the install location, the search server location and URL, and the
 * prebuilt flag.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace EldeMex
{
    public class InstallContext : INotifyPropertyChanged
    {
        private string installLocation;
        /// <summary>
        /// Null means no choice has been made yet; BuildConnectionString treats it the same as
        /// false.
        /// </summary>
        private bool? sqlIntegratedAuthentication;
        private string adminPassword;

        public string HeaderVersion
        {
            get { return "Commerce " + Assembly.GetExecutingAssembly().GetName().Version.ToString(3); }
        }

        public InstallContext()
        {
            // Assigned through the property, so PropertyChanged is raised; the default folder ends
            // with the same three-part version, for example "-2.1.4".
            InstallLocation = @"C:\Projects\CalraRix-" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }

        public string IisSiteName { get; set; }
        public string IisSiteUrl { get; set; }
        public bool SkippedIis { get; set; }

        public string SqlServerName { get; set; }
        public bool? SqlIntegratedAuthentication
        {
            get
            {
                return sqlIntegratedAuthentication;
            }
            set
            {
                sqlIntegratedAuthentication = value;
                OnPropertyChanged();
            }
        }
        public string SqlUserName { get; set; }
        public string SqlPassword { get; set; }
        public string SqlDatabaseName { get; set; }
        public bool SkippedSql { get; set; }

        public bool IncludeSampleData { get; set; }

        public string ElasticSearchInstallationLocation { get; set; } = @"C:\Program Files\elasticsearch";
        public string ElasticSearchUrl { get; set; } = @"http://localhost:9201";
        public bool SkippedElasticSearch { get; set; }

        public string JdkPath { get; set; }
        public string ElasticSearchVersion { get; set; }

        public string AdminUser { get; set; }
        public string AdminPassword
        {
            get
            {
                return adminPassword;
            }
            set
            {
                adminPassword = value;
                OnPropertyChanged();
            }
        }

        public string InstallLocation
        {
            get {
                return installLocation;
            }
            set
            {
                installLocation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to true; the field is set directly, so no change event fires at construction.
        /// </summary>
        private bool prebuiltSolution = true;
        public bool PrebuiltSolution
        {
            get {
                return prebuiltSolution;
            }
            set
            {
                prebuiltSolution = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name, so each setter raises the
            // event for itself without a string literal.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string BuildConnectionString()
        {
            // False and null both use a SQL login. Server "db01", user "sa", password "x" give
            // "Server=db01;User Id=sa;Password=x;"; a value holding ';' or a quote is quoted. No
            // database is named, so the login's default applies.
            var authorizationInfo = SqlIntegratedAuthentication == true ? "Integrated Security=true" : KeyValue("User Id", SqlUserName) + ";" + KeyValue("Password", SqlPassword);
            return KeyValue("Server", SqlServerName) + ";" + authorizationInfo + ";";
        }

        private static string KeyValue(string keyword, string value)
        {
            var builder = new StringBuilder();
            // AppendKeyValuePair writes the keyword, '=' and the value, quoting the value when it
            // holds characters that would break parsing.
            DbConnectionStringBuilder.AppendKeyValuePair(builder, keyword, value);
            return builder.ToString();
        }
    }
}
