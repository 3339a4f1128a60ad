/*
 * Shows a list of revisions with author, date and message, and turns a double-click or a button
 * press into events for opening the selected revision, refreshing and loading more. Set replaces
 * the rows wholesale, in the order the entries are given. It stores each revision in its row's
 * tag, where the open request reads it back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Addin.Logic;
using Addin.UI.Forms;
using Utils;

namespace Addin.UI.Controls
{
    /// <summary>
    /// The revisions of a document, newest first as given, and the requests to open the selected
    /// revision, reload the list, and load older revisions.
    /// </summary>
    public class ShowLogControl : UserControl
    {
        public event EventHandler<ObjectEventArgs<long>> DocumentOpenedFromSelectedRevision;
        public event EventHandler<ObjectEventArgs<string>> RefreshRequest;
        public event EventHandler NextRevisionsRequest;

        private readonly Label header;
        private readonly ListView list;

        public ShowLogControl()
        {
            // Added before the header and the button row, so it is docked last and fills the space
            // they leave.
            list = new ListView();
            list.Name = "list";
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.MultiSelect = false;
            list.Columns.Add("Revision", 60);
            list.Columns.Add("Author", 80);
            list.Columns.Add("Date", 120);
            list.Columns.Add("Message", 200);
            // Double-click and the Open button go through the same path.
            list.DoubleClick += (s, e) => OpenSelectedRevision();
            Controls.Add(list);
            header = ViewLayout.AddLabel(this, "header", DockStyle.Top);
            header.Text = "Show Log";

            FlowLayoutPanel row = new FlowLayoutPanel();
            row.Dock = DockStyle.Bottom;
            row.AutoSize = true;
            Controls.Add(row);
            ViewLayout.AddButton(row, "openButton", "&Open Revision", (s, e) => OpenSelectedRevision());
            ViewLayout.AddButton(row, "refreshButton", "&Refresh", delegate
            {
                // The refresh request carries a null string.
                if (RefreshRequest != null) RefreshRequest(this, new ObjectEventArgs<string>(null));
            });
            ViewLayout.AddButton(row, "nextButton", "&Next Revisions", delegate
            {
                if (NextRevisionsRequest != null) NextRevisionsRequest(this, EventArgs.Empty);
            });
        }

        public bool ShowHeader
        {
            get { return header.Visible; }
            set { header.Visible = value; }
        }

        private void OpenSelectedRevision()
        {
            // With MultiSelect off, at most one row is selected; with no selection or no listener,
            // nothing is raised.
            if (list.SelectedItems.Count == 1 && DocumentOpenedFromSelectedRevision != null)
            {
                // The tag is the revision that Set stored for this row.
                DocumentOpenedFromSelectedRevision(this, new ObjectEventArgs<long>((long)list.SelectedItems[0].Tag));
            }
        }

        public void Set(List<LogEntry> entries)
        {
            // BeginUpdate holds repainting until EndUpdate, so the list redraws once however many
            // entries there are.
            list.BeginUpdate();
            list.Items.Clear();
            foreach (LogEntry entry in entries)
            {
                ListViewItem item = new ListViewItem(new string[]
                    {entry.Revision.ToString(), entry.Author, entry.Date.ToLocalTime().ToString("g"), entry.Message});
                item.Tag = entry.Revision;
                list.Items.Add(item);
            }
            list.EndUpdate();
        }

        public void Clear()
        {
            list.Items.Clear();
        }
    }
}
