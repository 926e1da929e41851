/*
 * Gathers identifier values from several registry locations, formats them as an aligned text
 * table, writes the table to SentryUserId.txt in the given temp folder and returns the same text.
 * Rows are collected as (Application, Id, Timestamp) tuples, sorted by application name and
 * rendered one per line. The System row is always added, and the other rows depend on which
 * registry values exist. The method runs synchronously and checks cancellation only once, at the
 * start.
 */
namespace MiraDex.UseCases.Windows.UseCases.Sentry;

using System.Text;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.PluginInterfaces;
using System;

public class SentryUseCase : ISentryUseCase
{
    private const string SentryUserIdFileName = "SentryUserId.txt";

    private readonly IFileSystem _fileSystem;

    private readonly ILogger<SentryUseCase> _logger;

    private readonly IRegistrySystem _registrySystem;

    public SentryUseCase(ILogger<SentryUseCase> logger, IFileSystem fileSystem, IRegistrySystem registrySystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _registrySystem = registrySystem;
    }

    public Task<string> Collect(string tempPath, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Sentry User Id...");
        cancellationToken.ThrowIfCancellationRequested();
        StringBuilder stringBuilder = new StringBuilder();
        List<(string Application, string? Id, string Timestamp)> list = new List<(string, string, string)>();
        string sqmClientKeyPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\SQMClient";
        // Braces around the stored machine id are removed, so "{ABC}" becomes "ABC".
        string machineId = _registrySystem.GetValue<string>(sqmClientKeyPath, "MachineId", string.Empty)?.Trim('{', '}');
        // This row has no stored timestamp, so DateTime.MinValue is used, which renders as
        // 0001-01-01T00:00:00.
        list.Add(("System", machineId, DateTime.MinValue.ToString("yyyy-MM-ddTHH:mm:ss")));
        string sdwKeyPath = "HKEY_CURRENT_USER\\Software\\Obvoto Systems GmbH\\ClientCoefficients";
        string sdwId = _registrySystem.GetValue<string>(sdwKeyPath, "SDW", string.Empty);
        string timestamp = _registrySystem.GetValue<string>(sdwKeyPath, "SDW_timestamp", string.Empty);
        if (!string.IsNullOrEmpty(sdwId))
        {
            list.Add(("SDW", sdwId, timestamp));
        }
        string coefficientsKeyPath = "HKEY_CURRENT_USER\\Software\\obvoto\\ClientCoefficients";
        // Every value name becomes a row except names containing "timestamp" or equal to
        // "system_coefficient". Null names are also skipped, because the ?. comparison yields
        // null, which is not equal to false.
        foreach (string application in _registrySystem.GetValueNames(coefficientsKeyPath).Where(x => x?.Contains("timestamp") == false && x?.Equals("system_coefficient") == false).Order().ToList())
        {
            string id = _registrySystem.GetValue<string>(coefficientsKeyPath, application, string.Empty);
            // Each entry's timestamp is stored in a sibling value, so entry "abc" reads
            // "abc_timestamp".
            string applicationTimestamp = _registrySystem.GetValue<string>(coefficientsKeyPath, application + "_timestamp", string.Empty);
            list.Add((application, id, applicationTimestamp));
        }
        list = list.OrderBy(x => x.Application).ToList();
        foreach (var (application, id, rowTimestamp) in list)
        {
            // Application is left-aligned in 20 characters and Id in 65. Longer values are not
            // cut, so the columns shift for those rows.
            stringBuilder.AppendLine($"Application: {application,-20} Id: {id,-65} Timestamp: {rowTimestamp}");
        }
        string content = stringBuilder.ToString();
        // The returned content is what was written.
        string path = _fileSystem.PathCombine(tempPath, SentryUserIdFileName);
        _fileSystem.CreateFile(path, content);
        _logger.LogInformation("Collect Sentry User Id end!");
        return Task.FromResult(content);
    }
}
