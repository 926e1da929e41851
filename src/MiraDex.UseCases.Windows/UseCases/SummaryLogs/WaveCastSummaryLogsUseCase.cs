/*
 * Finds the newest WaveCast log under an output root, turns it into a plain-text evidence report
 * with WaveCastLogParser, and writes that report one folder above the Logs directory. Execute
 * resolves the Logs directory and picks one file by name order. It reads that file and splits it
 * into lines, passes them to the parser's Parse, and then asks GenerateSummaryText for the report
 * text. The parser builds the report into one StringBuilder, section by section in a fixed order,
 * using the header fields, system fields, raw text and records of its base class. A missing
 * directory or no matching file returns LogFileNotFound, and a written report returns Success.
 */
using System.Text;
using System.Text.RegularExpressions;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.SummaryLogs;

public class WaveCastSummaryLogsUseCase : IWaveCastSummaryLogsUseCase
{
    private readonly ILogger<WaveCastSummaryLogsUseCase> _logger;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;

    public WaveCastSummaryLogsUseCase(
        ILogger<WaveCastSummaryLogsUseCase> logger,
        IDirectorySystem directorySystem,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Runs synchronously and returns an already completed task; the token is checked once, before
    /// any file access, so cancelling later has no effect on the read or the write.
    /// </summary>
    public Task<SummaryLogsResponse> Execute(string outputPath, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Executing WaveCast Summary Logs...");
        cancellationToken.ThrowIfCancellationRequested();
        // Both this lookup path and the summary path below are built under outputPath, so one root
        // both supplies the logs and receives the report.
        string logsDirectory = _fileSystem.PathCombine(outputPath, "AppData", "Obvoto", "Wave Cast", "LocalState", "Logs");
        if (!_directorySystem.Exists(logsDirectory))
        {
            _logger.LogWarning("WaveCast logs directory not found: {Path}", logsDirectory);
            return Task.FromResult(SummaryLogsResponse.LogFileNotFound);
        }
        string[] files = _directorySystem.GetFiles(logsDirectory, "ObvotoWaveCast_*.log");
        if (files.Length == 0)
        {
            _logger.LogWarning("No ObvotoWaveCast log files found in: {Path}", logsDirectory);
            return Task.FromResult(SummaryLogsResponse.LogFileNotFound);
        }
        // Ordinal sort of file names; "newest" relies on the part after "ObvotoWaveCast_" sorting
        // in time order, so a name whose suffix breaks that order would pick the wrong file.
        Array.Sort(files);
        string newestLog = files[^1];
        _logger.LogInformation("Parsing WaveCast log: {File}", newestLog);
        // The whole file is read into memory and split on '\n' only, so with CRLF line endings
        // each line still ends in '\r'; the section helpers that Trim their captures drop it.
        string[] lines = _fileSystem.ReadAllText(newestLog).Split('\n');
        // A fresh parser is used for each run: lines go in through Parse, and GenerateSummaryText
        // then builds the report from that same instance.
        var parser = new WaveCastLogParser();
        parser.Parse(lines);
        string summary = parser.GenerateSummaryText();
        // Replace acts on every ".log" in the name, not only the extension; "ObvotoWaveCast_1.log"
        // becomes "ObvotoWaveCast_1_summary.txt".
        string summaryName = _fileSystem.GetFileName(newestLog).Replace(".log", "_summary.txt");
        string summaryPath = _fileSystem.PathCombine(outputPath, "AppData", "Obvoto", "Wave Cast", summaryName);
        // The summary lands outside the Logs folder, so a later run's "ObvotoWaveCast_*.log"
        // search never picks it up.
        _fileSystem.CreateFile(summaryPath, summary);
        _logger.LogInformation("WaveCast summary written to: {Path}", summaryPath);
        return Task.FromResult(SummaryLogsResponse.Success);
    }
}

// ---------------------------------------------------------------------------
// WaveCast log parser
// ---------------------------------------------------------------------------

internal sealed class WaveCastLogParser : LogParserBase
{
    /// <summary>
    /// Width in characters of the rule lines; each section heading sits between two rules of this
    /// width, drawn with '=' or '-' depending on the section.
    /// </summary>
    private const int W = 62;

