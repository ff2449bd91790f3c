using System;
using System.Collections;
using System.Xml;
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
			Config.IncludeExt = " txt, .doc,,";
			Config.IncludeDir = a + ", " + b;

			Hashtable exts = Config.DirMap[a] as Hashtable;
			Assert.Same(exts, Config.DirMap[b]);
			Assert.Equal(2, exts.Count);
			Assert.True(exts.Contains(".txt") && exts.Contains(".doc"));
		}
	}
}
