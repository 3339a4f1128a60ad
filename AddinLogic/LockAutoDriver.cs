/*
 * Turns answers from the user interaction controller into values the lock automata act on. The
 * steal-lock question maps its two buttons to steal or retry, and any other outcome cancels. The
 * needs-lock choices become CommonAutoRequest values, filtered by what the caller allows. Each
 * method asks the user exactly once per call and keeps no state between calls, apart from the
 * document path shown in the message.
 */
using System;
using Utils;

namespace Addin.Logic
{
    /// <summary>
    /// The questions of the lock automata: stealing a lock held by somebody else and setting or
    /// clearing svn:needs-lock.
    /// </summary>
    public class LockAutoDriver : AutoDriver
    {
        /// <summary>
        /// Closing the dialog, or any result other than the two buttons, gives CancelOperation.
        /// </summary>
        public enum StealLockRequestResult
        {
            StealLock,
            RetryGetLock,
            CancelOperation
        }

        private readonly string docPath;

        public LockAutoDriver(string docPath, IUserInteractionController uic, ISvnInformationHelper sih)
            : base(uic)
        {
            this.docPath = docPath;
        }

        public virtual StealLockRequestResult GetUserConfirmationToStealLock()
        {
            // The message is RTF: {\cf1 ...} draws the first sentence in colour-table entry 1, and
            // \b ... \b0 sets the button names in bold. The doubled braces are escapes for
            // string.Format, and & in a caption marks the access key.
            RichQuestionResult result = uic.ShowRichQuestion("Document is locked",
                string.Format(@"{{\cf1 Document '{0}' is locked by somebody else.}}\line \line ", RtfHelper.FormatPath(docPath)) +
                @"Press \b Steal Lock \b0 to take the lock over; the other user loses it.\line " +
                @"Press \b Retry \b0 to try to get the lock again.",
                "&Steal Lock",
                "&Retry");
            // Button1 is "&Steal Lock" and Button2 is "&Retry", in the order they are passed
            // above.
            switch (result)
            {
                case RichQuestionResult.Button1Pressed:
                    return StealLockRequestResult.StealLock;
                case RichQuestionResult.Button2Pressed:
                    return StealLockRequestResult.RetryGetLock;
                default:
                    return StealLockRequestResult.CancelOperation;
            }
        }

        /// <summary>
        /// Taking the lock along is offered by allowing SvnSetNeedsLockAndGetLock; without it the
        /// choice to take the lock is dropped.
        /// </summary>
        public virtual void GetSetNeedsLockRequest(CommonAutoRequest[] allowed, out CommonAutoRequest request)
        {
            bool setNeedsLock, getLock;
            uic.ChooseSetNeedsLock(out setNeedsLock, out getLock);
            // getLock matters only once setNeedsLock is true. For example, if both are true but
            // allowed lacks SvnSetNeedsLockAndGetLock, the request falls back to plain
            // SvnSetNeedsLock.
            if (!setNeedsLock)
                request = CommonAutoRequest.NoRequest;
            else if (getLock && Array.IndexOf(allowed, CommonAutoRequest.SvnSetNeedsLockAndGetLock) >= 0)
                request = CommonAutoRequest.SvnSetNeedsLockAndGetLock;
            else
                request = CommonAutoRequest.SvnSetNeedsLock;
        }

        public virtual void GetClearNeedsLockRequest(CommonAutoRequest[] allowed, out CommonAutoRequest request)
        {
            // A yes always yields the NoUnblock variant of the clear request.
            request = uic.ChooseClearNeedsLock() ? CommonAutoRequest.SvnClearNeedsLockNoUnblock : CommonAutoRequest.NoRequest;
        }
    }
}
