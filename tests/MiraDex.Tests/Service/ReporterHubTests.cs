/*
 * Exercises the Mac hub's jobs end to end through the client that the shared fixture connects to
 * the running background service. Each test plants files under the fixture's HOME or in a folder
 * of its own, calls one or more hub methods, and then checks the response status and what landed
 * on disk. All tests in the collection share one service process and one client. Event handlers
 * added here therefore stay attached for the tests that follow, and folder names carry a random
 * suffix so that runs in the shared HOME keep apart.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using MiraDex.Core;
using MiraDex.Core.Exceptions;
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.UseCases;
using MiraDex.Core.WebSocket;
using Xunit;

namespace MiraDex.Tests.Service;

/// <summary>
/// The hub jobs of IReporterMessageHubServerMac, called through 011's client on the running service.
/// </summary>
[Collection(ServiceTestCollection.Name)]
public class ReporterHubTests(ServiceFixture service)
{
    /// <summary>
    /// The folder goes under HOME/work with the first six hex digits of a new GUID appended, so
    /// "single" becomes a name like "single3fa2c1". Repeated runs in the same HOME then rarely
    /// collide.
    /// </summary>
    private string NewFolder(string name) => Directory.CreateDirectory(Path.Combine(service.Home, "work", name + Guid.NewGuid().ToString("N")[..6])).FullName;

    /// <summary>
    /// The path is taken relative to the fixture's HOME, and the parent folders are created first
    /// so deep Library paths can be written directly. The default content is an empty XML property
    /// list.
    /// </summary>
    private void Write(string relativeToHome, string content = "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict/></plist>")
    {
        var path = Path.Combine(service.Home, relativeToHome);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
    }

    [Fact]
    public async Task CreateTempDirectory_And_CollectAll_ReportProgress_And_MakeTheZip()
    {
        Write("Library/Preferences/com.obvoto.StreamDeck.plist");
        Write("Library/Logs/ObvotoCamera/camera.log");
        // Reports can arrive on a thread other than the test's, so they are gathered in a
        // concurrent queue.
        var reports = new ConcurrentQueue<ProgressReport<CollectStateEnum>>();
        service.Client.ReceiveCollectFilesReportEvent += (_, report) => reports.Enqueue(report);

        // This call comes first, and the later collect result carries the zip's path in its
        // TempDirectory.
        var temp = await service.Hub.CreateTempDirectory();
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, temp.Status);
        Assert.True(Directory.Exists(temp.Result!.SupportInfoDirectoryPath));
        Assert.True(Directory.Exists(temp.Result.AttachmentsDirectoryPath));

        var collected = await service.Hub.CollectAll([CollectStateEnum.StreamDeckPreferences, CollectStateEnum.ObvotoLogs, CollectStateEnum.ZipFiles]);

        Assert.Equal(ObvotoHubResponseStatusEnum.Success, collected.Status);
        Assert.Equal(CollectUseCaseResponseStatusEnum.Success, collected.Result!.Status);
        var zip = collected.Result.TempDirectory!.SupportInfoZipFilePath!;
        using (var archive = ZipFile.OpenRead(zip))
        {
            // Entry names are normalised to forward slashes, so the checks hold whichever
            // separator the archive was written with.
            var entries = archive.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
            Assert.Contains("com.obvoto.StreamDeck.plist", entries);
            // The plist is matched as a root entry, while the log is matched only by its suffix
            // because it may sit inside a subfolder.
            Assert.Contains(entries, e => e.EndsWith("camera.log"));
        }

        // Progress events can still be in flight after the call returns, so the test waits before
        // counting. Three requested states give three reports, and the zip's report ends at 100
        // percent.
        await Task.Delay(500);
        Assert.Equal(3, reports.Count);
        Assert.Contains(reports, r => r.AdditionContent == CollectStateEnum.ZipFiles && r.PercentageComplete == 100);
    }

    [Fact]
    public async Task SingleCollectCalls_CopyWhatLiesUnderHome()
    {
        Write("Library/Preferences/com.obvoto.CameraHub.plist");
        Write("Library/Application Support/Obvoto/Camera Hub/AppSettings.json");
        Write("Library/Logs/WaveLinkMacOS/wl.log");
        Write("Library/Containers/com.obvoto.studio/Data/Library/Logs/Obvoto Studio/studio.log");
        Write("Library/LaunchAgents/com.obvoto.agent.plist", "<plist>agent</plist>");
        var output = NewFolder("single");

        // Each single collector takes the output folder and answers a bool response. All five run
        // against the same folder before any file is checked.
        foreach (var call in new Func<string, Task<ObvotoHubResponse<bool>>>[]
                 {
                     service.Hub.CollectCameraHub, service.Hub.CollectWaveLink3, service.Hub.CollectStudioLogs,
                     service.Hub.CollectLaunchTask, service.Hub.CollectSparkUpdateLog,
                 })
        {
            var response = await call(output);
            Assert.Equal(ObvotoHubResponseStatusEnum.Success, response.Status);
        }

        // The expected names show how each collector renames what it copies: the settings file
        // gets a prefix, logs go into named subfolders, and the launch agent's contents are
        // gathered into one log.
        Assert.True(File.Exists(Path.Combine(output, "com.obvoto.CameraHub.plist")));
        Assert.True(File.Exists(Path.Combine(output, "CameraHubAppSettings.json")));
        Assert.True(File.Exists(Path.Combine(output, "ObvotoWaveLink", "wl.log")));
        Assert.True(File.Exists(Path.Combine(output, "ObvotoStudio", "studio.log")));
        Assert.Contains("agent", File.ReadAllText(Path.Combine(output, "LaunchItems.log")));
        // No update log was planted, so this collector reports success without writing its file.
        Assert.False(File.Exists(Path.Combine(output, "SparkleUpdateLog.log")));
    }

    [Fact]
    public async Task ZipDirectory_ZipsAFolder_AndMapsAMissingOneToFailed()
    {
        var source = NewFolder("zip-source");
        File.WriteAllText(Path.Combine(source, "a.txt"), "a");
        var zip = Path.Combine(NewFolder("zip-target"), "out.zip");

        var zipped = await service.Hub.ZipDirectory(source, zip);
        Assert.True(zipped.Result);
        Assert.True(File.Exists(zip));

        // An empty source folder gives a false result with no failure status.
        Assert.False((await service.Hub.ZipDirectory(NewFolder("zip-empty"), zip)).Result);
        // A missing source folder instead surfaces as a Failed response carrying the Unhandled
        // error code.
        var missing = await service.Hub.ZipDirectory(Path.Combine(source, "missing"), zip);
        Assert.Equal(ObvotoHubResponseStatusEnum.Failed, missing.Status);
        Assert.Equal(ExceptionCode.Unhandled, missing.ErrorCode);
    }

    [Fact]
    public async Task GetVersions_SentryIds_And_SetPermission()
    {
        var versions = await service.Hub.GetVersions();
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, versions.Status);
        Assert.NotNull(versions.Result);

        var output = NewFolder("sentry");
        // The id use case writes its text file into the folder it is given.
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, (await service.Hub.SentryUseCase(output)).Status);
        Assert.Contains("System", File.ReadAllText(Path.Combine(output, "SentryUserId.txt")));

        var locked = NewFolder("perm");
        File.WriteAllText(Path.Combine(locked, "f.txt"), "f");
        // The file is made owner-read-only first, so that a change by SetPermission is visible.
        File.SetUnixFileMode(Path.Combine(locked, "f.txt"), UnixFileMode.UserRead);
        Assert.True((await service.Hub.SetPermission(locked)).Result);
        // 0x1FF as a UnixFileMode is read, write and execute for owner, group and others.
        Assert.Equal((UnixFileMode)0x1FF, File.GetUnixFileMode(Path.Combine(locked, "f.txt")));
    }

    [Fact]
    public async Task FileHelpers_WorkOnTheRealFileSystem()
    {
        var folder = NewFolder("files");
        var file = Path.Combine(folder, "data.bin");
        File.WriteAllBytes(file, new byte[1234]);
        Directory.CreateDirectory(Path.Combine(folder, "sub"));

        // A leading tilde resolves against the service's HOME, which the fixture sets to the test
        // run's HOME.
        Assert.Equal(Path.Combine(service.Home, "Library"), (await service.Hub.ResolvePath("~/Library")).Result);
        // Listings return full paths, with files and folders kept apart, so "sub" appears only
        // among the directories.
        Assert.Equal([file], await service.Hub.DirectoryGetFiles(folder));
        Assert.Equal([Path.Combine(folder, "sub")], await service.Hub.DirectoryGetDirectories(folder));
        Assert.Equal(1234, await service.Hub.GetFileSize(file));

        var copy = Path.Combine(folder, "sub", "copy.bin");
        Assert.True(await service.Hub.CopyFile(file, copy));
        Assert.True(File.Exists(copy));
        Assert.True((await service.Hub.UploadAttachmentFile(file, Path.Combine(folder, "attached.bin"))).Result);
        Assert.True(File.Exists(Path.Combine(folder, "attached.bin")));

        Assert.True(await service.Hub.DeleteFile(copy));
        Assert.False(File.Exists(copy));
        // DeleteDirectory removes the folder together with its contents. Listing the folder
        // afterwards returns an empty result rather than failing.
        Assert.True(await service.Hub.DeleteDirectory(folder));
        Assert.False(Directory.Exists(folder));
        Assert.Empty(await service.Hub.DirectoryGetFiles(folder));
    }

    [Fact]
    public async Task CancelCurrentTask_StopsARunningCall()
    {
        // The stand-in has no upload for this case, so the analysis keeps polling until cancelled.
        var waiting = service.Hub.GetAnalysisSuggestion(new S3BucketGetUploadUrlRequest { TimestampId = "never-uploaded", Email = "user@example.test" });
        // The delay lets the call reach the service and start polling before the cancel is sent.
        await Task.Delay(1500);

        await service.Hub.CancelCurrentTask();

        // WaitAsync bounds the wait, so a cancel that is never honoured fails the test after 30
        // seconds instead of hanging it.
        var response = await waiting.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal(ObvotoHubResponseStatusEnum.Cancelled, response.Status);

        // A cancel that comes after the run has ended, with nothing running, cancels no later call.
        await service.Hub.CancelCurrentTask();
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, (await service.Hub.GetVersions()).Status);
    }
}
