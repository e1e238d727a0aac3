/*
 * Starts a process without the shell, adds caller-given environment variables to the inherited
 * ones, and blocks until the process exits; the exit code is not returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace NordeFen
{
    public class SystemHelper
    {
        /// <summary>
        /// Executes an application, with a terminal display, but not displayed to the user
        /// </summary>
        /// <param name="pathToExe">Path to executable</param>
        /// <param name="args">Arguments to executable</param>
        public static void ExecuteApplication(string pathToExe, string args, IList<KeyValuePair<string, string>> environmentVariables = null)
        {
            // Only names with a path separator are checked for existence; a bare name such as
            // cmd.exe is left for the system to find.
            if ((pathToExe.Contains("/") || pathToExe.Contains("\\")) && !File.Exists(pathToExe))
            {
                throw new ArgumentException("There was no application found at " + pathToExe);
            }

            var psi = new ProcessStartInfo(pathToExe, args);
            // Must be false for EnvironmentVariables on the start info to take effect.
            psi.UseShellExecute = false;
            if (environmentVariables != null)
            {
                foreach (var pair in environmentVariables)
                {
                    // Inherited variables are not overridden, and for a repeated key the first
                    // pair wins.
                    if (!psi.EnvironmentVariables.ContainsKey(pair.Key))
                    {
                        psi.EnvironmentVariables.Add(pair.Key, pair.Value);
                    }
                }
            }

            using (var process = Process.Start(psi))
            {
                process?.WaitForExit();
            }
        }
    }
}
