using System.Net.Http;
using System.Text;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Models;
using MiraDex.UseCases.Windows.PluginInterfaces;
using System.Globalization;

namespace MiraDex.UseCases.Windows.UseCases.InstalledUpdates;

/// <summary>
/// Use case for collecting installed system updates/patches from a Windows device.
/// </summary>
public class InstalledUpdatesUseCase : IInstalledUpdatesUseCase
{
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<InstalledUpdatesUseCase> _logger;
    private readonly ISystemInformation _systemInformation;

    /// <summary>
    /// Initializes a new instance of the InstalledUpdatesUseCase class.
    /// </summary>
    public InstalledUpdatesUseCase(ILogger<InstalledUpdatesUseCase> logger,
        ISystemInformation systemInformation,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _systemInformation = systemInformation;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Collects information about installed system updates/patches from Windows Update.
    /// Supports both online and offline collection modes with automatic internet connectivity detection.
    /// </summary>
    /// <param name="output">The output directory path where the installed updates CSV file will be saved.</param>
    /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
    /// <returns>
    /// <see cref="InstalledUpdatesResponse.Success"/> if updates were collected and saved successfully,
    /// or <see cref="InstalledUpdatesResponse.CreateFileFailed"/> if the output file could not be created.
    /// </returns>
    public async Task<InstalledUpdatesResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Installed Updates...");

        cancellationToken.ThrowIfCancellationRequested();

        output = _fileSystem.PathCombine(output, "InstalledSystemUpdates.csv");

        // The connectivity result only chooses the lookup mode passed to
        // GetInstalledSystemUpdates.
        var isOnline = await CheckForInternetConnection();

        var installedUpdates = _systemInformation.GetInstalledSystemUpdates(isOnline);

        // Sort by hot fix ID in descending order.
        installedUpdates.Sort((info1, info2) => string.Compare(info2.HotFixId, info1.HotFixId, StringComparison.Ordinal));

        var outputString = new StringBuilder();

        foreach (var installedUpdate in installedUpdates)
        {
            var hotFixId = installedUpdate.HotFixId;
            // ToShortDateString uses the current culture, so the date format in the file varies
            // between machines.
            var installedOn = installedUpdate.InstalledOn.ToShortDateString();
            var description = installedUpdate.Description;
            var caption = installedUpdate.Caption;
            var details = installedUpdate.Details;

            // Negative widths left-align and pad each column; longer values are not cut and push
            // later columns right.
            var itemLine = $"{hotFixId,-11}; {installedOn,-11}; {description,-16}; {caption,-45}; {details}";
            outputString.AppendLine(itemLine);
        }

        var outputContent = outputString.ToString();

        if (!_fileSystem.CreateFile(output, outputContent))
        {
            _logger.LogWarning("Failed to create file at {Path}", output);
            // The content is logged so the data is not lost when the file cannot be written.
            _logger.LogDebug(outputContent);

            return InstalledUpdatesResponse.CreateFileFailed;
        }

        _logger.LogInformation("Collect Installed Updates end!");

        return InstalledUpdatesResponse.Success;
    }

    /// <summary>
    /// Checks for Internet connectivity using active connections based on the current system culture.
    /// </summary>
    /// <returns>True if Internet connection is available; otherwise, false.</returns>
    private async Task<bool> CheckForInternetConnection(TimeSpan? timeout = null)
    {
        try
        {
            // InstalledUICulture is the operating system's UI language, not the user's; names
            // starting with "fa" or "zh" get a different probe URL.
            var url = CultureInfo.InstalledUICulture switch
            {
                { Name: var n } when n.StartsWith("fa") => "http://www.aparat.com",
                { Name: var n } when n.StartsWith("zh") => "http://www.baidu.com",
                _ => "http://www.gstatic.com/generate_204"
            };

            // A new HttpClient is made per call and not disposed; the default timeout is ten
            // seconds.
            var client = new HttpClient() { Timeout = timeout ?? TimeSpan.FromSeconds(10) };
            // Any exception, including timeout or a non-success status, makes the check report
            // offline.
            await client.GetStringAsync(url);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
