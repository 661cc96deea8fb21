using System;
using System.Windows;
using SolleTro.SilverlightApplicationLib;
using SolleTro.SilverlightApplicationLib.Enumerations;

namespace SolleTro.SilverlightApplicationLib.Example
{
    /// <summary>
    /// Plays the Silverlight runtime's part: the app running out of browser at the origin given first. Then lists the
    /// installed apps and, given a launcher path second, launches the running app through it in the default mode.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            new Application(new Uri(args[0]), true);
            Console.WriteLine("Current application: " + SilverlightApplication.GetCurrentApplicationOriginUri());

            foreach (SilverlightApplication sla in SilverlightApplication.GetInstalledSilverlightApplications())
            {
                Console.WriteLine();
                Console.WriteLine("ApplicationName:          " + sla.ApplicationName);
                Console.WriteLine("ApplicationOrigin:        " + sla.ApplicationOrigin);
                Console.WriteLine("DomainName:               " + sla.DomainName);
                Console.WriteLine("OOBApplicationFolderName: " + sla.OOBApplicationFolderName);
                Console.WriteLine("OOBApplicationXapPath:    " + sla.OOBApplicationXapPath);
                Console.WriteLine("XapName:                  " + sla.XapName);
                Console.WriteLine("IsolatedStoragePath:      " + sla.IsolatedStoragePath);
            }

            if (args.Length > 1)
            {
                new SilverlightApplication(SilverlightApplication.GetCurrentApplicationOriginUri(), InitializeMode.Auto).InvokeSilverlightApp(args[1]);
            }
        }
    }
}
