/*
 * Shows a progress window while the client synchronises the tables that SyncDatabase reports, and
 * closes with DialogResult.Yes once the last table succeeds. Load subscribes to SyncDatabase and
 * ApplicationManager events, collects one transaction id per table and starts SyncAll, and Closing
 * removes those subscriptions again. Progress and result events are queued onto the form's thread
 * with BeginInvoke, and each handler ignores ids that are not in transactionIDArray. Each result
 * can advance tableNameListIndex, which the paint handler turns into a bar width and a percentage
 * built from digit images. A failed result or a timeout stops the sync and exits the application
 * with an error.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sydelia.SimTradeV4.Client.Common;

namespace Sydelia.SimTradeV4.Client.Main
{
    public class SyncDataForm : Form
    {
        private PictureBox pictureBoxProgress;
        private PictureBox pictureBoxProgressBar;
        private PictureBox pictureBoxProgressNumberStrip;
        private ArrayList transactionIDArray;
        private Container components = null;

        public SyncDataForm()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();

            //设置窗体的大小
            ClientSize = new Size(600, 350);
            // Starts empty so the handlers match no ids until Load replaces the list with this
            // sync's ids.
            transactionIDArray = new ArrayList();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SyncDataForm));
            pictureBoxProgress = new System.Windows.Forms.PictureBox();
            pictureBoxProgressBar = new System.Windows.Forms.PictureBox();
            pictureBoxProgressNumberStrip = new System.Windows.Forms.PictureBox();
            SuspendLayout();
            // 
            // pictureBoxProgress
            // 
            pictureBoxProgress.Image = (System.Drawing.Image)(resources.GetObject("pictureBoxProgress.Image"));
            pictureBoxProgress.Location = new System.Drawing.Point(45, 195);
            pictureBoxProgress.Name = "pictureBoxProgress";
            pictureBoxProgress.Size = new System.Drawing.Size(520, 78);
            pictureBoxProgress.TabIndex = 33;
            pictureBoxProgress.TabStop = false;
            pictureBoxProgress.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxProgress_Paint);
            // 
            // pictureBoxProgressBar
            // 
            pictureBoxProgressBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(24)))), ((int)(((byte)(123)))), ((int)(((byte)(208)))));
            pictureBoxProgressBar.Image = (System.Drawing.Image)(resources.GetObject("pictureBoxProgressBar.Image"));
            pictureBoxProgressBar.Location = new System.Drawing.Point(484, 100);
            pictureBoxProgressBar.Name = "pictureBoxProgressBar";
            pictureBoxProgressBar.Size = new System.Drawing.Size(93, 86);
            pictureBoxProgressBar.TabIndex = 32;
            pictureBoxProgressBar.TabStop = false;
            pictureBoxProgressBar.Visible = false;
            // 
            // pictureBoxProgressNumberStrip
            // 
            pictureBoxProgressNumberStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            pictureBoxProgressNumberStrip.Image = (System.Drawing.Image)(resources.GetObject("pictureBoxProgressNumberStrip.Image"));
            pictureBoxProgressNumberStrip.Location = new System.Drawing.Point(287, 52);
            pictureBoxProgressNumberStrip.Name = "pictureBoxProgressNumberStrip";
            pictureBoxProgressNumberStrip.Size = new System.Drawing.Size(250, 25);
            pictureBoxProgressNumberStrip.TabIndex = 31;
            pictureBoxProgressNumberStrip.TabStop = false;
            pictureBoxProgressNumberStrip.Visible = false;
            // 
            // SyncDataForm
            // 
            AutoScale = false;
            AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            BackgroundImage = (System.Drawing.Image)(resources.GetObject("$this.BackgroundImage"));
            ClientSize = new System.Drawing.Size(600, 350);
            Controls.Add(pictureBoxProgress);
            Controls.Add(pictureBoxProgressBar);
            Controls.Add(pictureBoxProgressNumberStrip);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
            MaximizeBox = false;
            Name = "SyncDataForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "数据同步";
            TopMost = true;
            Closing += new System.ComponentModel.CancelEventHandler(this.SyncDataForm_Closing);
            Load += new System.EventHandler(this.SyncDataForm_Load);
            ResumeLayout(false);

        }
        #endregion

        private void SyncDatabase_SynchronisingEvent(Object sender, SyncDatabaseEventArgs args)
        {
            SynchronisingEventHandler d = new SynchronisingEventHandler(SyncDatabase_SynchronisingEventHandler);
            // BeginInvoke queues the handler on the form's thread, and the raising caller does not
            // wait for it.
            BeginInvoke(d, sender, args);
        }

        private void SyncDatabase_SynchronisingEventHandler(Object sender, SyncDatabaseEventArgs args)
        {
            // Events for transactions that this form did not start are ignored.
            if (transactionIDArray.Contains(args.TransId))
            {
                ShowProgress();
            }
        }

        private void SyncDatabase_SyncResultEvent(Object sender, SyncDatabaseEventArgs args)
        {
            SynchronisingEventHandler d = new SynchronisingEventHandler(SyncDatabase_SyncResultEventHandler);
            BeginInvoke(d, sender, args);
        }

        /// <summary>
        /// Holds the id of the last result that advanced the table index. Int32.MinValue means no
        /// result is being tracked.
        /// </summary>
        private int _lastSyncTableTransId = Int32.MinValue;
        /// <summary>
        /// Extra pixels added to the bar width, so repeated results for the same table still move
        /// the bar.
        /// </summary>
        private int _splitSycnCount = 0;

        private void SyncDatabase_SyncResultEventHandler(Object sender, SyncDatabaseEventArgs args)
        {
            if (transactionIDArray.Contains(args.TransId))
            {
                if (args.SyncState == SyncState.Fail)
                {
                    _lastSyncTableTransId = Int32.MinValue;
                    SyncDatabase.Instance.Stop();
                    ApplicationManager.Instance.Exit(new Exception("更新数据失败，请重新登陆。"));
                }
                else
                {
                    // The form closes only for a new id when the index already points at the last
                    // table. With 3 tables: the first id A moves the index to 1, the next id B
                    // moves it to 2, and a third id C then closes the form.
                    if (tableNameListIndex == SyncDatabase.Instance.GetTablesCount() - 1 && _lastSyncTableTransId != args.TransId)
                    {
                        _lastSyncTableTransId = Int32.MinValue;
                        DialogResult = DialogResult.Yes;
                        Close();
                    }
                    else
                    {
                        if (_lastSyncTableTransId != args.TransId)
                        {
                            tableNameListIndex++;
                            _lastSyncTableTransId = args.TransId;
                            _splitSycnCount = 0;
                        }
                        else
                        {
                            // A repeated id does not advance the index, but it widens the bar by 2
                            // pixels.
                            _splitSycnCount += 2;
                        }
                    }
                }

            }
        }

        private int tableNameListIndex = 0;

        private void SyncDataForm_Load(object sender, EventArgs e)
        {
            ApplicationManager.Instance.Stopped += ApplicationManager_Stopped;
            SyncDatabase.Instance.Synchronising += SyncDatabase_SynchronisingEvent;
            SyncDatabase.Instance.SyncResult += SyncDatabase_SyncResultEvent;
            SyncDatabase.Instance.SyncTimeOut += SyncDatabase_SyncTimeOut;
            int[] transactionIDs = SyncDatabase.Instance.GetUniqueIds(SyncDatabase.Instance.GetTables());
            // The ArrayList over the ids lets the handlers match each incoming TransId with
            // Contains.
            transactionIDArray = ArrayList.Adapter(transactionIDs);
            // SyncAll is called only after the handlers are attached, so early events are not
            // lost.
            SyncDatabase.Instance.SyncAll(transactionIDs);
        }

        private void SyncDataForm_Closing(object sender, CancelEventArgs e)
        {
            //注销事件
            Hide();
            // Hide runs first, so the window disappears before the subscriptions to the long-lived
            // Instance objects are removed.
            ApplicationManager.Instance.Stopped -= ApplicationManager_Stopped;
            SyncDatabase.Instance.Synchronising -= SyncDatabase_SynchronisingEvent;
            SyncDatabase.Instance.SyncResult -= SyncDatabase_SyncResultEvent;
            SyncDatabase.Instance.SyncTimeOut -= SyncDatabase_SyncTimeOut;
        }

        private void ShowProgress()
        {
            pictureBoxProgress.Invalidate();
        }

        private void pictureBoxProgress_Paint(object sender, PaintEventArgs e)
        {
            // Completed tables as a percentage, capped at 100. For example, index 1 of 3 tables
            // gives (int)33.3 = 33.
            int intTemp = Math.Min(100, (int)(100.0 * tableNameListIndex / SyncDatabase.Instance.GetTablesCount()));

            string labelContent = "正在同步数据…";

            // Drawing on a copy of the background image means each paint starts from the clean
            // picture.
            Bitmap objBitmap = new Bitmap(pictureBoxProgress.Image);
            System.Drawing.Graphics objGraphic = System.Drawing.Graphics.FromImage(objBitmap);

            //progress bar
            System.Drawing.Image progressBar = pictureBoxProgressBar.Image;
            // With a 400 px bar image at 33%, the width is 132 pixels plus _splitSycnCount.
            int barX = (int)((intTemp * progressBar.Width) / 100.0)+_splitSycnCount;
            int barY = progressBar.Height;
            Rectangle rectangleSrcBarProgress = new Rectangle(0, 0, barX, barY);
            // Only the left barX pixels of the bar image are copied, which shows a partly filled
            // bar.
            objGraphic.DrawImage(progressBar, rectangleSrcBarProgress, 0, 0, barX, barY, GraphicsUnit.Pixel);

            //progress number strip
            Image numberStripImg = pictureBoxProgressNumberStrip.Image;
            Rectangle rectangleSrcNumberStrip_00 = new Rectangle(412, 25, 22, 25);
            Rectangle rectangleSrcNumberStrip_01 = new Rectangle(430, 25, 22, 25);
            Rectangle rectangleSrcNumberStrip_10 = new Rectangle(451, 25, 22, 25);
            Rectangle rectangleSrcNumberStrip_Percentage = new Rectangle(471, 25, 30, 25);

            // Each digit glyph is 22 px wide in the strip and is read from source x = digit*22-1.
            // For 100, the glyph at 21 (digit 1) is drawn, then the glyph at -1 (digit 0) is drawn
            // twice.
            if (intTemp == 100)
            {
                objGraphic.DrawImage(numberStripImg, rectangleSrcNumberStrip_00, 21, 0, 22, 25, GraphicsUnit.Pixel);
                objGraphic.DrawImage(numberStripImg, rectangleSrcNumberStrip_01, -1, 0, 22, 25, GraphicsUnit.Pixel);
                objGraphic.DrawImage(numberStripImg, rectangleSrcNumberStrip_10, -1, 0, 22, 25, GraphicsUnit.Pixel);
            }
            else
            {
                if (intTemp > 9)
                {
                    // For 47, the tens digit 4 is read from x=87 and the units digit 7 from x=153.
                    objGraphic.DrawImage(numberStripImg, rectangleSrcNumberStrip_01, (intTemp / 10) * 22 - 1, 0, 22, 25, GraphicsUnit.Pixel);
                    objGraphic.DrawImage(numberStripImg, rectangleSrcNumberStrip_10, (intTemp - 10 * (intTemp / 10)) * 22 - 1, 0, 22, 25, GraphicsUnit.Pixel);
                }
                else
                {
                    objGraphic.DrawImage(numberStripImg, rectangleSrcNumberStrip_10, intTemp * 22 - 1, 0, 22, 25, GraphicsUnit.Pixel);
                } // end else
            }
            objGraphic.DrawImage(numberStripImg, rectangleSrcNumberStrip_Percentage, 219, 0, 30, 25, GraphicsUnit.Pixel);

            objGraphic.DrawString(labelContent, Font, Brushes.White, 20, 31);

            // The finished bitmap is copied in one call onto the PictureBox surface.
            e.Graphics.DrawImage(objBitmap, 0, 0);
        }

        private void ApplicationManager_Stopped(object sender, EventArgs e)
        {
            // Close is queued with BeginInvoke, so it runs on the form's thread whatever thread
            // raised Stopped.
            BeginInvoke(new ApplicationManagerEventHandler(Close));
        }

        private delegate void ApplicationManagerEventHandler();

        private void SyncDatabase_SyncTimeOut(object sender, SyncDatabaseEventArgs args)
        {
            if (transactionIDArray.Contains(args.TransId))
            {
                // Unlike the other sync handlers, this one runs on the raising thread without
                // BeginInvoke, and the error names the table that timed out.
                SessionHelper.ProcessException(new Exception(string.Format("正在登陆，同步表{0}超时。", args.TableName)));
                SyncDatabase.Instance.Stop();
                ApplicationManager.Instance.Exit(new Exception("更新数据失败，请重新登陆。"));
            }
        }
    }
}
