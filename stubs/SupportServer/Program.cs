// Stand-in for the maker's support-reporter API (get-uploadurl, the upload target, get-status,
// escalate, worked suggestions) and its update server (version check JSON, installer download),
// so MiraDex can be run and tested against this machine. Protocol as S3Bucket (src/MiraDex.Plugins.Aws) and the
// CheckUpdate/DownloadInstaller use cases speak it. It keeps what it receives in a data folder and
// answers from that; the "analysis" lists the entries of the uploaded zips.
// Start: dotnet run --project stubs/SupportServer -- --urls http://127.0.0.1:5080 --version 1.2.3.4 --installers <folder> [--data <folder>]
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Features;

var builder = WebApplication.CreateBuilder(args);
// Support-info zips hold whole log folders; the real upload target takes files far beyond the defaults.
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
builder.Services.Configure<FormOptions>(o => o.MultipartBodyLengthLimit = long.MaxValue);
var app = builder.Build();
var config = app.Configuration;

var dataDir = Path.GetFullPath(config["data"] ?? Directory.CreateTempSubdirectory("SupportServer-").FullName);
var installersDir = Path.GetFullPath(config["installers"] ?? Path.Combine(dataDir, "installers"));
var version = config["version"];
if (version != null && !Version.TryParse(version, out _)) throw new ArgumentException($"--version {version} is not a version (e.g. 1.2.3.4)");
// The version check must name an OS range; by default every OS version is supported.
var minOsVersion = config["minOsVersion"] ?? "0.0";
var maxOsVersion = config["maxOsVersion"] ?? "999.0";
Directory.CreateDirectory(dataDir);
app.Logger.LogInformation("Data folder {Data}; installers folder {Installers}; version {Version}", dataDir, installersDir, version ?? "(none: version check answers 404)");

var sessions = new ConcurrentDictionary<string, Session>();
var sessionCount = 0;
var lastTicket = 0;
var storedCount = 0;
var saveOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true };

string Base(HttpRequest http) => $"{http.Scheme}://{http.Host}";

async Task<SupportRequest?> ReadRequest(HttpRequest http)
{
    try { return await http.ReadFromJsonAsync<SupportRequest>(); }
    catch (Exception e) when (e is JsonException or InvalidOperationException) { return null; }
}

// The app sends get-status and escalate with the same request it sent to get-uploadurl, without a
// timestampId; then the latest upload URL handed out for the same person and case is meant.
Session? Find(SupportRequest r) => !string.IsNullOrEmpty(r.TimestampId)
    ? sessions.GetValueOrDefault(r.TimestampId)
    : sessions.Values.Where(s => s.Who == r.Who).MaxBy(s => s.Seq);

Task Save(string path, object value)
{
    Directory.CreateDirectory(Path.GetDirectoryName(path)!);
    return File.WriteAllTextAsync(path, JsonSerializer.Serialize(value, saveOptions));
}

// Production sends POST; staging sends GET with a JSON body.
string[] methods = ["GET", "POST"];

app.MapMethods("/api/v2/get-uploadurl", methods, async (HttpRequest http) =>
{
    if (await ReadRequest(http) is not { } r) return Results.BadRequest("a JSON body is required");
    if (!r.HasContact) return Results.NotFound("invalid payload: email or zendeskTicketNumber is required");
    var seq = Interlocked.Increment(ref sessionCount);
    var id = $"{DateTime.UtcNow:yyyyMMddHHmmssfff}{seq:D4}";
    // The request does not say whether attachments follow (the app decides after this call, by
    // whether zipping them succeeded), so an attachments URL is always handed out.
    var session = new Session(id, r.Who, seq, $"{id}/SupportInfo_{id}.zip", $"{id}/Attachments_{id}.zip");
    sessions[id] = session;
    await Save(Path.Combine(dataDir, id, "request.json"), r);
    var url = $"{Base(http)}/upload";
    return Results.Json(new
    {
        timestampId = id,
        supportInfoResponse = new { url, fields = new Dictionary<string, string> { ["key"] = session.SupportInfoKey } },
        attachmentsResponse = new { url, fields = new Dictionary<string, string> { ["key"] = session.AttachmentsKey } }
    });
});

// The upload target: a multipart form with the handed-out fields and the file; 204 like S3.
app.MapPost("/upload", async (HttpRequest http) =>
{
    if (!http.HasFormContentType) return Results.BadRequest("multipart/form-data is required");
    var form = await http.ReadFormAsync();
    var key = form["key"].ToString();
    if (!sessions.Values.Any(s => s.SupportInfoKey == key || s.AttachmentsKey == key))
        return Results.Json(new { error = $"key '{key}' was not handed out" }, statusCode: StatusCodes.Status403Forbidden);
    if (form.Files.GetFile("file") is not { } file) return Results.BadRequest("a file part is required");
    var path = Path.Combine(dataDir, key);
    await using (var stream = File.Create(path + ".part")) await file.CopyToAsync(stream);
    File.Move(path + ".part", path, true);
    app.Logger.LogInformation("Stored {Key} ({Length} bytes)", key, file.Length);
    return Results.NoContent();
});

