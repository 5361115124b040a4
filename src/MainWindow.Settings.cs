using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.Serialization;
using TextBox = System.Windows.Controls.TextBox;

namespace ClockWPF
{

	// Main window
	public partial class MainWindow : Window
	{

		/// <summary>
		/// Previous and next change the value of the mini menu target. MouseMenu1 moves to the next
		/// field, line or color group, and MouseMenu2 moves to the next thumb or padding side. Each
		/// change is saved.
		/// </summary>
		void SaveOn_MiniMenu_MouseDownOrMouseWheel(object sender, bool isButton)
		{
			var selectionButton = Settings.ButtonPanel;
			var previousOrNext = sender == ButtonMenuPrevious || sender == ButtonMenuNext;
			if (previousOrNext)
			{
				var direction = sender == ButtonMenuPrevious ? -1 : 1;
				var control = MiniMenuTarget();
				// A disabled target is left unchanged and the border is not shown.
				if (!control.IsEnabled) return;
				if (control is Slider slider)
				{
					ChangeSlider(slider, direction);
				}
				else
				{
					// FontsCB_SelectedIndex_PlusMinus1 subtracts its number from the index, so
					// buttons pass the direction negated. Next at index 4 passes -1, giving index
					// 5. A wheel step passes the direction as it is.
					FontsCB_SelectedIndex_PlusMinus1(isButton ? -direction : direction);
				}
				Show_Border_and_Buttons(false, true);
				return;
			}
			var isColorButton = selectionButton == ButtonColor.Name;
			var isMarginButton = selectionButton == ButtonMargin.Name;
			var isOtherButton = selectionButton == ButtonOther.Name;
			if (sender == MouseMenu1)
			{
				if (isColorButton)
				{
					Settings.SelectedColorField = Next(Settings.SelectedColorField, ColorGroups);
				}
				else if (isOtherButton)
				{
					Settings.SelectedOtherField = Next(Settings.SelectedOtherField,
						"WindowCornerRadiusButton",
						"WindowImageOpacityButton",
						"WindowVolumeButton",
						"WindowPaddingTButton");
				}
				else // settings with value per layout/font line.
				{
					var visibleLines = VisibleLines();
					// With no visible line, the selection stays as it is and nothing is saved.
					if (visibleLines.Count == 0) return;
					// Takes the first visible line in list order that is greater than the selected
					// one, or wraps to the first visible line. With [1, 3, 5], 3 goes to 5 and 5
					// goes to 1.
					Settings.SelectedLine = visibleLines.Where(x => x > Settings.SelectedLine).DefaultIfEmpty(visibleLines[0]).First();
				}
				SaveValues();
				return;
			}
			if (sender == MouseMenu2)
			{
				if (isColorButton)
				{
					Settings.SelectedColorThumb = Next(Settings.SelectedColorThumb,
						"ColorRThumb",
						"ColorGThumb",
						"ColorBThumb",
						"ColorAThumb");
				}
				else if (isMarginButton)
				{
					Settings.SelectedMarginThumb = Next(Settings.SelectedMarginThumb,
						"MarginTThumb",
						"MarginLThumb",
						"MarginRThumb",
						"MarginBThumb");
				}
				else if (isOtherButton && Settings.SelectedOtherField.StartsWith("WindowPadding"))
				{
					Settings.SelectedOtherField = Next(Settings.SelectedOtherField,
						"WindowPaddingTButton",
						"WindowPaddingBButton",
						"WindowPaddingLButton",
						"WindowPaddingRButton");
				}
				else return;
				SaveValues();
			}
		}