    /// <summary>
    /// Hands the lines to the base class's ParseLines; Execute calls this before
    /// GenerateSummaryText on the same instance.
    /// </summary>
    public void Parse(string[] lines)
    {
        ParseLines(lines);
    }

    public string GenerateSummaryText()
    {
        return GenerateSummary();
    }

    /// <summary>
    /// Sections are appended in the order below. The snapshot section is skipped entirely when no
    /// snapshot record exists, and a final '=' rule closes the report after the session lifecycle.
    /// </summary>
    protected override string GenerateSummary()
    {
        var sb = new StringBuilder();
        AppendAppInfo(sb);
        AppendSystemHardware(sb);
        AppendDisplays(sb);
        AppendMediaFoundationEncoders(sb);
        AppendAudioDevices(sb);
        AppendObvotoSoftware(sb);
        AppendDriverUpdateEvaluation(sb);
        AppendAppUpdateEvaluation(sb);
        AppendWebSocketServer(sb);
        AppendWaveCastSnapshot(sb);
        AppendWarningsAndErrors(sb);
        AppendSessionLifecycle(sb);
        sb.AppendLine(new string('=', W));
        return sb.ToString();
    }

    private void AppendAppInfo(StringBuilder sb)
    {
        string app = HeaderField("APPLICATION");
        string ver = HeaderField("VERSION");
        string build = HeaderField("BUILD TIME");
        string path = HeaderField("PATH");
        string os = SystemField("OS version");
        string machine = HeaderField("MACHINE ID");
        string session = HeaderField("LOG SESSION STARTED");
        // The install type is derived from the PATH header value rather than read from its own
        // field.
        string installType = DetectInstallType(path);
        sb.AppendLine(new string('=', W));
        sb.AppendLine("  WAVE CAST EVIDENCE SUMMARY");
        sb.AppendLine(new string('=', W));
        sb.AppendLine($"  Application:     {app}");
        sb.AppendLine($"  Version:         {ver}");
        sb.AppendLine($"  Build time:      {build}");
        sb.AppendLine($"  Install type:    {installType}");
        sb.AppendLine($"  OS:              {os}");
        sb.AppendLine($"  Machine ID:      {machine}");
        sb.AppendLine($"  Session started: {session}");
        sb.AppendLine();
    }

    private void AppendSystemHardware(StringBuilder sb)
    {
        string mb = SystemField("Mainboard manufacturer");
        string mbModel = SystemField("Mainboard model");
        string cpu = SystemField("Processor name");
        string cores = SystemField("Processor cores");
        string logical = SystemField("Processor logical cores");
        string ram = SystemField("Physical memory");
        // The unit is stripped here because the output line appends " MHz" itself. A field of
        // "3200 MHz" prints as "(3200 MHz)", and a missing field prints as "(? MHz)".
        string ramSpeed = SystemField("Memory speed")?.Replace(" MHz", string.Empty) ?? "?";
        string gpu = SystemField("Graphics name");
        string gpuMem = SystemField("Graphics memory");
        string gpuDriver = SystemField("Graphics driver");
        sb.AppendLine(new string('-', W));
        sb.AppendLine("  SYSTEM HARDWARE");
        sb.AppendLine(new string('-', W));
        sb.AppendLine($"  Mainboard:         {mb} {mbModel}");
        sb.AppendLine($"  CPU:               {cpu}");
        sb.AppendLine($"  CPU cores:         {cores}");
        sb.AppendLine($"  Logical cores:     {logical}");
        sb.AppendLine($"  RAM:               {ram} ({ramSpeed} MHz)");
        sb.AppendLine($"  GPU:               {gpu} ({gpuMem})");
        sb.AppendLine($"  GPU driver:        {gpuDriver}");
        sb.AppendLine();
    }

