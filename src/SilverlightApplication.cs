/*
 * Describes an installed Silverlight out-of-browser application by its origin URI and finds its
 * install folder, XAP file and isolated storage folder under the user's LocalLow Silverlight
 * folders. It reads those folders through COM automation with Scripting.FileSystemObject. The
 * static GetAllSilverlightApplicationFolderNames overloads parse the per-domain index files into a
 * shared URI-to-folder dictionary, and Initialize reads that dictionary. Instances must be created
 * while running out of browser, and their properties throw until Initialize has run. The
 * InvokeSilverlightApp overloads build an sllauncher command line and start it through
 * WScript.Shell to install, emulate or uninstall an application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Automation;
using SolleTro.SilverlightApplicationLib.Exceptions;
using SolleTro.SilverlightApplicationLib.Enumerations;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.ObjectModel;



namespace SolleTro.SilverlightApplicationLib
{
    public partial class SilverlightApplication
    {
        
        /// <summary>
        /// Shared cache from origin URI to the install folder name "&lt;number&gt;.&lt;domain&gt;".
        /// The array overload clears it first, while the single-domain overload only adds to it.
        /// </summary>
        private static Dictionary<Uri, string> _silverlightAppFolderNames = null;

        /// <summary>
        /// Set only at the end of Initialize; until then every property getter below throws
        /// InitializationException.
        /// </summary>
        private   bool _initializeFlag = false;
        private   string m_ApplicationName = string.Empty;
        private   Uri m_ApplicationOrigin = null;
        private   string m_DomainName = string.Empty;
        private   string m_OOBApplicationFolderName = string.Empty;
        private   string m_OOBApplicationXapPath = string.Empty;
        private   string m_IsolatedStoragePath = string.Empty;
        private   string m_XapName = string.Empty;

        /// <summary>
        /// One static collection is reused by both GetInstalledSilverlightApplications overloads
        /// and cleared on each call, so a collection returned earlier changes along with it.
        /// </summary>
        private static ObservableCollection<SilverlightApplication> _silverlightApplications;
 
    
         

        /// <summary>
        /// Every getter in this class follows the same pattern: it returns the backing field once
        /// Initialize has run and throws otherwise.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                if (_initializeFlag == true)
                {
                    return m_ApplicationName;
                }
                else
                {
                    throw new InitializationException("Properties not Initialized. Call Initialize metod to initialize");
                }
            }          
        }

        public Uri ApplicationOrigin
        {
            get
            {
                if (_initializeFlag == true)
                {
                    return m_ApplicationOrigin;
                }
                else
                {
                    throw new InitializationException("Properties not Initialized. Call Initialize metod to initialize");
                }
    
            }
        }
        public string DomainName
        {
            get
            {
                if (_initializeFlag == true)
                {
                    return m_DomainName;
                }
                else
                {
                    throw new InitializationException("Properties not Initialized. Call Initialize metod to initialize");
                }
   
            }
        }
        public string OOBApplicationFolderName
        {
            get
            {
                if (_initializeFlag == true)
                {
                    return m_OOBApplicationFolderName;
                }
                else
                {
                    throw new InitializationException("Properties not Initialized. Call Initialize metod to initialize");
                }
       
            }
        }
        public string OOBApplicationXapPath
        {
            get
            {
                if (_initializeFlag == true)
                {
                    return m_OOBApplicationXapPath;
                }
                else
                {
                    throw new InitializationException("Properties not Initialized. Call Initialize metod to initialize");
                }
   
      
            }
        }
        public string IsolatedStoragePath
        {
            get
            {
                if (_initializeFlag == true)
                {
                    return m_IsolatedStoragePath;
                }
                else
                {
                    throw new InitializationException("Properties not Initialized. Call Initialize metod to initialize");
                }

            }
        }
        public string XapName
        {
            get
            {
                if (_initializeFlag == true)
                {
                    return m_XapName;
                }
                else
                {
                    throw new InitializationException("Properties not Initialized. Call Initialize metod to initialize");
                }
    
            }
        }


        /// <summary>
        /// Throws RunningModeException unless the current application runs out of browser. With
        /// InitializeMode.Auto the properties are filled at once; with any other mode the caller
        /// must call Initialize before reading them.
        /// </summary>
        public SilverlightApplication(Uri originUri,InitializeMode im)
        {
            bool isOOB = Application.Current.IsRunningOutOfBrowser;
            if (isOOB == false)
            {
                throw new RunningModeException("Application should run in Out Of Browser mode to use this class");
            }

            this.m_ApplicationOrigin = originUri;

            if (im == InitializeMode.Auto)
            {
                Initialize();
            }
   
        }

      
        public void Initialize()
        {
            m_ApplicationName = Path.GetFileNameWithoutExtension(m_ApplicationOrigin.ToString());
            m_DomainName = GetDomainName(m_ApplicationOrigin.ToString());
            // GetIsolatedStoragePath writes into the store of the running application, so it can
            // only find the path when this instance describes that application.
            if (new Uri(Application.Current.Host.Source.AbsoluteUri) == this.m_ApplicationOrigin)
            {
                m_IsolatedStoragePath = GetIsolatedStoragePath();
            }
            else
            {
                m_IsolatedStoragePath = "Not Available. Available only if it is the current application";
            }

            // This can reread the domain's index file. It throws if the origin is still not listed
            // there.
            m_OOBApplicationFolderName = GetOOBFolderName(this.m_ApplicationOrigin.ToString(), this.m_DomainName);
            // The parent of the roaming ApplicationData folder is the user's AppData folder, and
            // the out-of-browser install folder lies under its LocalLow branch.
            m_OOBApplicationXapPath = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)) + @"\LocalLow\Microsoft\Silverlight\OutOfBrowser\" + m_OOBApplicationFolderName + @"\application.xap";
            m_XapName = Path.GetFileName(this.m_ApplicationOrigin.ToString());
            _initializeFlag = true;
        }
        
        private string GetDomainName(string appOrigin)
        {
            bool isDomainIpAddress = false;
            string[] strSplits = appOrigin.Split('/');

            foreach (string s in strSplits)
            {
                // The flag is checked before the "http" test, so the scheme segment itself is
                // never taken as the host.
                if (isDomainIpAddress == true)
                {
                    if (s.Length > 0)
                    {
                        strSplits[0] = s.Split(':')[0];
                        break;
                    }
                }

                if (s.Contains("http"))
                {
                    isDomainIpAddress = true;
                }
            }
            return strSplits[0];
        }
        /// <summary>
        /// Loads the domain's index on first use. On a miss it reloads that domain into the shared
        /// dictionary and looks the origin up again.
        /// </summary>
        private string GetOOBFolderName(string appOrigin,string domainName)
        {
            string folderName = string.Empty;
            if (_silverlightAppFolderNames == null)
            {
                GetAllSilverlightApplicationFolderNames(domainName);
            }

            if (_silverlightAppFolderNames.ContainsKey(new Uri(appOrigin)))
            {
                folderName = _silverlightAppFolderNames[new Uri(appOrigin)];
            }
            else
            {
                GetAllSilverlightApplicationFolderNames(domainName);
                folderName = _silverlightAppFolderNames[new Uri(appOrigin)];
            }
            return folderName;
        }
        /// <summary>
        /// These instance overloads forward to the static overloads with this instance.
        /// </summary>
        public void InvokeSilverlightApp()
        {
            InvokeSilverlightApp(this);
            
        }
        public void InvokeSilverlightApp(string SllauncherPath)
        {
            InvokeSilverlightApp(this,SllauncherPath);
        }
        public void InvokeSilverlightApp(string SllauncherPath, InvokationMode im)
        {
            InvokeSilverlightApp(this, SllauncherPath, im);
        }

     
        
        /// <summary>
        /// Creates an empty file with a GUID name in the application's user store and searches the
        /// isolated storage tree on disk for the folder that holds it. It then deletes the file.
        /// The GUID makes the file name unique, so the folder found is this store's folder.
        /// </summary>
        private string GetIsolatedStoragePath()
        {
            string tempFileName = Guid.NewGuid().ToString();

            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            IsolatedStorageFileStream tempFile = new IsolatedStorageFileStream(tempFileName, FileMode.Create, store);
            tempFile.Close();
            
            string path = FindISFilePath(tempFileName);
            store.DeleteFile(tempFileName);

            return path;
        }
        /// <summary>
        /// Each instance is created with InitializeMode.Auto. Its Initialize call then finds its
        /// folder name in the dictionary that was just filled.
        /// </summary>
        public static ObservableCollection<SilverlightApplication> GetInstalledSilverlightApplications()
        {
            if (_silverlightApplications == null)
            {
                _silverlightApplications = new ObservableCollection<SilverlightApplication>();
            }

            _silverlightApplications.Clear();

            Dictionary<Uri, String> dictAppFolderNames = GetAllSilverlightApplicationFolderNames();

            foreach (Uri url in dictAppFolderNames.Keys)
            {
                SilverlightApplication sla = new SilverlightApplication(url,InitializeMode.Auto);
                _silverlightApplications.Add(sla);
            }

            return _silverlightApplications;

        }
        /// <summary>
        /// These instances use InitializeMode.Manual, so their properties throw until Initialize is
        /// called on each one.
        /// </summary>
        public static ObservableCollection<SilverlightApplication> GetInstalledSilverlightApplications(string [] domainNames)
        {
            if (_silverlightApplications == null)
            {
                _silverlightApplications = new ObservableCollection<SilverlightApplication>();
            }

            _silverlightApplications.Clear();

            Dictionary<Uri, String> dictAppFolderNames = GetAllSilverlightApplicationFolderNames(domainNames);

            foreach (Uri url in dictAppFolderNames.Keys)
            {
                SilverlightApplication sla = new SilverlightApplication(url, InitializeMode.Manual);
                _silverlightApplications.Add(sla);
            }

            return _silverlightApplications;

        }
        public static Uri GetCurrentApplicationOriginUri()
        {

            return new Uri(Application.Current.Host.Source.AbsoluteUri);

        }

        private static Dictionary<Uri, String> GetAllSilverlightApplicationFolderNames()
        {
            // The index folder holds one file per domain, named after it.
            List<string> domainNames = new List<string>();
            dynamic FSO = AutomationFactory.CreateObject("Scripting.FileSystemObject");

            // GetIndexFilePath with an empty domain gives the index folder itself, with a trailing
            // backslash.
            foreach (dynamic indexFile in FSO.GetFolder(GetIndexFilePath(string.Empty)).Files)
            {
                domainNames.Add(indexFile.Name);
            }

            return GetAllSilverlightApplicationFolderNames(domainNames.ToArray());
        }
        /// <summary>
        /// Returns the shared dictionary instance itself, refilled from only the given domains.
        /// </summary>
        private static Dictionary<Uri, String> GetAllSilverlightApplicationFolderNames(string [] domainNames)
        {
            if (_silverlightAppFolderNames == null)
            {
                _silverlightAppFolderNames = new Dictionary<Uri, String>();
            }

            _silverlightAppFolderNames.Clear();

            foreach (string dname in domainNames )
            {
                GetAllSilverlightApplicationFolderNames(dname);
            }

            return _silverlightAppFolderNames;
        }
        /// <summary>
        /// Parses one domain's index file and adds each of its records to the shared dictionary.
        /// </summary>
        private static void GetAllSilverlightApplicationFolderNames(string domainName)
        {
            if (_silverlightAppFolderNames == null)
            {
                _silverlightAppFolderNames = new Dictionary<Uri, String>();
            }

            string indexFilePath = GetIndexFilePath(domainName);

            dynamic FSO = AutomationFactory.CreateObject("Scripting.FileSystemObject");
            dynamic TextStream = null;

            // Any failure in here is rethrown as InvalidDomainException carrying the original
            // message, including a failure to open the file or to parse a record URI. The finally
            // block closes the stream in every case.
            try
            {
                TextStream = FSO.OpenTextFile(indexFilePath);
                string tempRecord = string.Empty;

                while (true)
                {
                    tempRecord = TextStream.ReadLine();

                    // Reading stops at a line made of a single NUL character.
                    if (tempRecord == "\0")
                    {
                        break;
                    }
                    AddToFolderNameDictionary(tempRecord, domainName);

                   }
            }
            catch (Exception ex)
            {
                throw new InvalidDomainException("Please check the Domain Name Given : "+ex.Message);
            }
            finally
            {
                if (TextStream != null)
                {
                    TextStream.Close();
                }
            }
        }


        /// <summary>
        /// For a domain "localhost" this ends in
        /// "...\AppData\LocalLow\Microsoft\Silverlight\OutOfBrowser\index\localhost".
        /// </summary>
        private static string GetIndexFilePath(string domainName)
        {
            string filePath = string.Empty;
            // The parent of the roaming application data folder is the user's AppData folder, and
            // the LocalLow path is built from there.
            filePath = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            filePath = filePath + @"\LocalLow\Microsoft\Silverlight\OutOfBrowser\index\" + domainName;
            return filePath;
        }
        private static void AddToFolderNameDictionary(string tempRecord, string domainName)
        {
            tempRecord = ClearControlCharactersAndWhiteSpaces(tempRecord);
            string appUri = GetApplicationUriFromRecord(tempRecord);
            string folderName = GetFolderNumberFromRecord(tempRecord) + "." + domainName;

            if (_silverlightAppFolderNames.ContainsKey(new Uri(appUri))==false)
            {
                _silverlightAppFolderNames.Add((new Uri(appUri)), folderName);
            }
        }
        /// <summary>
        /// Removes every control and whitespace character, including any inside the record, not
        /// just at its ends.
        /// </summary>
        private static string ClearControlCharactersAndWhiteSpaces(string tempRecord)
        {
          
            string cleanRecord = string.Empty;
            foreach (char c in tempRecord.ToCharArray())
            {
                if (Char.IsControl(c) == false && Char.IsWhiteSpace(c) == false)
                {
                    cleanRecord += c;
                }
            }
            return cleanRecord;
        }
        /// <summary>
        /// Drops the leading digits. IndexOf finds the first non-digit at its own position because
        /// every earlier character is a digit. An all-digit or empty record returns an empty
        /// string, and the Uri constructor in the caller then throws.
        /// </summary>
        private static string GetApplicationUriFromRecord(string tempRecord)
        {
            string record = string.Empty;
            foreach (char c in tempRecord.ToCharArray())
            {
                if (Char.IsDigit(c) == false)
                {
                    record = tempRecord.Remove(0, tempRecord.IndexOf(c));
                    break;
                }
            }
            return record;
        }
        /// <summary>
        /// Collects only the leading run of digits and returns an empty string if the record starts
        /// with a non-digit.
        /// </summary>
        private static string GetFolderNumberFromRecord(string tempRecord)
        {
            string folderNumber = string.Empty;
            foreach (char c in tempRecord.ToCharArray())
            {
                if (Char.IsDigit(c) == true)
                {
                    folderNumber += c;
                }
                else
                {
                    break;
                }
            }
            return folderNumber;
        }

        /// <summary>
        /// Uses a fixed launcher location and, through the next overload, InvokationMode.Emulate.
        /// </summary>
        public static void InvokeSilverlightApp( SilverlightApplication SLApplication)
        {
            string defaultSLLauncherPath = @"C:\Program Files\Microsoft Silverlight\sllauncher.exe";

            InvokeSilverlightApp(SLApplication, defaultSLLauncherPath);
            
        }
        public static void InvokeSilverlightApp(SilverlightApplication SLApplication, string SllauncherPath)
        {
            InvokeSilverlightApp(SLApplication,SllauncherPath, InvokationMode.Emulate);
        }

        /// <summary>
        /// Reads ApplicationOrigin and, for install or emulate, OOBApplicationXapPath, so an
        /// uninitialized instance throws here. A mode not handled by the switch leaves the
        /// arguments empty, and the launcher runs with none.
        /// </summary>
        public static void InvokeSilverlightApp(SilverlightApplication SLApplication, string SllauncherPath, InvokationMode im)
        {
            string origin = "/origin:\"" + SLApplication.ApplicationOrigin + "\"";
            string arguments = string.Empty;
            switch (im)
            {
                case InvokationMode.Install:
                    // Installs from the stored XAP, adds desktop and Start menu shortcuts, and
                    // overwrites an existing install.
                    arguments = "/install:\"" + SLApplication.OOBApplicationXapPath + "\" " + origin + " /shortcut:desktop+startmenu /overwrite";
                    break;
                case InvokationMode.Emulate:
                    arguments = "/emulate:\"" + SLApplication.OOBApplicationXapPath + "\" " + origin + " /overwrite";
                    break;
                case InvokationMode.Uninstall:
                    // Uninstall needs only the origin, not the XAP path.
                    arguments = "/uninstall " + origin;
                    break;
            }

            dynamic WShell = AutomationFactory.CreateObject("WScript.Shell");
            // The launcher path is quoted so paths with spaces work. Run is called with only the
            // command, so it does not wait for the launcher to exit.
            WShell.Run("\"" + SllauncherPath + "\" " + arguments);
        }

        /// <summary>
        /// Holds the result of the recursive search. It is not reset before a search, so a search
        /// with no match returns what an earlier search left, or an empty string at first.
        /// </summary>
        private static string _tempISPath = string.Empty;
        private static string FindISFilePath(string fileName)
        {
            // This is the root of the on-disk isolated storage tree, built from the AppData folder
            // as in GetIndexFilePath.
            string folder = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            folder= folder + @"\LocalLow\Microsoft\Silverlight\is\";

            dynamic FSO = AutomationFactory.CreateObject("Scripting.FileSystemObject");

            dynamic rootFolder = FSO.GetFolder(folder);
            GetISFilePathInRootFolder(rootFolder, fileName);

            return _tempISPath;
            
        }


        /// <summary>
        /// Searches depth-first. If the file is in this folder, the method records the folder's
        /// path and does not go into its subfolders. Sibling folders are still searched, so a later
        /// match would overwrite an earlier one.
        /// </summary>
        private static void GetISFilePathInRootFolder(dynamic folder,string fileName)
        {
                    dynamic FSO = AutomationFactory.CreateObject("Scripting.FileSystemObject");
                    if (FSO.FileExists(folder.Path + "\\" + fileName))
                    {
                        _tempISPath = folder.Path;
                    } 
                    else
                    {
                        foreach (var subFolder in folder.Subfolders)
                        {
                            GetISFilePathInRootFolder(subFolder, fileName);

                        }
                    }          

        }
      
    
    }
}
