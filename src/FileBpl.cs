/*
 * Keeps the OLE DB table File in step with the files in the configured folders and answers name
 * searches against it. CreateIndex drops rows whose file is gone, then walks each folder in one
 * transaction and inserts files whose lowercased extension is listed for that folder and that are
 * not yet recorded under the same name and path. StartWatch then keeps the table current: its
 * handlers insert, delete or rewrite rows as files and folders are created, deleted or renamed.
 * Search ranks rows by Hot, and UpdateHot halves that score for every row. Shell and Watchers are
 * static state shared by every caller.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

using IWshRuntimeLibrary;

namespace FastOpen
{
	public class FileBpl
	{
        /// <summary>
        /// GetFileData uses this one shared shell object to read the targets of .lnk shortcuts.
        /// </summary>
        public static IWshRuntimeLibrary.WshShell Shell = new IWshRuntimeLibrary.WshShell();
        /// <summary>
        /// Holds the live watchers so that a later StartWatch can dispose the old set before it
        /// builds a new one.
        /// </summary>
        public static ArrayList Watchers = new ArrayList();

		/// <summary>
		/// dirMap maps a folder path to a Hashtable whose keys are the lowercased extensions, dot
		/// included, to index under that folder.
		/// </summary>
		public static void CreateIndex(Hashtable dirMap)
		{
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
                conn.Open();
				OleDbTransaction trans = conn.BeginTransaction();
				try
				{
                    // GetAll leaves out Inner rows, so only those rows are kept whatever their
                    // path. File.Exists is false for a folder, so a row that points at a folder is
                    // deleted as well.
                    foreach (FileData file in GetAll())
                    {
                        if (!System.IO.File.Exists(file.FilePath))
                            Delete(file.FileId);
                    }
					foreach(string dir in dirMap.Keys)
					{
						CreateInDir(conn, trans, dir, dirMap[dir] as Hashtable);
					}

                    // Commit runs only after every folder has been walked. Access and
                    // missing-folder errors are already handled inside CreateInDir, so any other
                    // exception rolls back all inserts and is rethrown.
                    trans.Commit();
				}
				catch
				{
					trans.Rollback();
					throw;
				}
				finally
				{
                    conn.Dispose();
				}
			}
		}
		/// <summary>
		/// Recurses into subfolders. Each call has its own catch, so an unreadable or missing folder
		/// is logged and skipped while its parent and siblings carry on.
		/// </summary>
		public static void CreateInDir(OleDbConnection conn, OleDbTransaction trans, string dir, Hashtable extMap)
		{
			try
			{
				// Entries include both files and subfolders, and subfolders are searched with the
				// same extension map.
				foreach(string path in Directory.GetFileSystemEntries(dir))
				{
					if (Directory.Exists(path))
						CreateInDir(conn, trans, path, extMap);
                    else
                    {
                        // Lowercasing lets "Report.TXT" match the key ".txt".
                        string ext = Path.GetExtension(path).ToLower();
                        if (extMap.Contains(ext))
                        {
                            FileData file = GetFileData(path);
                            // Rows from a folder scan are Auto and keep the FileData defaults for
                            // visit time, count and Hot.
                            file.FileType = FileType.Auto;
                            // The check on name plus path keeps a rescan from adding the same file
                            // twice.
                            if (!IsExist(conn, trans, file))
                                Insert(conn, trans, file);
                        }
                    }
				}
			}
			catch(UnauthorizedAccessException e)
			{
                Utility.Log.Error("Unauthorized Access", e);
			}
			catch(DirectoryNotFoundException e)
			{
                Utility.Log.Error("Directory Not Found", e);
			}
		}
        /// <summary>
        /// For a shortcut, FileName joins the shortcut name and the target's file name:
        /// "Editor.lnk" pointing at "C:\Tools\ed.exe" gives "Editor - ed.exe". FilePath stays the
        /// shortcut's own path. FileExt keeps its original case, unlike the lowercased lookups.
        /// </summary>
        public static FileData GetFileData(string path)
        {
            FileData file = new FileData();
            string ext = Path.GetExtension(path).ToLower();
            if (ext == ".lnk")
            {
                WshShortcut sc = Shell.CreateShortcut(path) as WshShortcut;
                file.FileName = Path.GetFileNameWithoutExtension(path) + " - " + Path.GetFileName(sc.TargetPath);
                file.FilePath = path;
                file.FileExt = Path.GetExtension(path);
            }
            else
            {
                file.FileName = Path.GetFileName(path);
                file.FilePath = path;
                file.FileExt = Path.GetExtension(path);
            }

            return file;
        }
		/// <summary>
		/// Returns every row except FileType.Inner, each built by Map, in no set order.
		/// </summary>
		public static ArrayList GetAll()
		{
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
                conn.Open();

				ArrayList rtn = new ArrayList();

				string strSQL = string.Format("select * from File where FileType <> ?");
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
				cmd.Parameters.Add(new OleDbParameter("FileType", OleDbType.Integer)).Value = FileType.Inner;
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rtn.Add(Map(reader));
                    }
                }

				return rtn;
			}
		}
		/// <summary>
		/// Each non-empty word adds one "FileName like ?" term joined by AND, so a name must
		/// contain every word. For names {"rep", "", "2"} this makes two terms bound to "%rep%" and
		/// "%2%". count is put into "top".
		/// </summary>
		public static ArrayList Search(ArrayList names, int count)
		{
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
                conn.Open();

				ArrayList rtn = new ArrayList();

				string strSQL = string.Format("select top {0} * from File where 1 = 1", count);
				foreach(string name in names)
				{
					if (name != null && name.Length > 0)
						strSQL += " and FileName like ?";
				}
				// Highest Hot comes first. Name and then FileId break ties.
				strSQL += " order by Hot desc, FileName, FileId";

                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
				int n = 1;
				// Null and empty words are skipped here just as in the loop above. OLE DB binds
				// each ? by position, so both loops must agree.
				foreach(string name in names)
				{
					if (name == null || name.Length == 0)
						continue;
					cmd.Parameters.Add(new OleDbParameter("FileName" + n.ToString(), OleDbType.VarWChar, 255)).Value = "%" + name + "%";
					n++;
				}
				IDataReader reader = cmd.ExecuteReader();
				try
				{
					while (reader.Read())
						rtn.Add(Map(reader));
				}
				finally
				{
					if (reader != null)
						reader.Dispose();
                }

				return rtn;
			}
		}
		/// <summary>
		/// The column names must match the table. Convert.ToString turns DBNull into an empty
		/// string, while the integer, date and double conversions throw on it.
		/// </summary>
		public static FileData Map(IDataReader reader)
		{
			FileData file = new FileData();

            file.FileId = Convert.ToInt32(reader["FileId"]);
			file.FileName = Convert.ToString(reader["FileName"]);
			file.FilePath = Convert.ToString(reader["FilePath"]);
			file.FileExt = Convert.ToString(reader["FileExt"]);
            file.FileParam = Convert.ToString(reader["FileParam"]);
			file.FileType = (FileType)Convert.ToInt32(reader["FileType"]);
			file.VisitTime = Convert.ToDateTime(reader["VisitTime"]);
			file.VisitCount = Convert.ToInt32(reader["VisitCount"]);
			file.Hot = Convert.ToDouble(reader["Hot"]);

			return file;
		}
		/// <summary>
		/// Opens its own connection and works without a transaction. Manual entries start with a
		/// visit now, a count of 1 and a Hot of 1, so they sort above unvisited Auto rows, which
		/// have a Hot of 0.
		/// </summary>
		public static void Insert(string path, FileType fileType)
		{
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
                conn.Open();

                FileData file = GetFileData(path);
				file.FileType = fileType;
				if (fileType == FileType.Manual)
				{
                    file.VisitTime = DateTime.Now;
					file.VisitCount = 1;
                    file.Hot = 1;
				}

                if (!IsExist(conn, null, file))
                    Insert(conn, null, file);
			}
		}
        /// <summary>
        /// True when at least one row has both this FileName and this FilePath. The same path under
        /// another name does not count.
        /// </summary>
        public static bool IsExist(OleDbConnection conn, OleDbTransaction trans, FileData file)
		{
			string strSQL = string.Format("select * from File where FileName = ? and FilePath = ?");
            OleDbCommand cmd = new OleDbCommand(strSQL, conn, trans);
			cmd.Parameters.Add(new OleDbParameter("FileName", OleDbType.VarWChar, 255)).Value = file.FileName;
			cmd.Parameters.Add(new OleDbParameter("FilePath", OleDbType.VarWChar, 255)).Value = file.FilePath;
            using (IDataReader reader = cmd.ExecuteReader())
            {
                if (reader.Read())
                    return true;
                else
                    return false;
            }
		}
        /// <summary>
        /// Parameters are added in the same order as the column list, because the ? placeholders
        /// bind by position.
        /// </summary>
        public static void Insert(OleDbConnection conn, OleDbTransaction trans, FileData file)
		{
			string strSQL = string.Format("insert into File(FileName, FilePath, FileExt, FileParam, FileType, VisitTime, VisitCount, Hot) values(?, ?, ?, ?, ?, ?, ?, ?)");
            OleDbCommand cmd = new OleDbCommand(strSQL, conn, trans);
			cmd.Parameters.Add(new OleDbParameter("FileName", OleDbType.VarWChar, 255)).Value = file.FileName;
			cmd.Parameters.Add(new OleDbParameter("FilePath", OleDbType.VarWChar, 255)).Value = file.FilePath;
			cmd.Parameters.Add(new OleDbParameter("FileExt", OleDbType.VarWChar, 255)).Value = file.FileExt;
            cmd.Parameters.Add(new OleDbParameter("FileParam", OleDbType.VarWChar, 255)).Value = file.FileParam;
			cmd.Parameters.Add(new OleDbParameter("FileType", OleDbType.Integer)).Value = file.FileType;
			cmd.Parameters.Add(new OleDbParameter("VisitTime", OleDbType.Date)).Value = file.VisitTime;
			cmd.Parameters.Add(new OleDbParameter("VisitCount", OleDbType.Integer)).Value = file.VisitCount;
			cmd.Parameters.Add(new OleDbParameter("Hot", OleDbType.Double)).Value = file.Hot;
            cmd.ExecuteNonQuery();
		}
		/// <summary>
		/// Overwrites every column of the row with this FileId. FileId is added last so that it
		/// binds to the final ? in the where clause.
		/// </summary>
		public static void Update(FileData file)
		{
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
                conn.Open();

				string strSQL = string.Format("update File set FileName = ?, FilePath = ?, FileExt = ?, FileParam = ?, FileType = ?, VisitTime = ?, VisitCount = ?, Hot = ? where FileId = ?");
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
				cmd.Parameters.Add(new OleDbParameter("FileName", OleDbType.VarWChar, 255)).Value = file.FileName;
				cmd.Parameters.Add(new OleDbParameter("FilePath", OleDbType.VarWChar, 255)).Value = file.FilePath;
				cmd.Parameters.Add(new OleDbParameter("FileExt", OleDbType.VarWChar, 255)).Value = file.FileExt;
                cmd.Parameters.Add(new OleDbParameter("FileParam", OleDbType.VarWChar, 255)).Value = file.FileParam;
				cmd.Parameters.Add(new OleDbParameter("FileType", OleDbType.Integer)).Value = file.FileType;
				cmd.Parameters.Add(new OleDbParameter("VisitTime", OleDbType.Date)).Value = file.VisitTime;
				cmd.Parameters.Add(new OleDbParameter("VisitCount", OleDbType.Integer)).Value = file.VisitCount;
				cmd.Parameters.Add(new OleDbParameter("Hot", OleDbType.Double)).Value = file.Hot;
				cmd.Parameters.Add(new OleDbParameter("FileId", file.FileId));
                cmd.ExecuteNonQuery();
			}
		}
        /// <summary>
        /// Rewrites the path prefix of every row under oldPath. With oldPath "C:\A" (length 4) and
        /// newPath "C:\B", the row "C:\A\x.txt" (length 10) becomes "C:\B" + right(10 - 4) =
        /// "C:\B\x.txt". Only rows inside the folder match, so "C:\AB\y.txt" is left alone.
        /// </summary>
        public static void Update(string oldPath, string newPath)
		{
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
                conn.Open();

				string strSQL = string.Format("update File set FilePath = ? + right(FilePath, len(FilePath) - ?) where FilePath like ?");
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
				cmd.Parameters.Add(new OleDbParameter("NewPath", OleDbType.VarWChar, 255)).Value = newPath;
                cmd.Parameters.Add(new OleDbParameter("OldPathLength", OleDbType.Integer)).Value = oldPath.Length;
                cmd.Parameters.Add(new OleDbParameter("OldPath", OleDbType.VarWChar, 255)).Value = oldPath + Path.DirectorySeparatorChar + "%";
                cmd.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Deleting an id that is not in the table changes nothing and raises no error.
		/// </summary>
		public static void Delete(int fileId)
		{
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
                conn.Open();

				string strSQL = string.Format("delete from File where FileId = ?");
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
				cmd.Parameters.Add(new OleDbParameter("FileId", OleDbType.Integer)).Value = fileId;
                cmd.ExecuteNonQuery();
			}
		}
        /// <summary>
        /// Removes every row with exactly this path, whatever its FileName.
        /// </summary>
        public static void Delete(string path)
		{
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
                conn.Open();

				string strSQL = string.Format("delete from File where FilePath = ?");
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
				cmd.Parameters.Add(new OleDbParameter("FilePath", OleDbType.VarWChar, 255)).Value = path;
                cmd.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Each call halves every row's score, so a Hot of 8 becomes 4, then 2, then 1.
		/// </summary>
		public static void UpdateHot()
		{
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
                conn.Open();

				string strSQL = string.Format("update File set Hot = Hot / 2");
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
				cmd.ExecuteNonQuery();
			}
		}

        /// <summary>
        /// StartWatch can be called again. The previous watchers are disposed first, so events do
        /// not fire twice.
        /// </summary>
        public static void StartWatch()
        {
            foreach (FileSystemWatcher watcher in Watchers)
                watcher.Dispose();
            Watchers.Clear();

            // Watchers are created only for the folders in Config.DirMap. The handlers look up
            // that map again using each watcher's Path.
            foreach (string dir in Config.DirMap.Keys)
            {
                // A listed folder that does not exist has nothing to watch.
                if (!Directory.Exists(dir))
                    continue;
                FileSystemWatcher watcher = new FileSystemWatcher(dir);
                watcher.IncludeSubdirectories = true;
                // Only file and folder name changes raise events. Edits to a file's contents raise
                // none.
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
                watcher.Created += new FileSystemEventHandler(watcher_Created);
                watcher.Deleted += new FileSystemEventHandler(watcher_Deleted);
                watcher.Renamed += new RenamedEventHandler(watcher_Renamed);
                watcher.EnableRaisingEvents = true;

                Watchers.Add(watcher);
            }
        }
        /// <summary>
        /// Like the other handlers, this runs on a thread-pool thread and opens its own database
        /// connection.
        /// </summary>
        private static void watcher_Created(object sender, FileSystemEventArgs e)
        {
            // sender.Path is the folder string given to the constructor, so it works as the key
            // into Config.DirMap.
            Hashtable extMap = Config.DirMap[(sender as FileSystemWatcher).Path] as Hashtable;

            // The Exists check skips new folders and entries that are already gone by the time the
            // event is handled.
            if (System.IO.File.Exists(e.FullPath) && extMap.Contains(Path.GetExtension(e.FullPath).ToLower()))
                FileBpl.Insert(e.FullPath, FastOpen.FileType.Auto);
        }
        private static void watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            Hashtable extMap = Config.DirMap[(sender as FileSystemWatcher).Path] as Hashtable;

            // The file no longer exists at this point, so only its extension can be checked.
            string ext = Path.GetExtension(e.FullPath).ToLower();
            if (extMap.Contains(ext))
                FileBpl.Delete(e.FullPath);
        }
        private static void watcher_Renamed(object sender, RenamedEventArgs e)
        {
            Hashtable extMap = Config.DirMap[(sender as FileSystemWatcher).Path] as Hashtable;

            // Renaming a folder rewrites the path prefix of every row beneath it. Renaming a file
            // removes the old row and adds a new one, each only if its extension is listed: with
            // only ".txt" listed, "a.txt" renamed to "a.bak" is simply removed.
            if (Directory.Exists(e.FullPath))
                FileBpl.Update(e.OldFullPath, e.FullPath);
            else if (System.IO.File.Exists(e.FullPath))
            {
                if (extMap.Contains(Path.GetExtension(e.OldFullPath).ToLower()))
                    FileBpl.Delete(e.OldFullPath);
                if (extMap.Contains(Path.GetExtension(e.FullPath).ToLower()))
                    FileBpl.Insert(e.FullPath, FastOpen.FileType.Auto);
            }
        }
    }
}
