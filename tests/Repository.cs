using System;
using System.IO;

namespace Tests
{
    internal static class Repository
    {
        /// <summary>The checkout's root: the first folder above the tests' output that holds stubs/.</summary>
        public static string Root { get; } = FindRoot(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory));

        private static string FindRoot(DirectoryInfo directory)
        {
            return Directory.Exists(Path.Combine(directory.FullName, "stubs")) ? directory.FullName : FindRoot(directory.Parent);
        }
    }
}
