/*
 * A borderless launcher window in which the typed text picks a mode by a one-letter prefix such as
 * "g:", and each edit re-queries the matching Bpl store and fills an owner-drawn list. Arrow keys,
 * page keys and the mouse wheel move the list selection; in the web modes, moving the selection
 * writes the chosen entry back into the text box. Enter starts a process for the selection or the
 * typed text, records the visit in the store, closes the form and sets FormHide.MainInstance to
 * null. Escape, the close button and losing activation close the form the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Web;

namespace FastOpen
{
	
	public class FormMain : Form
	{
		#region Define
		public const int WM_MOUSEWHEEL=0x020A;
		
		//声明获得Icon的结构和方法
		[DllImport("Shell32.dll")]
		public static extern int SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags); 
		[DllImport("user32.dll")]
		public static extern bool DestroyIcon(IntPtr hIcon);
		/// <summary>
		/// Receives SHGetFileInfo output; only hIcon is read, by GetIcon.
		/// </summary>
		public struct SHFILEINFO
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			public char szDisplayName;
			public char szTypeName;
		}
		/// <summary>
		/// SHGFI_ICON asks the shell for an icon handle and SHGFI_SMALLICON for the small size;
		/// GetIcon ORs them together.
		/// </summary>
		public const int SHGFI_ICON = 0x100; 
		public const int SHGFI_SMALLICON = 0x1;
		#endregion
		#region Field
		private Panel pnlTop;
		private TextBox tb;
		private ListBox lb;
		private PictureBox pbFile;
		private PictureBox pbUrl;
		private PictureBox pbGoogle;
		private PictureBox pbBaidu;
		private PictureBox pbDict;
		private PictureBox pbWeather;
		private Label lblDt;
		private PictureBox pbClose;
		private System.Windows.Forms.ToolTip tt;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Row that was selected last, so its highlight can be repainted away; -1 means none.
		/// </summary>
		private int _lbIndex=-1;
		/// <summary>
		/// Holds the trimmed text and is left untouched while lb_SelectedIndexChanged rewrites the
		/// box, so the typed text can be restored.
		/// </summary>
		private string _text="";			//保存存有未去前缀文字的变量
		#endregion
		
		public FormMain()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The list is created disabled and owner-drawn with variable row heights, so its selection
		/// is set only from this class's handlers. Docked controls are laid out from the last
		/// added, so pnlTop takes the top, tb sits under it and lb fills the rest.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
			this.pnlTop = new System.Windows.Forms.Panel();
			this.lblDt = new System.Windows.Forms.Label();
			this.pbWeather = new System.Windows.Forms.PictureBox();
			this.pbDict = new System.Windows.Forms.PictureBox();
			this.pbBaidu = new System.Windows.Forms.PictureBox();
			this.pbGoogle = new System.Windows.Forms.PictureBox();
			this.pbUrl = new System.Windows.Forms.PictureBox();
			this.pbFile = new System.Windows.Forms.PictureBox();
			this.pbClose = new System.Windows.Forms.PictureBox();
			this.tb = new System.Windows.Forms.TextBox();
			this.lb = new System.Windows.Forms.ListBox();
			this.tt = new System.Windows.Forms.ToolTip(this.components);
			this.pnlTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlTop
			// 
			this.pnlTop.BackColor = System.Drawing.SystemColors.Control;
			this.pnlTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlTop.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.lblDt,
																				 this.pbWeather,
																				 this.pbDict,
																				 this.pbBaidu,
																				 this.pbGoogle,
																				 this.pbUrl,
																				 this.pbFile,
																				 this.pbClose});
			this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(594, 23);
			this.pnlTop.TabIndex = 2;
			// 
			// lblDt
			// 
			this.lblDt.BackColor = System.Drawing.SystemColors.Control;
			this.lblDt.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblDt.Location = new System.Drawing.Point(138, 0);
			this.lblDt.Name = "lblDt";
			this.lblDt.Size = new System.Drawing.Size(431, 21);
			this.lblDt.TabIndex = 12;
			this.lblDt.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pbWeather
			// 
			this.pbWeather.BackColor = System.Drawing.SystemColors.Control;
			this.pbWeather.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbWeather.Dock = System.Windows.Forms.DockStyle.Left;
			this.pbWeather.Image = ((System.Drawing.Image)(resources.GetObject("pbWeather.Image")));
			this.pbWeather.Location = new System.Drawing.Point(115, 0);
			this.pbWeather.Name = "pbWeather";
			this.pbWeather.Size = new System.Drawing.Size(23, 21);
			this.pbWeather.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbWeather.TabIndex = 11;
			this.pbWeather.TabStop = false;
			this.tt.SetToolTip(this.pbWeather, "Weather mode");
			this.pbWeather.Click += new System.EventHandler(this.pb_Click);
			// 
			// pbDict
			// 
			this.pbDict.BackColor = System.Drawing.SystemColors.Control;
			this.pbDict.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbDict.Dock = System.Windows.Forms.DockStyle.Left;
			this.pbDict.Image = ((System.Drawing.Image)(resources.GetObject("pbDict.Image")));
			this.pbDict.Location = new System.Drawing.Point(92, 0);
			this.pbDict.Name = "pbDict";
			this.pbDict.Size = new System.Drawing.Size(23, 21);
			this.pbDict.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbDict.TabIndex = 10;
			this.pbDict.TabStop = false;
			this.tt.SetToolTip(this.pbDict, "Dict mode");
			this.pbDict.Click += new System.EventHandler(this.pb_Click);
			// 
			// pbBaidu
			// 
			this.pbBaidu.BackColor = System.Drawing.SystemColors.Control;
			this.pbBaidu.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbBaidu.Dock = System.Windows.Forms.DockStyle.Left;
			this.pbBaidu.Image = ((System.Drawing.Image)(resources.GetObject("pbBaidu.Image")));
			this.pbBaidu.Location = new System.Drawing.Point(69, 0);
			this.pbBaidu.Name = "pbBaidu";
			this.pbBaidu.Size = new System.Drawing.Size(23, 21);
			this.pbBaidu.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbBaidu.TabIndex = 9;
			this.pbBaidu.TabStop = false;
			this.tt.SetToolTip(this.pbBaidu, "Baidu mode");
			this.pbBaidu.Click += new System.EventHandler(this.pb_Click);
			// 
			// pbGoogle
			// 
			this.pbGoogle.BackColor = System.Drawing.SystemColors.Control;
			this.pbGoogle.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbGoogle.Dock = System.Windows.Forms.DockStyle.Left;
			this.pbGoogle.Image = ((System.Drawing.Image)(resources.GetObject("pbGoogle.Image")));
			this.pbGoogle.Location = new System.Drawing.Point(46, 0);
			this.pbGoogle.Name = "pbGoogle";
			this.pbGoogle.Size = new System.Drawing.Size(23, 21);
			this.pbGoogle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbGoogle.TabIndex = 8;
			this.pbGoogle.TabStop = false;
			this.tt.SetToolTip(this.pbGoogle, "Google mode");
			this.pbGoogle.Click += new System.EventHandler(this.pb_Click);
			// 
			// pbUrl
			// 
			this.pbUrl.BackColor = System.Drawing.SystemColors.Control;
			this.pbUrl.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbUrl.Dock = System.Windows.Forms.DockStyle.Left;
			this.pbUrl.Image = ((System.Drawing.Image)(resources.GetObject("pbUrl.Image")));
			this.pbUrl.Location = new System.Drawing.Point(23, 0);
			this.pbUrl.Name = "pbUrl";
			this.pbUrl.Size = new System.Drawing.Size(23, 21);
			this.pbUrl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbUrl.TabIndex = 7;
			this.pbUrl.TabStop = false;
			this.tt.SetToolTip(this.pbUrl, "URL mode");
			this.pbUrl.Click += new System.EventHandler(this.pb_Click);
			// 
			// pbFile
			// 
			this.pbFile.BackColor = System.Drawing.SystemColors.Control;
			this.pbFile.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbFile.Dock = System.Windows.Forms.DockStyle.Left;
			this.pbFile.Image = ((System.Drawing.Image)(resources.GetObject("pbFile.Image")));
			this.pbFile.Location = new System.Drawing.Point(0, 0);
			this.pbFile.Name = "pbFile";
			this.pbFile.Size = new System.Drawing.Size(23, 21);
			this.pbFile.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbFile.TabIndex = 5;
			this.pbFile.TabStop = false;
			this.tt.SetToolTip(this.pbFile, "File mode");
			this.pbFile.Click += new System.EventHandler(this.pb_Click);
			// 
			// pbClose
			// 
			this.pbClose.BackColor = System.Drawing.SystemColors.Control;
			this.pbClose.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbClose.Dock = System.Windows.Forms.DockStyle.Right;
			this.pbClose.Image = ((System.Drawing.Image)(resources.GetObject("pbClose.Image")));
			this.pbClose.Location = new System.Drawing.Point(569, 0);
			this.pbClose.Name = "pbClose";
			this.pbClose.Size = new System.Drawing.Size(23, 21);
			this.pbClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbClose.TabIndex = 3;
			this.pbClose.TabStop = false;
			this.pbClose.Click += new System.EventHandler(this.pbClose_Click);
			// 
			// tb
			// 
			this.tb.BackColor = System.Drawing.SystemColors.Window;
			this.tb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tb.Dock = System.Windows.Forms.DockStyle.Top;
			this.tb.Location = new System.Drawing.Point(0, 23);
			this.tb.Name = "tb";
			this.tb.Size = new System.Drawing.Size(594, 21);
			this.tb.TabIndex = 3;
			this.tb.Text = "";
			this.tb.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tb_KeyDown);
			this.tb.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_KeyPress);
			this.tb.TextChanged += new System.EventHandler(this.tb_TextChanged);
			// 
			// lb
			// 
			this.lb.BackColor = System.Drawing.SystemColors.Window;
			this.lb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lb.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lb.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.lb.Enabled = false;
			this.lb.ItemHeight = 25;
			this.lb.Location = new System.Drawing.Point(0, 44);
			this.lb.Name = "lb";
			this.lb.Size = new System.Drawing.Size(594, 406);
			this.lb.TabIndex = 4;
			this.lb.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.lb_MeasureItem);
			this.lb.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lb_DrawItem);
			this.lb.SelectedIndexChanged += new System.EventHandler(this.lb_SelectedIndexChanged);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(594, 450);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lb,
																		  this.tb,
																		  this.pnlTop});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormMain";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FastOpen";
			this.Activated += new System.EventHandler(this.FormMain_Activated);
			this.Deactivate += new System.EventHandler(this.FormMain_Deactivate);
			this.pnlTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		//处理鼠标滚轮消息
		protected override void WndProc(ref Message m)
		{
			int rows;
			switch(m.Msg)
			{
				case WM_MOUSEWHEEL:
					// The high word of WParam is the signed wheel delta; the shift keeps only that
					// word. Example: one notch away from the user gives delta 120, 120/120 = 1,
					// negated to -1, moving the selection up one row.
					rows=-((((int)m.WParam | 0xFF00) >> 16) / 120);
					if(lb.Items.Count>0)
						lb.SelectedIndex=(lb.SelectedIndex+rows+lb.Items.Count) % lb.Items.Count;
					break;
			}
			base.WndProc(ref m);
		}
		
		//处理事件
		private void FormMain_Activated(object sender, EventArgs e)
		{
			// Chinese cultures get the weekday name before the "f" pattern (long date, short
			// time).
			DateTime dt=DateTime.Now;
			if(System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("zh-"))
				lblDt.Text=dt.ToString("dddd")+"  "+dt.ToString("f");
			else
				lblDt.Text=dt.ToString("f");
		}
		
		private void FormMain_Deactivate(object sender, EventArgs e)
		{
			// Losing focus dismisses the launcher just as Escape and the close button do.
			this.Close();
			FormHide.MainInstance=null;
		}
		
		private void pb_Click(object sender, EventArgs e)
		{
			if(sender==pbFile)
				EnterMode(Mode.FileMode);
			else if(sender==pbUrl)
				EnterMode(Mode.UrlMode);
			else if(sender==pbGoogle)
				EnterMode(Mode.GoogleMode);
			else if(sender==pbBaidu)
				EnterMode(Mode.BaiduMode);
			else if(sender==pbDict)
				EnterMode(Mode.DictMode);
			else if(sender==pbWeather)
				EnterMode(Mode.WeatherMode);
		}
		
		private void pbClose_Click(object sender, EventArgs e)
		{
			this.Close();
			FormHide.MainInstance=null;
		}
		
		/// <summary>
		/// Runs on every edit and is also called directly with null arguments after a stale file is
		/// removed; it ignores both arguments.
		/// </summary>
		private void tb_TextChanged(object sender, EventArgs e)
		{
			string text;
			text=tb.Text.Trim();
			// Saved before GetMode strips the prefix, so _text keeps it.
			_text=text;
			
			Mode mode;
			mode=GetMode(ref text);
			if(mode==Mode.FileMode)
				HandleFile(text);
			else if(mode==Mode.UrlMode)
				HandleUrl(text);
			else if(mode==Mode.GoogleMode)
				HandleGoogle(text);
			else if(mode==Mode.BaiduMode)
				HandleBaidu(text);
			else if(mode==Mode.DictMode)
				HandleDict(text);
			else if(mode==Mode.WeatherMode)
				HandleWeather(text);
		}
		
		#region Key操作
		//响应按键消息
		private void tb_KeyDown(object sender, KeyEventArgs e)
		{
			string text;
			text=tb.Text.Trim();
			
			Mode mode;
			mode=GetMode(ref text);
			
			if(e.KeyCode==Keys.Escape)
			{
				this.Close();
				FormHide.MainInstance=null;
				e.Handled=true;
			}
			#region Key操作
			else if(e.KeyCode==Keys.Down)
			{
				if(lb.Items.Count>0)
				{
					// In the web modes, -1 stands for the typed text itself, so Down past the last
					// row returns to it. File mode always keeps a row selected and wraps to the
					// first.
					if(mode==Mode.UrlMode || mode==Mode.GoogleMode || mode==Mode.BaiduMode || mode==Mode.DictMode || mode==Mode.WeatherMode)
					{
						if(lb.SelectedIndex<lb.Items.Count-1)
							lb.SelectedIndex+=1;
						else if(lb.SelectedIndex==lb.Items.Count-1)
							lb.SelectedIndex=-1;
					}
					else
					{
						if(lb.SelectedIndex<lb.Items.Count-1)
							lb.SelectedIndex+=1;
						else if(lb.SelectedIndex==lb.Items.Count-1)
							lb.SelectedIndex=0;
					}
				}
				e.Handled=true;
			}
			else if(e.KeyCode==Keys.Up)
			{
				if(lb.Items.Count>0)
				{
					if(mode==Mode.UrlMode || mode==Mode.GoogleMode || mode==Mode.BaiduMode || mode==Mode.DictMode || mode==Mode.WeatherMode)
					{
						// Up from row 0 goes to -1, the typed text, and from -1 to the last row;
						// this is the reverse of the Down cycle.
						if(lb.SelectedIndex>=0)
							lb.SelectedIndex-=1;
						else if(lb.SelectedIndex==-1)
							lb.SelectedIndex=lb.Items.Count-1;
					}
					else
					{
						if(lb.SelectedIndex>0)
							lb.SelectedIndex-=1;
						else if(lb.SelectedIndex==0)
							lb.SelectedIndex=lb.Items.Count-1;
					}
				}
				e.Handled=true;
			}
			else if(e.KeyCode==Keys.PageDown)
			{
				if(lb.Items.Count>0)
					lb.SelectedIndex=lb.Items.Count-1;
				e.Handled=true;
			}
			else if(e.KeyCode==Keys.PageUp)
			{
				if(lb.Items.Count>0)
					lb.SelectedIndex=0;
				e.Handled=true;
			}
			#endregion
			else if(e.KeyCode==Keys.Enter)
			{
				#region Open
				// File mode opens only a selected FileData; with no selection Enter is swallowed
				// and nothing happens.
				if(mode==Mode.FileMode && lb.SelectedIndex!=-1 && lb.SelectedItem is FileData)
				{
					FileData file=lb.SelectedItem as FileData;
					if(file.FileType==FileType.Inner)
					{
						// Inner entries are started by path and stored parameters without checking
						// that the file exists.
						ProcessStartInfo pi=new ProcessStartInfo(file.FilePath,file.FileParam);
						Process.Start(pi);
						
						file.VisitTime=DateTime.Now;
						file.VisitCount+=1;
						file.Hot+=1;
						FileBpl.Update(file);
						this.Close();
						FormHide.MainInstance=null;
					}
					else if(File.Exists(file.FilePath))
					{
						FileInfo fi=new FileInfo(file.FilePath);
						// Alt+Enter opens Explorer with the file selected, Shift+Enter copies the
						// full path, and a plain Enter opens the file with its own folder as
						// working directory. Each of these also updates the visit time, count and
						// Hot.
						if((e.KeyData & Keys.Alt)==Keys.Alt)
						{
							ProcessStartInfo pi=new ProcessStartInfo("explorer.exe","/e,/select,\""+fi.FullName+"\"");
							Process.Start(pi);
						}
						else if((e.KeyData & Keys.Shift)==Keys.Shift)
							Clipboard.SetDataObject(fi.FullName);
						else
						{
							ProcessStartInfo pi=new ProcessStartInfo(fi.FullName);
							pi.WorkingDirectory=fi.DirectoryName;
							Process.Start(pi);
						}
						
						file.VisitTime=DateTime.Now;
						file.VisitCount+=1;
						file.Hot+=1;
						FileBpl.Update(file);
						this.Close();
						FormHide.MainInstance=null;
					}
					else
					{
						// A listed file that no longer exists is removed from the store, and the
						// search is rerun so the list drops it.
						FileBpl.Delete(file.FilePath);
						tb_TextChanged(null,null);
						lb.Refresh();
					}
				}
				else if(mode==Mode.UrlMode)
				{
					// text is what follows the prefix and is not trimmed again, so "u: x" passes "
					// x".
					ProcessStartInfo pi=new ProcessStartInfo("iexplore.exe",text);
					Process.Start(pi);
					UrlBpl.Update(text,"");
					this.Close();
					FormHide.MainInstance=null;
				}
				else if(mode==Mode.GoogleMode)
				{
					// Google gets the UrlEncode default encoding, UTF-8. Baidu, Dict and Weather
					// below pass Encoding.Default, the system ANSI code page. In each case the
					// encoded text fills the format string from Config.
					ProcessStartInfo pi=new ProcessStartInfo("iexplore.exe",String.Format(Config.GoogleUrl,HttpUtility.UrlEncode(text)));
					Process.Start(pi);
					GoogleBpl.Update(text);
					this.Close();
					FormHide.MainInstance=null;
				}
				else if(mode==Mode.BaiduMode)
				{
					ProcessStartInfo pi=new ProcessStartInfo("iexplore.exe",String.Format(Config.BaiduUrl,HttpUtility.UrlEncode(text,System.Text.Encoding.Default)));
					Process.Start(pi);
					// Baidu searches are recorded through GoogleBpl, the same store HandleBaidu
					// lists from.
					GoogleBpl.Update(text);
					this.Close();
					FormHide.MainInstance=null;
				}
				else if(mode==Mode.DictMode)
				{
					ProcessStartInfo pi=new ProcessStartInfo("iexplore.exe",String.Format(Config.DictUrl,HttpUtility.UrlEncode(text,System.Text.Encoding.Default)));
					Process.Start(pi);
					DictBpl.Update(text);
					this.Close();
					FormHide.MainInstance=null;
				}
				else if(mode==Mode.WeatherMode)
				{
					ProcessStartInfo pi=new ProcessStartInfo("iexplore.exe",String.Format(Config.WeatherUrl,HttpUtility.UrlEncode(text,System.Text.Encoding.Default)));
					Process.Start(pi);
					WeatherBpl.Update(text);
					this.Close();
					FormHide.MainInstance=null;
				}
				#endregion
				e.Handled=true;
			}
		}
		
		//避免响应某些键
		private void tb_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter and Escape are fully handled in tb_KeyDown; dropping their characters here
			// keeps the text box from also acting on them.
			if(e.KeyChar==(char)Keys.Escape || e.KeyChar==(char)Keys.Enter)
				e.Handled=true;
		}
		#endregion
		
		#region lb
		private void lb_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			if(lb.Items[e.Index] is GoogleData || lb.Items[e.Index] is DictData || lb.Items[e.Index] is WeatherData)
				e.ItemHeight=13;
			else
				e.ItemHeight=25;
		}
		
		private void lb_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			bool showIcon=true;
			bool simple=false;
			string keyLine="";
			string valueLine="";
			Icon iconKey=null;
			Font font=e.Font;
			
			if(lb.Items[e.Index] is FileData)
			{
				FileData file=lb.Items[e.Index] as FileData;
				keyLine=file.FileName;
				valueLine=file.FilePath;
				if(Config.ShowIcon)
					iconKey=GetIcon(file.FilePath);
				// Bold marks anything visited since midnight at the start of yesterday: at 10:00
				// today that covers the last 34 hours.
				if(file.VisitTime>DateTime.Now.AddDays(-1).Date)
					font=new Font(font,FontStyle.Bold);
			}
			else if(lb.Items[e.Index] is UrlData)
			{
				UrlData url=lb.Items[e.Index] as UrlData;
				keyLine=url.Url;
				valueLine=url.Title;
				showIcon=false;
				if(url.VisitTime>DateTime.Now.AddDays(-1).Date)
					font=new Font(font,FontStyle.Bold);
			}
			else if(lb.Items[e.Index] is GoogleData)
			{
				GoogleData google=lb.Items[e.Index] as GoogleData;
				keyLine=google.Keyword;
				showIcon=false;
				simple=true;
				if(google.VisitTime>DateTime.Now.AddDays(-1).Date)
					font=new Font(font,FontStyle.Bold);
			}
			else if(lb.Items[e.Index] is DictData)
			{
				DictData dict=lb.Items[e.Index] as DictData;
				keyLine=dict.Word;
				showIcon=false;
				simple=true;
				if(dict.VisitTime>DateTime.Now.AddDays(-1).Date)
					font=new Font(font,FontStyle.Bold);
			}
			else if(lb.Items[e.Index] is WeatherData)
			{
				WeatherData weather=lb.Items[e.Index] as WeatherData;
				keyLine=weather.City;
				showIcon=false;
				simple=true;
				if(weather.VisitTime>DateTime.Now.AddDays(-1).Date)
					font=new Font(font,FontStyle.Bold);
			}
			
			if(lb.SelectedIndex==e.Index)
			{
				if(Config.ShowIcon && showIcon!=false)
				{
					if(iconKey!=null)
						e.Graphics.DrawIcon(iconKey,e.Bounds.Left,e.Bounds.Top+3);
					// With an icon, text starts 17 px right of the row edge to clear the 16 px
					// small icon.
					e.Graphics.DrawString(keyLine,font,Brushes.White,e.Bounds.Left+17,e.Bounds.Top,StringFormat.GenericDefault);
					if(!simple)
						e.Graphics.DrawString(valueLine,font,Brushes.LightGray,e.Bounds.Left+17,e.Bounds.Top+12,StringFormat.GenericDefault);
				}
				else
				{
					e.Graphics.DrawString(keyLine,font,Brushes.White,e.Bounds.Left,e.Bounds.Top,StringFormat.GenericDefault);
					if(!simple)
						e.Graphics.DrawString(valueLine,font,Brushes.LightGray,e.Bounds.Left,e.Bounds.Top+12,StringFormat.GenericDefault);
				}
			}
			else
			{
				if(Config.ShowIcon && showIcon!=false)
				{
					if(iconKey!=null)
						e.Graphics.DrawIcon(iconKey,e.Bounds.Left,e.Bounds.Top+3);
					e.Graphics.DrawString(keyLine,font,Brushes.Black,e.Bounds.Left+17,e.Bounds.Top,StringFormat.GenericDefault);
					if(!simple)
						e.Graphics.DrawString(valueLine,font,Brushes.DimGray,e.Bounds.Left+17,e.Bounds.Top+12,StringFormat.GenericDefault);
				}
				else
				{
					e.Graphics.DrawString(keyLine,font,Brushes.Black,e.Bounds.Left,e.Bounds.Top,StringFormat.GenericDefault);
					if(!simple)
						e.Graphics.DrawString(valueLine,font,Brushes.DimGray,e.Bounds.Left,e.Bounds.Top+12,StringFormat.GenericDefault);
				}
			}
			e.DrawFocusRectangle();
			// The bold font and the icon made for this row are released once it is drawn.
			if(font!=e.Font)
				font.Dispose();
			if(iconKey!=null)
				iconKey.Dispose();
		}

		private void lb_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The previously selected row, where the list still holds it, is repainted so its
			// highlight is removed; owner drawing does not clear it by itself.
			if(_lbIndex!=-1 && _lbIndex<lb.Items.Count)
				lb.Invalidate(lb.GetItemRectangle(_lbIndex));
			// _lbIndex is updated before the text box is touched, so the next change repaints the
			// right row.
			_lbIndex=lb.SelectedIndex;

			string text;
			text=_text;
			Mode mode;
			mode=GetMode(ref text);
			// File mode never rewrites the text box; only the web modes mirror the selection into
			// it.
			if(mode==Mode.UrlMode || mode==Mode.GoogleMode || mode==Mode.BaiduMode || mode==Mode.DictMode || mode==Mode.WeatherMode)
			{
				// Detaching TextChanged keeps the rewrite from re-running the search, which would
				// rebuild the list and lose the selection.
				tb.TextChanged-=new EventHandler(this.tb_TextChanged);
				if(lb.SelectedIndex!=-1)
				{
					if(lb.Items[lb.SelectedIndex] is UrlData)
					{
						UrlData url=lb.Items[lb.SelectedIndex] as UrlData;
						// _text.Substring(0,2) is the prefix; GetMode returns these modes only
						// when one is present, so _text has at least two characters. Selecting
						// past the prefix lets typing replace the suggestion.
						tb.Text=_text.Substring(0,2)+url.Url;
						tb.Select(2,tb.Text.Length-2);
					}
					else if(lb.Items[lb.SelectedIndex] is GoogleData)
					{
						GoogleData google=lb.Items[lb.SelectedIndex] as GoogleData;
						tb.Text=_text.Substring(0,2)+google.Keyword;
						tb.Select(2,tb.Text.Length-2);
					}
					else if(lb.Items[lb.SelectedIndex] is DictData)
					{
						DictData dict=lb.Items[lb.SelectedIndex] as DictData;
						tb.Text=_text.Substring(0,2)+dict.Word;
						tb.Select(2,tb.Text.Length-2);
					}
					else if(lb.Items[lb.SelectedIndex] is WeatherData)
					{
						WeatherData weather=lb.Items[lb.SelectedIndex] as WeatherData;
						tb.Text=_text.Substring(0,2)+weather.City;
						tb.Select(2,tb.Text.Length-2);
					}
				}
				else
				{
					// With no row selected, the box returns to what the user typed, caret at the
					// end.
					tb.Text=_text;
					tb.Select(tb.Text.Length,0);
				}
				tb.TextChanged+=new EventHandler(this.tb_TextChanged);
			}
		}
		#endregion
		
		public void EnterMode(Mode mode)
		{
			// When Config.Cached is false, the form is not shown; a tray balloon asks the user to
			// wait.
			if(Config.Cached)
			{
				this.Show();
				this.Activate();
				// Setting the prefix raises TextChanged, which fills the list for an empty query
				// in that mode; the caret then goes after the prefix.
				if(mode==Mode.FileMode)
					tb.Text="f:";
				else if(mode==Mode.UrlMode)
					tb.Text="u:";
				else if(mode==Mode.GoogleMode)
					tb.Text="g:";
				else if(mode==Mode.BaiduMode)
					tb.Text="b:";
				else if(mode==Mode.DictMode)
					tb.Text="d:";
				else if(mode==Mode.WeatherMode)
					tb.Text="w:";
				else
					tb.Text="";
				tb.Focus();
				tb.Select(2,0);
			}
			else
				FormHide.HideInstance.ni.ShowBalloon("Create index ...","Now FastOpen is creating index, please wait a moment, it will notify you when finished.",NotifyIconEx.NotifyInfoFlags.Info,10);
		}
		
		#region 保面逻辑
		private Icon GetIcon(string path)
		{
			SHFILEINFO shinfo=new SHFILEINFO();
			// The small shell icon is returned as a copy of the handle's icon, and the shell's
			// handle is destroyed; null when the shell gives no info.
			if(SHGetFileInfo(path,0,ref shinfo,100,SHGFI_ICON | SHGFI_SMALLICON)!=0)
			{
				Icon icon=(Icon)Icon.FromHandle(shinfo.hIcon).Clone();
				DestroyIcon(shinfo.hIcon);
				return icon;
			}
			return null;
		}
		
		private void HandleFile(string text)
		{
			ArrayList terms=new ArrayList();
			// Terms are split on single spaces and empties dropped, so "a  b" gives two terms.
			string[] items=text.Split(' ');
			foreach(string itm in items)
			{
				string item=itm.Trim();
				if(item.Length!=0)
					terms.Add(item);
			}
			lb.Items.Clear();
			foreach(FileData file in FileBpl.Search(terms,15))
				lb.Items.Add(file);
			// The first result is preselected so a plain Enter opens it; the web modes leave -1,
			// which stands for the typed text.
			if(lb.Items.Count>0)
				lb.SelectedIndex=0;
		}
		
		private void HandleUrl(string text)
		{
			lb.Items.Clear();
			foreach(UrlData url in UrlBpl.Search(text,15))
				lb.Items.Add(url);
		}
		
		private void HandleGoogle(string text)
		{
			lb.Items.Clear();
			foreach(GoogleData google in GoogleBpl.Search(text,30))
				lb.Items.Add(google);
		}
		
		private void HandleBaidu(string text)
		{
			// Baidu suggestions are listed from the same history as Google.
			HandleGoogle(text);
		}
		
		private void HandleDict(string text)
		{
			lb.Items.Clear();
			foreach(DictData dict in DictBpl.Search(text,30))
				lb.Items.Add(dict);
		}
		
		private void HandleWeather(string text)
		{
			lb.Items.Clear();
			foreach(WeatherData weather in WeatherBpl.Search(text,30))
				lb.Items.Add(weather);
		}
		
		private Mode GetMode(ref string text)
		{
			// Prefixes are one letter of either case plus a colon, and the two characters are
			// removed from text. Text without a prefix is file mode and is used whole. "F:\docs"
			// is read as the file prefix followed by "\docs".
			if(text.StartsWith("f:") || text.StartsWith("F:"))
			{
				text=text.Substring(2);
				return Mode.FileMode;
			}
			else if(text.StartsWith("u:") || text.StartsWith("U:"))
			{
				text=text.Substring(2);
				return Mode.UrlMode;
			}
			else if(text.StartsWith("g:") || text.StartsWith("G:"))
			{
				text=text.Substring(2);
				return Mode.GoogleMode;
			}
			else if(text.StartsWith("b:") || text.StartsWith("B:"))
			{
				text=text.Substring(2);
				return Mode.BaiduMode;
			}
			else if(text.StartsWith("d:") || text.StartsWith("D:"))
			{
				text=text.Substring(2);
				return Mode.DictMode;
			}
			else if(text.StartsWith("w:") || text.StartsWith("W:"))
			{
				text=text.Substring(2);
				return Mode.WeatherMode;
			}
			else
				return Mode.FileMode;
		}
		#endregion
	}
	
}
