namespace SolleTro.SilverlightApplicationLib.Enumerations
{
    /// <summary>
    /// How the application was invoked
    /// </summary>
    public enum InvokationMode
    {
        /// <summary>
        /// Install, emulate or uninstall; a new member appends after Uninstall to keep existing
        /// numeric values.
        /// </summary>
        Install,
        Emulate,
        Uninstall
    }
}
