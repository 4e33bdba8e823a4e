/*
 * Stores the user's per-application state: three counters, a list of output directories, settings
 * for three windows, and the paths of preset and data files. Load reads Main.csv into a CsvProfile
 * and fills the counters and window settings from it, then loads the directory list from its own
 * text file. Save builds a new profile from the current values and writes it back. Presets come
 * from ResourceDirectory and the user's files from DataDirectory, both supplied by the UserData
 * base.
 */
using System.IO;

using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.IO;
using PelneVan.IO.Wpf;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>
	/// Represents the user's settings and records.
	/// </summary>
	public class PxriteUserData : UserData
	{
		/// <summary>
		/// Kept in its own file so that Save can skip writing it when nothing has changed.
		/// </summary>
		private readonly PathList outputDirectoryList;

		/// <summary>
		/// All three window settings are read from and written to the same Main.csv profile, so
		/// each is built with its own name.
		/// </summary>
		private readonly WindowSettings mainWindowSettings;
		private readonly WindowSettings colorPickerWindowSettings;
		private readonly WindowSettings historyWindowSettings;

		/// <summary>
		/// Initializes a new instance of the <see cref="PxriteUserData"/> class.
		/// </summary>
		public PxriteUserData()
		{
			outputDirectoryList = new PathList();
			mainWindowSettings = new WindowSettings("MainWindow");
			colorPickerWindowSettings = new WindowSettings("ColorPickerWindow");
			historyWindowSettings = new WindowSettings("HistoryWindow");
		}

		public int LastImageNumber { get; set; }

		public int LastScreenNumber { get; set; }

		public int LastClipNumber { get; set; }

		public PathList OutputDirectoryList
		{
			get { return outputDirectoryList; }
		}

		public WindowSettings MainWindowSettings
		{
			get { return mainWindowSettings; }
		}

		public WindowSettings ColorPickerWindowSettings
		{
			get { return colorPickerWindowSettings; }
		}

		public WindowSettings HistoryWindowSettings
		{
			get { return historyWindowSettings; }
		}

		public string PalettePresetFileName
		{
			get { return Path.Combine(ResourceDirectory, "Palette.xml"); }
		}

		public string ImageSizePresetFileName
		{
			get { return Path.Combine(ResourceDirectory, "ImageSize.csv"); }
		}

		public string ScreenSizePresetFileName
		{
			get { return Path.Combine(ResourceDirectory, "ScreenSize.csv"); }
		}

		public string DefaultKeyBindingsFileName
		{
			// This is the default key-binding file under ResourceDirectory, while
			// KeyBindingsFileName points to a file with the same name under DataDirectory.
			get { return Path.Combine(ResourceDirectory, "KeyBinding.csv"); }
		}

		public string ProjectDefaultFileName
		{
			get { return Path.Combine(DataDirectory, "Default.pxrite"); }
		}

		public string ProjectListFileName
		{
			get { return Path.Combine(DataDirectory, "Project.list.txt"); }
		}

		public string KeyBindingsFileName
		{
			get { return Path.Combine(DataDirectory, "KeyBinding.csv"); }
		}

		public string MainDockingLayoutsFileName
		{
			get { return Path.Combine(DataDirectory, "Main.layout.xml"); }
		}

		private string MainSettingsFileName
		{
			get { return Path.Combine(DataDirectory, "Main.csv"); }
		}

		private string OutputDirectoryListFileName
		{
			get { return Path.Combine(DataDirectory, "OutputDirectory.list.txt"); }
		}

		public void Load()
		{
			// Main settings are loaded before the output directory list, but neither step depends
			// on the other.
			LoadMainSettings();
			FileHelper.LoadText(OutputDirectoryListFileName, reader => outputDirectoryList.Load(reader));
		}

		public void Save()
		{
			SaveMainSettings();

			// The main settings file is written on every save, while the directory list is
			// rewritten only when Modified reports a change.
			if (outputDirectoryList.Modified)
			{
				var fileName = OutputDirectoryListFileName;
				FileHelper.DeleteBackups(fileName, 2);
				FileHelper.SaveText(fileName, writer => outputDirectoryList.Save(writer));
			}
		}

		private void LoadMainSettings()
		{
			var profile = new CsvProfile();
			FileHelper.LoadText(MainSettingsFileName, reader => profile.Read(reader));

			// The values are decoded straight from the profile entries, and a zero result is
			// handled by the checks below.
			LastImageNumber = Serializer.DecodeInt32(profile["LastImageNumber"]);
			LastScreenNumber = Serializer.DecodeInt32(profile["LastScreenNumber"]);
			LastClipNumber = Serializer.DecodeInt32(profile["LastClipNumber"]);

			// A zero counter becomes 1, so if Main.csv decodes LastImageNumber as 0, the program
			// starts counting images at 1.
			if (LastImageNumber == 0)
				LastImageNumber = 1;

			if (LastScreenNumber == 0)
				LastScreenNumber = 1;

			if (LastClipNumber == 0)
				LastClipNumber = 1;

			mainWindowSettings.Read(profile);
			colorPickerWindowSettings.Read(profile);
			historyWindowSettings.Read(profile);
		}

		private void SaveMainSettings()
		{
			// A fresh profile holds only the keys set here, so Main.csv never keeps entries from
			// earlier saves.
			var profile = new CsvProfile();
			profile["LastImageNumber"] = Serializer.Encode(LastImageNumber);
			profile["LastScreenNumber"] = Serializer.Encode(LastScreenNumber);
			profile["LastClipNumber"] = Serializer.Encode(LastClipNumber);
			mainWindowSettings.Write(profile);
			colorPickerWindowSettings.Write(profile);
			historyWindowSettings.Write(profile);

			var fileName = MainSettingsFileName;
			FileHelper.DeleteBackups(fileName, 2);
			FileHelper.SaveText(fileName, writer => profile.Write(writer));
		}
	}
}