    private void AppendDisplays(StringBuilder sb)
    {
        // The pattern matches "Monitor" plus whitespace anywhere in the raw text, not only at the
        // start of a line. Because '.' stops at '\n', each capture runs to the end of its line,
        // and Trim removes a trailing '\r' or spaces.
        MatchCollection monitors = Regex.Matches(RawText, @"Monitor\s+(.+)");
        sb.AppendLine(new string('-', W));
        sb.AppendLine("  DISPLAYS");
        sb.AppendLine(new string('-', W));
        foreach (Match m in monitors)
        {
            sb.AppendLine($"  - {m.Groups[1].Value.Trim()}");
        }
        sb.AppendLine();
    }

    private void AppendMediaFoundationEncoders(StringBuilder sb)
    {
        MatchCollection encoders = Regex.Matches(RawText, @"MF encoder\s+(.+)");
        sb.AppendLine(new string('-', W));
        sb.AppendLine("  MEDIA FOUNDATION ENCODERS");
        sb.AppendLine(new string('-', W));
        foreach (Match e in encoders)
        {
            sb.AppendLine($"  - {e.Groups[1].Value.Trim()}");
        }
        sb.AppendLine();
    }

    private void AppendAudioDevices(StringBuilder sb)
    {
        // Each count is the number of regex matches, so a line that appears twice in the log is
        // counted twice and listed twice.
        MatchCollection soundcards = Regex.Matches(RawText, @"Soundcard name\s+(.+)");
        MatchCollection obvotoDevices = Regex.Matches(RawText, @"Obvoto device\s+(.+)");
        MatchCollection obvotoDrivers = Regex.Matches(RawText, @"Obvoto driver\s+(.+)");
        sb.AppendLine(new string('=', W));
        sb.AppendLine("  AUDIO DEVICES");
        sb.AppendLine(new string('=', W));
        // Soundcards are counted and listed from every match, with no de-duplication.
        sb.AppendLine($"  Soundcards: {soundcards.Count}");
        foreach (Match s in soundcards)
        {
            sb.AppendLine($"  - {s.Groups[1].Value.Trim()}");
        }
        sb.AppendLine();
        sb.AppendLine($"  Obvoto device entries reported by system info: {obvotoDevices.Count}");
        foreach (Match d in obvotoDevices)
        {
            sb.AppendLine($"  - {d.Groups[1].Value.Trim()}");
        }
        sb.AppendLine();
        sb.AppendLine("  Note: entries may represent physical products, USB interfaces,");
        sb.AppendLine("  DFU/vendor interfaces, or virtual audio devices.");
        sb.AppendLine("  This is not a physical-device count.");
        sb.AppendLine();
        sb.AppendLine($"  Obvoto drivers installed: {obvotoDrivers.Count}");
        foreach (Match d in obvotoDrivers)
        {
            sb.AppendLine($"  - {d.Groups[1].Value.Trim()}");
        }
        sb.AppendLine();
    }

    private void AppendObvotoSoftware(StringBuilder sb)
    {
        // Every installer match is listed and counted, including repeats.
        MatchCollection installers = Regex.Matches(RawText, @"Obvoto installer\s+(.+)");
        sb.AppendLine(new string('-', W));
        sb.AppendLine("  OBVOTO SOFTWARE (installers reported by system info)");
        sb.AppendLine(new string('-', W));
        sb.AppendLine($"  Entries reported: {installers.Count}");
        foreach (Match m in installers)
        {
            sb.AppendLine($"  - {m.Groups[1].Value.Trim()}");
        }
        sb.AppendLine();
    }

