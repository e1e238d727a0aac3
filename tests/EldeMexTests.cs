using System;
using System.Collections.Generic;
using EldeMex;
using Xunit;

namespace Tests
{
    public class EldeMexTests
    {
        [Fact]
        public void BuildConnectionString_UsesIntegratedSecurityOnlyWhenChosen()
        {
            var context = new InstallContext { SqlServerName = "db01", SqlUserName = "sa", SqlPassword = "x" };

            context.SqlIntegratedAuthentication = true;
            Assert.Equal("Server=db01;Integrated Security=true;", context.BuildConnectionString());

            context.SqlIntegratedAuthentication = false;
            Assert.Equal("Server=db01;User Id=sa;Password=x;", context.BuildConnectionString());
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
