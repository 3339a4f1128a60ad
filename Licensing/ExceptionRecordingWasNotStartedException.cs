/*
 * Thrown by LicensingExceptionRecorder when it is used before StartRecordingExceptions.
 */
using System;

namespace Licensing
{
    internal class ExceptionRecordingWasNotStartedException : Exception
    {
    }
}