    /// <summary>
    /// Each driver-check message gets its own pattern, and only the Match half of each result is
    /// used. A null Match means the message was not found, and its output line is left out.
    /// </summary>
    private void AppendDriverUpdateEvaluation(StringBuilder sb)
    {
        (Match m1D, _) = FindMsg(@"Found driver installer '(.+?)' via SystemInfo with version: (.+)");
        (Match m2, _) = FindMsg(@"Found current driver version: (.+)");
        (Match m3, _) = FindMsg(@"Found (\d+) drivers for (.+)");
        (Match m4, _) = FindMsg(@"Found (\d+) potential driver updates");
        (Match m5, _) = FindMsg(@"Added driver update definition: (.+)");
        (Match m6, _) = FindMsg(@"Driver: current version (.+?), new version (.+)");
        (Match m7Uptodate, _) = FindMsg(@"Driver is up to date");
        (Match m7Update, _) = FindMsg(@"Driver update available");
        sb.AppendLine(new string('=', W));
        sb.AppendLine("  DRIVER UPDATE EVALUATION");
        sb.AppendLine(new string('=', W));
        // The installer message is preferred because it also carries the driver name; the bare
        // current-version message is used only when the installer message is absent.
        if (m1D != null)
        {
            sb.AppendLine($"  Driver name:                {m1D.Groups[1].Value}");
            sb.AppendLine($"  Current version:            {m1D.Groups[2].Value}");
        }
        else if (m2 != null)
        {
            sb.AppendLine($"  Current version:            {m2.Groups[1].Value}");
        }
        if (m3 != null)
        {
            sb.AppendLine($"  Catalog definitions found:  {m3.Groups[1].Value}");
        }
        if (m5 != null)
        {
            sb.AppendLine($"  Catalog version:            {m5.Groups[1].Value}");
        }
        if (m4 != null)
        {
            sb.AppendLine($"  Potential update candidates: {m4.Groups[1].Value}");
        }
        if (m6 != null)
        {
            sb.AppendLine($"  DriverUpdateModel new ver:   {m6.Groups[2].Value}");
        }
        // When both outcome messages are present, "up to date" is printed.
        if (m7Uptodate != null)
        {
            sb.AppendLine("  Final result:               Driver is up to date");
        }
        else if (m7Update != null)
        {
            sb.AppendLine("  Final result:               Driver update available");
        }
        sb.AppendLine();
    }

    private void AppendAppUpdateEvaluation(StringBuilder sb)
    {
        // This reads the same VERSION header as the application info section, so both sections
        // show the same value.
        string appVer = HeaderField("VERSION");
        (Match mUpDate, _) = FindMsg(@"Update check result: (.+)");
        (Match mUpRec, _) = FindMsg(@"Update check recommendation: (.+)");
        sb.AppendLine(new string('=', W));
        sb.AppendLine("  APP UPDATE EVALUATION");
        sb.AppendLine(new string('=', W));
        sb.AppendLine($"  Current version:            {appVer}");
        if (mUpDate != null)
        {
            string raw = mUpDate.Groups[1].Value;
            // Outcome and Mode are taken as single words from the result text. For "Outcome =
            // Current, Mode = Auto", the lines show Current and Auto, because \w+ stops at the
            // comma.
            Match om = Regex.Match(raw, @"Outcome = (\w+)");
            Match mo = Regex.Match(raw, @"Mode = (\w+)");
            if (om.Success)
            {
                sb.AppendLine($"  Outcome:                    {om.Groups[1].Value}");
            }
            if (mo.Success)
            {
                sb.AppendLine($"  Mode:                       {mo.Groups[1].Value}");
            }
        }
        // The loop scans OK responses whose payload is a brace-delimited block at the end of the
        // line, and uses only the first one that mentions "Automatic". The break keeps later
        // responses from adding duplicate lines.
        IEnumerable<(Match m, LogRecord rec)> updateResponses =
            FindAllMsg(@"Response \[OK\] data: (\{.*\})\s*$");
        foreach ((Match m, _) in updateResponses)
        {
            string data = m.Groups[1].Value;
            if (data.Contains("\"Automatic\""))
            {
                // [^}]*? allows no closing brace before Version, so a version is found only if it
                // appears inside the Automatic object before any nested object closes. For
                // example, {"Automatic":{"Version":"1.2"}} yields 1.2.
                Match automaticVer = Regex.Match(data, @"""Automatic"":\{[^}]*?""Version"":""([^""]+)""");
                if (automaticVer.Success)
                {
                    sb.AppendLine($"  Automatic update entry:     {automaticVer.Groups[1].Value}");
                }
                Match manualVer = Regex.Match(data, @"""Manual"":\{[^}]*?""Version"":""([^""]+)""");
                if (manualVer.Success)
                {
                    sb.AppendLine($"  Manual update entry:        {manualVer.Groups[1].Value}");
                }
                break;
            }
        }
        if (mUpRec != null)
        {
            sb.AppendLine($"  Update recommendation:      {mUpRec.Groups[1].Value}");
        }
        sb.AppendLine();
    }

