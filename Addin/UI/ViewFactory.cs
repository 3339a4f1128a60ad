/*
 * Creates the about, register and wait views by calling delegates given to the constructor. It
 * shows message and question boxes through WinForms MessageBox, owned by the given window, or
 * unowned when the owner is null.
 */
using System;
using System.Windows.Forms;
using Addin.Logic.Views;
using Utils;

namespace Addin.UI
{
    /// <summary>
    /// Builds views through delegates supplied by the caller and shows plain message boxes with the
    /// caption "SolbeRa".
    /// </summary>
    public class ViewFactory : IViewFactory
    {
        /// <summary>
        /// Each Create method invokes its delegate on every call, so whether views are new or
        /// shared depends on what the delegates return.
        /// </summary>
        private CreateAboutView createAboutViewDelegate;
        private CreateWaitViewDelegate createWaitViewDelegate;
        private CreateRegisterView createRegisterViewDelegate;

        public ViewFactory(CreateWaitViewDelegate waitViewDelegate, CreateAboutView aboutView, CreateRegisterView registerView)
        {
            createWaitViewDelegate = waitViewDelegate;
            createAboutViewDelegate = aboutView;
            createRegisterViewDelegate = registerView;
        }

        /// <summary>
        /// RichText and None map to no icon, and any level outside the listed cases throws
        /// NotImplementedException.
        /// </summary>
        private static MessageBoxIcon Convert(UserMessageLevel level)
        {
            switch (level)
            {
                case UserMessageLevel.Info:
                    return MessageBoxIcon.Information;
                case UserMessageLevel.Warning:
                    return MessageBoxIcon.Warning;
                case UserMessageLevel.Error:
                    return MessageBoxIcon.Error;
                case UserMessageLevel.Question:
                    return MessageBoxIcon.Question;
                case UserMessageLevel.RichText:
                case UserMessageLevel.None:
                    return MessageBoxIcon.None;
                default:
                    throw new NotImplementedException(String.Format("Unknown user message level: {0}", level));
            }
        }

        #region IViewFactory Members

        public IWaitView CreateWaitView()
        {
            return createWaitViewDelegate();
        }

        public IAboutView CreateAboutView()
        {
            return createAboutViewDelegate();
        }

        public IRegisterView CreateRegisterView()
        {
            return createRegisterViewDelegate();
        }

        /// <summary>
        /// RTF markup is always stripped here, even when the caller already did so, and the method
        /// returns true on every path that does not throw.
        /// </summary>
        public virtual Boolean ShowMessage(IWin32Window owner, String message, UserMessageLevel level)
        {
            if (owner == null)
            {
                MessageBox.Show(
                    RtfHelper.StripRtfToPlainText(message), "SolbeRa", MessageBoxButtons.OK, Convert(level));
            }
            else
            {
                MessageBox.Show(
                    owner, RtfHelper.StripRtfToPlainText(message), "SolbeRa", MessageBoxButtons.OK, Convert(level));
            }
            return true;
        }

        /// <summary>
        /// Unlike ShowMessage, the text is passed on without stripping RTF, and the icon is always
        /// the question icon.
        /// </summary>
        public virtual DialogResult ShowQuestion(IWin32Window owner, String message, MessageBoxButtons buttons)
        {
            if (owner == null)
            {
                return MessageBox.Show(message, "SolbeRa", buttons, MessageBoxIcon.Question);
            }
            return MessageBox.Show(owner, message, "SolbeRa", buttons, MessageBoxIcon.Question);
        }

        #endregion
    }
}
