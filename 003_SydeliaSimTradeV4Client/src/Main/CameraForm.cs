/*
 * Shows a live preview from a chosen video input device, takes a still photo and uploads it for
 * the current user over a separate, short-lived session. Loading the form fills the device list,
 * and selecting an entry creates the VideoCapturer that draws into videoControl. The photo button
 * stores an UploadPhoto message in _message and starts a new session; Session_Started sends it,
 * and Session_MessageReceived reports the result, detaches the handlers and closes that session.
 * Status text goes through ShowStatusText so it reaches the label on the UI thread.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

using recoreder;
using Sydelia.March;
using Sydelia.March.Utility;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.Common;

namespace Sydelia.SimTradeV4.Client.Main
{
	/// <summary>
	/// CameraForm 的摘要说明。
	/// </summary>
	public class CameraForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox videoControl;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.ComboBox devicesCombox;
		private System.Windows.Forms.Button photoButton;
		
		private VideoCapturer videoCapturer;
		private CommonMessage _message;
		private System.ComponentModel.Container components = null;

		public CameraForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.videoControl = new System.Windows.Forms.PictureBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.devicesCombox = new System.Windows.Forms.ComboBox();
            this.photoButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // videoControl
            // 
            this.videoControl.Location = new System.Drawing.Point(8, 8);
            this.videoControl.Name = "videoControl";
            this.videoControl.Size = new System.Drawing.Size(640, 480);
            this.videoControl.TabIndex = 0;
            this.videoControl.TabStop = false;
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(152, 504);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(400, 23);
            this.statusLabel.TabIndex = 1;
            // 
            // devicesCombox
            // 
            this.devicesCombox.Location = new System.Drawing.Point(672, 400);
            this.devicesCombox.Name = "devicesCombox";
            this.devicesCombox.Size = new System.Drawing.Size(152, 20);
            this.devicesCombox.TabIndex = 2;
            this.devicesCombox.SelectedIndexChanged += new System.EventHandler(this.devicesCombox_SelectedIndexChanged);
            // 
            // photoButton
            // 
            this.photoButton.Location = new System.Drawing.Point(712, 448);
            this.photoButton.Name = "photoButton";
            this.photoButton.TabIndex = 3;
            this.photoButton.Text = "拍照";
            this.photoButton.Click += new System.EventHandler(this.photoButton_Click);
            // 
            // CameraForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(848, 538);
            this.Controls.Add(this.photoButton);
            this.Controls.Add(this.devicesCombox);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.videoControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CameraForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "报名视频窗口";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.CameraForm_Closing);
            this.Load += new System.EventHandler(this.CameraForm_Load);
            this.ResumeLayout(false);

		}
		#endregion

		private void CameraForm_Load(object sender, System.EventArgs e)
		{
			// Only the first list returned by GetVideoInputDevices is shown.
			foreach( string device in VideoCapturer.GetVideoInputDevices()[0] )
				this.devicesCombox.Items.Add( device );

            // Selecting index 0 raises SelectedIndexChanged, which starts the preview; with no
            // devices nothing starts.
            if( this.devicesCombox.Items.Count > 0 )
                this.devicesCombox.SelectedIndex = 0;
		}

		private void devicesCombox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				this.statusLabel.Text = "正在启动视频组件，请稍候...";
				// The previous capturer is disposed before a new one is made for the selected
				// device.
				if( this.videoCapturer != null ) this.videoCapturer.Dispose();

				this.videoCapturer = new VideoCapturer( this.videoControl.Handle, 640, 480, 30, 24, this.devicesCombox.SelectedItem.ToString() );
                this.videoCapturer.Preview();

				this.statusLabel.Text = "视频组件启动成功！";
            }
            catch(Exception)
			{
				this.statusLabel.Text = "视频组件启动失败。";
				if( this.videoCapturer != null ) this.videoCapturer.Dispose();
			}
		}

		private void photoButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShowStatusText( "正在拍照，请稍候..." );
				Bitmap bitmap = this.videoCapturer.Photo();
				// The frame is flipped top to bottom before it is encoded.
				bitmap.RotateFlip( RotateFlipType.RotateNoneFlipY );
				ShowStatusText( "拍照成功！" );

				MemoryStream stream = new MemoryStream();
				// The photo travels as BMP bytes in Bytes0 together with the username in String0.
				bitmap.Save( stream, ImageFormat.Bmp );

				this._message = new CommonMessage( (int)OperationCodes.UploadPhoto );
				this._message.String0 = ApplicationManager.Instance.Account.Username;
				this._message.Bytes0 = stream.GetBuffer();

				ShowStatusText( "正在上传照片，请稍候..." );
				Connectivity current = ApplicationManager.Instance.Connectivity;
				// The upload session reuses the current proxy settings and credentials but
				// connects to SessionHelper.AudioServerIP and AudioServerPort.
				Connectivity connectivity = new Connectivity( current.ProxyType, current.ProxyHost, current.ProxyPort.ToString(), current.Username, current.Password, SessionHelper.AudioServerIP, SessionHelper.AudioServerPort );
				ISession session = SessionFactory.CreateSession( connectivity );
				session.Started += new SessionEventHandler( this.Session_Started );
				session.ExceptionCaught += new ExceptionEventHandler( this.Session_ExceptionCaught );
				session.MessageReceived += new SessionEventHandler( this.Session_MessageReceived );
				session.Start();
			}
			catch(Exception)
			{
				ShowStatusText( "拍照失败，请重新拍照。" );
			}
		}

		private void Session_Started(object sender, SessionEventArgs e)
		{
			try
			{
				e.Session.Send( this._message );
			}
			catch(Exception)
			{
				// On a send failure the handlers are detached and _message cleared, so the next
				// click starts over.
				e.Session.Started -= new SessionEventHandler( this.Session_Started );
				e.Session.ExceptionCaught -= new ExceptionEventHandler( this.Session_ExceptionCaught );
				e.Session.MessageReceived -= new SessionEventHandler( this.Session_MessageReceived );
				this._message = null;

				ShowStatusText( "上传失败，请重新拍照。" );
			}
		}

		private delegate void ShowStatusTextDelegate( string text );

		/// <summary>
		/// Session callbacks call this too, so BeginInvoke queues the label update on the form's
		/// thread without waiting.
		/// </summary>
		private void ShowStatusText( string text )
		{
			ShowStatusTextDelegate d = new ShowStatusTextDelegate( ShowStatusTextHandler );
			this.BeginInvoke( d, new object[] { text } );
		}

		private void ShowStatusTextHandler( string text )
		{
			this.statusLabel.Text = text;
		}

		private void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
		{
			ShowStatusText( "上传失败，请重新拍照。" );
		}

		private void Session_MessageReceived(object sender, SessionEventArgs e)
		{
			CommonMessage message = e.Message as CommonMessage;
			switch( message.Id )
			{
				case (int)OperationCodes.UploadPhotoReturn:
				{
					// Here success is Int0 equal to 1; any other value, or any other message id,
					// is reported as a failure.
					if( message.Int0 == 1 )
						ShowStatusText( "上传照片成功，请关闭窗口。" );
					else
						ShowStatusText( "上传失败，请重新拍照。" );

					break;
				}

				default:
				{
					ShowStatusText( "上传失败，请重新拍照。" );
					break;
				}
			}

			// Every reply ends the upload: handlers are removed and the session closed, so each
			// click uses a fresh session.
			e.Session.Started -= new SessionEventHandler( this.Session_Started );
			e.Session.ExceptionCaught -= new ExceptionEventHandler( this.Session_ExceptionCaught );
			e.Session.MessageReceived -= new SessionEventHandler( this.Session_MessageReceived );
			e.Session.Close();
			this._message = null;
		}

		private void CameraForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The capture device is released when the form closes.
			if( this.videoCapturer != null ) this.videoCapturer.Dispose();
		}
	}
}
