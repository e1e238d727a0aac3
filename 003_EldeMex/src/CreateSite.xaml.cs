/*
 * Runs the install steps of a setup wizard page and reports their progress in the window. IsValid
 * starts a BackgroundWorker that runs the steps in order: copy the files and patch their config,
 * create the IIS site, create the database and its users, install Elasticsearch as a Windows
 * service, then build the solution. Each step raises its own Working flag while it runs and its
 * Complete flag when it ends. On failure a step stores its exception in SetupException, and the
 * worker stops. A DispatcherTimer on the UI thread reads those flags every 100 ms to update the
 * icons, and it shows the exception dialog when SetupException is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Security;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Web.Helpers;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using ExceptionViewerDemo;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;
using Microsoft.Web.Administration;
using System.Text.RegularExpressions;

namespace EldeMex
{
    /// <summary>
    /// Interaction logic for CreateSite.xaml
    /// </summary>
    public partial class CreateSite
    {

        /// <summary>
        /// Runs BackgroundWorkerOnDoWork off the UI thread, so the steps can block on downloads,
        /// SQL and child processes. The UI learns of their progress only through the flag
        /// properties below.
        /// </summary>
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private readonly Regex identityRegex = new Regex(@"(.*""https?://).*\.local\.com(/.*"".*)");
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so ProgressTimerOnTick can set control
        /// properties that the worker thread may not touch.
        /// </summary>
        private readonly DispatcherTimer progressTimer = new DispatcherTimer();

        /// <summary>
        /// In cloud mode the copy-files row is hidden, and its icons are never updated afterwards.
        /// Steps the user chose to skip are struck through rather than hidden, so every row of the
        /// list still shows.
        /// </summary>
        public CreateSite(MainWindow mainWindow) : base(mainWindow)
        {
            InitializeComponent();

            if (MainWindow.IsCloudInstaller)
            {
                CopyFilesText.Visibility = Visibility.Hidden;
                CopyFilesLoadingIcon.Visibility = Visibility.Hidden;
                CopyFilesCheckIcon.Visibility = Visibility.Hidden;
            }

            backgroundWorker.DoWork += BackgroundWorkerOnDoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorkerOnRunWorkerCompleted;

            progressTimer.Interval = TimeSpan.FromMilliseconds(100);
            progressTimer.Tick += ProgressTimerOnTick;

            // Without an IIS site there is nothing to open, so the browse-site button is
            // collapsed.
            if (MainWindow.InstallContext.SkippedIis)
            {
                SetupIIS.TextDecorations.Add(TextDecorations.Strikethrough);
                BrowseSite.Visibility = Visibility.Collapsed;
            }
            else
            {
                BrowseSite.Visibility = Visibility.Visible;
            }

            if (MainWindow.InstallContext.SkippedSql)
            {
                SetupSql.TextDecorations.Add(TextDecorations.Strikethrough);
            }

            if (MainWindow.InstallContext.SkippedElasticSearch)
            {
                SetupElasticSearch.TextDecorations.Add(TextDecorations.Strikethrough);
            }

            FinishedText.Text = "Setup has completed successfully.";
            // A solution that is not prebuilt has its bin folder and generated scripts removed by
            // CleanOutCompiledFiles, so the site needs compiling before it can be browsed.
            if (!MainWindow.InstallContext.PrebuiltSolution)
            {
                NoteText.Text = "*Note that you will need to compile the solution before browsing the site.";
            }
        }

        /// <summary>
        /// Labels the wizard's Next button. Pressing it calls IsValid, which starts the install.
        /// </summary>
        public override string NextText
        {
            get { return "Install"; }
        }

        /// <summary>
        /// Root folder for FindReleasePath. When it is null or empty, release paths resolve against
        /// the current working directory.
        /// </summary>
        public string ReleaseLocation { get; set; }

        /// <summary>
        /// Each step has a pair of flags. Working is true while the step runs, and Complete is set
        /// once it succeeds. The worker thread writes them and the timer only reads them.
        /// </summary>
        public bool CreateDirectoryAndFilesWorking { get; set; }
        public bool CreateDirectoryAndFilesComplete { get; set; }
        public bool SetupIISWorking { get; set; }
        public bool SetupIISComplete { get; set; }
        public bool SetupDatabaseWorking { get; set; }
        public bool SetupDatabaseComplete { get; set; }
        public bool SetupElasticSearchWorking { get; set; }
        public bool SetupElasticSearchComplete { get; set; }
        /// <summary>
        /// Holds the failure of whichever step threw; a failing step also returns false, so the
        /// worker stops there. Once it is non-null, the timer stops and shows the error, and the
        /// finished panel stays hidden.
        /// </summary>
        public Exception SetupException { get; set; }

        /// <summary>
        /// Opens install.log in the current working directory, appends one tab-separated line
        /// (date, time, source, message) and closes it again, so each entry is on disk as soon as
        /// the call returns.
        /// </summary>
        private void LogMessage(string message, string source)
        {
            using (var file = File.AppendText("install.log"))
            {
                file.WriteLine(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "\t" + source + "\t" + message);
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns, whether the steps succeeded or one of them
        /// stopped the run. The finished panel appears only when no step stored an exception;
        /// otherwise the timer's error dialog is what the user sees.
        /// </summary>
        private void BackgroundWorkerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            if (SetupException == null)
            {
                FinishedGrid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Copies each step's flags to its loading and check icons on every tick. The copy-files
        /// icons are left alone in cloud mode, because the constructor hid them.
        /// </summary>
        private void ProgressTimerOnTick(object sender, EventArgs eventArgs)
        {
            if (!MainWindow.IsCloudInstaller)
            {
                CopyFilesLoadingIcon.Visibility = CreateDirectoryAndFilesWorking ? Visibility.Visible : Visibility.Hidden;
                CopyFilesCheckIcon.Visibility = CreateDirectoryAndFilesComplete ? Visibility.Visible : Visibility.Hidden;
            }
            SetupIISLoadingIcon.Visibility = SetupIISWorking ? Visibility.Visible : Visibility.Hidden;
            SetupIISCheckIcon.Visibility = SetupIISComplete ? Visibility.Visible : Visibility.Hidden;
            SetupDatabaseLoadingIcon.Visibility = SetupDatabaseWorking ? Visibility.Visible : Visibility.Hidden;
            SetupDatabaseCheckIcon.Visibility = SetupDatabaseComplete ? Visibility.Visible : Visibility.Hidden;
            SetupElasticSearchLoadingIcon.Visibility = SetupElasticSearchWorking ? Visibility.Visible : Visibility.Hidden;
            SetupElasticSearchCheckIcon.Visibility = SetupElasticSearchComplete ? Visibility.Visible : Visibility.Hidden;

            // The timer is disabled before ShowDialog. The modal dialog runs its own message loop,
            // so a live timer would keep ticking and open one more dialog every 100 ms.
            if (SetupException != null)
            {
                LogMessage($"There was an exception thrown. Type: {SetupException.GetType().Name} Message: {SetupException.Message} Stack Trace: {SetupException.StackTrace}", "ProgressTimerOnTick");
                progressTimer.IsEnabled = false;

                try
                {
                    var exceptionViewer = new ExceptionViewer("An unexpected error occurred in the application.", SetupException, MainWindow);
                    exceptionViewer.ShowDialog();
                }
                catch (Exception e)
                {
                    LogMessage($"There was an exception thrown. Type: {e.GetType().Name} Message: {e.Message} Stack Trace: {e.StackTrace}", "ExceptionViewer");
                    // The exception is logged before being rethrown, so install.log still records
                    // it if it ends the application.
                    throw;
                }
            }
        }

        /// <summary>
        /// The steps run in a fixed order, and each one returns false on failure, which ends the
        /// run at that point. The file step always runs, because the later steps read the config
        /// files it writes. Skipped steps are bypassed without their flags being set.
        /// </summary>
        private void BackgroundWorkerOnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            LogMessage("About to check Creating Files", "Installing SDK");
            if (!CreateDirectoryAndFiles()) { return; }
            LogMessage("About to check Create IIS", "Installing SDK");
            if (!MainWindow.InstallContext.SkippedIis)
            {
                if (!CreateIis()) { return; }
            }
            LogMessage("About to check Setup Database", "Installing SDK");
            if (!MainWindow.InstallContext.SkippedSql)
            {
                if (!SetupDatabase()) { return; }
            }
            LogMessage("About to check Setup ElasticSearch", "Installing SDK");
            if (!MainWindow.InstallContext.SkippedElasticSearch)
            {
                if (!SetupElasticSearchFunction()) { return; }
            }
            // The build is reached only after every step that was not skipped has succeeded.
            RunMsBuild();
        }

        /// <summary>
        /// Builds the solution at the install location with its Build target and
        /// Configuration=Debug. Any exception is caught and ignored, so a failed build never sets
        /// SetupException, and the finished panel still appears.
        /// </summary>
        private void RunMsBuild()
        {
            try
            {
                var solutionLocation = Path.Combine(MainWindow.InstallContext.InstallLocation, "CalraRix.sln");
                var projectCollection = new ProjectCollection();
                var properties = new Dictionary<string, string>
            {
                { "Configuration", "Debug" }
            };

                var buildRequest = new BuildRequestData(solutionLocation, properties, null, new[] {"Build"}, null);
                // The BuildResult returned here is not inspected, so a build that reports errors
                // without throwing still counts as done.
                BuildManager.DefaultBuildManager.Build(new BuildParameters(projectCollection), buildRequest);
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// The next page is a new instance of this same page.
        /// </summary>
        public override UserControlBase GetNextPage()
        {
            return new CreateSite(MainWindow);
        }

        /// <summary>
        /// When SQL was skipped, Back goes to the Elasticsearch page; otherwise it goes to the site
        /// configuration page.
        /// </summary>
        public override UserControlBase GetPrevPage()
        {
            if (MainWindow.InstallContext.SkippedSql)
            {
                return new ElasticSearchConfiguration(MainWindow);
            }
            return new SiteConfiguration(MainWindow);
        }

        /// <summary>
        /// Used to start the install, not to validate it. Returning false keeps the wizard on this
        /// page. Hiding Next and Back stops a second press, which would make RunWorkerAsync throw
        /// while the worker is busy.
        /// </summary>
        public override bool IsValid()
        {
            progressTimer.IsEnabled = true;
            backgroundWorker.RunWorkerAsync();
            MainWindow.NextButton.Visibility = Visibility.Collapsed;
            MainWindow.BackButton.Visibility = Visibility.Collapsed;
            return false;
        }

        /// <summary>
        /// Copies the release source unless this is the cloud installer, then patches web.config
        /// and appSettings.config. The appSettings step must run before CreatePfxFile, because it
        /// may first create the file from its default copy, and CreatePfxFile then writes the
        /// certificate password into it.
        /// </summary>
        private bool CreateDirectoryAndFiles()
        {
            try
            {
                CreateDirectoryAndFilesWorking = true;

                if (!MainWindow.IsCloudInstaller)
                {
                    var destinationDirectory = new DirectoryInfo(MainWindow.InstallContext.InstallLocation);
                    if (!destinationDirectory.Exists)
                    {
                        destinationDirectory.Create();
                    }
                    // CopyDirectory does not overwrite, so an install location that already holds
                    // any of the release files makes this step fail.
                    CopyDirectory(FindReleasePath("src"), MainWindow.InstallContext.InstallLocation);
                }

                TweakWebConfig();
                var webSitePath = Path.Combine(MainWindow.InstallContext.InstallLocation, "CalraRix.Web");
                TweakAppSettingsConfig(Path.Combine(webSitePath, "config", "appSettings.config"));
                CreatePfxFile(Path.Combine(webSitePath, "App_Data", "insiteidentity.pfx"));
                EnsureStateServiceStartedAndRunning();

                if (!MainWindow.InstallContext.PrebuiltSolution)
                {
                    CleanOutCompiledFiles();
                }

                // The flags change only on success. After a failure Working stays true, so that
                // step's loading icon keeps showing beside the error.
                CreateDirectoryAndFilesWorking = false;
                CreateDirectoryAndFilesComplete = true;
            }
            catch (Exception e)
            {
                SetupException = e;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a self-signed certificate with the bundled OpenSSL and packs it into a PKCS#12
        /// file protected by a new random password. It copies that file to outputPath and writes
        /// the password into the site's AppSettings.config. All three temp files are deleted in the
        /// finally block, whether or not this succeeds.
        /// </summary>
        public void CreatePfxFile(string outputPath)
        {
            var opensslKeyPath = Path.GetTempFileName();
            var opensslCrtPath = Path.GetTempFileName();
            var opensslPkcs12Path = Path.GetTempFileName();
            // Goes from the PFX's folder up one level into config. For an outputPath of
            // Site\App_Data\x.pfx this gives Site\App_Data\..\config\AppSettings.config.
            var appSettingsPath = Path.Combine(Path.GetDirectoryName(outputPath), "..", "config", "AppSettings.config");
            // A GUID without its dashes is 32 hex characters, so the password has no quotes or
            // spaces that could break the cmd line it is put into.
            var opensslPassword = Guid.NewGuid().ToString().Replace("-", "");
            try
            {
                var opensslFolderPath = Path.Combine(FindReleasePath("tools"), "OpenSSL");
                // Only the child processes get OPENSSL_CONF, pointing them at the openssl.cfg
                // shipped in the tools folder.
                var environmentVariables = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("OPENSSL_CONF", opensslFolderPath + @"\bin\openssl.cfg" ) };

                string arguments;

                // Creates a self-signed RSA 4096 certificate valid for 3650 days. -nodes leaves
                // the key file unencrypted until it is packed into the PKCS#12 file below. cmd /c
                // strips the outermost pair of quotes, so the whole command is wrapped once more
                // to keep the quoted exe and file paths intact.
                arguments = @"/c """"" + opensslFolderPath + @"\bin\openssl.exe"" req -new -newkey rsa:4096 -days 3650 -nodes -x509 -subj ""/C=US/ST=MN/L=Minneapolis/O=Online/CN=insiteidentity"" -keyout """ + opensslKeyPath + @""" -out """ + opensslCrtPath + @"""""";
                LogMessage("About to run: " + arguments, "CreatePfxFile");
                var result = SystemHelper.ExecuteApplication("cmd.exe", arguments, environmentVariables);
                LogMessage("Result was: " + result, "CreatePfxFile");

                // Exports the key and certificate into the PKCS#12 temp file. The password is
                // given inline with pass:, and the same double quoting for cmd /c is used as in
                // the first command.
                arguments = @"/c """"" + opensslFolderPath + @"\bin\openssl.exe"" pkcs12 -export -in """ + opensslCrtPath + @""" -inkey """ + opensslKeyPath + @""" -out """ + opensslPkcs12Path + @""" -password pass:" + opensslPassword + @"""";
                // The password is masked before logging, so it never reaches install.log.
                LogMessage("About to run: " + arguments.Replace(opensslPassword, "********"), "CreatePfxFile");
                result = SystemHelper.ExecuteApplication("cmd.exe", arguments, environmentVariables);
                LogMessage("Result was: " + result, "CreatePfxFile");

                // GetTempFileName creates the file empty, so a length of zero means OpenSSL wrote
                // nothing to it. The text returned by the second run goes into the exception
                // message.
                if (new FileInfo(opensslPkcs12Path).Length == 0)
                {
                    throw new InvalidOperationException("Unable to generate the PFX file: " + result);
                }

                // Overwrites any PFX left by an earlier run.
                File.Copy(opensslPkcs12Path, outputPath, true);
                UpdateAppSettingsXml(appSettingsPath, opensslPassword);
            }
            finally
            {
                File.Delete(opensslKeyPath);
                File.Delete(opensslCrtPath);
                File.Delete(opensslPkcs12Path);
            }
        }

        /// <summary>
        /// Sets the value attribute of every add element under the root appSettings element whose
        /// key is IdentityServerCertificatePassword. A matching element without a value attribute
        /// is left unchanged. The file is saved even when nothing matched.
        /// </summary>
        private void UpdateAppSettingsXml(string appSettingsPath, string certificatePassword)
        {
            var xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities in the file are not fetched while it
            // loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(appSettingsPath);

            var appSettings = xmlDoc.SelectNodes("/appSettings/add");
            if (appSettings != null)
            {
                foreach (XmlNode appSetting in appSettings)
                {
                    XmlAttribute keyAttribute = appSetting.Attributes?["key"];
                    if (keyAttribute != null)
                    {
                        if (keyAttribute.Value == "IdentityServerCertificatePassword")
                        {
                            XmlAttribute valueAttribute = appSetting.Attributes?["value"];
                            if (valueAttribute != null)
                            {
                                valueAttribute.Value = certificatePassword;
                            }
                        }
                    }
                }
            }

            xmlDoc.Save(appSettingsPath);
        }

        /// <summary>
        /// Deletes the bin folder and the files generated from sources, so that the build makes
        /// them again. Only a .js/.js.map beside each .ts and a .css/.css.map beside each .scss are
        /// removed.
        /// </summary>
        private void CleanOutCompiledFiles()
        {
            var jalnotecWebPath = Path.Combine(MainWindow.InstallContext.InstallLocation, "CalraRix.Web");
            var binDirectory = Path.Combine(jalnotecWebPath, "bin");
            if (Directory.Exists(binDirectory))
            {
                Directory.Delete(binDirectory, true);
            }

            var typeScriptFiles = Directory.GetFiles(jalnotecWebPath, "*.ts", SearchOption.AllDirectories);
            foreach (var typeScriptFile in typeScriptFiles)
            {
                // The lowered path works on the case-insensitive Windows file system. Replace
                // changes every ".ts" in the path, so Scripts\Cart.ts becomes scripts\cart.js here
                // and scripts\cart.js.map below.
                var jsFile = typeScriptFile.ToLower().Replace(".ts", ".js");
                if (File.Exists(jsFile))
                {
                    File.Delete(jsFile);
                }

                var jsMapFile = typeScriptFile.ToLower().Replace(".ts", ".js.map");
                if (File.Exists(jsMapFile))
                {
                    File.Delete(jsMapFile);
                }
            }

            var scssFiles = Directory.GetFiles(jalnotecWebPath, "*.scss", SearchOption.AllDirectories);
            foreach (var scssFile in scssFiles)
            {
                var cssFile = scssFile.ToLower().Replace(".scss", ".css");
                if (File.Exists(cssFile))
                {
                    File.Delete(cssFile);
                }

                var cssMapFile = scssFile.ToLower().Replace(".scss", ".css.map");
                if (File.Exists(cssMapFile))
                {
                    File.Delete(cssMapFile);
                }
            }
        }

        /// <summary>
        /// The whole file is buffered before it is written back, because the same file is read and
        /// then overwritten. The first matching key rule wins for each line, and all other lines
        /// pass through unchanged.
        /// </summary>
        private void TweakWebConfig()
        {
            var webConfigPath = Path.Combine(MainWindow.InstallContext.InstallLocation, "CalraRix.Web", "web.config");
            var outputWebConfigBuilder = new StringBuilder();
            var lines = File.ReadLines(webConfigPath);
            foreach (var line in lines)
            {
                // The identity URL is rewritten only when a site URL was entered; otherwise the
                // line falls through to the other rules.
                if (line.Contains(@"key=""IdentityServerUrl""") && !string.IsNullOrEmpty(MainWindow.InstallContext.IisSiteUrl))
                {
                    outputWebConfigBuilder.AppendLine(CleanUpIdentityUrl(line));
                }
                else if (line.Contains(@"key=""IdentityServerRequireSsl"""))
                {
                    // Every "true" on the line becomes "false", not only the one in the value.
                    outputWebConfigBuilder.AppendLine(line.Replace("true", "false"));
                }
                else if (line.Contains(@"key=""Elasticsearch5ServerUrl"""))
                {
                    // Only the fixed default server address is swapped. If ElasticSearchUrl is
                    // null, Replace removes the address instead.
                    outputWebConfigBuilder.AppendLine(line.Replace("http://localhost:9201", MainWindow.InstallContext.ElasticSearchUrl));
                }
                else
                {
                    outputWebConfigBuilder.AppendLine(line);
                }
            }
            using (var writer = new StreamWriter(webConfigPath))
            {
                writer.Write(outputWebConfigBuilder.ToString());
            }
        }

        /// <summary>
        /// If the config file is missing, it is first copied from its lowered ".default.config"
        /// sibling, for example config\appsettings.default.config. It is rewritten only when a site
        /// URL was given, using the same three line rules as web.config. If neither file exists,
        /// ReadLines throws and the file step fails.
        /// </summary>
        private void TweakAppSettingsConfig(string filePath)
        {
            if (!File.Exists(filePath))
            {
                var copyFrom = filePath.ToLower().Replace(".config", ".default.config");
                if (File.Exists(copyFrom))
                {
                    File.Copy(copyFrom, filePath);
                }
            }

            if (!string.IsNullOrEmpty(MainWindow.InstallContext.IisSiteUrl))
            {
                var outputWebConfigBuilder = new StringBuilder();
                var lines = File.ReadLines(filePath);
                foreach (var line in lines)
                {
                    if (line.Contains(@"key=""IdentityServerUrl""") && !string.IsNullOrEmpty(MainWindow.InstallContext.IisSiteUrl))
                    {
                        outputWebConfigBuilder.AppendLine(CleanUpIdentityUrl(line));
                    }
                    else if (line.Contains(@"key=""IdentityServerRequireSsl"""))
                    {
                        outputWebConfigBuilder.AppendLine(line.Replace("true", "false"));
                    }
                    else if (line.Contains(@"key=""Elasticsearch5ServerUrl"""))
                    {
                        outputWebConfigBuilder.AppendLine(line.Replace("http://localhost:9201", MainWindow.InstallContext.ElasticSearchUrl));
                    }
                    else
                    {
                        outputWebConfigBuilder.AppendLine(line);
                    }
                }
                using (var writer = new StreamWriter(filePath))
                {
                    writer.Write(outputWebConfigBuilder.ToString());
                }
            }
        }

        /// <summary>
        /// Starts the ASP.NET state service only if it is stopped, and does not wait for it to
        /// reach Running. ServiceController throws InvalidOperationException when the service is
        /// not installed, and then the method returns without changing the start mode.
        /// </summary>
        private void EnsureStateServiceStartedAndRunning()
        {
            var aspNetStateService = new ServiceController("aspnet_state");
            try
            {
                if (aspNetStateService.Status == ServiceControllerStatus.Stopped)
                {
                    aspNetStateService.Start();
                }
            }
            catch (InvalidOperationException)
            {
                return;
            }

            // Reached whatever the service's status, so the start mode is set to automatic on each
            // run.
            ServiceHelper.ChangeStartMode(aspNetStateService, ServiceStartMode.Automatic);
        }

        /// <summary>
        /// Puts ReleaseLocation in front of the parts when it is set. With ReleaseLocation
        /// "D:\rel", ("database", "x.sql") gives D:\rel\database\x.sql; with no ReleaseLocation it
        /// gives database\x.sql, relative to the working directory.
        /// </summary>
        private string FindReleasePath(params string[] paths)
        {
            if (string.IsNullOrEmpty(ReleaseLocation))
            {
                return Path.Combine(paths);
            }
            var subPaths = paths.ToList();
            subPaths.Insert(0, ReleaseLocation);
            return Path.Combine(subPaths.ToArray());
        }

        /// <summary>
        /// Recursive copy that creates each destination folder as needed. File.Copy without
        /// overwrite throws if a file is already at the destination, and that ends the whole copy.
        /// </summary>
        private static void CopyDirectory(string sourcePath, string destPath)
        {
            if (!Directory.Exists(destPath))
            {
                Directory.CreateDirectory(destPath);
            }

            foreach (var file in Directory.GetFiles(sourcePath))
            {
                var dest = Path.Combine(destPath, Path.GetFileName(file));
                File.Copy(file, dest);
            }

            foreach (var folder in Directory.GetDirectories(sourcePath))
            {
                var dest = Path.Combine(destPath, Path.GetFileName(folder));
                CopyDirectory(folder, dest);
            }
        }

        /// <summary>
        /// Adds an HTTP site bound to "*:80:" plus the host name, meaning every IP address on port
        /// 80, matched by host header. The site's root is the web project folder. An app pool with
        /// the site's name is created as v4.0 Integrated only when no pool matches that name,
        /// ignoring case; an existing pool is reused with its settings as they are.
        /// </summary>
        private bool CreateIis()
        {
            try
            {
                SetupIISWorking = true;

                using (var serverManager = new ServerManager())
                {
                    var name = MainWindow.InstallContext.IisSiteName;
                    var baseUrl = "*:80:" + MainWindow.InstallContext.IisSiteUrl;
                    var folderName = Path.Combine(MainWindow.InstallContext.InstallLocation, "CalraRix.Web");

                    var site = serverManager.Sites.Add(name, "http", baseUrl, folderName);
                    // The pool name can be set before the pool exists, because the site and the
                    // pool are committed together below.
                    site.Applications["/"].ApplicationPoolName = name;

                    if (!serverManager.ApplicationPools.Any(o => o.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                    {
                        var newAppPool = serverManager.ApplicationPools.Add(name);
                        newAppPool.ManagedRuntimeVersion = "v4.0";
                        newAppPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                    }

                    // Nothing reaches IIS until CommitChanges, so an exception before this line
                    // leaves IIS unchanged.
                    serverManager.CommitChanges();
                }

                SetupIISWorking = false;
                SetupIISComplete = true;
            }
            catch (Exception e)
            {
                SetupException = e;
                return false;
            }
            LogMessage("Returning True", "Create IIS");
            return true;
        }

        /// <summary>
        /// The database is created first, then connectionStrings.config is written, then the site
        /// is requested. The site therefore starts with a connection string pointing at the new
        /// database.
        /// </summary>
        private bool SetupDatabase()
        {
            try
            {
                SetupDatabaseWorking = true;

                CreateDatabase();
                SetupConnectionString();
                PreloadSite();

                SetupDatabaseWorking = false;
                SetupDatabaseComplete = true;
            }
            catch (Exception e)
            {
                SetupException = e;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requests the site root twice and ignores any error, so that IIS starts the application
        /// before the user browses to it. Nothing happens when IIS was skipped.
        /// </summary>
        private void PreloadSite()
        {
            if (!MainWindow.InstallContext.SkippedIis)
            {
                try
                {
                    new WebClient().DownloadString("http://" + MainWindow.InstallContext.IisSiteUrl);
                }
                catch (Exception)
                {
                }
                try
                {
                    new WebClient().DownloadString("http://" + MainWindow.InstallContext.IisSiteUrl);
                }
                catch (Exception)
                {
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Builds the fix-up statements that are handed to RunCreateScript with the starting
        /// script. Single quotes in values are doubled (O'Brien becomes O''Brien). Each setting is
        /// deleted before it is inserted, so a rerun does not create duplicate rows.
        /// </summary>
        private void CreateDatabase()
        {
            var connectionString = MainWindow.InstallContext.BuildConnectionString();
            var databaseScriptLocation = FindReleasePath("database", "CalraRix.StartingDatabase.sql");
            var databaseName = MainWindow.InstallContext.SqlDatabaseName;

            var databaseScripts = new List<string>();
            string iisSiteUrl = "localhost";
            if (!MainWindow.InstallContext.SkippedIis)
            {
                // With IIS, the domain list becomes "<site url>,localhost"; without it, only
                // localhost.
                iisSiteUrl = MainWindow.InstallContext.IisSiteUrl + "," + iisSiteUrl;
            }
            databaseScripts.Add("UPDATE WebSite SET DomainName = '" + iisSiteUrl.Replace("'", "''") + "'");
            databaseScripts.Add("DELETE FROM SystemSetting WHERE Name = 'Security_SslMode'");
            databaseScripts.Add("INSERT INTO SystemSEtting (Name, Value) SELECT 'Security_SslMode', 'Never'");
            databaseScripts.Add("DELETE FROM SystemSetting WHERE Name = 'SearchGeneral_Url'");
            databaseScripts.Add("INSERT INTO SystemSetting (Name, Value) Values('SearchGeneral_Url', '" + (MainWindow.InstallContext.ElasticSearchUrl ?? string.Empty).Replace("'", "''") + "')");

            databaseScripts.Add("DELETE FROM SystemSetting WHERE Name = 'IntegrationGeneral_ErpIntegrationServiceAllowedMachines'");
            databaseScripts.Add("INSERT INTO SystemSetting (Name, Value) Values('IntegrationGeneral_ErpIntegrationServiceAllowedMachines', '" + Environment.MachineName + "')");

            var databaseService = new DatabaseService();
            databaseService.RunCreateScript(connectionString, databaseScriptLocation, databaseName, databaseScripts.ToArray());

            // SetupConnectionString appends Initial Catalog to BuildConnectionString, so this
            // connection opens without a database, and ChangeDatabase selects the new one before
            // the users are created.
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();
                sqlConnection.ChangeDatabase(databaseName);
                CreateAdminUser(sqlConnection);
                CreateWebsiteUser(sqlConnection);
            }

            // Sample data is loaded last, after the start script has run and both users exist.
            if (MainWindow.InstallContext.IncludeSampleData)
            {
                var sampleDataScriptLocation = FindReleasePath("database", "CalraRix.SampleData.sql");
                databaseService.RunScript(connectionString, sampleDataScriptLocation, databaseName, null);
            }
        }

        /// <summary>
        /// Creates or updates the back-office admin. The identity login is named "admin_" plus
        /// AdminUser, so "jdoe" becomes "admin_jdoe" and stays separate from the website login of
        /// the same person. An existing login gets a new password hash and a new SecurityStamp. The
        /// login is then given six roles.
        /// </summary>
        private void CreateAdminUser(SqlConnection sqlConnection)
        {
            var sqlCommand = new SqlCommand("SELECT COUNT(*) FROM AdminUserProfile WHERE UserName = @userName", sqlConnection);
            sqlCommand.Parameters.AddWithValue("userName", MainWindow.InstallContext.AdminUser);
            // COUNT(*) returns an int, so the direct cast from ExecuteScalar holds.
            var userProfileExists = (int)sqlCommand.ExecuteScalar() > 0;
            if (!userProfileExists)
            {
                sqlCommand = new SqlCommand(@"INSERT INTO AdminUserProfile (UserName, Email)
                                                    VALUES (@userName, @email)", sqlConnection);
                sqlCommand.Parameters.AddWithValue("userName", MainWindow.InstallContext.AdminUser);
                sqlCommand.Parameters.AddWithValue("email", MainWindow.InstallContext.AdminUser + "@local.com");
                sqlCommand.ExecuteNonQuery();
            }
            else
            {
                // An existing profile is updated so that the user is not asked to change the
                // password at first sign-in.
                sqlCommand = new SqlCommand("UPDATE AdminUserProfile SET PasswordChangedOn = getdate(), IsPasswordChangeRequired = 0 WHERE UserName = @userName", sqlConnection);
                sqlCommand.Parameters.AddWithValue("userName", MainWindow.InstallContext.AdminUser);
                sqlCommand.ExecuteNonQuery();
            }

            const string aspNetUserNamePrefix = "admin_";
            var aspNetUserName = aspNetUserNamePrefix + MainWindow.InstallContext.AdminUser;

            sqlCommand = new SqlCommand("SELECT COUNT(*) FROM AspNetUsers WHERE UserName = @userName", sqlConnection);
            sqlCommand.Parameters.AddWithValue("userName", aspNetUserName);
            var userExist = (int)sqlCommand.ExecuteScalar() > 0;

            // The hash is computed from the password entered in the wizard; the password itself is
            // never written to the database.
            var hashedPassword = Crypto.HashPassword(MainWindow.InstallContext.AdminPassword);

            if (userExist)
            {
                sqlCommand = new SqlCommand(@"UPDATE AspNetUsers SET PasswordHash = @PasswordHash, SecurityStamp = newid()
                        WHERE UserName = @UserName", sqlConnection);
                sqlCommand.Parameters.AddWithValue("PasswordHash", hashedPassword);
                sqlCommand.Parameters.AddWithValue("UserName", aspNetUserName);
                sqlCommand.ExecuteNonQuery();
            }
            else
            {
                sqlCommand = new SqlCommand(@"INSERT INTO AspNetUsers
                        (Id, EmailConfirmed, PasswordHash, SecurityStamp, PhoneNumberConfirmed, TwoFactorEnabled, LockoutEnabled, AccessFailedCount, UserName)
                VALUES  (newid(), 0, @PasswordHash, newid(), 0, 1, 1, 0, @UserName)", sqlConnection);
                sqlCommand.Parameters.AddWithValue("PasswordHash", hashedPassword);
                sqlCommand.Parameters.AddWithValue("UserName", aspNetUserName);
                sqlCommand.ExecuteNonQuery();
            }

            // AddRole can be repeated, so a rerun adds no duplicate roles or links.
            AddRole("ISC_System", sqlConnection, aspNetUserName);
            AddRole("ISC_Implementer", sqlConnection, aspNetUserName);
            AddRole("ISC_Admin", sqlConnection, aspNetUserName);
            AddRole("ISC_ContentAdmin", sqlConnection, aspNetUserName);
            AddRole("ISC_ContentEditor", sqlConnection, aspNetUserName);
            AddRole("ISC_ContentApprover", sqlConnection, aspNetUserName);

        }

        /// <summary>
        /// Creates the website user under the plain AdminUser name, with the same password as the
        /// admin. It makes sure a Customer with CustomerNumber equal to AdminUser exists, and then
        /// links the profile to that customer. Unlike the admin path, an existing customer is left
        /// unchanged.
        /// </summary>
        private void CreateWebsiteUser(SqlConnection sqlConnection)
        {
            var sqlCommand = new SqlCommand("SELECT COUNT(*) FROM UserProfile WHERE UserName = @userName", sqlConnection);
            sqlCommand.Parameters.AddWithValue("userName", MainWindow.InstallContext.AdminUser);
            var userProfileExists = (int)sqlCommand.ExecuteScalar() > 0;

            var websiteUserEmail = MainWindow.InstallContext.AdminUser + "@local.com";
            if (!userProfileExists)
            {
                
                sqlCommand = new SqlCommand(@"INSERT INTO UserProfile (UserName, Email)
                                                    VALUES (@userName, @email)", sqlConnection);
                sqlCommand.Parameters.AddWithValue("userName", MainWindow.InstallContext.AdminUser);
                sqlCommand.Parameters.AddWithValue("email", websiteUserEmail);
                sqlCommand.ExecuteNonQuery();
            }
            else
            {
                sqlCommand = new SqlCommand("UPDATE UserProfile SET PasswordChangedOn = getdate() WHERE UserName = @userName", sqlConnection);
                sqlCommand.Parameters.AddWithValue("userName", MainWindow.InstallContext.AdminUser);
                sqlCommand.ExecuteNonQuery();
            }

            var identityUserName = MainWindow.InstallContext.AdminUser;

            sqlCommand = new SqlCommand("SELECT COUNT(*) FROM AspNetUsers WHERE UserName = @userName", sqlConnection);
            sqlCommand.Parameters.AddWithValue("userName", identityUserName);
            var userExist = (int)sqlCommand.ExecuteScalar() > 0;

            var hashedPassword = Crypto.HashPassword(MainWindow.InstallContext.AdminPassword);


            if (userExist)
            {
                sqlCommand = new SqlCommand(@"UPDATE AspNetUsers SET PasswordHash = @PasswordHash, SecurityStamp = newid()
                        WHERE UserName = @UserName", sqlConnection);
                sqlCommand.Parameters.AddWithValue("PasswordHash", hashedPassword);
                sqlCommand.Parameters.AddWithValue("UserName", identityUserName);
                sqlCommand.ExecuteNonQuery();
            }
            else
            {
                sqlCommand = new SqlCommand(@"INSERT INTO AspNetUsers
                        (Id, EmailConfirmed, PasswordHash, SecurityStamp, PhoneNumberConfirmed, TwoFactorEnabled, LockoutEnabled, AccessFailedCount, UserName)
                VALUES  (newid(), 0, @PasswordHash, newid(), 0, 1, 1, 0, @UserName)", sqlConnection);
                sqlCommand.Parameters.AddWithValue("PasswordHash", hashedPassword);
                sqlCommand.Parameters.AddWithValue("UserName", identityUserName);
                sqlCommand.ExecuteNonQuery();
            }

            sqlCommand = new SqlCommand("SELECT COUNT(*) FROM Customer WHERE CustomerNumber = @customerNumber", sqlConnection);
            sqlCommand.Parameters.AddWithValue("customerNumber", MainWindow.InstallContext.AdminUser);
            var customerExists = (int)sqlCommand.ExecuteScalar() > 0;

            if (!customerExists)
            {
                sqlCommand = new SqlCommand(@"INSERT INTO Customer (CustomerNumber, Email) VALUES (@customerNumber, @email)", sqlConnection);
                sqlCommand.Parameters.AddWithValue("customerNumber", MainWindow.InstallContext.AdminUser);
                sqlCommand.Parameters.AddWithValue("email", websiteUserEmail);
                sqlCommand.ExecuteNonQuery();
            }

            // The profile and the customer are both found by the same @userName value. The link is
            // inserted only if it is missing. TOP 1 takes one row if a name matches more than one.
            sqlCommand = new SqlCommand(@"DECLARE @UserProfileId uniqueidentifier
            DECLARE @CustomerId uniqueidentifier

            SET @UserProfileId = (SELECT TOP 1 Id FROM UserProfile WHERE UserName = @userName)
            SET @CustomerId = (SELECT TOP 1 Id FROM Customer WHERE CustomerNumber = @userName)

            IF NOT EXISTS(SELECT 1 FROM CustomerUserProfile

            WHERE UserProfileId = @UserProfileId

            AND CustomerId = @CustomerId)
            BEGIN
                INSERT INTO CustomerUserProfile(UserProfileId, CustomerId)

            VALUES(@UserProfileId, @CustomerId)
            END", sqlConnection);

            sqlCommand.Parameters.AddWithValue("userName", MainWindow.InstallContext.AdminUser);

            sqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates the role if no role has that name, then links the user to it if they are not
        /// linked yet. The INSERT…SELECT joins both tables by name, so it inserts no row when the
        /// user does not exist.
        /// </summary>
        private void AddRole(string roleName, SqlConnection sqlConnection, string aspNetUserName)
        {
            var sqlCommand = new SqlCommand(@"IF NOT EXISTS(SELECT 1 FROM AspNetRoles WHERE Name = @RoleName)
                                            BEGIN
                                                INSERT INTO AspNetRoles (Id, Name) VALUES (newid(), @RoleName)
                                            END", sqlConnection);
            sqlCommand.Parameters.AddWithValue("RoleName", roleName);
            sqlCommand.ExecuteNonQuery();

            sqlCommand = new SqlCommand(@"IF NOT EXISTS (SELECT 1
                                                      FROM AspNetUserRoles AS UR
                                                      JOIN AspNetRoles AS R ON UR.RoleId = R.Id
                                                      JOIN AspNetUsers AS U ON UR.UserId = U.Id
                                                      WHERE R.Name = @RoleName
                                                      AND U.UserName = @UserName)
                                        BEGIN
                                            INSERT INTO AspNetUserRoles (UserId, RoleId)
                                            SELECT AspNetUsers.Id, AspNetRoles.Id
                                            FROM AspNetUsers,
                                            AspNetRoles
                                            WHERE UserName = @UserName AND AspNetRoles.Name = @RoleName
                                        END", sqlConnection);
            sqlCommand.Parameters.AddWithValue("UserName", aspNetUserName);
            sqlCommand.Parameters.AddWithValue("RoleName", roleName);
            sqlCommand.ExecuteNonQuery();
        }

        private void SetupConnectionString()
        {
            // "Initial Catalog=" is appended straight after BuildConnectionString(), so that
            // string must end with ';'. Example: "Data Source=.;Integrated Security=true;" gives
            // "...;Initial Catalog=Shop;MultipleActiveResultSets=true;". All three entries are the
            // same apart from their names, and each value is escaped for XML.
            var contents = @"<connectionStrings>
  <add name=""JalnoTec.Commerce"" connectionString=""" + SecurityElement.Escape(MainWindow.InstallContext.BuildConnectionString() +
            @"Initial Catalog=" + MainWindow.InstallContext.SqlDatabaseName + @";MultipleActiveResultSets=true;") + @""" providerName=""System.Data.SqlClient"" />
  <add name=""JalnoTec.Commerce.Admin"" connectionString=""" + SecurityElement.Escape(MainWindow.InstallContext.BuildConnectionString() +
            @"Initial Catalog=" + MainWindow.InstallContext.SqlDatabaseName + @";MultipleActiveResultSets=true;") + @""" providerName=""System.Data.SqlClient"" />
  <add name=""JalnoTec.Commerce.Extensions"" connectionString=""" + SecurityElement.Escape(MainWindow.InstallContext.BuildConnectionString() +
            @"Initial Catalog=" + MainWindow.InstallContext.SqlDatabaseName + @";MultipleActiveResultSets=true;") + @""" providerName=""System.Data.SqlClient"" />
</connectionStrings>";

            // Any existing file is deleted and written again, so earlier connection strings in it
            // are replaced entirely.
            var connectionStringsFile = new FileInfo(Path.Combine(MainWindow.InstallContext.InstallLocation, "CalraRix.Web", "config", "connectionStrings.config"));
            if (connectionStringsFile.Exists)
            {
                connectionStringsFile.Delete();
            }

            using (var file = connectionStringsFile.CreateText())
            {
                file.WriteLine(contents);
                file.Close();
            }
        }

        /// <summary>
        /// Wraps the Elasticsearch install in the same Working/Complete/SetupException pattern as
        /// the other steps.
        /// </summary>
        private bool SetupElasticSearchFunction()
        {
            try
            {
                SetupElasticSearchWorking = true;
                DoElasticSearchSetup();
                SetupElasticSearchWorking = false;
                SetupElasticSearchComplete = true;
            }
            catch (Exception e)
            {
                SetupException = e;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Relative JDK and install paths are resolved against the application folder. The zip for
        /// the chosen version is downloaded and extracted there, and the cluster name is changed.
        /// The bundled batch file then installs a service, which is switched to automatic and
        /// started. The method waits up to about a minute for the service to reach Running.
        /// </summary>
        private void DoElasticSearchSetup()
        {
            LogMessage("Starting Install", "ElasticSearch");

            var jdkPath = MainWindow.InstallContext.JdkPath;
            if (!Path.IsPathRooted(jdkPath))
            {
                jdkPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, jdkPath);
            }
            LogMessage("JDKPath: " + jdkPath, "ElasticSearch");
            var elasticSearchInstallationLocation = MainWindow.InstallContext.ElasticSearchInstallationLocation;
            if (!Path.IsPathRooted(elasticSearchInstallationLocation))
            {
                elasticSearchInstallationLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, elasticSearchInstallationLocation);
            }
            var elasticSearchVersion = MainWindow.InstallContext.ElasticSearchVersion;

            var elasticSearchServiceBinPath = Path.Combine(elasticSearchInstallationLocation, "elasticsearch-" + elasticSearchVersion + @"\bin");

            Directory.CreateDirectory(elasticSearchInstallationLocation);

            var wc = new WebClient();

            var elasticSearchZipDownloadAddress = "https://artifacts.elastic.co/downloads/elasticsearch/elasticsearch-" + elasticSearchVersion + ".zip";
            var elasticSearchZipDownloadLocation = Path.Combine(elasticSearchInstallationLocation, "elasticsearch-" + elasticSearchVersion + ".zip");
            wc.DownloadFile(elasticSearchZipDownloadAddress, elasticSearchZipDownloadLocation);
            // ExtractToDirectory throws when a file it would write already exists, so a second run
            // into the same folder fails here.
            ZipFile.ExtractToDirectory(elasticSearchZipDownloadLocation, elasticSearchInstallationLocation);

            if (Environment.GetEnvironmentVariable("JAVA_HOME", EnvironmentVariableTarget.Machine) == null)
            {
                // The Machine value alone would not reach this running process, and the service
                // batch file started below inherits this process's environment. Both are set only
                // when no machine-wide JAVA_HOME exists.
                Environment.SetEnvironmentVariable("JAVA_HOME", jdkPath, EnvironmentVariableTarget.Process);
                Environment.SetEnvironmentVariable("JAVA_HOME", jdkPath, EnvironmentVariableTarget.Machine);
            }

            var configFilePath = Path.Combine(elasticSearchInstallationLocation, "elasticsearch-" + elasticSearchVersion + @"\config\elasticsearch.yml");
            var newConfigFile = new StringBuilder();
            using (var sr = new StreamReader(configFilePath))
            {
                var line = "";
                while ((line = sr.ReadLine()) != null)
                {
                    // Only the commented default line is replaced, for example "cluster.name:
                    // elasticsearch_BUILD01" on machine BUILD01. If that line is missing, the file
                    // is written back unchanged.
                    if (line.Trim() == "#cluster.name: elasticsearch")
                    {
                        newConfigFile.AppendLine("cluster.name: elasticsearch_" + Environment.MachineName);
                    }
                    else
                    {
                        newConfigFile.AppendLine(line);
                    }
                }
            }

            File.WriteAllText(configFilePath, newConfigFile.ToString());

            var serviceName = "Elasticsearch" + elasticSearchVersion;
            // Install Service
            var result = ExecuteApplication(Path.Combine(elasticSearchServiceBinPath, "elasticsearch-service.bat"), "install " + serviceName);
            // Any text at all on the batch file's standard error counts as failure and ends the
            // step.
            if (!string.IsNullOrEmpty(result))
            {
                throw new InvalidOperationException(result);
            }
            // A fixed 10-second wait before WMI looks the new service up by name.
            Thread.Sleep(TimeSpan.FromSeconds(10));

            // Set Service To Automatic
            using (var service = new ManagementObject(new ManagementPath(@"Win32_Service.Name='" + serviceName + @"'")))
            {
                service.InvokeMethod("ChangeStartMode", new object[] { "Automatic" });
            }

            // Start Service
            var controller = new ServiceController(serviceName);
            controller.Start();

            // ServiceController caches Status, so a new controller is made on each pass to read it
            // again. After 60 one-second waits the loop ends without throwing, and the step counts
            // as complete even if the service is not running.
            var i = 0;
            while (controller.Status != ServiceControllerStatus.Running && i < 60)
            {
                i++;
                Thread.Sleep(TimeSpan.FromSeconds(1));
                controller = new ServiceController(serviceName);
            }
        }

        /// <summary>
        /// A line the pattern does not match is returned unchanged.
        /// </summary>
        private string CleanUpIdentityUrl(string line)
        {
            return identityRegex.Replace(line, "${1}" + MainWindow.InstallContext.IisSiteUrl + "${2}");
        }

        /// <summary>
        /// Opens the install folder through the shell.
        /// </summary>
        private void ButtonBrowseSolution_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start(MainWindow.InstallContext.InstallLocation);
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Runs the program hidden and returns only what it wrote to standard error. An empty
        /// string means nothing was written there. Standard output is read and thrown away.
        /// </summary>
        private string ExecuteApplication(string pathToExe, string args)
        {
            var processStartInfo = new ProcessStartInfo(pathToExe, args)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            };

            using (var process = Process.Start(processStartInfo))
            {
                // Standard output is drained in the background, so a full pipe cannot block the
                // child while standard error is read to its end.
                // ReSharper disable once PossibleNullReferenceException
                process.BeginOutputReadLine();
                var error = process.StandardError.ReadToEnd();
                // Standard error has already been read to its end here, so waiting for exit cannot
                // hang on a full error pipe.
                process.WaitForExit();

                return error;
            }
        }

        /// <summary>
        /// Opens the new site over plain HTTP in the default browser.
        /// </summary>
        private void ButtonBrowseWebsite_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start("http://" + MainWindow.InstallContext.IisSiteUrl);
        }
    }
}
