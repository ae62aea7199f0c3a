using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iTuxxxListConverter.Tests
{
	/// <summary>
	/// A library file of its own in a new folder, in the format iTunes writes, for the iTunes stand-in.
	/// </summary>
	class TestLibrary
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "itlc-" + Guid.NewGuid().ToString("N"));
		readonly StringBuilder tracks = new StringBuilder();
		readonly StringBuilder playlists = new StringBuilder();
		int nextId = 100;

		public TestLibrary() { Directory.CreateDirectory(Path.Combine(Folder, "out")); }

		public string Out { get { return Path.Combine(Folder, "out"); } }

		public string PathOf(string name) { return Path.Combine(Folder, name + ".mp3"); }

		/// <summary>Adds a track; its file is made unless it is missing or not a file.</summary>
		public int Track(string name, string artist = "Artist", int seconds = 60, bool file = true, bool missing = false, bool disabled = false)
		{
			int id = ++nextId;
			// An empty file is enough, because only whether the file exists is checked.
			if (file && !missing) File.WriteAllBytes(PathOf(name), new byte[0]);
			tracks.AppendFormat("<key>{0}</key><dict><key>Track ID</key><integer>{0}</integer><key>Name</key><string>{1}</string>", id, Escape(name))
				.AppendFormat("<key>Artist</key><string>{0}</string><key>Total Time</key><integer>{1}</integer>", Escape(artist), seconds * 1000 + 400)
				.AppendFormat("<key>Track Type</key><string>{0}</string><key>Location</key><string>{1}</string>", file ? "File" : "URL",
					Escape(file ? new Uri(PathOf(name)).AbsoluteUri : "http://stream.invalid/" + id))
				.Append(disabled ? "<key>Disabled</key><true/>" : "").Append("</dict>");
			return id;
		}

		public void Playlist(int id, string name, bool master, params int[] trackIds)
		{
			playlists.AppendFormat("<dict><key>Name</key><string>{0}</string><key>Playlist ID</key><integer>{1}</integer>", Escape(name), id)
				.Append(master ? "<key>Master</key><true/>" : "").Append("<key>Playlist Items</key><array>");
			foreach (int t in trackIds) playlists.AppendFormat("<dict><key>Track ID</key><integer>{0}</integer></dict>", t);
			playlists.Append("</array></dict>");
		}

		/// <summary>Writes the library and points the iTunes stand-in at it.</summary>
		public void Use()
		{
			string file = Path.Combine(Folder, "iTunes Music Library.xml");
			File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict><key>Tracks</key><dict>"
				+ tracks + "</dict><key>Playlists</key><array>" + playlists + "</array></dict></plist>");
			// The variable is process-wide, which is why the tests are not run in parallel.
			Environment.SetEnvironmentVariable("ITUNES_LIBRARY_XML", file);
		}

		static string Escape(string s) { return System.Security.SecurityElement.Escape(s); }
	}

	/// <summary>
	/// Opens a MainForm as the program does, finds its controls by Name, pumps its messages,
	/// closes every message box that it shows (keeping the captions), and deletes the .ini that closing writes.
	/// </summary>
	class FormDriver : IDisposable
	{
		public static readonly string IniPath = Path.Combine(Application.StartupPath, "iTuxxxListConverter.ini");
		public readonly MainForm Form = new MainForm();
		public readonly System.Collections.Generic.List<string> MessageBoxes = new System.Collections.Generic.List<string>();
		/// <summary>
		/// A modal box runs its own message loop, and this timer still ticks inside it and closes
		/// the box.
		/// </summary>
		readonly Timer closer = new Timer { Interval = 50 };

		public FormDriver()
		{
			closer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f != Form).ToArray())
				{
					MessageBoxes.Add(f.Text);
					f.DialogResult = DialogResult.OK;
				}
			};
			closer.Start();
			Form.Show();
			// The wait gives the form time to load the playlists and show any start-up box.
			Pump(() => false, 200);
		}

		public T Get<T>(string name) where T : Control { return (T)Form.Controls.Find(name, true).Single(); }

		public ListBox List { get { return Get<ListBox>("listPlayLists"); } }

		public string Status { get { return Get<StatusBar>("statusBar").Text; } }

		public string[] Items { get { return List.Items.Cast<string>().ToArray(); } }

		/// <summary>Clicks a button and pumps until its work (a background one too) is done.</summary>
		public void Click(string button)
		{
			Get<Button>(button).PerformClick();
			// Waits until btnConvert is enabled again, for at most 30 s.
			Pump(() => Get<Button>("btnConvert").Enabled, 30000);
			Pump(() => false, 200);
		}

		public static void Pump(Func<bool> done, int milliseconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.ElapsedMilliseconds < milliseconds)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
		}

		public void Close()
		{
			Form.Close();
			Pump(() => false, 100);
		}

		public void Dispose()
		{
			if (!Form.IsDisposed) Close();
			closer.Dispose();
			Form.Dispose();
			// The .ini is deleted so that the next test starts from the defaults.
			File.Delete(IniPath);
		}
	}
}
