/*
 * Collects a name and a licence key, raises OkClick, then asks the licensing controller to
 * register them. Success closes the form, and failure leaves it open with a message. Cancel and
 * Buy only raise events for listeners.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Addin.Logic;
using Addin.Logic.Views;

namespace Addin.UI.Forms
{
    /// <summary>
    /// Takes a name and a licence key and registers them; a key the licensing refuses leaves the
    /// form open with a message.
    /// </summary>
    public class RegisterForm : FormBase, IRegisterView
    {
        public event EventHandler CancelClick;
        public event EventHandler BuyClick;
        public event EventHandler OkClick;

        private readonly ILicensingController licensingController;
        private readonly TextBox nameTextBox;
        private readonly TextBox keyTextBox;
        private readonly Label messageLabel;

        public RegisterForm(ILicensingController licensingController)
        {
            this.licensingController = licensingController;
            Text = "Register " + ProductInfo.ProductShortName;
            ClientSize = new Size(480, 240);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            FlowLayoutPanel row = ViewLayout.AddButtonRow(this);
            CancelButton = ViewLayout.AddButton(row, "cancelButton", "Cancel", (s, e) => ViewLayout.Raise(this, CancelClick));
            // Enter in the multiline key box still presses OK, because the box does not accept
            // Return.
            AcceptButton = ViewLayout.AddButton(row, "okButton", "OK", OnOkClick);
            ViewLayout.AddButton(row, "buyButton", "&Buy", (s, e) => ViewLayout.Raise(this, BuyClick));

            messageLabel = ViewLayout.AddLabel(this, "messageLabel", DockStyle.Bottom);
            keyTextBox = new TextBox();
            keyTextBox.Name = "keyTextBox";
            keyTextBox.Multiline = true;
            keyTextBox.Dock = DockStyle.Fill;
            Controls.Add(keyTextBox);
            ViewLayout.AddLabel(this, "keyLabel", DockStyle.Top).Text = "License key:";
            // BringToFront puts the key box first in the control order, so it is docked last and
            // fills the space the labels, the name box and the rows leave.
            keyTextBox.BringToFront();
            nameTextBox = new TextBox();
            nameTextBox.Name = "nameTextBox";
            nameTextBox.Dock = DockStyle.Top;
            Controls.Add(nameTextBox);
            ViewLayout.AddLabel(this, "nameLabel", DockStyle.Top).Text = "User or company name:";
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            // Raised before registering, so listeners see every press whatever the outcome.
            ViewLayout.Raise(this, OkClick);
            // The texts are passed exactly as typed, without trimming.
            if (licensingController.Register(nameTextBox.Text, keyTextBox.Text))
            {
                Close();
                return;
            }
            // The form stays open, so the user can correct either box and press OK again.
            messageLabel.Text = "The license key is not valid for this name. Please check both and try again.";
        }

        public void Execute(IWin32Window parent)
        {
            // Modal, and the form is disposed once it closes.
            ViewLayout.ShowDialogOnce(this, parent);
        }

        public void Stop()
        {
            Close();
        }
    }
}
