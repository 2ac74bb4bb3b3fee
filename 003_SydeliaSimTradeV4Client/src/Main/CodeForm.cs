/*
 * Window that shows one background picture from the form's resources, with maximizing turned off;
 * its title is the Chinese one when the UI language setting is Default, else the English one.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client.Main
{
	/// <summary>
	/// Summary description for CodeForm.
	/// </summary>
	public class CodeForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.ComponentModel.Container components = null;
			
		public CodeForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is released only on an explicit Dispose; the base class is
			// disposed either way.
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CodeForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
            this.pictureBox1.Location = new System.Drawing.Point(0, -8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(914, 618);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // CodeForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(912, 586);
            this.Controls.Add(this.pictureBox1);
            this.MaximizeBox = false;
            this.Name = "CodeForm";
            string UILanguage = ApplicationManager.Instance.CommonSettings.UILanguage;

            if (UILanguage == "Default")
            {
                this.Text = "鑫人才";
            }
            else
            {
                this.Text = "XJobs";
            } 
            this.ResumeLayout(false);

        }
		#endregion
	}
}
