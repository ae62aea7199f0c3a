using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace iTuxxxListConverter.Tests
{
	public class MainFormTests
	{
		internal static TestLibrary Sample()
		{
			TestLibrary lib = new TestLibrary();
			int a = lib.Track("One"), b = lib.Track("Two");
			lib.Playlist(1, "Library", true, a, b);
			lib.Playlist(2, "ミュージック", false, a, b);
			lib.Playlist(3, "Mix", false, b, a);
			lib.Playlist(4, "Road", false, a);
			lib.Use();
			return lib;
		}

		[Fact]
		public void StartListsTheUserPlaylistsAllSelected()
		{
			Sample();
			using (FormDriver app = new FormDriver())
			{
				Assert.Equal(new[] { "Mix", "Road" }, app.Items);
				Assert.Equal(2, app.List.SelectedItems.Count);
				Assert.Equal("【準備完了！】", app.Status);
				Assert.Empty(app.MessageBoxes);
			}
		}

		[Fact]
		public void StartWithoutITunesShowsTheErrorAndStaysOpen()
		{
			Environment.SetEnvironmentVariable("ITUNES_LIBRARY_XML", null);
			using (FormDriver app = new FormDriver())
			{
				Assert.Equal(new[] { "エラー" }, app.MessageBoxes);
				Assert.True(app.Form.Visible);
				Assert.Empty(app.Items);
			}
		}

		[Fact]
		public void SansyoOpensTheParentOfAMissingFolderAndTakesTheChosenOne()
		{
			TestLibrary lib = Sample();
			using (FormDriver app = new FormDriver())
			{
				// One modal window comes up and the driver closes it with OK. The folder then
				// taken is lib.Out, the existing parent of the missing path.
				app.Get<TextBox>("textDirectory").Text = Path.Combine(lib.Out, "not-there");
				app.Get<Button>("btnSansyo").PerformClick();
				Assert.Single(app.MessageBoxes);
				Assert.Equal(lib.Out, app.Get<TextBox>("textDirectory").Text);
			}
		}

		[Fact]
		public void ReloadAndTheTwoBoxesListThePlaylistsAgain()
		{
			Sample();
			using (FormDriver app = new FormDriver())
			{
				app.Get<CheckBox>("checkLibrary").Checked = true;
				Assert.Equal(new[] { "Library", "Mix", "Road" }, app.Items);
				app.Get<CheckBox>("checkMusicList").Checked = true;
				Assert.Equal(new[] { "Library", "ミュージック", "Mix", "Road" }, app.Items);
				app.List.ClearSelected();
				app.Click("btnReload");
				Assert.Equal(4, app.List.SelectedItems.Count);
				new TestLibrary().Use();
				app.Click("btnReload");
				Assert.Empty(app.Items);
			}
		}

		[Fact]
		public void SelectAllSelectsEveryPlaylist()
		{
			Sample();
			using (FormDriver app = new FormDriver())
			{
				app.List.ClearSelected();
				// Index 1 is Road, leaving one of the two playlists selected.
				app.List.SetSelected(1, true);
				app.Click("btnSelectAll");
				Assert.Equal(2, app.List.SelectedItems.Count);
			}
		}
	
		[Fact]
		public void ClosingKeepsTheSettingsForTheNextStart()
		{
			TestLibrary lib = Sample();
			using (FormDriver first = new FormDriver())
			{
				first.Get<TextBox>("textDirectory").Text = lib.Out;
				first.Get<RadioButton>("radioM3U").Checked = true;
				first.Get<RadioButton>("radioRandom").Checked = true;
				foreach (string box in new[] { "checkLibrary", "checkMusicList", "checkCheckedOnly" })
					first.Get<CheckBox>(box).Checked = true;
				first.Get<ComboBox>("cmbEncoding").SelectedValue = 932;
				// Closing writes the .ini that the next form reads. Dispose deletes it again, so
				// other tests start without it.
				first.Close();
				using (FormDriver next = new FormDriver())
				{
					Assert.Equal(lib.Out, next.Get<TextBox>("textDirectory").Text);
					Assert.True(next.Get<RadioButton>("radioM3U").Checked);
					Assert.True(next.Get<RadioButton>("radioRandom").Checked);
					Assert.All(new[] { "checkLibrary", "checkMusicList", "checkCheckedOnly" }, box => Assert.True(next.Get<CheckBox>(box).Checked));
					Assert.Equal(932, next.Get<ComboBox>("cmbEncoding").SelectedValue);
					Assert.Equal(new[] { "Library", "ミュージック", "Mix", "Road" }, next.Items);
					Assert.Empty(next.MessageBoxes);
				}
			}
		}

		[Fact]
		public void AnIniThatCannotBeReadGivesTheDefaults()
		{
			Sample();
			// An .ini that can't be parsed must bring a 確認 message and the defaults: the My Music
			// folder, WPL and both boxes off, hence only Mix and Road.
			File.WriteAllText(FormDriver.IniPath, "not a setting");
			using (FormDriver app = new FormDriver())
			{
				Assert.Equal("確認", app.MessageBoxes.Last());
				Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), app.Get<TextBox>("textDirectory").Text);
				Assert.True(app.Get<RadioButton>("radioWPL").Checked);
				Assert.Equal(new[] { "Mix", "Road" }, app.Items);
			}
		}
	}
}
