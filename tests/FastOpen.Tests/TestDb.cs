using System;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FastOpen.Tests
{
	/// <summary>
	/// Runs the tests in a folder of their own, as the program runs in its output folder: a fresh
	/// FastOpen.mdb made from FastOpen.sql, FastOpen.exe.config for Config's setters, and the browser
	/// stand-in.
	/// </summary>
	public static class TestDb
	{
		public static readonly string Dir = Path.Combine(Path.GetTempPath(), "FastOpen.Tests." + Guid.NewGuid().ToString("N"));
		public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		public static void Fresh()
		{
			if (!Directory.Exists(Dir))
			{
				Directory.CreateDirectory(Dir);
				File.Copy(Path.Combine(Bin, "FastOpen.Tests.dll.config"), Path.Combine(Dir, "FastOpen.exe.config"));
				File.Copy(Path.Combine(Bin, "iexplore.exe"), Path.Combine(Dir, "iexplore.exe"));
				Directory.SetCurrentDirectory(Dir);
			}
			File.Delete("FastOpen.mdb");
			Query("FastOpen.mdb", File.ReadAllText(Path.Combine(Bin, "FastOpen.sql")));
		}

		/// <summary>
		/// Runs sql on the SQLite database at path, made where there is none; the first column of the
		/// first row comes back.
		/// </summary>
		public static object Query(string path, string sql)
		{
			using (SqliteConnection conn = new SqliteConnection("Data Source=" + path + ";Version=3"))
			{
				conn.Open();
				return new SqliteCommand(sql, conn).ExecuteScalar();
			}
		}

		/// <summary>
		/// A new empty folder under the test folder.
		/// </summary>
		public static string NewFolder()
		{
			string dir = Path.Combine(Dir, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
