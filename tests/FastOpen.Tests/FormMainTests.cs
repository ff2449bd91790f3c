/*
 * Checks three FormMain flows: Enter records typed text so that it is listed later ranked by
 * visits, text narrowed after PageDown lists fewer files, and Enter on a missing file drops its
 * row. The private tb, lb and tb_KeyDown are reached by name through reflection, so renaming them
 * breaks these tests.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FastOpen.Tests
{
	/// <summary>
	/// Drives FormMain as a person does: text typed into its box, then keys pressed there.
	/// </summary>
	public class FormMainTests
	{
		public FormMainTests()
		{
			TestDb.Fresh();
		}

		private static object Field(FormMain form, string name)
		{
			return typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static FormMain Type(string text)
		{
			FormMain form = new FormMain();
			((TextBox)Field(form, "tb")).Text = text;
			return form;
		}

		private static void Press(FormMain form, Keys keyData)
		{
			typeof(FormMain).GetMethod("tb_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Field(form, "tb"), new KeyEventArgs(keyData) });
		}

		private static ListBox.ObjectCollection Listed(FormMain form)
		{
			return ((ListBox)Field(form, "lb")).Items;
		}

		[Fact]
		public void EnterRecordsTheTextSoItIsListedNextTimeMostVisitedFirst()
		{
			Press(Type("d:apple"), Keys.Enter);
			Press(Type("d:pear"), Keys.Enter);
			Press(Type("d:pear"), Keys.Enter);

			// The bare prefix lists what was entered before, and pear, entered twice, comes first.
			ListBox.ObjectCollection items = Listed(Type("d:"));
			Assert.Equal(2, items.Count);
			Assert.Equal("pear", items[0].ToString());
			Assert.Equal("apple", items[1].ToString());
		}

		[Fact]
		public void NarrowerTextAfterPageDownListsTheFewerFiles()
		{
			for (int i = 1; i <= 5; i++)
				FileBpl.Insert("/docs/note" + i + ".txt", FileType.Auto);
			FormMain form = Type("f:note");
			Press(form, Keys.PageDown);

			((TextBox)Field(form, "tb")).Text = "f:note3";

			Assert.Equal("note3.txt", Assert.Single(Listed(form)).ToString());
		}

		[Fact]
		public void EnterOnAFileThatIsGoneRemovesItsRow()
		{
			FileBpl.Insert("/nowhere/ghost.txt", FileType.Auto);
			FormMain form = Type("f:ghost");
			Assert.Single(Listed(form));

			// /nowhere/ghost.txt does not exist, so Enter is expected to remove it from both the
			// list and the database.
			Press(form, Keys.Enter);

			Assert.Empty(Listed(form));
			Assert.Empty(FileBpl.Search(new ArrayList(new[] { "ghost" }), 15));
		}
	}
}
