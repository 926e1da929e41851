/*
 * Sorts an exception into an ExceptionCode by its runtime type, and for an IOException further by
 * the system error code held in the low 16 bits of its HResult.
 */
using System;
using System.IO;
using System.Net.Http;
using MiraDex.Core.Extensions;
using Polly.Timeout;

namespace MiraDex.Core.Exceptions;

public static class ExceptionConvert
{
    public static ExceptionCode ToExceptionCode(this Exception exception)
    {
        // The first matching arm wins; any type not listed yields Unhandled.
        var result = exception switch
        {
            DemoException _ => ExceptionCode.Demo,
            UnauthorizedAccessException _ => ExceptionCode.Unauthorized,
            IOException ioException => ioException.ToExceptionCode(),
            HttpRequestException _ => ExceptionCode.NoInternet,
            TimeoutRejectedException _ => ExceptionCode.Timeout,
            _ => ExceptionCode.Unhandled,
        };

        return result;
    }

    public static int ToSystemErrorCode(this Exception exception)
    {
        // Keeps the low 16 bits: an HResult of 0x80071234 gives 0x1234, which is 4660.
        return exception.HResult & 65535;
    }

    private static ExceptionCode ToExceptionCode(this IOException exception)
    {
        var code = exception.ToSystemErrorCode();
        var systemErrorCode = code.ToEnum<SystemErrorCodes>();
        // Only the two disk-full codes become DiskFull; every other IOException code gives
        // Unhandled.
        var result = systemErrorCode switch
        {
            SystemErrorCodes.ERROR_HANDLE_DISK_FULL => ExceptionCode.DiskFull,
            SystemErrorCodes.ERROR_DISK_FULL => ExceptionCode.DiskFull,
            _ => ExceptionCode.Unhandled,
        };
        return result;
    }
}
