using System.Text.Json.Serialization;

namespace MiraDex.Core.Plugins.Aws;

/// <summary>
/// The case that every support-service call carries: get-uploadurl, get-status and escalate.
/// </summary>
public class S3BucketGetUploadUrlRequest
{
    /// <summary>
    /// The JSON names form the wire contract with the support service; the C# property can be
    /// renamed, but these strings must not change.
    /// </summary>
    [JsonPropertyName("timestampId")]
    public string? TimestampId { get; set; }

    [JsonPropertyName("zendeskTicketNumber")]
    public string? ZendeskTicketNumber { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("subject")]
    public string? Subject { get; set; }

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    [JsonPropertyName("productType")]
    public string? ProductType { get; set; }

    [JsonPropertyName("expect")]
    public string? Expect { get; set; }

    [JsonPropertyName("stepsToReproduce")]
    public string? StepsToReproduce { get; set; }

    /// <summary>
    /// Starts as an empty list, so callers can add tags without a null check and an empty list is
    /// sent rather than null.
    /// </summary>
    [JsonPropertyName("tags")]
    public List<string> Tags { get; set; } = [];

    [JsonPropertyName("isTest")]
    public bool IsTest { get; set; }
}

/// <summary>
/// Inherits every case field, so the worked suggestions travel with the same case data.
/// </summary>
public class S3BucketSendWorkedSuggestionsRequest : S3BucketGetUploadUrlRequest
{
    [JsonPropertyName("workedSuggestions")]
    public List<string> WorkedSuggestions { get; set; } = [];
}

public class S3BucketGetUploadUrlResponse
{
    [JsonPropertyName("timestampId")]
    public string? TimestampId { get; set; }

    /// <summary>
    /// Either file entry may be null when the response leaves it out.
    /// </summary>
    [JsonPropertyName("supportInfoResponse")]
    public S3BucketGetUploadUrlFileMetadataResponse? SupportInfoResponse { get; set; }

    [JsonPropertyName("attachmentsResponse")]
    public S3BucketGetUploadUrlFileMetadataResponse? AttachmentsResponse { get; set; }
}

/// <summary>
/// Where one file is uploaded: the URL and the form fields sent back with it ("key" names the file).
/// </summary>
public class S3BucketGetUploadUrlFileMetadataResponse
{
    [JsonPropertyName("url")]
    public string? Url { get; set; }

    [JsonPropertyName("fields")]
    public Dictionary<string, string>? Fields { get; set; }
}

public class S3BucketSendWorkedSuggestionsResponse
{
    [JsonPropertyName("result")]
    public string? Result { get; set; }
}
