/*
 * Contract with one asynchronous Execute call taking an output string and optional cancellation
 * token.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.SetPermission;

public interface ISetPermissionUseCase
{
    Task Execute(string output, CancellationToken cancellationToken = default);
}
