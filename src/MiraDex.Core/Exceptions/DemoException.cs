/*
 * Marker exception, carrying no message, that ExceptionConvert maps to ExceptionCode.Demo.
 */
using System;

namespace MiraDex.Core.Exceptions;

[Serializable]
public class DemoException : Exception
{
    public DemoException()
    {
    }
}
