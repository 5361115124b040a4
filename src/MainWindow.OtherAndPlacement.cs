/*
 * Runs the window's "Other" settings panel and saves and restores the window's screen placement.
 * The panel covers window padding, corner radius, image opacity, volume, the pattern toggles, the
 * background file and the Windows startup entry. Placements are kept in Settings under keys ending
 * in PlacementSuffix ("" or "Settings"), together with the screen's device name and pixel bounds.
 * On restore, that record tells whether the placement's screen is still there, has only moved, or
 * is gone. The location, size and state handlers and the window-message hook use isMovedByPerson
 * and CanSavePlacement to tell user moves from the app's own fitting before saving. Display
 * changes restart a two-second timer whose tick shifts stored placements after moved screens and
 * applies them again to the main, media and buttons windows.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using GarvaTo.ClassLibrary.Configuration;
using GarvaTo.ClassLibrary.IO;
using GarvaTo.ClassLibrary.Runtime;
using Microsoft.Win32;
using Screen = System.Windows.Forms.Screen;

namespace ClockWPF
{
	public partial class MainWindow : Window
	{
		#region Other

		/// <summary>
		/// Turns padding percentages into margins, pairing each opposite side through
		/// LinkedPadding. Example with left 10, right 5 and a width of 1000: pw is 10, so
		/// TimeViewboxSize.Width is 10 * 85 = 850, with margins of 100 on the left and 50 on the
		/// right.
		/// </summary>
		private void Load_Other_Results_WindowMargins()
		{
			var m = Settings.WindowPadding;
			var (left, right) = LinkedPadding(m.Left, m.Right);
			var (top, bottom) = LinkedPadding(m.Top, m.Bottom);
			if (PanelSettings.Visibility == Visibility.Visible)
			{
				// With the settings panel open, percentages are taken against the clock's own
				// placement (suffix ""), so the preview matches the closed window rather than the
				// panel-sized one.
				var x = GetShownPlacement("", out var screen);
				// A maximized or minimized saved state has no normal size to use, so the working
				// area of the placement's screen is used instead.
				var d = (Settings.WindowState == WindowState.Normal ? x.Size : PixelsToDips(screen.WorkingArea).Size);
				if (d.Width < 1 || d.Height < 1)
					d = new Size(1920, 1080);
				// One percent of each dimension.
				var pw = d.Width / 100;
				var ph = d.Height / 100;
				ClockViewbox.Margin = new Thickness(0);
				TimeViewboxSize.Width = pw * (100 - left - right);
				TimeViewboxSize.Height = ph * (100 - top - bottom);
				TimeViewboxSize.Margin = new Thickness(left * pw, top * ph, right * pw, bottom * ph);
			}
			else
			{
				// Panel closed: percentages come from the live background size, the padding moves
				// to ClockViewbox, and NaN puts TimeViewboxSize back to automatic sizing.
				var pw = MainBackground.ActualWidth / 100;
				var ph = MainBackground.ActualHeight / 100;
				ClockViewbox.Margin = new Thickness(left * pw, top * ph, right * pw, bottom * ph);
				TimeViewboxSize.Width = double.NaN;
				TimeViewboxSize.Height = double.NaN;
				TimeViewboxSize.Margin = new Thickness(0);
			}
		}


		/// <summary>
		/// Builds five rows, each with a label and TEXT and SPACES toggles named
		/// Pattern{i}TextEnabled and Pattern{i}SpaceEnabled. Load_Other_Settings_Buttons later
		/// looks up Pattern-named bool settings with FindName.
		/// </summary>
		void AddPatternRows()
		{
			for (var i = 1; i <= 5; i++)
			{
				var textButton = SettingsButton($"Pattern{i}TextEnabled", 60, "TEXT", SaveOn_InvertBoolValue_MouseDown);
				textButton.Margin = new Thickness(0, 0, 5, 0);
				var spacesButton = SettingsButton($"Pattern{i}SpaceEnabled", 80, "SPACES", SaveOn_InvertBoolValue_MouseDown);
				spacesButton.Margin = new Thickness(5, 0, 0, 0);
				// Line name and pattern buttons.
				var lineRow = LineRow($"PatternLine{i}Border", 300, HorizontalAlignment.Left, new UIElement[]
				{
					new Border { Width = 150, Child = Label($"LINE {i} PATTERN") }, textButton, spacesButton
				});
				// Each row goes in just before MediaPlaybackLimited, whose index grows by one
				// after each insert, so the rows end up in order 1 to 5 above it.
				PatternRows.Children.Insert(PatternRows.Children.IndexOf(MediaPlaybackLimited), lineRow);
			}
		}

		void Load_Other_Results_PatternVisibility()
		{
			// Whether a line's pattern element is shown depends only on PatternShows for that
			// field.
			foreach (var field in LineFields)
				SetVisible(Field(field).Pattern, PatternShows(field));
		}

		void Load_Other_Settings_ValueButtons()
		{
			// The selection is stored as a control Name string, set by
			// SaveOn_OtherValueButton_MouseDown. The matching button is light blue and the rest
			// are gray.
			WindowCornerRadiusButton.Background = Settings.SelectedOtherField == WindowCornerRadiusButton.Name ? ColorBlueLight : ColorGray;
			WindowImageOpacityButton.Background = Settings.SelectedOtherField == WindowImageOpacityButton.Name ? ColorBlueLight : ColorGray;
			WindowVolumeButton.Background = Settings.SelectedOtherField == WindowVolumeButton.Name ? ColorBlueLight : ColorGray;
			WindowPaddingLButton.Background = Settings.SelectedOtherField == WindowPaddingLButton.Name ? ColorBlueLight : ColorGray;
			WindowPaddingTButton.Background = Settings.SelectedOtherField == WindowPaddingTButton.Name ? ColorBlueLight : ColorGray;
			WindowPaddingRButton.Background = Settings.SelectedOtherField == WindowPaddingRButton.Name ? ColorBlueLight : ColorGray;
			WindowPaddingBButton.Background = Settings.SelectedOtherField == WindowPaddingBButton.Name ? ColorBlueLight : ColorGray;
		}

		/// <summary>
		/// The single OtherSlider edits whichever value SelectedOtherField names, so loading a
		/// selection copies that setting into the slider.
		/// </summary>
		private void Load_Other_Settings_OtherSlider_Value()
		{
			var s = Settings.WindowPadding;
			// Setting Maximum and Value below raises ValueChanged. controlsLoading makes
			// SaveOn_OtherSlider_ValueChanged ignore it, so loading does not write values back.
			// The finally block clears the flag even if a step throws.
			controlsLoading = true;
			try
			{
				// Maximum is set before Value so the new value is coerced against the correct
				// range. Padding fields (names starting with WindowPadding) use MaxPadding; the
				// others use 0–100.
				OtherSlider.Maximum = Settings.SelectedOtherField.StartsWith("WindowPadding") ? MaxPadding : 100;
				// A selection that matches no button leaves the slider where it is.
				OtherSlider.Value =
					Settings.SelectedOtherField == WindowCornerRadiusButton.Name ? Settings.WindowCornerRadius :
					Settings.SelectedOtherField == WindowImageOpacityButton.Name ? Settings.WindowImageOpacity :
					Settings.SelectedOtherField == WindowVolumeButton.Name ? Settings.WindowVolume :
					Settings.SelectedOtherField == WindowPaddingLButton.Name ? s.Left :
					Settings.SelectedOtherField == WindowPaddingTButton.Name ? s.Top :
					Settings.SelectedOtherField == WindowPaddingRButton.Name ? s.Right :
					Settings.SelectedOtherField == WindowPaddingBButton.Name ? s.Bottom :
					OtherSlider.Value;
			}
			finally
			{
				controlsLoading = false;
			}
		}

		void Load_Other_Settings_Values_Text()
		{
			// Values are shown with the current culture's number format.
			CornerRadiusTB.Text = Settings.WindowCornerRadius.ToString();
			ImageOpacityTB.Text = Settings.WindowImageOpacity.ToString();
			AudioVolumeTB.Text = Settings.WindowVolume.ToString();
			WindowPaddingT.Text = Settings.WindowPadding.Top.ToString();
			WindowPaddingL.Text = Settings.WindowPadding.Left.ToString();
			WindowPaddingR.Text = Settings.WindowPadding.Right.ToString();
			WindowPaddingB.Text = Settings.WindowPadding.Bottom.ToString();
		}

		void Load_Other_Settings_Buttons()
		{
			// Five fixed toggles plus every bool AppSettings property whose name starts with
			// Pattern. Each name must resolve through FindName to a Border, or the cast fails, and
			// its Settings value must be a bool.
			foreach (var name in new[] { "ShowOnTop", "OneLine", "MediaPlaybackLimited", "SingleInstance", "WindowTransparent" }
				.Concat(AppSettings.GetProperties<bool>().Select(p => p.Name).Where(n => n.StartsWith("Pattern"))))
				((Border)FindName(name)).Background = (bool)Settings[name] ? ColorBlueLight : ColorGray;
		}

		#endregion

		#region "Save"

		private void SaveOn_TZoneCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Only TextBlock items are handled; anything else is ignored. Convert.ToInt32 throws
			// if the text is not an integer.
			if (!(TZoneCB.SelectedItem is TextBlock tz))
				return;
			Settings.TZone = Convert.ToInt32(tz.Text);
			SaveValues();
		}
		#endregion

		#region "Other"

		private void SaveOn_OtherValueButton_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The sender must be a Border, and its Name becomes the selection that the slider
			// edits.
			Settings.SelectedOtherField = ((Border)sender).Name;
			SaveValues();
		}

		private void SaveOn_OtherSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Skips the change events raised while Load_Other_Settings_OtherSlider_Value fills the
			// slider.
			if (controlsLoading)
				return;
			var v = OtherSlider.Value;
			var p = Settings.WindowPadding;
			// Control names are not compile-time constants, so each case matches with a when guard
			// instead of a constant label.
			switch (Settings.SelectedOtherField)
			{
				case var _ when Settings.SelectedOtherField == WindowCornerRadiusButton.Name:
					Settings.WindowCornerRadius = v;
					break;
				case var _ when Settings.SelectedOtherField == WindowImageOpacityButton.Name:
					Settings.WindowImageOpacity = v;
					break;
				case var _ when Settings.SelectedOtherField == WindowVolumeButton.Name:
					Settings.WindowVolume = v;
					break;
				case var _ when Settings.SelectedOtherField == WindowPaddingLButton.Name:
					(p.Left, p.Right) = LinkedPadding(v, p.Right);
					Settings.WindowPadding = p;
					break;
				case var _ when Settings.SelectedOtherField == WindowPaddingTButton.Name:
					(p.Top, p.Bottom) = LinkedPadding(v, p.Bottom);
					Settings.WindowPadding = p;
					break;
				case var _ when Settings.SelectedOtherField == WindowPaddingRButton.Name:
					(p.Right, p.Left) = LinkedPadding(v, p.Left);
					Settings.WindowPadding = p;
					break;
				case var _ when Settings.SelectedOtherField == WindowPaddingBButton.Name:
					(p.Bottom, p.Top) = LinkedPadding(v, p.Top);
					Settings.WindowPadding = p;
					break;
			}
			// Runs even when the selection matched no case.
			SaveSliderValue();
		}
		private void SaveOn_WindowBackground_MouseDown(object o, MouseButtonEventArgs e)
		{
			// Playback is stopped before the dialog opens.
			Media_Stop();
			// The dialog starts in the folder of the current background text or the dialog's last
			// file, and lists image and ClockMedia extensions. A null result means nothing was
			// chosen.
			var selected = ShowFileDialog(openImageDialog, "Background"
				, GetFileFieldFolder(WindowImageBorderTB.Text, openImageDialog.FileName)
				, "Pictures, Videos and Sounds", ImageExtensions.Concat(ClockMedia.Extensions).ToArray());
			if (selected != null)
				Background_Set(GetSettingsPath(selected));
			// Marks the mouse-down handled so it does not route further up the element tree.
			e.Handled = true;
		}

		private void Background_Set(string value)
		{
			// Clears the failure and retry state so the new source starts with fresh attempts.
			backgroundFailedSource = null;
			backgroundNetworkRetries = 0;
			Settings.WindowImage = value;
			SaveValues();
			// Offer the web engine for web addresses and media files.
			var local = FullPathOrNull(value);
			// The WebView2 offer applies to web addresses and to local paths with a ClockMedia
			// extension; plain images do not trigger it.
			if (ClockMedia.IsWebAddress(value) || (local != null && HasExtension(local, ClockMedia.Extensions)))
				OfferWebView2RuntimeInstall();
		}

		private void SaveOn_WindowBackgroundDelete_MouseDown(object o, MouseButtonEventArgs e)
		{
			// An empty string means no background image.
			Settings.WindowImage = "";
			SaveValues();
		}

		#endregion

		#region StartWithWindows

		/// <summary>
		/// Quoting the module path keeps paths with spaces intact in the Run command.
		/// </summary>
		static string StartupCommand => "\"" + AssemblyInfo.Entry.ModuleFileName + "\"";

		static bool StartsWithWindows()
		{
			// The registry value name is the module base name, in both the Run and StartupApproved
			// keys.
			var name = AssemblyInfo.Entry.ModuleBaseName;
			using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
			{
				// A missing key, a missing value or a different command (compared
				// case-insensitively) all count as not starting with Windows.
				if (!string.Equals(key?.GetValue(name) as string, StartupCommand, StringComparison.OrdinalIgnoreCase))
					return false;
			}
			using (var key = Registry.CurrentUser.OpenSubKey(StartupApprovedKey))
			{
				// A missing or empty StartupApproved entry counts as enabled. Otherwise the low
				// bit of the first byte decides: 0x02 gives true, 0x03 gives false.
				var state = key?.GetValue(name) as byte[];
				return state == null || state.Length == 0 || (state[0] & 1) != 1;
			}
		}

		private void Load_Other_Settings_StartWithWindowsButton()
		{
			// The toggle appears only when the entry module is an .exe file.
			StartWithWindows.Visibility = HasExtension(AssemblyInfo.Entry.ModuleFileName, new[] { ".exe" })
				? Visibility.Visible : Visibility.Collapsed;
			StartWithWindows.Background = StartsWithWindows() ? ColorBlueLight : ColorGray;
		}

		private void SaveOn_StartWithWindows_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var name = AssemblyInfo.Entry.ModuleBaseName;
			// The toggle flips whatever the registry currently reports, not the button colour.
			var enable = !StartsWithWindows();
			// CreateSubKey creates the Run key if it is missing. DeleteValue with false does not
			// throw when the value is absent.
			using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
			{
				if (enable)
					key.SetValue(name, StartupCommand);
				else
					key.DeleteValue(name, false);
			}
			using (var key = Registry.CurrentUser.OpenSubKey(StartupApprovedKey, true))
				key?.DeleteValue(name, false); // Let Windows choose again.
			// Reads the registry again so the button shows the resulting state.
			Load_Other_Settings_StartWithWindowsButton();
		}

		#endregion

		#region MainWindow, Other Windows

		/// <summary>Settings keys of the state/placement currently displayed.</summary>
		string PlacementSuffix => PanelSettings.Visibility == Visibility.Visible ? "Settings" : "";

		private void SaveOn_MainWindow_LocationChanged(object sender, EventArgs e)
		{
			// Only normal-state moves are stored. Moves that CanSavePlacement rejects are skipped,
			// and so are moves that only put the window where GetShownPlacement already puts it.
			if (WindowState != WindowState.Normal || !CanSavePlacement() || IsOnlyFitted(true))
				return;
			var s = PlacementSuffix;
			// The current screen is recorded with the position so a later restore can check that
			// this screen still exists.
			SavePlacementScreen(s);
			Settings["Top" + s] = Top;
			Settings["Left" + s] = Left;
			// During a user drag, saving waits for the single save scheduled on WM_EXITSIZEMOVE.
			if (!isMovedByPerson)
				SaveValues(); // Persist moves by other means (keyboard, aero-snap).
		}
		private void SaveOn_MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Same rules as the location handler, but comparing width and height instead of
			// position.
			if (WindowState != WindowState.Normal || !CanSavePlacement() || IsOnlyFitted(false))
				return;
			var s = PlacementSuffix;
			SavePlacementScreen(s);
			Settings["Height" + s] = Height;
			Settings["Width" + s] = Width;
			if (!isMovedByPerson)
				SaveValues(); // Persist resizes by other means (keyboard, aero-snap).
		}
		private void SaveOn_MainWindow_StateChanged(object sender, EventArgs e)
		{
			// The UI is refreshed first, even when the new state is not saved.
			Window_Load_State_UI();
			// Minimized state is not saved.
			if (WindowState == WindowState.Minimized || !CanSavePlacement())
				return;
			var s = PlacementSuffix;
			SavePlacementScreen(s);
			Settings["WindowState" + s] = WindowState;
			SaveValues();
		}

		/// <summary>
		/// Window-message hook. It never sets handled and returns zero, so WPF still processes
		/// every message.
		/// </summary>
		private IntPtr SaveOn_MainWindow_MovedOrSized(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			const int WM_MOVE = 0x0003;
			const int WM_SIZING = 0x0214;
			const int WM_MOVING = 0x0216;
			const int WM_EXITSIZEMOVE = 0x0232;
			// WM_MOVING and WM_SIZING arrive only during an interactive drag or resize, which
			// marks the changes as the user's.
			if (msg == WM_MOVING || msg == WM_SIZING)
				isMovedByPerson = true;
			else if (msg == WM_EXITSIZEMOVE)
				// The last WM_MOVE/WM_SIZE may follow this message - handled at background priority.
				Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
				{
					if (isMovedByPerson)
						SaveValues();
					isMovedByPerson = false;
				}));
			// The rest only handles WM_MOVE while maximized, as when a maximized window lands on
			// another screen.
			if (msg != WM_MOVE || WindowState != WindowState.Maximized || !CanSavePlacement())
				return IntPtr.Zero;
			var s = PlacementSuffix;
			if (FormatBounds(Screen.FromHandle(hwnd).Bounds) == (string)Settings["DeviceBounds" + s])
				return IntPtr.Zero; // Same screen - keep placement.
			// When the screen changed, the restore bounds become the normal placement on the new
			// screen, so un-maximizing later stays there.
			SavePlacementScreen(s);
			var rect = RestoreBounds;
			Settings["Top" + s] = rect.Top;
			Settings["Left" + s] = rect.Left;
			Settings["Width" + s] = rect.Width;
			Settings["Height" + s] = rect.Height;
			SaveValues();
			return IntPtr.Zero;
		}

		// Saving placement is allowed when the user might have moved the window (never while the app does fitting).
		private bool CanSavePlacement()
		{
			// A user move is always saveable. Screen.FromRectangle returns the nearest screen even
			// for bounds that match none, so equality is required. While the saved screen is
			// missing, app-made moves cannot overwrite the placement.
			if (isMovedByPerson)
				return true;
			var s = PlacementSuffix;
			var bounds = ParseBounds((string)Settings["DeviceBounds" + s]);
			return bounds.IsEmpty // nothing yet - startup is the window's own doing
				? FindPlacementScreen(s, out _) != null // ...but only while the placement still fits somewhere
				: Screen.FromRectangle(bounds).Bounds == bounds; // the placement's own screen is still there
		}

		// Size/location set by the app itself (fitting) needs no saving.
		private bool IsOnlyFitted(bool location)
		{
			// A user move never counts as fitted. Otherwise, differences under one unit count as
			// the app's own fitting.
			if (isMovedByPerson)
				return false;
			var rect = GetShownPlacement(PlacementSuffix, out _);
			return location
				? Math.Abs(Left - rect.Left) < 1 && Math.Abs(Top - rect.Top) < 1
				: Math.Abs(Width - rect.Width) < 1 && Math.Abs(Height - rect.Height) < 1;
		}

		void SavePlacementScreen(string s)
		{
			// Bounds are stored in device pixels through FormatBounds, next to the device name
			// used to find the screen again after it moves.
			var screen = Screen.FromHandle(new WindowInteropHelper(this).Handle);
			Settings["DeviceName" + s] = screen.DeviceName;
			Settings["DeviceBounds" + s] = FormatBounds(screen.Bounds);
		}

		void Save_Placements_FollowScreens(bool atStart)
		{
			// Placements are kept only in clock mode.
			if (programMode != ProgramMode.Clock)
				return;
			var defaultHeight = Settings.HeightDefault;
			var defaultWidth = Settings.WidthDefault;
			foreach (var s in new[] { "", "Settings" })
			{
				var screen = FindPlacementScreen(s, out var shift);
				// Outside start-up, only placements whose screen moved (non-zero shift) are
				// rewritten. A placement with no matching screen stays untouched.
				if (screen == null || !atStart && shift == default(System.Windows.Vector))
					continue; // placement does not belong to this graph - leave it alone
				var area = PixelsToDips(screen.Bounds);
				var work = PixelsToDips(screen.WorkingArea);
				var rect = GetPlacementRect(s);
				rect.Offset(shift.X, shift.Y);
				// At start, a placement taller or wider than its screen gets the default size,
				// centered in the working area. Example: work area top 0 and height 1040 with
				// default height 600 gives Y = 520 − 300 = 220.
				if (atStart && rect.Height > area.Height) // We need to start with default size.
				{
					rect.Height = defaultHeight;
					rect.Y = work.Top + (work.Height / 2 - defaultHeight / 2);
				}
				if (atStart && rect.Width > area.Width) // We need to start with default size.
				{
					rect.Width = defaultWidth;
					rect.X = work.Left + (work.Width / 2 - defaultWidth / 2);
				}
				Settings["Top" + s] = rect.Top;
				Settings["Left" + s] = rect.Left;
				Settings["Width" + s] = rect.Width;
				Settings["Height" + s] = rect.Height;
				// The bounds are rebased to the screen's current ones, so the next
				// FindPlacementScreen finds an exact match with zero shift.
				Settings["DeviceName" + s] = screen.DeviceName;
				Settings["DeviceBounds" + s] = FormatBounds(screen.Bounds);
			}
			// One save covers both placements.
			SaveValues();
		}

		/// <summary>Restores the window's saved placement and state.</summary>
		private void Load_MainWindow_LocationSizeState()
		{
			if (CustomSettingsAreLoading)
				return;
			if (programMode == ProgramMode.Clock)
			{
				// Detached so that applying the placement below is not saved back as if the user
				// had moved the window.
				StateChanged -= SaveOn_MainWindow_StateChanged;
				SizeChanged -= SaveOn_MainWindow_SizeChanged;
				LocationChanged -= SaveOn_MainWindow_LocationChanged;
				var s = PlacementSuffix;
				var rect = GetShownPlacement(s, out _);
				var state = (WindowState)Settings["WindowState" + s];
				// Normal first so WindowState changes cannot overwrite the placement.
				WindowState = WindowState.Normal;
				Top = rect.Top;
				Left = rect.Left;
				Width = rect.Width;
				Height = rect.Height;
				WindowState = state;
				StateChanged += SaveOn_MainWindow_StateChanged;
				SizeChanged += SaveOn_MainWindow_SizeChanged;
				LocationChanged += SaveOn_MainWindow_LocationChanged;
			}
			// The state UI is refreshed in every program mode.
			Window_Load_State_UI();
		}

		private Rect GetShownPlacement(string s, out Screen screen)
		{
			// Returns the saved rectangle in DIPs, adjusted to a screen, and reports that screen.
			var rect = GetPlacementRect(s);
			screen = FindPlacementScreen(s, out var shift);
			bool onScreen;
			if (screen != null)
			{
				// Same graph as when it was placed - coordinates replay exactly, no matter where properties run.
				rect.Offset(shift.X, shift.Y);
				onScreen = true;
			}
			else // The placement does not belong to this graph - find its place in a different way.
				screen = GetStandInScreen(s, DipsToPixels(rect), out onScreen);
			var area = PixelsToDips(screen.WorkingArea);
			return onScreen ? FitInside(rect, area) : CenterInside(rect, area);
		}

		/// <summary>Screen the saved placement belongs to and, when the graph was re-made, the shift to its new place.</summary>
		private Screen FindPlacementScreen(string s, out System.Windows.Vector shift)
		{
			shift = default; // trivial when properties are saved in same graph.
			var bounds = ParseBounds((string)Settings["DeviceBounds" + s]);
			// No screen saved yet - use the screen the placement lies on, if any.
			if (bounds.IsEmpty)
			{
				// The rectangle is converted to pixels because Screen works in device pixels.
				// FromRectangle returns the nearest screen, so an overlap is still required.
				var window = DipsToPixels(GetPlacementRect(s));
				var standIn = Screen.FromRectangle(window);
				return standIn.Bounds.IntersectsWith(window) ? standIn : null;
			}
			var screen = Screen.FromRectangle(bounds);
			// Exact bounds mean the screen has not moved, so no shift is needed.
			if (screen.Bounds == bounds)
				return screen;
			// The graph was re-made - find the same screen again.
			var deviceName = (string)Settings["DeviceName" + s];
			// A moved screen is recognized by the same device name and the same pixel size.
			var found = Screen.AllScreens.FirstOrDefault(x => x.DeviceName == deviceName && x.Bounds.Size == bounds.Size);
			if (found == null)
				return null;
			// The shift is the pixel move converted to DIPs. Example: a screen saved at X 1920 and
			// now at X 0 moves by −1920 px, which is −1280 at a 1.5 scale.
			var moved = PixelsToDips(new System.Drawing.Rectangle(found.Bounds.X - bounds.X, found.Bounds.Y - bounds.Y, 0, 0));
			shift = new System.Windows.Vector(moved.X, moved.Y);
			return found;
		}

		/// <summary>Screen to show a placement on when its own screen is gone.</summary>
		private Screen GetStandInScreen(string s, System.Drawing.Rectangle window, out bool onScreen)
		{
			// Reports whether the saved rectangle still overlaps its nearest screen.
			var standIn = Screen.FromRectangle(window);
			onScreen = standIn.Bounds.IntersectsWith(window);
			if (onScreen)
				return standIn;
			var deviceName = (string)Settings["DeviceName" + s];
			// Falls back to the screen with the saved device name, then to the primary screen. The
			// caller then centers the window there.
			return Screen.AllScreens.FirstOrDefault(x => x.DeviceName == deviceName) ?? Screen.PrimaryScreen;
		}

		/// <summary>
		/// Each value must be stored as a double, since unboxing with (double) fails for any other
		/// type.
		/// </summary>
		private Rect GetPlacementRect(string s) => new Rect((double)Settings["Left" + s], (double)Settings["Top" + s], (double)Settings["Width" + s], (double)Settings["Height" + s]);

		/// <summary>Shrinks/moves the window so it stays fully inside the area.</summary>
		internal static Rect FitInside(Rect window, Rect area)
		{
			var width = Math.Min(window.Width, area.Width);
			var height = Math.Min(window.Height, area.Height);
			// The size is clamped first, then the edges. Example: left 1800 and width 400 in an
			// area from 0 to 1920 gives max(0, min(1800, 1520)) = 1520.
			var left = Math.Max(area.Left, Math.Min(window.Left, area.Right - width));
			var top = Math.Max(area.Top, Math.Min(window.Top, area.Bottom - height));
			return new Rect(left, top, width, height);
		}

		/// <summary>Shrinks the window so it stays inside the area and centers it there.</summary>
		internal static Rect CenterInside(Rect window, Rect area)
		{
			var width = Math.Min(window.Width, area.Width);
			var height = Math.Min(window.Height, area.Height);
			// Example: an 800×600 window in a 1920×1040 area at the origin gives left 560 and top
			// 220.
			return new Rect(area.Left + (area.Width - width) / 2, area.Top + (area.Height - height) / 2, width, height);
		}

		private Rect PixelsToDips(System.Drawing.Rectangle pixels)
		{
			// Uses this window's own DPI scale for every conversion. Example: 1920 px at a 1.5
			// scale is 1280 DIPs.
			var dpi = VisualTreeHelper.GetDpi(this);
			return new Rect(pixels.X / dpi.DpiScaleX, pixels.Y / dpi.DpiScaleY, pixels.Width / dpi.DpiScaleX, pixels.Height / dpi.DpiScaleY);
		}

		private System.Drawing.Rectangle DipsToPixels(Rect dips)
		{
			var dpi = VisualTreeHelper.GetDpi(this);
			// Rounds each value to the nearest whole pixel.
			return new System.Drawing.Rectangle((int)Math.Round(dips.X * dpi.DpiScaleX), (int)Math.Round(dips.Y * dpi.DpiScaleY),
				(int)Math.Round(dips.Width * dpi.DpiScaleX), (int)Math.Round(dips.Height * dpi.DpiScaleY));
		}

		/// <summary>Settings format for a screen rectangle.</summary>
		internal static string FormatBounds(System.Drawing.Rectangle bounds) =>
			string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", bounds.X, bounds.Y, bounds.Width, bounds.Height);

		/// <summary>Reads a setting value back into a screen rectangle (Empty when unreadable).</summary>
		internal static System.Drawing.Rectangle ParseBounds(string text)
		{
			// Null becomes a single empty part and so returns Empty. "0,0,0,0" parses to a
			// rectangle that is also Empty, so it is treated like no saved screen.
			var parts = (text ?? "").Split(',');
			if (parts.Length != 4)
				return System.Drawing.Rectangle.Empty;
			var v = new int[4];
			for (var i = 0; i < 4; i++)
				if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out v[i]))
					return System.Drawing.Rectangle.Empty;
			return new System.Drawing.Rectangle(v[0], v[1], v[2], v[3]);
		}
		#endregion

		private void ButtonFullScreen_Press(object sender, MouseButtonEventArgs e)
		{
			// Flips only the stored state of the placement currently displayed, then saves.
			Settings["WindowState" + PlacementSuffix] = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
			SaveValues();
		}

		private void Window_Load_State_UI()
		{
			var fullScreen = WindowState == WindowState.Maximized;
			// Minimized needs no UI change.
			if (!fullScreen && WindowState != WindowState.Normal)
				return;
			if (programMode == ProgramMode.Clock)
				MainWindowDockPanel.Margin = fullScreen ? ScreenOverhang() : new Thickness(0);
			var text = fullScreen ? "ì" : "í";
			FullScreenTB.Text = text;
			MainBorderRectangle.Opacity = fullScreen ? 0 : 1;
			// The buttons window is updated only when SingleOrPrimaryScreen holds.
			if (SingleOrPrimaryScreen())
			{
				buttonsWindow.FullScreenTB.Text = text;
				buttonsWindow.ButtonMove.Visibility = fullScreen ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		private Thickness ScreenOverhang()
		{
			var hwnd = new WindowInteropHelper(this).Handle;
			// Before the window handle exists, there is no overhang.
			if (hwnd == IntPtr.Zero)
				return new Thickness(0);
			// Part of the window that lies outside its screen. GetWindowRect fills Width and Height
			// with the window's right and bottom edges.
			NativeMethods.GetWindowRect(hwnd, out var bounds);
			var screen = Screen.FromHandle(hwnd).Bounds;
			// Example: a window from (−8, −8) to (1928, 1088) on a 1920×1080 screen at the origin
			// gives 8 on every side, at a 1.0 scale.
			var overhang = PixelsToDips(new System.Drawing.Rectangle(
				Math.Max(0, screen.Left - bounds.X), Math.Max(0, screen.Top - bounds.Y),
				Math.Max(0, bounds.Width - screen.Right), Math.Max(0, bounds.Height - screen.Bottom)));
			return new Thickness(overhang.X, overhang.Y, overhang.Width, overhang.Height);
		}
		private void MainWindow_ButtonMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ButtonState != MouseButtonState.Pressed)
				return;
			// While locked, a click turns on click-through instead of dragging.
			if (Settings.IsLocked) // Send Click-through on with any click as the unlocking UI is hidden.
			{
				SetTransparent(true);
				return;
			}
			// DragMove throws unless the left button is down, so the live button state is checked
			// as well as the event's.
			if (!openFileDialogIsVisible && WindowState == WindowState.Normal && Mouse.LeftButton == MouseButtonState.Pressed)
				DragMove();
		}

		private void CenterMainWindow(bool horizontally)
		{
			if (WindowState != WindowState.Normal)
				return;
			var area = PixelsToDips(Screen.FromHandle(new WindowInteropHelper(this).Handle).WorkingArea);
			// With the flag set, the LocationChanged handler accepts the move and skips its own
			// save, leaving the single SaveValues below.
			isMovedByPerson = true; // Intended - so persisted placement stays where the user meant it.
			try
			{
				if (horizontally)
					Left = area.Left + (area.Width / 2 - Width / 2); // center
				else
					Top = area.Top + (area.Height / 2 - Height / 2);
			}
			finally
			{
				isMovedByPerson = false;
			}
			SaveValues();
		}

		void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Keeps the media and buttons windows matched to the clock's size.
			Load_MediaWindow_and_ButtonsWindow_LocationSizeState();
		}

		// update MediaWindow and ButtonsWindow on MainGrid_SizeChanged
		private void Load_MediaWindow_and_ButtonsWindow_LocationSizeState()
		{
			// Not ready while settings load or before the background is shown.
			if (!SingleOrPrimaryScreen() || CustomSettingsAreLoading || PresentationSource.FromVisual(MainBackground) == null)
				return;
			// The background's top-left and bottom-right screen points give a device rectangle,
			// converted to DIPs. Both overlay windows then cover exactly the background area.
			// PointToScreen needs the PresentationSource checked above.
			var rect = PixelsToDips(BackgroundWindow.DeviceRect(
				MainBackground.PointToScreen(new Point(0, 0)),
				MainBackground.PointToScreen(new Point(MainBackground.ActualWidth, MainBackground.ActualHeight))));
			foreach (var window in new Window[] { mediaWindow, buttonsWindow })
			{
				window.Top = rect.Top;
				window.Left = rect.Left;
				window.Width = rect.Width;
				window.Height = rect.Height;
			}
		}

		// The window is positioned in monitor coordinates - when those change, it follows the main monitor.
		void WatchDisplayChanges(bool enable)
		{
			// Only clock mode follows display changes.
			if (programMode != ProgramMode.Clock)
				return;
			if (enable)
			{
				// Every display event restarts this two-second timer, so a burst of changes
				// produces one tick, two seconds after the last one.
				displayChangeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
				displayChangeTimer.Tick += DisplayChangeTimer_Tick;
				SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
				SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
			}
			else
			{
				// SystemEvents are static, so their handlers are removed here when watching stops.
				SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
				SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
				displayChangeTimer?.Stop();
			}
		}

		// Event comes from another thread - restart the timer on the window's own thread.
		void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e) =>
			Dispatcher.BeginInvoke(new Action(() => { displayChangeTimer.Stop(); displayChangeTimer.Start(); }));

		// Desktop changes (work area) matter only for a normal window.
		void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			// WindowState is read inside the dispatcher call because this event arrives off the
			// window's thread.
			if (e.Category != UserPreferenceCategory.Desktop)
				return;
			Dispatcher.BeginInvoke(new Action(() =>
			{
				if (WindowState != WindowState.Normal)
					return;
				displayChangeTimer.Stop();
				displayChangeTimer.Start();
			}));
		}

		void DisplayChangeTimer_Tick(object sender, EventArgs e)
		{
			// Stopping first makes each restart tick only once.
			displayChangeTimer.Stop();
			// Stored placements are shifted with their screens before being applied to the window.
			Save_Placements_FollowScreens(false); // Placements follow screens that moved.
			// A minimized window is not repositioned; it uses the updated placement when restored.
			if (WindowState == WindowState.Minimized)
				return;
			Load_MainWindow_LocationSizeState();
			Load_MediaWindow_and_ButtonsWindow_LocationSizeState();
		}
	}
}