		/// <summary>
		/// Only the first matching branch runs, and a setting name that matches no branch reloads
		/// nothing. Prefix tests catch every numbered setting of a group, such as FontLine1 to
		/// FontLine5.
		/// </summary>
		void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var propertyName = e.PropertyName;
			if (propertyName == nameof(Settings.ShowOnTop))
			{
				Load_ShowOnTop_Window();
				Load_Other_Settings_Buttons();
			}
			else if (propertyName == nameof(Settings.ButtonPanel))
			{
				Settings_ButtonPanel_Changed();
			}
			else if (propertyName == nameof(Settings.SkipEnabled))
			{
				SkipEnabled_UI();
			}
			else if (propertyName.StartsWith("Alarm1")
			|| propertyName.StartsWith("Alarm2")
			|| propertyName.StartsWith("Alarm3"))
			{
				if (propertyName == nameof(Settings.Alarm3Time) || propertyName == nameof(Settings.Alarm3Week))
				{
					alarm3Snooze = false;
				}
				Load_Alarm_Settings();
				Load_Results_TimerFields(ClockNow);
				// Only a timer type change needs the result colors reloaded.
				if (propertyName.EndsWith("TimerType"))
				{
					Load_Color_Results_Colors();
				}
				SkipEnabled_UI();
			}
			else if (propertyName.StartsWith("Line") || propertyName == nameof(Settings.SelectedLayoutField))
			{
				Load_Layout_Settings_and_Results();
			}
			else if (propertyName == nameof(Settings.IsLocked))
			{
				Window_Load_IsLocked_UI();
				Load_Other_Results_TransparentWindow();
			}
			else if (propertyName == nameof(Settings.TZone))
			{
				DispatcherTimer_Tick();
			}
			else if (propertyName == nameof(Settings.SelectedLine))
			{
				Load_Help_SelectedLine_Settings();
				Load_Help_LineColors();
				Load_Font_Settings();
				Load_Margin_Settings();
			}
			else if (propertyName.StartsWith("FontLine"))
			{
				Load_Font_Settings_and_Results();
			}
			else if (propertyName == nameof(Settings.SelectedMarginThumb))
			{
				Load_Margin_Settings();
			}
			else if (propertyName.StartsWith("MarginLine"))
			{
				Load_Margin_Settings_and_Results();
			}
			else if (propertyName == nameof(Settings.SelectedColorField)
				  || propertyName == nameof(Settings.SelectedColorThumb))
			{
				Load_Color_Settings();
			}
			else if (propertyName.StartsWith("ColorGroup"))
			{
				Load_Color_Settings_and_Results();
			}
			else if (propertyName == nameof(Settings.OneLine)
				  || propertyName == nameof(Settings.WindowPadding)
				  || propertyName.StartsWith("Pattern")
				  || propertyName == nameof(Settings.WindowImageOpacity)
				  || propertyName == nameof(Settings.WindowCornerRadius)
				  || propertyName == nameof(Settings.WindowTransparent)
				  || propertyName == nameof(Settings.WindowVolume))
			{
				Load_Other_Settings_and_Results();
			}
			else if (propertyName == nameof(Settings.WindowImage))
			{
				Load_Other_Results();
			}
			else if (propertyName == nameof(Settings.SelectedOtherField) || propertyName == nameof(Settings.MediaPlaybackLimited) || propertyName == nameof(Settings.SingleInstance))
			{
				Load_Other_Settings();
			}
			else if (propertyName.StartsWith("WindowState"))
			{
				Load_MainWindow_LocationSizeState();
				Load_MediaWindow_and_ButtonsWindow_LocationSizeState();
			}
			else if (propertyName == nameof(Settings.Top) || propertyName == nameof(Settings.Left)
				  || propertyName == nameof(Settings.Width) || propertyName == nameof(Settings.Height)
				  || propertyName == nameof(Settings.TopSettings) || propertyName == nameof(Settings.LeftSettings)
				  || propertyName == nameof(Settings.WidthSettings) || propertyName == nameof(Settings.HeightSettings))
			{
				Load_MediaWindow_and_ButtonsWindow_LocationSizeState();
			}
		}

