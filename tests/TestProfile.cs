using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

// The library's caches and Application.Current are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolleTro.SilverlightApplicationLib.Tests
{
    /// <summary>
    /// A user profile in a temporary folder, laid out as on Windows (application data is AppData\Roaming), set up
    /// before any test runs, with the index files of two domains.
    /// </summary>
    internal static class TestProfile
    {
        public const string Demo = "http://localhost:5000/ClientBin/Demo.xap";
        public const string Notes = "http://localhost:5000/ClientBin/Notes.xap";
        public const string Shop = "http://www.example.com/ClientBin/Shop.xap";

        public static readonly string Root = Path.Combine(Path.GetTempPath(), "SilverlightApplicationLib.Tests." + Guid.NewGuid().ToString("N"));
        private static readonly string m_Silverlight = Path.Combine(Root, "AppData", "LocalLow", "Microsoft", "Silverlight");

        [ModuleInitializer]
        internal static void Create()
        {
            Directory.CreateDirectory(Path.Combine(Root, "AppData", "Roaming"));
            Directory.CreateDirectory(Path.Combine(m_Silverlight, "is"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "AppData", "Roaming"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_Silverlight, "is"));
            WriteIndex("localhost", true, "1234567890\t" + Demo, "2345678901\t" + Notes);
            WriteIndex("www.example.com", true, "3456789012\t" + Shop);
        }

        /// <summary>
        /// Writes a domain's index file as UTF-16LE with no byte-order mark, each record ended by CR LF unless
        /// lastLineEnd is false for the last one. Returns its path.
        /// </summary>
        public static string WriteIndex(string domainName, bool lastLineEnd, params string[] records)
        {
            string path = Path.Combine(m_Silverlight, "OutOfBrowser", "index", domainName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string text = string.Join("\r\n", records) + (lastLineEnd ? "\r\n" : string.Empty);
            File.WriteAllBytes(path, Encoding.Unicode.GetBytes(text));
            return path;
        }

        public static string XapPath(string appId)
        {
            return Path.Combine(Root, "AppData") + @"\LocalLow\Microsoft\Silverlight\OutOfBrowser\" + appId + @"\application.xap";
        }
    }
}
