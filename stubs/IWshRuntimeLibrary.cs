// Stand-in for the Windows Script Host's COM library (IWshRuntimeLibrary): only the members
// FastOpen calls. WshShell.CreateShortcut reads a .lnk file as MS-SHLLINK lays it out (header,
// LinkTargetIDList, LinkInfo), and WshShortcut.TargetPath is LinkInfo's LocalBasePath joined to
// its CommonPathSuffix, or empty where the link holds no local path.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
	public class WshShell
	{
		public object CreateShortcut(string path)
		{
			return new WshShortcut(path);
		}
	}

	public class WshShortcut
	{
		private const int HasLinkTargetIDList = 0x1;
		private const int HasLinkInfo = 0x2;
		private const int VolumeIDAndLocalBasePath = 0x1;
		private string _targetPath = "";

		public WshShortcut(string path)
		{
			byte[] data = File.ReadAllBytes(path);
			int flags = BitConverter.ToInt32(data, 0x14);
			int offset = BitConverter.ToInt32(data, 0);
			if ((flags & HasLinkTargetIDList) != 0)
				offset += 2 + BitConverter.ToUInt16(data, offset);
			if ((flags & HasLinkInfo) == 0)
				return;
			int linkInfoFlags = BitConverter.ToInt32(data, offset + 8);
			if ((linkInfoFlags & VolumeIDAndLocalBasePath) == 0)
				return;
			string basePath = ReadString(data, offset + BitConverter.ToInt32(data, offset + 16));
			string suffix = ReadString(data, offset + BitConverter.ToInt32(data, offset + 24));
			_targetPath = basePath + suffix;
		}

		public string TargetPath
		{
			get { return _targetPath; }
		}

		/// <summary>
		/// A NULL-terminated string in the system's code page.
		/// </summary>
		private static string ReadString(byte[] data, int start)
		{
			int end = Array.IndexOf(data, (byte)0, start);
			return Encoding.Default.GetString(data, start, end - start);
		}
	}
}
