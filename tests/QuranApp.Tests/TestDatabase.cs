using System;
using System.IO;

namespace QuranApp.Tests
{
    /// <summary>
    /// Points |DataDirectory| at a private copy of the test output's DB folder, so tests that
    /// write never touch the copied template.
    /// </summary>
    static class TestDatabase
    {
        private static readonly object gate = new object();
        private static string folder;

        public static void Use()
        {
            lock (gate)
            {
                if (folder != null)
                    return;
                folder = Path.Combine(Path.GetTempPath(), "QuranAppTests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(folder, "DB"));
                foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "DB")))
                    File.Copy(file, Path.Combine(folder, "DB", Path.GetFileName(file)));
                AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            }
        }
    }
}
