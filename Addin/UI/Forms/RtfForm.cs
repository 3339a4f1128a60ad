using System;
using System.Drawing;
using System.Windows.Forms;

namespace Addin.UI.Forms
{
    /// <summary>
    /// A rich-text question or message with one or two action buttons and Cancel. Closing it
    /// without pressing a button leaves the result Unknown.
    /// </summary>
    public class RtfForm : FormBase
    {
        private readonly Button cancelButton;
        private RtfFormBaseResult result = RtfFormBaseResult.Unknown;

        /// <param name="button2Text">null hides the second button.</param>
        /// <param name="plain">Shown when the rich text cannot be read.</param>
        /// <param name="defaultResult">The button that Enter presses.</param>
        public RtfForm(string header, string button1Text, string button2Text, string rtf, string plain,
            RtfFormBaseResult defaultResult)
        {
            Text = header;
            ClientSize = new Size(560, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            RichTextBox text = new RichTextBox();
            text.Name = "text";
            text.Dock = DockStyle.Fill;
            text.ReadOnly = true;
            // The buttons take the focus: a focused text box's caret crashes Mono's X11 driver
            // when the form runs on the command's thread while the progress view paints.
            text.TabStop = false;
            // Set on Load, once the box has its handle: Mono's RichTextBox lays text given before
            // that out again in its own font and colour, losing the rich text's, and that layout
            // throws for some texts and widths (and Mono then quits the host).
            Load += delegate
            {
                try
                {
                    text.Rtf = rtf;
                }
                catch (ArgumentException)
                {
                    text.Text = plain;
                }
            };
            Controls.Add(text);

            FlowLayoutPanel row = ViewLayout.AddButtonRow(this);
            cancelButton = AddResultButton(row, "cancelButton", "Cancel", RtfFormBaseResult.Cancel);
            Button button2 = button2Text == null ? null : AddResultButton(row, "button2", button2Text, RtfFormBaseResult.Button2);
            Button button1 = AddResultButton(row, "button1", button1Text, RtfFormBaseResult.Button1);
            CancelButton = cancelButton;
            AcceptButton = defaultResult == RtfFormBaseResult.Button1 ? button1
                : defaultResult == RtfFormBaseResult.Button2 ? button2 : cancelButton;
        }

        public string CancelButtonText
        {
            set { cancelButton.Text = value; }
        }

        private Button AddResultButton(Control row, string name, string text, RtfFormBaseResult buttonResult)
        {
            return ViewLayout.AddButton(row, name, text, delegate
            {
                result = buttonResult;
                Close();
            });
        }

        public RtfFormBaseResult Execute(IWin32Window owner)
        {
            using (this)
            {
                ShowDialog(owner);
                return result;
            }
        }
    }
}
