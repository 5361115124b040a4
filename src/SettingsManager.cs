using GarvaTo.ClassLibrary.Configuration;

namespace ClockWPF
{
	/// <summary>The clock's own settings store.</summary>
	internal static class SettingsManager
	{
		/// <summary>
		/// Loaded from the user's application data folder when the program starts, so Items[0]
		/// always exists. UiTreeExporter replaces it for an export; SaveValues writes it.
		/// </summary>
		public static SettingsData<AppSettings> AppSettings { get; set; } = new SettingsData<AppSettings>("Settings.xml", true, null, null) { Version = 4 }.Load();
	}
}
