namespace MiraDex.Core.UseCases.ZipDirectory;

/// <summary>
/// Defines a use case for compressing a directory into a zip archive.
/// </summary>
/// <remarks>
/// Implementations of this interface are responsible for handling the logic required to create a zip archive from a specified directory, including making the archive and setting file attributes as needed. This interface is typically used in scenarios where files need to be archived for support or diagnostic purposes.
/// </remarks>
public interface IZipDirectoryUseCase
{
    Task<bool> Execute(string sourceDirectoryName, string destinationArchiveFileName,
        CancellationToken cancellationToken = default);
}
