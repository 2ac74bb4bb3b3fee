/*
 * Shows the update servers in an owner-drawn list, lets the user measure each server's speed and
 * pick one, and leaves the result in Servers and UserSelect. The constructor hides the parent
 * form, and Load fills the list from Servers. Clicking the speed label starts a SpeedTester. Its
 * per-server and final events are marshalled back with Invoke: per-server results replace list
 * rows, and the final result marks the fastest row as recommended. Clicking a row moves that
 * server to the front of Servers, sets UserSelect and closes the form. The Hover and Selected
 * flags on each UpdateServer decide how DrawItem paints its row.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Sydelia.AutoUpdater
{
    public class SelectUpdateServerForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelTestSpeedNormal;
        private System.Windows.Forms.Label labelTestSpeedHover;
        private System.Windows.Forms.ListBox listBoxServers;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Win32 SendMessage, used here only to send WM_SETREDRAW around the swap of the two
        /// speed-test labels.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        /// <summary>
        /// WM_SETREDRAW: a wParam of 0 stops the target window from redrawing, and 1 lets it redraw
        /// again.
        /// </summary>
        public static int WM_SETREDRAW = 0x000B;


        /// <summary>
        /// This class sets it to true only in ResortUpdateServers, so it stays false when the form
        /// is closed any other way, such as from the title bar.
        /// </summary>
        public bool UserSelect = false;

        #region props

        private ArrayList _servers;

        /// <summary>
        /// Must hold only UpdateServer objects, because the Load handler casts each entry and would
        /// throw on anything else. ResortUpdateServers replaces the whole list rather than editing
        /// it.
        /// </summary>
        public ArrayList Servers
        {
            get { return _servers; }
            set { _servers = value; }
        }

        private SpeedTester _tester;

        /// <summary>
        /// The setter moves both event subscriptions from the old tester to the new one, so only
        /// the current tester's results reach the form. Setting null, as Closing does, just
        /// detaches.
        /// </summary>
        public SpeedTester Tester
        {
            get { return _tester; }
            set
            {
                if (_tester != null)
                {
                    _tester.TestSpeedCompleted -= OnTestSpeedCompleted;
                    _tester.ItemTestSpeedCompleted -= OnItemTestSpeedCompleted;
                }
                _tester = value;
                if (_tester != null)
                {
                    _tester.TestSpeedCompleted += OnTestSpeedCompleted;
                    _tester.ItemTestSpeedCompleted += OnItemTestSpeedCompleted;
                }
            }
        }

        #endregion

        /// <summary>
        /// parent must not be null, since it is hidden at once, and this class never shows it
        /// again.
        /// </summary>
        public SelectUpdateServerForm(Form parent, ArrayList servers)
        {
            InitializeComponent();
            Servers = servers;

            parent.Hide();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose, not on the finalizer path.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectUpdateServerForm));
            this.listBoxServers = new System.Windows.Forms.ListBox();
            this.labelTestSpeedNormal = new System.Windows.Forms.Label();
            this.labelTestSpeedHover = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listBoxServers
            // 
            this.listBoxServers.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(222)), ((System.Byte)(222)));
            this.listBoxServers.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBoxServers.Cursor = System.Windows.Forms.Cursors.Hand;
            this.listBoxServers.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBoxServers.IntegralHeight = false;
            this.listBoxServers.ItemHeight = 40;
            this.listBoxServers.Location = new System.Drawing.Point(32, 105);
            this.listBoxServers.Name = "listBoxServers";
            this.listBoxServers.Size = new System.Drawing.Size(536, 215);
            this.listBoxServers.TabIndex = 4;
            this.listBoxServers.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBoxServers_DrawItem);
            this.listBoxServers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBoxServers_MouseUp);
            this.listBoxServers.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listBoxServers_MouseMove);
            this.listBoxServers.MouseLeave += new System.EventHandler(this.listBoxServers_MouseLeave);
            // 
            // labelTestSpeedNormal
            // 
            this.labelTestSpeedNormal.BackColor = System.Drawing.Color.Transparent;
            this.labelTestSpeedNormal.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelTestSpeedNormal.Image = ((System.Drawing.Image)(resources.GetObject("labelTestSpeedNormal.Image")));
            this.labelTestSpeedNormal.Location = new System.Drawing.Point(464, 24);
            this.labelTestSpeedNormal.Name = "labelTestSpeedNormal";
            this.labelTestSpeedNormal.Size = new System.Drawing.Size(112, 64);
            this.labelTestSpeedNormal.TabIndex = 7;
            this.labelTestSpeedNormal.Click += new System.EventHandler(this.labelTestSpeed);
            this.labelTestSpeedNormal.MouseEnter += new System.EventHandler(this.labelTestSpeedNormal_MouseEnter);
            // 
            // labelTestSpeedHover
            // 
            this.labelTestSpeedHover.BackColor = System.Drawing.Color.Transparent;
            this.labelTestSpeedHover.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelTestSpeedHover.Image = ((System.Drawing.Image)(resources.GetObject("labelTestSpeedHover.Image")));
            this.labelTestSpeedHover.Location = new System.Drawing.Point(464, 24);
            this.labelTestSpeedHover.Name = "labelTestSpeedHover";
            this.labelTestSpeedHover.Size = new System.Drawing.Size(112, 64);
            this.labelTestSpeedHover.TabIndex = 8;
            this.labelTestSpeedHover.Click += new System.EventHandler(this.labelTestSpeed);
            this.labelTestSpeedHover.MouseLeave += new System.EventHandler(this.labelTestSpeedHover_MouseLeave);
            // 
            // SelectUpdateServerForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(600, 350);
            this.Controls.Add(this.labelTestSpeedNormal);
            this.Controls.Add(this.listBoxServers);
            this.Controls.Add(this.labelTestSpeedHover);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "SelectUpdateServerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "自动更新";
            this.Load += new System.EventHandler(this.SelectUpdateServerForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SelectUpdateServerForm_Closing);
            this.ResumeLayout(false);

        }
        #endregion

        #region ListBox Event Handler

        /// <summary>
        /// Rebuilds the rows from Servers on each load, so the rows are the same objects as the
        /// Servers entries until a speed result replaces a row.
        /// </summary>
        private void SelectUpdateServerForm_Load(object sender, EventArgs e)
        {
            this.listBoxServers.Items.Clear();
            foreach (UpdateServer server in Servers)
            {
                listBoxServers.Items.Add(server);
            }
            base.Show();
        }

        private void listBoxServers_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // IndexFromPoint gives -1 for a click below the last row, and the range check also
            // guards the cast that follows.
            int index = listBoxServers.IndexFromPoint(e.X, e.Y);

            if (index > -1 && index < listBoxServers.Items.Count)
            {
                ResortUpdateServers((UpdateServer)listBoxServers.Items[index]);
            }
        }

        /// <summary>
        /// Builds a new list with the clicked server first and the rest in their old order, then
        /// closes. Example: Servers A, B, C and a click on B give B, A, C. Matching is by Path,
        /// ignoring case. The object put in front is the clicked list item, which after a speed
        /// test is the replacement row that carries the measured Speed.
        /// </summary>
        private void ResortUpdateServers(UpdateServer selectedServer)
        {
            ArrayList UpdateServers = new ArrayList(this.Servers.Count);
            // With a null server the order is kept, but UserSelect is still set and the form still
            // closes.
            if (selectedServer != null)
            {
                foreach (UpdateServer server in this.Servers)
                {
                    if (String.Compare(server.Path, selectedServer.Path, true) == 0)
                    {
                        UpdateServers.Insert(0, selectedServer);
                    }
                    else
                    {
                        UpdateServers.Add(server);
                    }
                }
                Servers = UpdateServers;
            }
            UserSelect = true;
            this.Close();
        }

        /// <summary>
        /// Disabling both labels keeps a second click from starting another test while one runs,
        /// and OnTestSpeedCompletedReal enables them again.
        /// </summary>
        private void labelTestSpeed(object sender, System.EventArgs e)
        {
            this.labelTestSpeedNormal.Enabled = false;
            this.labelTestSpeedHover.Enabled = false;

            foreach (UpdateServer server in this.listBoxServers.Items)
            {
                if (server != null)
                {
                    // -2 makes DrawItem show the testing text, and clearing Selected removes a
                    // recommendation left by an earlier run.
                    server.Speed = -2;
                    server.Selected = false;
                }
            }
            this.listBoxServers.Invalidate();

            // Assigning through the property detaches any previous tester before subscribing this
            // one.
            Tester = new SpeedTester();
            // The tester is given the Servers entries, while its results are matched back to rows
            // by Path, so rows already replaced by earlier results are still found.
            Tester.TryTestSpeed(this.Servers);
        }

        private delegate void OnTestSpeedCompletedEvent(object sender, System.EventArgs e);

        void OnTestSpeedCompleted(object sender, System.EventArgs e)
        {
            // Invoke runs the real handler on the form's UI thread and waits for it, whatever
            // thread raises the event, because list items and controls may only be touched from
            // that thread.
            Invoke(
                new OnTestSpeedCompletedEvent(OnTestSpeedCompletedReal),
                new object[] { sender, e }
            );
        }

        /// <summary>
        /// Marks the row with the highest Speed as recommended. Ties keep the earlier row because
        /// the comparison is strict, and the failure codes are negative, so any measured speed
        /// beats them. Example: speeds 120, -1 and 300 select the third row. If every row is -1,
        /// the first row is still chosen.
        /// </summary>
        void OnTestSpeedCompletedReal(object sender, System.EventArgs e)
        {
            this.labelTestSpeedNormal.Enabled = true;
            this.labelTestSpeedHover.Enabled = true;

            UpdateServer bestServer = null;
            foreach (UpdateServer server in this.listBoxServers.Items)
            {
                if (server != null)
                {
                    if (bestServer == null || bestServer.Speed < server.Speed)
                    {
                        bestServer = server;
                    }
                }
            }
            if (bestServer != null)
            {
                bestServer.Selected = true;
            }

            this.listBoxServers.Invalidate();
        }

        private delegate void OnItemTestSpeedCompletedEvent(object sender, ItemTestSpeedCompletedEventArgs e);

        void OnItemTestSpeedCompleted(object sender, ItemTestSpeedCompletedEventArgs e)
        {
            // Same marshalling as OnTestSpeedCompleted, once for each server result.
            Invoke(
                new OnItemTestSpeedCompletedEvent(OnItemTestSpeedCompletedReal),
                new object[] { sender, e }
            );
        }

        /// <summary>
        /// Each row whose Path matches the result, ignoring case, is swapped for a new UpdateServer
        /// built from the result's name, path and speed. Hover and Selected are therefore not
        /// copied from the old row, and only that row's rectangle is repainted.
        /// </summary>
        void OnItemTestSpeedCompletedReal(object sender, ItemTestSpeedCompletedEventArgs e)
        {
            for (int i = 0; i < this.listBoxServers.Items.Count; i++)
            {
                UpdateServer item = (this.listBoxServers.Items[i] as UpdateServer);
                if (item != null && String.Compare(item.Path, e.Server.Path, true) == 0)
                {
                    UpdateServer server = new UpdateServer(e.Server.Name, e.Server.Path);
                    server.Speed = e.Speed;
                    this.listBoxServers.Items[i] = server;
                    this.listBoxServers.Invalidate(this.listBoxServers.GetItemRectangle(i));
                }
            }
        }

        private void SelectUpdateServerForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Detaching the tester stops results that arrive after closing from calling Invoke on
            // this form.
            Tester = null;
        }

        /// <summary>
        /// use DoubleBuffer painting.
        /// </summary>
        private void listBoxServers_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The buffer is the size of the whole list client area, so the row can be drawn at its
            // real e.Bounds coordinates. Only the e.Bounds part is later copied to the screen.
            Image DoubleBuffer = new Bitmap(listBoxServers.ClientSize.Width, listBoxServers.ClientSize.Height);
            Graphics graphics = Graphics.FromImage(DoubleBuffer);
            if (e.Index > -1 && e.Index < this.listBoxServers.Items.Count)
            {
                UpdateServer server = (this.listBoxServers.Items[e.Index] as UpdateServer);

                if (server != null)
                {
                    if (server.Selected)
                    {
                        graphics.FillRectangle(
                            new SolidBrush(Color.FromArgb(168, 197, 232)), e.Bounds);
                    }
                    else
                    {
                        // Unselected rows alternate: even indexes use the list's own grey, and odd
                        // indexes use WhiteSmoke.
                        graphics.FillRectangle(
                            e.Index % 2 == 0 ? new SolidBrush(Color.FromArgb(222, 222, 222)) : Brushes.WhiteSmoke,
                            e.Bounds);
                    }

                    Font newFont;
                    if (server.Hover)
                    {
                        newFont = new Font(e.Font.FontFamily, e.Font.Size, FontStyle.Bold);
                    }
                    else
                    {
                        newFont = new Font(e.Font.FontFamily, e.Font.Size);
                    }
                    SizeF textSize = graphics.MeasureString(server.Name, newFont);

                    // Centres the text vertically in the row. With a 40-pixel row and 14-pixel
                    // text, the top offset is (40 - 14) / 2 = 13. The name starts 10 pixels from
                    // the left edge.
                    Point locationName = new Point(e.Bounds.Left + 10, e.Bounds.Top + (Int32)(((Single)e.Bounds.Height - textSize.Height) / 2));
                    // The right-aligned speed text uses this rectangle, which ends 10 pixels
                    // before the row's right edge.
                    RectangleF rect = new RectangleF(locationName, new SizeF(e.Bounds.Width - 20, textSize.Height));

                    // A selected row gets the recommended suffix after its name.
                    graphics.DrawString(
                        server.Name + (server.Selected ? "（推荐）" : ""),
                        newFont, Brushes.Black, locationName);

                    String speedString;
                    // Speed codes: -1 means failed, -2 means testing, and -3 is shown as a dash.
                    // Any other value is printed as KB/S.
                    if (server.Speed == -1)
                    {
                        speedString = "失败";
                    }
                    else if (server.Speed == -2)
                    {
                        speedString = "测试中";
                    }
                    else if (server.Speed == -3)
                    {
                        speedString = "-";
                    }
                    else
                    {
                        speedString = server.Speed + "KB/S";
                    }
                    StringFormat sf = new StringFormat();
                    sf.Alignment = StringAlignment.Far;
                    // While the row is hovered, it shows the prompt to choose this server in place
                    // of its speed.
                    graphics.DrawString(
                        server.Hover ?
                            "选择此更新服务器 →" : speedString,
                        newFont, Brushes.Black, rect, sf);

                }
            }
            // Copies only the row's rectangle from the buffer to the same position on screen.
            e.Graphics.DrawImage(DoubleBuffer, e.Bounds.Left, e.Bounds.Top, e.Bounds, GraphicsUnit.Pixel);
            graphics.Dispose();
            DoubleBuffer.Dispose();
        }

        private void listBoxServers_MouseMove(object sender, MouseEventArgs e)
        {
            // Keeps at most one row flagged as Hover and repaints only the rows whose flag
            // changes, so nothing is redrawn while the pointer stays on the same row.
            int index = listBoxServers.IndexFromPoint(e.X, e.Y);

            if (index > -1 && index < listBoxServers.Items.Count)
            {
                // The cursor is set only when it differs, so it is not reassigned on every mouse
                // move.
                if (listBoxServers.Cursor != Cursors.Hand)
                {
                    listBoxServers.Cursor = Cursors.Hand;
                }
                UpdateServer serverHover = (listBoxServers.Items[index] as UpdateServer);

                if (serverHover != null && !serverHover.Hover)
                {
                    for (int i = 0; i < listBoxServers.Items.Count; i++)
                    {
                        UpdateServer server = (listBoxServers.Items[i] as UpdateServer);
                        if (server != null
                            && server.Hover)
                        {
                            server.Hover = false;
                            listBoxServers.Invalidate(listBoxServers.GetItemRectangle(i));
                        }
                    }
                    serverHover.Hover = true;
                    listBoxServers.Invalidate(listBoxServers.GetItemRectangle(index));
                }
            }
            else
            {
                // Over empty space below the rows, the cursor returns to default and no row stays
                // hovered.
                if (listBoxServers.Cursor != Cursors.Default)
                {
                    listBoxServers.Cursor = Cursors.Default;
                }
                for (int i = 0; i < listBoxServers.Items.Count; i++)
                {
                    UpdateServer server = (listBoxServers.Items[i] as UpdateServer);
                    if (server != null
                        && server.Hover)
                    {
                        server.Hover = false;
                        listBoxServers.Invalidate(listBoxServers.GetItemRectangle(i));
                    }
                }
            }
        }

        /// <summary>
        /// Clears hover when the pointer leaves the list, which MouseMove alone does not see.
        /// </summary>
        private void listBoxServers_MouseLeave(object sender, EventArgs e)
        {
            for (int i = 0; i < listBoxServers.Items.Count; i++)
            {
                UpdateServer server = (listBoxServers.Items[i] as UpdateServer);
                if (server != null
                    && server.Hover)
                {
                    server.Hover = false;
                    listBoxServers.Invalidate(listBoxServers.GetItemRectangle(i));
                }
            }
        }

        /// <summary>
        /// The two labels share one position and differ only in image, so entering the normal one
        /// shows the hover one. Redraw of the label being shown is suspended during the swap and
        /// resumed after it.
        /// </summary>
        private void labelTestSpeedNormal_MouseEnter(object sender, EventArgs e)
        {
            SendMessage(this.labelTestSpeedHover.Handle, WM_SETREDRAW, 0, 0);
            this.labelTestSpeedHover.Visible = true;
            this.labelTestSpeedNormal.Visible = false;
            SendMessage(this.labelTestSpeedHover.Handle, WM_SETREDRAW, 1, 0);
        }

        /// <summary>
        /// The reverse swap, done when the pointer leaves the hover label.
        /// </summary>
        private void labelTestSpeedHover_MouseLeave(object sender, EventArgs e)
        {
            SendMessage(this.labelTestSpeedNormal.Handle, WM_SETREDRAW, 0, 0);
            this.labelTestSpeedNormal.Visible = true;
            this.labelTestSpeedHover.Visible = false;
            SendMessage(this.labelTestSpeedNormal.Handle, WM_SETREDRAW, 1, 0);
        }
        #endregion

    }
}
