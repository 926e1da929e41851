/*
 * Gathers a hardware UUID through a bash pipeline. For each com.obvoto.*.plist in the user's
 * Preferences folder, it also gathers one client identifier with its timestamp. The rows are
 * sorted by application name, formatted as fixed-width lines, written to the output folder and
 * returned. A plist without a matching key adds no row, so the result holds at least the System
 * row.
 */
using System.Text;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.Plugins.Plist;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

namespace MiraDex.UseCases.MacCatalyst.UseCases.Sentry;

/// <summary>
/// Writes SentryUserId.txt listing the hardware UUID and each Obvoto app's client identifier and
/// timestamp, and returns the same text.
/// </summary>
public class SentryUseCase : ISentryUseCase
{
    private readonly ILogger<SentryUseCase> _logger;
    private readonly IFileSystem _fileSystem;
    private readonly IDirectorySystem _directorySystem;
    private readonly IPlist _plist;
    private readonly ISpawnProcess _spawnProcess;
    
    private const string SentryUserIdFileName = "SentryUserId.txt";
    private readonly string _obvotoProductPreferencesPath;

    public SentryUseCase(ILogger<SentryUseCase> logger, IFileSystem fileSystem, IDirectorySystem directorySystem,
        IPlist plist, ISpawnProcess spawnProcess)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _directorySystem = directorySystem;
        _plist = plist;
        _spawnProcess = spawnProcess;
        // Built once from the home folder; searched below for com.obvoto.*.plist files.
        _obvotoProductPreferencesPath = _fileSystem.PathCombine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Preferences");
    }

    public async Task<string> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Sentry User Ids...");

        cancellationToken.ThrowIfCancellationRequested();

        var sb = new StringBuilder();
        var listPayload = new List<(string, string, string)>();
        
        // awk prints the third field of each line containing UUID. For example, 'Hardware UUID:
        // <value>' splits into Hardware, UUID: and <value>, so <value> is printed.
        var systemIdCommand = "system_profiler SPHardwareDataType | awk '/UUID/ {print $3}'";
        var systemId = await _spawnProcess.ExecuteBashReturnOutput(systemIdCommand, cancellationToken);
        systemId = systemId.Trim();
        // The System row has no timestamp, so it carries DateTime.MinValue, the same fallback used
        // for a missing application timestamp.
        listPayload.Add(("System", systemId, DateTime.MinValue.ToString("yyyy-MM-ddTHH:mm:ss")));
        
        var preferencesFiles = _directorySystem.GetFiles(_obvotoProductPreferencesPath, "com.obvoto.*.plist");
        foreach (var preferencesFile in preferencesFiles)
        {
            // Read assumes the plist root is a dictionary; any other root throws.
            var preferencesFileContent = _plist.Read(preferencesFile);
            // Keeps keys such as client_identifier_<app> and client_identifier_<app>_timestamp,
            // and leaves out client_identifier_system_coefficient.
            var findClientIdentifier = preferencesFileContent
                .Where(x => x.Key.StartsWith("client_identifier"))
                .Where(x => x.Key != "client_identifier_system_coefficient")
                .ToList();
            if (findClientIdentifier.Count > 0)
            {
                // The first matching key alone sets the application name. Removing the prefix and
                // the _timestamp suffix makes both key forms give the same name, so
                // client_identifier_studio_timestamp gives studio. Each plist adds at most one
                // row.
                var findClientIdentifierItem = findClientIdentifier.FirstOrDefault();
                var applicationName = findClientIdentifierItem.Key.Replace("client_identifier_", string.Empty)
                    .Replace("_timestamp", string.Empty);
                
                // A missing key yields a default pair whose value is null, which becomes an empty
                // identifier.
                var findClientIdentifierName =
                    findClientIdentifier.FirstOrDefault(x => x.Key == "client_identifier_" + applicationName);
                var clientIdentifier = findClientIdentifierName.Value?.ToString() ?? string.Empty;

                var findClientIdentifierTimestamp = findClientIdentifier.FirstOrDefault(x =>
                    x.Key == "client_identifier_" + applicationName + "_timestamp");
                // The timestamp is used only if the value is stored as a date. A missing key or
                // any other type falls back to DateTime.MinValue.
                var timestampValue = findClientIdentifierTimestamp.Value as DateTime?;
                var timestamp = timestampValue ?? DateTime.MinValue;
                var timestampString = timestamp.ToString("yyyy-MM-ddTHH:mm:ss");
                
                listPayload.Add((applicationName, clientIdentifier, timestampString));
            }
        }

        // Rows are ordered with the default string comparison, so System is placed among the
        // application rows rather than always first.
        listPayload = listPayload
            .OrderBy(x => x.Item1)
            .ToList();
        
        foreach (var payload in listPayload)
        {
            var (applicationName, clientIdentifier, timestamp) = payload;
            // The negative widths pad the name to 20 characters and the identifier to 65 so the
            // columns line up. Longer values are written in full and push the rest of the line
            // right.
            sb.AppendLine($"Application: {applicationName,-20} Id: {clientIdentifier,-65} Timestamp: {timestamp}");
        }

        var content = sb.ToString();
        
        var filePath = _fileSystem.PathCombine(output, SentryUserIdFileName);
        _fileSystem.CreateFile(filePath, content);
        
        _logger.LogInformation("Collect Sentry User Ids end!");
        return content;
    }
}
