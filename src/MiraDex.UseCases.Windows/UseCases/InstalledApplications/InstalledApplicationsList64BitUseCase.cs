using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Models;
using MiraDex.UseCases.Windows.PluginInterfaces;
using System.Text;

namespace MiraDex.UseCases.Windows.UseCases.InstalledApplications;

/// <summary>
/// Use case for collecting information about installed 64-bit applications from a Windows device.
/// </summary>
public class InstalledApplicationsList64BitUseCase : IInstalledApplicationsList64BitUseCase
{
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<InstalledApplicationsList64BitUseCase> _logger;
    private readonly IRegistrySystem _registry;
    private readonly IPackageInfoManager _packageInfoManager;

    /// <summary>
    /// Initializes a new instance of the InstalledApplicationsList64BitUseCase class.
    /// </summary>
    public InstalledApplicationsList64BitUseCase(ILogger<InstalledApplicationsList64BitUseCase> logger,
        IRegistrySystem registry,
        IFileSystem fileSystem,
        IPackageInfoManager packageInfoManager)
    {
        _logger = logger;
        _registry = registry;
        _fileSystem = fileSystem;
        _packageInfoManager = packageInfoManager;
    }

    /// <summary>
    /// Collects information about installed 64-bit applications from the Windows device.
    /// Reads application information from Windows registry and saves it to a log file.
    /// </summary>
    /// <param name="output">The output directory path where the installed applications file will be saved.</param>
    /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
    /// <returns>
    /// <see cref="InstalledApplicationsListResponse.Success"/> if applications were collected and saved successfully.
    /// </returns>
    public Task<InstalledApplicationsListResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Installed Applications 64-bit...");

        cancellationToken.ThrowIfCancellationRequested();

        var outputFilePath = _fileSystem.PathCombine(output, "Applications64bit.log");

        // Get registry applications and modern apps with 64-bit architecture
        var registryApplications = _registry.ReadRegistryApplications(true);
        var modernApplications = _packageInfoManager.FindPackagesForUserByArchitecture(true);

        var installedApplications = registryApplications.Concat(modernApplications).ToList();

        // Entries with the same Name are merged, keeping the highest parsable version; unparsable
        // versions rank as 0.0.
        var distinctApplications = installedApplications
            .GroupBy(app => app.Name)
            .Select(group => group.OrderByDescending(app => System.Version.TryParse(app.Version, out var version) ? version : new System.Version(0, 0)).First())
            .OrderBy(app => app.Name)
            .ToList();

        var outputString = new StringBuilder();

        foreach (var item in distinctApplications)
        {
            var name = GetSubString(item.Name, 75);
            var publisher = GetSubString(item.Publisher, 30);
            var version = item.Version;
            // DateTime.MinValue marks an unknown install date and prints as an empty column.
            var installDate = item.InstallDate != DateTime.MinValue ? item.InstallDate.ToShortDateString() : string.Empty;
            var itemLine = $"Application: {name,-75} Publisher: {publisher,-30} Version: {version,-20} Date: {installDate}";
            outputString.AppendLine(itemLine);
        }

        var outputContent = outputString.ToString();
        // The CreateFile result is ignored, so Success is returned even if the file was not
        // written.
        _fileSystem.CreateFile(outputFilePath, outputContent);

        _logger.LogInformation("Collect Installed Applications 64-bit end!");

        return Task.FromResult(InstalledApplicationsListResponse.Success);
    }

    /// <summary>
    /// Gets a substring from the input string, ensuring the result does not exceed the specified maximum length.
    /// </summary>
    private string GetSubString(string inputString, int maxLength)
    {
        // A null name or publisher throws here, since Length is read without a check.
        if (inputString.Length <= maxLength)
        {
            return inputString;
        }

        // With maxLength 75, 37 leading and 37 trailing characters are kept around one ellipsis,
        // giving 75.
        var firstCharCount = maxLength / 2;
        var lastCharCount = maxLength - firstCharCount - 1; // account for ellipsis
        return inputString[..firstCharCount] + "…" + inputString[^lastCharCount..];
    }
}
