/*
 * Collect takes an output string and an optional cancellation token, and its result is one of two
 * values, FileNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.ThunderboltDockUtility;

public interface IThunderboltDockUtilityPreferencesUseCase
{
    Task<ThunderboltDockUtilityPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum ThunderboltDockUtilityPreferencesResponse
{
    FileNotFound,
    Success
}
