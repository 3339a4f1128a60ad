// Part of the short host example (stubs/OfficeHost), standing in for Office's ribbon: builds a
// control per element of the add-in's customUI XML and binds its callbacks by name, as Office
// does (onLoad, onAction, getLabel, getEnabled, getVisible, getPressed, and the combo box's
// getItemCount, getItemLabel, getText, onChange); Invalidate and InvalidateControl read them again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace OfficeHost
{
    internal sealed class Ribbon : IRibbonUI
    {
        private readonly object addin;
        private readonly XElement customUi;
        private readonly Dictionary<string, Action> reads = new Dictionary<string, Action>();
        private readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();
        private string reading;

        public Ribbon(object addin, string xml)
        {
            this.addin = addin;
            customUi = XElement.Parse(xml);
            Panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            foreach (XElement group in customUi.Descendants().Where(e => e.Name.LocalName == "group"))
            {
                Control box = Create(group);
                box.Controls.Add(new Label { Text = (string)group.Attribute("label"), AutoSize = true });
                foreach (Control control in group.Descendants().Select(Create).Where(c => c != null))
                    box.Controls.Add(control);
                Panel.Controls.Add(box);
            }
        }

        public FlowLayoutPanel Panel { get; private set; }

        /// <summary>Calls the onLoad callback, then reads every control.</summary>
        public void Load()
        {
            string onLoad = (string)customUi.Attribute("onLoad");
            if (onLoad != null) Call(onLoad, this);
            ReadAll();
        }

        public void Click(string id)
        {
            Action action;
            if (actions.TryGetValue(id, out action)) action();
            else Console.Error.WriteLine("No control " + id + " to click.");
        }

        public void Invalidate()
        {
            Post(ReadAll);
        }

        /// <summary>A control invalidating itself while it is being read is read already.</summary>
        public void InvalidateControl(string ControlID)
        {
            if (ControlID != reading) Post(() => Read(ControlID));
        }

        private void Post(Action action)
        {
            if (Panel.IsHandleCreated) Panel.BeginInvoke(action);
        }

        private void ReadAll()
        {
            foreach (string id in reads.Keys.ToList())
                Read(id);
        }

        private void Read(string id)
        {
            Action read;
            if (!reads.TryGetValue(id, out read)) return;
            reading = id;
            try { read(); }
            finally { reading = null; }
        }

        private Control Create(XElement element)
        {
            string id = (string)element.Attribute("id");
            IRibbonControl control = new RibbonControl(id);
            Control view;
            switch (element.Name.LocalName)
            {
                case "group":
                    view = new FlowLayoutPanel { AutoSize = true, WrapContents = false, BorderStyle = BorderStyle.FixedSingle };
                    break;
                case "button":
                    view = new Button { AutoSize = true };
                    OnAction(id, view, () => Call(element, "onAction", control));
                    break;
                case "toggleButton":
                    var toggle = new CheckBox { Appearance = Appearance.Button, AutoCheck = false, AutoSize = true };
                    OnAction(id, toggle, () => Call(element, "onAction", control, toggle.Checked = !toggle.Checked));
                    OnRead(id, element, "getPressed", control, pressed => toggle.Checked = (bool)pressed);
                    view = toggle;
                    break;
                case "comboBox":
                    var combo = new ComboBox { Width = 250 };
                    EventHandler change = (s, e) => Call(element, "onChange", control, combo.Text);
                    combo.SelectionChangeCommitted += change;
                    combo.Leave += change;
                    // What the user is typing stays until it is committed.
                    OnRead(id, element, "getItemCount", control, count =>
                    {
                        if (combo.Focused) return;
                        combo.Items.Clear();
                        for (int i = 0; i < Convert.ToInt32(count); i++)
                            combo.Items.Add(Call(element, "getItemLabel", control, i));
                    });
                    OnRead(id, element, "getText", control, text => { if (!combo.Focused) combo.Text = Convert.ToString(text); });
                    view = combo;
                    break;
                case "labelControl":
                case "editBox":
                    view = new Label { AutoSize = true };
                    break;
                default:
                    return null;
            }
            view.Text = (string)element.Attribute("label") ?? id;
            OnRead(id, element, "getLabel", control, label => view.Text = Convert.ToString(label));
            OnRead(id, element, "getEnabled", control, enabled => view.Enabled = Convert.ToBoolean(enabled));
            OnRead(id, element, "getVisible", control, visible => view.Visible = Convert.ToBoolean(visible));
            return view;
        }

        private void OnAction(string id, Control view, Action action)
        {
            actions[id] = action;
            view.Click += (s, e) => action();
        }

        /// <summary>Reads the callback the element names (if any) into the view when the control is read.</summary>
        private void OnRead(string id, XElement element, string callback, IRibbonControl control, Action<object> apply)
        {
            if (element.Attribute(callback) == null) return;
            Action read = () => apply(Call(element, callback, control));
            Action previous;
            reads[id] = reads.TryGetValue(id, out previous) ? previous + read : read;
        }

        private object Call(XElement element, string callback, params object[] args)
        {
            return Call((string)element.Attribute(callback), args);
        }

        private object Call(string method, params object[] args)
        {
            MethodInfo info = addin.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? throw new MissingMethodException(addin.GetType().FullName, method);
            return info.Invoke(addin, args);
        }

        private sealed class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id)
            {
                Id = id;
            }

            public string Id { get; private set; }
        }
    }
}
