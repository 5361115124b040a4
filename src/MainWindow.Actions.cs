using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using WinForms = System.Windows.Forms;

namespace ClockWPF
{
    public partial class MainWindow : Window
    {
        #region Left: Alarm panel - - - - -

        // Hours , Minutes , Seconds
        private void SaveOn_Alarm_HoursMinutesSeconds_0_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var n = ((Border)sender).Name;
            var k = AlarmChange("Alarm1TimeSelected");            
            var t = (TimeSpan)Settings[k];
            // The suffix of the border's name picks the part to clear, so a name ending in
            // "Minutes" turns 01:25:40 into 01:00:40 and keeps the hours and seconds.
            Settings[k] = new TimeSpan(n.EndsWith("Hours") ? 0 : t.Hours, n.EndsWith("Minutes") ? 0 : t.Minutes, n.EndsWith("Seconds") ? 0 : t.Seconds);
            SaveValues();
        }

        // Hours , Minutes , Seconds

        private void SaveOn_Alarm_Settings_SliderSelected_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged also fires when the sliders are set from code, so while controls are
            // loading this returns early instead of writing those values back into Settings.
            if (controlsLoading)
            {
                return;
            }
            // Convert.ToInt32 rounds each double slider value to the nearest whole number, with
            // halves going to even, before the TimeSpan is built.
            var h = Convert.ToInt32(AlarmSliderHours.Value);
            var m = Convert.ToInt32(AlarmSliderMinutes.Value);
            var s = Convert.ToInt32(AlarmSliderSeconds.Value);
            Settings[AlarmChange("Alarm1TimeSelected")] = new TimeSpan(h, m, s);
            SaveSliderValue();
        }

        // Set alarm to sounds at weekdays only

        private void SaveOn_Alarm_WeekDay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The trailing digit of the border name, as FindLastDigit returns it, is treated as
            // 1-based, so digits 1 to 7 become indices 0 to 6 in the seven-character week string.
            var i = FindLastDigit(((Border)sender).Name) - 1;
            var k = AlarmChange("Alarm1Week");
            var s = (string)Settings[k];
            // The chosen day's flag switches between '1' and '0'. Alarms that are left with no day
            // then have their timers switched off.
            Settings[k] = SetWeekDay(s, i, s[i] == '1' ? '0' : '1');
            SaveOn_Alarm_HideTimersOnNoWeekDay();
        }

        /// <summary>
        /// For each of alarms 1 to 3, a timer type other than 0 is reset to 0 when the alarm's week
        /// string has no '1'. The values are saved once after the loop.
        /// </summary>
        private void SaveOn_Alarm_HideTimersOnNoWeekDay()
        {
            for (int a = 1; a <= 3; a++)
            {
                var k = AlarmChange("Alarm1TimerType", a);
                if ((int)Settings[k] != 0 && !((string)Settings[AlarmChange("Alarm1Week", a)]).Contains('1'))
                {
                    Settings[k] = 0;
                }
            }
            SaveValues();
        }

        // Set Alarm to X minutes from now

        private void SaveOn_Alarm_SetAlarmAfterButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Timer type 1 with no explicit delay, so the selected alarm's own selected time span
            // is used.
            SetAlarmAfter(SelectedAlarm, 1);
        }

        /// <summary>
        /// Snooze: alarm 3 is set SnoozeTime() from now, as timer type 1 when Alarm3TimerOn is set
        /// and type 0 otherwise. alarm3Snooze is raised after the schedule is saved.
        /// </summary>
        private void ButtonsWindow_SaveOn_Alarm_SetAlarmAfterButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetAlarmAfter(3, Settings.Alarm3TimerOn ? 1 : 0, SnoozeTime());
            alarm3Snooze = true;
        }

        /// <summary>
        /// Sets an alarm at a delay from now, using after when it is given and the alarm's selected
        /// span otherwise. When byPerson is false, media that is playing keeps playing, the Enabled
        /// flag is left as it is, and the border and buttons are not hidden.
        /// </summary>
        private void SetAlarmAfter(int alarm, int timerType, TimeSpan? after = null, bool byPerson = true)
        {
            if (byPerson)
            {
                Media_Stop();
            }
            var delay = after ?? (TimeSpan)Settings[AlarmChange("Alarm1TimeSelected", alarm)];  // Settings 'SliderSelected' from SaveOn_Alarm_Settings_SliderSelected_ValueChanged
            // Delays under one second are raised to one second, so a selected 00:00:00 sets the
            // alarm one second ahead instead of at the current second. The sum is taken in UTC and
            // passed to ClockTime.
            var n = ClockTime(DateTime.UtcNow + (delay < TimeSpan.FromSeconds(1) ? TimeSpan.FromSeconds(1) : delay));
            // Only the time of day is stored. The day comes from the week string set below.
            Settings[AlarmChange("Alarm1Time", alarm)] = new TimeSpan(n.Hour, n.Minute, n.Second); // hours, minutes, seconds
            alarmRang[alarm] = default;
            if (byPerson)
            {
                Settings[AlarmChange("Alarm1Enabled", alarm)] = true;
            }
            Settings[AlarmChange("Alarm1TimerType", alarm)] = timerType;
            // Only the weekday of the target moment is flagged, so a delay that crosses midnight
            // marks the next day.
            Settings[AlarmChange("Alarm1Week", alarm)] = SetWeekDay("0000000", WeekDay(n), '1');  // 7
            SaveValues();
            if (byPerson)
            {
                Show_Border_and_Buttons(false);
            }
        }

        // Set Alarm to Now

        private void SaveOn_Alarm_SetAlarmNowButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetAlarmNow(SelectedAlarm);
        }

        /// <summary>
        /// Sets the alarm to the current clock time with timer type 2 and only today's week flag
        /// on, and clears Enabled, TimerRepeat and Once. Media that is playing is stopped first.
        /// </summary>
        private void SetAlarmNow(int alarm)
        {
            Media_Stop();
            var n = ClockNow;
            Settings[AlarmChange("Alarm1Time", alarm)] = new TimeSpan(n.Hour, n.Minute, n.Second);
            Settings[AlarmChange("Alarm1Enabled", alarm)] = false;
            Settings[AlarmChange("Alarm1TimerRepeat", alarm)] = false;
            Settings[AlarmChange("Alarm1Once", alarm)] = false;
            Settings[AlarmChange("Alarm1TimerType", alarm)] = 2;
            Settings[AlarmChange("Alarm1Week", alarm)] = SetWeekDay("0000000", WeekDay(n), '1');  // 7
            SaveValues();
        }

        // Set Alarm at 

        private void SaveOn_Alarm_SetAlarmAtButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var t = (TimeSpan)Settings[AlarmChange("Alarm1TimeSelected")];
            var wk = AlarmChange("Alarm1Week");
            // When no weekday is chosen, a single day is picked: today if the time is still ahead,
            // otherwise tomorrow. At 14:00 a time of 09:30 gives k = today 09:30, which is not
            // later than now, so tomorrow's weekday is flagged.
            if (!((string)Settings[wk]).Contains('1'))
            {
                var n = ClockNow;
                var k = n.Date + t;
                Settings[wk] = SetWeekDay("0000000", WeekDay(k > n ? k : k.AddDays(1)), '1');
            }
            // Building from Hours, Minutes and Seconds drops any days and fractions of a second
            // held in the selected span.
            Settings[AlarmChange("Alarm1Time")] = new TimeSpan(t.Hours, t.Minutes, t.Seconds); // hours, minutes, seconds
            Settings[AlarmChange("Alarm1Enabled")] = true;
            alarmRang[SelectedAlarm] = default;
            SaveValues();
        }

        // Set Alarm Timer 1 & 2

        private void SaveOn_Alarm_SetAlarmTimer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // AlarmTimerType1 maps to type 1, and any other sender maps to type 2.
            SetAlarmTimer(SelectedAlarm, sender == AlarmTimerType1 ? 1 : 2);
        }

        /// <summary>
        /// Choosing the type that is already active turns the timer off (type 0). Choosing another
        /// type on an alarm with no weekday first schedules it, through SetAlarmAfter for type 1 or
        /// SetAlarmNow for type 2. The chosen type is then written over whatever type those calls
        /// stored.
        /// </summary>
        private void SetAlarmTimer(int alarm, int type)
        {
            var t = AlarmChange("Alarm1TimerType", alarm);
            if ((int)Settings[t] == type)
            {
                type = 0;
            }
            else if (!((string)Settings[AlarmChange("Alarm1Week", alarm)]).Contains('1'))  // 7
            {
                if (type == 1)
                {
                    SetAlarmAfter(alarm, 1, byPerson: true);
                }
                else
                {
                    SetAlarmNow(alarm);
                }
            }
            // TimerRepeat is kept only for type 1; types 0 and 2 clear it.
            if (type != 1)
            {
                Settings[AlarmChange("Alarm1TimerRepeat", alarm)] = false;
            }
            Settings[t] = type;
            SaveValues();
        }

        // Alarm Boxes: Timer Repeat, Once, Volume Full, Loop, Navigate, Weather

        private void SaveOn_InvertBoolValue_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var n = ((Border)sender).Name;
            // The shared boxes are named "Alarm" followed by a letter. The selected alarm's number
            // is inserted after those five letters, so with alarm 2 selected "AlarmOnce" becomes
            // the key "Alarm2Once".
            if (n.StartsWith("Alarm") && !char.IsDigit(n[5]))
            {
                n = n.Insert(5, SelectedAlarm.ToString()); // Name "Alarm"
            }
            // TimerRepeat and Once exclude each other. Turning one on (it reads false before the
            // flip) clears the other, and turning one off leaves the other alone.
            if (sender == AlarmTimerRepeat && !(bool)Settings[n])
            {
                Settings[AlarmChange("Alarm1Once")] = false; // Once
            }
            if (sender == AlarmOnce && !(bool)Settings[n])
            {
                Settings[AlarmChange("Alarm1TimerRepeat")] = false; // Repeat
            }
            Settings[n] = !(bool)Settings[n];
            SaveValues();
        }

        // Alarm File 

        private void SaveOn_Alarm_FieldBrowse_MouseDown(object o, MouseButtonEventArgs e)
        {
            Media_Stop();
            var a = SelectedAlarm;
            // The dialog opens in the folder that GetFileFieldFolder resolves from the field text
            // or the last chosen file. When it returns null, nothing is changed.
            var file = ShowFileDialog(openFileDialog, "Alarm " + a + " Sound or Video File...", GetFileFieldFolder(AlarmFileBox.Text, openFileDialog.FileName), "Sounds and Videos", ClockMedia.Extensions);
            if (file != null)
            {
                // Picking a file also sets the alarm's audio to 3 (File), and the WebView2 install
                // is offered afterwards because file playback goes through that runtime.
                Settings[AlarmChange("Alarm1File", a)] = GetSettingsPath(file);
                Settings[AlarmChange("Alarm1Audio", a)] = 3; // File
                SaveValues();
                OfferWebView2RuntimeInstall();
            }
            e.Handled = true; // prevent triggering event SaveOn_Alarm_Field_PreviewMouseDown
        }

        /// <summary>
        /// Clicking the field selects File audio. When File is already selected, the early return
        /// keeps media that is playing from being stopped.
        /// </summary>
        private void SaveOn_Alarm_Field_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var k = AlarmChange("Alarm1Audio");
            if ((int)Settings[k] == 3) // File
            {
                return;
            }
            Media_Stop();
            Settings[k] = 3; // File
            SaveValues();
            OfferWebView2RuntimeInstall();
        }

        private void SaveOn_Alarm_FieldClear_MouseDown(object o, MouseButtonEventArgs e)
        {
            Settings[AlarmChange("Alarm1File")] = "";
            SaveValues();
        }

        private void SaveOn_Alarm_AlarmAudioButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Media_Stop();
            // The audio choice is the trailing digit of the button name, which matches the cases
            // in Media_Play.
            Settings[AlarmChange("Alarm1Audio")] = FindLastDigit(((Border)sender).Name);
            SaveValues();
        }
        #endregion - - - - -

        #region Right: Alarm Buttons
        //  
        // + 10 Minutes (4th Alarm) , + Minutes , (x) Hide Panels , Start / Stop Media etc.
        private void Media_ButtonsWindow_Set()
        {
            buttonsWindow.ButtonMove.MouseLeftButtonDown += MainWindow_ButtonMove_MouseLeftButtonDown;
            buttonsWindow.ButtonPlus.MouseDown += ButtonsWindow_SaveOn_Alarm_SetAlarmAfterButton_MouseDown;
            buttonsWindow.ButtonAlarm3.MouseDown += ButtonsWindow_ButtonPanel_MouseDown;
            buttonsWindow.ButtonsStop.MouseDown += EventOn_StopButton_MouseDown;
            buttonsWindow.ButtonFullScreen.MouseUp += ButtonFullScreen_Press;
            buttonsWindow.ButtonNavigate.MouseUp += (sender, e) => SaveOn_Alarm_AlarmNavigate();
            buttonsWindow.KeyDown += ButtonsWindow_KeyDown;
            // Moving the pointer over the rectangle acts only when PointerMoved reports a move; a
            // mouse-up always acts.
            buttonsWindow.ButtonsPointerRectangle.MouseMove += (sender, e) => { if (PointerMoved()) { SetTransparent_MediaStop(); } };
            buttonsWindow.ButtonsPointerRectangle.MouseUp += (sender, e) => SetTransparent_MediaStop();
            // Closing either the media window or the buttons window is cancelled and turned into a
            // stop, so both windows remain for later alarms. A close goes through only once
            // exiting is set.
            CancelEventHandler closing = (sender, e) =>
            {
                if (exiting)
                {
                    return;
                }
                e.Cancel = true; // do not close web browser or window
                Media_Stop();
            };
            mediaWindow.Closing += closing;
            buttonsWindow.Closing += closing;
            // Setting exiting when the session ends lets both windows close during logoff or
            // shutdown instead of cancelling the close.
            Application.Current.SessionEnding += (s, e) => exiting = true;
        }

        /// <summary>
        /// A Ctrl key toggles Navigate for the playing alarm; any other key stops the media.
        /// </summary>
        private void ButtonsWindow_KeyDown(object sender, KeyEventArgs args)
        {
            if (args.Key == Key.LeftCtrl || args.Key == Key.RightCtrl)
            {
                SaveOn_Alarm_AlarmNavigate();
            }
            else
            {
                Media_Stop();
            }
        }

        /// <summary>
        /// Pointer activity over the alarm overlay makes the clock transparent again when it is
        /// locked, and stops the media only when the playing alarm has Navigate on.
        /// </summary>
        private void SetTransparent_MediaStop()
        {
            if (Settings.IsLocked)
            {
                SetTransparent(true);
            }
            if (alarmIsPlaying > 0 && (bool)Settings[AlarmChange("Alarm1Navigate", alarmIsPlaying)])
            {
                Media_Stop();
            }
        }

        // (x) Navigate Button

        private void SaveOn_Alarm_AlarmNavigate()
        {
            // Navigate is stored per alarm and is toggled only while an alarm is playing, so the
            // button does nothing when idle.
            if (alarmIsPlaying > 0)
            {
                var n = AlarmChange("Alarm1Navigate", alarmIsPlaying);
                Settings[n] = !(bool)Settings[n];
                SaveValues();
            }
        }

        /// <summary>
        /// Shows the Navigate state in the buttons window: when it is on, the button turns red and
        /// the stop button is collapsed. Nothing changes where SingleOrPrimaryScreen is false.
        /// </summary>
        private void Load_Alarm_Results_AlarmNavigate()
        {
            if (!SingleOrPrimaryScreen())
            {
                return;
            }
            // With no alarm playing (alarmIsPlaying is 0), Navigate is shown as off.
            var navigate = alarmIsPlaying > 0 && (bool)Settings[AlarmChange("Alarm1Navigate", alarmIsPlaying)];
            buttonsWindow.NavigateEnabledTB.Text = navigate ? "è" : "é"; // repeat , single
            buttonsWindow.ButtonNavigate.Background = navigate ? ColorRed : ColorGray;
            buttonsWindow.ButtonsStop.Visibility = navigate ? Visibility.Collapsed : Visibility.Visible;
            buttonsWindow.ButtonsPointerRectangle.Fill = navigate ? ColorTransparent1 : ColorTransparent0;
        }
        #endregion

        #region Alarm sounds and videos - - - - -  

        // Play - Stop Button

        private void EventOn_PlayButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var alarm = SelectedAlarm;
            // Works as a toggle. Media that is playing is stopped; otherwise, audio type 3 or
            // higher without the WebView2 runtime brings up the install offer instead of playing.
            if (mediaIsPlaying > 0)
            {
                Media_Stop();
            }
            else if ((int)Settings[AlarmChange("Alarm1Audio", alarm)] >= 3 && !ClockMedia.RuntimeIsInstalled())
            {
                OfferWebView2RuntimeInstall();
            }
            else
            {
                Media_Play(alarm);
            }
        }

        private void Media_Play(int alarm)
        {
            if (!SingleOrPrimaryScreen())
            {
                return;
            }
            // Values 1 and 2 play built-in sounds. Every other value goes to the web view, which
            // itself falls back to sound 1.
            switch ((int)Settings[AlarmChange("Alarm1Audio", alarm)])
            {
                case 1:
                    Media_SoundPlayer_PlayAudio(alarm, 1);
                    break;
                case 2:
                    Media_SoundPlayer_PlayAudio(alarm, 2);
                    break;
                default: // 3
                    Media_WebView_Play(alarm);
                    break;
            }
        }

        // Cancel Button

        private void EventOn_StopButton_MouseDown(object o, MouseButtonEventArgs e)
        {
            Media_Stop();
        }

        /// <summary>
        /// Undoes everything started for an alarm: it restores the top buttons, hides and unowns
        /// both helper windows, stops the sound player, and removes and disposes the web view. It
        /// returns early where SingleOrPrimaryScreen is false.
        /// </summary>
        private void Media_Stop()
        {
            if (!SingleOrPrimaryScreen())
            {
                return;
            }
            ButtonsTop.Visibility = Visibility.Visible;
            mediaWindow.Owner = null;
            mediaWindow.Visibility = Visibility.Collapsed;
            buttonsWindow.Owner = null;
            buttonsWindow.Visibility = Visibility.Collapsed;
            if (soundPlayer != null)
            {
                soundPlayer.Stop();
            }
            if (alarmView != null)
            {
                // The view leaves the grid before Dispose. The field is then nulled, so late
                // events from that view fail the sender checks in its handlers.
                mediaWindow.MediaWindowGrid.Children.Remove(alarmView);
                alarmView.Dispose();
                alarmView = null;
            }
            // Both values are zeroed before Background_Media_Update, whose play decision reads
            // mediaIsPlaying, so the background resumes.
            mediaIsPlaying = alarmIsPlaying = 0;
            Background_Media_Update(); // resume background video media after alarm
            // Buttons
            AlarmPlayTB.Text = "Ð"; // play
            AlarmPlay.Background = ColorGray;
        }

        /// <summary>
        /// Records which alarm and media are playing and refreshes the dependent UI. It runs after
        /// playback starts because Background_Media_Update reads mediaIsPlaying to pause the
        /// background, and the Navigate display reads alarmIsPlaying.
        /// </summary>
        private void Media_Started(int alarm, int media)
        {
            // Buttons
            AlarmPlayTB.Text = "Ñ"; // pause
            AlarmPlay.Background = ColorRed;
            //
            mediaPlayed.Restart();
            mediaIsPlaying = media;
            alarmIsPlaying = alarm;
            Load_Results_TimeFields(ClockNow);
            Background_Media_Update(); // pause background video media during alarm
            Load_Alarm_Results_AlarmNavigate();
            Load_Alarm_Results();
        }

        // Alarm Sounds

        private void Media_SoundPlayer_PlayAudio(int alarm, int media) // media 1,2
        {
            // Plays one of the two embedded sounds, looping when the alarm's Loop flag is set. It
            // stops everything first, so a fallback from the web view replaces the view that had
            // started.
            if (!SingleOrPrimaryScreen())
            {
                return;
            }
            Media_Stop();
            Show_Border_and_Buttons(false);
            if (soundPlayer == null)
            {
                soundPlayer = new SoundPlayer();
            }
            // Media 1 selects Audio1, and any other value selects Audio2.
            soundPlayer.Stream = media == 1 ? Properties.Resources.Audio1 : Properties.Resources.Audio2;
            if ((bool)Settings[AlarmChange("Alarm1Loop", alarm)])
            {
                soundPlayer.PlayLooping();
            }
            else
            {
                soundPlayer.Play();
            }
            ButtonsTop.Visibility = Visibility.Collapsed;
            buttonsWindow.Visibility = Visibility.Visible;
            // Owning the buttons window by the clock keeps it above the clock window.
            buttonsWindow.Owner = this;
            Media_Started(alarm, media);
        }

        #endregion

        #region Alarm Video and Web - - - - -

        // Alarm Video Page

        private void Media_WebView_Play(int alarm)
        {
            // Plays a file or web address in a new PlayerView inside the media window, stopping
            // earlier media first.
            if (!SingleOrPrimaryScreen())
            {
                return;
            }
            Media_Stop();
            Show_Border_and_Buttons(false);
            var playUrl = (string)Settings[AlarmChange("Alarm1File", alarm)];
            bool url = ClockMedia.IsWebAddress(playUrl);
            var file = url ? playUrl : FullPathOrNull(playUrl);
            // A web address counts as reachable when InternetGetConnectedState reports a
            // connection. A local file needs a resolved path, a media extension and an existing
            // file.
            bool connection = url ? NativeMethods.InternetGetConnectedState(out _, 0) : file != null && HasExtension(file, ClockMedia.Extensions) && File.Exists(file);
            // If any check fails, or the runtime is missing, built-in sound 1 is played so the
            // alarm still sounds.
            if (!connection || !ClockMedia.RuntimeIsInstalled()) // will play audio
            {
                Media_SoundPlayer_PlayAudio(alarm, 1);
            }
            else
            {
                alarmView = new PlayerView(false, file);
                alarmView.Failed += AlarmView_Failed;
                alarmView.Video += AlarmView_Video;
                alarmView.Finished += AlarmView_Finished;
                mediaWindow.MediaWindowGrid.Children.Add(alarmView);
                // The player message is built from the source and the alarm's Loop flag; the other
                // arguments are fixed values.
                alarmView.Update(ClockMedia.PlayerMessage(file,
                    (bool)Settings[AlarmChange("Alarm1Loop", alarm)], 1, true, 0, Colors.Black, 1, true), 1);
                ButtonsTop.Visibility = Visibility.Collapsed;
                // The media window is shown visibly only for a page on an alarm that does not hide
                // the browser. Otherwise it is shown hidden, and AlarmView_Video can reveal it
                // later.
                Media_ShowMediaWindow(alarmView.IsPage && !(bool)Settings[AlarmChange("Alarm1HideBrowser", alarm)]);
                Media_Started(alarm, 3);
            }
        }

        private void AlarmView_Failed(object sender, EventArgs e)
        {
            if (sender == alarmView) // play 1st audio only on alarm media failure
            {
                Media_SoundPlayer_PlayAudio(alarmIsPlaying, 1);
            }
        }

        private void AlarmView_Video(object sender, EventArgs e)
        {
            // When video starts, the media window comes into view unless the playing alarm hides
            // the browser.
            if (!(bool)Settings[AlarmChange("Alarm1HideBrowser", alarmIsPlaying)])
            {
                Media_ShowMediaWindow(true);
            }
        }

        private void AlarmView_Finished(object sender, EventArgs e)
        {
            // Events from a view that was already replaced or stopped are ignored, so only the
            // current view's end stops media.
            if (sender == alarmView)
            {
                Media_Stop();
            }
        }

        private void Media_ShowMediaWindow(bool visible)
        {
            // open media window

            buttonsWindow.Visibility = Visibility.Collapsed;
            // Show runs even when the window is to stay invisible; in that case it is set Hidden
            // right after, and the buttons window is made visible last, after both owners are set.
            mediaWindow.Show();
            if (!visible)
            {
                mediaWindow.Visibility = Visibility.Hidden;
            }
            mediaWindow.Owner = this;
            // While the media window is visible, the buttons window is owned by it so the buttons
            // stay above the video. Otherwise the clock owns it.
            buttonsWindow.Owner = visible ? mediaWindow : (Window)this;
            buttonsWindow.Visibility = Visibility.Visible;
        }

        #endregion

        #region WebView2 Runtime

        /// <summary>
        /// webView2Installing blocks a second offer while a download or install is still running,
        /// for example after a quick second click on the file field.
        /// </summary>
        private async void OfferWebView2RuntimeInstall()
        {
            if (webView2Installing || ClockMedia.RuntimeIsInstalled())
            {
                return;
            }
            var caption = App.Caption;
            var downloads = string.Format("Download it from:\r\n{0}", WebView2DownloadPage);
            if (MessageBox.Show("For clock to play media and open web pages, clock needs Microsoft Edge WebView2. Install it now?", caption, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            var url = WebView2SetupUrl;
            // A GUID in the name gives each attempt its own temporary installer file.
            var file = Path.Combine(Path.GetTempPath(),
                "MicrosoftEdgeWebview2Setup-" + Guid.NewGuid().ToString("N") + ".exe");
            string error = null;
            webView2Installing = true;
            // AppStarting cursor

            Mouse.OverrideCursor = Cursors.AppStarting;
            try
            {
                // The installer is downloaded, then run with /silent /install, and the wait for it
                // to exit runs on a pool thread so the UI stays responsive. Only WebException and
                // Win32Exception become the error text; other exceptions leave this async void
                // method.
                using (var client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(url, file);
                }
                using (var process = Process.Start(file, "/silent /install"))
                {
                    await Task.Run(new Action(process.WaitForExit));
                }
            }
            catch (Exception e) when (e is WebException || e is System.ComponentModel.Win32Exception)
            {
                error = e.Message;
            }
            finally
            {
                webView2Installing = false;
                Mouse.OverrideCursor = null;
                // The temporary file is deleted whether or not the install worked. A delete that
                // fails with an IO or access error is ignored.
                try
                {
                    File.Delete(file);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                }
            }
            // Success is judged by checking for the runtime again, not by the installer's exit
            // code. After success, the background is loaded again so a web-address background can
            // open.
            if (ClockMedia.RuntimeIsInstalled())
            {
                MessageBox.Show("Microsoft Edge WebView2 is installed.", caption, MessageBoxButton.OK, MessageBoxImage.Information);
                Load_Other_Results_WindowBackgroundImage(); // background web address
            }
            else
            {
                MessageBox.Show(string.Format("Microsoft Edge WebView2 was not installed. {0}\r\n\r\n{1}",
                    error, downloads), caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion

        #region Background video and web - - - - -

        private void Load_Other_Results_WindowBackgroundImage()
        {
            // The text box is refreshed only while the user is not typing in it.
            if (!WindowImageBorderTB.IsKeyboardFocusWithin)
            {
                WindowImageBorderTB.Text = Settings.WindowImage;
            }
            bool web = ClockMedia.IsWebAddress(Settings.WindowImage);
            var source = web ? Settings.WindowImage : FullPathOrNull(Settings.WindowImage);
            WindowImageBorderTB.ToolTip = source;
            // A source that is already open, or that failed last time, is not opened again. This
            // is what stops retries until Background_Media_NetworkChanged clears
            // backgroundFailedSource.
            if (source != null && (source == backgroundSource || source == backgroundFailedSource))
            {
                return;
            }
            backgroundFailedSource = null;
            Background_Media_Close();
            // The result stays transparent when the source is empty, missing, of an unknown type,
            // or throws one of the listed exceptions while loading.
            var brush = (Brush)ColorTransparent0;
            try
            {
                // Web addresses and local files with a media extension go to a BackgroundWindow.
                // Local image files become an ImageBrush that fills the area and crops the
                // overflow.
                if (web || File.Exists(source) && HasExtension(source, ClockMedia.Extensions))
                {
                    brush = Background_Media_Open(source);
                }
                else if (File.Exists(source) && HasExtension(source, ImageExtensions))
                {
                    brush = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri(source, UriKind.RelativeOrAbsolute)))
                    {
                        Stretch = Stretch.UniformToFill
                    };
                }
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is FormatException || e is IOException || e is UnauthorizedAccessException)
            {
                // invalid

            }
            MainBackgroundImage.Background = brush;
        }

        private Brush Background_Media_Open(string source)
        {
            // No background window is created in Preview mode, without the runtime, or for a web
            // address while offline; these cases keep the transparent brush.
            if (programMode == ProgramMode.Preview || !ClockMedia.RuntimeIsInstalled() ||
                (ClockMedia.IsWebAddress(source) && !NativeMethods.InternetGetConnectedState(out _, 0)))
            {
                return ColorTransparent0;
            }
            // The window's events are wired before backgroundSource is set and before the first
            // Update.
            backgroundWindow = new BackgroundWindow(this, source);
            backgroundWindow.Failed += Background_Media_Failed;
            backgroundWindow.Drawn += Background_Media_Drawn;
            backgroundWindow.ClockShownChanged += Background_Media_ClockShownChanged;
            backgroundSource = source;
            Load_Other_Results_WindowImageOpacity(); // SetTransparent, opacity black
            Background_Media_Update();
            // ColorTransparent1 is returned when a window opens, instead of the ColorTransparent0
            // used in the cases above.
            return ColorTransparent1;
        }

        private void Background_Media_Close()
        {
            if (backgroundWindow == null)
            {
                return;
            }
            // The handlers are removed before Close so the closing window raises nothing here.
            // Clearing backgroundSource lets the same source be opened again later.
            backgroundWindow.Failed -= Background_Media_Failed;
            backgroundWindow.Drawn -= Background_Media_Drawn;
            backgroundWindow.ClockShownChanged -= Background_Media_ClockShownChanged;
            backgroundWindow.Close();
            backgroundWindow = null;
            backgroundSource = null;
            Load_Other_Results_WindowImageOpacity();
            MainBackgroundColor.Visibility = Visibility.Visible;
        }

        private void Background_Media_Failed(object sender, EventArgs e) // remove source, suppress retry
        {
            if (sender != backgroundWindow)
            {
                return;
            }
            // Remembering the failed source makes Load_Other_Results_WindowBackgroundImage skip it
            // until a network change clears it.
            backgroundFailedSource = backgroundSource;
            Background_Media_Close();
            MainBackgroundImage.Background = ColorTransparent0;
        }

        private void Background_Media_NetworkChanged(object sender, EventArgs e)
        {
            // NetworkAddressChanged is raised off the UI thread, so the work is queued on the
            // window's dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (backgroundSource != null || !ClockMedia.IsWebAddress(Settings.WindowImage)) // already open or not a web address
                {
                    return;
                }
                // Each network change while a failed source is recorded uses one retry. Changes
                // one to three reload, and the fourth and later return, until
                // Background_Media_Drawn sets the count back to 0.
                if (backgroundFailedSource != null && ++backgroundNetworkRetries > 3) // stop retrying web address until network identifies connectivity
                {
                    return;
                }
                backgroundFailedSource = null;
                Load_Other_Results_WindowBackgroundImage();
            }));
        }

        private void Background_Media_Drawn(object sender, EventArgs e)
        {
            if (sender != backgroundWindow) // guard against event from old background window
            {
                return;
            }
            MainBackgroundColor.Visibility = Visibility.Collapsed;
            backgroundNetworkRetries = 0; // provider works again, start next outage at a full budget
        }

        private void Background_Media_Update()
        {
            if (backgroundWindow == null)
            {
                return;
            }
            // A locked session pauses the background except in screen saver mode.
            bool paused = sessionLocked && programMode != ProgramMode.ScreenSaver;
            bool hidden = (WindowState == WindowState.Minimized || displayOff) || paused || sessionDisconnected ||
                NativeMethods.IsCloaked(new WindowInteropHelper(this).Handle);
            // Volume is 0 until the window has a presentation source, and also where
            // SingleOrPrimaryScreen is false. Otherwise it is a fraction, so a WindowVolume of 40
            // gives 0.4.
            double volume = PresentationSource.FromVisual(this) != null && SingleOrPrimaryScreen()
                ? Settings.WindowVolume / 100d : 0;
            // The background plays only while no alarm media is playing and the window is not
            // hidden; when it does not play, the second argument passes a volume of 0.
            bool play = mediaIsPlaying <= 0 && !hidden;
            double opacity = Settings.WindowImageOpacity / 100d;
            backgroundWindow.Update(ClockMedia.PlayerMessage(backgroundSource, true, volume, play,
                MainBackgroundImage.CornerRadius.TopLeft, Settings.ColorGroupBackground.Color, opacity, false), play ? volume : 0);
        }

        private void Background_Media_ClockShownChanged(object sender, EventArgs e)
        {
            Background_Media_Update();
        }

        // hooking the clock window watches for minimizing, restoring and power state changes

        private void Background_Media_WatchVisibility(HwndSource source)
        {
            // Registers this window handle for display power and session notifications and
            // subscribes to network changes. The hook below handles those messages and releases
            // all three on WM_DESTROY.
            var state = NativeMethods.GUID_CONSOLE_DISPLAY_STATE;
            displayNotification = NativeMethods.RegisterPowerSettingNotification(source.Handle, ref state, 0);
            NativeMethods.WTSRegisterSessionNotification(source.Handle, 0);
            NetworkChange.NetworkAddressChanged += Background_Media_NetworkChanged;
            source.AddHook(Background_Media_VisibilityHook);
        }

        private IntPtr Background_Media_VisibilityHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x0218 && wParam.ToInt32() == 0x8013) // WM_POWERBROADCAST, PBT_POWERSETTINGCHANGE
            {
                var setting = Marshal.PtrToStructure<NativeMethods.POWERBROADCAST_SETTING>(lParam);
                if (setting.PowerSetting == NativeMethods.GUID_CONSOLE_DISPLAY_STATE)
                {
                    // A dimmed display counts as on, so only a value of 0 pauses the background.
                    displayOff = setting.Data == 0; // 0 = off, 1 = on, 2 = dimmed
                    Background_Media_Update();
                }
            }
            else if (msg == 0x02B1) // WM_WTSSESSION_CHANGE
            {
                (sessionLocked, sessionDisconnected) = SessionChange(wParam.ToInt32(), sessionLocked, sessionDisconnected); // suspend wallpaper video while no session has the screen
                Background_Media_Update();
            }
            else if (msg == 0x0002) // WM_DESTROY
            {
                // The handle is zeroed after unregistering, so a repeated WM_DESTROY does not
                // unregister it a second time.
                if (displayNotification != IntPtr.Zero)
                {
                    NativeMethods.UnregisterPowerSettingNotification(displayNotification);
                }
                displayNotification = IntPtr.Zero;
                NativeMethods.WTSUnRegisterSessionNotification(hwnd);
                NetworkChange.NetworkAddressChanged -= Background_Media_NetworkChanged;
            }
            return IntPtr.Zero;
        }

        internal static (bool locked, bool disconnected) SessionChange(int change, bool locked, bool disconnected)
        {
            // Maps a session change code to new locked and disconnected flags, and each code
            // changes only one flag. A remote disconnect while locked gives (true, true); a later
            // logon gives (true, false), and the lock remains until an unlock.
            switch (change)
            {
                case 0x7: return (true, disconnected);  // WTS_SESSION_LOCK
                case 0x8: return (false, disconnected); // WTS_SESSION_UNLOCK
                case 0x2: case 0x4: return (locked, true); // WTS_REMOTE_DISCONNECT, WTS_SESSION_LOGOFF
                case 0x1: case 0x3: return (locked, false); // WTS_REMOTE_CONNECT, WTS_SESSION_LOGON
                // Any other code keeps both flags as they were.
                default: return (locked, disconnected);
            }
        }
        #endregion

        #region Alarm - - -

        /// <summary>
        /// Builds a TextBlock with the brush at PartBrushes[part] as foreground, the given width
        /// and the given name, and attaches the click handler to MouseDown.
        /// </summary>
        private TextBlock PartText(string name, int part, double width, MouseButtonEventHandler click)
        {
            var text = Named(new TextBlock
            {
                Foreground = PartBrushes[part],
                Width = width
            }, name);
            text.MouseDown += click;
            return text;
        }
        #endregion
    }
}
