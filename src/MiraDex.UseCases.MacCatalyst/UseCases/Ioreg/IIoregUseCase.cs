namespace MiraDex.UseCases.MacCatalyst.UseCases.Ioreg;

/// <summary>
/// Collects the full I/O registry dump into the output folder.
/// </summary>
public interface IIoregUseCase
{
    /// <summary>
    /// Collect ioreg (ioreg -l > ioreg)
    /// Writes ioreg output under the output path.
    /// </summary>
    Task Collect(string output, CancellationToken cancellationToken = default);

}
