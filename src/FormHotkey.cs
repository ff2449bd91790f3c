/*
 * A modal dialog for recording up to seven global hotkeys: the user presses a key combination in a
 * text box and the box shows it as text such as "Ctrl + Alt + K". On load, each box is filled from
 * Config. All boxes share one set of KeyDown, KeyUp and KeyPress handlers, which track held
 * modifiers and the last other key in form-level fields and rebuild the focused box's text through
 * SetHotkey. The boxes are public, so their Text can be read after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FastOpen
{
	/// <summary>
	/// Setup Global Hotkey.
	/// </summary>
	public class FormHotkey : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;	// Result
		public System.Windows.Forms.TextBox tbHotkey;

		private System.Windows.Forms.Label lblHotkey;
		public System.Windows.Forms.TextBox tbFileHotkey;	// Result
		private System.Windows.Forms.Label lblFileHotkey;	
		public System.Windows.Forms.TextBox tbUrlHotkey;	// Result
		private System.Windows.Forms.Label lblUrlHotkey;
		public System.Windows.Forms.TextBox tbGoogleHotkey;	// Result
		private System.Windows.Forms.Label lblGoogleHotkey;
		public System.Windows.Forms.TextBox tbBaiduHotkey;	// Result
		private System.Windows.Forms.Label lblBaiduHotkey;
		public System.Windows.Forms.TextBox tbDictHotkey;	// Result
		private System.Windows.Forms.Label lblDictHotkey;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        public System.Windows.Forms.TextBox tbWeatherHotkey;
        private System.Windows.Forms.Label lblWeatherHotkey;

		/// <summary>
		/// These flags and key are shared by every box, so a key still held while focus moves
		/// carries over to the next box.
		/// </summary>
		private bool isCtrlPressed = false;
		private bool isShiftPressed = false;
		private bool isAltPressed = false;
		private bool isWinPressed = false;

		/// <summary>
		/// Holds the last non-modifier key code and is 0 when none is held.
		/// </summary>
		private int key = 0;
		
		public FormHotkey()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.tbFileHotkey = new System.Windows.Forms.TextBox();
			this.lblFileHotkey = new System.Windows.Forms.Label();
			this.tbHotkey = new System.Windows.Forms.TextBox();
			this.lblHotkey = new System.Windows.Forms.Label();
			this.tbBaiduHotkey = new System.Windows.Forms.TextBox();
			this.lblBaiduHotkey = new System.Windows.Forms.Label();
			this.tbGoogleHotkey = new System.Windows.Forms.TextBox();
			this.lblGoogleHotkey = new System.Windows.Forms.Label();
			this.tbDictHotkey = new System.Windows.Forms.TextBox();
			this.lblDictHotkey = new System.Windows.Forms.Label();
			this.tbWeatherHotkey = new System.Windows.Forms.TextBox();
			this.lblWeatherHotkey = new System.Windows.Forms.Label();
			this.tbUrlHotkey = new System.Windows.Forms.TextBox();
			this.lblUrlHotkey = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(176, 224);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 15;
			this.btnCancel.Text = "&Cancel";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(92, 224);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 14;
			this.btnOK.Text = "&OK";
			// 
			// tbFileHotkey
			// 
			this.tbFileHotkey.Location = new System.Drawing.Point(8, 84);
			this.tbFileHotkey.Name = "tbFileHotkey";
			this.tbFileHotkey.Size = new System.Drawing.Size(152, 21);
			this.tbFileHotkey.TabIndex = 3;
			this.tbFileHotkey.Text = "";
			this.tbFileHotkey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyDown);
			this.tbFileHotkey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbHotkey_KeyPress);
			this.tbFileHotkey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyUp);
			// 
			// lblFileHotkey
			// 
			this.lblFileHotkey.AutoSize = true;
			this.lblFileHotkey.Location = new System.Drawing.Point(8, 64);
			this.lblFileHotkey.Name = "lblFileHotkey";
			this.lblFileHotkey.Size = new System.Drawing.Size(110, 17);
			this.lblFileHotkey.TabIndex = 2;
			this.lblFileHotkey.Text = "File Mode Hotkey:";
			// 
			// tbHotkey
			// 
			this.tbHotkey.Location = new System.Drawing.Point(8, 32);
			this.tbHotkey.Name = "tbHotkey";
			this.tbHotkey.Size = new System.Drawing.Size(152, 21);
			this.tbHotkey.TabIndex = 1;
			this.tbHotkey.Text = "";
			this.tbHotkey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyDown);
			this.tbHotkey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbHotkey_KeyPress);
			this.tbHotkey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyUp);
			// 
			// lblHotkey
			// 
			this.lblHotkey.AutoSize = true;
			this.lblHotkey.Location = new System.Drawing.Point(8, 12);
			this.lblHotkey.Name = "lblHotkey";
			this.lblHotkey.Size = new System.Drawing.Size(97, 17);
			this.lblHotkey.TabIndex = 0;
			this.lblHotkey.Text = "Display Hotkey:";
			// 
			// tbBaiduHotkey
			// 
			this.tbBaiduHotkey.Location = new System.Drawing.Point(180, 84);
			this.tbBaiduHotkey.Name = "tbBaiduHotkey";
			this.tbBaiduHotkey.Size = new System.Drawing.Size(152, 21);
			this.tbBaiduHotkey.TabIndex = 9;
			this.tbBaiduHotkey.Text = "";
			this.tbBaiduHotkey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyDown);
			this.tbBaiduHotkey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbHotkey_KeyPress);
			this.tbBaiduHotkey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyUp);
			// 
			// lblBaiduHotkey
			// 
			this.lblBaiduHotkey.AutoSize = true;
			this.lblBaiduHotkey.Location = new System.Drawing.Point(180, 64);
			this.lblBaiduHotkey.Name = "lblBaiduHotkey";
			this.lblBaiduHotkey.Size = new System.Drawing.Size(116, 17);
			this.lblBaiduHotkey.TabIndex = 8;
			this.lblBaiduHotkey.Text = "Baidu Mode Hotkey:";
			// 
			// tbGoogleHotkey
			// 
			this.tbGoogleHotkey.Location = new System.Drawing.Point(180, 32);
			this.tbGoogleHotkey.Name = "tbGoogleHotkey";
			this.tbGoogleHotkey.Size = new System.Drawing.Size(152, 21);
			this.tbGoogleHotkey.TabIndex = 7;
			this.tbGoogleHotkey.Text = "";
			this.tbGoogleHotkey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyDown);
			this.tbGoogleHotkey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbHotkey_KeyPress);
			this.tbGoogleHotkey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyUp);
			// 
			// lblGoogleHotkey
			// 
			this.lblGoogleHotkey.AutoSize = true;
			this.lblGoogleHotkey.Location = new System.Drawing.Point(180, 12);
			this.lblGoogleHotkey.Name = "lblGoogleHotkey";
			this.lblGoogleHotkey.Size = new System.Drawing.Size(122, 17);
			this.lblGoogleHotkey.TabIndex = 6;
			this.lblGoogleHotkey.Text = "Google Mode Hotkey:";
			// 
			// tbDictHotkey
			// 
			this.tbDictHotkey.Location = new System.Drawing.Point(180, 136);
			this.tbDictHotkey.Name = "tbDictHotkey";
			this.tbDictHotkey.Size = new System.Drawing.Size(152, 21);
			this.tbDictHotkey.TabIndex = 11;
			this.tbDictHotkey.Text = "";
			this.tbDictHotkey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyDown);
			this.tbDictHotkey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbHotkey_KeyPress);
			this.tbDictHotkey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyUp);
			// 
			// lblDictHotkey
			// 
			this.lblDictHotkey.AutoSize = true;
			this.lblDictHotkey.Location = new System.Drawing.Point(180, 116);
			this.lblDictHotkey.Name = "lblDictHotkey";
			this.lblDictHotkey.Size = new System.Drawing.Size(110, 17);
			this.lblDictHotkey.TabIndex = 10;
			this.lblDictHotkey.Text = "Dict Mode Hotkey:";
			// 
			// tbWeatherHotkey
			// 
			this.tbWeatherHotkey.Location = new System.Drawing.Point(180, 188);
			this.tbWeatherHotkey.Name = "tbWeatherHotkey";
			this.tbWeatherHotkey.Size = new System.Drawing.Size(152, 21);
			this.tbWeatherHotkey.TabIndex = 13;
			this.tbWeatherHotkey.Text = "";
			this.tbWeatherHotkey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyDown);
			this.tbWeatherHotkey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbHotkey_KeyPress);
			this.tbWeatherHotkey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyUp);
			// 
			// lblWeatherHotkey
			// 
			this.lblWeatherHotkey.AutoSize = true;
			this.lblWeatherHotkey.Location = new System.Drawing.Point(180, 168);
			this.lblWeatherHotkey.Name = "lblWeatherHotkey";
			this.lblWeatherHotkey.Size = new System.Drawing.Size(128, 17);
			this.lblWeatherHotkey.TabIndex = 12;
			this.lblWeatherHotkey.Text = "Weather Mode Hotkey:";
			// 
			// tbUrlHotkey
			// 
			this.tbUrlHotkey.Location = new System.Drawing.Point(8, 136);
			this.tbUrlHotkey.Name = "tbUrlHotkey";
			this.tbUrlHotkey.Size = new System.Drawing.Size(152, 21);
			this.tbUrlHotkey.TabIndex = 5;
			this.tbUrlHotkey.Text = "";
			this.tbUrlHotkey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyDown);
			this.tbUrlHotkey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbHotkey_KeyPress);
			this.tbUrlHotkey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbHotkey_KeyUp);
			// 
			// lblUrlHotkey
			// 
			this.lblUrlHotkey.AutoSize = true;
			this.lblUrlHotkey.Location = new System.Drawing.Point(8, 116);
			this.lblUrlHotkey.Name = "lblUrlHotkey";
			this.lblUrlHotkey.Size = new System.Drawing.Size(103, 17);
			this.lblUrlHotkey.TabIndex = 4;
			this.lblUrlHotkey.Text = "URL Mode Hotkey:";
			// 
			// FormHotkey
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(342, 258);
			this.Controls.Add(this.tbUrlHotkey);
			this.Controls.Add(this.lblUrlHotkey);
			this.Controls.Add(this.tbWeatherHotkey);
			this.Controls.Add(this.lblWeatherHotkey);
			this.Controls.Add(this.tbDictHotkey);
			this.Controls.Add(this.lblDictHotkey);
			this.Controls.Add(this.tbBaiduHotkey);
			this.Controls.Add(this.lblBaiduHotkey);
			this.Controls.Add(this.tbGoogleHotkey);
			this.Controls.Add(this.lblGoogleHotkey);
			this.Controls.Add(this.tbFileHotkey);
			this.Controls.Add(this.lblFileHotkey);
			this.Controls.Add(this.tbHotkey);
			this.Controls.Add(this.lblHotkey);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormHotkey";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Hotkey";
			this.Load += new System.EventHandler(this.FormHotkey_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FormHotkey_Load(object sender, System.EventArgs e)
		{
			// Preloading the saved values means pressing OK without edits leaves every box holding
			// its Config value.
			tbHotkey.Text = Config.Hotkey;
			tbFileHotkey.Text = Config.FileHotkey;
			tbUrlHotkey.Text = Config.UrlHotkey;
			tbGoogleHotkey.Text = Config.GoogleHotkey;
			tbBaiduHotkey.Text = Config.BaiduHotkey;
			tbDictHotkey.Text = Config.DictHotkey;
			tbWeatherHotkey.Text = Config.WeatherHotkey;
		}

		/// <summary>
		/// Shared by all seven hotkey boxes.
		/// </summary>
		private void tbHotkey_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Keys.Menu is the Alt key. The generic ControlKey and ShiftKey codes match either the
			// left or the right key.
			if (e.KeyCode == Keys.ControlKey)
				isCtrlPressed = true;
			else if (e.KeyCode == Keys.Menu)
				isAltPressed = true;
			else if (e.KeyCode == Keys.ShiftKey)
				isShiftPressed = true;
			else if (e.KeyCode == Keys.LWin || e.KeyCode == Keys.RWin)
				isWinPressed = true;
			else
				key = (int)e.KeyCode;

			// The text is rebuilt on every key down, modifiers included, so "Ctrl + " shows while
			// Ctrl alone is held.
			SetHotkey(sender as TextBox);

			e.Handled = true;
		}

		private void tbHotkey_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.ControlKey)
				isCtrlPressed = false;
			else if (e.KeyCode == Keys.Menu)
				isAltPressed = false;
			else if (e.KeyCode == Keys.ShiftKey)
				isShiftPressed = false;
			else if (e.KeyCode == Keys.LWin || e.KeyCode == Keys.RWin)
				isWinPressed = false;
			else
				key = 0;

			// Releasing keys before an accepted key was added leaves text ending in " + ", which
			// is cleared. A finished "Ctrl + A" stays, because KeyUp never calls SetHotkey.
			TextBox tb = sender as TextBox;
			if (tb.Text.EndsWith(" + "))
				tb.Text = string.Empty;
			e.Handled = true;
		}

		private void tbHotkey_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Setting Handled in KeyDown does not stop the character event, so it is also
			// swallowed here to keep typed letters out of the box.
			e.Handled = true;
		}

		private void SetHotkey(TextBox tb)
		{
			string tbHotkeyStr = string.Empty;
			// Modifiers are always written in the order Ctrl, Shift, Alt, Win, whatever order they
			// were pressed in.
			if (isCtrlPressed)
				tbHotkeyStr += "Ctrl + ";
			if (isShiftPressed)
				tbHotkeyStr += "Shift + ";
			if (isAltPressed)
				tbHotkeyStr += "Alt + ";
			if (isWinPressed)
				tbHotkeyStr += "Win + ";

			// F1–F24 are shown by their number, so Keys.F12 gives "F12". F-keys are shown even
			// with no modifier held, but letters and digits are added only after at least one
			// modifier. A bare letter therefore yields an empty string.
			if (key >= (int)Keys.F1 && key <= (int)Keys.F24)
				tbHotkeyStr = tbHotkeyStr + "F" + (key - (int)Keys.F1 + 1).ToString();
			else if (tbHotkeyStr.EndsWith(" + "))
				if ((key >= (int)Keys.D0 && key <= (int)Keys.D9) || (key >= (int)Keys.A && key <= (int)Keys.Z))
					tbHotkeyStr = tbHotkeyStr + (char)key;
			// Digit and letter key codes equal their characters, so Ctrl+Shift+5 gives "Ctrl +
			// Shift + 5". Ctrl+Space gives "Ctrl + ", which KeyUp later clears.
			tb.Text = tbHotkeyStr;
		}
	}
}
