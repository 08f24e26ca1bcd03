/*
 * Holds a window's name, desktop position, size and window state, and stores them as XML
 * attributes. The reading constructor fills the values from the reader's current element, and
 * SaveData writes the same attributes back. Assigning Form applies the stored bounds and state to
 * the window, then subscribes to its resize events. From then on, moves and state changes flow
 * back into the properties and raise Change.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace ConfigFiles
{
    class FormData
    {
        private Form form;

        public string Name { get; set; }

        public Form Form
        {
            get
            {
                return form;
            }

            set
            {
                form = value;
                // Bounds are set before the state, so a window restored as maximized still has the
                // saved normal bounds to return to.
                form.SetDesktopBounds(Left, Top, Width, Height);
                form.WindowState = State;
                form.ResizeEnd += new EventHandler(Form_ResizeEnd);
                form.Resize += new EventHandler(Form_Resize);
            }
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public FormWindowState State { get; set; }

        private void Form_ResizeEnd(object sender, EventArgs e)
        {
            Form f = (Form)sender;
            State = f.WindowState;
            // Only a Normal window's bounds are recorded, so maximizing or minimizing keeps the
            // last normal position and size for saving.
            if (f.WindowState == FormWindowState.Normal)
            {
                Left = f.DesktopBounds.Left;
                Top = f.DesktopBounds.Top;
                Width = f.Width;
                Height = f.Height;
            }
            OnChange(EventArgs.Empty);
        }

        private void Form_Resize(object sender, EventArgs e)
        {
            Form f = (Form)sender;
            // Resize fires on every size change; Change is raised here only when the window state
            // differs from the stored one.
            if (f.WindowState != this.State)
            {
                State = f.WindowState;
                OnChange(EventArgs.Empty);
            }
        }

        public event EventHandler Change;

        private void OnChange(EventArgs e)
        {
            if (this.Change != null)
                this.Change(this, e);
        }

        public void SaveData(XmlWriter Xml)
        {
            Xml.WriteAttributeString("name", Name);
            Xml.WriteAttributeString("left", Left.ToString());
            Xml.WriteAttributeString("top", Top.ToString());
            Xml.WriteAttributeString("width", Width.ToString());
            Xml.WriteAttributeString("height", Height.ToString());
            // The enum's name is written, which Enum.Parse reads back.
            Xml.WriteAttributeString("state", State.ToString());
        }

        public FormData()
        {
        }

        public FormData(XmlTextReader Xml)
        {
            Name = Xml.GetAttribute("name");
            // int.Parse throws if one of these attributes is missing or not a number.
            Left = int.Parse(Xml.GetAttribute("left"));
            Top = int.Parse(Xml.GetAttribute("top"));
            Width = int.Parse(Xml.GetAttribute("width"));
            Height = int.Parse(Xml.GetAttribute("height"));

            string sState = Xml.GetAttribute("state");
            // A missing state attribute leaves State at its default, Normal.
            if (sState != null)
                State = (FormWindowState)Enum.Parse(typeof(FormWindowState), sState);
        }
    }
}
