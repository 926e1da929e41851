using System.Net.Http.Headers;
using MiraDex.Core.Plugins.Aws;

namespace MiraDex.Core.Extensions;

/// <summary>
/// Stand-in for the request signing of the support service. The real signing uses a key that the
/// code keeps hidden (Constants.EncryptedSignatureKey, SecretManager); it is not decoded here and
/// no signing scheme is invented, so this adds no secret and no header: the local stand-in of the
/// support service (stubs/SupportServer) accepts unsigned requests.
/// </summary>
public static class HttpRequestHeadersExtensions
{
    public static HttpRequestHeaders AddAuthenticationHeaders(this HttpRequestHeaders headers, S3BucketGetUploadUrlRequest request)
    {
        return headers;
    }
}
