/*
 * Tests shared pieces used by the collectors: the hub connection wrapper that turns a delegate's
 * outcome into a status, the mapping of exceptions to ExceptionCode, zipping a folder tree, and
 * writing and reading a plist file. Each test makes its own temporary folder or connection id, so
 * no test depends on another.
 */
using System.IO.Compression;
using System.Net.Http;
using MiraDex.Core.Exceptions;
using MiraDex.Core.WebSocket;
using MiraDex.Plugins.Plist;
using MiraDex.Plugins.Zip;
using Polly.Timeout;
using Xunit;

namespace MiraDex.Tests.Core;

public class SharedLibrariesTests
{
    [Fact]
    public async Task RunWithCancellationToken_MapsSuccessCancellationAndFailure()
    {
        var id = Guid.NewGuid().ToString();
        // The id has to be registered before RunWithCancellationToken can run under it. The last
        // call in this test uses an unregistered id and gets Failed.
        ObvotoHubConnection.AddConnection(id);

        var success = await ObvotoHubConnection.RunWithCancellationToken(id, _ => Task.FromResult(42));
        Assert.Equal(ObvotoHubResponseStatusEnum.Success, success.Status);
        Assert.Equal(42, success.Result);

        // The connection's source is cancelled while the call runs, as CancelCurrentTask does.
        var running = ObvotoHubConnection.RunWithCancellationToken(id, async token =>
        {
            // This delay never finishes on its own, so only cancelling the token can end it. The
            // return below is never reached.
            await Task.Delay(Timeout.Infinite, token);
            return 0;
        });
        // The call is started but not yet awaited when the source is cancelled. This checks that
        // the token passed to the delegate is the connection's own token.
        await ObvotoHubConnection.GetCancellationTokenSource(id)!.CancelAsync();
        Assert.Equal(ObvotoHubResponseStatusEnum.Cancelled, (await running).Status);

        // A fresh source replaces the cancelled one, so the next call runs again.
        var failed = await ObvotoHubConnection.RunWithCancellationToken<int>(id, _ => throw new HttpRequestException("offline"));
        Assert.Equal(ObvotoHubResponseStatusEnum.Failed, failed.Status);
        // The error code matches the NoInternet code that the exception table below gives
        // HttpRequestException.
        Assert.Equal(ExceptionCode.NoInternet, failed.ErrorCode);

        var unknown = await ObvotoHubConnection.RunWithCancellationToken(Guid.NewGuid().ToString(), _ => Task.FromResult(1));
        Assert.Equal(ObvotoHubResponseStatusEnum.Failed, unknown.Status);
    }

    /// <summary>
    /// Pairs of an exception and its expected code. The three IOExceptions differ only in HResult:
    /// the first two map to DiskFull, and the third falls back to Unhandled, as
    /// InvalidOperationException does.
    /// </summary>
    public static TheoryData<Exception, ExceptionCode> Exceptions => new()
    {
        { new DemoException(), ExceptionCode.Demo },
        { new UnauthorizedAccessException(), ExceptionCode.Unauthorized },
        { new IOException("full", unchecked((int)0x80070070)), ExceptionCode.DiskFull },
        { new IOException("handle full", unchecked((int)0x80070027)), ExceptionCode.DiskFull },
        { new IOException("other", unchecked((int)0x80070005)), ExceptionCode.Unhandled },
        { new HttpRequestException(), ExceptionCode.NoInternet },
        { new TimeoutRejectedException(), ExceptionCode.Timeout },
        { new InvalidOperationException(), ExceptionCode.Unhandled },
    };

    [Theory]
    [MemberData(nameof(Exceptions))]
    public void ToExceptionCode_MapsEachKnownException(Exception exception, ExceptionCode expected)
    {
        Assert.Equal(expected, exception.ToExceptionCode());
    }

    [Fact]
    public async Task Zip_ArchivesTheWholeDirectory()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var source = Directory.CreateDirectory(Path.Combine(root, "SupportInfo")).FullName;
        Directory.CreateDirectory(Path.Combine(source, "crashLogs"));
        await File.WriteAllTextAsync(Path.Combine(source, "crashLogs", "a.ips"), "crash");
        await File.WriteAllTextAsync(Path.Combine(source, "system.log"), "log");
        var zipPath = Path.Combine(root, "SupportInfo.zip");

        // ZipDirectory reports success as a bool rather than by throwing.
        Assert.True(await new Zip().ZipDirectory(source, zipPath));

        using var archive = ZipFile.OpenRead(zipPath);
        // Entry names are compared with '/' separators and sorted, so the check does not depend on
        // separator or entry order. The names are relative to the source folder, and exactly two
        // entries means no separate entry for the crashLogs folder.
        Assert.Equal(["crashLogs/a.ips", "system.log"], archive.Entries.Select(e => e.FullName.Replace('\\', '/')).Order());
    }

    [Fact]
    public void Plist_WritesAndReadsARealFile()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "com.obvoto.reporter.plist");
        var plist = new Plist();

        plist.Write(path, new Dictionary<string, object> { { "client_identifier_ERM", "abc" }, { "count", 3 } });

        Assert.Equal("abc", plist.GetObject(path, "client_identifier_ERM"));
        // A missing key gives an empty string, not null or an exception.
        Assert.Equal(string.Empty, plist.GetObject(path, "missing"));
        // The stored count comes back as some numeric type, so it is converted before comparing.
        Assert.Equal(3, Convert.ToInt32(plist.Read(path)["count"]));
    }
}
