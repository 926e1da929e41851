using System;
using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core.UseCases.Version;

namespace MiraDex.UseCases.MacCatalyst.UseCases.Version;

/// <summary>
/// Collect Version use case class
/// </summary>
public class CollectVersionUseCase : ICollectVersionUseCase
{
    /// <summary>
    /// Execute Collect Version use case
    /// </summary>
    /// <param name="cancellationToken">Cancellation token instance</param>
    /// <returns>Collect version response type</returns>
    public Task<CollectVersionResponse> Collect(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        CollectVersionResponse response = new();

        // Add Core Library version
        var coreLibName = typeof(Common.Constants).Assembly.GetName();
        response.LibraryVersions.Add(new LibraryVersion
        {
            Key = coreLibName.Name,
            Name = "Core",
            Version = coreLibName.Version?.ToString(4) ?? string.Empty
        });

        // Add Business Library version
        var businessLibName = typeof(CollectUseCase).Assembly.GetName();
        response.LibraryVersions.Add(new LibraryVersion
        {
            Key = businessLibName.Name,
            Name = "Business",
            Version = businessLibName.Version?.ToString(4) ?? string.Empty
        });

        // There is no asynchronous work here; the finished response is wrapped so that the method
        // matches the Task-returning interface.
        return Task.FromResult(response);
    }
}
