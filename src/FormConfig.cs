/*
 * Config dialog that shows the extension list, the folder list and the show-icon setting. On load
 * it copies Config.IncludeExt, Config.IncludeDir and Config.ShowIcon into its controls. OK and
 * Cancel only set DialogResult, which the dialog returns, and Enter and Esc press them. The form
 * never writes values back, and its input controls are public so that code holding the form can
 * read them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace FastOpen
{
	public class FormConfig : System.Windows.Forms.Form
	{
        public System.Windows.Forms.TextBox tbIncludeExt;
        private System.Windows.Forms.Label lblIncludeExt;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
        public System.Windows.Forms.Label lbl;
        public System.Windows.Forms.TextBox tbIncludeDir;
        private System.Windows.Forms.Label lblIncludeDir;
        public System.Windows.Forms.CheckBox chbShowIcon;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormConfig()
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
            this.tbIncludeExt = new System.Windows.Forms.TextBox();
            this.lblIncludeExt = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lbl = new System.Windows.Forms.Label();
            this.chbShowIcon = new System.Windows.Forms.CheckBox();
            this.tbIncludeDir = new System.Windows.Forms.TextBox();
            this.lblIncludeDir = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tbIncludeExt
            // 
            this.tbIncludeExt.Location = new System.Drawing.Point(11, 88);
            this.tbIncludeExt.Name = "tbIncludeExt";
            this.tbIncludeExt.Size = new System.Drawing.Size(533, 21);
            this.tbIncludeExt.TabIndex = 2;
            this.tbIncludeExt.Text = "";
            // 
            // lblIncludeExt
            // 
            this.lblIncludeExt.AutoSize = true;
            this.lblIncludeExt.Location = new System.Drawing.Point(11, 68);
            this.lblIncludeExt.Name = "lblIncludeExt";
            this.lblIncludeExt.Size = new System.Drawing.Size(116, 17);
            this.lblIncludeExt.TabIndex = 1;
            this.lblIncludeExt.Text = "Include Extension:";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(384, 212);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "&OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(468, 212);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "&Cancel";
            // 
            // lbl
            // 
            this.lbl.Location = new System.Drawing.Point(12, 12);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(532, 44);
            this.lbl.TabIndex = 0;
            // 
            // chbShowIcon
            // 
            this.chbShowIcon.Location = new System.Drawing.Point(12, 172);
            this.chbShowIcon.Name = "chbShowIcon";
            this.chbShowIcon.Size = new System.Drawing.Size(532, 24);
            this.chbShowIcon.TabIndex = 3;
            this.chbShowIcon.Text = "Show icon in file list. Uncheck this box can improve performance.";
            // 
            // tbIncludeDir
            // 
            this.tbIncludeDir.Location = new System.Drawing.Point(11, 140);
            this.tbIncludeDir.Name = "tbIncludeDir";
            this.tbIncludeDir.Size = new System.Drawing.Size(533, 21);
            this.tbIncludeDir.TabIndex = 7;
            this.tbIncludeDir.Text = "";
            // 
            // lblIncludeDir
            // 
            this.lblIncludeDir.AutoSize = true;
            this.lblIncludeDir.Location = new System.Drawing.Point(11, 120);
            this.lblIncludeDir.Name = "lblIncludeDir";
            this.lblIncludeDir.Size = new System.Drawing.Size(79, 17);
            this.lblIncludeDir.TabIndex = 6;
            this.lblIncludeDir.Text = "Include Dir:";
            // 
            // FormConfig
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(554, 251);
            this.Controls.Add(this.tbIncludeDir);
            this.Controls.Add(this.lblIncludeDir);
            this.Controls.Add(this.chbShowIcon);
            this.Controls.Add(this.tbIncludeExt);
            this.Controls.Add(this.lblIncludeExt);
            this.Controls.Add(this.lbl);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Config";
            this.Load += new System.EventHandler(this.FormConfig_Load);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Runs before the form is first shown, so the controls always open with the current Config
        /// values.
        /// </summary>
        private void FormConfig_Load(object sender, EventArgs e)
        {
            tbIncludeExt.Text = Config.IncludeExt;
            tbIncludeDir.Text = Config.IncludeDir;
            chbShowIcon.Checked = Config.ShowIcon;
        }
	}
}
