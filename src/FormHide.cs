using System;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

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
		#endregion

		[STAThread]
		static void Main()
		{
			HideInstance = new FormHide();
			Application.Run(HideInstance);
		}

		public FormHide()
		{
			ContextMenu menu = new ContextMenu();
			menu.MenuItems.Add("Exit", new EventHandler(miExit_Click));
			ni = new NotifyIconEx(SystemIcons.Application, "FastOpen", menu);
			ni.Visible = true;
			// The index thread reports back through BeginInvoke, which needs the handle.
			CreateHandle();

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

		private void miExit_Click(object sender, EventArgs e)
		{
			ni.Visible = false;
			Application.Exit();
		}
	}
}
