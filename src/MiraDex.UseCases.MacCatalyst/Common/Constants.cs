/*
 * Extends the core constants with one static list of lowercase name fragments, shared by every
 * instance.
 */
namespace MiraDex.UseCases.MacCatalyst.Common;

public class Constants : Core.Constants
{
    public Constants()
    {
    }

    /// <summary>
    /// Some entries appear both joined and spaced, such as streamdeck and stream deck.
    /// </summary>
    public static readonly List<string> FilesNeedToCollect =
    [
        "gamecapture",
        "videocapture",
        "streamdeck",
        "obvoto",
        "stream deck",
        "obvoto control center",
        "video capture",
        "wavelink",
        "capturedeviceutility",
        "coreaudiod"
    ];
}
