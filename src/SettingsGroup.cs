using System.Collections.Generic;
using System.Linq;

namespace ClockWPF
{
	/// <summary>
	/// Settings that a settings file saves, loads or resets together: one check box of the settings
	/// file window, under its tab of the settings panel.
	/// </summary>
	public sealed class SettingsGroup
	{
		public readonly string Key;
		public readonly string Tab;
		public readonly string Label;
		/// <summary>The preset that checks the group besides ALL: "Theme", "User", or null for none.</summary>
		public readonly string Preset;
		public readonly string[] Names;

		SettingsGroup(string key, string tab, string label, string preset, params string[] names)
		{
			Key = key;
			Tab = tab;
			Label = label;
			Preset = preset;
			Names = names;
		}

		const string Theme = "Theme";
		const string User = "User";

		/// <summary>
		/// Every setting that a settings file carries is in exactly one group. Left out are the
		/// settings panel's own state (ButtonPanel, the Selected… settings), the settings file
		/// window's own (CustomSettingsGroups, the presets, LastThemeFolder), the old alarm
		/// addresses (Alarm…URL, merged into Alarm…File when a file is read) and the constant
		/// WidthDefault and HeightDefault. Only strings are held, so tests can read this without WPF.
		/// </summary>
		public static readonly SettingsGroup[] Groups = Make().ToArray();

		static IEnumerable<SettingsGroup> Make()
		{
			for (int n = 1; n <= 3; n++)
			{
				string alarm = "Alarm" + n;
				string tab = "ALARM " + n;
				// Only alarm 3 has the snooze timer and the timer control.
				var time = new[] { "Time", "TimeSelected", "TimerType", "TimerRepeat", "Enabled", "Once", "Week" }
					.Concat(n == 3 ? new[] { "TimerOn", "TimerControlEnabled" } : new string[0]);
				yield return new SettingsGroup(alarm + "Time", tab, "Time and days", User, time.Select(x => alarm + x).ToArray());
				yield return new SettingsGroup(alarm + "Audio", tab, "Sound", User,
					new[] { "Audio", "File", "Loop", "Navigate", "HideBrowser" }.Select(x => alarm + x).ToArray());
			}
			// The places of each line, numbered on through the lines: Line1F1 to Line1F13, Line2F14 …
			int[] places = { 13, 13, 5, 5, 5 };
			for (int line = 1, first = 1; line <= 5; first += places[line - 1], line++)
				yield return new SettingsGroup("LayoutLine" + line, "LAYOUT", "Line " + line, Theme,
					Enumerable.Range(first, places[line - 1]).Select(x => "Line" + line + "F" + x).ToArray());
			for (int line = 1; line <= 5; line++)
				yield return new SettingsGroup("FontLine" + line, "FONTS", "Line " + line, Theme, "FontLine" + line);
			// In the order of AppSettings; Names[0] is the colour setting that the Colors tab shows.
			foreach (var color in new[] { "Date", "Time", "Week", "Pattern", "Background", "Up", "Down" })
				yield return new SettingsGroup("ColorGroup" + color, "COLORS",
					color == "Week" ? "Week day" : color == "Up" ? "Count-up" : color == "Down" ? "Count-down" : color, Theme, "ColorGroup" + color);
			for (int line = 1; line <= 5; line++)
				yield return new SettingsGroup("MarginLine" + line, "MARGINS", "Line " + line, Theme, "MarginLine" + line);
			yield return new SettingsGroup("Background", "OTHER", "Background", Theme, "WindowImage", "WindowImageOpacity");
			yield return new SettingsGroup("Padding", "OTHER", "Padding and corners", Theme, "WindowPadding", "WindowCornerRadius");
			yield return new SettingsGroup("OneLine", "OTHER", "One line", Theme, "OneLine");
			yield return new SettingsGroup("Patterns", "OTHER", "Patterns", Theme,
				Enumerable.Range(1, 5).SelectMany(x => new[] { "Pattern" + x + "TextEnabled", "Pattern" + x + "SpaceEnabled" }).ToArray());
			yield return new SettingsGroup("TimeZone", "OTHER", "Time zone", User, "TZone");
			yield return new SettingsGroup("Volume", "OTHER", "Volume", User, "WindowVolume");
			// Where the clock is on the screen, in both placements (with and without the settings
			// panel), and how its window stays there.
			yield return new SettingsGroup("Window", "OTHER", "Window", User,
				new[] { "DeviceName", "DeviceBounds", "WindowState", "Top", "Left", "Width", "Height" }.SelectMany(x => new[] { x, x + "Settings" })
				.Concat(new[] { "ShowOnTop", "IsLocked", "WindowTransparent" }).ToArray());
			yield return new SettingsGroup("Options", "OTHER", "Options", null, "SkipEnabled", "MediaPlaybackLimited", "SingleInstance");
		}

		/// <summary>The names of the settings of the groups with these keys, each once.</summary>
		public static string[] NamesOf(IEnumerable<string> keys)
		{
			return Groups.Where(x => keys.Contains(x.Key)).SelectMany(x => x.Names).ToArray();
		}
	}
}
