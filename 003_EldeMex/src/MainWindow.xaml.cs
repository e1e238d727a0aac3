/*
 * Runs the installer's main window, which hosts one wizard page at a time and keeps a shared
 * InstallContext as the data-binding source. The constructor reads the app settings, pre-fills the
 * context from the JAVA_HOME environment variable and from a PowerShell config script, then
 * installs a global unhandled-exception handler. Navigation goes through NavigateTo, which swaps
 * the hosted page and shows or hides the Next and Back buttons from that page's answers. The Next
 * button only moves on when the current page reports itself valid.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace EldeMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public InstallContext InstallContext { get; set; }
        public UserControlBase CurrentUserControl { get; set; }
        public string NextText { get; set; }
        public string ConfigPsPath { get; set; }
        public bool IsCloudInstaller { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            // Sets TLS 1.2 for the whole process, so any later web requests made through
            // ServicePointManager-based APIs use it.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // A missing setting falls back to an empty string, so only "true" in any letter case
            // turns cloud mode on.
            IsCloudInstaller = (ConfigurationManager.AppSettings["CloudInstaller"] ?? "").ToLower() == "true";
            NavigateTo(new Welcome(this));
            InstallContext = new InstallContext();
            InstallContext.JdkPath = Environment.GetEnvironmentVariable("JAVA_HOME");
            // Both candidate paths are relative, so they resolve against the current working
            // directory; the second is tried only if the first does not exist.
            ConfigPsPath = "elasticsearch\\config.ps1";
            if (!File.Exists(ConfigPsPath))
            {
                ConfigPsPath = "..\\..\\..\\Plugins\\Search\\Jalnotec.Search.Elasticsearch\\Installation\\config.ps1";
            }
            if (File.Exists(ConfigPsPath))
            {
                foreach (var line in File.ReadAllLines(ConfigPsPath))
                {
                    if (line.TrimStart().StartsWith("$elasticVersion"))
                    {
                        // Takes the text between the first and last single quote, so
                        // $elasticVersion = '1.2' yields 1.2. If several lines match, the last one
                        // wins.
                        var firstQuote = line.IndexOf("'");
                        InstallContext.ElasticSearchVersion = line.Substring(firstQuote + 1, line.LastIndexOf("'") - firstQuote - 1);
                    }
                }
            }
            // Pages bind to the same context object that the wizard fills in.
            DataContext = InstallContext;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            if (IsCloudInstaller)
            {
                InstallContext.PrebuiltSolution = false;
                // Called with a single argument, Path.Combine returns the concatenation unchanged,
                // so this is the base directory with "src" appended directly.
                InstallContext.InstallLocation = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "src");
            }
        }

        /// <summary>
        /// Inorder to escape app crashing, this is to handle all unhandled exceptions in the msi
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="unhandledExceptionEventArgs"></param>
        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var exception = (Exception)unhandledExceptionEventArgs.ExceptionObject;
            var exceptionViewer = new ExceptionViewerDemo.ExceptionViewer("An unexpected error occurred in the application.", exception, this);
            exceptionViewer.ShowDialog();
        }

        public void NavigateTo(UserControlBase userControl)
        {
            NextButton.Content = userControl.NextText;
            CurrentUserControl = userControl;
            MainContent.Child = userControl;
            // Next is hidden when the page has no successor or disallows the button.
            NextButton.Visibility = CurrentUserControl.GetNextPage() != null && CurrentUserControl.CanUseNextButton() ? Visibility.Visible : Visibility.Hidden;
            BackButton.Visibility = CurrentUserControl.GetPrevPage() != null ? Visibility.Visible : Visibility.Hidden;
        }

        #region Events

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged with the left mouse button.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void ButtonNext_OnClick(object sender, RoutedEventArgs e)
        {
            // An invalid page keeps the wizard where it is.
            if (CurrentUserControl.IsValid())
            {
                NavigateTo(CurrentUserControl.GetNextPage());
            }
        }

        private void ButtonBack_OnClick(object sender, RoutedEventArgs e)
        {
            NavigateTo(CurrentUserControl.GetPrevPage());
        }

        #endregion
    }
}
