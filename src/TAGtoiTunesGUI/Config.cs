/*
 * Holds the user settings and persists them as XML through XmlSerializer, in a file next to the
 * executable named after the product with an .ini extension. Only the public read-write properties
 * are serialized. The field initializers supply defaults for a fresh instance and for any element
 * missing from the file.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
namespace renzoku4
{
	[Serializable()]
	public class Config
	{
		private static string ConfigFileName = Application.ProductName + ".ini";
		private bool random = false;
		private bool library = false;
		private bool musiclist = false;
		private bool myCheckedOnly = false;
		private string prevDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
		private int outputTYPE = 1;
		private int _M3UCodePage = -1;
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor.
		/// </summary>
		public Config()
		{
		}

		public void SaveConfig()
		{
			string FullPath = Path.Combine(Application.StartupPath, Config.ConfigFileName);
			try
			{
				// FileMode.Create truncates any existing file. Any failure is shown in a message
				// box and is not rethrown.
				using (Stream stream = File.Open(FullPath, FileMode.Create))
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(Config));
					xmlSerializer.Serialize(stream, this);
					stream.Close();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		//static method
		public static bool LoadConfig(ref Config newConfig)
		{
			const string strMethodName = "LoadConfig";
			string FullPath = Path.Combine(Application.StartupPath, Config.ConfigFileName);
			if (File.Exists(FullPath))
			{
				try
				{
					using (Stream stream = File.OpenRead(FullPath))
					{
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(Config));
						// newConfig is replaced only when deserializing succeeds; on failure it
						// keeps the caller's value and the method returns false. A missing file
						// yields a default Config and true.
						newConfig = (Config)xmlSerializer.Deserialize(stream);
						stream.Close();
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(strMethodName + Environment.NewLine + ex.ToString());
					return false;
				}
			}
			else
			{
				//何もリストロードしない
				newConfig = new Config();
			}
			return true;
		}

		public string PrevDirectory { get { return this.prevDirectory; } set { this.prevDirectory = value; } }
		
		public int OutputTYPE{get{return this.outputTYPE;}set{this.outputTYPE = value;}}

		public bool Random { get { return this.random; } set { this.random = value; } }

		public bool Library { get { return this.library; } set { this.library = value; } }

		public bool Musiclist { get { return this.musiclist; } set { this.musiclist = value; } }
		
		public bool CheckedOnly { get { return this.myCheckedOnly; } set { this.myCheckedOnly = value; } }

		public int M3UCodePage
		{ get{ return this._M3UCodePage; }set{ this._M3UCodePage = value;}}
	}
}