    private void AppendWebSocketServer(StringBuilder sb)
    {
        (Match wsStart, LogRecord wsStartRec) = FindMsg(@"Successfully started websocket server on port (\d+)");
        (Match wsStop, LogRecord wsStopRec) = FindMsg(@"Successfully stopped websocket server");
        sb.AppendLine(new string('=', W));
        sb.AppendLine("  WEBSOCKET SERVER");
        sb.AppendLine(new string('=', W));
        // If the success message is absent, the section reports a failed start; no other start
        // message is examined.
        if (wsStart != null)
        {
            sb.AppendLine($"  Port:              {wsStart.Groups[1].Value}");
            sb.AppendLine($"  Started at:        {HhMmSs(wsStartRec.Timestamp)}");
        }
        else
        {
            sb.AppendLine("  WebSocket server did not start successfully.");
        }
        // The status line depends only on the stop message and is independent of whether a start
        // was found.
        if (wsStop != null)
        {
            sb.AppendLine($"  Stopped at:        {HhMmSs(wsStopRec.Timestamp)}");
            sb.AppendLine("  Status:            Clean shutdown");
        }
        else
        {
            sb.AppendLine("  Status:            No clean stop recorded");
        }
        sb.AppendLine();
    }

    private void AppendWaveCastSnapshot(StringBuilder sb)
    {
        // Takes the first record whose message sets DataMasterEventPersistence and whose full text
        // contains the snapshot key. When there is none, the whole section, heading included, is
        // omitted.
        LogRecord snapRec = Records.FirstOrDefault(r =>
            r.Message.Contains("Set the setting General.DataMasterEventPersistence")
            && r.FullText.Contains("wave_cast_snapshot"));
        if (snapRec == null)
        {
            return;
        }
        sb.AppendLine(new string('=', W));
        sb.AppendLine("  WAVE CAST SNAPSHOT");
        sb.AppendLine(new string('=', W));
        // Values are pulled from the record's full text with regexes, not a JSON parser, so each
        // one takes the first match anywhere in that text; process_selections keeps only the text
        // up to the first ']'.
        string ft = snapRec.FullText;
        Match netType = Regex.Match(ft, @"""network_type"":""([^""]+)""");
        Match latency = Regex.Match(ft, @"""buffer_latency"":(\d+)");
        Match procSel = Regex.Match(ft, @"""process_selections"":\[([^\]]*)\]");
        Match streamDeck = Regex.Match(ft, @"""stream_deck_plugin_connected"":(true|false)");
        Match theme = Regex.Match(ft, @"""theme"":""([^""]+)""");
        if (netType.Success)
        {
            sb.AppendLine($"  Network type:                    {netType.Groups[1].Value}");
        }
        if (latency.Success)
        {
            sb.AppendLine($"  Buffer latency:                  {latency.Groups[1].Value}");
        }
        if (procSel.Success)
        {
            sb.AppendLine($"  Process selections:              [{procSel.Groups[1].Value.Trim()}]");
        }
        if (streamDeck.Success)
        {
            sb.AppendLine($"  Stream Deck plugin connected:    {streamDeck.Groups[1].Value}");
        }
        if (theme.Success)
        {
            sb.AppendLine($"  Theme:                           {theme.Groups[1].Value}");
        }
        sb.AppendLine();
    }

    /// <summary>
    /// GroupByLevel returns the groups, their keys in display order and the raw entry count.
    /// "Total" therefore counts every entry, while "unique" is the number of groups.
    /// </summary>
    private void AppendWarningsAndErrors(StringBuilder sb)
    {
        (Dictionary<string, WarningErrorGroup> warningGroups, List<string> warningOrder, int totalWarnings) =
            GroupByLevel("WRN");
        (Dictionary<string, WarningErrorGroup> errorGroups, List<string> errorOrder, int totalErrors) =
            GroupByLevel("ERR");
        sb.AppendLine(new string('-', W));
        sb.AppendLine("  WARNINGS");
        sb.AppendLine(new string('-', W));
        sb.AppendLine($"  Total WRN entries: {totalWarnings}  ({warningGroups.Count} unique)");
        if (warningGroups.Count > 0)
        {
            sb.AppendLine();
            // The loop walks the order list rather than the dictionary because Dictionary
            // enumeration order is not guaranteed.
            foreach (string key in warningOrder)
            {
                WarningErrorGroup g = warningGroups[key];
                // Each group prints its count and one example message, and an Exception line only
                // when the group holds an exception.
                sb.AppendLine($"  [{g.Count}x] {g.Example}");
                if (g.Exception != null)
                {
                    sb.AppendLine($"        Exception: {g.Exception}");
                }
                // A first-to-last time range is printed only for groups with more than one entry.
                if (g.Count > 1)
                {
                    sb.AppendLine($"        Range: {HhMmSs(g.FirstTimestamp)} -> {HhMmSs(g.LastTimestamp)}");
                }
            }
        }
        sb.AppendLine();
        sb.AppendLine(new string('-', W));
        sb.AppendLine("  ERRORS");
        sb.AppendLine(new string('-', W));
        sb.AppendLine($"  Total ERR entries: {totalErrors}  ({errorGroups.Count} unique)");
        if (errorGroups.Count > 0)
        {
            sb.AppendLine();
            foreach (string key in errorOrder)
            {
                WarningErrorGroup g = errorGroups[key];
                sb.AppendLine($"  [{g.Count}x] {g.Example}");
                if (g.Exception != null)
                {
                    sb.AppendLine($"        Exception: {g.Exception}");
                }
                if (g.Count > 1)
                {
                    sb.AppendLine($"        Range: {HhMmSs(g.FirstTimestamp)} -> {HhMmSs(g.LastTimestamp)}");
                }
            }
        }
        sb.AppendLine();
    }

    private void AppendSessionLifecycle(StringBuilder sb)
    {
        // A null header prints "?" for the start time and prevents the session duration from being
        // computed.
        string? sessionStart = HeaderField("LOG SESSION STARTED");
        (Match exitReq, LogRecord exitRec) = FindMsg(@"Exiting app via tray icon menu");
        (Match? shutdown, LogRecord? shutdownRec) = FindMsg(@"App shutdown completed");
        (Match procExited, LogRecord procRec) = FindMsg(@"Process has exited");
        sb.AppendLine(new string('=', W));
        sb.AppendLine("  SESSION LIFECYCLE");
        sb.AppendLine(new string('=', W));
        sb.AppendLine($"  Session started:             {(sessionStart != null ? HhMmSs(sessionStart) : "?")}");
        if (exitReq != null)
        {
            sb.AppendLine($"  Exit requested via tray icon: {HhMmSs(exitRec.Timestamp)} (Yes)");
        }
        if (shutdown != null)
        {
            sb.AppendLine($"  App shutdown completed:      {HhMmSs(shutdownRec!.Timestamp)} (Yes)");
        }
        else
        {
            sb.AppendLine("  App shutdown completed:      NOT FOUND");
        }
        if (procExited != null)
        {
            sb.AppendLine($"  Process exited:              {HhMmSs(procRec.Timestamp)} (Yes)");
        }
        else
        {
            sb.AppendLine("  Process exited:              NOT FOUND");
        }
        // A duration needs the start header plus at least one end marker, and the process-exit
        // record wins over the shutdown record. If the start parses to 10:00:00 and the end to
        // 11:15:07, the line reads 75m 7s, because hours are folded into the truncated minute
        // count.
        if (sessionStart != null && (shutdownRec ?? procRec) != null)
        {
            LogRecord endRec = procRec ?? shutdownRec!;
            DateTime start = ParseTimestamp(sessionStart);
            TimeSpan dur = ParseTimestamp(endRec.Timestamp) - start;
            sb.AppendLine($"  Session duration:            {(int)dur.TotalMinutes}m {dur.Seconds}s");
        }
        // An exit request from the tray alone does not count as an end marker; only shutdown or
        // process exit suppresses this warning.
        if (shutdownRec == null && procRec == null)
        {
            sb.AppendLine("  WARNING: No shutdown markers found — possible crash or forced termination.");
        }
    }
}
