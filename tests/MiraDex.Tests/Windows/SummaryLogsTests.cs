/*
 * Drives the three summary-log use cases end to end through the real file and directory systems.
 * Summarize first checks that the use case reports a missing log. It then writes two logs under
 * the logs folder of the chosen product and reads back the summary file written above that folder.
 * Each test passes the shared header, with or without the timestamped session, and looks for lines
 * in the summary text. The same session gives different warning groupings for each use case.
 */
using MiraDex.Core.Plugins.Logger;
using MiraDex.Plugins.Collector.Windows;
using MiraDex.Plugins.Logger;
using MiraDex.UseCases.Windows.UseCases.SummaryLogs;
using Xunit;

namespace MiraDex.Tests.Windows;

/// <summary>
/// The three summary-log use cases and their parsers, on a log written here in the products' format,
/// through the real Windows FileSystem and DirectorySystem.
/// </summary>
public class SummaryLogsTests
{
    /// <summary>
    /// Each header line is a key, padding and a value. The empty last line leaves a line break at
    /// the end, so Session starts on a line of its own when the two are joined.
    /// </summary>
    private const string Header = """
        APPLICATION    Obvoto Test App
        VERSION        2.1.0 77
        BUILD TIME     2026-04-01
        PATH           C:\Program Files\WindowsApps\Obvoto.Test_2.1.0.0_x64__abc\Test.exe
        OS VERSION     Windows 11 Pro 10.0.26100
        MACHINE ID     m-42
        LOG SESSION STARTED 2026-04-14T10:00:00.000+0200
        Processor name    Test CPU 9000
        Obvoto device     VID: 0x0FD9, PID: 0x006D, Rev: 0x0100, Test Cam

        """;

    private const string Session = """
        2026-04-14T10:00:00.000+0200 100 [INF] GetSignalStatus(): 1080p60
        2026-04-14T10:00:05.000+0200 100 [INF] SetEDIDMode(): Set EDID mode to 2
        2026-04-14T10:00:07.000+0200 100 [INF] GetSignalStatus(): No signal
        2026-04-14T10:00:09.000+0200 100 [INF] GetSignalStatus(): 1080p60
        2026-04-14T10:00:10.000+0200 100 [WRN] Frame dropped samplesStored=5
        2026-04-14T10:00:11.000+0200 100 [WRN] Frame dropped samplesStored=9
        2026-04-14T10:00:12.000+0200 100 [ERR] Capture failed
        System.InvalidOperationException: device lost
           at Test.Capture()
        2026-04-14T10:42:30.000+0200 100 [INF] App shutdown completed
        """;

    private static async Task<string> Summarize(string product, string log)
    {
        var output = Directory.CreateTempSubdirectory("miradex-summary-").FullName;
        var fileSystem = new FileSystem(new ConsoleLogger<FileSystem>());
        var directorySystem = new DirectorySystem(new ConsoleLogger<DirectorySystem>());
        // Each name maps to its logs folder, file prefix and a delegate that runs its use case.
        // Any other name, such as "WaveCast", takes the default arm. The cast on the first lambda
        // gives the switch a delegate type that the other lambdas then take.
        var (folder, prefix, useCase) = product switch
        {
            "Studio" => ("Studio", "ObvotoStudio", (Func<string, Task<SummaryLogsResponse>>)(path =>
                new StudioSummaryLogsUseCase(new ConsoleLogger<StudioSummaryLogsUseCase>(), directorySystem, fileSystem).Execute(path))),
            "WaveLink3" => ("WaveLink3", "ObvotoWaveLink", path =>
                new WaveLink3SummaryLogsUseCase(new ConsoleLogger<WaveLink3SummaryLogsUseCase>(), directorySystem, fileSystem).Execute(path)),
            _ => ("Wave Cast", "ObvotoWaveCast", path =>
                new WaveCastSummaryLogsUseCase(new ConsoleLogger<WaveCastSummaryLogsUseCase>(), directorySystem, fileSystem).Execute(path)),
        };

        // Before any log exists, the use case must report LogFileNotFound.
        Assert.Equal(SummaryLogsResponse.LogFileNotFound, await useCase(output));

        // The newest log by name is summarised; the older one holds nothing parsable.
        var logs = Path.Combine(output, "AppData", "Obvoto", folder, "LocalState", "Logs");
        Directory.CreateDirectory(logs);
        // The older file holds text with no records. If it were picked, the checks on the summary
        // would fail.
        File.WriteAllText(Path.Combine(logs, $"{prefix}_2026-04-13.log"), "old");
        // The log is written with CRLF line ends, so the parsers read Windows line breaks.
        File.WriteAllText(Path.Combine(logs, $"{prefix}_2026-04-14.log"), log.Replace("\n", "\r\n"));

        Assert.Equal(SummaryLogsResponse.Success, await useCase(output));
        // The summary takes the chosen log's name with a _summary suffix and is written two levels
        // above the Logs folder.
        return File.ReadAllText(Path.Combine(output, "AppData", "Obvoto", folder, $"{prefix}_2026-04-14_summary.txt"));
    }

