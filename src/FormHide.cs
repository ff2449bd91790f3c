using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace FastOpen
{
	/// <summary>
	/// The program's start and the hidden owner of the tray icon; the form itself never shows.
	/// </summary>
	public class FormHide : Form
	{
		#region Define
		[DllImport("Shell32.dll")]
		public static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, bool fCreate);
		[DllImport("user32.dll")]
		public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);
		[DllImport("user32.dll")]
		public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
		public const int WM_HOTKEY = 0x0312;
		public enum CSIDL
		{
			CSIDL_PROGRAMS = 0x0002,
			CSIDL_STARTUP = 0x0007,
			CSIDL_DESKTOPDIRECTORY = 0x0010,
			CSIDL_COMMON_PROGRAMS = 0x0017,
			CSIDL_COMMON_STARTUP = 0x0018,
			CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019,
			CSIDL_COMMON_ADMINTOOLS = 0x002f,
			CSIDL_ADMINTOOLS = 0x0030,
		}
		#endregion
		#region Field
		public static FormHide HideInstance;
		/// <summary>
		/// The open FormMain, or null; FormMain sets it to null when it closes.
		/// </summary>
		public static FormMain MainInstance;
		public NotifyIconEx ni;
		/// <summary>
		/// The mode each hotkey opens, by its id less one: the display hotkey, then one per mode.
		/// </summary>
		private static readonly Mode[] HotkeyModes = { Mode.FileMode, Mode.FileMode, Mode.UrlMode, Mode.GoogleMode, Mode.BaiduMode, Mode.DictMode, Mode.WeatherMode };
		#endregion

		[STAThread]
		static void Main()
		{
			// The settings file and the database are opened by relative names; started at logon the
			// working folder is another one.
			Directory.SetCurrentDirectory(Application.StartupPath);
			HideInstance = new FormHide();
			Application.Run(HideInstance);
		}

		public FormHide()
		{
			ContextMenu menu = new ContextMenu();
			menu.MenuItems.Add("Config...", new EventHandler(miConfig_Click));
			menu.MenuItems.Add("Hotkey...", new EventHandler(miHotkey_Click));
			menu.MenuItems.Add("Add file...", new EventHandler(miAddFile_Click));
			menu.MenuItems.Add("Auto start", new EventHandler(miAutoStart_Click)).Checked = Config.AutoStart;
			menu.MenuItems.Add("Exit", new EventHandler(miExit_Click));
			ni = new NotifyIconEx(SystemIcons.Application, "FastOpen", menu);
			ni.Visible = true;
			// The index thread reports back through BeginInvoke, which needs the handle.
			CreateHandle();
			RegisterHotkeys();

			UpdateHot();
			if (Config.Cached)
				FileBpl.StartWatch();
			else
				StartCreateIndex();
		}

		protected override void SetVisibleCore(bool value)
		{
			base.SetVisibleCore(false);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_HOTKEY)
			{
				UpdateHot();
				if (MainInstance == null)
					MainInstance = new FormMain();
				MainInstance.EnterMode(HotkeyModes[(int)m.WParam - 1]);
			}
			base.WndProc(ref m);
		}

		private void RegisterHotkeys()
		{
			string[] hotkeys = { Config.Hotkey, Config.FileHotkey, Config.UrlHotkey, Config.GoogleHotkey, Config.BaiduHotkey, Config.DictHotkey, Config.WeatherHotkey };
			for (int i = 0; i < hotkeys.Length; i++)
			{
				KeyModifiers modifiers;
				Keys key;
				if (ParseHotkey(hotkeys[i], out modifiers, out key))
					RegisterHotKey(Handle, i + 1, modifiers, key);
			}
		}

		private void UnregisterHotkeys()
		{
			for (int i = 0; i < HotkeyModes.Length; i++)
				UnregisterHotKey(Handle, i + 1);
		}

		/// <summary>
		/// Reads FormHotkey's form, such as "Ctrl + Shift + Alt + Win + K" or "F5": the modifier
		/// words, then F1-F24, a letter or a digit. False where no key is given, as in "".
		/// </summary>
		public static bool ParseHotkey(string text, out KeyModifiers modifiers, out Keys key)
		{
			modifiers = KeyModifiers.None;
			key = Keys.None;
			foreach (string part in text.Split('+'))
			{
				string word = part.Trim();
				int n;
				if (word == "Ctrl")
					modifiers |= KeyModifiers.Control;
				else if (word == "Shift")
					modifiers |= KeyModifiers.Shift;
				else if (word == "Alt")
					modifiers |= KeyModifiers.Alt;
				else if (word == "Win")
					modifiers |= KeyModifiers.Windows;
				else if (word.StartsWith("F") && int.TryParse(word.Substring(1), out n) && n >= 1 && n <= 24)
					key = Keys.F1 + n - 1;
				else if (word.Length == 1 && ((word[0] >= 'A' && word[0] <= 'Z') || (word[0] >= '0' && word[0] <= '9')))
					key = (Keys)word[0];
			}
			return key != Keys.None;
		}

		/// <summary>
		/// Once a day every table's Hot is halved.
		/// </summary>
		private void UpdateHot()
		{
			if (Config.UpdateDate < DateTime.Today)
			{
				FileBpl.UpdateHot();
				UrlBpl.UpdateHot();
				GoogleBpl.UpdateHot();
				DictBpl.UpdateHot();
				WeatherBpl.UpdateHot();
				Config.UpdateDate = DateTime.Today;
			}
		}

		private void StartCreateIndex()
		{
			Thread thread = new Thread(new ThreadStart(CreateIndex));
			thread.IsBackground = true;
			thread.Start();
		}

		private void CreateIndex()
		{
			FileBpl.CreateIndex(Config.DirMap);
			Config.Cached = true;
			BeginInvoke(new MethodInvoker(IndexCreated));
		}

		private void IndexCreated()
		{
			ni.ShowBalloon("Index created", "FastOpen has finished creating index, press the hotkey to use it.", NotifyIconEx.NotifyInfoFlags.Info, 10);
			FileBpl.StartWatch();
		}

		/// <summary>
		/// Writes Config.AutoStart and the program's value under the Run key, or deletes it.
		/// </summary>
		public static void SetAutoStart(bool autoStart)
		{
			Config.AutoStart = autoStart;
			using (RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
			{
				if (autoStart)
					run.SetValue("FastOpen", Application.ExecutablePath);
				else
					run.DeleteValue("FastOpen", false);
			}
		}

		private void miConfig_Click(object sender, EventArgs e)
		{
			FormConfig form = new FormConfig();
			form.lbl.Text = "Separate the extensions, and the folders, with commas, such as: exe, doc, txt.";
			if (form.ShowDialog() == DialogResult.OK)
			{
				Config.IncludeExt = form.tbIncludeExt.Text;
				Config.IncludeDir = form.tbIncludeDir.Text;
				Config.ShowIcon = form.chbShowIcon.Checked;
				StartCreateIndex();
			}
		}

		private void miAddFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
				FileBpl.Insert(dialog.FileName, FileType.Manual);
		}

		private void miAutoStart_Click(object sender, EventArgs e)
		{
			SetAutoStart(!Config.AutoStart);
			(sender as MenuItem).Checked = Config.AutoStart;
		}

		private void miHotkey_Click(object sender, EventArgs e)
		{
			FormHotkey form = new FormHotkey();
			if (form.ShowDialog() == DialogResult.OK)
			{
				Config.Hotkey = form.tbHotkey.Text;
				Config.FileHotkey = form.tbFileHotkey.Text;
				Config.UrlHotkey = form.tbUrlHotkey.Text;
				Config.GoogleHotkey = form.tbGoogleHotkey.Text;
				Config.BaiduHotkey = form.tbBaiduHotkey.Text;
				Config.DictHotkey = form.tbDictHotkey.Text;
				Config.WeatherHotkey = form.tbWeatherHotkey.Text;
				UnregisterHotkeys();
				RegisterHotkeys();
			}
		}

		private void miExit_Click(object sender, EventArgs e)
		{
			UnregisterHotkeys();
			ni.Visible = false;
			Application.Exit();
		}
	}
}
