/*
 * Maps the analysis reply's snake_case list of customer-facing issues and solutions onto
 * IssuesAndSolutions, which stays null when the key is absent.
 */
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.Plugins.Integrations.Zendesk.Responses;
using System.Text.Json.Serialization;

namespace MiraDex.Core.Plugins.Aws
{
    public class S3BucketGetAnalysisResultResponse
    {
        #region Properties

        [JsonPropertyName("issues_and_solutions_customer")]
        public List<string>? IssuesAndSolutions { get; set; }

        #endregion
    }
}
