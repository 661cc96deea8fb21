/*
 * Enumerates two initialization modes, Auto and Manual.
 */
namespace SolleTro.SilverlightApplicationLib.Enumerations
{
    public enum InitializeMode
    {
        Auto,
        Manual
    }
}
