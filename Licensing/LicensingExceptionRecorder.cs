/*
 * Collects exceptions between StartRecordingExceptions and PlayFirstRecordedExceptionIfExist and
 * logs each as a debug message. Calling either of the other methods before starting throws
 * ExceptionRecordingWasNotStartedException.
 */
using System;
using System.Collections.Generic;
using Utils.Logging;

namespace Licensing
{
    class LicensingExceptionRecorder
    {
        private List<Exception> recordedExceptions;

        public void StartRecordingExceptions()
        {
            recordedExceptions = new List<Exception>();
        }

        public void RecordException(Exception ex)
        {
            if (recordedExceptions == null)
                throw new ExceptionRecordingWasNotStartedException();
            recordedExceptions.Add(ex);
            Logger.WriteDebug(LogSource.Licensing, ex.ToString());  
        }

        public void PlayFirstRecordedExceptionIfExist()
        {
            if (recordedExceptions == null)
                throw new ExceptionRecordingWasNotStartedException();
            // Only the first recorded exception is thrown, and the list stays set. With nothing
            // recorded the list is cleared, so the next round needs StartRecordingExceptions
            // again.
            if (recordedExceptions.Count > 0)
                throw recordedExceptions[0];
            recordedExceptions = null;
        }
    }
}
