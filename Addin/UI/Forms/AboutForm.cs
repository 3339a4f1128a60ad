/*
 * Shows product, manufacturer and licence details in a fixed dialog and raises an event for each
 * of its buttons, leaving what they do to the listeners. The licence text is read once, in the
 * constructor, so the labels show the licence as it stood when the form was built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Addin.Logic;
using Addin.Logic.Views;

namespace Addin.UI.Forms
{
    /// <summary>
    /// Product and licence information, with the links and the way to register a key.
    /// </summary>
    public class AboutForm : FormBase, IAboutView
    {
        public event EventHandler OkClick;
        public event EventHandler GotoWebsiteClick;
        public event EventHandler MailtoSupportClick;
        public event EventHandler BuyClick;
        public event EventHandler RegisterKeyClick;

        private readonly ILicensingController licensingController;
        private readonly Label licenseLabel;
        private readonly Label expirationLabel;

        public AboutForm(ILicensingController licensingController)
        {
            this.licensingController = licensingController;
            Text = "About " + ProductInfo.ProductShortName;
            ClientSize = new Size(520, 200);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            // The row flows right to left, so OK, added first, sits at the right end.
            FlowLayoutPanel row = ViewLayout.AddButtonRow(this);
            AcceptButton = ViewLayout.AddButton(row, "okButton", "OK", (s, e) => ViewLayout.Raise(this, OkClick));
            ViewLayout.AddButton(row, "registerButton", "&Register Key...", (s, e) => ViewLayout.Raise(this, RegisterKeyClick));
            ViewLayout.AddButton(row, "buyButton", "&Buy", (s, e) => ViewLayout.Raise(this, BuyClick));
            ViewLayout.AddButton(row, "supportButton", "&Support", (s, e) => ViewLayout.Raise(this, MailtoSupportClick));
            ViewLayout.AddButton(row, "websiteButton", "&Website", (s, e) => ViewLayout.Raise(this, GotoWebsiteClick));

            // Top-docked labels stack in the reverse of the order they are added: the product name
            // is at the top and the expiration line is last.
            expirationLabel = ViewLayout.AddLabel(this, "expirationLabel", DockStyle.Top);
            licenseLabel = ViewLayout.AddLabel(this, "licenseLabel", DockStyle.Top);
            ViewLayout.AddLabel(this, "manufacturerLabel", DockStyle.Top).Text = ProductInfo.Manufacturer;
            ViewLayout.AddLabel(this, "productLabel", DockStyle.Top).Text = ProductInfo.ProductFullName;
            ShowLicense();
        }

        /// <summary>
        /// A valid licence with an end date shows the days left, counted in whole UTC days as the
        /// licence check counts them; otherwise its status is shown.
        /// </summary>
        private void ShowLicense()
        {
            UILicenseInformation license = licensingController.HandleLicensing();
            // The licensee is added only when the name is neither null nor empty.
            licenseLabel.Text = "License: " + license.LicenseTypeName
                + (string.IsNullOrEmpty(license.LicensedTo) ? "" : ", licensed to " + license.LicensedTo);
            if (!license.IsValid)
            {
                expirationLabel.Text = "License status: " + license.LicenseStatus;
            }
            else if (license.ExpirationDate.HasValue)
            {
                // Example: an end date of today gives 0 + 1, so one day left, and an end date of
                // tomorrow gives two. A valid licence without an end date leaves this label empty.
                DateTime expiration = license.ExpirationDate.Value.ToUniversalTime().Date;
                int daysLeft = (expiration - DateTime.UtcNow.Date).Days + 1;
                // The date shown is the licence's own value, not the UTC day the count uses.
                expirationLabel.Text = string.Format("{0} days left (expires {1:d})", daysLeft, license.ExpirationDate.Value);
            }
        }

        public void Execute(IWin32Window parent)
        {
            // Modal, and the form is disposed once it closes, so each instance is shown only once.
            ViewLayout.ShowDialogOnce(this, parent);
        }

        public void Stop()
        {
            // Closing the modal form ends ShowDialog in Execute, which then disposes of it.
            Close();
        }
    }
}