		/// <summary>
		/// Path.Combine keeps a rooted path as it is, so only relative values are resolved against
		/// the clock folder.
		/// </summary>
		static string GetFullPath(string path)
		{
			return Path.GetFullPath(Path.Combine(AppDirectory, path));
		}

		// Absolute form of a settings value; null when it is empty, a web address or an invalid path.
		internal static string FullPathOrNull(string path)
		{
			if (string.IsNullOrEmpty(path) || ClockMedia.IsWebAddress(path))
			{
				return null;
			}
			try
			{
				return GetFullPath(path);
			}
			catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
			{
				return null;
			}
		}

		// A Themes subfolder of the clock folder; the clock folder itself when the subfolder does not exist.
		internal static string GetThemesDirectory()
		{
			var folder = Path.Combine(AppDirectory, "Themes");
			return Directory.Exists(folder) ? folder : AppDirectory;
		}

		// The folder a file dialog opens: the current address when it is a folder, the folder of the current address, the folder of the last file; the themes folder otherwise.
		internal static string GetFileFieldFolder(string text, string lastFile)
		{
			var current = FullPathOrNull(FieldValue(text));
			var currentFolder = current == null ? null : Path.GetDirectoryName(current);
			var lastFolder = string.IsNullOrEmpty(lastFile) ? null : Path.GetDirectoryName(lastFile);
			return new[] { current, currentFolder, lastFolder }
				.FirstOrDefault(x => x != null && Directory.Exists(x)) ?? GetThemesDirectory();
		}

		// Paths inside the clock folder are saved relative to it; any other path is saved absolute.
		internal static string GetSettingsPath(string file)
		{
			var path = Path.GetFullPath(file); // Normalizes slashes typed in the address box.
			return RelativeInside(path, AppDirectory) ?? path;
		}

		// Field value is saved relative to the clock install folder; a web address is saved as typed.
		internal static string FieldValue(string text)
		{
			var address = (text ?? "").Trim().Trim('"').Trim(); // Paste as a quoted file path is handled.
			var path = FullPathOrNull(address);
			if (path != null) return GetSettingsPath(path); // Back-slashes typed into the box are normalized.
			// Web addresses, empty text and invalid paths are kept as the trimmed text.
			return address;
		}

		/// <summary>
		/// folder is expected to end with a separator, as WriteSettingsFile makes it. With
		/// "C:\Clock\" and "C:\Clock\Themes\a.png" the result is "Themes\a.png". The comparison
		/// ignores case, as Windows paths do.
		/// </summary>
		static string RelativeInside(string fullPath, string folder)
		{
			return fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? fullPath.Substring(folder.Length) : null;
		}

