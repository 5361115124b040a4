using GarvaTo.ClassLibrary.Configuration;
using System;
using System.IO;
using System.Text;

namespace ClockWPF
{
	public static class UiTreeExporter
	{
		public static void Export(string folder)
		{
			// A settings file of its own, in the temporary folder, keeps the export away from the user's settings; it is deleted when the export ends.
			string own = TemporarySettingsFile(System.Diagnostics.Process.GetCurrentProcess().Id);
			// Fresh default settings replace the current ones, so the windows built for the export
			// read defaults rather than the user's values.
			SettingsManager.AppSettings = new GarvaTo.ClassLibrary.Configuration.SettingsData<AppSettings>(Path.GetFileName(own),
				true, null, null) { XmlFile = new FileInfo(own), Version = 4, Items = { new AppSettings() } };
			try
			{
				// An empty folder becomes "docs". Path.Combine keeps a relative folder under the
				// program's folder and uses an absolute one as it is.
				Write(Read(new MainWindow(false)), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrWhiteSpace(folder) ? "docs" : folder));
			}
			finally { if (File.Exists(own)) File.Delete(own); }
		}

		/// <summary>The settings file for an export, in the temporary folder, named by the process id.</summary>
		public static string TemporarySettingsFile(int processId) { return Path.Combine(Path.GetTempPath(), "Contoso-Clock-ExportUi-" + processId + ".xml"); }

		/// <param name="clock">the main window, never shown</param>
		public static UiNode Read(MainWindow clock)
		{
			// The program's name comes from the Windows Forms company and product names.
			var root = new UiNode { Name = System.Windows.Forms.Application.CompanyName + " " + System.Windows.Forms.Application.ProductName, Role = "Program" };
			// the clock window, its alarm buttons, the settings file window, and the tray menu
			root.Add(Section(clock, "App", "The clock window: the clock face, the buttons over it, and the settings panel that opens below it."));
			root.Add(Section(clock.AlarmButtons, "Alarm buttons", "Shown over the clock while an alarm plays: stop, snooze, alarm 3, full screen, move, and stop media on mouse move."));
			// the same one window that the SAVE, LOAD and RESET SETTINGS buttons of the OTHER tab share
			root.Add(Section(new SettingsFileWindow(SettingsFileWindow.Mode.Save, "Custom", null, null, null), "Settings file window",
				"Opens from the SAVE, LOAD and RESET SETTINGS buttons of the Other tab, and asks which settings to use. It is shown here as for saving. When loading, the groups that the file does not have are disabled, and the button says Load. For a reset, it says Reset..."));
			var tray = new UiNode { Name = "Tray", Role = "Section", Description = "The menu behind the clock icon in the notification area, opened with either mouse button." };
			// A tray item the catalogue does not describe still becomes a node, with no name or
			// description.
			foreach (var item in clock.TrayMenu)
			{
				var text = UiText.Find("Tray", item.key);
				tray.Add(new UiNode { Name = text?.Name, Description = text?.Purpose, Role = "Button" });
			}
			root.Add(tray);
			return root;
		}

		/// <summary>One window, read from its own control tree.</summary>
		static UiNode Section(System.Windows.Window window, string name, string description)
		{
			// a control that was renamed or removed without changing the map is caught on every export
			string[] missing = UiText.Missing(window);
			// The export stops here rather than writing documentation that leaves out a described
			// control.
			if (missing.Length > 0) throw new InvalidOperationException("UiCatalog describes elements that " + window.GetType().Name + " doesn't have: " + string.Join(", ", missing));
			var node = UiTreeWalker.Read(window);
			// The walker's name, role and hidden flag are overwritten. The window is never shown,
			// so its own visibility would mark the whole section hidden.
			node.Name = name; node.Role = "Section"; node.Description = description; node.Id = window.GetType().Name; node.Hidden = false;
			return node;
		}

		public static void Write(UiNode root, string folder)
		{
			Directory.CreateDirectory(folder);
			string json = Path.Combine(folder, BaseName + ".json");
			string markdown = Path.Combine(folder, BaseName + ".md");
			// Both files are written as UTF-8 without a byte order mark.
			var utf8 = new UTF8Encoding(false);
			// the library's own JSON serializer, indented with tabs
			File.WriteAllText(json, GarvaTo.ClassLibrary.Runtime.Serializer.FormatJson(
				GarvaTo.ClassLibrary.Runtime.Serializer.SerializeToJson(root, Encoding.UTF8), "\t"), utf8);
			File.WriteAllText(markdown, UiTreeMarkdown.Write(root), utf8);
		}

		public const string Argument = "ExportUi";
		public const string BaseName = "ui-tree-wpf";
	}
}
