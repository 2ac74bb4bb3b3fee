/*
 * Runs a timed voice recording, optionally with camera photos, and uploads it over a session.
 * SetRecordInfo supplies the text to read and whether video is required (videoState 1); in that
 * case button2 must open a camera before button1 starts recording. button1 takes a start photo
 * when possible, then starts SoundRecord and a one-second timer. The countdown advances only on
 * ticks where the volume callback last reported sound. At zero the timer stops the recorder, takes
 * an end photo, builds message 36865 and opens a session whose handlers send credentials, then the
 * recording, and finally close the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;
using System.IO;

using Sydelia.March;
using Sydelia.March.Message;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.Common;
using recoreder;

namespace Sydelia.SimTradeV4.Client.Main
{
    /// <summary>
    /// RecordForm 的摘要说明。
    /// </summary>
    public class RecordForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Timers.Timer timer1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// Set by VolumeChangedHandler when the last volume value was above zero; silent ticks
        /// leave the countdown unchanged.
        /// </summary>
        private bool _bHasData = false;
        /// <summary>
        /// Seconds left to record. It starts at 20 and is reset to 20 whenever button1_Click
        /// creates a new recorder.
        /// </summary>
        private int _recordTime = 20;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Non-null only while recording. It is cleared once the upload session starts or when the
        /// form closes, so button1_Click creates a recorder only when none exists.
        /// </summary>
        private recoreder.SoundRecord soundRecord = null;
        /// <summary>
        /// Upload message built at the end of the countdown and held until the server answers 34310
        /// with Int0 equal to 0.
        /// </summary>
        private CommonMessage _message = null;
        private PictureBox videoControl;
        private Button button2;
        private Label statusLabel;
        /// <summary>
        /// The value 1 requires an open camera before recording; any other value skips every camera
        /// step.
        /// </summary>
        private int _videoState;
        /// <summary>
        /// Status text shown when video is required but no camera has been opened.
        /// </summary>
        private string _noVideoTip;
        private VideoCapturer videoCapturer;
        /// <summary>
        /// Photo taken when recording starts; if present, it is stacked above the end photo in the
        /// uploaded JPEG.
        /// </summary>
        private Bitmap _startBmp;
        /// <summary>
        /// Becomes true only after button2_Click creates and previews a VideoCapturer without an
        /// exception.
        /// </summary>
        private bool _bOpenCamera = false;

        private ComboBox devicesCombox;
        /// <summary>
        /// Indexed by devicesCombox.SelectedIndex in button2_Click to pick the device path passed
        /// to VideoCapturer.
        /// </summary>
        private ArrayList _devicePathArrayList;

        public RecordForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            label1.Text = this._recordTime.ToString();
        }

        /// <summary>
        /// Call this before the form is shown, because RecordForm_Load reads _videoState to decide
        /// whether to disable button1. Select(0, 0) leaves no text selected in the read-only box.
        /// </summary>
        public void SetRecordInfo(string text, int videoState, string noVideoTip)
        {
            this.textBox1.Text = text;
            _videoState = videoState;
            _noVideoTip = noVideoTip;
            textBox1.Select(0, 0);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.timer1 = new System.Timers.Timer();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.videoControl = new System.Windows.Forms.PictureBox();
            this.button2 = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.devicesCombox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.Font = new System.Drawing.Font("宋体", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(336, 464);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(168, 72);
            this.label1.TabIndex = 0;
            this.label1.Text = "20";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("宋体", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button1.Location = new System.Drawing.Point(544, 504);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(168, 32);
            this.button1.TabIndex = 1;
            this.button1.Text = "开始录音";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.SynchronizingObject = this;
            this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(544, 464);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(168, 23);
            this.progressBar1.TabIndex = 2;
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox1.Font = new System.Drawing.Font("宋体", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBox1.Location = new System.Drawing.Point(8, 8);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(704, 264);
            this.textBox1.TabIndex = 3;
            this.textBox1.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(344, 440);
            this.label2.Name = "label2";
            this.label2.TabIndex = 4;
            this.label2.Text = "剩余秒数";
            // 
            // videoControl
            // 
            this.videoControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.videoControl.Location = new System.Drawing.Point(8, 296);
            this.videoControl.Name = "videoControl";
            this.videoControl.Size = new System.Drawing.Size(320, 240);
            this.videoControl.TabIndex = 5;
            this.videoControl.TabStop = false;
            // 
            // button2
            // 
            this.button2.Font = new System.Drawing.Font("宋体", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button2.Location = new System.Drawing.Point(240, 544);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(88, 32);
            this.button2.TabIndex = 6;
            this.button2.Text = "打开视频";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.statusLabel.Location = new System.Drawing.Point(344, 304);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(368, 112);
            this.statusLabel.TabIndex = 7;
            // 
            // devicesCombox
            // 
            this.devicesCombox.Location = new System.Drawing.Point(8, 552);
            this.devicesCombox.Name = "devicesCombox";
            this.devicesCombox.Size = new System.Drawing.Size(216, 20);
            this.devicesCombox.TabIndex = 8;
            // 
            // RecordForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(722, 588);
            this.Controls.Add(this.devicesCombox);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.videoControl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "RecordForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "声音采集";
            this.TopMost = true;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.RecordForm_Closing);
            this.Load += new System.EventHandler(this.RecordForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Raised on the UI thread, because timer1.SynchronizingObject is the form. At one tick per
        /// second, 20 ticks with sound bring the counter from 20 to 0; silent ticks only refresh
        /// the label.
        /// </summary>
        private void timer1_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (_bHasData)
                {
                    _recordTime--;
                }
                label1.Text = _recordTime.ToString();
                // Disables the timer first, so no later tick repeats the stop and upload.
                if (_recordTime == 0)
                {
                    this.timer1.Enabled = false;
                    button1.Text = "录音结束";
                    button1.Enabled = true;
                    // With no recorder there is nothing to send, so the form just closes.
                    if (soundRecord != null)
                    {
                        // Unsubscribes before stopping, so no late volume callback reaches the
                        // form.
                        soundRecord.VolumeChanged -= new VolumeChangedDelegate(soundRecord_VolumnChanged);
                        byte[] temp = soundRecord.StopRecord();
                        byte[] bytes2 = null;
                        // Takes the end photo only when video is required and a camera is open.
                        if (_videoState == 1)
                        {
                            if (_bOpenCamera && videoCapturer != null)
                            {
                                ShowStatusText("正在拍照，请稍候...");
                                System.Drawing.Bitmap bmp = videoCapturer.Photo();
                                System.Drawing.Image img = bmp;
                                // Flips the frame vertically, as button1_Click also does for the
                                // start photo.
                                img.RotateFlip(RotateFlipType.RotateNoneFlipY);

                                ShowStatusText("拍照成功！");

                                Bitmap finalBmp = null;
                                // With a start photo, both photos go into one bitmap: the start
                                // photo on top and the end photo below, each drawn at the start
                                // photo's size. For example, two 320x240 photos give a 320x480
                                // image.
                                if (_startBmp != null)
                                {
                                    finalBmp = new Bitmap(img.Width, img.Height * 2);

                                    using (Graphics g = Graphics.FromImage(finalBmp))
                                    {
                                        g.DrawImage(_startBmp, 0, 0, _startBmp.Width, _startBmp.Height);
                                        g.DrawImage(img, 0, _startBmp.Height, _startBmp.Width, _startBmp.Height);
                                    }
                                }

                                // Encodes either the combined image or the single end photo as
                                // JPEG into memory for Bytes1.
                                MemoryStream ms = new MemoryStream();
                                if (finalBmp != null)
                                {
                                    finalBmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                                }
                                else
                                {
                                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                                }

                                bytes2 = ms.GetBuffer();
                            }

                        }


                        // Uploads only when StopRecord returned data; a null result closes the
                        // form without sending.
                        if (temp != null)
                        {
                            // Bytes0 carries the sound and Bytes1 the optional JPEG. The message
                            // is only stored here and is sent later from
                            // SessionMessageReceivedHandler.
                            _message = new CommonMessage(36865);
                            _message.String0 = ApplicationManager.Instance.Account.Username;
                            _message.Bytes0 = temp;
                            if (bytes2 != null)
                            {
                                _message.Bytes1 = bytes2;
                            }

                            Connectivity connectivity = ApplicationManager.Instance.Connectivity;
                            // Creates a new session for each upload; from here on, its three
                            // handlers drive the exchange.
                            ISession s = Sydelia.March.Utility.SessionFactory.CreateSession(connectivity);
                            s.Started += Session_Started;
                            s.ExceptionCaught += Session_ExceptionCaught;
                            s.MessageReceived += Session_MessageReceived;
                            s.Start();
                            // Clearing the recorder stops RecordForm_Closing from stopping it a
                            // second time.
                            soundRecord = null;
                        }
                        else
                        {
                            this.Close();
                        }

                    }
                    else
                    {
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during the final tick is reported, and the form closes.
                SessionHelper.ProcessException(ex);
                this.Close();
            }

        }

        /// <summary>
        /// First step of the exchange: sends message 34309 with the account username and password,
        /// then waits for 34310 in SessionMessageReceivedHandler.
        /// </summary>
        private void Session_Started(object sender, SessionEventArgs e)
        {
            try
            {
                CommonMessage msg = new CommonMessage(34309);
                msg.String0 = ApplicationManager.Instance.Account.Username;
                msg.String1 = ApplicationManager.Instance.Account.Password;
                e.Session.Send(msg);
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }
        }

        /// <summary>
        /// Lets session messages be posted to the UI thread through BeginInvoke.
        /// </summary>
        private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);

        /// <summary>
        /// Runs on the UI thread. A 34310 reply with Int0 equal to 0 sends the stored upload; any
        /// other Int0 leaves the session waiting. A 36870 reply closes the session, detaches all
        /// three handlers and closes the form. Other ids are ignored.
        /// </summary>
        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {
            try
            {
                // A message that is not a CommonMessage becomes null, so reading its Id throws and
                // the catch reports it.
                CommonMessage message = e.Message as CommonMessage;
                switch (message.Id)
                {
                    case 34310:
                        if (message.Int0 == 0)
                        {
                            e.Session.Send(this._message);
                        }
                        break;
                    case 36870:
                        e.Session.Close();
                        e.Session.Started -= Session_Started;
                        e.Session.ExceptionCaught -= Session_ExceptionCaught;
                        e.Session.MessageReceived -= Session_MessageReceived;
                        this.Close();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }
        }

        /// <summary>
        /// Only posts the args to SessionMessageReceivedHandler, so the controls are touched on the
        /// form's thread whichever thread raised the event.
        /// </summary>
        private void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            try
            {
                SessionMessageReceivedDelegate d = new SessionMessageReceivedDelegate(SessionMessageReceivedHandler);
                this.BeginInvoke(d, new object[] { e });
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
                this.Close();
            }
        }

        /// <summary>
        /// When video is required and no camera is open, this only shows _noVideoTip. After the
        /// user answers Yes, it takes the start photo if it can and creates a recorder only if none
        /// exists. It then enables the timer and disables the button until the countdown ends.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            if (_videoState == 1 && !_bOpenCamera)
            {
                ShowStatusText(_noVideoTip);
                return;
            }
            if (MessageBox.Show("现在将对您的身份进行验证，请连接好麦克风，点开始按钮按照正常发音读出下面的文字，不录入作为验证失败处理。", "声音采集", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                try
                {
                    textBox1.Select(0, 0);

                    if (_videoState == 1 && _bOpenCamera && videoCapturer != null)
                    {
                        //先拍个照
                        System.Drawing.Bitmap bmp = videoCapturer.Photo();
                        System.Drawing.Image img = bmp;
                        img.RotateFlip(RotateFlipType.RotateNoneFlipY);
                        // img and bmp are the same object, so the stored start photo is already
                        // flipped.
                        _startBmp = bmp;
                    }


                    if (soundRecord == null)
                    {
                        // A newly created recorder starts the full 20-second countdown.
                        _recordTime = 20;
                        label1.Text = _recordTime.ToString();
                        soundRecord = new SoundRecord();
                        soundRecord.StartRecord();
                        // Volume events drive both the progress bar and _bHasData, which gates the
                        // countdown.
                        soundRecord.VolumeChanged += new VolumeChangedDelegate(soundRecord_VolumnChanged);
                    }
                    this.timer1.Enabled = true;
                    button1.Text = "正在录音";
                    button1.Enabled = false;
                }
                catch (Exception ex)
                {
                    SessionHelper.ProcessException(ex);
                    this.Close();
                }
            }
        }
        
        /// <summary>
        /// Posts each volume value to the UI thread before anything touches the controls or
        /// _bHasData.
        /// </summary>
        private void soundRecord_VolumnChanged(int value)
        {
            VolumeChangedDelegate d = new VolumeChangedDelegate(VolumeChangedHandler);
            this.BeginInvoke(d, new object[]{ value });
        }

        /// <summary>
        /// A positive value marks sound as present, and zero or less pauses the countdown. A value
        /// outside the progress bar's range throws after _bHasData is set; the exception is
        /// swallowed and the bar keeps its old value.
        /// </summary>
        private void VolumeChangedHandler(int value)
        {
            try
            {
                if (value > 0)
                {
                    _bHasData = true;
                }
                else
                {
                    _bHasData = false;
                }
                this.progressBar1.Value = value;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops any recording still running and releases the camera, however the form is closed.
        /// </summary>
        private void RecordForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (soundRecord != null)
            {
                soundRecord.VolumeChanged -= new VolumeChangedDelegate(soundRecord_VolumnChanged);
                soundRecord.StopRecord();
                soundRecord = null;
            }
            if (videoCapturer != null)
            {
                videoCapturer.Dispose();
            }
        }

        /// <summary>
        /// Reports the failure wrapped around the cause's inner exception, then posts Close through
        /// BeginInvoke instead of calling it directly.
        /// </summary>
        private void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
        {
            SessionHelper.ProcessException(new Exception("连接音频服务器失败", e.Cause.InnerException));
            this.BeginInvoke(new MethodInvoker(this.Close));
        }

        /// <summary>
        /// Fills devicesCombox from the first list returned by GetVideoInputDevices and keeps the
        /// second list as device paths. Null or empty names show as Unknown Device. The first
        /// device is selected if there is one. When video is required, button1 is disabled, because
        /// _bOpenCamera is still false at load.
        /// </summary>
        private void RecordForm_Load(object sender, System.EventArgs e)
        {
            ArrayList[] lists = VideoCapturer.GetVideoInputDevices();
            ArrayList nameList = lists[0];
            _devicePathArrayList = lists[1];
            
            foreach (string name in nameList)
            {
                try
                {
                    string item = name;
                    if (item == null || item == string.Empty)
                    {
                        item = "Unknown Device";
                    }
                    this.devicesCombox.Items.Add(item);
                }
                catch (Exception)
                {
                }
            }
            if (this.devicesCombox.Items.Count > 0)
            {
                this.devicesCombox.SelectedIndex = 0;
            }

            if (_videoState == 1 && !_bOpenCamera)
            {
                ShowStatusText(_noVideoTip);
                this.button1.Enabled = false;
            }
        }

        private delegate void ShowStatusTextDelegate(string text);
        /// <summary>
        /// Posts the label change through BeginInvoke; when called on the UI thread, the text
        /// changes only after the current handler returns.
        /// </summary>
        private void ShowStatusText(string text)
        {
            ShowStatusTextDelegate d= new ShowStatusTextDelegate(ShowStatusTextHandler);
            this.BeginInvoke(d, new object[] { text });
        }
        private void ShowStatusTextHandler(string text)
        {
            this.statusLabel.Text = text;
        }

        /// <summary>
        /// Disposes any existing capturer, then previews the selected device in videoControl at 320
        /// by 240, the control's size. On success it sets _bOpenCamera and enables button1. On
        /// failure it disposes and clears the capturer and resets _bOpenCamera, so button1_Click
        /// keeps refusing while video is required.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            // With no device listed, nothing is created and the camera stays closed.
            if (this.devicesCombox.Items.Count == 0)
            {
                this.statusLabel.Text = "未发现视频设备。";
                return;
            }
            try
            {
                this.statusLabel.Text = "正在启动视频组件，请稍候...";
                if (videoCapturer != null)
                {
                    videoCapturer.Dispose();
                }
                videoCapturer = new VideoCapturer(this.videoControl.Handle, 320, 240, 30, 24, _devicePathArrayList[this.devicesCombox.SelectedIndex].ToString());
                videoCapturer.Preview();
                this.statusLabel.Text = "视频组件启动成功！请开始录音。";
                this._bOpenCamera = true;
                this.button1.Enabled = true;
            }
            catch (Exception ex)
            {
                _bOpenCamera = false;
                this.statusLabel.Text = "视频组件启动失败。";
                if (videoCapturer != null)
                {
                    videoCapturer.Dispose();
                    videoCapturer = null;
                }
                SessionHelper.ProcessException(ex);
            }
        }
    }
}
