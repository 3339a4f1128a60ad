/*
 * Checks the Win32 helpers on a live Windows Forms desktop. GetWin32Window must return the handle
 * of the application's shown form, and that window must be usable as the owner of a message box.
 * GetWindowPlacement must report a child window's normal bounds. Both tests show their form and
 * pump messages with DoEvents so the handles exist before the native calls.
 */
using System.Windows.Forms;
using Utils.Win32;
using Xunit;

namespace Win32.Tests
{
    public class Win32WindowHelperTests
    {
        /// <summary>An application whose main window is a shown form with its caption.</summary>
        private class FormApplication : IWin32Application
        {
            /// <summary>
            /// The form's Text backs Caption, so the application's caption is the form's title bar.
            /// </summary>
            public readonly Form Form = new Form { Text = "Host" };

            public string Caption
            {
                get { return Form.Text; }
                set { Form.Text = value; }
            }

            public void Dispose()
            {
                Form.Dispose();
            }
        }

        [Fact]
        public void GetWin32WindowFindsTheApplicationFormThatThenOwnsAMessageBox()
        {
            using (var application = new FormApplication())
            using (var timer = new Timer { Interval = 100 })
            {
                application.Form.Show();
                // DoEvents processes pending messages so the form is actually shown before the
                // helper looks for it.
                Application.DoEvents();

                IWin32Window window = new Win32WindowHelper().GetWin32Window(application);

                // Control.FromHandle maps the returned handle back to the very same Form object.
                Assert.Same(application.Form, Control.FromHandle(window.Handle));
                Assert.Equal("Host", application.Caption);
                Form owner = null;
                // MessageBox.Show blocks, so this tick handler takes the newest open form. Once
                // that form is not the host, it stops the timer, records the dialog's owner and
                // clicks its accept button so Show returns OK.
                timer.Tick += (sender, e) =>
                {
                    Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                    if (dialog != application.Form)
                    {
                        timer.Stop();
                        owner = dialog.Owner;
                        dialog.AcceptButton.PerformClick();
                    }
                };
                timer.Start();
                Assert.Equal(DialogResult.OK, MessageBox.Show(window, "Text", "Caption"));
                Assert.Same(application.Form, owner);
            }
        }

        [Fact]
        public void GetWindowPlacementGivesTheWindowsBounds()
        {
            using (var form = new Form())
            {
                var panel = new Panel { Bounds = new System.Drawing.Rectangle(10, 20, 120, 80) };
                form.Controls.Add(panel);
                form.Show();
                Application.DoEvents();

                WindowPlacement placement;
                Assert.True(NativeMethods.GetWindowPlacement(panel.Handle, out placement));
                // The panel's normal position must equal its Bounds, the rectangle set relative to
                // the form.
                Assert.Equal(panel.Bounds, placement.NormalPosition);
            }
        }
    }
}
