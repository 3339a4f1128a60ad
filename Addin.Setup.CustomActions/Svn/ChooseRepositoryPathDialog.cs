/*
 * A modal Windows Forms step where the user chooses a repository directory by skipping, taking the
 * supplied default, or entering or browsing to a custom folder. Init stores the default path and
 * preselects Skip when that directory exists and is not empty, otherwise Default. Every radio
 * change and custom-text edit runs UpdateUI, which recomputes RepositoryPath from the checked
 * option and decides whether Next is enabled. After Next closes the form with OK, callers read
 * RepositoryPath, which is an empty string when Skip was chosen.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Utils.FileSystem;
using Resources;

namespace Addin.Setup.CustomActions.Svn
{
    public class ChooseRepositoryPathDialog : Form
    {
        private string repositoryPath;
        private string defaultRepositoryPath;

        private IContainer components;
        private GroupBox gbChooseRepositoryPath;
        private Button btnBrowse;
        private RadioButton rbSkip;
        private RadioButton rbCustom;
        private RadioButton rbDefault;
        private TextBox tbCustom;
        private TextBox tbDefault;
        private Button btnBack;
        private Button btnNext;
        private TextBox tbRepositoryDefinition;

        public string RepositoryPath
        {
            get { return repositoryPath; }
            set { repositoryPath = value; }
        }

        public ChooseRepositoryPathDialog()
        {
            InitializeComponent();
            // Replaces the text that InitializeComponent loaded from the form's resources with a
            // formatted message from the shared UI resources.
            tbRepositoryDefinition.Text = String.Format(UIResources.RepositoryDefinitionFormat, "http://vendor.example/contacts.html");
        }

        public void Init(string defaultRepositoryPath)
        {
            // Initialize values
            this.defaultRepositoryPath = defaultRepositoryPath;
            RepositoryPath = defaultRepositoryPath;

            // Initialize base path
            tbDefault.Text = defaultRepositoryPath;

            // Select appropriate options
            if (System.IO.Directory.Exists(defaultRepositoryPath))
            {
                // Reads repositoryPath, which the assignment above has just set to the default
                // path.
                var defaultIsEmpty = FileSystemHelper.IsDirectoryEmpty(repositoryPath);
                rbSkip.Checked = !defaultIsEmpty;
                rbDefault.Checked = defaultIsEmpty;
            }
            else
            {
                rbSkip.Checked = false;
                rbDefault.Checked = true;
            }

            rbCustom.Checked = false;

            // The Checked assignments above can already fire the CheckedChanged handlers, but a
            // Checked value that did not change raises no event, so this call makes sure the
            // controls and RepositoryPath match the final selection.
            UpdateUI();
        }

        /// <summary>
        /// Handler for Click event of the btnBrowse button control.
        /// Displays the Folder Browse dialog to view and select a directory.
        /// </summary>
        private void OnBrowseClick(object sender, EventArgs e)
        {
            // FolderBrowserDialog has to run as STA otherwise won't work. Set manually the thread to STA mode
            var selectDirectoryThread = new Thread(SelectRepositoryDirectory);
            // The dialog runs on a new STA thread, and Join blocks the form's own thread until the
            // dialog is closed.
            selectDirectoryThread.SetApartmentState(ApartmentState.STA);
            selectDirectoryThread.Start();
            // Waits until the browser is closed, so the text box gets the folder picked in it.
            selectDirectoryThread.Join();

            // RepositoryPath now holds the folder that was picked, or its earlier value if the
            // dialog was cancelled. Writing the text box raises TextChanged only when the text
            // actually changes, so UpdateUI is also called explicitly.
            tbCustom.Text = RepositoryPath;
            UpdateUI();
        }

        /// <summary>
        /// Display the Folder Browse dialog to view and select a directory
        /// </summary>
        private void SelectRepositoryDirectory()
        {
            using (var folderBrowse = new FolderBrowserDialog())
            {
                folderBrowse.ShowNewFolderButton = true;
                // Opens the browser at the current RepositoryPath, which is the custom text
                // whenever Custom is checked.
                folderBrowse.SelectedPath = RepositoryPath;
                var result = folderBrowse.ShowDialog();

                if (result == DialogResult.OK)
                    RepositoryPath = folderBrowse.SelectedPath;
            }
        }

        private void OnBackClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnNextClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        
        /// <summary>
        /// Updates the ChooseRepository UI elements and data
        /// </summary>
        private void UpdateUI()
        {
            tbDefault.Enabled = rbDefault.Checked;
            tbCustom.Enabled = btnBrowse.Enabled = rbCustom.Checked;

            // The checked option sets the result: Skip gives "", Default gives the stored default
            // path, and Custom gives the text box contents.
            if (rbSkip.Checked)
                RepositoryPath = String.Empty;
            else if (rbDefault.Checked)
                RepositoryPath = defaultRepositoryPath;
            else
                RepositoryPath = tbCustom.Text;

            // Next stays disabled only when Custom is checked and its text is empty. For example,
            // choosing Custom with a blank box disables Next until a path is typed or browsed.
            btnNext.Enabled = (rbSkip.Checked || rbDefault.Checked || (rbCustom.Checked && !String.IsNullOrEmpty(RepositoryPath)));
        }

        #region Events

        private void OnSkipCheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void OnDefaultCheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void OnCustomCheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void OnCustomRepositoryPathChanged(object sender, EventArgs e)
        {
            RepositoryPath = tbCustom.Text;
            UpdateUI();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ChooseRepositoryPathDialog));
            gbChooseRepositoryPath = new GroupBox();
            tbCustom = new TextBox();
            tbDefault = new TextBox();
            rbCustom = new RadioButton();
            rbDefault = new RadioButton();
            btnBrowse = new Button();
            rbSkip = new RadioButton();
            btnBack = new Button();
            btnNext = new Button();
            tbRepositoryDefinition = new TextBox();
            gbChooseRepositoryPath.SuspendLayout();
            SuspendLayout();

            // gbChooseRepositoryPath
            gbChooseRepositoryPath.Controls.Add(tbCustom);
            gbChooseRepositoryPath.Controls.Add(tbDefault);
            gbChooseRepositoryPath.Controls.Add(rbCustom);
            gbChooseRepositoryPath.Controls.Add(rbDefault);
            gbChooseRepositoryPath.Controls.Add(btnBrowse);
            gbChooseRepositoryPath.Controls.Add(rbSkip);
            gbChooseRepositoryPath.Location = new Point(12, 111);
            gbChooseRepositoryPath.Margin = new Padding(3, 2, 3, 2);
            gbChooseRepositoryPath.Name = "gbChooseRepositoryPath";
            gbChooseRepositoryPath.Padding = new Padding(3, 2, 3, 2);
            gbChooseRepositoryPath.Size = new Size(568, 203);
            gbChooseRepositoryPath.TabIndex = 4;
            gbChooseRepositoryPath.TabStop = false;
            gbChooseRepositoryPath.Text = "Choose repository directory:";

            // tbCustom
            tbCustom.Enabled = false;
            tbCustom.Location = new Point(107, 87);
            tbCustom.Margin = new Padding(3, 2, 3, 2);
            tbCustom.Name = "tbCustom";
            tbCustom.Size = new Size(375, 22);
            tbCustom.TabIndex = 11;
            tbCustom.TextChanged += OnCustomRepositoryPathChanged;

            // tbDefault
            tbDefault.Location = new Point(107, 59);
            tbDefault.Margin = new Padding(3, 2, 3, 2);
            tbDefault.Name = "tbDefault";
            tbDefault.ReadOnly = true;
            tbDefault.Size = new Size(375, 22);
            tbDefault.TabIndex = 10;

            // rbCustom
            rbCustom.AutoSize = true;
            rbCustom.Location = new Point(20, 85);
            rbCustom.Margin = new Padding(3, 2, 3, 2);
            rbCustom.Name = "rbCustom";
            rbCustom.Size = new Size(76, 21);
            rbCustom.TabIndex = 9;
            rbCustom.TabStop = true;
            rbCustom.Text = "Custom:";
            rbCustom.UseVisualStyleBackColor = true;
            rbCustom.CheckedChanged += OnCustomCheckedChanged;

            // rbDefault
            rbDefault.AutoSize = true;
            rbDefault.Location = new Point(20, 58);
            rbDefault.Margin = new Padding(3, 2, 3, 2);
            rbDefault.Name = "rbDefault";
            rbDefault.Size = new Size(74, 21);
            rbDefault.TabIndex = 8;
            rbDefault.TabStop = true;
            rbDefault.Text = "Default:";
            rbDefault.UseVisualStyleBackColor = true;
            rbDefault.CheckedChanged += OnDefaultCheckedChanged;

            // btnBrowse
            btnBrowse.Enabled = false;
            btnBrowse.Location = new Point(487, 85);
            btnBrowse.Margin = new Padding(3, 2, 3, 2);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new Size(75, 26);
            btnBrowse.TabIndex = 6;
            btnBrowse.Text = "Browse...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += OnBrowseClick;

            // rbSkip
            rbSkip.AutoSize = true;
            rbSkip.Location = new Point(20, 31);
            rbSkip.Margin = new Padding(3, 2, 3, 2);
            rbSkip.Name = "rbSkip";
            rbSkip.Size = new Size(52, 21);
            rbSkip.TabIndex = 4;
            rbSkip.TabStop = true;
            rbSkip.Text = "Skip";
            rbSkip.UseVisualStyleBackColor = true;
            rbSkip.CheckedChanged += OnSkipCheckedChanged;

            // btnBack
            btnBack.Location = new Point(428, 322);
            btnBack.Margin = new Padding(3, 2, 3, 2);
            btnBack.Name = "btnBack";
            btnBack.Size = new Size(75, 26);
            btnBack.TabIndex = 15;
            btnBack.Text = "&Cancel";
            btnBack.UseVisualStyleBackColor = true;
            btnBack.Visible = false;
            btnBack.Click += OnBackClick;

            // btnNext
            btnNext.Enabled = false;
            btnNext.Location = new Point(507, 322);
            btnNext.Margin = new Padding(3, 2, 3, 2);
            btnNext.Name = "btnNext";
            btnNext.Size = new Size(75, 26);
            btnNext.TabIndex = 14;
            btnNext.Text = "&Next";
            btnNext.UseVisualStyleBackColor = true;
            btnNext.Click += OnNextClick;

            // tbRepositoryDefinition
            tbRepositoryDefinition.BackColor = SystemColors.Control;
            tbRepositoryDefinition.BorderStyle = BorderStyle.FixedSingle;
            tbRepositoryDefinition.CausesValidation = false;
            tbRepositoryDefinition.Location = new Point(12, 11);
            tbRepositoryDefinition.Margin = new Padding(4);
            tbRepositoryDefinition.Multiline = true;
            tbRepositoryDefinition.Name = "tbRepositoryDefinition";
            tbRepositoryDefinition.Size = new Size(566, 93);
            tbRepositoryDefinition.TabIndex = 16;
            tbRepositoryDefinition.TabStop = false;
            tbRepositoryDefinition.Text = resources.GetString("tbRepositoryDefinition.Text");

            // ChooseRepositoryPathDialog
            AutoScaleMode = AutoScaleMode.Inherit;
            AutoSize = true;
            ClientSize = new Size(592, 359);
            ControlBox = false;
            Controls.Add(tbRepositoryDefinition);
            Controls.Add(btnBack);
            Controls.Add(btnNext);
            Controls.Add(gbChooseRepositoryPath);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(3, 2, 3, 2);
            Name = "ChooseRepositoryPathDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = "[1/2] - Create Repository";
            gbChooseRepositoryPath.ResumeLayout(false);
            gbChooseRepositoryPath.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
