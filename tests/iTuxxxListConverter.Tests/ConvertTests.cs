using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace iTuxxxListConverter.Tests
{
	public class ConvertTests
	{
		/// <summary>Opens the program on the library, sets the save folder and the format, and clicks 変換.</summary>
		static FormDriver Convert(TestLibrary lib, bool m3u, Action<FormDriver> settings = null)
		{
			// Use has to run before the FormDriver is made, because the form lists the playlists
			// as it opens.
			lib.Use();
			FormDriver app = new FormDriver();
			app.Get<TextBox>("textDirectory").Text = lib.Out;
			app.Get<RadioButton>(m3u ? "radioM3U" : "radioWPL").Checked = true;
			// The extra setting runs after the folder and the format are set, so it can change or
			// undo them, as the empty-selection test does.
			if (settings != null) settings(app);
			app.Click("btnConvert");
			return app;
		}

		[Fact]
		public void M3UOfEachSelectedPlaylistInTheChosenEncoding()
		{
			TestLibrary lib = new TestLibrary();
			// Total Time is written as seconds*1000+400 ms, so 61 becomes 61400 and the EXTINF
			// must read 61. Dawn has an empty artist, and the expected line shows its file name
			// Dawn.mp3 in the artist's place.
			int a = lib.Track("夜の歌", "歌手", 61), b = lib.Track("Radio", file: false), c = lib.Track("Dawn", "", 5);
			lib.Playlist(1, "Library", true, a, b, c);
			// Only playlist 2 is a user playlist, hence "1 件". The / and : in its name come out as
			// the full-width ／ and ： in the file name.
			lib.Playlist(2, "A/B: C", false, a, b, c);
			using (FormDriver app = Convert(lib, true, x => x.Get<ComboBox>("cmbEncoding").SelectedValue = 932))
			{
				Assert.Equal(new[] { "#EXTM3U", "#EXTINF:61,歌手 - 夜の歌", lib.PathOf("夜の歌"), "#EXTINF:5,Dawn.mp3 - Dawn", lib.PathOf("Dawn") },
					File.ReadAllLines(Path.Combine(lib.Out, "A／B： C.M3U"), Encoding.GetEncoding(932)));
				Assert.Equal("1 件変換終了しました。", app.Status);
				Assert.Empty(app.List.SelectedItems);
				Assert.Empty(app.MessageBoxes);
			}
		}

		[Fact]
		public void ConvertRefusesWithNothingSelectedOrNoSaveFolder()
		{
			TestLibrary lib = new TestLibrary();
			lib.Playlist(1, "Mix", false, lib.Track("One"));
			using (FormDriver app = Convert(lib, true, x => x.List.ClearSelected()))
			{
				Assert.Equal(new[] { "未選択" }, app.MessageBoxes);
				app.Get<TextBox>("textDirectory").Text = Path.Combine(lib.Out, "missing");
				app.Click("btnSelectAll");
				app.Click("btnConvert");
				Assert.Equal(new[] { "未選択", "保存エラー" }, app.MessageBoxes);
				Assert.Empty(Directory.GetFiles(lib.Out));
			}
		}

		[Fact]
		public void WPLIsUtf8WithTheTitleAndEveryPathEscaped()
		{
			TestLibrary lib = new TestLibrary();
			// XDocument.Parse fails unless the &, ', <, " and > in the title and in each src are
			// escaped. The URL track b must leave no media element.
			int a = lib.Track("Tom & Jerry's <\"Best\">"), b = lib.Track("Radio", file: false), c = lib.Track("二番");
			lib.Playlist(1, "Rock & Pop", false, a, b, c);
			using (FormDriver app = Convert(lib, false))
			{
				string file = Path.Combine(lib.Out, "Rock & Pop.WPL");
				XDocument wpl = XDocument.Parse(File.ReadAllText(file, Encoding.UTF8));
				Assert.Equal("Rock & Pop", wpl.Descendants("title").Single().Value);
				Assert.Equal(new[] { lib.PathOf("Tom & Jerry's <\"Best\">"), lib.PathOf("二番") },
					wpl.Descendants("media").Select(m => m.Attribute("src").Value));
			}
		}

		[Fact]
		public void RandomOrderWritesEveryTrackOnceWithItsOwnExtinf()
		{
			TestLibrary lib = new TestLibrary();
			string[] names = Enumerable.Range(1, 8).Select(i => "Track" + i).ToArray();
			lib.Playlist(1, "Mix", false, names.Select(n => lib.Track(n, "Artist", 10)).ToArray());
			using (FormDriver app = Convert(lib, true, x => x.Get<RadioButton>("radioRandom").Checked = true))
			{
				string[] lines = File.ReadAllLines(Path.Combine(lib.Out, "Mix.M3U")).Skip(1).ToArray();
				string[] written = Enumerable.Range(0, lines.Length / 2).Select(i => lines[2 * i + 1]).ToArray();
				// The 16 lines after #EXTM3U are 8 EXTINF and path pairs. The loop checks that
				// each EXTINF names the path under it, the sorted compare that each track appears
				// once, and NotEqual that the order moved; an unshuffled result by chance has odds
				// of 1 in 8! = 40320.
				Assert.Equal(16, lines.Length);
				for (int i = 0; i < 8; i++)
				{
					Assert.Equal(lib.PathOf(lines[2 * i].Substring("#EXTINF:10,Artist - ".Length)), lines[2 * i + 1]);
				}
				Assert.Equal(names.Select(lib.PathOf).OrderBy(p => p), written.OrderBy(p => p));
				Assert.NotEqual(names.Select(lib.PathOf), written);
			}
		}

		[Fact]
		public void CheckedOnlyBoxRulesWhetherUncheckedTracksAreWritten()
		{
			TestLibrary lib = new TestLibrary();
			lib.Playlist(1, "Mix", false, lib.Track("On"), lib.Track("Off", disabled: true));
			using (FormDriver app = Convert(lib, true))
			{
				string file = Path.Combine(lib.Out, "Mix.M3U");
				Assert.Equal(new[] { lib.PathOf("On"), lib.PathOf("Off") }, File.ReadAllLines(file).Where(l => !l.StartsWith("#")));
				app.Get<CheckBox>("checkCheckedOnly").Checked = true;
				// The earlier conversion cleared the selection, so select all again before 変換
				// rewrites Mix.M3U with the box now on.
				app.Click("btnSelectAll");
				app.Click("btnConvert");
				Assert.Equal(new[] { lib.PathOf("On") }, File.ReadAllLines(file).Where(l => !l.StartsWith("#")));
			}
		}
	}
}
