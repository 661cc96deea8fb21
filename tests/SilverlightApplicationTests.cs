using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using SolleTro.SilverlightApplicationLib.Enumerations;
using SolleTro.SilverlightApplicationLib.Exceptions;
using Xunit;

namespace SolleTro.SilverlightApplicationLib.Tests
{
    public class SilverlightApplicationTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor runs before every test
        /// and resets the running app to Demo, out of browser.
        /// </summary>
        public SilverlightApplicationTests()
        {
            // The Silverlight runtime's part: the Demo app runs out of browser.
            new Application(new Uri(TestProfile.Demo), true);
        }

        [Fact]
        public void DescribesAnInstalledApp()
        {
            SilverlightApplication sla = new SilverlightApplication(new Uri(TestProfile.Demo), InitializeMode.Auto);

            Assert.Equal("Demo", sla.ApplicationName);
            Assert.Equal(new Uri(TestProfile.Demo), sla.ApplicationOrigin);
            Assert.Equal("localhost", sla.DomainName);
            // The folder name is the record's number, a dot and the domain: "1234567890" + "." +
            // "localhost".
            Assert.Equal("1234567890.localhost", sla.OOBApplicationFolderName);
            Assert.Equal(TestProfile.XapPath("1234567890.localhost"), sla.OOBApplicationXapPath);
            Assert.Equal("Demo.xap", sla.XapName);
            Assert.StartsWith(Path.Combine(TestProfile.Root, "AppData", "LocalLow", "Microsoft", "Silverlight", "is"), sla.IsolatedStoragePath);

            SilverlightApplication other = new SilverlightApplication(new Uri(TestProfile.Shop), InitializeMode.Auto);
            Assert.Equal("3456789012.www.example.com", other.OOBApplicationFolderName);
            // Shop is not the running app here, and its path begins with "Not Available" instead
            // of a profile folder.
            Assert.StartsWith("Not Available", other.IsolatedStoragePath);
        }

        [Fact]
        public void ManualModePropertiesThrowUntilInitialize()
        {
            SilverlightApplication sla = new SilverlightApplication(new Uri(TestProfile.Notes), InitializeMode.Manual);

            // In Manual mode a property read before Initialize throws; after Initialize the same
            // instance answers.
            Assert.Throws<InitializationException>(() => sla.ApplicationName);
            sla.Initialize();
            Assert.Equal("2345678901.localhost", sla.OOBApplicationFolderName);
        }

        [Fact]
        public void ListsEveryInstalledApp()
        {
            // Sorting the origins makes the check independent of the order in which index files
            // and records are listed; the expected array is already in that sorted order.
            Assert.Equal(new[] { TestProfile.Demo, TestProfile.Notes, TestProfile.Shop },
                SilverlightApplication.GetInstalledSilverlightApplications().Select(sla => sla.ApplicationOrigin.ToString()).OrderBy(s => s));
        }

        [Fact]
        public void ListsTheInstalledAppsOfTheGivenDomains()
        {
            SilverlightApplication sla = Assert.Single(SilverlightApplication.GetInstalledSilverlightApplications(new[] { "www.example.com" }));

            sla.Initialize();
            Assert.Equal(new Uri(TestProfile.Shop), sla.ApplicationOrigin);
        }

        [Fact]
        public void GivesTheRunningAppsOrigin()
        {
            // Replacing Application.Current makes Notes the running app, whose host Source is the
            // origin returned.
            new Application(new Uri(TestProfile.Notes), true);

            Assert.Equal(new Uri(TestProfile.Notes), SilverlightApplication.GetCurrentApplicationOriginUri());
        }

        [Fact]
        public void IsolatedStoragePathIsTheFolderOfTheRunningAppsStore()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A file made through the real store must appear under IsolatedStoragePath, which
                // ties that path to this store; it is removed in finally so no marker is left
                // behind.
                store.CreateFile("marker").Close();
                try
                {
                    SilverlightApplication sla = new SilverlightApplication(new Uri(TestProfile.Demo), InitializeMode.Auto);
                    Assert.True(File.Exists(Path.Combine(sla.IsolatedStoragePath, "marker")));
                }
                finally
                {
                    store.DeleteFile("marker");
                }
            }
        }

        [Fact]
        public void ARecordSeenTwiceKeepsItsFirstFolderName()
        {
            // Two records give the same xap URL with different numbers; the listing yields one
            // app, keeping the first number, 111.
            string path = TestProfile.WriteIndex("twice.test", true, "111\thttp://twice.test/A.xap", "222\thttp://twice.test/A.xap");
            try
            {
                SilverlightApplication sla = Assert.Single(SilverlightApplication.GetInstalledSilverlightApplications(new[] { "twice.test" }));
                sla.Initialize();
                Assert.Equal("111.twice.test", sla.OOBApplicationFolderName);
            }
            finally
            {
                // Without this, ListsEveryInstalledApp would find a fourth origin.
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UnreadableIndexFileThrowsInvalidDomainException(bool lastRecordWithoutLineEnd)
        {
            // With true, broken.test gets a one-record index lacking its final CR LF; with false
            // it has no index file at all. Either way the whole call throws, although localhost is
            // listed first and is readable.
            string path = lastRecordWithoutLineEnd ? TestProfile.WriteIndex("broken.test", false, "333\thttp://broken.test/B.xap") : null;
            try
            {
                Assert.Throws<InvalidDomainException>(() => SilverlightApplication.GetInstalledSilverlightApplications(new[] { "localhost", "broken.test" }));
            }
            finally
            {
                if (path != null)
                {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void ThrowsRunningModeExceptionOutOfTheBrowser()
        {
            new Application(new Uri(TestProfile.Demo), false);

            // Not running out of browser makes even Manual construction throw, before any
            // Initialize.
            Assert.Throws<RunningModeException>(() => new SilverlightApplication(new Uri(TestProfile.Demo), InitializeMode.Manual));
        }

        [Theory]
        [InlineData(InvokationMode.Install, "/install:{0} /origin:{1} /shortcut:desktop+startmenu /overwrite")]
        [InlineData(InvokationMode.Emulate, "/emulate:{0} /origin:{1} /overwrite")]
        [InlineData(InvokationMode.Uninstall, "/uninstall /origin:{1}")]
        public void LaunchesTheAppThroughSllauncher(InvokationMode im, string expected)
        {
            string log = Path.Combine(TestProfile.Root, "sllauncher-" + im + ".log");
            // Four folders up from the test output folder, then stubs/sllauncher.
            string launcher = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "sllauncher"));
            // The launcher's command line is expected in this file, read back below.
            Environment.SetEnvironmentVariable("SLLAUNCHER_LOG", log);
            SilverlightApplication sla = new SilverlightApplication(new Uri(TestProfile.Demo), InitializeMode.Auto);

            sla.InvokeSilverlightApp(launcher, im);

            // The launch does not wait for the launcher, so its line is awaited.
            string line = string.Empty;
            // Up to 100 tries 100 ms apart, about ten seconds, until the log ends in LF, so a
            // half-written line is not compared.
            for (int i = 0; i < 100 && line.EndsWith("\n") == false; i++)
            {
                Thread.Sleep(100);
                line = File.Exists(log) ? File.ReadAllText(log) : string.Empty;
            }
            // {0} is Demo's xap path in folder 1234567890.localhost and {1} its origin; the
            // Uninstall case uses only the origin.
            Assert.Equal(string.Format(expected, TestProfile.XapPath("1234567890.localhost"), TestProfile.Demo) + "\n", line);
        }
    }
}
