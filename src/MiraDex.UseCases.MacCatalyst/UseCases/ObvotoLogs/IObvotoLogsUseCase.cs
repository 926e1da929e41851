/*
 * Collect takes an output string and optional token, and its result is either DirectoryNotFound or
 * Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.ObvotoLogs;

public interface IObvotoLogsUseCase
{
    Task<ObvotoLogsResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum ObvotoLogsResponse
{
    DirectoryNotFound,
    Success
}
