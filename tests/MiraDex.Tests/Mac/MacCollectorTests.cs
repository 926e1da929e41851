/*
 * Exercises the macOS collectors against a prepared home folder from the shared MacHome fixture.
 * Most tests run one collector state through MacHome.Collect and compare what lands in the
 * returned support folder with the source files under home.Home. Tests that change that folder
 * (moving a file, adding a large file or a link cycle) undo the change in a finally block, so
 * later tests see it as before. The SpawnProcess test checks that cancelling both bash helpers
 * ends their own commands but spares an earlier process of the same name. The last tests cover a
 * whole run, with progress counts and zip contents, and a run whose token is already cancelled.
 */
using System.Diagnostics;
using System.IO.Compression;
using MiraDex.Core;
using MiraDex.Core.UseCases;
using MiraDex.Plugins.Collector.MacCatalyst;
using MiraDex.UseCases.MacCatalyst.UseCases.CameraHub;
using Xunit;

namespace MiraDex.Tests.Mac;

/// <summary>
/// xUnit shares one MacHome instance across this collection and runs its tests one at a time, so
/// the temporary changes below never overlap another test.
/// </summary>
[Collection(MacHomeCollection.Name)]
public class MacCollectorTests(MacHome home)
{
    private const string GameLibrary = "Movies/Game Capture HD Library";

    /// <summary>
    /// Runs the whole collect for a single state, discards the progress reports and fails at once
    /// unless the status is Success. The support folder path is then read from the response.
    /// </summary>
    private static async Task<string> CollectOne(CollectStateEnum state)
    {
        var (response, _) = await MacHome.Collect(state);
        Assert.Equal(CollectUseCaseResponseStatusEnum.Success, response.Status);
        return response.TempDirectory!.SupportInfoDirectoryPath!;
    }

    [Theory]
    [InlineData(CollectStateEnum.CameraHubPreferences, "Library/Preferences/com.obvoto.CameraHub.plist", "com.obvoto.CameraHub.plist")]
    [InlineData(CollectStateEnum.ControlCenterPreferences, "Library/Preferences/com.elmetec.ControlCenter.plist", "com.elmetec.ControlCenter.plist")]
    [InlineData(CollectStateEnum.GameCaptureHdPreferences, "Library/Preferences/com.obvoto.GameCaptureHD.plist", "com.obvoto.GameCaptureHD.plist")]
    [InlineData(CollectStateEnum.StreamDeckPreferences, "Library/Preferences/com.obvoto.StreamDeck.plist", "com.obvoto.StreamDeck.plist")]
    [InlineData(CollectStateEnum.ThunderboltDockUtilityPreferences, "Library/Preferences/com.obvoto.Obvoto-Thunderbolt-Dock-Utility.plist", "com.obvoto.Obvoto-Thunderbolt-Dock-Utility.plist")]
    [InlineData(CollectStateEnum.VideoCapturePreferences, "Library/Preferences/com.obvoto.VideoCapture.plist", "com.obvoto.VideoCapture.plist")]
    [InlineData(CollectStateEnum.WaveLinkPreferences, "Library/Preferences/com.obvoto.WaveLink.plist", "com.obvoto.WaveLink.plist")]
    [InlineData(CollectStateEnum.SparkleUpdateLog, "Library/Logs/SparkleUpdateLog.log", "SparkleUpdateLog.log")]
    [InlineData(CollectStateEnum.CameraHubAppSettings, "Library/Application Support/Obvoto/Camera Hub/AppSettings.json", "CameraHubAppSettings.json")]
    [InlineData(CollectStateEnum.CameraHubSettings, "Library/Application Support/Obvoto/Camera Hub/Settings.json", "CameraHubSettings.json")]
    [InlineData(CollectStateEnum.WaveLinkSettings, "Library/Application Support/Obvoto/Wave Link/MixerConfiguration.json", "WaveLinkSettings.json")]
    [InlineData(CollectStateEnum.WaveLink3Config, "Library/Application Support/com.obvoto.WaveLink3/config.json", "ObvotoWaveLink/WaveLink3Config.json")]
    public async Task SingleFileCollectors_CopyTheFileUnderItsOutputName(CollectStateEnum state, string source, string target)
    {
        var output = await CollectOne(state);

        // The output name can differ from the source name and may sit in a subfolder, as in the
        // last row.
        Assert.Equal(File.ReadAllText(Path.Combine(home.Home, source)), File.ReadAllText(Path.Combine(output, target)));
    }

