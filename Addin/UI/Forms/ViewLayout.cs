using System;
using System.Windows.Forms;

namespace Addin.UI.Forms
{
    /// <summary>
    /// Builds the parts the code-built views share: a bottom row of buttons, laid out right to left.
    /// </summary>
    internal static class ViewLayout
    {
        /// <summary>Raises a view's event for its listeners, if any.</summary>
        public static void Raise(object view, EventHandler handler)
        {
            if (handler != null)
            {
                handler(view, EventArgs.Empty);
            }
        }

        /// <summary>Shows the view as a dialog and disposes of it once it closes.</summary>
        public static void ShowDialogOnce(Form view, IWin32Window parent)
        {
            using (view)
            {
                view.ShowDialog(parent);
            }
        }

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
