using System;
using System.Windows.Forms;

namespace Addin.UI.Forms
{
    /// <summary>
    /// Builds the parts the code-built views share: a bottom row of buttons, laid out right to left.
    /// </summary>
    internal static class ViewLayout
    {
        public static FlowLayoutPanel AddButtonRow(Form form)
        {
            FlowLayoutPanel row = new FlowLayoutPanel();
            row.Dock = DockStyle.Bottom;
            row.FlowDirection = FlowDirection.RightToLeft;
            row.AutoSize = true;
            form.Controls.Add(row);
            return row;
        }

        public static Button AddButton(Control row, string name, string text, EventHandler click)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.AutoSize = true;
            button.Click += click;
            row.Controls.Add(button);
            return button;
        }

        public static Label AddLabel(Control parent, string name, DockStyle dock)
        {
            Label label = new Label();
            label.Name = name;
            label.Dock = dock;
            label.AutoSize = false;
            label.Height = 24;
            parent.Controls.Add(label);
            return label;
        }
    }
}
