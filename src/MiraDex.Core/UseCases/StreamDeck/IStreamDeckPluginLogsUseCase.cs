namespace MiraDex.Core.UseCases.StreamDeck;

/// <summary>
/// Defines a use case for collecting Stream Deck plugin logs and writing them to a specified output location.
/// </summary>
/// <remarks>
/// Use this interface to retrieve diagnostic logs from installed Stream Deck plugins for troubleshooting or
/// support purposes. Implementations of this interface are responsible for locating plugin log files,
/// aggregating their contents, and exporting the results to the desired output. The operation is asynchronous
/// and can be cancelled if needed.
/// </remarks>
public interface IStreamDeckPluginLogsUseCase
{
    /// <summary>
    /// The output location receives the collected logs; the result tells whether the source
    /// directory was found.
    /// </summary>
    Task<StreamDeckPluginLogsResponse> Collect(string output, CancellationToken cancellationToken = default);
}
