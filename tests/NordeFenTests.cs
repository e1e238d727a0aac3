using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NordeFen;
using Xunit;

namespace Tests
{
    /// <summary>Program works in the current directory, so these tests run one after another.</summary>
    public class NordeFenTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string startFolder = Directory.GetCurrentDirectory();

        public NordeFenTests()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            // The start command puts the cmd.exe stand-in on PATH.
            var stubs = Path.Combine(Repository.Root, "stubs");
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(stubs))
            {
                Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            }
            Console.SetIn(new StringReader(""));
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(startFolder);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CreatePfxFile_WritesAPfxThatOpensWithTheSavedPasswordAndDeletesTheTempFiles()
        {
            Directory.CreateDirectory(Path.Combine(folder, "OpenSSL", "bin"));
            File.Copy(Path.Combine(Repository.Root, "stubs", "OpenSSL", "bin", "openssl.cfg"), Path.Combine(folder, "OpenSSL", "bin", "openssl.cfg"));
            var tempFilesBefore = Directory.GetFiles(Path.GetTempPath(), "*.tmp");
            var output = new StringWriter();
            Console.SetOut(output);

            Program.CreatePfxFile(Path.Combine(folder, "insiteidentity.pfx"));

            var password = File.ReadAllText(Path.Combine(folder, "JalnotecIdentityPassword.txt"));
            Assert.Matches("^[a-zA-Z0-9]{25}$", password);
            var pfx = Run("openssl", "pkcs12 -in " + Path.Combine(folder, "insiteidentity.pfx") + " -passin pass:" + password + " -nodes");
            Assert.Contains("CN = insiteidentity", pfx);
            Assert.Contains("-----BEGIN PRIVATE KEY-----", pfx);
            Assert.Contains("Successfully generated Identity PFX file.", output.ToString());
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "*.tmp").Except(tempFilesBefore));
        }

        [Fact]
        public void CreatePfxFile_WithoutOpenSsl_ReportsTheErrorAndWritesNoPfx()
        {
            var error = new StringWriter();
            Console.SetError(error);

            Program.CreatePfxFile(Path.Combine(folder, "insiteidentity.pfx"));

            Assert.Contains("Unexpected error occurred, unable to generate PFX file.", error.ToString());
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }

        private static string Run(string program, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }
}
