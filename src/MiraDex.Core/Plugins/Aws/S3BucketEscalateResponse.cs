/*
 * Models the escalation reply in two layers: S3BucketEscalateResponse holds a JSON string under
 * "result", which is then parsed a second time into S3BucketEscalateResultResponse.
 */
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.Plugins.Integrations.Zendesk.Responses;
using System.Text.Json.Serialization;

namespace MiraDex.Core.Plugins.Aws
{
    public class S3BucketEscalateResponse
    {
        [JsonPropertyName("result")]
        public string? Result { get; set; }
    }

    public class S3BucketEscalateResultResponse
    {
        [JsonPropertyName("body")]
        public string? Body { get; set; }

        /// <summary>
        /// Typed as object, so System.Text.Json fills it with a JsonElement whether the value
        /// arrives as a number or a string.
        /// </summary>
        [JsonPropertyName("zendeskTicketNumber")]
        public object? ZendeskTicketNumber { get; set; }
    }
}
