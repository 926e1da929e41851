namespace MiraDex.UseCases.MacCatalyst.UseCases.Ioreg;

public interface IIoregUseCase
{
    /// <summary>
    /// Writes ioreg output under the output path.
    /// </summary>
    Task Collect(string output, CancellationToken cancellationToken = default);
}