    [Fact]
    public async Task SingleFileCollector_MissingFile_ReportsFileNotFound()
    {
        // The use case is called directly with its own output folder. The source file is parked in
        // that folder under another name, so the collector finds nothing at its usual path.
        var output = Directory.CreateTempSubdirectory("mac-out").FullName;
        File.Move(Path.Combine(home.Home, "Library/Preferences/com.obvoto.CameraHub.plist"), Path.Combine(output, "moved"));
        try
        {
            Assert.Equal(CameraHubPreferencesResponse.FileNotFound, await MacHome.Make<CameraHubPreferencesUseCase>().Collect(output));
            Assert.False(File.Exists(Path.Combine(output, "com.obvoto.CameraHub.plist")));
        }
        finally
        {
            // Puts the file back even if an assertion failed, because other tests copy it.
            File.Move(Path.Combine(output, "moved"), Path.Combine(home.Home, "Library/Preferences/com.obvoto.CameraHub.plist"));
            Directory.Delete(output, true);
        }
    }

    // Folder collectors: "copied" paths must land in the output, "skipped" ones must not.
    [Theory]
    [InlineData(CollectStateEnum.ObvotoLogs, "ObvotoCameraHub/old/a.log|VoiceSync/v.log", "Other|Obvoto|ObvotoCameraHub/a.log")]
    [InlineData(CollectStateEnum.StudioLogs, "ObvotoStudio/day/s.log", "ObvotoStudio/s.log")]
    [InlineData(CollectStateEnum.WaveLink3, "ObvotoWaveLink/x_w.log", "ObvotoWaveLink/x|ObvotoWaveLink/w.log")]
    [InlineData(CollectStateEnum.ObsLinkApplicationSupport, "OBS Link/sub/o.txt", "OBS Link/o.txt")]
    [InlineData(CollectStateEnum.StreamDeckPluginLogs, "StreamDeckPlugins/com.obvoto.x.sdPlugin/logs/p.log", "StreamDeckPlugins/com.obvoto.x.sdPlugin/q.txt")]
    public async Task FolderCollectors_CopyTheirLogs(CollectStateEnum state, string copied, string skipped)
    {
        // A skipped path is usually the copied one moved or split. For example,
        // ObvotoStudio/day/s.log must keep its day subfolder and not appear as ObvotoStudio/s.log.
        var output = await CollectOne(state);

        // Each copied file must hold its own name without extension. For example, VoiceSync/v.log
        // must contain "v".
        Assert.All(copied.Split('|'), x => Assert.Equal(Path.GetFileNameWithoutExtension(x), File.ReadAllText(Path.Combine(output, x))));
        // Path.Exists covers files and folders alike. Passing x as the message names the offending
        // path on failure.
        Assert.All(skipped.Split('|'), x => Assert.False(Path.Exists(Path.Combine(output, x)), x));
    }

    [Theory]
    [InlineData(CollectStateEnum.UserCrashReporter, "CrashReporter")]
    [InlineData(CollectStateEnum.UserDiagnosticReports, "DiagnosticReports")]
    public async Task UserCrashReports_CopyOnlyKeywordMatchesIntoCrashLogs(CollectStateEnum state, string folder)
    {
        var output = await CollectOne(state);

        // Ordinal sorting makes the order independent of enumeration. Uppercase 'S' sorts before
        // lowercase 'c', so the StreamDeck file comes first.
        var copied = Directory.GetFiles(Path.Combine(output, "crashLogs")).Select(Path.GetFileName).Order(StringComparer.Ordinal);
        Assert.Equal(["StreamDeck_2024.ips", "coreaudiod_1.crash"], copied);
        // The content equals the row's folder name, which shows the file came from that row's
        // source folder.
        Assert.Equal(folder, File.ReadAllText(Path.Combine(output, "crashLogs/coreaudiod_1.crash")));
    }

