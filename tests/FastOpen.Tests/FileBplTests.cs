/*
 * Exercises FileBpl on a fresh database in each test: Search's matching, ranking and limit,
 * duplicate Inserts, Update of a row and of a renamed folder's paths, CreateIndex over a
 * folder-to-extensions map, and GetFileData on a shortcut.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;

namespace FastOpen.Tests
{
	public class FileBplTests
	{
		public FileBplTests()
		{
			TestDb.Fresh();
		}

		private static ArrayList Terms(params string[] terms)
		{
			return new ArrayList(terms);
		}

		private static FileData Find(string path)
		{
			// An empty term list is expected to return every row, and 100 is more than any test
			// inserts.
			foreach (FileData file in FileBpl.Search(Terms(), 100))
				if (file.FilePath == path)
					return file;
			return null;
		}

		[Fact]
		public void SearchMatchesEveryTermAndAVisitRaisesTheRank()
		{
			FileBpl.Insert("/docs/alpha report.txt", FileType.Auto);
			FileBpl.Insert("/docs/alpha notes.txt", FileType.Auto);
			FileBpl.Insert("/docs/beta report.txt", FileType.Auto);

			// The empty term must narrow nothing and case must not matter, which leaves only alpha
			// report.txt.
			ArrayList found = FileBpl.Search(Terms("alpha", "", "REPORT"), 15);
			Assert.Single(found);
			Assert.Equal("/docs/alpha report.txt", ((FileData)found[0]).FilePath);

			FileData notes = Find("/docs/alpha notes.txt");
			notes.VisitCount += 1;
			notes.Hot += 1;
			// Writing back a higher VisitCount and Hot must lift notes above report.
			FileBpl.Update(notes);
			found = FileBpl.Search(Terms("alpha"), 15);
			Assert.Equal(new[] { "alpha notes.txt", "alpha report.txt" }, new[] { found[0].ToString(), found[1].ToString() });
			Assert.Single(FileBpl.Search(Terms("alpha"), 1));
		}

		[Fact]
		public void ManualFileRanksAboveAnAutoOneOfTheSameName()
		{
			FileBpl.Insert("/a/same.txt", FileType.Auto);
			FileBpl.Insert("/b/same.txt", FileType.Manual);
			// The repeated Insert must not add a row, so there are two results with the Manual one
			// first.
			FileBpl.Insert("/b/same.txt", FileType.Manual);

			ArrayList found = FileBpl.Search(Terms("same"), 15);
			Assert.Equal(2, found.Count);
			Assert.Equal("/b/same.txt", ((FileData)found[0]).FilePath);
		}

		[Fact]
		public void RenamedFolderRewritesThePathsUnderIt()
		{
			FileBpl.Insert("/data/old/a.txt", FileType.Auto);
			FileBpl.Insert("/data/old/sub/b.txt", FileType.Auto);
			FileBpl.Insert("/data/other/c.txt", FileType.Auto);
			// older begins with the same letters as old and must be left alone.
			FileBpl.Insert("/data/older/d.txt", FileType.Auto);

			FileBpl.Update("/data/old", "/data/renamed");

			Assert.NotNull(Find("/data/renamed/a.txt"));
			Assert.NotNull(Find("/data/renamed/sub/b.txt"));
			Assert.NotNull(Find("/data/other/c.txt"));
			Assert.NotNull(Find("/data/older/d.txt"));
			Assert.Null(Find("/data/old/a.txt"));
		}

		[Fact]
		public void CreateIndexAddsIndexedFilesPrunesStaleRowsAndKeepsInnerOnes()
		{
			string dir = TestDb.NewFolder();
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "a.txt"), "");
			File.WriteAllText(Path.Combine(dir, "sub", "b.TXT"), "");
			File.WriteAllText(Path.Combine(dir, "c.xyz"), "");
			// This row's file does not exist on disk, and the test expects the index run to drop
			// the row.
			FileBpl.Insert(Path.Combine(dir, "gone.txt"), FileType.Auto);
			Hashtable exts = new Hashtable();
			exts.Add(".txt", null);
			Hashtable dirMap = new Hashtable();
			dirMap.Add(dir, exts);

			FileBpl.CreateIndex(dirMap);
			// The second run must add no duplicates. The three rows expected are a.txt, b.TXT
			// (whose upper-case extension still matches .txt) and the Inner explorer.exe row,
			// which no step here inserts. c.xyz is skipped and gone.txt is pruned.
			FileBpl.CreateIndex(dirMap);

			ArrayList all = FileBpl.Search(Terms(), 100);
			Assert.Equal(3, all.Count);
			Assert.NotNull(Find(Path.Combine(dir, "a.txt")));
			Assert.NotNull(Find(Path.Combine(dir, "sub", "b.TXT")));
			Assert.Equal(FileType.Inner, Find("explorer.exe").FileType);
		}

		[Fact]
		public void ShortcutIsNamedAfterItsLinkAndTarget()
		{
			string lnk = Path.Combine(TestDb.NewFolder(), "Editor.lnk");
			File.WriteAllBytes(lnk, Shortcut("/opt/tools/", "ed.exe"));

			FileData file = FileBpl.GetFileData(lnk);

			// The name is the link's own name followed by the target's file name, and FilePath
			// stays the .lnk path.
			Assert.Equal("Editor - ed.exe", file.FileName);
			Assert.Equal(lnk, file.FilePath);
		}

		/// <summary>
		/// A shell link with an empty LinkTargetIDList and a LinkInfo holding the local path.
		/// </summary>
		private static byte[] Shortcut(string basePath, string suffix)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			// HeaderSize 0x4C, which the reader also takes as the start of the LinkTargetIDList;
			// 16 zero bytes for the class id put LinkFlags at 0x14.
			w.Write(0x4C);
			w.Write(new byte[16]);
			w.Write(0x1 | 0x2);
			w.Write(new byte[0x4C - 0x18]);
			// An empty LinkTargetIDList holds only its size, 0, so LinkInfo begins at 0x4E.
			w.Write((ushort)0);
			byte[] b = Encoding.ASCII.GetBytes(basePath + "\0");
			byte[] s = Encoding.ASCII.GetBytes(suffix + "\0");
			// These are LinkInfo's size, header size and flags, then offsets from LinkInfo's
			// start: VolumeID 0, LocalBasePath 0x1C, network 0, and CommonPathSuffix after the
			// base path, which for /opt/tools/ with its NULL is 0x1C + 12 = 40.
			w.Write(0x1C + b.Length + s.Length);
			w.Write(0x1C);
			w.Write(0x1);
			w.Write(0);
			w.Write(0x1C);
			w.Write(0);
			w.Write(0x1C + b.Length);
			w.Write(b);
			w.Write(s);
			return ms.ToArray();
		}
	}
}
