// Stand-in for iTunesLib, the iTunes COM type library: iTunes is a host program that can't run here.
// It plays a running iTunes over a library file in the format iTunes writes ("iTunes Music Library.xml"),
// named by the environment variable ITUNES_LIBRARY_XML. Each file is read once per process and kept in
// memory, never written back: a deletion lasts until the program ends, as in a running iTunes.
// Only what iTuxxxListConverter's iTunesCtrl calls is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace iTunesLib
{
	public enum ITPlaylistKind { ITPlaylistKindLibrary, ITPlaylistKindUser }

	public enum ITTrackKind { ITTrackKindFile, ITTrackKindURL }

	public interface IiTunes
	{
		IITSource LibrarySource { get; }
		IITLibraryPlaylist LibraryPlaylist { get; }
	}

	public interface IITSource
	{
		IITPlaylistCollection Playlists { get; }
	}

	public interface IITPlaylistCollection : IEnumerable
	{
	}

	public interface IITPlaylist
	{
		ITPlaylistKind Kind { get; }
		string Name { get; }
		int playlistID { get; }
		IITTrackCollection Tracks { get; }
	}

	public interface IITLibraryPlaylist : IITPlaylist
	{
	}

	public interface IITTrackCollection : IEnumerable
	{
		int Count { get; }
		IITTrack get_ItemByPlayOrder(int Index);
	}

	public interface IITTrack
	{
		ITTrackKind Kind { get; }
		bool Enabled { get; }
	}

	public interface IITFileOrCDTrack : IITTrack
	{
		string Name { get; }
		string Artist { get; }
		int Duration { get; }
		string Location { get; }
		void Delete();
	}

	public class iTunesAppClass : IiTunes
	{
		private static readonly Dictionary<string, Library> libraries = new Dictionary<string, Library>();
		private readonly Library library;

		public iTunesAppClass()
		{
			string file = Environment.GetEnvironmentVariable("ITUNES_LIBRARY_XML");
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
			{
				//	COMクラスの作成に失敗したときと同じ（iTunes未インストール）
				throw new COMException("iTunes is not available: ITUNES_LIBRARY_XML names no library file.", unchecked((int)0x80040154));
			}
			file = Path.GetFullPath(file);
			lock (libraries)
			{
				if (!libraries.TryGetValue(file, out library))
				{
					library = new Library(file);
					libraries.Add(file, library);
				}
			}
		}

		public IITSource LibrarySource { get { return library; } }

		public IITLibraryPlaylist LibraryPlaylist
		{
			get { return library.playlists.Find(p => p.Kind == ITPlaylistKind.ITPlaylistKindLibrary); }
		}
	}

	internal class Library : IITSource, IITPlaylistCollection
	{
		internal readonly List<Playlist> playlists = new List<Playlist>();

		public Library(string file)
		{
			Dictionary<string, object> plist;
			using (XmlReader reader = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
			{
				plist = (Dictionary<string, object>)Read(XDocument.Load(reader).Root.Element("dict"));
			}
			Uri folder = new Uri(Path.GetDirectoryName(file) + Path.DirectorySeparatorChar);
			Dictionary<string, Track> tracks = new Dictionary<string, Track>();
			foreach (Dictionary<string, object> info in ((Dictionary<string, object>)plist["Tracks"]).Values)
			{
				tracks[(string)info["Track ID"]] = new Track(this, info, folder);
			}
			foreach (Dictionary<string, object> info in (List<object>)plist["Playlists"])
			{
				object items;
				List<Track> list = new List<Track>();
				if (info.TryGetValue("Playlist Items", out items))
				{
					foreach (Dictionary<string, object> item in (List<object>)items)
					{
						list.Add(tracks[(string)item["Track ID"]]);
					}
				}
				playlists.Add(new Playlist(info, list));
			}
		}

		//	plistの値：dictはDictionary、arrayはList、true/falseはbool、ほかは文字列
		private static object Read(XElement e)
		{
			switch (e.Name.LocalName)
			{
				case "dict":
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (XElement key in e.Elements("key"))
					{
						dict[key.Value] = Read(key.ElementsAfterSelf().First());
					}
					return dict;
				case "array":
					return e.Elements().Select(Read).ToList();
				case "true":
					return true;
				case "false":
					return false;
				default:
					return e.Value;
			}
		}

		public IITPlaylistCollection Playlists { get { return this; } }

		public IEnumerator GetEnumerator() { return playlists.ToArray().GetEnumerator(); }
	}

	internal class Playlist : IITLibraryPlaylist, IITTrackCollection
	{
		private readonly Dictionary<string, object> info;
		internal readonly List<Track> tracks;

		public Playlist(Dictionary<string, object> info, List<Track> tracks)
		{
			this.info = info;
			this.tracks = tracks;
		}

		public ITPlaylistKind Kind
		{
			get { return info.ContainsKey("Master") && (bool)info["Master"] ? ITPlaylistKind.ITPlaylistKindLibrary : ITPlaylistKind.ITPlaylistKindUser; }
		}

		public string Name { get { return (string)info["Name"]; } }

		public int playlistID { get { return int.Parse((string)info["Playlist ID"]); } }

		public IITTrackCollection Tracks { get { return this; } }

		public int Count { get { return tracks.Count; } }

		//	iTunesと同じく1から数える
		public IITTrack get_ItemByPlayOrder(int Index) { return tracks[Index - 1]; }

		public IEnumerator GetEnumerator() { return tracks.ToArray().GetEnumerator(); }
	}

	internal class Track : IITFileOrCDTrack
	{
		private readonly Library library;
		private readonly Dictionary<string, object> info;
		private readonly Uri folder;

		public Track(Library library, Dictionary<string, object> info, Uri folder)
		{
			this.library = library;
			this.info = info;
			this.folder = folder;
		}

		private object Get(string key)
		{
			object value;
			return info.TryGetValue(key, out value) ? value : null;
		}

		public ITTrackKind Kind
		{
			get { return (string)Get("Track Type") == "File" ? ITTrackKind.ITTrackKindFile : ITTrackKind.ITTrackKindURL; }
		}

		public bool Enabled { get { return !true.Equals(Get("Disabled")); } }

		public string Name { get { return (string)Get("Name"); } }

		public string Artist { get { return (string)Get("Artist"); } }

		public int Duration { get { return Get("Total Time") == null ? 0 : int.Parse((string)Get("Total Time")) / 1000; } }

		//	ファイルが無いトラックは、iTunesと同じく空文字列
		public string Location
		{
			get
			{
				if (Get("Location") == null) return "";
				string path = new Uri(folder, (string)Get("Location")).LocalPath;
				return File.Exists(path) ? path : "";
			}
		}

		/// <summary>
		/// In iTunes, deleting a track reached through a user playlist only takes it out of that
		/// playlist, and only a track got from the library playlist leaves the library and every
		/// playlist. This stub takes it out of every playlist whichever list it came from, so both
		/// kinds of call act as a library deletion.
		/// </summary>
		public void Delete()
		{
			foreach (Playlist playlist in library.playlists)
			{
				playlist.tracks.RemoveAll(t => t == this);
			}
		}
	}
}