    [Fact]
    public async Task Studio_SummarisesSessionSignalLossGroupsAndShutdown()
    {
        var summary = await Summarize("Studio", Header + Session);

        // Start and end come from the first and last timestamped records. 10:00:00 to 10:42:30
        // gives 00:42:30.
        Assert.Contains("Session:       10:00:00 -> 10:42:30 (00:42:30)", summary);
        Assert.Contains("Install Type:  MSIX (WindowsApps)", summary);
        Assert.Contains("VID/PID:          0x0FD9 / 0x006D", summary);
        // The no-signal line at 10:00:07 and the next status line at 10:00:09 give the loss of
        // about 2.0 seconds.
        Assert.Contains("=> Device-level signal loss detected: 10:00:07 -> 10:00:09 (~2.0s)", summary);
        // Studio groups warnings by their full text, so differing counters stay apart.
        Assert.Contains("WARNINGS (2 entries in 2 groups)", summary);
        // The exception lines are joined onto the error with single spaces, and their leading
        // indent is dropped.
        Assert.Contains("- 10:00:12 Capture failed System.InvalidOperationException: device lost at Test.Capture()", summary);
        Assert.Contains("'App shutdown completed' found: True (at 10:42:30)", summary);
    }

    [Fact]
    public async Task WaveLink3_NormalisesWarningsAndNamesExceptions()
    {
        var summary = await Summarize("WaveLink3", Header + Session);

        Assert.Contains("Session:       10:00:00 -> 10:42:30 (00:42:30)", summary);
        Assert.Contains("Obvoto devices detected: 1", summary);
        // Here the two warnings fall into one group, so their differing counters do not split
        // them. The group is counted twice, with first and last times.
        Assert.Contains("WARNINGS (2 entries in 1 groups)", summary);
        Assert.Contains("(x2, first at 10:00:10, last at 10:00:11)", summary);
        Assert.Contains("Exception: System.InvalidOperationException: device lost", summary);
        // The session has a shutdown line, so the missing-marker message must not appear.
        Assert.DoesNotContain("No application shutdown markers", summary);
    }

    [Fact]
    public async Task WaveCast_ReportsRangesAndSessionDuration()
    {
        var summary = await Summarize("WaveCast", Header + Session);

        // Two warnings, counted as one unique entry; the range spans the first and last of them.
        Assert.Contains("Total WRN entries: 2  (1 unique)", summary);
        Assert.Contains("Range: 10:00:10 -> 10:00:11", summary);
        Assert.Contains("Total ERR entries: 1  (1 unique)", summary);
        Assert.Contains("App shutdown completed:      10:42:30 (Yes)", summary);
        // The same 42 min 30 s span, written in minutes and seconds.
        Assert.Contains("Session duration:            42m 30s", summary);
    }

    [Theory]
    [InlineData("Studio")]
    [InlineData("WaveLink3")]
    public async Task LogWithoutTimestampedLines_SaysSoInTheSessionLine(string product)
    {
        // With the header alone, the header fields are still read while the session line reports
        // no records.
        var summary = await Summarize(product, Header);

        Assert.Contains("Machine ID:    m-42", summary);
        Assert.Contains("Session:       no log records found", summary);
    }

    [Fact]
    public async Task WaveCast_LogWithoutTimestampedLines_WarnsOfMissingShutdown()
    {
        // Without the shutdown line, the summary must report the exit as not found and add the
        // missing-marker warning.
        var summary = await Summarize("WaveCast", Header);

        Assert.Contains("Process exited:              NOT FOUND", summary);
        Assert.Contains("WARNING: No shutdown markers found", summary);
    }
}
