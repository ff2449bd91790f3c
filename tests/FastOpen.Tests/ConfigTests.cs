/*
 * Checks Config against what it writes and feeds: a setter's value in FastOpen.exe.config, the
 * DirMap built from IncludeExt and IncludeDir, indexing and watching of a configured folder, and
 * the Run value from FormHide.SetAutoStart. Settings persist in the config file, so a test puts
 * back what it changes.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace FastOpen.Tests
{
	public class ConfigTests
	{
		public ConfigTests()
		{
			TestDb.Fresh();
		}

		[Fact]
		public void SetterWritesTheConfigFile()
		{
			Config.ShowIcon = true;

			XmlDocument doc = new XmlDocument();
			// Read by relative name, which works because TestDb.Fresh made the test folder
			// current.
			doc.Load("FastOpen.exe.config");
			Assert.Equal("True", doc.SelectSingleNode("/configuration/appSettings/add[@key=\"ShowIcon\"]/@value").Value);
			Assert.True(Config.ShowIcon);
			Config.ShowIcon = false;
		}

		[Fact]
		public void DirMapGivesEveryFolderTheDottedExtensions()
		{
			string a = TestDb.NewFolder();
			string b = TestDb.NewFolder();
			// A leading space, a missing dot, an empty entry and a repeat must still give exactly
			// .txt and .doc, and the repeated folder a must not break the map.
			Config.IncludeExt = " txt, .doc,, .txt";
			Config.IncludeDir = a + ", " + b + ", " + a;

			Hashtable exts = Config.DirMap[a] as Hashtable;
			Assert.Same(exts, Config.DirMap[b]);
			Assert.Equal(2, exts.Count);
			Assert.True(exts.Contains(".txt") && exts.Contains(".doc"));
		}
	
		private static bool Indexed(string path)
		{
			// Polls for up to ten seconds, because the watcher adds files in its own time.
			for (int i = 0; i < 100; i++)
			{
				foreach (FileData file in FileBpl.Search(new ArrayList(new[] { Path.GetFileName(path) }), 15))
					if (file.FilePath == path)
						return true;
				Thread.Sleep(100);
			}
			return false;
		}

		[Fact]
		public void NewFolderIsIndexedAndWatched()
		{
			string dir = TestDb.NewFolder();
			File.WriteAllText(Path.Combine(dir, "before.txt"), "");
			Config.IncludeExt = "txt";
			// The gone folder does not exist, and indexing and watching must not fail on it.
			Config.IncludeDir = dir + ", " + Path.Combine(dir, "gone");

			FileBpl.CreateIndex(Config.DirMap);
			FileBpl.StartWatch();
			Assert.True(Indexed(Path.Combine(dir, "before.txt")));

			File.WriteAllText(Path.Combine(dir, "after.txt"), "");
			Assert.True(Indexed(Path.Combine(dir, "after.txt")));
		}

		[Fact]
		public void AutoStartWritesAndRemovesTheRunValue()
		{
			string run = @"Software\Microsoft\Windows\CurrentVersion\Run";
			try
			{
				FormHide.SetAutoStart(true);
				Assert.True(Config.AutoStart);
				Assert.NotNull(Registry.CurrentUser.OpenSubKey(run).GetValue("FastOpen"));
			}
			finally
			{
				FormHide.SetAutoStart(false);
			}
			Assert.False(Config.AutoStart);
			Assert.Null(Registry.CurrentUser.OpenSubKey(run).GetValue("FastOpen"));
		}
	}
}
