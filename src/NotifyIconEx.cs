using System;
using System.Drawing;
using System.Windows.Forms;

namespace FastOpen
{
	/// <summary>
	/// The tray icon, over WinForms' NotifyIcon, with a balloon whose timeout is given in seconds.
	/// </summary>
	public class NotifyIconEx
	{
		/// <summary>
		/// Numbered as ToolTipIcon.
		/// </summary>
		public enum NotifyInfoFlags
		{
			None = 0,
			Info,
			Warning,
			Error,
		}

		private NotifyIcon _icon = new NotifyIcon();

		public NotifyIconEx(Icon icon, string text, ContextMenu menu)
		{
			_icon.Icon = icon;
			_icon.Text = text;
			_icon.ContextMenu = menu;
		}

		public bool Visible
		{
			get
			{
				return _icon.Visible;
			}
			set
			{
				_icon.Visible = value;
			}
		}

		public void ShowBalloon(string title, string text, NotifyInfoFlags type, int timeoutInSeconds)
		{
			_icon.ShowBalloonTip(timeoutInSeconds * 1000, title, text, (ToolTipIcon)type);
		}
	}
}
