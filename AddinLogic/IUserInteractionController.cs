/*
 * Defines the modes a conflict resolution can take and the outcomes of a two-button rich question.
 * It also defines the user interaction contract: message boxes, questions, and the about, register
 * and feedback dialogs. The contract further covers needs-lock choices and a progress display that
 * is shown, updated with notifications, finished with a StatusReport and hidden, raising events
 * when it is shown or cancelled.
 */
using System;
using System.Windows.Forms;
using Utils;

namespace Addin.Logic 
{
    public enum ResolveConflictMode
    {
        None,
        UseLocal,
        UseRepository,
        MergeLocalToRepo,
        MergeRepoToLocal
    }

    /// <summary>
    /// Unknown comes first, so it is the default value of this enum.
    /// </summary>
    public enum RichQuestionResult
    {
        Unknown,
        Button1Pressed,
        Button2Pressed,
        CancelPressed
    }

    public interface IUserInteractionController
    {
        event EventHandler ProgressCancelled;
        event EventHandler ProgressShown;

        void ShowInfo(string message);

        void ShowWarning(string message);

        void ShowError(string message);

        ResolveConflictMode ChooseResolveConflictMode();

        /// <summary>
        /// Returns both answers through out parameters rather than a return value.
        /// </summary>
        void ChooseSetNeedsLock(out bool setNeedsLock, out bool getLock);

        void ShowAbout();

        void ShowRegister();

        void ShowSendFeedback();

        DialogResult ShowQuestion(string question);

        RichQuestionResult ShowRichQuestion(string header, string rtfText, string button1Text, string button2Text);

        void HideProgress();

        void ShowProgress();

        bool ChooseClearNeedsLock();

        void UpdateProgressStatus(NotificationArgs args);

        /// <summary>
        /// Takes the final report once the work ends, while UpdateProgressStatus handles each
        /// notification along the way.
        /// </summary>
        void SetProgressFinished(StatusReport statusReport);
    }
}
