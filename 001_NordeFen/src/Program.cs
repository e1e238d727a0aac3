/*
 * Creates a self-signed RSA certificate and key with the bundled OpenSSL, packs them into a
 * password-protected PFX file, and saves that file with its password in a text file beside it.
 * CreatePfxFile makes a 25-character alphanumeric password and runs two OpenSSL commands in order
 * through SystemHelper.ExecuteApplication against temporary files. It copies the result only if it
 * is non-empty, and deletes the temporary files whatever the outcome.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web.Security;

namespace NordeFen
{
    class Program
    {
        static void Main(string[] args)
        {
            CreatePfxFile(Path.Combine(Directory.GetCurrentDirectory(), "insiteidentity.pfx"));
        }

        public static void CreatePfxFile(string outputPath)
        {
            string keyFilename = GetTempFileName();
            string certFilename = GetTempFileName();
            string pfxFilename = GetTempFileName();
            // The password file goes in the same folder as the output PFX, not the temp folder.
            string passwordFilename = Path.Combine(Path.GetDirectoryName(outputPath), "JalnotecIdentityPassword.txt");

            string pfxPassword = Membership.GeneratePassword(25, 0);
            using (var random = new RNGCryptoServiceProvider())
            {
                // Each character outside ASCII letters and digits becomes one random digit, so the
                // length stays 25 and the password can follow pass: on the command line unquoted.
                pfxPassword = Regex.Replace(pfxPassword, @"[^a-zA-Z0-9]", m => NextDigit(random).ToString());
            }
            try
            {
                var opensslRootFolder = Path.Combine(Directory.GetCurrentDirectory(), "OpenSSL");

                // This sets the environment variable that OpenSSL uses to look at its configuration settings
                var environmentVariables = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>{
                    new System.Collections.Generic.KeyValuePair<string, string>("OPENSSL_CONF", opensslRootFolder + @"\bin\openssl.cfg")
                };

                // Makes a self-signed X.509 certificate with a new 4096-bit RSA key valid for 3650
                // days; -nodes leaves the key unencrypted so the next step can read it.
                SystemHelper.ExecuteApplication("cmd.exe", "/c \"\"" + opensslRootFolder + @"\bin\openssl.exe" + "\" req -new -newkey rsa:4096 -days 3650 -nodes -x509 -subj \"/C=US/ST=MN/L=Minneapolis/O=Online/CN=insiteidentity\" -keyout \"" + keyFilename + @""" -out """ + certFilename + "\"\"", environmentVariables);

                // Must run after the certificate step; bundles certificate and key into PKCS#12
                // under the generated password.
                SystemHelper.ExecuteApplication("cmd.exe", "/c \"\"" + opensslRootFolder + @"\bin\openssl.exe" + "\" pkcs12 -export -in \"" + certFilename + "\" -inkey \"" + keyFilename + "\" -out \"" + pfxFilename + "\" -password pass:" + pfxPassword + "\"", environmentVariables);

                var pfxFileInfo = new FileInfo(pfxFilename);
                // Path.GetTempFileName creates empty files and exit codes are not checked, so a
                // non-empty PFX is the only sign that OpenSSL succeeded.
                if (pfxFileInfo.Length > 0)
                {
                    System.Console.WriteLine("\n\n\nCopying " + pfxFilename + " to " + outputPath + ".");
                    File.Copy(pfxFilename, outputPath, true);
                    File.WriteAllText(passwordFilename, pfxPassword);

                    System.Console.WriteLine("\n\n\nSuccessfully generated Identity PFX file. Follow the instructions below to install the file.");
                    System.Console.WriteLine("1. Copy the insiteidentity.pfx file in the current directory to your {Web Project Folder}/App_Data directory.");
                    System.Console.WriteLine("2. Copy the password in JalnotecIdentityPassword.txt into the IdentityServerCertificatePassword node of the {Web Project Folder}/config/AppSettings.config file.");
                    System.Console.ReadLine();
                }
                else
                {
                    System.Console.Error.WriteLine("\n\n\nUnexpected error occurred, unable to generate PFX file.");
                    System.Console.ReadLine();
                }
            }
            finally
            {
                // Runs even when a step throws; the copied PFX and the password file are kept.
                File.Delete(keyFilename);
                File.Delete(certFilename);
                File.Delete(pfxFilename);
            }
        }

        /// <summary>
        /// Draws bytes until one is below 250, since 0 to 249 holds exactly 25 of each last digit;
        /// byte 137 gives 7, while 252 is drawn again.
        /// </summary>
        private static int NextDigit(RandomNumberGenerator random)
        {
            var buffer = new byte[1];
            do
            {
                random.GetBytes(buffer);
            }
            while (buffer[0] >= 250);
            return buffer[0] % 10;
        }

        private static string GetTempFileName()
        {
            return Path.GetTempFileName();
        }
    }
}
