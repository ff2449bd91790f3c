/*
 * Starts FormHide in two ways: in-process, to check the daily halving of Hot, and as its own mono
 * process from another working folder, to check that it indexes into the database and config
 * beside its executable.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace FastOpen.Tests
{
	public class FormHideTests
	{
		public FormHideTests()
		{
			TestDb.Fresh();
		}

		private static double Hot()
		{
			return ((FileData)FileBpl.Search(new ArrayList(new[] { "cool.txt" }), 1)[0]).Hot;
		}

		[Fact]
		public void StartHalvesEveryHotOnceADay()
		{
			FileBpl.Insert("/docs/cool.txt", FileType.Manual);
			Config.Cached = true;
			// Cached skips the index run, and a date of yesterday makes the constructor halve Hot
			// once.
			Config.UpdateDate = DateTime.Today.AddDays(-1);

			using (FormHide first = new FormHide())
				first.ni.Visible = false;
			Assert.Equal(0.5, Hot());
			Assert.Equal(DateTime.Today, Config.UpdateDate);

			// The second start is on the same day, so UpdateDate is already today and Hot stays at
			// 0.5.
			using (FormHide second = new FormHide())
				second.ni.Visible = false;
			Assert.Equal(0.5, Hot());
		}

		[Fact]
		public void StartFromAnotherFolderIndexesIntoTheProgramsOwnFiles()
		{
			string app = TestDb.NewFolder();
			foreach (string file in Directory.GetFiles(TestDb.Bin))
				File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
			string docs = TestDb.NewFolder();
			File.WriteAllText(Path.Combine(docs, "plan.txt"), "");
			string config = Path.Combine(app, "FastOpen.exe.config");
			// Points IncludeDir at docs by replacing the empty value in the copied config.
			File.WriteAllText(config, File.ReadAllText(config).Replace("key=\"IncludeDir\" value=\"\"", "key=\"IncludeDir\" value=\"" + docs + "\""));
			TestDb.Query(Path.Combine(app, "FastOpen.mdb"), File.ReadAllText(Path.Combine(app, "FastOpen.sql")));

			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(app, "FastOpen.exe") + "\"");
			// The working folder differs from app, so relative names resolve only if start-up
			// switches to the executable's folder.
			start.WorkingDirectory = TestDb.NewFolder();
			start.UseShellExecute = false;
			using (Process process = Process.Start(start))
			{
				// Waits up to thirty seconds for Cached to be written as True, which happens after
				// indexing, or for the process to exit.
				for (int i = 0; i < 300 && !process.HasExited && !File.ReadAllText(config).Contains("key=\"Cached\" value=\"True\""); i++)
					Thread.Sleep(100);
				bool running = !process.HasExited;
				if (running)
					process.Kill();
				Assert.True(running);
			}
			Assert.Contains("key=\"Cached\" value=\"True\"", File.ReadAllText(config));
			Assert.Equal(Path.Combine(docs, "plan.txt"), TestDb.Query(Path.Combine(app, "FastOpen.mdb"), "select FilePath from File where FileName = 'plan.txt'"));
		}
	}
}
