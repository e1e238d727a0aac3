namespace EldeMex
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Contains generic static methods that interact with the system.
    /// </summary>
    public class SystemHelper
    {
        #region Public Methods and Operators

        /// <summary>
        /// Executes a application with the provided arguments.
        /// </summary>
        /// <param name="pathToExe">The path to application.</param>
        /// <param name="args">The application arguments.</param>
        /// <param name="environmentVariables">An optional collection of environment variables to apply to the execution.</param>
        /// <returns>The stderr of the running process.</returns>
        public static string ExecuteApplication(
            string pathToExe, string args, IList<KeyValuePair<string, string>> environmentVariables = null)
        {
            // Only a value containing a path separator is checked on disk. A bare name such as
            // "java.exe" is left to Process.Start, which resolves it through PATH.
            if (pathToExe.Contains("/") || pathToExe.Contains("\\"))
            {
                if (!File.Exists(pathToExe))
                {
                    throw new ArgumentException("There was no application found at " + pathToExe);
                }
            }

            // UseShellExecute must stay false: redirecting stderr and editing EnvironmentVariables
            // only work when the process is started without the shell.
            var processStartInfo = new ProcessStartInfo(pathToExe, args)
                {
                    UseShellExecute = false, 
                    RedirectStandardError = true, 
                    WindowStyle = ProcessWindowStyle.Hidden, 
                    CreateNoWindow = true
                };

            if (environmentVariables != null)
            {
                foreach (var environmentVariable in environmentVariables)
                {
                    // A variable already in the inherited environment keeps its existing value. A
                    // key repeated in the list is applied only the first time.
                    if (!processStartInfo.EnvironmentVariables.ContainsKey(environmentVariable.Key))
                    {
                        processStartInfo.EnvironmentVariables.Add(environmentVariable.Key, environmentVariable.Value);
                    }
                }
            }

            using (var proc = Process.Start(processStartInfo))
            {
                // Important that we ReadToEnd for the output before WaitForExit
                var result = proc.StandardError.ReadToEnd();

                proc.WaitForExit();

                // Only stderr is returned and the exit code is not read, so a failing process that
                // writes nothing to stderr yields an empty string.
                return result;
            }
        }

        #endregion
    }
}
