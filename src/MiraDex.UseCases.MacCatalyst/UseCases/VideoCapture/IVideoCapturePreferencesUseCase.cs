/*
 * Collect takes an output string and an optional cancellation token, and its result is either
 * FileNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.VideoCapture;

public interface IVideoCapturePreferencesUseCase
{
    Task<VideoCapturePreferencesResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum VideoCapturePreferencesResponse
{
    FileNotFound,
    Success
}
