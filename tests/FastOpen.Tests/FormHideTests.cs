using System;
using System.Collections;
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
			Config.UpdateDate = DateTime.Today.AddDays(-1);

			using (FormHide first = new FormHide())
				first.ni.Visible = false;
			Assert.Equal(0.5, Hot());
			Assert.Equal(DateTime.Today, Config.UpdateDate);

			using (FormHide second = new FormHide())
				second.ni.Visible = false;
			Assert.Equal(0.5, Hot());
		}
	}
}
