/*
 * Turns an optional exception code into localized error text.
 */
using MiraDex.Core.Exceptions;

namespace MiraDex.UI.Utils
{
    public static class ExceptionCodeUtil
    {
        public static string ToErrorText(this ExceptionCode? exceptionCode)
        {
            // Null and any code not listed fall through to the common error text; for example,
            // Timeout looks up the resource ErrorTimeoutText.
            return exceptionCode switch
            {
                ExceptionCode.Unauthorized => LanguageUtils.GetLanguageResource("ErrorUnauthorizedText"),
                ExceptionCode.DiskFull => LanguageUtils.GetLanguageResource("ErrorDiskFullText"),
                ExceptionCode.NoInternet => LanguageUtils.GetLanguageResource("ErrorNoInternetText"),
                ExceptionCode.Timeout => LanguageUtils.GetLanguageResource("ErrorTimeoutText"),
                ExceptionCode.InvalidPath => LanguageUtils.GetLanguageResource("ErrorInvalidPathText"),
                _ => LanguageUtils.GetLanguageResource("ErrorCommonText")
            };
        }
    }
}
