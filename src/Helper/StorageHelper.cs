using System;
using System.IO;

namespace BralaVex.Helper
{
    /// <summary>
    /// Where the app keeps its files.
    /// </summary>
    public static class StorageHelper
    {
        /// <summary>
        /// The SQLite file in the app's own data folder, which is created when missing.
        /// </summary>
        public static string GetLocalDBPath()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Path.Combine(folder, "BralaVex.db3");
        }
    }
}
