/*
 * Drives the upload, analysis, escalation and update hub calls through the running service against
 * the support server the fixture starts. Each test checks both the hub's response status and what
 * that server sends back. NewCase gives every case a fresh e-mail so cases do not mix. MakeZip
 * builds real zips whose entry names the analysis later repeats in its suggestions.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using MiraDex.Core;
using MiraDex.Core.Exceptions;
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.WebSocket;
using Xunit;

namespace MiraDex.Tests.Service;

/// <summary>
/// Upload, analysis, escalation and update, through the service against the support stand-in.
/// </summary>
[Collection(ServiceTestCollection.Name)]
public class SupportServiceTests(ServiceFixture service)
{
    /// <summary>
    /// The e-mail is a new GUID's 32 hex digits, so no two cases share one. A ticket number is set
    /// only when the caller passes one, and IsTest is always set.
    /// </summary>
    private static S3BucketGetUploadUrlRequest NewCase(string? ticket = null) => new()
    {
        Email = $"{Guid.NewGuid():N}@example.test", ZendeskTicketNumber = ticket, Subject = "No sound",
        Description = "The mixer is silent", ProductType = "Wave", Tags = ["reporter"], IsTest = true,
    };

    /// <summary>
    /// Each entry becomes a file whose content is its own name. The zip is written into a second
    /// fresh folder so that it never lies inside the folder it archives.
    /// </summary>
    private static string MakeZip(string name, params string[] entries)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        foreach (var entry in entries)
        {
            File.WriteAllText(Path.Combine(folder, entry), entry);
        }

        var zip = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
        ZipFile.CreateFromDirectory(folder, zip);
        return zip;
    }

    [Fact]
    public async Task Upload_ThenAnalysis_ThenWorkedSuggestions()
    {
        var request = NewCase();
        var url = await service.Hub.GetUploadUrl(request);
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, url.Status);
        // The timestamp id from the upload URL goes onto the request, so the analysis and
        // worked-suggestion calls refer to this upload.
        request.TimestampId = url.Result!.TimestampId;

        var reports = new ConcurrentQueue<ProgressReport>();
        service.Client.ReceiveUploadingFilesReportEvent += (_, report) => reports.Enqueue(report);
        // The attachments zip is the optional third argument, and its entries reach the
        // suggestions just as the support-info ones do.
        var uploaded = await service.Hub.UploadFilesToAnalyzer(MakeZip("SupportInfo.zip", "system.log", "ioreg"), url.Result, MakeZip("Attachments.zip", "shot.png"));
        Assert.True(uploaded.Result);
        // Upload progress events may trail the call's return, so a short delay comes before the
        // check.
        await Task.Delay(300);
        Assert.NotEmpty(reports);

        var analysis = await service.Hub.GetAnalysisSuggestion(request);
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, analysis.Status);
        Assert.Contains(analysis.Result!.IssuesAndSolutions!, line => line.Contains("system.log"));
        Assert.Contains(analysis.Result.IssuesAndSolutions!, line => line.Contains("shot.png"));

        // Sending back one suggestion makes the server's reply text count it, hence "1 worked
        // suggestion".
        var sent = await service.Hub.SendWorkedSuggestions(request, [analysis.Result.IssuesAndSolutions![0]]);
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, sent.Status);
        Assert.Contains("1 worked suggestion", sent.Result!.Result);
    }

    [Fact]
    public async Task Upload_ErrorPaths()
    {
        // No e-mail and no ticket: the service answers 404 and no upload URL comes back.
        var none = await service.Hub.GetUploadUrl(new S3BucketGetUploadUrlRequest());
        // The hub still reports Success here; the server's refusal shows only as a null result.
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, none.Status);
        Assert.Null(none.Result);

        var url = (await service.Hub.GetUploadUrl(NewCase())).Result!;
        // Replacing the form's key with one the server never issued gets the upload refused, which
        // shows as a false result.
        url.SupportInfoResponse!.Fields!["key"] = "not/handed-out.zip";
        Assert.False((await service.Hub.UploadFilesToAnalyzer(MakeZip("SupportInfo.zip", "a.log"), url)).Result);
    }

    [Fact]
    public async Task Escalate_ReturnsTheTicketNumber_OrFails()
    {
        // When a ticket number is supplied, escalation returns that same number; without one, a
        // new number comes back.
        var withTicket = await service.Hub.Escalate(NewCase("1234567890"));
        Assert.Equal("1234567890", withTicket.Result!.ZendeskTicketNumber!.ToString());

        var newTicket = await service.Hub.Escalate(NewCase());
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, newTicket.Status);
        Assert.False(string.IsNullOrEmpty(newTicket.Result!.ZendeskTicketNumber?.ToString()));

        var refused = await service.Hub.Escalate(new S3BucketGetUploadUrlRequest());
        // An empty request is refused, and the hub maps the refusal to Failed with the NoInternet
        // code.
        Assert.Equal(ObvotoHubResponseStatusEnum.Failed, refused.Status);
        Assert.Equal(ExceptionCode.NoInternet, refused.ErrorCode);
    }

    [Fact]
    public async Task Update_IsFound_Downloaded_AndUnpacked()
    {
        var installer = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(installer, "MiraDexInstaller.app", "Contents"));
        File.WriteAllText(Path.Combine(installer, "MiraDexInstaller.app", "Contents", "Info.plist"), "<plist/>");
        ZipFile.CreateFromDirectory(installer, Path.Combine(service.InstallersDirectory, "MiraDex_9.8.7.6_macOS.zip"));

        var update = await service.Hub.GetUpdateInformation();
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, update.Status);
        Assert.Equal(new Version(9, 8, 7, 6), update.Result!.NewVersion);

        var target = Directory.CreateTempSubdirectory().FullName;
        var version = update.Result.NewVersion!.ToString();
        Assert.True((await service.Hub.DownloadInstaller(target, version, update.Result.DownloadURL!)).Result);
        // Download and unzip use the same target folder and version string, and they leave the app
        // bundle at the target's root.
        Assert.True((await service.Hub.UnzipInstaller(target, version)).Result);
        Assert.True(File.Exists(Path.Combine(target, "MiraDexInstaller.app", "Contents", "Info.plist")));

        // A download URL the server does not have gives a false result.
        Assert.False((await service.Hub.DownloadInstaller(target, "0.0.0.1", service.StandInUrl + "/download/missing.zip")).Result);
    }
}
