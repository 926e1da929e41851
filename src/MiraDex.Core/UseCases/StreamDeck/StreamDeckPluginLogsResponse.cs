namespace MiraDex.Core.UseCases.StreamDeck;

/// <summary>
/// Specifies the possible outcomes when attempting to access Stream Deck plugin logs.
/// </summary>
/// <remarks>
/// Use this enumeration to determine the result of a plugin log retrieval operation, such as when
/// requesting diagnostic information from the Stream Deck application. This enum helps distinguish between
/// successful retrieval and common error conditions, enabling more robust error handling and user feedback.
/// </remarks>
public enum StreamDeckPluginLogsResponse
{
    /// <summary>
    /// Returned when the plugin log directory is missing, so nothing was collected.
    /// </summary>
    DirectoryNotFound,
    Success,
    Failure
}
