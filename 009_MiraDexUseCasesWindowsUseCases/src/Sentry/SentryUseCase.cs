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

    public Task<string> Collect(string tempPath, CancellationToken cancellationToken = default(CancellationToken))
    {
        _logger.LogInformation("Collect Sentry User Id...");
        cancellationToken.ThrowIfCancellationRequested();
        StringBuilder stringBuilder = new StringBuilder();
        // Each row is application, user ID and timestamp; Id may be null when the registry lookup
        // returns null.
        List<(string Application, string? Id, string Timestamp)> list = new List<(string, string, string)>();
        string text = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\SQMClient";
        // The braces are trimmed so the GUID reads without its registry formatting, e.g. "{AB-12}"
        // becomes "AB-12".
        string machineId = _registrySystem.GetValue<string>(text, "MachineId", string.Empty)?.Trim('{', '}');
        // DateTime.MinValue acts as a fixed timestamp for the system row, which has no timestamp
        // value of its own.
        list.Add(("System", machineId, DateTime.MinValue.ToString("yyyy-MM-ddTHH:mm:ss")));
        string text2 = "HKEY_CURRENT_USER\\Software\\Obvoto Systems GmbH\\ClientCoefficients";
        string text3 = _registrySystem.GetValue<string>(text2, "SDW", string.Empty);
        string timestamp = _registrySystem.GetValue<string>(text2, "SDW_timestamp", string.Empty);
        // The SDW row is added only when a value is present; the system row is always added even
        // if empty.
        if (!string.IsNullOrEmpty(text3))
        {
            list.Add(("SDW", text3, timestamp));
        }
        string text4 = "HKEY_CURRENT_USER\\Software\\obvoto\\ClientCoefficients";
        // Timestamp companions and "system_coefficient" are excluded, so each remaining name is an
        // application whose timestamp is read from "<name>_timestamp".
        foreach (string item3 in _registrySystem.GetValueNames(text4).Where((string? x) => x?.Contains("timestamp") == false && x?.Equals("system_coefficient") == false).Order().ToList())
        {
            string item = _registrySystem.GetValue<string>(text4, item3, string.Empty);
            string item2 = _registrySystem.GetValue<string>(text4, item3 + "_timestamp", string.Empty);
            list.Add((item3, item, item2));
        }
        // Rows are sorted by application name, so the system row has no fixed position in the
        // file.
        list = list.OrderBy(((string Application, string? Id, string Timestamp) x) => x.Application).ToList();
        foreach (var item4 in list)
        {
            string item5 = item4.Application;
            string id = item4.Id;
            string item6 = item4.Timestamp;
            // Fixed-width padding lines up the columns; longer values push the later fields to the
            // right.
            stringBuilder.AppendLine($"{$"Application: {item5,-20} Id: {id,-65} Timestamp: {item6}"}");
        }
        string content = stringBuilder.ToString();
        // The file name matches SentryUserIdFileName; the returned content is what was written.
        string path = _fileSystem.PathCombine(tempPath, "SentryUserId.txt");
        _fileSystem.CreateFile(path, content);
        _logger.LogInformation("Collect Sentry User Id end!");
        return Task.FromResult(content);
    }
}
