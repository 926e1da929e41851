/*
 * Checks the Windows AppData collectors against real files. Each test first builds a source tree
 * with Make under the ApplicationData or Packages folder. It then runs a collector into its own
 * output folder and uses Collected to check which relative paths arrived under output/AppData. The
 * theories run every case with the dump flag off and on, so each dump file must follow the flag
 * exactly. The last test resolves ICollectUseCase from the Windows service registration and checks
 * the temp layout, the summary, the zip and the progress reports.
 */
using MiraDex.BackgroundService;
using MiraDex.Core;
using MiraDex.Core.UseCases;
using MiraDex.Core.WebSocket;
using MiraDex.Plugins.Collector.Windows;
using MiraDex.Plugins.Logger;
using MiraDex.UseCases.Windows.UseCases;
using MiraDex.UseCases.Windows.UseCases.AppData;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace MiraDex.Tests.Windows;

/// <summary>
/// The Windows AppData collectors and CollectAll, on folders made under the test HOME (its
/// ApplicationData and LocalApplicationData), through the real Windows FileSystem and DirectorySystem.
/// One class, so the tests that share those folders run one after another; the source folders are
/// only added to, never removed, so nothing else under ~/.config/Obvoto is touched.
/// </summary>
public class AppDataCollectTests
{
    private static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    /// <summary>
    /// Store packages sit under LocalApplicationData/Packages, and each test names its package
    /// folders below this.
    /// </summary>
    private static readonly string Packages = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages");
    private readonly FileSystem _fileSystem = new(new ConsoleLogger<FileSystem>());
    private readonly DirectorySystem _directorySystem = new(new ConsoleLogger<DirectorySystem>());
    /// <summary>
    /// xUnit makes a new instance for every test case, so each theory row gets its own output
    /// folder and cannot see files copied by another row.
    /// </summary>
    private readonly string _output = Directory.CreateTempSubdirectory("miradex-appdata-").FullName;

    /// <summary>
    /// Writes each relative path under root, creating parent folders first, with the path itself as
    /// the content. Every file is therefore non-empty, and a rerun just overwrites it.
    /// </summary>
    private static void Make(string root, params string[] files)
    {
        foreach (var file in files)
        {
            // For root/StreamDeck/Plugins/com.obvoto.a.sdPlugin/manifest.json this creates
            // everything up to the .sdPlugin folder; the combined path is rooted, so
            // GetDirectoryName has a value.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file))!);
            File.WriteAllText(Path.Combine(root, file), file);
        }
    }

