using System;
using System.IO;
using MISSyncCore.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MISSync.Tests
{
    /// <summary>
    /// Points the program's data folder at a fresh temporary folder, as Main does with /config=.
    /// </summary>
    public static class TestData
    {
        public static string NewDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "missync-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Constants.AppDataFilesLocation = folder;
            Constants.MISSyncClientVerion = typeof(MISSyncMain).Assembly.GetName().Version;
            Assert.True(Config.ValidFile());
            return folder;
        }

        public static string WriteFile(string folder, string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
