/*
 * Main window of a WPF clock that runs in one of three modes, chosen by the constructor used: a
 * normal clock window with a tray icon, a full-screen screen saver sized to one display, or a
 * preview drawn inside a native parent window handle. Every constructor builds the generated UI
 * through AddRepeatedElements and then calls Load_All_Settings_and_Results, which repairs the
 * settings, fills lists, creates timers and pushes the stored values into the controls. Color rows
 * are built in code and registered by name, so later FindName lookups on a group name plus a
 * suffix such as "255R" or "HexA" reach them. Mouse handlers write a changed color into Settings
 * and persist it through SaveValues, while closing, disposing the preview host or any screen-saver
 * input ends in ExitProgram.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

using static ClockWPF.ClockMedia;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using ContextMenu = System.Windows.Forms.ContextMenu;
using Cursor = System.Windows.Input.Cursor;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MenuItem = System.Windows.Forms.MenuItem;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Orientation = System.Windows.Controls.Orientation;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Window = System.Windows.Window;
using Thickness = System.Windows.Thickness;
using Size = System.Windows.Size;
using Timer = System.Windows.Forms.Timer;

namespace ClockWPF
{
    public partial class MainWindow : Window
    {
        // === Loaded ==============================

        public MainWindow(bool show = true)
        {
            // The mode is set before anything else because OnSourceInitialized and
            // SingleOrPrimaryScreen branch on it.
            programMode = ProgramMode.Clock;
            InitializeComponent();
            AddRepeatedElements();
            Window_Load_Transparency();
            buttonsWindow.ButtonsGrid.Margin = new Thickness(6);
            PreviewKeyDown += MainWindow_PreviewKeyDown;
            // Saves once when any slider thumb drag ends anywhere in the window; SaveSliderValue
            // skips saving while a thumb is still captured, so a drag produces a single save.
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((s, e) => SaveValues()));
            // With show set to false, no tray icon is created and the window is not shown, but the
            // settings are still loaded.
            if (show) { CreateNotifyIcon(); }
            Load_All_Settings_and_Results();
            if (show) { Show(); }
        }

        public MainWindow(System.Drawing.Rectangle Bounds)
        {
            programMode = ProgramMode.ScreenSaver;
            InitializeComponent();
            AddRepeatedElements();
            Window_Load_Transparency();
            // Bounds is in device pixels from a Forms screen, so it is converted to WPF
            // device-independent units before the window is placed over that screen.
            var screen = PixelsToDips(Bounds);
            Top = screen.Top;
            Left = screen.Left;
            Width = screen.Width;
            Height = screen.Height;
            // The visible rectangle receives the mouse movement and clicks whose handlers below
            // end the screen saver.
            ScreenSaverRectangle.Visibility = Visibility.Visible;
            PreviewKeyDown += ScreenSaver_PreviewKeyDown;
            Load_All_Settings_and_Results();
            Show();
        }

        public MainWindow(IntPtr PreviewWndHandle)
        {
            programMode = ProgramMode.Preview;
            InitializeComponent();
            AddRepeatedElements();
            // The preview must not react to input, so hit testing is switched off on the panel and
            // on both child windows.
            MainWindowDockPanel.IsHitTestVisible =
                mediaWindow.IsHitTestVisible = buttonsWindow.IsHitTestVisible = false;
            NativeMethods.GetClientRect(PreviewWndHandle, out System.Drawing.Rectangle clientRect);
            NativeMethods.GetWindowRect(PreviewWndHandle, out System.Drawing.Rectangle windowRect);
            // The position comes from the host's window rectangle and the size from its client
            // rectangle.
            Top = windowRect.Top;
            Left = windowRect.Left;
            Width = clientRect.Width;
            Height = clientRect.Height;
            // The source is a child of the preview host, placed at its origin and sized to its
            // client area.
            var sourceParams = new HwndSourceParameters("sourceParams")
            {
                PositionX = 0,
                PositionY = 0,
                Height = clientRect.Height,
                Width = clientRect.Width,
                ParentWindow = PreviewWndHandle,
                WindowStyle = 1375731712
            };
            previewSource = new HwndSource(sourceParams);
            // When the host destroys the source, the whole program exits.
            previewSource.Disposed += PreviewSource_Disposed;
            // The dock panel renders inside the host instead of this window, so the window itself
            // stays hidden.
            previewSource.RootVisual = MainWindowDockPanel;
            Visibility = Visibility.Hidden;
            Load_All_Settings_and_Results();
        }

        internal void ShowRunningClock()
        {
            // A minimized clock is restored to its saved location, size and state before it is
            // brought to the front.
            if (WindowState == WindowState.Minimized)
            {
                Load_MainWindow_LocationSizeState();
            }
            Activate();
            Show_Border_and_Buttons(true, false);
        }

        private void PreviewSource_Disposed(object sender, EventArgs e)
        {
            ExitProgram();
        }

        // === All settings and results

        private void Load_All_Settings_and_Results()
        {
            Load_Version();
            // If RepairSettings reports any corrections, the repaired settings are saved at once.
            if (RepairSettings(Settings).Length > 0) { SaveValues(); }
            FontsCB_Fill();
            TZoneCB_Fill();
            // Lists and timers are created before the Load_*_Results and Load_*_Settings calls
            // that read them, and the dock panel is made visible only after all values are
            // applied.
            Create_Lists_Time_and_Timer_and_CollapseEMPTY();
            CreateDispatcherTimer();
            CreateDispatcherTimerH();
            Load_Font_Results();
            Load_Layout_Results();
            Load_Other_Results();
            Load_Margin_Results();
            Load_Color_Results();
            Load_Alarm_Settings();
            Load_Layout_Settings();
            Load_Font_Settings();
            Load_Margin_Settings();
            Load_Color_Settings();
            Load_Other_Settings();
            Window_Load_IsLocked_UI();
            SkipEnabled_UI();
            MainWindowDockPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A key that is not found yields null, and a resource of another type throws an
        /// InvalidCastException.
        /// </summary>
        private static SolidColorBrush AppBrush(string key) => (SolidColorBrush)Application.Current.Resources[key];

        private readonly DateTime[] alarmRang = new DateTime[4];
        private readonly Stopwatch mediaPlayed = new Stopwatch();
        private readonly ResourceDictionary resources = Application.Current.Resources;

        private readonly MediaWindow mediaWindow = new MediaWindow();
        private readonly ButtonsWindow buttonsWindow = new ButtonsWindow();
        private readonly OpenFileDialog openImageDialog = new OpenFileDialog();
        private readonly OpenFileDialog openFileDialog = new OpenFileDialog();
        private readonly OpenFileDialog openSettingsDialog = new OpenFileDialog();
        private readonly SaveFileDialog saveSettingsDialog = new SaveFileDialog();
        /// <summary>
        /// These field initializers run before the constructor body, so the brushes are read from
        /// the application resources once per window.
        /// </summary>
        private readonly SolidColorBrush ColorTransparent0 = AppBrush("Color_Transparent0");
        private readonly SolidColorBrush ColorTransparent1 = AppBrush("Color_Transparent1");
        private readonly SolidColorBrush ColorWhite = AppBrush("Color_White");
        private readonly SolidColorBrush ColorGray = AppBrush("Color_Gray");
        private readonly SolidColorBrush ColorGrayLight = AppBrush("Color_GrayLight");
        private readonly SolidColorBrush ColorBlack = AppBrush("Color_Black");
        private readonly SolidColorBrush ColorRed = AppBrush("Color_Red");
        private readonly SolidColorBrush ColorGreen = AppBrush("Color_Green");
        private readonly SolidColorBrush ColorBlueLight = AppBrush("Color_BlueLight");
        private readonly SolidColorBrush ColorBlueLight2 = AppBrush("Color_BlueLight2");
        private readonly SolidColorBrush ColorTeal = AppBrush("Color_Teal");
        private readonly SolidColorBrush ColorYellow = AppBrush("Color_Yellow");
        private readonly SolidColorBrush ColorLine1 = AppBrush("Color_Line1");

        private readonly MenuItem OnTopMenuItem = new MenuItem();
        private readonly MenuItem LockMenuItem = new MenuItem();
        private readonly MenuItem CenterHMenuItem = new MenuItem("Center Horizontally");
        private readonly MenuItem CenterVMenuItem = new MenuItem("Center Vertically");
        private readonly MenuItem SettingsMenuItem = new MenuItem();
        private readonly MenuItem MaximizeMenuItem = new MenuItem();
        private readonly MenuItem NormalMenuItem = new MenuItem();
        private readonly MenuItem MinimizeMenuItem = new MenuItem();
        private readonly MenuItem ExitMenuItem = new MenuItem("Exit");

        private readonly ContextMenu contextMenu = new ContextMenu();
        private readonly NotifyIcon notifyIcon = new NotifyIcon();
        private readonly List<string> fonts = new List<string>();
        private readonly List<string> TimeList = new List<string>();
        private readonly List<string> TimerList = new List<string>();

        /// <summary>
        /// Pairs of left and right text blocks, keyed by field name.
        /// </summary>
        private readonly Dictionary<string, (TextBlock, TextBlock)> fieldBlocks =
            new Dictionary<string, (TextBlock, TextBlock)>();

        /// <summary>
        /// Builds one row per color group, named from the group's first name: a round sample (26 by
        /// 26 with corner radius 13), a selection button, and the channel values in decimal and in
        /// hexadecimal. For a group named ColorGroupDate, the cells are named ColorGroupDate255R
        /// and ColorGroupDateHexR, and so on, and the sample is named ColorGroupDateSample.
        /// </summary>
        private void AddColorRows()
        {
            foreach (var group in ColorSettings)
            {
                string name = group.Names[0];
                var sample = Named(new Border
                {
                    Width = 26,
                    Height = 26,
                    Margin = new Thickness(5, 5, 0, 5),
                    CornerRadius = new CornerRadius(13)
                }, name + "Sample");
                sample.MouseDown += SaveOn_Color_ColorSample_MouseDown;
                var left = new StackPanel { Orientation = Orientation.Horizontal };
                var right = new StackPanel { Orientation = Orientation.Horizontal };
                // Cells are created in R, G, B, A order. Each suffix ("255R", "HexA") is exactly
                // four characters, which SaveOn_Color_ColorDetail_MouseDown relies on when it
                // strips the suffix to get the group name.
                for (int i = 0; i < 4; i++)
                {
                    left.Children.Add(PartText(name + "255" + "RGBA"[i], i, 24, SaveOn_Color_ColorDetail_MouseDown));
                    right.Children.Add(PartText(name + "Hex" + "RGBA"[i], i, 16, SaveOn_Color_ColorDetail_MouseDown));
                }
                var row = new StackPanel { Orientation = Orientation.Horizontal };
                // The button carries the group name itself, so SaveOn_ColorButton_MouseDown can
                // store the sender's name as SelectedColorField and
                // Load_Color_Settings_ColorButtons can find it again with FindName.
                row.Children.Add(SettingsButton(name, 140, group.Label.ToUpperInvariant(), SaveOn_ColorButton_MouseDown));
                row.Children.Add(new Border
                {
                    Width = 156,
                    Margin = new Thickness(3, 0, 0, 0),
                    Background = Brushes.Transparent,
                    Child = new Viewbox { Child = left }
                });
                row.Children.Add(new Border
                {
                    Width = 104,
                    Margin = new Thickness(0, 0, 7, 0),
                    Background = Brushes.Transparent,
                    Child = new Viewbox { Child = right }
                });
                var outer = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
                outer.Children.Add(sample);
                outer.Children.Add(new Border
                {
                    Style = (Style)FindResource("Border_GrayDark"),
                    Background = (Brush)FindResource("Color_GrayDark2"),
                    Width = 410,
                    Child = row
                });
                ColorRows.Children.Add(outer);
            }
        }

        private void Load_Color_Settings_and_Results()
        {
            Load_Color_Settings(); Load_Color_Results();
        }

        private void Load_Color_Results()
        {
            Load_Color_Results_Colors();
        }

        private void Load_Color_Settings()
        {
            Load_Color_Settings_ColorSliders();
            Load_Color_Settings_ColorButtons();
            Load_Color_Settings_ColorDetails();
            Load_Color_Settings_ColorSliders_Thumbs();
            Load_MiniMenu();
        }

        private void Load_Color_Results_Colors()
        {
            MainBackgroundColor.Background = Settings.ColorGroupBackground;
            Background_Media_Update();

            SolidColorBrush pattern = Settings.ColorGroupPattern;
            SolidColorBrush dateBrush = Settings.ColorGroupDate;
            SolidColorBrush weekBrush = Settings.ColorGroupWeek;
            SolidColorBrush timeBrush = Settings.ColorGroupTime;
            SolidColorBrush down = Settings.ColorGroupDown;
            SolidColorBrush up = Settings.ColorGroupUp;
            // Every left block gets the pattern brush. Each right block is colored by the kind of
            // content its line shows, and a content whose FieldColor is the default keeps its
            // current foreground.
            foreach (string fieldName in LineFields)
            {
                (TextBlock left, TextBlock right) = Field(fieldName);
                left.Foreground = pattern;
                string lineContent = (string)Settings[fieldName];
                FieldColor fieldColor = TimeFields[lineContent].Color;
                if (fieldColor != default)
                {
                    // For a timer line, the first digit of its content picks the alarm. A content
                    // whose first digit is 2 reads "Alarm2TimerType", and the value 1 selects the
                    // down brush, while any other value selects the up brush.
                    right.Foreground = fieldColor switch
                    {
                        FieldColor.Date => dateBrush,
                        FieldColor.Week => weekBrush,
                        FieldColor.Time => timeBrush,
                        FieldColor.Timer => (int)Settings[AlarmChange("Alarm1TimerType", FindFirstDigit(lineContent))] == 1
                            ? down : up,
                        _ => ColorGray,
                    };
                }
            }
        }

        private void Load_Color_Settings_ColorSliders()
        {
            // Reads the currently selected group's color. controlsLoading makes the slider change
            // handler ignore these four assignments; without it, setting A first would write a
            // color made from the new A and the old R, G and B sliders. The finally block clears
            // the flag even if an assignment throws.
            Color color = ((SolidColorBrush)Settings[Settings.SelectedColorField]).Color;
            // Load values without saving!
            controlsLoading = true;
            try
            {
                ColorA.Value = color.A;
                ColorR.Value = color.R;
                ColorG.Value = color.G;
                ColorB.Value = color.B;
            }
            finally { controlsLoading = false; }
        }

        private void Load_Color_Settings_ColorSliders_Thumbs()
        {
            foreach (Slider slider in new[] { ColorR, ColorG, ColorB, ColorA })
            {
                // Highlights only the slider whose name plus "Thumb" equals the stored thumb, for
                // example "ColorRThumb", the form that SaveOn_Color_ColorSliderThumb_MouseDown
                // writes.
                slider.BorderBrush = Settings.SelectedColorThumb == slider.Name + "Thumb" ? ColorBlueLight : ColorGray;
            }
        }

        private void Load_Color_Settings_ColorDetails()
        {
            foreach (string name in ColorGroups)
            {
                SolidColorBrush brush = (SolidColorBrush)Settings[name];
                Color c = brush.Color;
                ((Border)FindName(name + "Sample")).Background = brush;
                ((TextBlock)FindName(name + "255A")).Text = c.A.ToString();
                ((TextBlock)FindName(name + "255R")).Text = c.R.ToString();
                ((TextBlock)FindName(name + "255G")).Text = c.G.ToString();
                ((TextBlock)FindName(name + "255B")).Text = c.B.ToString();
                ((TextBlock)FindName(name + "HexA")).Text = c.A.ToString("X2");
                ((TextBlock)FindName(name + "HexR")).Text = c.R.ToString("X2");
                ((TextBlock)FindName(name + "HexG")).Text = c.G.ToString("X2");
                ((TextBlock)FindName(name + "HexB")).Text = c.B.ToString("X2");
            }
        }

        private void Load_Color_Settings_ColorButtons()
        {
            foreach (string name in ColorGroups)
            {
                ((Border)FindName(name)).Background = name == Settings.SelectedColorField ? ColorBlueLight : ColorGray;
            }
        }

        /// <summary>
        /// Clicking a single value resets only that channel: alpha becomes 5 for the pattern group
        /// and 255 otherwise, and R, G or B becomes 0 for the background group and 120 otherwise.
        /// For example, "ColorGroupBackgroundHexG" loses its four-character suffix, gives the group
        /// ColorGroupBackground and sets G to 0. Color is a struct, so the edited copy is wrapped
        /// in a new brush and stored.
        /// </summary>
        private void SaveOn_Color_ColorDetail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string name = ((TextBlock)sender).Name;
            string colorGroup = name.Substring(0, name.Length - 4);
            Color color = ((SolidColorBrush)Settings[colorGroup]).Color;
            var presetA = (byte)(colorGroup == "ColorGroupPattern" ? 5 : 255);
            var presetRGB = (byte)(colorGroup == "ColorGroupBackground" ? 0 : 120);
            switch (name[name.Length - 1])
            {
                case 'A': color.A = presetA; break;
                case 'R': color.R = presetRGB; break;
                case 'G': color.G = presetRGB; break;
                case 'B': color.B = presetRGB; break;
            }
            Settings[colorGroup] = new SolidColorBrush(color);
            SaveValues();
        }

        private void SaveOn_Color_ColorSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignores the changes made while Load_Color_Settings_ColorSliders fills the sliders.
            if (controlsLoading) { return; }
            // The byte casts truncate any fractional slider values.
            Settings[Settings.SelectedColorField] =
                new SolidColorBrush(Color.FromArgb((byte)ColorA.Value, (byte)ColorR.Value, (byte)ColorG.Value, (byte)ColorB.Value));
            SaveSliderValue();
        }

        private void SaveOn_Color_ColorSliderThumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the thumb inside a slider template, so its templated parent is the
            // slider, and a name such as ColorR becomes "ColorRThumb".
            Settings.SelectedColorThumb = ((FrameworkElement)((FrameworkElement)sender).TemplatedParent).Name + "Thumb";
            SaveValues();
        }

        private void SaveOn_ColorButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Settings.SelectedColorField = ((Border)sender).Name;
            SaveValues();
        }

        private void SaveOn_Color_ColorSample_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Removing "Sample" gives the group name, and the group is reset to the value held by
            // a freshly constructed AppSettings.
            string name = ((Border)sender).Name.Replace("Sample", "");
            var defaultSettings = new AppSettings();
            Settings[name] = defaultSettings[name];
            SaveValues();
        }

        /// <summary>
        /// Evaluated on every access, so it always refers to the first item currently in the
        /// manager's list.
        /// </summary>
        private AppSettings Settings => SettingsManager.AppSettings.Items[0];

        internal ButtonsWindow AlarmButtons => buttonsWindow;

        /// <summary>
        /// A new array pairing each key with its tray menu item is built on every access.
        /// </summary>
        internal (string key, MenuItem item)[] TrayMenu => new (string, MenuItem)[] {
            ("OnTopMenuItem", OnTopMenuItem), ("LockMenuItem", LockMenuItem),
            ("CenterHMenuItem", CenterHMenuItem), ("CenterVMenuItem", CenterVMenuItem),
            ("SettingsMenuItem", SettingsMenuItem), ("MaximizeMenuItem", MaximizeMenuItem),
            ("NormalMenuItem", NormalMenuItem), ("MinimizeMenuItem", MinimizeMenuItem),
            ("ExitMenuItem", ExitMenuItem),
        };

        private void ExitProgram()
        {
            // The flag is set before shutdown starts.
            exiting = true;
            Application.Current.Shutdown();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Placements are saved first, then the main window is restored, then the media and
            // button windows when they belong on this screen.
            Save_Placements_FollowScreens(true);
            Load_MainWindow_LocationSizeState();
            if (SingleOrPrimaryScreen())
            {
                // The media window is owned by this window only in clock mode or on the primary
                // screen in screen-saver mode.
                mediaWindow.Owner = this;
                Load_MediaWindow_and_ButtonsWindow_LocationSizeState();
                Media_ButtonsWindow_Set();
            }
            Load_ShowOnTop_Window();
            // Subscribed here, after the constructor has loaded everything, and removed again in
            // Window_Closing.
            Settings.PropertyChanged += Settings_PropertyChanged;
            WatchDisplayChanges(true);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = (HwndSource)PresentationSource.FromVisual(this);
            // A window that allows transparency is rendered in software; otherwise SeeThroughGlass
            // is applied to the native handle. The move and size hook is added only in clock mode.
            if (AllowsTransparency) { source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly; }
            else { NativeMethods.SeeThroughGlass(source.Handle); }
            Background_Media_WatchVisibility(source);
            if (programMode == ProgramMode.Clock)
            {
                source.AddHook(SaveOn_MainWindow_MovedOrSized);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Handlers are detached first so that teardown no longer triggers saves, and the tray
            // icon is hidden before the process ends.
            exiting = true;
            StateChanged -= SaveOn_MainWindow_StateChanged;
            SizeChanged -= SaveOn_MainWindow_SizeChanged;
            LocationChanged -= SaveOn_MainWindow_LocationChanged;
            Settings.PropertyChanged -= Settings_PropertyChanged;
            PanelSettings.IsVisibleChanged -= PanelSettings_VisibilityChanged;
            WatchDisplayChanges(false);
            notifyIcon.Visible = false;
            alarmView?.Dispose();
            Background_Media_Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ExitProgram();
        }

        private void ButtonExit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ExitProgram();
        }

        private void MainWindow_ScreenSaverRectangle_MouseMove(object sender, MouseEventArgs e)
        {
            if (PointerMoved()) { ExitProgram(); }
        }

        private void ScreenSaverRectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ExitProgram();
        }

        private void ScreenSaver_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            ExitProgram();
        }

        // === ABOUT ===============================

        private void Load_Version()
        {
            Assembly a = Assembly.GetExecutingAssembly();
            Version v = a.GetName().Version;
            // Minor and build are padded to two digits, so version 1.2.3 is shown as "1.02.03".
            string version = $"{v.Major}.{v.Minor:00}.{v.Build:00}";
            // If the title attribute is missing, the title is just a space followed by the
            // version.
            Title = a.GetCustomAttribute<AssemblyTitleAttribute>()?.Title + " " + version;
            ApplicationVersionTB.Text =
                "VERSION " + a.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion +
                " • " + version;
        }

        private void HandleLinkClick(object sender, RoutedEventArgs e)
        {
            // Opens the hyperlink's URI as a process start target and marks the event handled so
            // it goes no further.
            System.Diagnostics.Process.Start(new ProcessStartInfo(((System.Windows.Documents.Hyperlink)sender).NavigateUri.ToString()));
            e.Handled = true;
        }

        // === HELPERS ===========================

        private bool SingleOrPrimaryScreen()
        {
            // True in clock mode, and in screen-saver mode only on the primary screen; always
            // false for the preview.
            return programMode == ProgramMode.Clock || (programMode == ProgramMode.ScreenSaver &&
                System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).Primary);
        }

        /// <summary>
        /// The first call only records the pointer position and returns false. Later calls return
        /// true when the squared distance is at least 25, that is, a move of at least 5 pixels: a
        /// move of (3, 4) gives 25 and counts, while (3, 3) gives 18 and does not. The stored point
        /// changes only on true, so small moves add up against the last recorded point.
        /// </summary>
        private bool PointerMoved()
        {
            var position = System.Windows.Forms.Cursor.Position;
            var point = new Point(position.X, position.Y);
            if (!_oldPointerPosition.HasValue) { _oldPointerPosition = point; return false; }
            double DeltaX = point.X - _oldPointerPosition.Value.X;
            double DeltaY = point.Y - _oldPointerPosition.Value.Y;
            if (DeltaX * DeltaX + DeltaY * DeltaY < 25) { return false; }
            _oldPointerPosition = point;
            return true;
        }

        private void SaveValues()
        {
            // No save happens while custom settings are being loaded.
            if (!CustomSettingsAreLoading) { SettingsManager.AppSettings.Save(); }
        }

        private void SaveSliderValue()
        {
            // While a thumb has the mouse captured, the save is left to the DragCompleted handler
            // added in the constructor.
            if (Mouse.Captured is Thumb) { return; } //Dragging the thumb; save after releasing.
            SaveValues();
        }

        /// <summary>
        /// Drops one trailing digit, so "Alarm12" becomes "Alarm1", and returns the text unchanged
        /// when it does not end in a digit. An empty string throws from Last.
        /// </summary>
        internal static string RemoveLastDigit(string n) =>
            char.IsDigit(n.Last()) ? n.Substring(0, n.Length - 1) : n;

        /// <summary>
        /// Returns the value of the first digit, so "Line3" gives 3, or -1 when the text has no
        /// digit.
        /// </summary>
        private int FindFirstDigit(string text)
        {
            foreach (char c in text)
                if (char.IsDigit(c)) { return c - '0'; }
            return -1;
        }

        /// <summary>
        /// Takes the last character as a digit, so "Field7" gives 7.
        /// </summary>
        private int FindLastDigit(string n) => n.Last() - '0';

        /// <summary>
        /// Renumbers the days from Monday: Monday (DayOfWeek 1) gives (1 + 6) % 7 = 0, and Sunday
        /// (DayOfWeek 0) gives 6.
        /// </summary>
        internal static int WeekDay(DateTime time) => ((int)time.DayOfWeek + 6) % 7;

        private bool FontWithPattern(string lineField)
        {
            string font = ShownFont(FindFirstDigit(lineField));
            // A pattern font either starts with "GarvaTo" or ends with "pattern" in any case.
            return font.StartsWith("GarvaTo") || font.ToLower().EndsWith("pattern");
        }

        /// <summary>
        /// The alarm follows the selected button panel: alarm 2 or 3 when its button is selected,
        /// and 1 for any other panel.
        /// </summary>
        private int SelectedAlarm =>
           Settings.ButtonPanel == ButtonAlarm2.Name ? 2 : Settings.ButtonPanel == ButtonAlarm3.Name ? 3 : 1;

        private string AlarmChange(string name) => AlarmChange(name, SelectedAlarm);

        private string AlarmChange(string name, int alarm)
        {
            // Replaces exactly one character, the first digit, with the alarm number, so
            // "Alarm1TimerType" with alarm 3 becomes "Alarm3TimerType".
            int index = Regex.Match(name, @"\d").Index;   //index of first digit
            return name.Remove(index, 1).Insert(index, alarm.ToString());
        }

        private void SetBorderText(Border b, string s)
        {
            // Expects a Border holding a Viewbox. The text changes only when the Viewbox's child
            // is a TextBlock, and a child other than a Viewbox throws.
            if (((Viewbox)b.Child).Child is TextBlock textBlock) { textBlock.Text = s; }
        }

        // === UI =====================================

        private void AddRepeatedElements()
        {
            // All generated rows are built before the UiText and UiPeers calls, which are applied
            // to the whole window.
            AddLineFields();
            AddWeekDayButtons();
            AddFontRows();
            AddMarginRows();
            AddColorRows();
            AddPatternRows();
            UiText.Apply(this);
            UiPeers.UseKeyboard(this);
            UiText.ShowHelp(this, HelpBox, HelpTB);
            WatchSelection();
        }

        // --- in-tree element factories ------------------------------------

        private T Named<T>(T element, string name) where T : DependencyObject
        {
            // Sets the name and registers it in the window's name scope; both are needed for the
            // FindName lookups used by the color and field code.
            element.SetValue(FrameworkElement.NameProperty, name);
            RegisterName(name, element);
            return element;
        }

        /// <summary>
        /// The Viewbox scales the text to the space its parent gives it.
        /// </summary>
        private static Viewbox Label(string text) =>
            new Viewbox { Child = new TextBlock { Text = text } };

        private Border SettingsButton(string name, double width, string text, MouseButtonEventHandler click)
        {
            var button = Named(new Border { Style = (Style)FindResource("Border_Button"), Width = width, Child = Label(text) }, name);
            button.MouseDown += click;
            return button;
        }

        private static void SetVisible(UIElement element, bool visible)
        {
            Visibility value = visible ? Visibility.Visible : Visibility.Collapsed;
            // Assigns only on a real change, so setting the same value again does nothing.
            if (element.Visibility != value) { element.Visibility = value; }
        }

        /// <summary>
        /// Anything not Visible, whether Hidden or Collapsed, becomes Visible, and Visible becomes
        /// Collapsed.
        /// </summary>
        private static void ToggleVisible(UIElement element) =>
            SetVisible(element, element.Visibility != Visibility.Visible);
    }
}
