/*
 * Reports the name and four-part version of two assemblies, located through Common.Constants and
 * CollectUseCase and labelled Core and Business. Any missing value becomes an empty string.
 */
using System.Reflection;
using MiraDex.Core.UseCases.Version;

namespace MiraDex.UseCases.Windows.UseCases.Version;

public class VersionUseCase : IVersionUseCase
{
    public Task<CollectVersionResponse> Collect(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var coreVersion = new LibraryVersion()
        {
            Key = Assembly.GetAssembly(typeof(Common.Constants))?.GetName().Name ?? string.Empty,
            Name = "Core",
            Version = Assembly.GetAssembly(typeof(Common.Constants))?.GetName().Version?.ToString(4) ?? string.Empty
        };

        var businessVersion = new LibraryVersion()
        {
            Key = Assembly.GetAssembly(typeof(CollectUseCase))?.GetName().Name ?? string.Empty,
            Name = "Business",
            Version = Assembly.GetAssembly(typeof(CollectUseCase))?.GetName().Version?.ToString(4) ?? string.Empty
        };

        var response = new CollectVersionResponse();
        response.LibraryVersions.Add(coreVersion);
        response.LibraryVersions.Add(businessVersion);

        return Task.FromResult(response);
    }
}
