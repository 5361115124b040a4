/*
 * Builds a lookup of help entries for the clock's controls. Each key is a window prefix
 * (MainWindow., ButtonsWindow., SettingsFileWindow. or Tray.) followed by a control name. Build
 * creates one dictionary and passes it through eight Add methods in turn. Each method writes with
 * the indexer, so a key written twice keeps the later entry instead of throwing. Small factory
 * methods fix the kind string and flags given to the UiText.Text constructor, so each entry states
 * only a label and a purpose. Many keys and texts come from loops over tables in this class and
 * over MainWindow and SettingsGroup data, so those names must stay in step with the real control
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace ClockWPF
{
	// Help text for each labelled control, by window and control name.
	public static class UiCatalog
	{

		/// <summary>
		/// Adds the alarm tab entries. The keys carry no alarm number, so one entry serves alarms
		/// 1, 2 and 3. Entries that apply to one alarm, such as Alarm3TimerControl and
		/// AlarmTimerOn, say so in their own text.
		/// </summary>
		private static void AddAlarmTab(Dictionary<string, UiText.Text> d)
		{
			d["MainWindow.Alarm3TimerControl"] = Group("Timer 3 control",
				"Alarm 3 only. A drag with the right mouse button, or a finger swipe, over the clock controls the alarm 3 timer.");

			// This text and the one for Alarm3TimerControl describe the same gesture, so a change
			// to the gesture means editing both entries and MainPointerRectangle's text as well.
			d["MainWindow.Alarm3TimerControlEnabled"] = Toggle("Mouse RB drag or finger swipe timer 3 control",
				"When on, a right-button drag or a swipe over the clock controls the alarm 3 timer: left starts a count-down, right a count-up, down stops the timer and hides it.");

			// PressShows differs from Press only in passing true as the fifth UiText.Text
			// argument. Choose sets that same flag through its showsValue parameter.
			d["MainWindow.AlarmHours"] = PressShows("Hours",
				"The hours of the selected time. SET ALARM rings at this time of day. START COUNT-DOWN rings after this much time. Click to set the hours to 0.");
			d["MainWindow.AlarmMinutes"] = PressShows("Minutes",
				"The minutes of the selected time. Click to set the minutes to 0.");
			d["MainWindow.AlarmSeconds"] = PressShows("Seconds",
				"The seconds of the selected time. Click to set the seconds to 0.");
			d["MainWindow.AlarmSetAt"] = Press("Set alarm", "Sets the alarm to ring at the selected time, and turns the alarm on. If no week day is on, it also turns on today, or tomorrow if this time has passed.");
			d["MainWindow.AlarmSetAfter"] = Press("Start count-down · snooze",
				"Starts a count-down of the selected time, and turns the alarm on to ring when the count-down ends. This replaces the alarm's time and days. When this alarm rings, snooze waits the same time.");
			// This text names TURN OFF DAY ON ALARM, and AlarmOnce's text names REPEAT COUNT-DOWN.
			// If either label changes, the other entry's text must change with it.
			d["MainWindow.AlarmTimerRepeat"] = Toggle("Repeat count-down",
				"When on, the count-down starts again each time it ends. It cannot be on together with TURN OFF DAY ON ALARM.");
			d["MainWindow.AlarmSetNow"] = Press("Start count-up",
				"Starts counting up from now, and turns the alarm off. The alarm's time becomes now, and its week days become today only.");
			// The three sliders use Control, which passes a null kind, unlike the Hours, Minutes
			// and Seconds buttons above them.
			d["MainWindow.AlarmSliderHours"] = Control("Hours slider", "Sets the hours of the selected time.");
			d["MainWindow.AlarmSliderMinutes"] = Control("Minutes slider", "Sets the minutes of the selected time.");
			d["MainWindow.AlarmSliderSeconds"] = Control("Seconds slider", "Sets the seconds of the selected time.");
			d["MainWindow.AlarmTimerOn"] = Toggle("Show timer on button press",
				"Alarm 3 only. When on, the snooze button over a ringing alarm also shows the alarm 3 count-down on the clock. Alarms 1 and 2 show a note here: snooze uses alarm 3.");

			d["MainWindow.AlarmWeekDays"] = Group("Week", "The days when the alarm rings.");
			// The array runs Monday to Sunday because the keys number the days from Monday.
			// Reordering it would give each AlarmDay key another day's text.
			string[] day = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };
			// The index w runs 0 to 6 while the key uses w + 1, so Monday becomes
			// MainWindow.AlarmDay1 and Sunday becomes MainWindow.AlarmDay7.
			for (int w = 0; w < day.Length; w++)
				d["MainWindow.AlarmDay" + (w + 1)] = Toggle(day[w], "Turns the alarm on or off for " + day[w] + ". Today's button is lighter.");
			d["MainWindow.AlarmOnce"] = Toggle("Turn off day on alarm", "When on, the day turns off after the alarm rings, so the alarm rings only once. It cannot be on together with REPEAT COUNT-DOWN.");
			d["MainWindow.AlarmEnabled"] = PressShows("Alarm on or off", "Turns the alarm on or off. Shows ALARM ON or ALARM OFF.");
			// This Reading passes no read delegate, unlike the Line1SP to Line5SP entries, which
			// fetch their text from the window.
			d["MainWindow.AlarmTime"] = Reading("Alarm time",
				"The time when the alarm rings. Its color shows the timer: green for a count-down, teal for a count-up, yellow for no timer.", null);
			d["MainWindow.AlarmTimerType1"] = Toggle("Show count-down timer",
				"Shows or hides a timer on the clock with the time left until the alarm. If no week day is on, it also starts a count-down of the selected time.");
			d["MainWindow.AlarmTimerType2"] = Toggle("Show count-up timer",
				"Shows or hides a timer on the clock with the time passed since the alarm. If no week day is on, it also starts counting up from now.");

			d["MainWindow.AlarmNavigate"] = Toggle("Stop media on mouse move",
				"When on, moving the mouse over the video or web page of a ringing alarm stops the alarm. While the alarm plays, the Ctrl key turns this on or off.");
			d["MainWindow.AlarmPlay"] = Press("Play", "Plays the alarm's sound, video or web page now, or stops it if it is playing.");
			d["MainWindow.AlarmLoop"] = Toggle("Loop", "When on, the alarm's sound or video file starts again when it ends. A web page repeats only if its own address says so.");
			d["MainWindow.AlarmAudio1"] = Choose("Sound 1",
				"The alarm plays built-in sound 1. Sound 1 also rings when the file or web page can't play, or a web page plays no sound in 20 seconds.");
			d["MainWindow.AlarmAudio2"] = Choose("Sound 2", "The alarm plays built-in sound 2.");
			d["MainWindow.AlarmAudio3"] = Press("Choose file",
				"Opens a window to choose a sound or video file for the box beside it. The button is blue while the alarm uses the box instead of sound 1 or 2.");
			d["MainWindow.AlarmFileBox"] = Control("File or web address",
				"A sound or video file, or a web address that opens as in a browser, for the alarm to play. A click in the box makes it the alarm's sound. Typed text is used when you press Enter or leave the box.");
			d["MainWindow.AlarmFileClear"] = Press("Clear file", "Empties the file or web address box.");
			d["MainWindow.AlarmHideBrowser"] = Toggle("Hide browser",
				"When on, a video or web page plays with its window hidden, so you only hear its sound.");
		}

		/// <summary>
		/// Returns a new dictionary on each call and caches nothing. The order of the Add calls
		/// matters only when two methods write the same key: the later write replaces the earlier
		/// one without an error.
		/// </summary>
		public static Dictionary<string, UiText.Text> Build()
		{
			// The default string comparer is ordinal and case sensitive, so a lookup for
			// "mainwindow.alarmplay" misses the entry for MainWindow.AlarmPlay.
			var d = new Dictionary<string, UiText.Text>();
			AddClockWindow(d);
			AddAlarmTab(d);
			AddLayoutTab(d);
			AddLineTabs(d);
			AddOtherTab(d);
			AddAlarmButtons(d);
			AddSettingsFileWindow(d);
			AddTray(d);
			return d;
		}

		/// <summary>
		/// Each window prefix ends with the dot that separates the window from the control name, so
		/// Clock + "EMPTY" gives MainWindow.EMPTY.
		/// </summary>
		private const string Clock = "MainWindow.";
		private const string Buttons = "ButtonsWindow.";
		private const string File = "SettingsFileWindow.";
		private const string Tray = "Tray.";

		/// <summary>
		/// The factories differ only in the kind string and the two flags they pass. All of them
		/// pass the purpose unchanged, and all but Reading pass a null read delegate.
		/// </summary>
		private static UiText.Text Press(string name, string purpose)
		{ return new UiText.Text(name, purpose, "Button", false, false, null); }

		private static UiText.Text PressShows(string name, string purpose)
		{ return new UiText.Text(name, purpose, "Button", false, true, null); }

		private static UiText.Text Toggle(string name, string purpose)
		{ return new UiText.Text(name, purpose, "CheckBox", false, false, null); }

		/// <summary>
		/// showsValue defaults to false. The layout places, the value buttons of the Layout tab and
		/// several Other tab selectors pass true.
		/// </summary>
		private static UiText.Text Choose(string name, string purpose, bool showsValue = false)
		{ return new UiText.Text(name, purpose, "Choice", false, showsValue, null); }

		private static UiText.Text Grip(string name, string purpose)
		{ return new UiText.Text(name, purpose, "Grip", false, false, null); }

		/// <summary>
		/// Control passes a null kind. It is used for sliders, lists, text boxes, tray menu items
		/// and links.
		/// </summary>
		private static UiText.Text Control(string name, string purpose)
		{ return new UiText.Text(name, purpose, null, false, false, null); }

		/// <summary>
		/// About passes a null name as well as a null kind, for entries that carry only a purpose,
		/// such as the preset items of the settings file window.
		/// </summary>
		private static UiText.Text About(string purpose)
		{ return new UiText.Text(null, purpose, null, false, false, null); }

		private static UiText.Text Tab(string name, string purpose)
		{ return new UiText.Text(name, purpose, "Tab", false, false, null); }

		private static UiText.Text Section(string name, string purpose)
		{ return new UiText.Text(name, purpose, "Section", false, false, null); }

		private static UiText.Text Group(string name, string purpose)
		{ return new UiText.Text(name, purpose, "Group", false, false, null); }

		private static UiText.Text Area(string name, string purpose)
		{ return new UiText.Text(name, purpose, "Area", false, false, null); }

		/// <summary>
		/// Reading is the only factory that sets the fourth argument to true and can pass a
		/// delegate. read defaults to null, and callers here pass either null or a function that
		/// pulls text from the element's window.
		/// </summary>
		private static UiText.Text Reading(string name, string purpose, Func<FrameworkElement, string> read = null)
		{ return new UiText.Text(name, purpose, "Value", true, false, read); }

		/// <summary>
		/// Adds the main window's panel and tab entries, the clock face and its five lines, the
		/// buttons over the clock and the mini menu.
		/// </summary>
		private static void AddClockWindow(Dictionary<string, UiText.Text> d)
		{
			d["MainWindow.PanelSettings"] = Section("Settings panel",
				"Opens below the clock and shows the tab of the button you clicked. The clock above it shows every change at once.");
			d["MainWindow.HelpTB"] = Reading("Help",
				"Shows what the control under the pointer does, or else what the selected control does. Tab, a click or a held finger selects a control. A click on an empty place selects no control.", null);
			d["MainWindow.PanelAlarm"] = Tab("Alarm", "The settings of alarm 1, 2 or 3, the one whose button you clicked: its time, timers, week days and what it plays.");
			d["MainWindow.PanelLayout"] = Tab("Layout", "What each line of the clock shows, place by place: the date, the time, alarm timers, separators and spaces.");
			d["MainWindow.PanelFont"] = Tab("Fonts", "The font of each line of the clock.");
			d["MainWindow.PanelMargin"] = Tab("Margins", "Moves each line of the clock away from its normal place.");
			d["MainWindow.PanelColor"] = Tab("Colors", "The colors of the date, time, week day, timers, pattern and background.");
			d["MainWindow.PanelOther"] = Tab("Other", "The window, the background, how the clock starts and works, and saving or loading settings.");
			// The clock face.
			d["MainWindow.MainBackground"] = Section("Clock face",
				"The clock: its background color or picture, and up to five lines of date, time and timers. A video, sound or web page background plays in another window behind it.");
			for (int line = 1; line <= 5; line++)
			{
				// A C# for loop shares one variable across all its iterations. A delegate that
				// captured line would read 6, its value after the loop, whenever it ran later. The
				// copy n keeps 1 to 5.
				int n = line; // For closure.
				// The keys run from MainWindow.Line1SP to MainWindow.Line5SP. The delegate looks
				// up the element's window. If that window is not a MainWindow, the ?. operator
				// returns null instead of calling LineText.
				d["MainWindow.Line" + n + "SP"] = Reading("Line " + n,
					"Line " + n + " of the clock. The Layout tab sets what it shows. The Fonts, Colors and Margins tabs set how it looks.",
					delegate (FrameworkElement x) { return (Window.GetWindow(x) as MainWindow)?.LineText(n); });
			}
			// This text names the timer 3 control gesture that AlarmTab's
			// Alarm3TimerControlEnabled entry also describes.
			d["MainWindow.MainPointerRectangle"] = Area("Pointer area",
				"Covers the clock. Drag here to move the clock. Moving the pointer shows the buttons, or fades a locked clock. With timer 3 control on, a right-button drag or a swipe controls the alarm 3 timer.");
			d["MainWindow.ScreenSaverRectangle"] = Area("Screen saver area",
				"Screen saver only. Moving the mouse, a click or a key press closes the screen saver.");

			// The buttons over the clock.
			d["MainWindow.ButtonsGrid"] = Section("Buttons",
				"The buttons over the clock. They appear when the pointer moves over the clock, and hide 3 seconds after it stops.");
			d["MainWindow.ButtonFullScreen"] = Press("Full screen", "Switches the clock between full screen and a window.");
			d["MainWindow.SkipEnabled"] = Toggle("Skip next alarm",
				"When on, the next alarm does not ring, and then this turns off by itself. Shown while an alarm is set to ring.");
			d["MainWindow.ButtonMenu"] = Toggle("Menu",
				"Shows or hides the mini menu and the tab buttons. The button is red while they show. Hiding them closes the settings panel. With the panel closed, the mini menu changes settings while the clock shows at full size.");
			// The loop writes MainWindow.ButtonAlarm1 to ButtonAlarm3. Each uses Choose without
			// showsValue, so the fifth argument stays false.
			for (int a = 1; a <= 3; a++)
				d["MainWindow.ButtonAlarm" + a] = Choose("Alarm " + a,
					"Opens the settings of alarm " + a + ". The button is red while they are open. Click it again to close the settings panel.");

			// The mini menu, below the buttons, shown with the settings panel or while the menu button is on.
			d["MainWindow.ButtonsBottomMenuSP"] = Section("Mini menu and tab buttons",
				"Shown with the settings panel, or while the menu button is on.");
			d["MainWindow.MiniMenu"] = Group("Mini menu",
				"With the settings panel closed, the mini menu changes the settings of the last opened tab, or else the fonts, so you see each change at full size, not in the small preview.");
			d["MainWindow.ButtonMenuPrevious"] = Press("Previous",
				"Lowers the value in the mini menu by one step: the selected slider of the last opened tab, or the font of the selected line. Disabled while that slider or list is disabled.");
			d["MainWindow.MouseMenu1"] = PressShows("Mini menu item",
				"What the arrows and the mouse wheel change: an option of the last opened tab, or else a line's font, such as LINE 1 FONT. Click to go to the next option.");
			d["MainWindow.MouseMenu2"] = PressShows("Mini menu part",
				"The part that the arrows change, and its value, such as TOP • 0. Click to go to the next part of a color, a margin or the window padding.");
			d["MainWindow.ButtonMenuNext"] = Press("Next",
				"Raises the value in the mini menu by one step: the selected slider of the last opened tab, or the font of the selected line. Disabled while that slider or list is disabled.");

			// The tab buttons of the settings panel.
			foreach (var tab in new[] { new { Name = "ButtonFont", Label = "Fonts" }, new { Name = "ButtonColor", Label = "Colors" }, new { Name = "ButtonLayout", Label = "Layout" }, new { Name = "ButtonMargin", Label = "Margins" }, new { Name = "ButtonOther", Label = "Other" } })
				d[Clock + tab.Name] = Choose(tab.Label,
					"Opens the " + tab.Label + " tab. The button is red while the tab is open. Click it again to close the settings panel.");

			d["MainWindow.ButtonExit"] = Press("Exit", "Closes the clock.");
		}

		// The separate window with the buttons around an alarm.
		private static void AddAlarmButtons(Dictionary<string, UiText.Text> d)
		{
			// The ButtonsWindow keys reuse names such as ButtonFullScreen and ButtonAlarm3 from
			// the main window. The prefix keeps them apart in the one dictionary.
			d["ButtonsWindow.ButtonFullScreen"] = Press("Full screen", "Switches the clock between full screen and a window.");
			d["ButtonsWindow.ButtonMove"] = Grip("Move", "Drag this button to move the clock.");
			d["ButtonsWindow.ButtonAlarm3"] = Press("Alarm 3", "Stops the alarm and opens the settings of alarm 3, or closes them if they are open.");
			d["ButtonsWindow.ButtonPlus"] = PressShows("Snooze",
				"Stops the alarm and sets alarm 3 to ring once after the snooze time, which replaces the time and week days of alarm 3. The button shows the time now and the snooze time: the selected time of the ringing alarm.");
			// This text names STOP MEDIA ON MOUSE MOVE, the label of ButtonNavigate below and of
			// the alarm tab's AlarmNavigate.
			d["ButtonsWindow.ButtonsStop"] = Press("Stop",
				"Stops the alarm. Hidden while STOP MEDIA ON MOUSE MOVE is on.");
			d["ButtonsWindow.ButtonNavigate"] = Toggle("Stop media on mouse move",
				"When on, moving the mouse or clicking over the video stops the alarm, and the Stop button is hidden. The Ctrl key turns this on or off.");
			// Press gives this area the Button kind, unlike the clock's pointer areas, which use
			// Area.
			d["ButtonsWindow.ButtonsPointerRectangle"] = Press("Media area",
				"Covers the video or web page. While STOP MEDIA ON MOUSE MOVE is on, moving the mouse or clicking here stops the alarm.");
		}

		/// <summary>
		/// Adds the entries of the settings file window. The preset list is a Control, and each
		/// preset item is an About entry that has only a purpose.
		/// </summary>
		private static void AddSettingsFileWindow(Dictionary<string, UiText.Text> d)
		{
			d["SettingsFileWindow.PresetList"] = Control("Presets", "Chooses which boxes below are checked: a preset, or CUSTOM for the boxes as you last checked them.");
			// PresetCustom, PresetTheme, PresetUser and PresetAll describe the items of PresetList
			// above, whose own text mentions CUSTOM.
			d["SettingsFileWindow.PresetCustom"] = About("Checks the boxes as you last checked them.");
			d["SettingsFileWindow.PresetTheme"] = About("Checks the settings of how the clock looks: fonts, colors, layout, margins and the look settings of the Other tab.");
			d["SettingsFileWindow.PresetUser"] = About("Checks your own settings and this computer's: the alarms, time zone, volume and where the clock is on the screen.");
			d["SettingsFileWindow.PresetAll"] = About("Checks all boxes.");
			d["SettingsFileWindow.CancelButton"] = About("Closes the window and changes nothing.");
		}

		// The tray menu.
		private static void AddTray(Dictionary<string, UiText.Text> d)
		{
			// All the tray entries use Control, so they get a null kind and both flags false.
			d["Tray.OnTopMenuItem"] = Control("Show on Top", "Keeps the clock above other windows, or lets other windows cover it. The menu item shows ON or OFF.");
			// This text says that locking turns TRANSPARENT WINDOW on. The WindowTransparent entry
			// in AddOtherTab states the same thing.
			d["Tray.LockMenuItem"] = Control("Locked", "Locks or unlocks the clock. A locked clock cannot be dragged or resized. It fades under the pointer, and clicks go through it to the windows below. Locking turns TRANSPARENT WINDOW on.");
			d["Tray.CenterHMenuItem"] = Control("Center Horizontally", "Moves the clock to the middle of its screen, between the left and right edges.");
			d["Tray.CenterVMenuItem"] = Control("Center Vertically", "Moves the clock to the middle of its screen, between the top and bottom edges.");
			d["Tray.SettingsMenuItem"] = Control("Settings", "Shows or hides the settings panel.");
			d["Tray.MaximizeMenuItem"] = Control("Maximize", "Shows the clock full screen.");
			d["Tray.NormalMenuItem"] = Control("Normal", "Shows the clock in a window.");
			d["Tray.MinimizeMenuItem"] = Control("Minimize", "Hides the clock. To show it again, choose Normal or Maximize in this menu.");
			d["Tray.ExitMenuItem"] = Control("Exit", "Closes the clock.");
		}

		// The values a place of a line can show.
		private static readonly (string Name, string Purpose, string Puts)[] Values =
		{
			// The Puts column says what the value puts in a place; null empties it.
			("EMPTY",  "Empty",        null),
			("SPACE",  "Space",        "a space"),
			("YEAR",   "Year",         "the year"),
			("MONTH",  "Month",        "the month"),
			("DAY",    "Day",          "the day of the month"),
			("WDAY",   "Week day",     "the week day"),
			("MDOT",   "Middle dot",   "a middle dot (·)"),
			("PERIOD", "Period",       "a period (.)"),
			("MINUS",  "Minus",        "a minus sign (-)"),
			("HOUR",   "Hour",         "the hour"),
			("MINUTE", "Minute",       "the minutes"),
			("SECOND", "Second",       "the seconds"),
			("COLON",  "Colon",        "a colon (:)"),
			("AMPM",   "AM/PM",        "AM or PM"),
			("A1TIMER", "Alarm 1 timer", "the timer of alarm 1"),
			("A2TIMER", "Alarm 2 timer", "the timer of alarm 2"),
			("A3TIMER", "Alarm 3 timer", "the timer of alarm 3"),
		};

		// The formats of each value.
		private static readonly (string Name, string Purpose)[] Formats =
		{
			("EMPTY1", "Nothing: the place takes no space."),
			("SPACE1", "A space as wide as a colon."),
			("SPACE2", "A space as wide as a digit."),
			("SPACE3", "A space as wide as a colon and a digit."),
			("SPACE4", "A space as wide as two digits."),
			("SPACE5", "A space as wide as four digits."),
			("SPACE6", "A space as wide as eight digits."),
			("YEAR1",   "The year in two digits: 18."),
			("YEAR2",   "The year in four digits: 2018."),
			("MONTH1",  "The month's number: 6."),
			("MONTH2",  "The month's number in two digits: 06."),
			("MONTH3",  "The month's short name: FEB."),
			("MONTH4",  "The month's name: FEBRUARY."),
			("DAY1",    "The day of the month: 6."),
			("DAY2",    "The day of the month in two digits: 06."),
			("WDAY1",   "The number of the week day, with 1 for Monday: 6."),
			("WDAY2",   "The week day's short name: SAT."),
			("WDAY3",   "The week day's name: SATURDAY."),
			("HOUR1",   "The hour of a 24-hour clock in two digits: 06."),
			("HOUR2",   "The hour of a 24-hour clock: 6."),
			("HOUR3",   "The hour of a 24-hour clock: 6. In GarvaTo Simple fonts, a 1 at the start is a narrow line: |2 for 12."),
			("HOUR4",   "The hour of a 12-hour clock in two digits: 06."),
			("HOUR5",   "The hour of a 12-hour clock: 6."),
			("HOUR6",   "The hour of a 12-hour clock: 6. In GarvaTo Simple fonts, a 1 at the start is a narrow line: |2 for 12."),
			("AMPM1",   "A or P."),
			("AMPM2",   "AM or PM."),
			("MINUTE1", "The minutes in two digits: 06."),
			("SECOND1", "The seconds in two digits: 06."),
			("MDOT1",   "A middle dot (·)."),
			("COLON1",  "A colon (:)."),
			("PERIOD1", "A period (.)."),
			("MINUS1",  "A minus sign (-).")
		};

		// The alarm 1, 2 and 3 timer, in each of its three formats.
		private static IEnumerable<(string Name, string Purpose)> TimerFormats()
		{
			// Runs lazily when the layout tab's Concat enumerates it, and yields nine entries:
			// three for each alarm, in alarm order.
			for (int alarm = 1; alarm <= 3; alarm++)
			{
				// The shared opening of the three texts. For alarm 2 it reads "The timer of alarm
				// 2".
				string t = "The timer of alarm " + alarm;
				// Names follow A{alarm}TIMER{format}, so alarm 2 yields A2TIMER1, then A2TIMER2
				// and A2TIMER3 from the lines below.
				yield return ("A" + alarm + "TIMER1", t + " with its name, days and time, and a space at each end: A" + alarm + " 6 06:06:06.");
				yield return ("A" + alarm + "TIMER2", t + " with its name, days and time: A" + alarm + " 6 06:06:06.");
				// Unlike formats 1 and 2, this text leaves out the alarm's name.
				yield return ("A" + alarm + "TIMER3", t + " as days and time: 6 06:06:06. Within a day of the alarm, only the time shows.");
			}
		}

		// The layout: the five lines, and the value and format of each place in a line.
		private static void AddLayoutTab(Dictionary<string, UiText.Text> d)
		{
			// Groups MainWindow.LineFields by the element at index 4 of each field. That key is
			// used both in the LayoutLine…Border key and in the line label. GroupBy keeps the
			// first-seen order of groups and of the fields within each group, and that order fixes
			// the place numbers.
			foreach (var line in MainWindow.LineFields.GroupBy(x => x[4]))
			{
				d["MainWindow.LayoutLine" + line.Key + "Border"] = Section("Line " + line.Key,
					"The places of line " + line.Key + " of the clock. Each place shows a value. Pointing at them highlights the line on the clock.");
				// place is reset for each line and pre-incremented inside the label, so the first
				// field of every line is place 1, the second place 2, and so on.
				int place = 0;
				// The key is the field itself after the Clock prefix, so each LineFields element
				// must be the exact control name.
				foreach (var field in line)
					d[Clock + field] = Choose("Line " + line.Key + " place " + ++place,
						"A place on the line. Click to select it (red), then choose its value with the buttons below. Click the selected place again for the next format.", true);
			}

			// The Option keys written below share the MainWindow.Option prefix. The value groups
			// add a value name, such as OptionYEAR, and the formats add a format name, such as
			// OptionYEAR2.
			d["MainWindow.LayoutOptions"] = Section("Formats", "The formats of the value in the selected place. The format in use is blue.");
			foreach (var value in Values)
			{
				// Counts the TimeFields keys that RemoveLastDigit turns into this value's name.
				// Only a count above one adds the sentence about switching to the next format.
				int uses = MainWindow.TimeFields.Keys.Count(x => MainWindow.RemoveLastDigit(x) == value.Name);
				// When the upper-cased purpose equals the name, the purpose alone is the label:
				// "Year" gives YEAR, so the label is Year. Otherwise both are joined, so WDAY
				// gives "WDAY • Week day" and AMPM gives "AMPM • AM/PM", since "AM/PM" upper-cased
				// keeps its slash.
				string label = value.Purpose.ToUpperInvariant() == value.Name ? value.Purpose : value.Name + " • " + value.Purpose;
				// Only EMPTY has a null Puts column, so it alone gets the "empties" text and skips
				// the single-use and format sentences.
				d[Clock + value.Name] = Choose(label,
					value.Puts == null
						? "Empties the selected place, so it shows nothing and takes no space."
						: "Puts " + value.Puts + " in the selected place."
							+ (MainWindow.SingleUseButtons.Contains(value.Name) ? " Another place that showed it before is emptied." : "")
							+ (uses > 1 ? " If the place already shows it, a click switches to the next format." : ""));
				// The group key adds "Option" before the value name, such as
				// MainWindow.OptionYEAR, so it does not clash with the value button
				// MainWindow.YEAR written just above.
				d["MainWindow.Option" + value.Name] = Group(value.Purpose + " formats",
					value.Puts == null ? "Formats for an empty place." : "Formats for " + value.Puts + " in the selected place.");
			}

			// Formats and TimerFormats are enumerated in one pass. Each name must reduce, through
			// RemoveLastDigit, to a name in Values, or the First call below throws
			// InvalidOperationException and Build fails.
			foreach (var f in Formats.Concat(TimerFormats()))
			{
				// button is both the lookup key into Values and the prefix length that the
				// Substring below cuts off.
				string button = MainWindow.RemoveLastDigit(f.Name);
				// The label is the value's purpose plus the rest of the format name. For YEAR2
				// with button YEAR, the label is "Year format 2", and the key is
				// MainWindow.OptionYEAR2.
				d["MainWindow.Option" + f.Name] = Choose(Values.First(x => x.Name == button).Purpose + " format " + f.Name.Substring(button.Length), f.Purpose);
			}
		}

		/// <summary>
		/// Adds the Fonts, Margins and Colors entries: a font and four margins per line, the shared
		/// font list and margin sliders, and for each color group a selector, a sample and eight
		/// value buttons.
		/// </summary>
		private static void AddLineTabs(Dictionary<string, UiText.Text> d)
		{
			// A margin name, its side and the size its slider moves it by.
			var sides = new[]
			{
				new { Part = "T", Side = "top",    Size = "height" },
				new { Part = "L", Side = "left",   Size = "width" },
				new { Part = "R", Side = "right",  Size = "width" },
				new { Part = "B", Side = "bottom", Size = "height" }
			};

			// The font and the margins of each line.
			for (int line = 1; line <= 5; line++)
			{
				string name = "Line " + line;
				d["MainWindow.FontLine" + line] = Choose(name + " font",
					"Click to select line " + line + ", then choose its font in the font list. Disabled while the line is empty.");
				d["MainWindow.FontLine" + line + "Sample"] = PressShows(name + " font sample",
					"The font of line " + line + ": its number in the font list, its name and a sample. Click to go back to the default font. Disabled while the line is empty.");

				d["MainWindow.MarginLine" + line] = Choose(name + " margins",
					"Click to select line " + line + ", then move it with the margin sliders. Disabled while the line is empty.");
				foreach (var side in sides)
					d["MainWindow.MarginLine" + line + side.Part] = PressShows(name + " " + side.Side + " margin",
						"The value of this margin. Click to set it to 0. Disabled while the line is empty.");
			}

			d["MainWindow.FontsCB"] = Control("Font",
				"The font of the selected line, from a numbered list: the clock's own fonts, then the Windows fonts. GarvaTo fonts show a pattern behind the text. Disabled while all lines are empty: put a value on a line in the Layout tab.");
			// The label capitalizes only the first letter of the side, so "top" becomes "Top
			// margin slider". Top and bottom mention height, left and right mention width.
			foreach (var side in sides)
				d["MainWindow.Margin" + side.Part] = Control(
					char.ToUpperInvariant(side.Side[0]) + side.Side.Substring(1) + " margin slider",
					"The " + side.Side + " margin of the selected line. It moves the line by up to half of its " + side.Size + ". Disabled while all lines are empty: put a value on a line in the Layout tab.");

			// The colors: one choice to select a color, one sample, and for each color part its value and its hex.
			var parts = new[] { new { Name = 'R', Label = "red" }, new { Name = 'G', Label = "green" }, new { Name = 'B', Label = "blue" }, new { Name = 'A', Label = "opacity" } };
			// The filter compares Tab with "COLORS" exactly and case sensitively, so only groups
			// marked that way get color entries.
			foreach (var group in SettingsGroup.Groups.Where(x => x.Tab == "COLORS"))
			{
				// The first name of the group is the stem of every key for that color, so each
				// group must have at least one name.
				string name = group.Names[0];
				string label = group.Label + " color";
				// thing is the lower-cased form used inside sentences: a group labelled Background
				// gives "background color".
				string thing = group.Label.ToLowerInvariant() + " color";
				d[Clock + name] = Choose(label, "Click to select the " + thing + ", then change it with the sliders.");
				d[Clock + name + "Sample"] = Press(label + " sample", "The " + thing + ". Click to go back to the default color.");
				foreach (var part in parts)
				{
					// These defaults appear only in the help text. Opacity is 5 for
					// ColorGroupPattern and 255 otherwise. Red, green and blue are 0 for
					// ColorGroupBackground and 120 otherwise.
					int def = part.Name == 'A' ? (name == "ColorGroupPattern" ? 5 : 255) : (name == "ColorGroupBackground" ? 0 : 120);
					// The red, green and blue parts share one wording, and opacity gets its own.
					string what = part.Name == 'A' ? "The opacity of the color" : "The " + part.Label + " part of the color";
					// Opacity is the only part whose range names what its ends mean.
					string range = part.Name == 'A' ? ", from 0 (see-through) to 255 (solid)" : ", from 0 to 255";
					// part.Name is a char, and string + char appends the character itself, so the
					// key is a stem followed by "255R", "255G", "255B" or "255A", not a numeric
					// code.
					d[Clock + name + "255" + part.Name] = PressShows(label + " " + part.Label,
						what + range + ". Click to set it to " + def + ".");
					// X2 gives two upper-case hex digits: 255 becomes FF, 120 becomes 78, 5
					// becomes 05 and 0 becomes 00.
					d[Clock + name + "Hex" + part.Name] = PressShows(label + " " + part.Label + " hex",
						what + " in hexadecimal, from 00 to FF. Click to set it to " + def.ToString("X2") + ".");
				}
			}
			// The four sliders have fixed keys and serve whichever color group is selected, which
			// is why their texts speak of the selected color.
			d["MainWindow.ColorR"] = Control("Red slider", "Sets the red part of the selected color.");
			d["MainWindow.ColorG"] = Control("Green slider", "Sets the green part of the selected color.");
			d["MainWindow.ColorB"] = Control("Blue slider", "Sets the blue part of the selected color.");
			d["MainWindow.ColorA"] = Control("Opacity slider", "Sets the opacity of the selected color, from see-through to solid.");
		}

		/// <summary>
		/// Adds the Other tab: the WebView2 link, the version, window padding, opacity, corners and
		/// volume on one shared slider, the background file, the on and off options, settings
		/// files, and the pattern toggles of each line.
		/// </summary>
		private static void AddOtherTab(Dictionary<string, UiText.Text> d)
		{
			d["MainWindow.WebView2Link"] = Control("Download Microsoft Edge WebView2",
				"Opens the Microsoft page of WebView2, which plays alarm and background files and web pages. If WebView2 is missing, the clock offers to install it.");
			d["MainWindow.ApplicationVersionTB"] = Reading("Version", "The clock's version and release date.", null);

			// Keys run from MainWindow.WindowPaddingTButton to WindowPaddingRButton. The array
			// order only sets the order in which they are written.
			foreach (var side in new[] { new { Part = "T", Label = "top" }, new { Part = "B", Label = "bottom" }, new { Part = "L", Label = "left" }, new { Part = "R", Label = "right" } })
				d["MainWindow.WindowPadding" + side.Part + "Button"] = Choose("Window padding " + side.Label,
					"Click to select the " + side.Label + " padding, then change it with the slider. Padding is the empty space on that side, in percent of the clock area.", true);
			d["MainWindow.WindowTransparent"] = Toggle("Transparent window",
				"When on, a locked clock fades under the pointer, and clicks go through it. Locking turns this on. Turn it off if the clock shows colored dots. A change restarts the clock.");
			d["MainWindow.WindowImageOpacityButton"] = Choose("Opacity", "Click to select the opacity of the background, then change it with the slider.", true);
			// One slider serves the four padding sides, the opacity, the corners and the volume.
			// Its meaning follows the Choose buttons around it, all of which pass showsValue true.
			d["MainWindow.OtherSlider"] = Control("Value slider", "Changes the value selected with the buttons around it: a side of the window padding, the opacity, the corners or the volume.");
			d["MainWindow.WindowCornerRadiusButton"] = Choose("Corners", "Click to select the corners, then make them more or less round with the slider.", true);
			d["MainWindow.WindowVolumeButton"] = Choose("Volume", "Click to select the volume of a background video or sound, then change it with the slider.", true);
			d["MainWindow.WindowImageBrowse"] = Press("Choose background file", "Opens a window to choose a picture, video or sound file for the background.");
			d["MainWindow.WindowImageBorderTB"] = Control("Background",
				"A picture, video or sound file, or a web address, to show behind the clock. Typed text is used when you press Enter or leave the box. To answer a page's question, such as about cookies, play its address as an alarm.");
			d["MainWindow.WindowImageClear"] = Press("Clear background", "Removes the background.");
			d["MainWindow.ShowOnTop"] = Toggle("Show on top", "When on, the clock stays above other windows.");
			d["MainWindow.OneLine"] = Toggle("One line", "When on, the lines of the clock show side by side, not one below another.");
			d["MainWindow.StartWithWindows"] = Toggle("Start with Windows", "When on, the clock starts when you sign in to Windows.");
			// The range in this text is written out here. Nothing in this class checks it.
			d["MainWindow.TZoneCB"] = Control("Time zone (±hours)", "Hours added to the computer's time, from -12 to +14, to show the time of another time zone.");
			d["MainWindow.SaveSettingsButton"] = Press("Save settings...", "Asks which settings to save, then saves them to a file you choose.");
			d["MainWindow.LoadSettingsButton"] = Press("Load settings...", "Opens a settings file, then asks which of its settings to load.");
			d["MainWindow.ResetSettingsButton"] = Press("Reset settings...", "Asks which settings to set back to their defaults.");
			// Pattern
			for (int l = 1; l <= 5; l++)
			{
				// Each line gets two keys, Pattern{n}TextEnabled and Pattern{n}SpaceEnabled, with
				// n from 1 to 5 as in the other per-line loops.
				d["MainWindow.Pattern" + l + "TextEnabled"] = Toggle("Line " + l + " pattern: text", "When on, GarvaTo fonts show their pattern behind the text of line " + l + ". Disabled while the line is empty.");
				d["MainWindow.Pattern" + l + "SpaceEnabled"] = Toggle("Line " + l + " pattern: spaces", "When on, GarvaTo fonts show their pattern behind the spaces of line " + l + ". Disabled while the line is empty.");
			}
			// The ten-minute limit in this text is fixed here as words.
			d["MainWindow.MediaPlaybackLimited"] = Toggle("Play media 10 min max", "When on, the sound, video or web page of an alarm stops after 10 minutes.");
			d["MainWindow.SingleInstance"] = Toggle("Run single clock instance",
				"When on, starting the clock again shows the clock that is already running, instead of starting a second clock.");
		}
	}
}