    /// <summary>
    /// A path such as "Obvoto/root.json" is checked at _output/AppData/Obvoto/root.json.
    /// </summary>
    private bool Collected(string path) => File.Exists(Path.Combine(_output, "AppData", path));

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Obvoto_CopiesEachFolderByItsRule(bool softDump)
    {
        // The tree mixes files each rule keeps and files it drops: plugin manifests but not
        // scripts, VoiceSync logs but not loose files, and CameraHub logs and dumps but not Temp.
        Make(Path.Combine(AppData, "Obvoto"), "root.json", "Reporter/r.log", "StreamDeck/sd.log",
            "StreamDeck/Plugins/com.obvoto.a.sdPlugin/manifest.json", "StreamDeck/Plugins/com.obvoto.a.sdPlugin/a.js",
            "VoiceSync/loose.txt", "VoiceSync/logs/v.log", "CameraHub/Logs/c.log", "CameraHub/Dumps/d.dmp",
            "CameraHub/Temp/t.tmp");

        await new ObvotoUseCase(new ConsoleLogger<ObvotoUseCase>(), _directorySystem, _fileSystem).Collect(_output, softDump);

        Assert.True(Collected("Obvoto/root.json"));
        Assert.True(Collected("Obvoto/StreamDeck/sd.log"));
        Assert.True(Collected("Obvoto/StreamDeck/Plugins/com.obvoto.a.sdPlugin/manifest.json"));
        Assert.False(Collected("Obvoto/StreamDeck/Plugins/com.obvoto.a.sdPlugin/a.js"));
        Assert.True(Collected("Obvoto/VoiceSync/logs/v.log"));
        Assert.False(Collected("Obvoto/VoiceSync/loose.txt"));
        Assert.True(Collected("Obvoto/CameraHub/Logs/c.log"));
        // Dumps are copied exactly when softDump is true.
        Assert.Equal(softDump, Collected("Obvoto/CameraHub/Dumps/d.dmp"));
        Assert.False(Collected("Obvoto/CameraHub/Temp/t.tmp"));
        // Reporter is skipped as a whole, so not even an empty folder is made.
        Assert.False(Directory.Exists(Path.Combine(_output, "AppData", "Obvoto", "Reporter")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Studio_TakesTempStateCrashReportsOnlyWithCrashDumps(bool crashDumps)
    {
        Make(Path.Combine(Packages, "Obvoto.Studio_g54w8ztgkx496"), "LocalState/Logs/ObvotoStudio_1.log",
            "TempState/t.txt", "TempState/SentryNative/db.txt", "TempState/SentryNative/reports/r.dmp", "RoamingState/x.txt");

        // The second argument is the crash-dump flag; it only gates
        // TempState/SentryNative/reports, while the rest of TempState is always taken.
        var response = await new StudioUseCase(new ConsoleLogger<StudioUseCase>(), _directorySystem, _fileSystem).Collect(_output, crashDumps);

        Assert.Equal(StudioResponse.Success, response);
        Assert.True(Collected("Obvoto/Studio/LocalState/Logs/ObvotoStudio_1.log"));
        Assert.True(Collected("Obvoto/Studio/TempState/t.txt"));
        Assert.True(Collected("Obvoto/Studio/TempState/SentryNative/db.txt"));
        Assert.Equal(crashDumps, Collected("Obvoto/Studio/TempState/SentryNative/reports/r.dmp"));
        Assert.False(Collected("Obvoto/Studio/RoamingState/x.txt"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task WaveLinkAndWaveCast_TakeLocalStateAndTempStateOnlyWithCrashDumps(bool crashDumps)
    {
        // The package names differ from the output names: WaveLink is checked under WaveLink3, and
        // WaveCast under "Wave Cast".
        Make(Path.Combine(Packages, "Obvoto.WaveLink_1a2b3c"), "LocalState/Logs/ObvotoWaveLink_1.log", "TempState/crash.dmp");
        Make(Path.Combine(Packages, "Obvoto.WaveCast_1a2b3c"), "LocalState/Logs/ObvotoWaveCast_1.log", "TempState/crash.dmp");

        Assert.Equal(WaveLinkResponse.Success, await new WaveLinkUseCase(new ConsoleLogger<WaveLinkUseCase>(), _directorySystem, _fileSystem).Collect(_output, crashDumps));
        Assert.Equal(WaveCastResponse.Success, await new WaveCastUseCase(new ConsoleLogger<WaveCastUseCase>(), _directorySystem, _fileSystem).Collect(_output, crashDumps));

        Assert.True(Collected("Obvoto/WaveLink3/LocalState/Logs/ObvotoWaveLink_1.log"));
        Assert.True(Collected("Obvoto/Wave Cast/LocalState/Logs/ObvotoWaveCast_1.log"));
        Assert.Equal(crashDumps, Collected("Obvoto/WaveLink3/TempState/crash.dmp"));
        Assert.Equal(crashDumps, Collected("Obvoto/Wave Cast/TempState/crash.dmp"));

        // With its package folder gone, the collector returns DirectoryNotFound instead of
        // throwing.
        Directory.Delete(Path.Combine(Packages, "Obvoto.WaveLink_1a2b3c"), true);
        Assert.Equal(WaveLinkResponse.DirectoryNotFound, await new WaveLinkUseCase(new ConsoleLogger<WaveLinkUseCase>(), _directorySystem, _fileSystem).Collect(_output, crashDumps));
    }

    /// <summary>
    /// CollectAll as the Windows service wires it: a fresh temp folder (the old one removed), the
    /// WaveCast summary waiting for the WaveCast copy, progress to 100 and the zip last.
    /// </summary>
    [Fact]
    public async Task CollectAll_WiredByTheService_CollectsSummarisesAndZips()
    {
        Make(Path.Combine(Packages, "Obvoto.WaveCast_1a2b3c"), "LocalState/Logs/ObvotoWaveCast_2026-04-14.log");
        // A ten-digit folder left in the temp directory, the same shape as a run timestamp, must
        // be gone after CollectAll.
        var stale = Path.Combine(Constants.WindowsTempDirectory, "0000000000");
        Directory.CreateDirectory(stale);

        var services = new ServiceCollection().RegisterServicesWindows();
        // The console logger alone, so that no test run reports to Sentry.
        services.AddScoped(typeof(MiraDex.Core.Plugins.Logger.ILogger<>), typeof(ConsoleLogger<>));
        // ValidateOnBuild and ValidateScopes make a missing or wrongly scoped registration fail
        // here rather than partway through a collect.
        await using var provider = services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true, ValidateScopes = true });
        await using var scope = provider.CreateAsyncScope();
        // Reports go through SynchronousProgress, so all of them are in the list when Execute
        // returns; Progress<T> would post them later.
        var reports = new List<ProgressReport<CollectStateEnum>>();

        var response = await scope.ServiceProvider.GetRequiredService<ICollectUseCase>().Execute(
            [CollectStateEnum.WaveCastSummaryLogs, CollectStateEnum.WaveCast, CollectStateEnum.ZipFiles], false,
            new SynchronousProgress(reports.Add));

        Assert.Equal(CollectUseCaseResponseStatusEnum.Success, response.Status);
        var temp = response.TempDirectory!;
        Assert.False(Directory.Exists(stale));
        Assert.Equal(Path.Combine(Constants.WindowsTempDirectory, temp.Timestamp), temp.BaseDirectoryPath);
        // The timestamp is ten digits long, matching the shape of the stale folder name.
        Assert.Matches("^[0-9]{10}$", temp.Timestamp);
        Assert.True(Directory.Exists(temp.AttachmentsDirectoryPath));
        Assert.True(File.Exists(Path.Combine(temp.SupportInfoDirectoryPath, "AppData", "Obvoto", "Wave Cast", "ObvotoWaveCast_2026-04-14_summary.txt")));
        Assert.Contains("MiraDex started", File.ReadAllText(Path.Combine(temp.SupportInfoDirectoryPath, "Reporter.log")));
        Assert.Equal(Path.Combine(temp.BaseDirectoryPath, $"SupportInfo_{temp.Timestamp}.zip"), temp.SupportInfoZipFilePath);
        Assert.True(File.Exists(temp.SupportInfoZipFilePath));
        // Three states give 1/3, 2/3 and 3/3, which are 33, 66 and 100. They are sorted because
        // states can finish concurrently, so their order is not fixed.
        Assert.Equal([33, 66, 100], reports.Select(x => x.PercentageComplete).Order());
        // The zip report comes last because zipping follows every other state.
        Assert.Equal(CollectStateEnum.ZipFiles, reports[^1].AdditionContent);

        // Three summaries listed before their logs, which on a machine of up to three processors
        // (two in CI) would take every slot, still leave one for the logs they wait on.
        var summariesFirst = await scope.ServiceProvider.GetRequiredService<ICollectUseCase>().Execute(
            [CollectStateEnum.StudioSummaryLogs, CollectStateEnum.WaveLink3SummaryLogs, CollectStateEnum.WaveCastSummaryLogs,
                CollectStateEnum.Studio, CollectStateEnum.WaveLink3, CollectStateEnum.WaveCast], false).WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal(CollectUseCaseResponseStatusEnum.Success, summariesFirst.Status);
    }

    /// <summary>
    /// Calls the callback on whichever thread reports, under a lock, so concurrent states never
    /// call List.Add at the same time.
    /// </summary>
    private sealed class SynchronousProgress(Action<ProgressReport<CollectStateEnum>> report) : IProgress<ProgressReport<CollectStateEnum>>
    {
        public void Report(ProgressReport<CollectStateEnum> value)
        {
            lock (this)
            {
                report(value);
            }
        }
    }
}