app.MapMethods("/api/v2/get-status", methods, async (HttpRequest http) =>
{
    if (await ReadRequest(http) is not { } r) return Results.BadRequest("a JSON body is required");
    if (Find(r) is not { } s) return Results.NotFound("no upload URL was handed out for this request");
    if (!File.Exists(Path.Combine(dataDir, s.SupportInfoKey))) return Results.NotFound($"support info for {s.Id} has not arrived yet");
    var lines = new[] { s.SupportInfoKey, s.AttachmentsKey }.Select(k => Path.Combine(dataDir, k)).Where(File.Exists).SelectMany(Describe).ToList();
    return Results.Json(new { issues_and_solutions_customer = lines });
});

// Escalation and worked suggestions share this address; worked suggestions carry workedSuggestions.
app.MapMethods("/api/v2/escalate", methods, async (HttpRequest http) =>
{
    if (await ReadRequest(http) is not { } r) return Results.BadRequest("a JSON body is required");
    if (!r.HasContact) return Results.NotFound("invalid payload: email or zendeskTicketNumber is required");
    var s = Find(r);
    var folder = Path.Combine(dataDir, s?.Id ?? "without-upload");
    var n = Interlocked.Increment(ref storedCount);
    if (r.WorkedSuggestions is { } worked)
    {
        await Save(Path.Combine(folder, $"worked-suggestions-{n}.json"), r);
        return Results.Json(new { result = $"{worked.Count} worked suggestion(s) stored" });
    }
    var hasTicket = !string.IsNullOrEmpty(r.ZendeskTicketNumber);
    object ticket = !hasTicket ? Interlocked.Increment(ref lastTicket)
        : long.TryParse(r.ZendeskTicketNumber, out var number) ? number : r.ZendeskTicketNumber!;
    var body = $"Ticket {ticket} {(hasTicket ? "updated" : "created")}" + (string.IsNullOrEmpty(r.Email) ? "" : $" for {r.Email}")
        + (s is null ? "" : $" with the upload {s.Id}");
    await Save(Path.Combine(folder, $"escalate-{n}.json"), new { request = r, body, zendeskTicketNumber = ticket });
    return Results.Json(new { body, zendeskTicketNumber = ticket });
});

// The version check, <base>/{windows|mac}/reporter/final/app-version-check.json.php?osName=...; the
// clients read its names case-sensitively, so they are written as declared.
app.MapGet("/{platform}/reporter/final/app-version-check.json.php", (string platform, HttpRequest http) =>
{
    if (version is null) return Results.NotFound("started without --version");
    (string Platform, string File)[]? installers = platform switch
    {
        "windows" => [("x86_64", "MiraDex.msix"), ("arm64", "MiraDex.msix")],
        "mac" => [("universal", $"MiraDex_{version}_macOS.zip")],
        _ => null
    };
    if (installers is null) return Results.NotFound($"unknown platform '{platform}'");
    var fileUrls = installers.Where(i => File.Exists(Path.Combine(installersDir, i.File)))
        .ToDictionary(i => i.Platform, i => $"{Base(http)}/download/{i.File}");
    return Results.Json(new
    {
        Automatic = new { Version = version, downloadURL = fileUrls.Values.FirstOrDefault(), fileURLs = fileUrls },
        SupportedOSVersionEQGT = new[] { minOsVersion },
        SupportedOSVersionEQLT = new[] { maxOsVersion },
        SupportedPlatforms = fileUrls.Keys.ToDictionary(p => p, p => p)
    }, JsonSerializerOptions.Default);
});

app.MapGet("/download/{file}", (string file) =>
{
    var path = Path.Combine(installersDir, file);
    return Path.GetFileName(file) == file && File.Exists(path) ? Results.File(path, "application/octet-stream", file) : Results.NotFound();
});

app.Run();

// One line per file entry of an uploaded zip; a file that is not a zip gets one line saying so.
static IEnumerable<string> Describe(string path)
{
    var name = Path.GetFileName(path);
    try
    {
        using var zip = ZipFile.OpenRead(path);
        return zip.Entries.Where(e => !e.FullName.EndsWith('/')).Select(e => $"{name}: {e.FullName} ({e.Length} bytes)").ToList();
    }
    catch (InvalidDataException)
    {
        return [$"{name}: not a zip archive ({new FileInfo(path).Length} bytes)"];
    }
}

record SupportRequest(string? TimestampId, string? ZendeskTicketNumber, string? Email, string? Subject, string? Description,
    string? ProductType, string? Expect, string? StepsToReproduce, List<string>? Tags, bool IsTest, List<string>? WorkedSuggestions)
{
    [System.Text.Json.Serialization.JsonIgnore]
    public bool HasContact => !string.IsNullOrEmpty(Email) || !string.IsNullOrEmpty(ZendeskTicketNumber);
    // Who and what the request is about; get-status and escalate come without the timestampId.
    [System.Text.Json.Serialization.JsonIgnore]
    public string Who => $"{Email}\n{ZendeskTicketNumber}\n{Subject}\n{Description}";
}

record Session(string Id, string Who, int Seq, string SupportInfoKey, string AttachmentsKey);
