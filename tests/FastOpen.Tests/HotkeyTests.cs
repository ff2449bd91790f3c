/*
 * Checks ParseHotkey on FormHotkey's text form, and a FormHotkey box recording a pressed
 * combination; key events go in through Control's protected OnKeyDown and OnKeyUp.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FastOpen.Tests
{
	public class HotkeyTests
	{
		/// <summary>
		/// F12 comes out as Keys.F1 + 11, and '7' is char 0x37, the value of Keys.D7.
		/// </summary>
		[Theory]
		[InlineData("Ctrl + Shift + Alt + Win + K", KeyModifiers.Control | KeyModifiers.Shift | KeyModifiers.Alt | KeyModifiers.Windows, Keys.K)]
		[InlineData("F12", KeyModifiers.None, Keys.F12)]
		[InlineData("Ctrl + 7", KeyModifiers.Control, Keys.D7)]
		public void HotkeyTextGivesModifiersAndKey(string text, KeyModifiers modifiers, Keys key)
		{
			KeyModifiers m;
			Keys k;
			Assert.True(FormHide.ParseHotkey(text, out m, out k));
			Assert.Equal(modifiers, m);
			Assert.Equal(key, k);
		}

		[Fact]
		public void HotkeyTextWithoutAKeyRegistersNone()
		{
			KeyModifiers m;
			Keys k;
			Assert.False(FormHide.ParseHotkey("", out m, out k));
			// A trailing + leaves an empty last part, and modifiers alone give no key.
			Assert.False(FormHide.ParseHotkey("Ctrl + Alt + ", out m, out k));
		}

		private static void Raise(Control box, string method, Keys keyData)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(keyData) });
		}

		[Fact]
		public void UrlBoxRecordsThePressedCombination()
		{
			FormHotkey form = new FormHotkey();
			form.tbUrlHotkey.Text = "";

			// Ctrl, then Alt, then U go down and U comes up, in the order a person presses them.
			Raise(form.tbUrlHotkey, "OnKeyDown", Keys.ControlKey | Keys.Control);
			Raise(form.tbUrlHotkey, "OnKeyDown", Keys.Menu | Keys.Control | Keys.Alt);
			Raise(form.tbUrlHotkey, "OnKeyDown", Keys.U | Keys.Control | Keys.Alt);
			Raise(form.tbUrlHotkey, "OnKeyUp", Keys.U | Keys.Control | Keys.Alt);
			Assert.Equal("Ctrl + Alt + U", form.tbUrlHotkey.Text);

			Raise(form.tbUrlHotkey, "OnKeyUp", Keys.Menu | Keys.Control);
			Raise(form.tbUrlHotkey, "OnKeyUp", Keys.ControlKey);
			// A bare W, with no modifier held, is expected to leave its box empty.
			Raise(form.tbWeatherHotkey, "OnKeyDown", Keys.W);
			Assert.Equal("", form.tbWeatherHotkey.Text);
		}
	}
}
