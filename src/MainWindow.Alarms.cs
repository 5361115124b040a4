using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ClockWPF
{
	// The second tick, the time and timer places, the ringing of the alarms and the alarm panel.
	public partial class MainWindow : Window
	{
		#region Tick

		private DispatcherTimer clockTimer;
		// The clock's time at the last tick: a moment after it and up to now has been reached.
		private DateTime lastTick;

		private void CreateDispatcherTimer()
		{
			// A full reload (ApplySettings) calls this again; the one timer goes on.
			if (clockTimer != null)
			{
				return;
			}
			clockTimer = new DispatcherTimer(DispatcherPriority.Normal);
			clockTimer.Tick += (s, e) =>
			{
				// Each tick is set for the next whole second, so no second is skipped or shown late.
				clockTimer.Interval = TimeSpan.FromMilliseconds(1000 - DateTime.UtcNow.Millisecond);
				DispatcherTimer_Tick();
			};
			clockTimer.Start();
		}

		/// <summary>
		/// Also called to show a change at once (time zone, layout); ringing and the media limit
		/// then run as on a tick.
		/// </summary>
		private void DispatcherTimer_Tick()
		{
			var now = ClockNow;
			Load_Results_TimeFields(now);
			Load_Results_TimerFields(now);
			RingAlarms(now);
			if (alarmIsPlaying > 0)
			{
				Load_Alarm_Results();
			}
			if (Settings.MediaPlaybackLimited && mediaIsPlaying > 0 && mediaPlayed.Elapsed >= TimeSpan.FromMinutes(10))
			{
				Media_Stop();
			}
		}

		/// <summary>
		/// The clock's time: the computer's time moved by Settings.TZone hours.
		/// </summary>
		private DateTime ClockNow => ClockTime(DateTime.UtcNow);

		/// <summary>
		/// The clock's time at a UTC moment, in whole seconds: the clock shows whole seconds and
		/// alarm times are whole seconds, so they compare exactly.
		/// </summary>
		private DateTime ClockTime(DateTime utc)
		{
			var t = utc.ToLocalTime().AddHours(Settings.TZone);
			return t.AddTicks(-(t.Ticks % TimeSpan.TicksPerSecond));
		}

		private void Load_Results_TimeFields(DateTime now)
		{
			foreach (string lineField in TimeList)
			{
				ShowFieldText(lineField, TimeFields[(string)Settings[lineField]].Value(now));
			}
		}

		/// <summary>
		/// A count-down shows the time left to the alarm's next moment, a count-up the time since
		/// its last one. Format 1 is " A1 6 06:06:06 ", 2 "A1 6 06:06:06", 3 "6 06:06:06", or only
		/// "06:06:06" within a day.
		/// </summary>
		private void Load_Results_TimerFields(DateTime now)
		{
			foreach (string lineField in TimerList)
			{
				string field = (string)Settings[lineField];
				int alarm = FindFirstDigit(field);
				var moment = AlarmMoment(alarm, now, (int)Settings[AlarmChange("Alarm1TimerType", alarm)] == 1 ? 1 : -1);
				var left = moment == null ? TimeSpan.Zero : (moment.Value - now).Duration();
				string time = left.ToString(@"hh\:mm\:ss");
				string days = left.Days + " " + time;
				int format = FindLastDigit(field);
				// A timer shows while its alarm has a timer type and a week day; a change of the
				// alarm's settings reaches the clock only through here.
				SetVisible(Field(lineField).Digit, FieldShows(lineField));
				SetVisible(Field(lineField).Pattern, PatternShows(lineField));
				ShowFieldText(lineField, format == 1 ? " A" + alarm + " " + days + " "
					: format == 2 ? "A" + alarm + " " + days
					: left.Days > 0 ? days : time);
			}
		}

		private void ShowFieldText(string lineField, string text)
		{
			var block = Field(lineField);
			(block.Digit.Text, block.Pattern.Text) = (text, Pattern(text));
		}

		/// <summary>
		/// The alarm's time on one of its week days: the first from now on (direction 1) or the
		/// last up to now (direction -1); null when no week day is on.
		/// </summary>
		private DateTime? AlarmMoment(int alarm, DateTime now, int direction)
		{
			var time = (TimeSpan)Settings[AlarmChange("Alarm1Time", alarm)];
			var week = (string)Settings[AlarmChange("Alarm1Week", alarm)];
			// Eight days, so a moment that has just passed today is found again in a week.
			for (int day = 0; day <= 7; day++)
			{
				var moment = now.Date.AddDays(day * direction) + time;
				if (week[WeekDay(moment)] == '1' && (direction > 0 ? moment >= now : moment <= now))
				{
					return moment;
				}
			}
			return null;
		}

		#endregion

		#region Ringing

		/// <summary>
		/// Rings each alarm that is on and whose moment came since the last tick, unless it rang
		/// for that moment already (the clock's time can go back, with the time zone).
		/// </summary>
		private void RingAlarms(DateTime now)
		{
			// The first tick only marks the time: moments before the clock started have passed.
			var last = lastTick == default ? now : lastTick;
			lastTick = now;
			// Only the window that plays alarm media rings them, so the other screens of a screen
			// saver and the preview change no alarm.
			if (!SingleOrPrimaryScreen())
			{
				return;
			}
			for (int alarm = 1; alarm <= 3; alarm++)
			{
				var moment = AlarmMoment(alarm, now, -1);
				if (!(bool)Settings[AlarmChange("Alarm1Enabled", alarm)] || moment == null || moment <= last || moment == alarmRang[alarm])
				{
					continue;
				}
				alarmRang[alarm] = moment.Value;
				if (Settings.SkipEnabled)
				{
					// The skipped ring passes silently, and counts as rung for the rules below.
					Settings.SkipEnabled = false;
					SaveValues();
				}
				else
				{
					Media_Play(alarm);
				}
				// A snooze of alarm 3 rings once, as an alarm that turns its day off does.
				if ((bool)Settings[AlarmChange("Alarm1Once", alarm)] || alarm == 3 && alarm3Snooze)
				{
					var week = AlarmChange("Alarm1Week", alarm);
					Settings[week] = SetWeekDay((string)Settings[week], WeekDay(moment.Value), '0');
					SaveOn_Alarm_HideTimersOnNoWeekDay();
				}
				else if ((bool)Settings[AlarmChange("Alarm1TimerRepeat", alarm)])
				{
					SetAlarmAfter(alarm, (int)Settings[AlarmChange("Alarm1TimerType", alarm)], byPerson: false);
				}
			}
		}

		/// <summary>
		/// The snooze time: the selected time of the ringing alarm.
		/// </summary>
		private TimeSpan SnoozeTime() => (TimeSpan)Settings[AlarmChange("Alarm1TimeSelected", alarmIsPlaying)];

		/// <summary>
		/// Sets one day of a seven-character week, index 0 being Monday.
		/// </summary>
		private static string SetWeekDay(string week, int index, char day) => week.Remove(index, 1).Insert(index, day.ToString());

		#endregion

		#region Alarm panel

		private void AddWeekDayButtons()
		{
			string[] days = { "MON", "TUE", "WED", "THU", "FRI", "SAT", "SUN" };
			// The last digit of the name is the day, as SaveOn_Alarm_WeekDay_MouseDown reads it.
			for (int day = 0; day < 7; day++)
			{
				AlarmWeekDays.Children.Add(SettingsButton("AlarmDay" + (day + 1), 54, days[day], SaveOn_Alarm_WeekDay_MouseDown));
			}
		}

		private void Load_Alarm_Settings()
		{
			int alarm = SelectedAlarm;
			var selected = (TimeSpan)Settings[AlarmChange("Alarm1TimeSelected", alarm)];
			AlarmHoursTB.Text = selected.Hours.ToString("00");
			AlarmMinutesTB.Text = selected.Minutes.ToString("00");
			AlarmSecondsTB.Text = selected.Seconds.ToString("00");
			// Filling the sliders must not save the time back while they differ from it.
			controlsLoading = true;
			try
			{
				AlarmSliderHours.Value = selected.Hours;
				AlarmSliderMinutes.Value = selected.Minutes;
				AlarmSliderSeconds.Value = selected.Seconds;
			}
			finally
			{
				controlsLoading = false;
			}
			int timerType = (int)Settings[AlarmChange("Alarm1TimerType", alarm)];
			if (((Viewbox)AlarmTime.Child).Child is TextBlock time)
			{
				time.Text = ((TimeSpan)Settings[AlarmChange("Alarm1Time", alarm)]).ToString(@"hh\:mm\:ss");
				time.Foreground = timerType == 1 ? ColorGreen : timerType == 2 ? ColorTeal : ColorYellow;
			}
			bool enabled = (bool)Settings[AlarmChange("Alarm1Enabled", alarm)];
			SetBorderText(AlarmEnabled, enabled ? "ALARM ON" : "ALARM OFF");
			int audio = (int)Settings[AlarmChange("Alarm1Audio", alarm)];
			foreach (var (toggle, on) in new[]
			{
				(AlarmEnabled, enabled),
				(AlarmTimerRepeat, (bool)Settings[AlarmChange("Alarm1TimerRepeat", alarm)]),
				(AlarmOnce, (bool)Settings[AlarmChange("Alarm1Once", alarm)]),
				(AlarmNavigate, (bool)Settings[AlarmChange("Alarm1Navigate", alarm)]),
				(AlarmLoop, (bool)Settings[AlarmChange("Alarm1Loop", alarm)]),
				(AlarmHideBrowser, (bool)Settings[AlarmChange("Alarm1HideBrowser", alarm)]),
				(AlarmTimerType1, timerType == 1),
				(AlarmTimerType2, timerType == 2),
				(AlarmAudio1, audio == 1),
				(AlarmAudio2, audio == 2),
				// Media_Play plays the address for any other value.
				(AlarmAudio3, audio >= 3),
				(AlarmTimerOn, alarm == 3 && Settings.Alarm3TimerOn),
				(Alarm3TimerControlEnabled, Settings.Alarm3TimerControlEnabled),
			})
			{
				toggle.Background = on ? ColorBlueLight : ColorGray;
			}
			var week = (string)Settings[AlarmChange("Alarm1Week", alarm)];
			int today = WeekDay(ClockNow);
			for (int day = 0; day < 7; day++)
			{
				((Border)FindName("AlarmDay" + (day + 1))).Background = week[day] == '1'
					? (day == today ? ColorBlueLight2 : ColorBlueLight)
					: (day == today ? ColorGrayLight : ColorGray);
			}
			if (!AlarmFileBox.IsKeyboardFocusWithin)
			{
				AlarmFileBox.Text = (string)Settings[AlarmChange("Alarm1File", alarm)];
			}
			// Only alarm 3 has the timer control and the timer shown by the snooze button; alarms 1
			// and 2 show a note instead, and their button is off (there is no setting to invert).
			SetVisible(Alarm3TimerControl, alarm == 3);
			AlarmTimerOn.IsEnabled = alarm == 3;
			SetVisible(AlarmTimerOnText, alarm == 3);
			SetVisible(AlarmTimerOnPress, alarm == 3);
			SetVisible(AlarmTimerOnNote, alarm != 3);
			// Ctrl, ButtonNavigate and the slider change the ringing alarm's settings, which reach
			// the buttons window only through here.
			if (alarmIsPlaying > 0)
			{
				Load_Alarm_Results_AlarmNavigate();
				Load_Alarm_Results();
			}
		}

		/// <summary>
		/// The ringing alarm in the buttons window: the snooze button's time now and snooze time,
		/// kept current by the tick.
		/// </summary>
		private void Load_Alarm_Results()
		{
			buttonsWindow.NowTB.Text = ClockNow.ToString("HH:mm");
			buttonsWindow.SnoozeTB.Text = "+" + SnoozeTime().ToString(@"hh\:mm\:ss");
		}

		/// <summary>
		/// "Skip next alarm" shows while an alarm is set to ring: on, with a week day on.
		/// </summary>
		private void SkipEnabled_UI()
		{
			SetVisible(SkipEnabled, Enumerable.Range(1, 3).Any(alarm => (bool)Settings[AlarmChange("Alarm1Enabled", alarm)]
				&& ((string)Settings[AlarmChange("Alarm1Week", alarm)]).Contains('1')));
			SkipEnabled.Background = Settings.SkipEnabled ? ColorRed : ColorGray;
		}

		// The set buttons have no state to show, so the pointer over one lights it.
		private void EventOn_Alarm_SetButton_MouseEnter(object sender, MouseEventArgs e)
		{
			((Border)sender).Background = ColorGrayLight;
		}

		private void EventOn_Alarm_SetButton_MouseLeave(object sender, MouseEventArgs e)
		{
			((Border)sender).Background = ColorGray;
		}

		#endregion
	}
}