    [Fact]
    public async Task GameCaptureHdLibraryStructure_MirrorsTreeWithEmptyMediaKeepingMode()
    {
        var output = Path.Combine(await CollectOne(CollectStateEnum.GameCaptureHdLibraryStructure), "GameCaptureLibraryStructure");

        Assert.Equal("{\"clip\":1}", File.ReadAllText(Path.Combine(output, "Clip1/info.json")));
        var video = new FileInfo(Path.Combine(output, "Clip1/video.mp4"));
        var source = new FileInfo(Path.Combine(home.Home, GameLibrary, "Clip1/video.mp4"));
        // Media files are recreated empty. The next two checks show mode and write time are still
        // carried over, the time within one second.
        Assert.Equal(0, video.Length);
        Assert.Equal(source.UnixFileMode, video.UnixFileMode);
        Assert.Equal(source.LastWriteTimeUtc, video.LastWriteTimeUtc, TimeSpan.FromSeconds(1));
        // .DS_Store is left out of the mirror, although the permissions listing below includes it.
        Assert.False(File.Exists(Path.Combine(output, ".DS_Store")));
        // A link is reduced to a folder named after it.
        Assert.True(Directory.Exists(Path.Combine(output, "Linked.mp4")));
    }

    [Fact]
    public async Task GameCaptureHdLibraryPermissions_ListsModeGroupOwnerSizeAndPath()
    {
        var library = Path.Combine(home.Home, GameLibrary);
        // A recording of 2 GiB or more, sparse here, keeps its size.
        var large = Path.Combine(library, "Large.mp4");
        using (var file = File.Create(large))
        {
            // 1L << 31 is 2,147,483,648 bytes, one more than int.MaxValue, so a size held in an
            // int would wrap.
            file.SetLength(1L << 31);
        }

        try
        {
            var output = await CollectOne(CollectStateEnum.GameCaptureHdLibraryPermissions);

            var lines = File.ReadAllLines(Path.Combine(output, "GameCaptureLibraryPermissions.txt"));
            // Each expected line is MacHome.Stat of the path, then three tabs, then the full path.
            Assert.All(new[] { "Clip1", "Clip1/video.mp4", "Clip1/info.json", ".DS_Store", "Large.mp4" }.Select(x => Path.Combine(library, x)),
                x => Assert.Contains(MacHome.Stat(x) + "\t\t\t" + x, lines));
            Assert.Contains(lines, x => x.EndsWith(Path.Combine(library, "Linked.mp4") + " (alias)"));
            // Six lines are expected: the five plain entries plus the one link.
            Assert.Equal(6, lines.Length);
        }
        finally
        {
            // Removed even on failure, so other tests see the usual library contents.
            File.Delete(large);
        }
    }

    [Fact]
    public async Task GameCaptureHdLibraryPermissions_FollowsARelativeLinkAndStopsAtALinkCycle()
    {
        var library = Path.Combine(home.Home, GameLibrary);
        var loopA = Directory.CreateDirectory(Path.Combine(home.Home, "LoopA")).FullName;
        var loopB = Directory.CreateDirectory(Path.Combine(home.Home, "LoopB")).FullName;
        // The library sits two levels below home, so "../../LoopA" resolves to home/LoopA. LoopA
        // and LoopB then link to each other.
        File.CreateSymbolicLink(Path.Combine(library, "Loop"), "../../LoopA");
        File.CreateSymbolicLink(Path.Combine(loopA, "toB"), loopB);
        File.CreateSymbolicLink(Path.Combine(loopB, "toA"), loopA);
        try
        {
            // The test can only reach its assertions if the walk stops at the cycle.
            var lines = File.ReadAllLines(Path.Combine(await CollectOne(CollectStateEnum.GameCaptureHdLibraryPermissions), "GameCaptureLibraryPermissions.txt"));
            // The relative link is walked from its own folder, and each linked folder once.
            Assert.Single(lines, x => x.EndsWith(Path.Combine(library, "Loop") + " (alias)"));
            Assert.Single(lines, x => x.EndsWith(Path.Combine(loopA, "toB") + " (alias)"));
            Assert.Single(lines, x => x.EndsWith(Path.Combine(loopB, "toA") + " (alias)"));
        }
        finally
        {
            File.Delete(Path.Combine(library, "Loop"));
            Directory.Delete(loopA, true);
            Directory.Delete(loopB, true);
        }
    }

    [Fact]
    public async Task LaunchItems_AppendsEachPlistUnderItsPath()
    {
        var output = await CollectOne(CollectStateEnum.LaunchItems);

        // The header keeps the full path here: the code strips only a /Users/<name> home.
        var plist = Path.Combine(home.Home, "Library/LaunchAgents/com.obvoto.agent.plist");
        Assert.Equal([plist, "\t<plist>", "\t<dict/>", "\t</plist>"], File.ReadAllLines(Path.Combine(output, "LaunchItems.log")));
    }

