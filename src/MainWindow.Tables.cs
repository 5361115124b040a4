using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace ClockWPF
{
	// The clock's tables and the window's state.
	public partial class MainWindow : Window
	{
		#region Tables

		/// <summary>
		/// The 41 places of the clock, Line1F1 to Line5F41, as SettingsGroup's LAYOUT groups hold
		/// them line by line. The first digit of a name is its line.
		/// </summary>
		internal static readonly string[] LineFields = SettingsGroup.Groups.Where(g => g.Tab == "LAYOUT").SelectMany(g => g.Names).ToArray();

		/// <summary>
		/// Every value a place can hold, keyed as it is stored: a group with one format is stored
		/// bare ("MINUTE"), the others with their format's number ("HOUR3").
		/// </summary>
		internal static readonly Dictionary<string, TimeField> TimeFields = CreateTimeFields();

		static Dictionary<string, TimeField> CreateTimeFields()
		{
			// Invariant, so names are English and years are of the Gregorian calendar in every culture.
			var c = CultureInfo.InvariantCulture;
			// Separators and spaces are fixed text; a space is text as wide as it says, which
			// Load_Help_Layout_SpaceOpacity draws unseen.
			var fields = new Dictionary<string, TimeField>
			{
				["EMPTY"] = new TimeField(FieldColor.None),
				["SPACE1"] = new TimeField(FieldColor.Space, ":"),
				["SPACE2"] = new TimeField(FieldColor.Space, "0"),
				["SPACE3"] = new TimeField(FieldColor.Space, ":0"),
				["SPACE4"] = new TimeField(FieldColor.Space, "00"),
				["SPACE5"] = new TimeField(FieldColor.Space, "0000"),
				["SPACE6"] = new TimeField(FieldColor.Space, "00000000"),
				["YEAR1"] = new TimeField(FieldColor.Date, t => t.ToString("yy", c)),
				["YEAR2"] = new TimeField(FieldColor.Date, t => t.ToString("yyyy", c)),
				["MONTH1"] = new TimeField(FieldColor.Date, t => t.Month.ToString()),
				["MONTH2"] = new TimeField(FieldColor.Date, t => t.ToString("MM", c)),
				["MONTH3"] = new TimeField(FieldColor.Date, t => t.ToString("MMM", c).ToUpperInvariant()),
				["MONTH4"] = new TimeField(FieldColor.Date, t => t.ToString("MMMM", c).ToUpperInvariant()),
				["DAY1"] = new TimeField(FieldColor.Date, t => t.Day.ToString()),
				["DAY2"] = new TimeField(FieldColor.Date, t => t.ToString("dd", c)),
				["WDAY1"] = new TimeField(FieldColor.Week, t => (WeekDay(t) + 1).ToString()),
				["WDAY2"] = new TimeField(FieldColor.Week, t => t.ToString("ddd", c).ToUpperInvariant()),
				["WDAY3"] = new TimeField(FieldColor.Week, t => t.ToString("dddd", c).ToUpperInvariant()),
				["HOUR1"] = new TimeField(FieldColor.Time, t => t.ToString("HH", c)),
				["HOUR2"] = new TimeField(FieldColor.Time, t => t.Hour.ToString()),
				["HOUR3"] = new TimeField(FieldColor.Time, t => NarrowOne(t.Hour.ToString())),
				["HOUR4"] = new TimeField(FieldColor.Time, t => t.ToString("hh", c)),
				["HOUR5"] = new TimeField(FieldColor.Time, t => Hour12(t).ToString()),
				["HOUR6"] = new TimeField(FieldColor.Time, t => NarrowOne(Hour12(t).ToString())),
				["AMPM1"] = new TimeField(FieldColor.Time, t => t.Hour < 12 ? "A" : "P"),
				["AMPM2"] = new TimeField(FieldColor.Time, t => t.Hour < 12 ? "AM" : "PM"),
				["MINUTE"] = new TimeField(FieldColor.Time, t => t.ToString("mm", c)),
				["SECOND"] = new TimeField(FieldColor.Time, t => t.ToString("ss", c)),
				// The colon and the middle dot part the time, the period and the minus the date.
				["MDOT"] = new TimeField(FieldColor.Time, "·"),
				["COLON"] = new TimeField(FieldColor.Time, ":"),
				["PERIOD"] = new TimeField(FieldColor.Date, "."),
				["MINUS"] = new TimeField(FieldColor.Date, "-"),
			};
			// Timers have neither text nor value: Load_Results_TimerFields writes them.
			for (int alarm = 1; alarm <= 3; alarm++)
				for (int format = 1; format <= 3; format++)
					fields["A" + alarm + "TIMER" + format] = new TimeField(FieldColor.Timer);
			return fields;
		}

		static int Hour12(DateTime t) => (t.Hour + 11) % 12 + 1;

		/// <summary>
		/// In GarvaTo Simple fonts "|" is drawn as a narrow 1, so a leading 1 is written as "|":
		/// "12" gives "|2".
		/// </summary>
		static string NarrowOne(string hour) => hour[0] == '1' ? "|" + hour.Substring(1) : hour;

		/// <summary>
		/// The groups of the Colors tab, in its order; Names[0] of each is its ColorGroup… setting.
		/// </summary>
		internal static readonly SettingsGroup[] ColorSettings = SettingsGroup.Groups.Where(g => g.Tab == "COLORS").ToArray();

		// Declared after ColorSettings, which it is made from.
		internal static readonly string[] ColorGroups = ColorSettings.Select(g => g.Names[0]).ToArray();

		/// <summary>
		/// The values that one place at a time shows: TimeButton_MouseDown empties any other place
		/// that showed one of them.
		/// </summary>
		internal static readonly HashSet<string> SingleUseButtons = new HashSet<string>
		{
			"YEAR", "MONTH", "DAY", "WDAY", "HOUR", "AMPM", "MINUTE", "SECOND", "A1TIMER", "A2TIMER", "A3TIMER"
		};

		/// <summary>
		/// The clock's own fonts, first in the font list; App's resources hold a FontFamily under
		/// each name.
		/// </summary>
		internal static readonly string[] ResourcesFonts = { "GarvaTo_4Circles1", "GarvaTo_Square1", "GarvaTo_Simple1" };

		internal const string FontSample = "0123456789";

		internal static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

		internal static readonly string[] FilePathSettings = { "WindowImage", "Alarm1File", "Alarm2File", "Alarm3File" };

		/// <summary>
		/// Writes every value, defaults too, so that a settings file carries each setting of its
		/// groups: XmlSerializer leaves out a value equal to its DefaultValue, so the attribute is
		/// overridden away. A serializer with overrides generates code on each make, so it is made once.
		/// </summary>
		internal static readonly Lazy<XmlSerializer> SettingsWriter = new Lazy<XmlSerializer>(() =>
		{
			var overrides = new XmlAttributeOverrides();
			foreach (var member in typeof(AppSettings).GetMembers().Where(x => x.IsDefined(typeof(System.ComponentModel.DefaultValueAttribute), false)))
			{
				// The element name of each field stays as AppSettings gives it.
				var attributes = new XmlAttributes();
				foreach (XmlElementAttribute element in member.GetCustomAttributes(typeof(XmlElementAttribute), false)) attributes.XmlElements.Add(element);
				overrides.Add(typeof(AppSettings), member.Name, attributes);
			}
			return new XmlSerializer(typeof(AppSettings), overrides);
		});

		/// <summary>
		/// The most that two opposite sides of the window padding take together, in percent.
		/// </summary>
		internal const double MaxPadding = 90;

		/// <summary>
		/// The clock's folder, ending with a separator as RelativeInside expects.
		/// </summary>
		internal static readonly string AppDirectory =
			AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

		internal const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
		// Where Windows keeps the Run entry turned off or on in the Task Manager's Startup page.
		internal const string StartupApprovedKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\Run";
		internal const string WebView2DownloadPage = "https://developer.microsoft.com/microsoft-edge/webview2/";
		// The Evergreen bootstrapper, which downloads and installs the runtime.
		internal const string WebView2SetupUrl = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";

		/// <summary>
		/// The text colour of each of the four parts of a colour (R, G, B, A) and of a margin
		/// (T, L, R, B).
		/// </summary>
		private Brush[] PartBrushes => new Brush[] { ColorRed, ColorGreen, ColorBlueLight, ColorWhite };

		#endregion

		#region State

		private ProgramMode programMode;
		// Set while controls are filled from the settings, so their change handlers do not save.
		private bool controlsLoading;
		// Set while a settings file or a reset is applied: nothing is saved or placed meanwhile.
		private bool CustomSettingsAreLoading;
		private bool exiting;
		private bool restarting;
		// Set while the person drags or sizes the window.
		private bool isMovedByPerson;
		private bool openFileDialogIsVisible;
		private Point? _oldPointerPosition;
		private HwndSource previewSource;

		private PlayerView alarmView;
		private SoundPlayer soundPlayer;
		// The medium (1, 2 built-in sounds, 3 file or page) and the alarm that play; 0 when none.
		private int mediaIsPlaying;
		private int alarmIsPlaying;
		// Alarm 3 was set by the snooze button, so it rings once.
		private bool alarm3Snooze;

		private BackgroundWindow backgroundWindow;
		private string backgroundSource;
		private string backgroundFailedSource;
		private int backgroundNetworkRetries;

		private DispatcherTimer displayChangeTimer;
		private IntPtr displayNotification;
		private bool displayOff;
		private bool sessionLocked;
		private bool sessionDisconnected;
		private bool webView2Installing;

		#endregion
	}
}
