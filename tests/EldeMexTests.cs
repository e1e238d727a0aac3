using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using EldeMex;
using Xunit;

namespace Tests
{
    public class EldeMexTests
    {
        [Fact]
        public void BuildConnectionString_UsesIntegratedSecurityOnlyWhenChosenAndKeepsThePasswordWhole()
        {
            var context = new InstallContext { SqlServerName = "db01", SqlUserName = "sa", SqlPassword = "x" };

            context.SqlIntegratedAuthentication = true;
            Assert.Equal("Server=db01;Integrated Security=true;", context.BuildConnectionString());

            context.SqlIntegratedAuthentication = false;
            Assert.Equal("Server=db01;User Id=sa;Password=x;", context.BuildConnectionString());

            context.SqlPassword = "pa;ss=word";
            var login = new SqlConnectionStringBuilder(context.BuildConnectionString());
            Assert.Equal("sa", login.UserID);
            Assert.Equal("pa;ss=word", login.Password);
        }

        [Fact]
        public void Build_LaysOutTheSourceThatInstallCopiesBesideTheInstaller()
        {
            var configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            var source = Path.Combine(Repository.Root, "003_EldeMex", "src", "bin", configuration, "net48", "src");

            Assert.Contains(@"CalraRix.Web\CalraRix.Web.csproj", File.ReadAllText(Path.Combine(source, "CalraRix.sln")));
            Assert.True(File.Exists(Path.Combine(source, "CalraRix.Web", "bin", "CalraRix.Web.dll")));
            Assert.False(Directory.Exists(Path.Combine(source, "CalraRix.Web", "obj")));
            var appSettings = File.ReadAllText(Path.Combine(source, "CalraRix.Web", "config", "AppSettings.config"));
            foreach (var key in new[] { "IdentityServerUrl", "IdentityServerRequireSsl", "Elasticsearch5ServerUrl" })
            {
                Assert.Contains(@"key=""" + key + @"""", appSettings);
            }
        }

        [Fact]
        public void ExecuteApplication_ReturnsTheProgramsStandardError()
        {
            var environment = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("ELDEMEX_TEST", "from the environment") };

            var result = EldeMex.SystemHelper.ExecuteApplication("/bin/sh", "-c 'echo $ELDEMEX_TEST >&2; echo not this'", environment);

            Assert.Equal("from the environment\n", result);
        }

        [Fact]
        public void ExecuteApplication_RefusesAPathThatDoesNotExist()
        {
            Assert.Throws<ArgumentException>(() => EldeMex.SystemHelper.ExecuteApplication("/no/such/program", ""));
        }
    }
}