    [Fact]
    public async Task SpawnProcess_Cancelled_StopsItsCommandAndNoOtherOfTheSameName()
    {
        // Started before the helpers, under the same name "tail" that both of them will look for.
        using var other = Process.Start("tail", ["-f", "/dev/null"]);
        try
        {
            var spawnProcess = new SpawnProcess();
            using var cancellation = new CancellationTokenSource();
            // ExecuteBash takes the last path segment of "tail" and ExecuteBashReturnOutput the
            // whole first word. Both come out as "tail" here, so both name searches run against
            // the earlier process.
            var running = new[] { spawnProcess.ExecuteBash("tail -f /dev/null", cancellation.Token), spawnProcess.ExecuteBashReturnOutput("tail -f /dev/null", cancellation.Token) };
            cancellation.Cancel();

            foreach (var task in running)
            {
                // ThrowsAnyAsync also accepts TaskCanceledException, which derives from
                // OperationCanceledException.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => task);
            }

            // The earlier tail's id was captured before each helper started, so neither kill loop
            // touches it.
            Assert.False(other.HasExited);
        }
        finally
        {
            other.Kill();
        }
    }

    [Fact]
    public async Task SetPermission_OpensTheOutputTreeToEveryone()
    {
        var output = await CollectOne(CollectStateEnum.SetPermission);

        // 0x1FF is octal 777: read, write and execute for owner, group and others.
        var all = (UnixFileMode)0x1FF;
        Assert.All(new[] { output, Path.Combine(output, "crashLogs"), Path.Combine(output, "Others") },
            x => Assert.Equal(all, File.GetUnixFileMode(x)));
    }

    [Fact]
    public async Task Sentry_WritesOneRowPerAppIdentifierAndTheSystem()
    {
        var output = await CollectOne(CollectStateEnum.Sentry);

        var lines = File.ReadAllLines(Path.Combine(output, "SentryUserId.txt"));
        Assert.Equal(2, lines.Length);
        // The System row comes last, with an empty Id and the default DateTime as its timestamp. "
        // +" allows any padding between columns.
        Assert.Matches(@"^Application: System +Id: +Timestamp: 0001-01-01T00:00:00$", lines[1]);
        Assert.Matches(@"^Application: camerahub +Id: abc-123 +Timestamp: 2024-01-02T03:04:05$", lines[0]);
    }

    [Fact]
    public async Task CollectAll_EndingInZipFiles_ZipsTheFolderAndReportsEachStep()
    {
        // Four entries make four progress units, the zip included.
        CollectStateEnum[] states = [CollectStateEnum.CameraHubPreferences, CollectStateEnum.ObvotoLogs, CollectStateEnum.Ioreg, CollectStateEnum.ZipFiles];

        var (response, reports) = await MacHome.Collect(states);

        Assert.Equal(CollectUseCaseResponseStatusEnum.Success, response.Status);
        using (var zip = ZipFile.OpenRead(response.TempDirectory!.SupportInfoZipFilePath!))
        {
            var entries = zip.Entries.Select(x => x.FullName).ToList();
            Assert.Contains("com.obvoto.CameraHub.plist", entries);
            // Entry names keep their subfolders relative to the support folder.
            Assert.Contains("ObvotoCameraHub/old/a.log", entries);
        }

        // Sorted first, because reports from collectors running in parallel can arrive out of
        // order. Each count from 1 to 4 must appear exactly once.
        Assert.Equal([1, 2, 3, 4], reports.Select(x => x.Current).Order());
        Assert.All(reports, x => Assert.Equal(4, x.Total));
        // The zip is reported after the parallel loop, so it comes last at 4 * 100 / 4 = 100
        // percent.
        Assert.Equal((CollectStateEnum.ZipFiles, 100), (reports[^1].AdditionContent, reports[^1].PercentageComplete));
    }

    [Fact]
    public async Task Collect_AlreadyCancelled_ThrowsBeforeCreatingTheFolder()
    {
        // Removes any folder left by earlier runs, so the final check proves nothing was created
        // here.
        if (Directory.Exists(Constants.MacTempDirectory))
        {
            Directory.Delete(Constants.MacTempDirectory, true);
        }

        // The token starts cancelled, so Execute throws at its first cancellation check.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
            MacHome.Make<MiraDex.UseCases.MacCatalyst.UseCases.ICollectUseCase>().Execute([CollectStateEnum.Sentry], cancellationToken: new CancellationToken(true)));
        Assert.False(Directory.Exists(Constants.MacTempDirectory));
    }
}
