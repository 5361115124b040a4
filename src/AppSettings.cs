/*
 * Holds application settings in one object that raises PropertyChanged from its notifying setters
 * and can be written and read by XmlSerializer. Most values sit in private backing fields behind
 * plain properties. Colors, margins, padding and alarm times are kept as strings in public fields,
 * which the serializer writes under their XmlElement names, and the typed properties over those
 * strings are XmlIgnore and convert on every get and set. The constructor fills defaults from
 * DefaultValue attributes, first on properties and then on those public fields. The static helpers
 * and the string indexer reach properties by reflection, so property names double as setting keys.
 */
using GarvaTo.ClassLibrary.Runtime;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace ClockWPF
{
	/// <summary>
	/// XmlSerializer stores public properties by property name and the public fields by their
	/// XmlElement names. Renaming a public property or an XmlElement therefore changes the stored
	/// XML and the keys returned by GetSettingNames.
	/// </summary>
	public class AppSettings : INotifyPropertyChanged
	{

		/// <summary>
		/// Private backing fields are never serialized themselves; their values reach the XML only
		/// through the public property that wraps each one.
		/// </summary>
		string _ButtonPanel;
		string _SelectedColorField;
		string _SelectedColorThumb;
		/// <summary>
		/// Public so XmlSerializer writes it as the ColorGroupDate element, in the #AARRGGBB text
		/// that BrushConverter reads back. The SolidColorBrush property of the same name is
		/// XmlIgnore, so there is no second element for it.
		/// </summary>
		[XmlElement("ColorGroupDate")]
		[DefaultValue("#FF787878")]
		public string _ColorGroupDate;
		[XmlElement("ColorGroupTime")]
		[DefaultValue("#FF787878")]
		public string _ColorGroupTime;
		[XmlElement("ColorGroupWeek")]
		[DefaultValue("#FF0079D7")]
		public string _ColorGroupWeek;
		[XmlElement("ColorGroupPattern")]
		[DefaultValue("#05FFFFFF")]
		public string _ColorGroupPattern;
		[XmlElement("ColorGroupBackground")]
		[DefaultValue("#FF000000")]
		public string _ColorGroupBackground;
		[XmlElement("ColorGroupUp")]
		[DefaultValue("#FF008888")]
		public string _ColorGroupUp;
		[XmlElement("ColorGroupDown")]
		[DefaultValue("#FF0079D7")]
		public string _ColorGroupDown;
		/// <summary>
		/// Pattern flags come in Text and Space sets of five, one pair per pattern number.
		/// </summary>
		bool _Pattern1TextEnabled;
		bool _Pattern2TextEnabled;
		bool _Pattern3TextEnabled;
		bool _Pattern4TextEnabled;
		bool _Pattern5TextEnabled;
		bool _Pattern1SpaceEnabled;
		bool _Pattern2SpaceEnabled;
		bool _Pattern3SpaceEnabled;
		bool _Pattern4SpaceEnabled;
		bool _Pattern5SpaceEnabled;
		int _SelectedLine;
		string _FontLine1;
		string _FontLine2;
		string _FontLine3;
		string _FontLine4;
		string _FontLine5;
		string _SelectedMarginThumb;
		/// <summary>
		/// Thickness text, parsed with the invariant culture by the MarginLine properties;
		/// "0,0,0,0" gives Left, Top, Right and Bottom of 0.
		/// </summary>
		[XmlElement("MarginLine1")]
		[DefaultValue("0,0,0,0")]
		public string _MarginLine1;
		[XmlElement("MarginLine2")]
		[DefaultValue("0,0,0,0")]
		public string _MarginLine2;
		[XmlElement("MarginLine3")]
		[DefaultValue("0,0,0,0")]
		public string _MarginLine3;
		[XmlElement("MarginLine4")]
		[DefaultValue("0,0,0,0")]
		public string _MarginLine4;
		[XmlElement("MarginLine5")]
		[DefaultValue("0,0,0,0")]
		public string _MarginLine5;
		/// <summary>
		/// The window values come in pairs: each Settings twin keeps its own state, position and
		/// size, with the same default as its partner.
		/// </summary>
		WindowState _WindowState;
		WindowState _WindowStateSettings;
		double _Top;
		double _Left;
		double _TopSettings;
		double _LeftSettings;
		double _Width;
		double _Height;
		double _WidthSettings;
		double _HeightSettings;
		string _WindowImage;
		double _WindowImageOpacity;
		double _WindowVolume;
		string _LastThemeFolder;
		string _CustomSettingsGroups;
		string _SaveSettingsPreset;
		string _LoadSettingsPreset;
		string _SelectedOtherField;
		/// <summary>
		/// Backs WindowCornerRadius; the XML element takes the property name, not this field's
		/// name.
		/// </summary>
		double _CornerRadius;
		bool _WindowTransparent;
		/// <summary>
		/// Stored like the MarginLine fields and converted by the WindowPadding property the same
		/// way.
		/// </summary>
		[XmlElement("WindowPadding")]
		[DefaultValue("0,0,0,0")]
		public string _WindowPadding;
		bool _OneLine;
		bool _ShowOnTop;
		bool _IsLocked;
		int _TZone;
		string _SelectedLayoutField;
		/// <summary>
		/// Layout slots are numbered across lines rather than from 1 on each line. Line1 holds F1
		/// to F13 and Line2 holds F14 to F26, while Line3, Line4 and Line5 hold five slots each
		/// (F27–F31, F32–F36, F37–F41), 41 slots in all.
		/// </summary>
		string _Line1F1;
		string _Line1F2;
		string _Line1F3;
		string _Line1F4;
		string _Line1F5;
		string _Line1F6;
		string _Line1F7;
		string _Line1F8;
		string _Line1F9;
		string _Line1F10;
		string _Line1F11;
		string _Line1F12;
		string _Line1F13;
		string _Line2F14;
		string _Line2F15;
		string _Line2F16;
		string _Line2F17;
		string _Line2F18;
		string _Line2F19;
		string _Line2F20;
		string _Line2F21;
		string _Line2F22;
		string _Line2F23;
		string _Line2F24;
		string _Line2F25;
		string _Line2F26;
		string _Line3F27;
		string _Line3F28;
		string _Line3F29;
		string _Line3F30;
		string _Line3F31;
		string _Line4F32;
		string _Line4F33;
		string _Line4F34;
		string _Line4F35;
		string _Line4F36;
		string _Line5F37;
		string _Line5F38;
		string _Line5F39;
		string _Line5F40;
		string _Line5F41;
		/// <summary>
		/// Alarm times are stored as TimeSpan text, so "00:10:00" is ten minutes and "08:30:00" is
		/// eight hours thirty minutes. A span with days, such as one day two hours, is written by
		/// the setter as "1.02:00:00".
		/// </summary>
		[XmlElement("Alarm1TimeSelected")]
		[DefaultValue("00:10:00")]
		public string _Alarm1TimeSelected;
		[XmlElement("Alarm2TimeSelected")]
		[DefaultValue("00:10:00")]
		public string _Alarm2TimeSelected;
		[XmlElement("Alarm3TimeSelected")]
		[DefaultValue("00:10:00")]
		public string _Alarm3TimeSelected;
		bool _Alarm1TimerRepeat;
		bool _Alarm2TimerRepeat;
		bool _Alarm3TimerRepeat;
		bool _Alarm3TimerOn;
		int _Alarm1TimerType;
		int _Alarm2TimerType;
		int _Alarm3TimerType;
		bool _Alarm3TimerControlEnabled;
		[XmlElement("Alarm1Time")]
		[DefaultValue("08:30:00")]
		public string _Alarm1Time;
		[XmlElement("Alarm2Time")]
		[DefaultValue("23:30:00")]
		public string _Alarm2Time;
		[XmlElement("Alarm3Time")]
		[DefaultValue("00:10:00")]
		public string _Alarm3Time;
		bool _Alarm1Enabled;
		bool _Alarm2Enabled;
		bool _Alarm3Enabled;
		int _Alarm1Audio;
		int _Alarm2Audio;
		int _Alarm3Audio;
		string _Alarm1File;
		string _Alarm2File;
		string _Alarm3File;
		bool _Alarm1Loop;
		bool _Alarm2Loop;
		bool _Alarm3Loop;
		string _Alarm1URL;
		string _Alarm2URL;
		string _Alarm3URL;
		bool _Alarm1Navigate;
		bool _Alarm2Navigate;
		bool _Alarm3Navigate;
		bool _Alarm1HideBrowser;
		bool _Alarm2HideBrowser;
		bool _Alarm3HideBrowser;
		bool _SkipEnabled;
		bool _Alarm1Once;
		bool _Alarm2Once;
		bool _Alarm3Once;
		/// <summary>
		/// Each holds seven characters of 1 or 0, as in the defaults "1111100" and "1111111";
		/// nothing in this class checks the length or the characters.
		/// </summary>
		string _Alarm1Week;
		string _Alarm2Week;
		string _Alarm3Week;
		bool _MediaPlaybackLimited;
		bool _SingleInstance;

		/// <summary>
		/// Raised by OnPropertyChanged from every setter that calls it. The six auto-properties
		/// DeviceName, DeviceNameSettings, DeviceBounds, DeviceBoundsSettings, WidthDefault and
		/// HeightDefault never raise it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName supplies the calling setter's property name, so ColorGroupDate's setter
		/// reports "ColorGroupDate" and not the field _ColorGroupDate it changed. Any caller other
		/// than the property itself must pass the name explicitly.
		/// </summary>
		protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]
		string propertyName = null)
		{
			// The null-conditional call does nothing while no handler is subscribed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Always reflects over AppSettings whatever T is, and matches PropertyType exactly, so a
		/// base type or subclass of T is not included. GetProperties&lt;SolidColorBrush&gt;()
		/// returns the seven ColorGroup properties, and GetProperties&lt;Thickness&gt;() returns
		/// MarginLine1 to MarginLine5 plus WindowPadding. Reflection returns them in no guaranteed
		/// order.
		/// </summary>
		public static System.Reflection.PropertyInfo[] GetProperties<T>()
		{
			return typeof(AppSettings).GetProperties().Where(x => x.PropertyType == typeof(T)).ToArray();
		}

		/// <summary>
		/// The index-parameter test drops the string indexer, which is writable too. Because every
		/// other public property here has a setter, the result is all of them, including the
		/// XmlIgnore typed ones and the auto-properties. These names are the keys the indexer
		/// accepts.
		/// </summary>
		public static string[] GetSettingNames()
		{
			return typeof(AppSettings).GetProperties()
			   .Where(x => x.CanWrite && x.GetIndexParameters().Length == 0)
			   .Select(x => x.Name).ToArray();
		}

		/// <summary>
		/// Shared by the color and Thickness accessors. As field initializers they are created
		/// before the constructor body runs, so the default-setting code can already go through
		/// those accessors.
		/// </summary>
		System.Windows.Media.BrushConverter BC = new System.Windows.Media.BrushConverter();
		System.Windows.ThicknessConverter TC = new System.Windows.ThicknessConverter();

		/// <summary>
		/// XmlSerializer also calls this parameterless constructor before it reads elements. Any
		/// element missing from the XML therefore keeps the default set here.
		/// </summary>
		public AppSettings()
		{
			// Load all defalt values.
			this.ResetPropertiesToDefault();
			// Manually set default values of fields becuase .ResetPropertiesToDefault() will not do it.
			var setters = typeof(AppSettings).GetFields().Where(x => Attribute.IsDefined(x, typeof(DefaultValueAttribute)));
			// GetFields() with no flags returns public fields only, so the loop reaches exactly
			// the public string fields behind the typed properties. Without it those fields would
			// be left null, and a getter such as Alarm1Time's would throw from TimeSpan.Parse.
			foreach (var setter in setters)
			{
				var attr = setter.GetCustomAttribute<DefaultValueAttribute>();
				// Every field DefaultValue here is a string on a string field, so SetValue needs
				// no conversion.
				setter.SetValue(this, attr.Value);
			}
		}

		/// <summary>
		/// Looks the property up by exact, case-sensitive name. An unknown name makes GetProperty
		/// return null, and the following call then throws NullReferenceException. Setting goes
		/// through the property's own setter, so notification and string conversion still happen.
		/// The value must already have the property's type: for "Alarm1Time" that is a TimeSpan,
		/// not the text "08:30:00".
		/// </summary>
		public object this[string name]
		{
			get => typeof(AppSettings).GetProperty(name).GetValue(this);
			set => typeof(AppSettings).GetProperty(name).SetValue(this, value);
		}

		/// <summary>
		/// Reads the attribute from the property, not the field. The typed properties such as
		/// ColorGroupDate or Alarm1Time carry none, so they return default(T). The cast unboxes, so
		/// T must be exactly the type stored in the attribute: [DefaultValue(800)] holds an int and
		/// is read with GetDefaultValue&lt;int&gt;, while WindowState's default is read with
		/// WindowState.
		/// </summary>
		public T GetDefaultValue<T>(string name)
		{
			var attr = (DefaultValueAttribute)GetType().GetProperty(name)
				.GetCustomAttributes(true).FirstOrDefault(x => x is DefaultValueAttribute);
			// Properties without a DefaultValue, such as CustomSettingsGroups, fall through to
			// default(T), which is null for string.
			if (attr != null)
				return (T)attr.Value;
			return default(T);

		}

		//PROPERTIES

		[DefaultValue("ButtonLayout")] public string ButtonPanel { get => _ButtonPanel; set { _ButtonPanel = value; OnPropertyChanged(); } }
		/// <summary>
		/// Holds the name of another setting, ColorGroupDate by default, as plain text; nothing
		/// here checks it against the real property names.
		/// </summary>
		[DefaultValue("ColorGroupDate")] public string SelectedColorField { get => _SelectedColorField; set { _SelectedColorField = value; OnPropertyChanged(); } }
		[DefaultValue("ColorRThumb")] public string SelectedColorThumb { get => _SelectedColorThumb; set { _SelectedColorThumb = value; OnPropertyChanged(); } }

		/// <summary>
		/// Each read parses the stored string anew, and each write keeps only BrushConverter's text
		/// form of the brush. Like every notifying setter, it raises PropertyChanged on each
		/// assignment, even when the value has not changed.
		/// </summary>
		[XmlIgnore] public SolidColorBrush ColorGroupDate { get => (SolidColorBrush)BC.ConvertFromString(_ColorGroupDate); set { _ColorGroupDate = BC.ConvertToString(value); OnPropertyChanged(); } }
		[XmlIgnore] public SolidColorBrush ColorGroupTime { get => (SolidColorBrush)BC.ConvertFromString(_ColorGroupTime); set { _ColorGroupTime = BC.ConvertToString(value); OnPropertyChanged(); } }
		[XmlIgnore] public SolidColorBrush ColorGroupWeek { get => (SolidColorBrush)BC.ConvertFromString(_ColorGroupWeek); set { _ColorGroupWeek = BC.ConvertToString(value); OnPropertyChanged(); } }
		[XmlIgnore] public SolidColorBrush ColorGroupPattern { get => (SolidColorBrush)BC.ConvertFromString(_ColorGroupPattern); set { _ColorGroupPattern = BC.ConvertToString(value); OnPropertyChanged(); } }
		[XmlIgnore] public SolidColorBrush ColorGroupBackground { get => (SolidColorBrush)BC.ConvertFromString(_ColorGroupBackground); set { _ColorGroupBackground = BC.ConvertToString(value); OnPropertyChanged(); } }
		[XmlIgnore] public SolidColorBrush ColorGroupUp { get => (SolidColorBrush)BC.ConvertFromString(_ColorGroupUp); set { _ColorGroupUp = BC.ConvertToString(value); OnPropertyChanged(); } }
		[XmlIgnore] public SolidColorBrush ColorGroupDown { get => (SolidColorBrush)BC.ConvertFromString(_ColorGroupDown); set { _ColorGroupDown = BC.ConvertToString(value); OnPropertyChanged(); } }

		/// <summary>
		/// Patterns 1 and 2 start enabled and patterns 3 to 5 disabled, for both the Text and the
		/// Space flags.
		/// </summary>
		[DefaultValue(true)] public bool Pattern1TextEnabled { get => _Pattern1TextEnabled; set { _Pattern1TextEnabled = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool Pattern2TextEnabled { get => _Pattern2TextEnabled; set { _Pattern2TextEnabled = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Pattern3TextEnabled { get => _Pattern3TextEnabled; set { _Pattern3TextEnabled = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Pattern4TextEnabled { get => _Pattern4TextEnabled; set { _Pattern4TextEnabled = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Pattern5TextEnabled { get => _Pattern5TextEnabled; set { _Pattern5TextEnabled = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool Pattern1SpaceEnabled { get => _Pattern1SpaceEnabled; set { _Pattern1SpaceEnabled = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool Pattern2SpaceEnabled { get => _Pattern2SpaceEnabled; set { _Pattern2SpaceEnabled = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Pattern3SpaceEnabled { get => _Pattern3SpaceEnabled; set { _Pattern3SpaceEnabled = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Pattern4SpaceEnabled { get => _Pattern4SpaceEnabled; set { _Pattern4SpaceEnabled = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Pattern5SpaceEnabled { get => _Pattern5SpaceEnabled; set { _Pattern5SpaceEnabled = value; OnPropertyChanged(); } }

		/// <summary>
		/// Defaults to 1, the first of the five lines that have a font, a margin and layout slots.
		/// </summary>
		[DefaultValue(1)] public int SelectedLine { get => _SelectedLine; set { _SelectedLine = value; OnPropertyChanged(); } }

		[DefaultValue("GarvaTo_4Circles1")] public string FontLine1 { get => _FontLine1; set { _FontLine1 = value; OnPropertyChanged(); } }
		[DefaultValue("GarvaTo_Square1")] public string FontLine2 { get => _FontLine2; set { _FontLine2 = value; OnPropertyChanged(); } }
		[DefaultValue("GarvaTo_4Circles1")] public string FontLine3 { get => _FontLine3; set { _FontLine3 = value; OnPropertyChanged(); } }
		[DefaultValue("GarvaTo_4Circles1")] public string FontLine4 { get => _FontLine4; set { _FontLine4 = value; OnPropertyChanged(); } }
		[DefaultValue("GarvaTo_4Circles1")] public string FontLine5 { get => _FontLine5; set { _FontLine5 = value; OnPropertyChanged(); } }

		[DefaultValue("MarginTThumb")] public string SelectedMarginThumb { get => _SelectedMarginThumb; set { _SelectedMarginThumb = value; OnPropertyChanged(); } }

		/// <summary>
		/// The invariant culture keeps the stored text the same on every machine, so "0,0,0,0"
		/// reads as four lengths whatever the user's culture uses as its number separators.
		/// </summary>
		[XmlIgnore] public Thickness MarginLine1 { get => (Thickness)TC.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, _MarginLine1); set { _MarginLine1 = TC.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, value); OnPropertyChanged(); } }
		[XmlIgnore] public Thickness MarginLine2 { get => (Thickness)TC.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, _MarginLine2); set { _MarginLine2 = TC.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, value); OnPropertyChanged(); } }
		[XmlIgnore] public Thickness MarginLine3 { get => (Thickness)TC.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, _MarginLine3); set { _MarginLine3 = TC.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, value); OnPropertyChanged(); } }
		[XmlIgnore] public Thickness MarginLine4 { get => (Thickness)TC.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, _MarginLine4); set { _MarginLine4 = TC.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, value); OnPropertyChanged(); } }
		[XmlIgnore] public Thickness MarginLine5 { get => (Thickness)TC.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, _MarginLine5); set { _MarginLine5 = TC.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, value); OnPropertyChanged(); } }

		/// <summary>
		/// Auto-property with no backing field and no notification; bindings are not told when it
		/// changes.
		/// </summary>
		[DefaultValue(@"\\.\DISPLAY1")] public string DeviceName { get; set; }
		[DefaultValue(@"\\.\DISPLAY1")] public string DeviceNameSettings { get; set; }

		/// <summary>
		/// Defaults to an empty string; it has no notification, just like DeviceName.
		/// </summary>
		[DefaultValue("")] public string DeviceBounds { get; set; }
		[DefaultValue("")] public string DeviceBoundsSettings { get; set; }

		/// <summary>
		/// Both window states start Maximized, so the Top, Left, Width and Height defaults apply
		/// only once a window leaves that state.
		/// </summary>
		[DefaultValue(WindowState.Maximized)] public WindowState WindowState { get => _WindowState; set { _WindowState = value; OnPropertyChanged(); } }
		[DefaultValue(WindowState.Maximized)] public WindowState WindowStateSettings { get => _WindowStateSettings; set { _WindowStateSettings = value; OnPropertyChanged(); } }


		[DefaultValue(0)] public double Top { get => _Top; set { _Top = value; OnPropertyChanged(); } }
		[DefaultValue(0)] public double Left { get => _Left; set { _Left = value; OnPropertyChanged(); } }

		[DefaultValue(0)] public double TopSettings { get => _TopSettings; set { _TopSettings = value; OnPropertyChanged(); } }
		[DefaultValue(0)] public double LeftSettings { get => _LeftSettings; set { _LeftSettings = value; OnPropertyChanged(); } }

		/// <summary>
		/// Share the 800 by 450 default of Width and Height, but as auto-properties they raise no
		/// notification.
		/// </summary>
		[DefaultValue(800)] public double WidthDefault { get; set; }
		[DefaultValue(450)] public double HeightDefault { get; set; }

		[DefaultValue(800)] public double Width { get => _Width; set { _Width = value; OnPropertyChanged(); } }
		[DefaultValue(450)] public double Height { get => _Height; set { _Height = value; OnPropertyChanged(); } }

		[DefaultValue(800)] public double WidthSettings { get => _WidthSettings; set { _WidthSettings = value; OnPropertyChanged(); } }
		[DefaultValue(450)] public double HeightSettings { get => _HeightSettings; set { _HeightSettings = value; OnPropertyChanged(); } }

		[DefaultValue("")] public string WindowImage { get => _WindowImage; set { _WindowImage = value; OnPropertyChanged(); } }
		/// <summary>
		/// Opacity starts at 100 and volume at 50; neither setter limits the range.
		/// </summary>
		[DefaultValue(100)] public double WindowImageOpacity { get => _WindowImageOpacity; set { _WindowImageOpacity = value; OnPropertyChanged(); } }
		[DefaultValue(50)] public double WindowVolume { get => _WindowVolume; set { _WindowVolume = value; OnPropertyChanged(); } }
		[DefaultValue("")] public string LastThemeFolder { get => _LastThemeFolder; set { _LastThemeFolder = value; OnPropertyChanged(); } }
		     /// <summary>
		     /// Has no DefaultValue, so neither default step in the constructor gives it a value
		     /// from an attribute.
		     /// </summary>
		     public string CustomSettingsGroups { get => _CustomSettingsGroups; set { _CustomSettingsGroups = value; OnPropertyChanged(); } }
		[DefaultValue("Custom")] public string SaveSettingsPreset { get => _SaveSettingsPreset; set { _SaveSettingsPreset = value; OnPropertyChanged(); } }
		[DefaultValue("Theme")] public string LoadSettingsPreset { get => _LoadSettingsPreset; set { _LoadSettingsPreset = value; OnPropertyChanged(); } }
		[DefaultValue("WindowCornerRadiusButton")] public string SelectedOtherField { get => _SelectedOtherField; set { _SelectedOtherField = value; OnPropertyChanged(); } }
		/// <summary>
		/// Backed by _CornerRadius despite the different name; it serializes as WindowCornerRadius.
		/// </summary>
		[DefaultValue(0)] public double WindowCornerRadius { get => _CornerRadius; set { _CornerRadius = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool WindowTransparent { get => _WindowTransparent; set { _WindowTransparent = value; OnPropertyChanged(); } }
		/// <summary>
		/// Converted exactly like the MarginLine properties, from the public _WindowPadding string.
		/// </summary>
		[XmlIgnore] public Thickness WindowPadding { get => (Thickness)TC.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, _WindowPadding); set { _WindowPadding = TC.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, value); OnPropertyChanged(); } }
		[DefaultValue(false)] public bool OneLine { get => _OneLine; set { _OneLine = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool ShowOnTop { get => _ShowOnTop; set { _ShowOnTop = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool IsLocked { get => _IsLocked; set { _IsLocked = value; OnPropertyChanged(); } }
		/// <summary>
		/// An int with default 0; the setter accepts any value.
		/// </summary>
		[DefaultValue(0)] public int TZone { get => _TZone; set { _TZone = value; OnPropertyChanged(); } }

		/// <summary>
		/// Defaults to "Line1F1", the name of the first layout slot property.
		/// </summary>
		[DefaultValue("Line1F1")] public string SelectedLayoutField { get => _SelectedLayoutField; set { _SelectedLayoutField = value; OnPropertyChanged(); } }

		[DefaultValue("SPACE1")] public string Line1F1 { get => _Line1F1; set { _Line1F1 = value; OnPropertyChanged(); } }
		[DefaultValue("YEAR2")] public string Line1F2 { get => _Line1F2; set { _Line1F2 = value; OnPropertyChanged(); } }
		[DefaultValue("MINUS")] public string Line1F3 { get => _Line1F3; set { _Line1F3 = value; OnPropertyChanged(); } }
		[DefaultValue("MONTH2")] public string Line1F4 { get => _Line1F4; set { _Line1F4 = value; OnPropertyChanged(); } }
		[DefaultValue("MINUS")] public string Line1F5 { get => _Line1F5; set { _Line1F5 = value; OnPropertyChanged(); } }
		[DefaultValue("DAY2")] public string Line1F6 { get => _Line1F6; set { _Line1F6 = value; OnPropertyChanged(); } }
		[DefaultValue("SPACE2")] public string Line1F7 { get => _Line1F7; set { _Line1F7 = value; OnPropertyChanged(); } }
		[DefaultValue("WDAY1")] public string Line1F8 { get => _Line1F8; set { _Line1F8 = value; OnPropertyChanged(); } }
		[DefaultValue("SPACE2")] public string Line1F9 { get => _Line1F9; set { _Line1F9 = value; OnPropertyChanged(); } }
		[DefaultValue("SECOND")] public string Line1F10 { get => _Line1F10; set { _Line1F10 = value; OnPropertyChanged(); } }
		[DefaultValue("SPACE1")] public string Line1F11 { get => _Line1F11; set { _Line1F11 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line1F12 { get => _Line1F12; set { _Line1F12 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line1F13 { get => _Line1F13; set { _Line1F13 = value; OnPropertyChanged(); } }
		/// <summary>
		/// Line2 continues the numbering at F14 rather than restarting at F1.
		/// </summary>
		[DefaultValue("HOUR1")] public string Line2F14 { get => _Line2F14; set { _Line2F14 = value; OnPropertyChanged(); } }
		[DefaultValue("COLON")] public string Line2F15 { get => _Line2F15; set { _Line2F15 = value; OnPropertyChanged(); } }
		[DefaultValue("MINUTE")] public string Line2F16 { get => _Line2F16; set { _Line2F16 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F17 { get => _Line2F17; set { _Line2F17 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F18 { get => _Line2F18; set { _Line2F18 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F19 { get => _Line2F19; set { _Line2F19 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F20 { get => _Line2F20; set { _Line2F20 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F21 { get => _Line2F21; set { _Line2F21 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F22 { get => _Line2F22; set { _Line2F22 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F23 { get => _Line2F23; set { _Line2F23 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F24 { get => _Line2F24; set { _Line2F24 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F25 { get => _Line2F25; set { _Line2F25 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line2F26 { get => _Line2F26; set { _Line2F26 = value; OnPropertyChanged(); } }
		[DefaultValue("A1TIMER1")] public string Line3F27 { get => _Line3F27; set { _Line3F27 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line3F28 { get => _Line3F28; set { _Line3F28 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line3F29 { get => _Line3F29; set { _Line3F29 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line3F30 { get => _Line3F30; set { _Line3F30 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line3F31 { get => _Line3F31; set { _Line3F31 = value; OnPropertyChanged(); } }
		[DefaultValue("A2TIMER1")] public string Line4F32 { get => _Line4F32; set { _Line4F32 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line4F33 { get => _Line4F33; set { _Line4F33 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line4F34 { get => _Line4F34; set { _Line4F34 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line4F35 { get => _Line4F35; set { _Line4F35 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line4F36 { get => _Line4F36; set { _Line4F36 = value; OnPropertyChanged(); } }
		[DefaultValue("A3TIMER1")] public string Line5F37 { get => _Line5F37; set { _Line5F37 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line5F38 { get => _Line5F38; set { _Line5F38 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line5F39 { get => _Line5F39; set { _Line5F39 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line5F40 { get => _Line5F40; set { _Line5F40 = value; OnPropertyChanged(); } }
		[DefaultValue("EMPTY")] public string Line5F41 { get => _Line5F41; set { _Line5F41 = value; OnPropertyChanged(); } }

		/// <summary>
		/// TimeSpan.Parse reads with the current culture, while ToString() writes the
		/// culture-independent constant format. Stored text that does not parse makes the getter
		/// throw FormatException, and a null field makes it throw ArgumentNullException.
		/// </summary>
		[XmlIgnore] public TimeSpan Alarm1TimeSelected { get => TimeSpan.Parse(_Alarm1TimeSelected); set { _Alarm1TimeSelected = value.ToString(); OnPropertyChanged(); } }
		[XmlIgnore] public TimeSpan Alarm2TimeSelected { get => TimeSpan.Parse(_Alarm2TimeSelected); set { _Alarm2TimeSelected = value.ToString(); OnPropertyChanged(); } }
		[XmlIgnore] public TimeSpan Alarm3TimeSelected { get => TimeSpan.Parse(_Alarm3TimeSelected); set { _Alarm3TimeSelected = value.ToString(); OnPropertyChanged(); } }

		[DefaultValue(false)] public bool Alarm1TimerRepeat { get => _Alarm1TimerRepeat; set { _Alarm1TimerRepeat = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm2TimerRepeat { get => _Alarm2TimerRepeat; set { _Alarm2TimerRepeat = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm3TimerRepeat { get => _Alarm3TimerRepeat; set { _Alarm3TimerRepeat = value; OnPropertyChanged(); } }

		/// <summary>
		/// Alarm 3 differs from alarms 1 and 2 in its defaults: its TimerOn, TimerControlEnabled
		/// and Once flags start true.
		/// </summary>
		[DefaultValue(true)] public bool Alarm3TimerOn { get => _Alarm3TimerOn; set { _Alarm3TimerOn = value; OnPropertyChanged(); } }
		[DefaultValue(0)] public int Alarm1TimerType { get => _Alarm1TimerType; set { _Alarm1TimerType = value; OnPropertyChanged(); } }
		[DefaultValue(0)] public int Alarm2TimerType { get => _Alarm2TimerType; set { _Alarm2TimerType = value; OnPropertyChanged(); } }
		[DefaultValue(0)] public int Alarm3TimerType { get => _Alarm3TimerType; set { _Alarm3TimerType = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool Alarm3TimerControlEnabled { get => _Alarm3TimerControlEnabled; set { _Alarm3TimerControlEnabled = value; OnPropertyChanged(); } }

		/// <summary>
		/// Defaults come from the public string fields: 08:30:00, 23:30:00 and 00:10:00 for alarms
		/// 1, 2 and 3.
		/// </summary>
		[XmlIgnore] public TimeSpan Alarm1Time { get => TimeSpan.Parse(_Alarm1Time); set { _Alarm1Time = value.ToString(); OnPropertyChanged(); } }
		[XmlIgnore] public TimeSpan Alarm2Time { get => TimeSpan.Parse(_Alarm2Time); set { _Alarm2Time = value.ToString(); OnPropertyChanged(); } }
		[XmlIgnore] public TimeSpan Alarm3Time { get => TimeSpan.Parse(_Alarm3Time); set { _Alarm3Time = value.ToString(); OnPropertyChanged(); } }

		[DefaultValue(false)] public bool Alarm1Enabled { get => _Alarm1Enabled; set { _Alarm1Enabled = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm2Enabled { get => _Alarm2Enabled; set { _Alarm2Enabled = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm3Enabled { get => _Alarm3Enabled; set { _Alarm3Enabled = value; OnPropertyChanged(); } }
		/// <summary>
		/// Audio selectors default to 1 for alarm 1 and 2 for alarms 2 and 3; any int is accepted.
		/// </summary>
		[DefaultValue(1)] public int Alarm1Audio { get => _Alarm1Audio; set { _Alarm1Audio = value; OnPropertyChanged(); } }
		[DefaultValue(2)] public int Alarm2Audio { get => _Alarm2Audio; set { _Alarm2Audio = value; OnPropertyChanged(); } }
		[DefaultValue(2)] public int Alarm3Audio { get => _Alarm3Audio; set { _Alarm3Audio = value; OnPropertyChanged(); } }
		[DefaultValue("")] public string Alarm1File { get => _Alarm1File; set { _Alarm1File = value; OnPropertyChanged(); } }
		[DefaultValue("")] public string Alarm2File { get => _Alarm2File; set { _Alarm2File = value; OnPropertyChanged(); } }
		[DefaultValue("")] public string Alarm3File { get => _Alarm3File; set { _Alarm3File = value; OnPropertyChanged(); } }
		/// <summary>
		/// Only alarm 1 loops by default.
		/// </summary>
		[DefaultValue(true)] public bool Alarm1Loop { get => _Alarm1Loop; set { _Alarm1Loop = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm2Loop { get => _Alarm2Loop; set { _Alarm2Loop = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm3Loop { get => _Alarm3Loop; set { _Alarm3Loop = value; OnPropertyChanged(); } }
		[DefaultValue("")] public string Alarm1URL { get => _Alarm1URL; set { _Alarm1URL = value; OnPropertyChanged(); } }
		[DefaultValue("")] public string Alarm2URL { get => _Alarm2URL; set { _Alarm2URL = value; OnPropertyChanged(); } }
		[DefaultValue("")] public string Alarm3URL { get => _Alarm3URL; set { _Alarm3URL = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool Alarm1Navigate { get => _Alarm1Navigate; set { _Alarm1Navigate = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool Alarm2Navigate { get => _Alarm2Navigate; set { _Alarm2Navigate = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool Alarm3Navigate { get => _Alarm3Navigate; set { _Alarm3Navigate = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm1HideBrowser { get => _Alarm1HideBrowser; set { _Alarm1HideBrowser = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm2HideBrowser { get => _Alarm2HideBrowser; set { _Alarm2HideBrowser = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm3HideBrowser { get => _Alarm3HideBrowser; set { _Alarm3HideBrowser = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool SkipEnabled { get => _SkipEnabled; set { _SkipEnabled = value; OnPropertyChanged(); } }
		/// <summary>
		/// Only alarm 3 defaults to Once.
		/// </summary>
		[DefaultValue(false)] public bool Alarm1Once { get => _Alarm1Once; set { _Alarm1Once = value; OnPropertyChanged(); } }
		[DefaultValue(false)] public bool Alarm2Once { get => _Alarm2Once; set { _Alarm2Once = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool Alarm3Once { get => _Alarm3Once; set { _Alarm3Once = value; OnPropertyChanged(); } }
		/// <summary>
		/// Alarms 1 and 3 default to "1111100" and alarm 2 to "1111111".
		/// </summary>
		[DefaultValue("1111100")] public string Alarm1Week { get => _Alarm1Week; set { _Alarm1Week = value; OnPropertyChanged(); } }
		[DefaultValue("1111111")] public string Alarm2Week { get => _Alarm2Week; set { _Alarm2Week = value; OnPropertyChanged(); } }
		[DefaultValue("1111100")] public string Alarm3Week { get => _Alarm3Week; set { _Alarm3Week = value; OnPropertyChanged(); } }
		[DefaultValue(true)] public bool MediaPlaybackLimited { get => _MediaPlaybackLimited; set { _MediaPlaybackLimited = value; OnPropertyChanged(); } }
		/// <summary>
		/// Like the other flags, it defaults through the constructor's property step and raises
		/// PropertyChanged when set.
		/// </summary>
		[DefaultValue(true)] public bool SingleInstance { get => _SingleInstance; set { _SingleInstance = value; OnPropertyChanged(); } }


	}
}