		// A relative file path that does not exist under the clock folder is looked up in the settings file folder.
		internal static string LocateRelativeFile(string path, string settingsFile)
		{
			var full = FullPathOrNull(path);
			// Empty, web, invalid and rooted values, and files found under the clock folder, are
			// returned unchanged.
			if (full == null || Path.IsPathRooted(path) || File.Exists(full))
			{
				return path;
			}
			var inSettingsFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(settingsFile)), path);
			// A file found next to the settings file is saved relative to the clock folder when
			// inside it, absolute otherwise.
			return File.Exists(inSettingsFolder) ? GetSettingsPath(inSettingsFolder) : path;
		}

		// File extensions are matched case-insensitively.
		internal static bool HasExtension(string file, params string[] extensions)
		{
			return extensions.Any(x => file.EndsWith(x, StringComparison.OrdinalIgnoreCase));
		}

		string ShowFileDialog(System.Windows.Forms.FileDialog dialog, string title, string folder,
			string filesName,               // File type shown in the dialog, such as "Settings File".
			params string[] extensions)     // Extensions of the files a selected file type matches, such as ".xml".
		{
			// The extensions ".mp3" and ".wav" give "*.mp3;*.wav". The filter then reads "Settings
			// File (*.xml)|*.xml|All files (*.*)|*.*" for ".xml".
			var patterns = string.Join(";", extensions.Select(x => "*" + x));
			dialog.Title = "Prilevik.com Clock for Computer or Tablet " + title;
			dialog.Filter = $"{filesName} ({patterns})|{patterns}|All files (*.*)|*.*";
			dialog.FilterIndex = 1;
			dialog.RestoreDirectory = true;
			dialog.InitialDirectory = folder;
			// The flag is cleared in finally, so it never stays set after the dialog closes or
			// throws.
			openFileDialogIsVisible = true;
			try
			{
				// A cancelled dialog gives null.
				return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.FileName : null;
			}
			finally
			{
				openFileDialogIsVisible = false;
			}
		}

		/// <summary>
		/// Tag holds the name of the setting the box edits. KeyDown, LostKeyboardFocus and the
		/// window mouse handler read it.
		/// </summary>
		void Field_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var field = (TextBox)sender;
			field.Tag = ReferenceEquals(sender, AlarmFileBox) ? AlarmChange(nameof(Settings.Alarm1File)) : nameof(Settings.WindowImage);
		}

		void Field_KeyDown(object sender, KeyEventArgs e)
		{
			var field = (TextBox)sender;
			switch (e.Key)
			{
				case Key.Return: Field_Save(field, (string)field.Tag, field.Text); break;
				// Escape discards the typing and shows the saved value again.
				case Key.Escape: field.Text = (string)Settings[(string)field.Tag]; break;
				// Other keys stay with the box.
				default: return;
			}
			e.Handled = true;
		}

		void Field_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var field = (TextBox)sender;
			var name = (string)field.Tag;
			// The text is captured now, so the deferred save uses what the box held when the focus
			// left.
			var text = field.Text;
			var saved = (string)Settings[name];
			// Save the address after the focus change, unless the setting has changed in the meantime.
			Dispatcher.BeginInvoke((Action)(() =>
			{
				if ((string)Settings[name] != saved)
				{
					return; // Another save already handled the address.
				}
				Field_Save(field, name, text);
			}));
		}

		// The alarm and image addresses are saved when they change while the field has no keyboard focus.
		void Field_TextChanged(object sender, TextChangedEventArgs e)
		{
			var field = (TextBox)sender;
			if (field.IsKeyboardFocusWithin) return; // Typing is saved on Return or when the focus leaves.
			Dispatcher.BeginInvoke((Action)(() =>
			{
				var name = ReferenceEquals(field, AlarmFileBox) ? AlarmChange(nameof(Settings.Alarm1File)) : nameof(Settings.WindowImage);
				// Saves only when the focus is still away and the text differs from the setting.
				// The normalized alarm address that Field_Save writes back therefore does not save
				// again.
				if (!field.IsKeyboardFocusWithin && field.Text != (string)Settings[name])
				{
					Field_Save(field, name, field.Text);
				}
			}));
		}

		// A click outside the focused address box saves its address.
		void Field_Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			var field = Keyboard.FocusedElement as TextBox;
			// Other focused elements, and no focus at all, are ignored.
			if (!ReferenceEquals(field, AlarmFileBox) && !ReferenceEquals(field, WindowImageBorderTB)) return;
			var source = e.OriginalSource as Visual;
			if (source != null && field.IsAncestorOf(source)) return; // Within the address box.
			Field_Save(field, (string)field.Tag, field.Text);
			Deselect();
		}

		void Field_Save(TextBox field, string name, string text)
		{
			var path = FieldValue(text);
			// The box gets the normalized form only while it still shows the text being saved;
			// text typed since then is kept.
			if (field.Text == text)
			{
				field.Text = path; // Normalized form in the box.
			}
			// The image has its own path: a new address goes to Background_Set, and the same
			// address is only reloaded after a failed load.
			if (name == nameof(Settings.WindowImage))
			{
				if (Settings.WindowImage != path)
				{
					Background_Set(path);
				}
				else if (ReferenceEquals(MainBackgroundImage.Background, ColorTransparent0))
				{
					backgroundFailedSource = null; // The image has failed to be loaded, so it is loaded again.
					Load_Other_Results_WindowBackgroundImage();
				}
				return;
			}
			if ((string)Settings[name] == path)
			{
				return; // Saving the same address again is not needed.
			}
			// An empty address clears the alarm file but leaves its audio choice unchanged.
			Settings[name] = path;
			if (path.Length > 0)
			{
				// An alarm with an address plays its file.
				Settings[AlarmChange(nameof(Settings.Alarm1Audio), FindFirstDigit(name))] = 3;
			}
			SaveValues();
		}

		// Shows the settings groups window; null when it is cancelled.
		SettingsFileWindow ShowSettingsFileWindow(SettingsFileWindow.Mode mode, string file = null, string[] present = null)
		{
			var isSave = mode == SettingsFileWindow.Mode.Save;
			var window = new SettingsFileWindow(mode, isSave ? Settings.SaveSettingsPreset : Settings.LoadSettingsPreset,
				Settings.CustomSettingsGroups, file, present)
			{ Owner = this };
			// The window is no larger than the working area of its screen.
			var dips = PixelsToDips(System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).WorkingArea);
			window.MaxWidth = dips.Width;
			window.MaxHeight = dips.Height;
			openFileDialogIsVisible = true;
			try
			{
				if (window.ShowDialog() != true)
				{
					return null;
				}
			}
			finally
			{
				openFileDialogIsVisible = false;
			}
			// Presets and custom groups are stored only after OK; a cancelled window leaves them
			// unchanged.
			if (isSave)
			{
				Settings.SaveSettingsPreset = window.Preset;
			}
			else
			{
				Settings.LoadSettingsPreset = window.Preset;
			}
			Settings.CustomSettingsGroups = window.CustomGroups;
			SaveValues();
			return window;
		}

		void SaveSettings_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Media_Stop();
			var window = ShowSettingsFileWindow(SettingsFileWindow.Mode.Save, null, null);
			if (window != null)
			{
				saveSettingsDialog.OverwritePrompt = true;
				saveSettingsDialog.DefaultExt = "xml";
				saveSettingsDialog.FileName = "GarvaTo-Clock.PresetName.Settings.xml";
				var file = ShowFileDialog(saveSettingsDialog, "Save Settings", GetThemeDialogFolder(Settings.LastThemeFolder), "Settings File", ".xml");
				// The last theme folder changes only after a successful write.
				if (file != null && SaveSettingsFile(file, Settings, window.CheckedKeys))
				{
					Settings.LastThemeFolder = GetSettingsPath(Path.GetDirectoryName(file));
					SaveValues();
				}
			}
			e.Handled = true;
		}

		// Write errors, such as a read-only file or a folder that Windows protects, are reported and the use continues.
		static bool SaveSettingsFile(string path, AppSettings source, string[] keys)
		{
			try
			{
				WriteSettingsFile(path, source, keys);
				return true;
			}
			catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
			{
				var message = $"Clock can't save the settings file:\r\n{path}\r\n\r\n{ex.Message}";
				if (ex is UnauthorizedAccessException)
				{
					message += "\r\n\r\nWindows lets only administrators write to some folders, such as Program Files and the Windows folder. Save the file in another folder, such as Documents; Load opens it from there. To save it next to the clock, run the clock as administrator, or move the clock to a folder where you can write files.";
				}
				MessageBox.Show(message, App.Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return false;
			}
		}

		// File paths inside the settings file folder are saved relative to that folder.
		// A settings file keeps only the settings its settings groups name.
		internal static void WriteSettingsFile(string path, AppSettings source, IEnumerable<string> keys)
		{
			// A new AppSettings is filled from source, so rewriting paths below leaves the source
			// settings unchanged.
			var settings = new AppSettings();
			foreach (var name in AppSettings.GetSettingNames()) settings[name] = source[name];
			// "C:\Themes\Blue.xml" gives "C:\Themes\". The trailing separator keeps
			// "C:\ThemesOld\a.png" from matching.
			var folder = Path.GetDirectoryName(Path.GetFullPath(path)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			foreach (var name in FilePathSettings)
			{
				var value = (string)settings[name];
				var full = FullPathOrNull(value);
				if (full != null)
				{
					settings[name] = RelativeInside(full, folder) ?? value; // A path outside the file folder stays as it is.
				}
			}
			var doc = new XDocument();
			using (var writer = doc.CreateWriter())
			{
				SettingsWriter.Value.Serialize(writer, settings);
			}
			// Only the serialized settings that the checked groups name are written.
			var names = new HashSet<string>(SettingsGroup.NamesOf(keys));
			var items = new XElement("AppSettings", doc.Root.Elements().Where(x => names.Contains(x.Name.LocalName)));
			// The Data, Items and AppSettings layout and version 4 are what ReadSettingsFile
			// requires.
			new XDocument(
				new XComment("Application Settings"),
				new XElement("Data",
					new XAttribute("Version", 4),
					new XElement("Items", items))
			).Save(path);
		}

		// A settings file is valid only when it has the settings element and the version that this clock saves.
		// names is set to the settings the settings file has values for, among AppSettings.GetSettingNames().
		internal static AppSettings ReadSettingsFile(string path, out string[] names)
		{
			// A missing file or malformed XML throws here; the caller shows the message.
			var data = XDocument.Load(path).Root;
			var version = (int?)data?.Attribute("Version");
			// A missing root or Version attribute gives null, so the message shows an empty
			// version.
			if (data?.Name != "Data" || version != 4)
			{
				throw new InvalidDataException($"Settings version mismatch! Required version: 4, {Path.GetFileName(path)} file settings version: {version}.");
			}
			var items = data.Element("Items")?.Element("AppSettings");
			if (items == null)
			{
				throw new InvalidDataException("The file has no settings:\r\n" + path);
			}
			var known = new HashSet<string>(AppSettings.GetSettingNames());
			// Elements that are not known settings are ignored, and duplicates are kept once.
			names = items.Elements().Select(x => x.Name.LocalName).Where(known.Contains).Distinct().ToArray();
			AppSettings settings;
			using (var reader = items.CreateReader())
			{
				// Settings absent from the file keep the values a new AppSettings has.
				settings = (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(reader);
			}
			// Reading a value makes its type conversion run, which rejects an invalid file.
			foreach (var name in names)
			{
				// The getter runs through reflection, so its error arrives wrapped; the inner
				// message is reported with the setting name.
				try { _ = settings[name]; }
				catch (TargetInvocationException te) { throw new InvalidDataException(name + ": " + te.InnerException.Message); }
			}
			// Separate alarm addresses of an older file are merged into one.
			MergeAlarmAddresses(settings);
			// A file with only Alarm2URL set still marks Alarm2File as present, so the merged
			// address can be loaded.
			names = names.Concat(Enumerable.Range(1, 3).Where(n => !string.IsNullOrEmpty((string)items.Element("Alarm" + n + "URL"))).Select(n => "Alarm" + n + "File")).Distinct().ToArray();
			return settings;
		}

		// An alarm has one address; an older file address and URL are merged into it, and audio 4 becomes 3.
		internal static (string file, int audio) MergeAlarmAddress(string file, string url, int audio)
		{
			var hasFile = !string.IsNullOrEmpty(file);
			var hasUrl = !string.IsNullOrEmpty(url);
			var address = hasFile && hasUrl ? (audio == 3 ? file : url) : (hasUrl ? url : file ?? "");
			return (address, audio == 4 ? 3 : audio);
		}

		internal static void MergeAlarmAddresses(AppSettings settings)
		{
			for (var n = 1; n <= 3; n++)
			{
				var file = "Alarm" + n + "File";
				var url = "Alarm" + n + "URL";
				var audio = "Alarm" + n + "Audio";
				// An alarm with no URL and audio other than 4 is left untouched.
				if (string.IsNullOrEmpty((string)settings[url]) && (int)settings[audio] != 4)
				{
					continue;
				}
				var merged = MergeAlarmAddress((string)settings[file], (string)settings[url], (int)settings[audio]);
				settings[file] = merged.file;
				// The URL is cleared so only the file setting holds the address.
				settings[url] = "";
				settings[audio] = merged.audio;
			}
		}

		// A saved folder that no longer exists, such as a deleted themes folder, falls back to the themes folder.
		static string GetThemeDialogFolder(string lastThemeFolder)
		{
			var folder = FullPathOrNull(lastThemeFolder);
			return folder != null && Directory.Exists(folder) ? folder : GetThemesDirectory();
		}

		void LoadSettings_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Media_Stop();
			var file = ShowFileDialog(openSettingsDialog, "Load Settings", GetThemeDialogFolder(Settings.LastThemeFolder), "Settings File", ".xml");
			if (file != null)
			{
				AppSettings settings = null;
				string[] present = null;
				try
				{
					settings = ReadSettingsFile(file, out present);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.GetBaseException().Message, App.Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
				var window = settings == null ? null : ShowSettingsFileWindow(SettingsFileWindow.Mode.Load, file, present);
				if (window != null)
				{
					LoadSettingsFile(file, settings, present, window.CheckedKeys);
				}
			}
			e.Handled = true;
			Cursor = null;
		}

		void LoadSettingsFile(string file, AppSettings loaded, string[] present, string[] keys)
		{
			// Only checked settings the file has values for are applied; all others keep their
			// current values.
			var names = SettingsGroup.NamesOf(keys).Intersect(present).ToArray();
			// Relative image and alarm file paths of the loaded file identify files next to the file; a value outside its folder stays as it is.
			foreach (var name in FilePathSettings.Intersect(names))
			{
				loaded[name] = LocateRelativeFile((string)loaded[name], file);
			}
			ApplySettings(loaded, names);
			// The folder is saved relative to the clock folder when inside it.
			Settings.LastThemeFolder = GetSettingsPath(Path.GetDirectoryName(file));
			SaveValues();
		}

		void ResetSettings_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Media_Stop();
			var window = ShowSettingsFileWindow(SettingsFileWindow.Mode.Reset, null, null);
			// A reset needs both OK in the groups window and Yes here.
			if (window != null && MessageBox.Show("Reset the checked settings to their defaults?", App.Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// A new AppSettings supplies the default of each checked setting.
				ApplySettings(new AppSettings(), SettingsGroup.NamesOf(window.CheckedKeys));
			}
			e.Handled = true;
			Cursor = null;
		}

		void ApplySettings(AppSettings source, string[] names)
		{
			// The handler is detached so each assignment does not reload its own part; one full
			// reload runs instead. finally reattaches it even when a load throws.
			Settings.PropertyChanged -= Settings_PropertyChanged;
			CustomSettingsAreLoading = true;
			try
			{
				foreach (var name in names)
				{
					Settings[name] = source[name];
				}
				Load_All_Settings_and_Results();
			}
			finally
			{
				CustomSettingsAreLoading = false;
				Settings.PropertyChanged += Settings_PropertyChanged;
			}
			SaveValues();
			// Window state that the handler would have loaded is applied here, since the handler
			// was off while the values changed.
			Load_ShowOnTop_Window();
			if (Settings.IsLocked)
			{
				Load_MainWindow_LocationSizeState();
				Load_MediaWindow_and_ButtonsWindow_LocationSizeState();
			}
			else
			{
				SetVisible(PanelSettings, true);
			}
		}
	}

}
