/*
 * Tests the add-in as loaded into a Word or Excel host: its ribbon labels and every get callback,
 * the document status, the Excel window's restore bounds, and the licensing flow. Each test checks
 * ribbon values, the dialogs recorded by AddinHarness and the licence stored in the registry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Extensibility;
using Licensing;
using Licensing.Core;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace Addin.Tests
{
    public sealed class AddinTests : AddinHarness
    {
        [Theory]
        [InlineData("word", "report.docx")]
        [InlineData("excel", "budget.xlsx")]
        public void LoadsWithItsRibbonAndShowsTheDocumentStatus(string hostName, string name)
        {
            // The document is committed before the host loads, but the status still reads Not
            // Available until it is opened.
            string document = CommittedDocument(name);
            Load(hostName);

            Assert.Equal("SolbeRa", (string)ribbon.Descendants().Single(e => e.Name.LocalName == "tab").Attribute("label"));
            Assert.Equal("Commit", Callback("btnCommit", "getLabel"));
            Assert.Equal("Status: Not Available", Callback("edStatus", "getLabel"));
            // Every control is read as Office reads it; a control the add-in has no case for shows an error.
            foreach (XElement element in ribbon.Descendants().Where(e => e.Attribute("id") != null))
            {
                foreach (XAttribute read in element.Attributes().Where(a => a.Name.LocalName.StartsWith("get")))
                {
                    // getItemLabel also takes an item index, so index 0 is passed after the
                    // control.
                    object value = read.Name.LocalName == "getItemLabel"
                        ? Callback((string)element.Attribute("id"), read.Name.LocalName, 0)
                        : Callback((string)element.Attribute("id"), read.Name.LocalName);
                    Assert.NotNull(value);
                }
            }

            Open(document);

            Assert.Equal("Status: Normal", Callback("edStatus", "getLabel"));
            Assert.Equal(false, Callback("edStatus", "getEnabled"));
            // Nothing was shown at all; any dialog would have been recorded even though the
            // default answer closes it.
            Assert.Empty(dialogs);
        }

        [Fact]
        public void ExcelsWindowTakesTheRestoreBoundsItIsGiven()
        {
            Load("excel");
            string book = Path.Combine(temp, "budget.xlsx");
            File.WriteAllText(book, "a,b");
            Open(book);
            // A window at x 40, y 30 that is 320 wide and 240 high should come back unchanged from
            // the round trip.
            var bounds = new System.Drawing.Rectangle(40, 30, 320, 240);

            using (Addin.Logic.IDocumentWrapper document = Addin.UI.ExcelApplication.Create((Excel.Application)host).GetActiveDocument())
            {
                document.WindowProperties.SetWindowRestoreBounds(host.MainWindow, bounds);
                Assert.Equal(bounds, document.WindowProperties.GetWindowRestoreBounds(host.MainWindow));
            }
        }

        [Fact]
        public void AboutShowsTheEvaluationLicenceItGeneratedWithItsDaysLeft()
        {
            Load("word");
            string license = null, expiration = null;
            // Reads both labels while the About box is open, then presses OK. Returning true keeps
            // the timer from closing the box itself.
            answer = form =>
            {
                license = Text(form, "licenseLabel");
                expiration = Text(form, "expirationLabel");
                Click(form, "okButton");
                return true;
            };

            Callback("btnAbout", "onAction");

            Assert.Equal("License: Evaluation", license);
            Assert.StartsWith("30 days left", expiration);
            // The constructor removed any licence, so this value can only be the evaluation
            // licence the add-in generated and saved.
            Assert.NotNull(StoredLicense);
        }

        [Fact]
        public void RegisterRefusesAKeyAndSaysSo()
        {
            Load("word");
            string trial = StoredLicense;
            string message = null;
            answer = form =>
            {
                // After OK with this key the dialog stays open, so the message label can be read;
                // Cancel then closes it.
                form.Controls.Find("nameTextBox", true).Single().Text = "Someone";
                form.Controls.Find("keyTextBox", true).Single().Text = "AwAAAAEAAAB0ZXN0a2V5MDAwMDAwMDAwMDAw";
                Click(form, "okButton");
                message = Text(form, "messageLabel");
                Click(form, "cancelButton");
                return true;
            };

            Callback("btnRegister", "onAction");

            Assert.Contains("not valid", message);
            // The refused key leaves the stored trial licence unchanged.
            Assert.Equal(trial, StoredLicense);
        }

        [Fact]
        public void AnExpiredTrialRefusesALicensedCommand()
        {
            var past = new PastTrial();
            // PastTrial reports today's date as 31 days ago, so the trial generated here is older
            // than the 30 days checked in the About test by the time the add-in loads it.
            new LicensingConfigurator().CreateLicensingFacade(past, past, past, PublicKey).GenerateAndSetAutoEvaluationLicense();
            // Written before Load so that the add-in reads this expired licence at startup.
            Registry.CurrentUser.CreateSubKey(SoftwareKey).SetValue("License", past.Key);
            Load("word");

            Callback("btnCommit", "onAction");

            Assert.Contains(dialogs, d => d.Contains("There is no valid license available"));
            Assert.Equal(past.Key, StoredLicense);
        }

        private static string PublicKey
        {
            get
            {
                // Reads the public key from a resource in the add-in's UI assembly, the same key
                // the add-in uses, so the licence made here verifies there.
                using (Stream stream = typeof(Addin.UI.PrirovanRibbon).Assembly.GetManifestResourceStream("Addin.UI.PublicKey.xml"))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>Where the add-in's own trial generation stores the licence it made 31 days ago.</summary>
        private sealed class PastTrial : ILicenseInformationStorer, IDateProvider, ISoftwareVersionProvider
        {
            /// <summary>
            /// Filled in by WriteLicenseInformation when the facade saves the generated licence.
            /// </summary>
            public string Key;

            public StoredLicenseInformation ReadLicenseInformation() { return new StoredLicenseInformation(Key); }
            public void WriteLicenseInformation(StoredLicenseInformation information) { Key = information.Key; }
            /// <summary>
            /// Always 31 days before the real current time.
            /// </summary>
            public DateTime GetCurrentDateUtc() { return DateTime.UtcNow.AddDays(-31); }
            public Version GetCurrentVersion() { return ProductInfo.Version; }
            public DateTime GetCurrentVersionBuildDate() { return ProductInfo.BuildDate; }
        }
    }
}
