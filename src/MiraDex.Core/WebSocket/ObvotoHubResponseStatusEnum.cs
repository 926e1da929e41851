namespace MiraDex.Core.WebSocket;

/// <summary>
/// Specifies the possible outcomes for a response from the Obvoto hub.
/// </summary>
/// <remarks>
/// Use this enumeration to determine whether an operation with the Obvoto hub succeeded,
/// failed, or was cancelled. Handling the response status is essential for providing
/// accurate feedback to users and implementing appropriate error handling.
/// </remarks>
public enum ObvotoHubResponseStatusEnum
{
    Success,
    Failed,
    /// <summary>
    /// Kept separate from Failed so a user cancel is not reported as an error.
    /// </summary>
    Cancelled
}
