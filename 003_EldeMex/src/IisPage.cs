/*
 * A wizard page that checks that IIS is installed and validates the site name and host entered for
 * a new IIS site. IIS presence is read from the registry on construction and again each time the
 * Next button state is queried. IsValid requires both fields, matches the host against a pattern,
 * then rejects any existing site with the same name or a port-80 binding for the same host. It
 * marks IIS as not skipped only when every check passes. The skip button clears both fields and
 * moves on without validating.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using Microsoft.Web.Administration;

namespace EldeMex
{
    public partial class IisPage : UserControlBase
    {
        public IisPage(MainWindow mainWindow)
            : base(mainWindow)
        {
            InitializeComponent();
            if (!CanConnectToIis())
            {
                ErrorMessage.Text = "IIS was not detected on your system.";
            }
        }

        public override bool CanUseNextButton()
        {
            return CanConnectToIis();
        }

        private bool CanConnectToIis()
        {
            var version = GetIisVersion();
            return version.Major > 0;
        }

        private Version GetIisVersion()
        {
            // A missing key or a missing value yields 0.0, which CanConnectToIis reads as no IIS.
            using (var componentsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp"))
            {
                if (componentsKey != null)
                {
                    var majorVersion = (int) componentsKey.GetValue(@"MajorVersion", -1);
                    var minorVersion = (int) componentsKey.GetValue(@"MinorVersion", -1);
                    if (majorVersion != -1 && minorVersion != -1)
                    {
                        return new Version(majorVersion, minorVersion);
                    }
                }
                return new Version(0, 0);
            }
        }

        public override UserControlBase GetNextPage()
        {
            return new SqlServerPage(MainWindow);
        }

        public override UserControlBase GetPrevPage()
        {
            return new InstallLocation(MainWindow);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Skipping bypasses IsValid, so SkippedIis stays true, and both fields are cleared
            // before the SQL Server page opens.
            MainWindow.InstallContext.SkippedIis = true;
            MainWindow.InstallContext.IisSiteName = "";
            MainWindow.InstallContext.IisSiteUrl = "";
            MainWindow.NavigateTo(GetNextPage());
        }

        public override bool IsValid()
        {
            ErrorMessage.Text = "";
            if (string.IsNullOrEmpty(MainWindow.InstallContext.IisSiteName))
            {
                ErrorMessage.Text = "IIS Site Name is required.";
                return false;
            }

            if(string.IsNullOrEmpty(MainWindow.InstallContext.IisSiteUrl))
            {
                ErrorMessage.Text = "IIS Site Url is required.";
                return false;
            }
            
            // Accepts dot- or hyphen-separated alphanumeric labels, ignoring case:
            // "shop.example.com" and "my-site" match, while "-shop", "shop..com" and anything with
            // a scheme or port do not.
            var regex = new Regex(@"^[a-z0-9]+([\-\.]{1}[a-z0-9]+)*(\.[a-z]{2,5})*$", RegexOptions.IgnoreCase);
            if (!regex.IsMatch(MainWindow.InstallContext.IisSiteUrl))
            {
                ErrorMessage.Text = "The IIS Site Url you entered does not appear to be a valid url.";
                return false;
            }

            using (var serverManager = new ServerManager())
            {
                foreach (var site in serverManager.Sites)
                {
                    if (site.Name.Equals(MainWindow.InstallContext.IisSiteName, StringComparison.OrdinalIgnoreCase))
                    {
                        ErrorMessage.Text = "An IIS site with this name already exists.";
                        return false;
                    }
                    foreach (var binding in site.Bindings)
                    {
                        // Bindings read as address:port:host, so the host is compared after "80:".
                        // Both "*:80:shop.local" and "*:8080:shop.local" match "shop.local", and
                        // the comparison ignores case.
                        if (binding.BindingInformation.ToLower().EndsWith("80:" + MainWindow.InstallContext.IisSiteUrl.ToLower()))
                        {
                            ErrorMessage.Text = "An IIS site named " + site.Name + " already uses this url.";
                            return false;
                        }
                    }
                }
            }

            MainWindow.InstallContext.SkippedIis = false;
            return true;
        }
    }
}
