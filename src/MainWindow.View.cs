using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;

namespace ClockWPF
{
	// The window's view. MainWindow has no XAML: this puts the elements of
	// MainWindow.Elements into the window's tree, names them and joins the buttons that nothing else hooks.
	public partial class MainWindow : Window
	{
		/// <summary>The width of the settings panel: its help line and, at most, each row.</summary>
		const double PanelWidth = 480;

		/// <summary>
		/// Runs first in InitializeComponent, before any name is looked up. Each element of
		/// MainWindow.Elements gets its field's name in the window's name scope, as x:Name would give it.
		/// </summary>
		private void ComposeView()
		{
			// Named registers in the window's name scope, which only XAML would make otherwise.
			NameScope.SetNameScope(this, new NameScope());
			// The elements of MainWindow.Elements are MainWindow's internal fields of WPF's element types; the
			// media and buttons windows are windows of their own.
			var elements = new List<DependencyObject>();
			foreach (var field in typeof(MainWindow).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (field.IsAssembly && field.FieldType.Assembly == typeof(Window).Assembly
					&& field.GetValue(this) is DependencyObject element && !(element is Window))
					elements.Add(Named(element, field.Name));
			var button = (Style)FindResource("Border_Button");
			var grayDark = (Style)FindResource("Border_GrayDark");

			// The window: no title bar; a transparent background, so only the clock and the panel
			// take the mouse. Window_Load_Transparency sets the chrome's glass.
			WindowStyle = WindowStyle.None;
			WindowChrome.SetWindowChrome(this, new WindowChrome { CaptionHeight = 0 });
			Background = ColorTransparent0;
			Foreground = ColorWhite;
			FontFamily = (FontFamily)FindResource("Rubik_Regular");
			Add(MainWindowDockPanel, PanelSettings, MainGrid);
			// The preview hosts the panel in its own HwndSource (MainWindow(IntPtr)), and a visual
			// has one parent only.
			if (programMode != ProgramMode.Preview) Content = MainWindowDockPanel;
			// Load_All_Settings_and_Results shows it once every setting is applied.
			MainWindowDockPanel.Visibility = Visibility.Hidden;
			DockPanel.SetDock(PanelSettings, Dock.Bottom);

			// The clock: the background colour and picture, the lines, and over them the pointer
			// area, the window's border, the buttons and the screen saver's area.
			Add(MainGrid, MainBackground, MainPointerRectangle, MainBorderRectangle, ButtonsGrid, ScreenSaverRectangle);
			MainBackground.Child = Add(new Grid(), MainBackgroundColor, MainBackgroundImage, ClockViewbox);
			ClockViewbox.Child = TimeViewboxSize;
			TimeViewboxSize.Child = WindowMarginsSP;
			foreach (var (box, line) in new[] { (Line1Viewbox, Line1SP), (Line2Viewbox, Line2SP), (Line3Viewbox, Line3SP), (Line4Viewbox, Line4SP), (Line5Viewbox, Line5SP) })
			{
				box.Child = Across(line);
				WindowMarginsSP.Children.Add(box);
			}
			MainPointerRectangle.Fill = ScreenSaverRectangle.Fill = ColorTransparent1;
			// A finger swipe controls the alarm 3 timer (ManipulationCompleted).
			MainPointerRectangle.IsManipulationEnabled = true;
			MainBorderRectangle.Stroke = ColorGray;
			MainBorderRectangle.StrokeThickness = 2;
			MainBorderRectangle.IsHitTestVisible = false;
			// The screen saver's constructor shows it.
			ScreenSaverRectangle.Visibility = Visibility.Collapsed;

			// The buttons over the clock: full screen and skip at the top right; at the bottom the
			// menu, alarm and exit buttons, and below them the mini menu and the tab buttons.
			ButtonsGrid.RowDefinitions.Add(new RowDefinition());
			ButtonsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
			ButtonsBottomRow.Height = new GridLength(2, GridUnitType.Star);
			ButtonsGrid.RowDefinitions.Add(ButtonsBottomRow);
			Add(ButtonsGrid, ButtonsTop, ButtonsBottom);
			Grid.SetRow(ButtonsBottom, 2);
			ButtonsTop.HorizontalAlignment = HorizontalAlignment.Right;
			ButtonsTop.VerticalAlignment = VerticalAlignment.Top;
			ButtonsBottom.VerticalAlignment = VerticalAlignment.Bottom;
			ButtonsTop.Child = Across(MoveSkipStackPanel, SkipEnabled, ButtonFullScreen);
			ButtonsBottom.Child = Add(new StackPanel(), Across(new StackPanel(), ButtonMenu, ButtonAlarm1, ButtonAlarm2, ButtonAlarm3, ButtonExit), ButtonsBottomMenuSP);
			Add(ButtonsBottomMenuSP, MiniMenu, Across(new StackPanel(), ButtonFont, ButtonColor, ButtonLayout, ButtonMargin, ButtonOther));
			ButtonsBottomMenuSP.Visibility = Visibility.Collapsed;
			MiniMenu.Style = grayDark;
			MiniMenu.Child = Across(new StackPanel(), ButtonMenuPrevious, MouseMenu1, MouseMenu2, ButtonMenuNext);
			MouseMenu2.Child = MouseMenu2Viewbox;
			MouseMenu2Viewbox.Child = MouseMenu2TB;
			// Buttons with a text block of their own, showing their name; the code writes the glyphs
			// and the mini menu.
			foreach (var (border, text) in new[] { (ButtonMenu, ButtonMenuText), (ButtonFont, ButtonFontTB), (ButtonColor, ButtonColorTB),
				(ButtonLayout, ButtonLayoutTB), (ButtonMargin, ButtonMarginTB), (ButtonOther, ButtonOtherTB), (SkipEnabled, SkipEnabledTB),
				(ButtonFullScreen, FullScreenTB), (MouseMenu1, MouseMenu1TB), (AlarmPlay, AlarmPlayTB) })
			{
				text.Text = Caption(border.Name);
				border.Child = new Viewbox { Child = text };
			}
			AlarmPlayTB.Text = "Ð"; // play, as Media_Stop writes it
			// Buttons that show a value: their name, then the value that the code writes.
			foreach (var (border, value) in new[] { (AlarmHours, AlarmHoursTB), (AlarmMinutes, AlarmMinutesTB), (AlarmSeconds, AlarmSecondsTB),
				(WindowPaddingTButton, WindowPaddingT), (WindowPaddingBButton, WindowPaddingB), (WindowPaddingLButton, WindowPaddingL),
				(WindowPaddingRButton, WindowPaddingR), (WindowImageOpacityButton, ImageOpacityTB), (WindowCornerRadiusButton, CornerRadiusTB),
				(WindowVolumeButton, AudioVolumeTB) })
				border.Child = new Viewbox { Child = Across(new StackPanel(), new TextBlock { Text = Caption(border.Name) + " • " }, value) };

			// The settings panel below the clock: the help line, then the tab that is open.
			PanelSettings.Child = Add(SettingsSP, HelpBox, PanelAlarm, PanelLayout, PanelFont, PanelColor, PanelMargin, PanelOther);
			// At most its own size, smaller only when the window is.
			PanelSettings.StretchDirection = StretchDirection.DownOnly;
			PanelSettings.Visibility = Visibility.Collapsed;
			foreach (var tab in new[] { PanelAlarm, PanelLayout, PanelFont, PanelColor, PanelMargin, PanelOther })
				tab.Visibility = Visibility.Collapsed;
			SettingsSP.Background = ColorBlack;
			// A fixed size, so a longer help text never changes the panel's scale.
			HelpBox.Style = grayDark;
			(HelpBox.Width, HelpBox.Height, HelpBox.Child) = (PanelWidth, 56, HelpTB);
			HelpTB.TextWrapping = TextWrapping.Wrap;
			// What the help line shows while nothing is described (UiText.ShowHelp).
			HelpTB.Text = "Point at a control, or select it, to see what it does.";

			// Alarm tab.
			Alarm3TimerControl.Child = Alarm3TimerControlEnabled;
			Sliders(0, 23, AlarmSliderHours);
			Sliders(0, 59, AlarmSliderMinutes, AlarmSliderSeconds);
			// Alarm 3 shows the toggle's words, alarms 1 and 2 the note (Load_Alarm_Settings).
			AlarmTimerOnText.Text = "SHOW TIMER";
			AlarmTimerOnPress.Text = " ON BUTTON PRESS";
			AlarmTimerOnNote.Text = "SNOOZE USES ALARM 3";
			AlarmTimerOn.Child = new Viewbox { Child = Across(new StackPanel(), AlarmTimerOnText, AlarmTimerOnPress, AlarmTimerOnNote) };
			Across(AlarmWeekDays);
			// Load_Alarm_Settings writes the time in its timer's colour, on a dark ground.
			(AlarmTime.Style, AlarmTime.Child) = (grayDark, Label(""));
			(AlarmFile.Style, AlarmFile.Child, AlarmFileBox.Width) = (button, AlarmFileBox, 200);
			Add(PanelAlarm, Row(Alarm3TimerControl), Row(AlarmHours, AlarmMinutes, AlarmSeconds), AlarmSliderHours, AlarmSliderMinutes, AlarmSliderSeconds,
				Row(AlarmSetAt, AlarmSetAfter, AlarmSetNow), Row(AlarmTimerType1, AlarmTimerType2, AlarmTimerRepeat), Row(AlarmWeekDays),
				Row(AlarmEnabled, AlarmTime, AlarmOnce), Row(AlarmTimerOn), Row(AlarmPlay, AlarmLoop, AlarmNavigate, AlarmHideBrowser),
				Row(AlarmAudio1, AlarmAudio2, AlarmAudio3, AlarmFile, AlarmFileClear));

			// Layout tab: the places of each line (AddLineFields), the values, and the formats of
			// the selected value.
			var lineStyle = (Style)FindResource("Border_LineRow");
			foreach (var (row, places) in new[] { (LayoutLine1Border, TimeFields1), (LayoutLine2Border, TimeFields2), (LayoutLine3Border, TimeFields3),
				(LayoutLine4Border, TimeFields4), (LayoutLine5Border, TimeFields5) })
			{
				(row.Style, row.Child) = (lineStyle, Across(places));
				PanelLayout.Children.Add(Row(row));
			}
			var values = new[] { Across(TimeButtons1, YEAR, MONTH, DAY, WDAY, HOUR, MINUTE, SECOND), Across(TimeButtons2, AMPM),
				Across(TimeButtons3, EMPTY, SPACE), Across(TimeButtons4, MDOT, PERIOD, COLON, MINUS), Across(TimeButtons5, A1TIMER, A2TIMER, A3TIMER) };
			foreach (var value in values.SelectMany(x => x.Children.Cast<Border>()))
				value.MouseDown += TimeButton_MouseDown;
			Add(PanelLayout, Row(TimeButtons1), Row(TimeButtons2, TimeButtons3, TimeButtons4), Row(TimeButtons5), Row(LayoutOptions));
			// The value's formats are "Option" + value: OptionHOUR holds OptionHOUR1 to OptionHOUR6.
			foreach (var group in elements.OfType<StackPanel>().Where(x => x.Name.StartsWith("Option")))
				LayoutOptions.Children.Add(Across(group));
			foreach (var format in elements.OfType<Border>().Where(x => x.Name.StartsWith("Option")).OrderBy(x => x.Name, StringComparer.Ordinal))
			{
				((StackPanel)FindName(RemoveLastDigit(format.Name))).Children.Add(format);
				format.MouseDown += OptionButton_MouseDown;
			}

			// Fonts tab. The list's samples are of size 1000 (ShowFontSample), so the list is sized in
			// their units, a line of them high and 20 lines in its drop-down, and scaled down to a
			// button's height, its drop-down with it.
			(FontsCB.Width, FontsCB.Height, FontsCB.MaxDropDownHeight) = (20000, 1400, 20 * 1400);
			Add(PanelFont, FontRows, new Viewbox { Width = PanelWidth, Height = 32, Child = FontsCB });

			// Colors and Margins tabs: the rows (AddColorRows, AddMarginRows) and the sliders.
			Sliders(0, 255, ColorR, ColorG, ColorB, ColorA);
			Add(PanelColor, ColorRows, ColorR, ColorG, ColorB, ColorA);
			OnThumbs(SaveOn_Color_ColorSliderThumb_MouseDown, ColorR, ColorG, ColorB, ColorA);
			// ScaledMargin reads a margin in 200ths of the line's size: 100 moves it by half.
			Sliders(0, 100, MarginT, MarginL, MarginR, MarginB);
			Add(PanelMargin, MarginRows, Add(MarginSlidersStackpanel, MarginT, MarginL, MarginR, MarginB));
			OnThumbs(SaveOn_Margin_Settings_MarginThumb_MouseDown, MarginT, MarginL, MarginR, MarginB);

			// Other tab. Load_Other_Settings_OtherSlider_Value sets the slider's maximum.
			WebView2Link.NavigateUri = new Uri(WebView2DownloadPage);
			WebView2Link.Inlines.Add(Caption(WebView2Link.Name));
			Sliders(0, 100, OtherSlider);
			(WindowImageBorderTB.Width, TZoneCB.Width) = (200, 80);
			// AddPatternRows puts the pattern rows before MediaPlaybackLimited.
			Add(PatternRows, MediaPlaybackLimited, SingleInstance);
			Add(PanelOther, Row(ApplicationVersionTB), Row(new TextBlock(WebView2Link)),
				Row(WindowPaddingTButton, WindowPaddingBButton, WindowPaddingLButton, WindowPaddingRButton),
				Row(WindowImageOpacityButton, WindowCornerRadiusButton, WindowVolumeButton), OtherSlider,
				Row(WindowImageBrowse, new Border { Style = button, Child = WindowImageBorderTB }, WindowImageClear),
				Row(WindowTransparent, ShowOnTop, OneLine, StartWithWindows),
				Row(new TextBlock { Text = Caption(TZoneCB.Name), VerticalAlignment = VerticalAlignment.Center }, TZoneCB),
				Row(SaveSettingsButton, LoadSettingsButton, ResetSettingsButton), Row(PatternRows));

			// The places, formats and week days light up white, light gray or light blue, which take
			// dark text.
			foreach (var light in new UIElement[] { TimeFields1, TimeFields2, TimeFields3, TimeFields4, TimeFields5, LayoutOptions, AlarmWeekDays })
				light.SetValue(TextElement.ForegroundProperty, ColorBlack);
			// Every button, toggle and choice of UiCatalog looks like a button; one without content
			// of its own shows its name.
			foreach (var border in elements.OfType<Border>().Where(x => UiText.Find(nameof(MainWindow), x.Name)?.IsPressed == true))
			{
				border.Style = button;
				if (border.Child == null) border.Child = Label(Caption(border.Name));
			}
		}

		/// <summary>The name that UiCatalog gives the element, in capitals, as its texts quote them.</summary>
		static string Caption(string name) => UiText.Find(nameof(MainWindow), name).Name.ToUpperInvariant();

		static T Add<T>(T panel, params UIElement[] children) where T : Panel
		{
			foreach (var child in children) panel.Children.Add(child);
			return panel;
		}

		static StackPanel Across(StackPanel panel, params UIElement[] children)
		{
			panel.Orientation = Orientation.Horizontal;
			return Add(panel, children);
		}

		/// <summary>A row of the settings panel, scaled down to the panel's width when it is wider.</summary>
		static Viewbox Row(params UIElement[] children) =>
			new Viewbox { MaxWidth = PanelWidth, StretchDirection = StretchDirection.DownOnly, Child = Across(new StackPanel(), children) };

		/// <summary>
		/// Whole steps, as the settings hold them; the border shows when the code marks the slider
		/// selected.
		/// </summary>
		static void Sliders(double minimum, double maximum, params Slider[] sliders)
		{
			foreach (var slider in sliders)
			{
				(slider.Minimum, slider.Maximum, slider.IsSnapToTickEnabled) = (minimum, maximum, true);
				(slider.Width, slider.BorderThickness) = (PanelWidth, new Thickness(1));
			}
		}

		/// <summary>
		/// The handler reads the thumb's TemplatedParent, so it sits on the thumb, which the slider's
		/// template makes. The thumb marks its clicks handled, so the handler takes handled ones too.
		/// </summary>
		static void OnThumbs(MouseButtonEventHandler handler, params Slider[] sliders)
		{
			foreach (var slider in sliders)
			{
				RoutedEventHandler loaded = null;
				loaded = (s, e) =>
				{
					slider.Loaded -= loaded;
					// A slider of a closed tab is not measured yet, so its template is applied here.
					slider.ApplyTemplate();
					((Track)slider.Template.FindName("PART_Track", slider)).Thumb.AddHandler(MouseDownEvent, handler, true);
				};
				slider.Loaded += loaded;
			}
		}
	}
}
