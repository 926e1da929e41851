/*
 * Categories ExceptionConvert assigns; Unhandled, the implicit value 0, is the fallback and
 * default.
 */
namespace MiraDex.Core.Exceptions;

public enum ExceptionCode
{
    Unhandled,
    Demo,
    Unauthorized,
    DiskFull,
    NoInternet,
    Timeout,
    InvalidPath,
    DirectoryNotExists,
}
