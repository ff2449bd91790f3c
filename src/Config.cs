/*
 * Holds the program's settings as static, lazily loaded properties backed by the appSettings
 * section of the application configuration. Each getter reads its key on first use and keeps the
 * parsed value in a private static field, where null means not yet loaded. Each setter edits the
 * matching add element in FastOpen.exe.config on disk and then stores the new value in that field,
 * which later reads return. DirMap combines IncludeExt and IncludeDir with the shell's program,
 * desktop, admin-tools and startup folders into one folder-to-extensions map, and that map is
 * rebuilt after either of those two settings is set. GetInitPaths lists the local disks other than
 * the system drive.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Xml;
using System.Collections;
using System.Configuration;
using System.Management;

namespace FastOpen
{
	public class Config
	{
		#region 配置参数
        /// <summary>
        /// Each field caches one setting and stays null until its getter first runs. The bool and
        /// DateTime settings are kept in object fields so that null can still mean "not loaded
        /// yet".
        /// </summary>
        private static string _connStr		        = null;
        private static object _cached		        = null;
        private static string _includeExt			= null;
        private static string _includeDir			= null;
        /// <summary>
        /// Maps a folder path to a Hashtable of extensions. DirMap builds it, and the IncludeExt
        /// and IncludeDir setters reset it to null.
        /// </summary>
        private static Hashtable _dirMap			= null;
        private static string _hotkey			    = null;
        private static string _fileHotkey			= null;
        private static string _urlHotkey			= null;
        private static string _googleHotkey			= null;
        private static string _baiduHotkey			= null;
        private static string _dictHotkey			= null;
        private static string _weatherHotkey		= null;
        private static object _autoStart			= null;
        private static object _showIcon				= null;
        private static string _googleUrl			= null;
        private static string _baiduUrl				= null;
        private static string _dictUrl				= null;
        private static string _weatherUrl			= null;
        private static object _updateDate			= null;

        /// <summary>
        /// 获取 连接字符串
        /// </summary>
        public static string ConnStr
        {
            get
            {
                // If the ConnStr key is absent, Get returns null and the field stays null, so
                // every read asks AppSettings again and gets null.
                if (_connStr == null)
                    _connStr = ConfigurationSettings.AppSettings.Get("ConnStr");

                return _connStr;
            }
        }

        /// <summary>
        /// 获取或者设置 是否缓存
        /// </summary>
        public static bool Cached
        {
            get
            {
                // bool.Parse accepts True or False in any letter case, with surrounding spaces.
                // Any other value, or a missing key, throws, and the field stays null, so the next
                // read tries again.
                if (_cached == null)
                    _cached = bool.Parse(ConfigurationSettings.AppSettings.Get("Cached"));

                return Convert.ToBoolean(_cached);
            }
            set
            {
                // The file is opened by a relative name, so it resolves against the current
                // working directory, which Main sets to the executable's folder.
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                // The XPath picks the add element whose key attribute is Cached. The setter edits
                // that element and never creates one, so it must already exist in the file.
                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"Cached\"]") as XmlElement;
                // bool.ToString writes True or False, which the getter's bool.Parse reads back.
                elem.SetAttribute("value", value.ToString());
                doc.Save("FastOpen.exe.config");

                // This runs only after the save succeeds, so a failed load or save leaves the
                // in-memory value unchanged. AppSettings is not reread, so this field is what
                // carries the new value to later reads.
                _cached = value;
            }
        }

        /// <summary>
        /// 获取或者设置 包含扩展名
        /// </summary>
        public static string IncludeExt
        {
            get
            {
                if (_includeExt == null)
                    _includeExt = ConfigurationSettings.AppSettings.Get("IncludeExt");

                return _includeExt;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"IncludeExt\"]") as XmlElement;
                elem.SetAttribute("value", value);
                doc.Save("FastOpen.exe.config");

                _includeExt = value;

                // Clearing _dirMap makes the next DirMap read rebuild the map from the new
                // extension list. The old Hashtable is not touched, so a caller still holding it
                // keeps seeing the old folders and extensions.
                _dirMap = null;
            }
        }

        /// <summary>
        /// 获取或者设置 包含目录
        /// </summary>
        public static string IncludeDir
        {
            get
            {
                if (_includeDir == null)
                    _includeDir = ConfigurationSettings.AppSettings.Get("IncludeDir");

                return _includeDir;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"IncludeDir\"]") as XmlElement;
                elem.SetAttribute("value", value);
                doc.Save("FastOpen.exe.config");

                _includeDir = value;

                // Same reset as in IncludeExt: DirMap rebuilds from the new folder list on its
                // next read.
                _dirMap = null;
            }
        }

        /// <summary>
        /// 获取 文件夹到扩展名Hash的映射
        /// </summary>
        public static Hashtable DirMap
        {
            get
            {
                // The map is built once and the same Hashtable is returned until IncludeExt or
                // IncludeDir is set. Its values are Hashtables used as sets: the keys are
                // extensions with a leading dot and the values are null.
                if (_dirMap == null)
                {
                    Hashtable extMap = new Hashtable();
                    // Example: IncludeExt "txt, .doc,,exe" splits into "txt", " .doc", "" and
                    // "exe". After trimming, the empty piece is skipped and the rest become .txt,
                    // .doc and .exe. A null IncludeExt makes Split throw, so the key must be
                    // present.
                    string[] extStrs = IncludeExt.Split(',');
                    foreach (string s in extStrs)
                    {
                        string ss = s.Trim();
                        if (ss.Length > 0)
                        {
                            // Only the dot is added and letter case is kept. The default Hashtable
                            // compares strings exactly, so .TXT and .txt are separate keys.
                            if (!ss.StartsWith(".")) ss = "." + ss;

                            // Listing the same extension twice, such as "txt,.txt", keeps one
                            // key.
                            extMap[ss] = null;
                        }
                    }

                    // From this point _dirMap is non-null. A folder listed twice is added once.
                    _dirMap = new Hashtable();
                    // Every folder from IncludeDir shares the one extMap instance built above, so
                    // all of them accept the same extensions. A null IncludeDir makes Split throw.
                    string[] dirStrs = IncludeDir.Split(',');
                    foreach (string s in dirStrs)
                    {
                        string ss = s.Trim();
                        // Folders are compared as exact strings after trimming. So C:\Docs and
                        // c:\docs, or a path with and without a trailing backslash, become
                        // separate keys.
                        if (ss.Length > 0 && !_dirMap.Contains(ss))
                            _dirMap.Add(ss, extMap);
                    }

                    // 不允许修改以下默认的目录
                    extMap = new Hashtable();
                    // The eight shell folders below share this separate set, which holds only
                    // .lnk. They never receive the user's extension list.
                    extMap.Add(".lnk", null);

                    // One 260-character buffer is reused for every shell call. A folder is added
                    // only when its call returns true, so a folder the call cannot resolve is
                    // skipped.
                    StringBuilder folderPath = new StringBuilder(260);
                    // 所有用户的程序
                    if (FormHide.SHGetSpecialFolderPath(IntPtr.Zero, folderPath, (int)FormHide.CSIDL.CSIDL_COMMON_PROGRAMS, false) && !_dirMap.Contains(folderPath.ToString()))
                        _dirMap.Add(folderPath.ToString(), extMap);
                    // 程序
                    if (FormHide.SHGetSpecialFolderPath(IntPtr.Zero, folderPath, (int)FormHide.CSIDL.CSIDL_PROGRAMS, false) && !_dirMap.Contains(folderPath.ToString()))
                        _dirMap.Add(folderPath.ToString(), extMap);
                    // 所有用户的桌面
                    if (FormHide.SHGetSpecialFolderPath(IntPtr.Zero, folderPath, (int)FormHide.CSIDL.CSIDL_COMMON_DESKTOPDIRECTORY, false) && !_dirMap.Contains(folderPath.ToString()))
                        _dirMap.Add(folderPath.ToString(), extMap);
                    // 桌面
                    if (FormHide.SHGetSpecialFolderPath(IntPtr.Zero, folderPath, (int)FormHide.CSIDL.CSIDL_DESKTOPDIRECTORY, false) && !_dirMap.Contains(folderPath.ToString()))
                        _dirMap.Add(folderPath.ToString(), extMap);
                    // 管理工具
                    if (FormHide.SHGetSpecialFolderPath(IntPtr.Zero, folderPath, (int)FormHide.CSIDL.CSIDL_COMMON_ADMINTOOLS, false) && !_dirMap.Contains(folderPath.ToString()))
                        _dirMap.Add(folderPath.ToString(), extMap);
                    // A special folder that is already in the map, such as one listed in
                    // IncludeDir, keeps the extension set it was first added with.
                    if (FormHide.SHGetSpecialFolderPath(IntPtr.Zero, folderPath, (int)FormHide.CSIDL.CSIDL_ADMINTOOLS, false) && !_dirMap.Contains(folderPath.ToString()))
                        _dirMap.Add(folderPath.ToString(), extMap);
                    // 启动
                    if (FormHide.SHGetSpecialFolderPath(IntPtr.Zero, folderPath, (int)FormHide.CSIDL.CSIDL_COMMON_STARTUP, false) && !_dirMap.Contains(folderPath.ToString()))
                        _dirMap.Add(folderPath.ToString(), extMap);
                    // The per-user startup folder is the last one considered. After it the map is
                    // complete and stays cached in _dirMap.
                    if (FormHide.SHGetSpecialFolderPath(IntPtr.Zero, folderPath, (int)FormHide.CSIDL.CSIDL_STARTUP, false) && !_dirMap.Contains(folderPath.ToString()))
                        _dirMap.Add(folderPath.ToString(), extMap);
                }
                // Callers get the cached Hashtable itself, so any change they make to it persists
                // until the next rebuild.
                return _dirMap;
            }
        }

        /// <summary>
        /// 获取或者设置 快键键
        /// </summary>
        public static string Hotkey
        {
            get
            {
                // The hotkey text is returned exactly as stored. This class neither parses it nor
                // checks it against the other hotkeys.
                if (_hotkey == null)
                    _hotkey = ConfigurationSettings.AppSettings.Get("Hotkey");

                return _hotkey;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                // As with the other setters, the add element for this key must already exist. The
                // string is written as given, and later reads return it from _hotkey.
                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"Hotkey\"]") as XmlElement;
                elem.SetAttribute("value", value);
                doc.Save("FastOpen.exe.config");

                _hotkey = value;
            }
        }

        /// <summary>
        /// 获取或者设置 文件搜索快键键
        /// </summary>
        public static string FileHotkey
        {
            get
            {
                // Read once per run. While _fileHotkey holds a value, a hand edit of the file is
                // not seen by this getter.
                if (_fileHotkey == null)
                    _fileHotkey = ConfigurationSettings.AppSettings.Get("FileHotkey");

                return _fileHotkey;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"FileHotkey\"]") as XmlElement;
                elem.SetAttribute("value", value);
                // Each save rewrites the whole configuration file, so every change costs a full
                // load and save of FastOpen.exe.config.
                doc.Save("FastOpen.exe.config");

                _fileHotkey = value;
            }
        }

        /// <summary>
        /// 获取或者设置 网址收藏快键键
        /// </summary>
        public static string UrlHotkey
        {
            get
            {
                // If the key is missing, Get returns null and the field stays null, so each read
                // asks AppSettings again.
                if (_urlHotkey == null)
                    _urlHotkey = ConfigurationSettings.AppSettings.Get("UrlHotkey");

                return _urlHotkey;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"UrlHotkey\"]") as XmlElement;
                elem.SetAttribute("value", value);
                doc.Save("FastOpen.exe.config");

                // Because the field is set directly, the new value is visible at once in this
                // process without restarting.
                _urlHotkey = value;
            }
        }

        /// <summary>
        /// 获取或者设置 Google搜索快键键
        /// </summary>
        public static string GoogleHotkey
        {
            get
            {
                // The hotkey settings from here to WeatherHotkey follow the same pattern: load
                // once, return the raw string.
                if (_googleHotkey == null)
                    _googleHotkey = ConfigurationSettings.AppSettings.Get("GoogleHotkey");

                return _googleHotkey;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"GoogleHotkey\"]") as XmlElement;
                elem.SetAttribute("value", value);
                // Only this key's element changes. The other cached settings in this class keep
                // their in-memory values.
                doc.Save("FastOpen.exe.config");

                _googleHotkey = value;
            }
        }

        /// <summary>
        /// 获取或者设置 百度搜索快键键
        /// </summary>
        public static string BaiduHotkey
        {
            get
            {
                if (_baiduHotkey == null)
                    _baiduHotkey = ConfigurationSettings.AppSettings.Get("BaiduHotkey");

                return _baiduHotkey;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"BaiduHotkey\"]") as XmlElement;
                elem.SetAttribute("value", value);
                // The path is relative, so the file written is the one in the current working
                // directory at the time of the call.
                doc.Save("FastOpen.exe.config");

                _baiduHotkey = value;
            }
        }

        /// <summary>
        /// 获取或者设置 查字典快键键
        /// </summary>
        public static string DictHotkey
        {
            get
            {
                if (_dictHotkey == null)
                    _dictHotkey = ConfigurationSettings.AppSettings.Get("DictHotkey");

                return _dictHotkey;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"DictHotkey\"]") as XmlElement;
                elem.SetAttribute("value", value);
                // If the save throws, the exception propagates and _dictHotkey keeps its previous
                // value.
                doc.Save("FastOpen.exe.config");

                _dictHotkey = value;
            }
        }

        /// <summary>
        /// 获取或者设置 查天气快键键
        /// </summary>
        public static string WeatherHotkey
        {
            get
            {
                if (_weatherHotkey == null)
                    _weatherHotkey = ConfigurationSettings.AppSettings.Get("WeatherHotkey");

                return _weatherHotkey;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"WeatherHotkey\"]") as XmlElement;
                elem.SetAttribute("value", value);
                doc.Save("FastOpen.exe.config");

                // The stored string can be empty. Only null makes the getter read AppSettings
                // again.
                _weatherHotkey = value;
            }
        }

        /// <summary>
        /// 获取或者设置 开机自启动
        /// </summary>
        public static bool AutoStart
        {
            get
            {
                // Parsed the same way as Cached: True or False in any case, and anything else
                // throws.
                if (_autoStart == null)
                    _autoStart = bool.Parse(ConfigurationSettings.AppSettings.Get("AutoStart"));

                return Convert.ToBoolean(_autoStart);
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"AutoStart\"]") as XmlElement;
                // Written as True or False so that bool.Parse can read it after a restart.
                elem.SetAttribute("value", value.ToString());
                doc.Save("FastOpen.exe.config");

                _autoStart = value;
            }
        }

        /// <summary>
        /// 获取或者设置 显示状态提示栏图标
        /// </summary>
        public static bool ShowIcon
        {
            get
            {
                // Convert.ToBoolean unboxes the cached object; after the first read it never
                // touches AppSettings again.
                if (_showIcon == null)
                    _showIcon = bool.Parse(ConfigurationSettings.AppSettings.Get("ShowIcon"));

                return Convert.ToBoolean(_showIcon);
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"ShowIcon\"]") as XmlElement;
                elem.SetAttribute("value", value.ToString());
                doc.Save("FastOpen.exe.config");

                // Stores the boxed bool, so the field is non-null from here on even if it was
                // never read.
                _showIcon = value;
            }
        }

        /// <summary>
        /// 获取或者设置 谷哥搜索URL
        /// </summary>
        public static string GoogleUrl
        {
            get
            {
                // The URL is returned as stored. This class adds no query text and does no
                // escaping.
                if (_googleUrl == null)
                    _googleUrl = ConfigurationSettings.AppSettings.Get("GoogleUrl");

                return _googleUrl;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"GoogleUrl\"]") as XmlElement;
                // SetAttribute takes the raw string, and the XML writer escapes characters such as
                // & when the file is saved.
                elem.SetAttribute("value", value);
                doc.Save("FastOpen.exe.config");

                _googleUrl = value;
            }
        }

        /// <summary>
        /// 获取或者设置 百度搜索URL
        /// </summary>
        public static string BaiduUrl
        {
            get
            {
                // Same lazy read as GoogleUrl; an absent key yields null on every call.
                if (_baiduUrl == null)
                    _baiduUrl = ConfigurationSettings.AppSettings.Get("BaiduUrl");

                return _baiduUrl;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"BaiduUrl\"]") as XmlElement;
                elem.SetAttribute("value", value);
                doc.Save("FastOpen.exe.config");

                _baiduUrl = value;
            }
        }

        /// <summary>
        /// 获取或者设置 查字典URL
        /// </summary>
        public static string DictUrl
        {
            get
            {
                // The returned string is the cached field, so every caller sees the same value
                // until the setter replaces it.
                if (_dictUrl == null)
                    _dictUrl = ConfigurationSettings.AppSettings.Get("DictUrl");

                return _dictUrl;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"DictUrl\"]") as XmlElement;
                elem.SetAttribute("value", value);
                doc.Save("FastOpen.exe.config");

                _dictUrl = value;
            }
        }

        /// <summary>
        /// 获取或者设置 查天气URL
        /// </summary>
        public static string WeatherUrl
        {
            get
            {
                // Same lazy read as the other URL settings.
                if (_weatherUrl == null)
                    _weatherUrl = ConfigurationSettings.AppSettings.Get("WeatherUrl");

                return _weatherUrl;
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"WeatherUrl\"]") as XmlElement;
                // Only the value attribute changes; the element's key and position in the file
                // stay as they were.
                elem.SetAttribute("value", value);
                doc.Save("FastOpen.exe.config");

                _weatherUrl = value;
            }
        }

        /// <summary>
        /// 获取或者设置 更新时间
        /// </summary>
        public static DateTime UpdateDate
        {
            get
            {
                // DateTime.Parse reads the value with the current culture, the same culture
                // ToShortDateString uses when writing. A value written under one culture may fail
                // to parse, or parse with day and month swapped, under another.
                if (_updateDate == null)
                    _updateDate = DateTime.Parse(ConfigurationSettings.AppSettings.Get("UpdateDate"));

                return Convert.ToDateTime(_updateDate);
            }
            set
            {
                XmlDocument doc = new XmlDocument();
                doc.Load("FastOpen.exe.config");

                XmlElement elem = doc.SelectSingleNode("/configuration/appSettings/add[@key=\"UpdateDate\"]") as XmlElement;
                // Only the date part reaches the file, so after a restart the time of day reads as
                // midnight. The field set below keeps the full value for the rest of this run.
                elem.SetAttribute("value", value.ToShortDateString());
                doc.Save("FastOpen.exe.config");

                _updateDate = value;
            }
        }

        #endregion

        #region 初始参数

        /// <summary>
        /// 获取初始全盘路径, 路径之间加 逗号, 分割开
        /// </summary>
        /// <returns></returns>
        public static string GetInitPaths()
        {
            // Example: a system directory of C:\Windows\system32 gives the root C:\, and ToLower
            // makes it c:\. That is the form each disk name is turned into below.
            string sys = Path.GetPathRoot(Environment.SystemDirectory).ToLower();

            // In Win32_LogicalDisk, DriveType 3 means a local disk, so removable, network and
            // optical drives are left out.
            SelectQuery query = new SelectQuery("select Name from Win32_LogicalDisk where DriveType = 3");

            ManagementObjectSearcher info = new ManagementObjectSearcher(query);
            
            string paths = string.Empty;
            
            ManagementObjectCollection disks = info.Get();
            foreach(ManagementObject disk in disks)
            {
                // A disk Name such as D: becomes d:\, so it can be compared with the lower-cased
                // system root.
                string dir = disk["name"].ToString().ToLower() + "\\";
                if (dir != sys)
                {
                    // Example: disks C:, D: and E: with the system on C: give "d:\,e:\". With only
                    // the system disk, the result is an empty string.
                    if (paths.Length > 0) paths += ",";

                    paths += dir;
                }
                // Each disk object is disposed inside the loop, and the collection and searcher
                // are disposed after it.
                disk.Dispose();
            }
            disks.Dispose();
            info.Dispose();

            return paths;
        }

        #endregion
    }
}
