// Stand-in for Silverlight's AutomationFactory (COM automation, which does not exist here). CreateObject makes a new
// working replacement for a ProgID it knows and throws for any other.
using System;

namespace System.Runtime.InteropServices.Automation
{
    public static class AutomationFactory
    {
        public static object CreateObject(string progID)
        {
            switch (progID)
            {
                case "Scripting.FileSystemObject":
                    return new Scripting.FileSystemObject();
                case "WScript.Shell":
                    return new WScript.Shell();
                default:
                    throw new Exception("Failed to create an object instance for the specified ProgID: " + progID);
            }
        }
    }
}
