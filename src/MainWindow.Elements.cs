/*
 * Creates every element of the clock window and its settings panels as internal fields, then wires
 * them to event handlers in InitializeComponent. Field initializers run when a MainWindow instance
 * is constructed, before any constructor body, so each field already holds an element when
 * InitializeComponent runs. InitializeComponent calls ComposeView first and only then subscribes
 * handlers, starting with the window's own Closing, Closed, Loaded, PreviewMouseDown,
 * MouseLeftButtonDown and MouseWheel events. A subscription binds to the object a field holds at
 * that moment, and the fields are not readonly, so assigning a new element to a field afterwards
 * leaves the new element with no handlers. Many controls share one handler per kind of action, and
 * such a handler learns which element raised the event only through its sender argument.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace ClockWPF
{
    public partial class MainWindow : Window
    {
        #region Layout Elements
        #region Settings Panel
        internal DockPanel MainWindowDockPanel = new DockPanel();
        /// <summary>
        /// PanelSettings gets an IsVisibleChanged handler, and so does each settings panel below
        /// (alarm, font, color, layout, margin, other), each with its own method.
        /// </summary>
        internal Viewbox PanelSettings = new Viewbox();
        internal StackPanel SettingsSP = new StackPanel();
        internal Border HelpBox = new Border();
        internal TextBlock HelpTB = new TextBlock();
        #endregion Settings Panel

        #region Alarm Panel
        internal StackPanel PanelAlarm = new StackPanel();
        /// <summary>
        /// Only Alarm3TimerControlEnabled is wired, to the shared SaveOn_InvertBoolValue_MouseDown
        /// that the on/off borders in every panel use; Alarm3TimerControl itself gets no handler.
        /// </summary>
        internal Border Alarm3TimerControl = new Border();
        internal Border Alarm3TimerControlEnabled = new Border();
        /// <summary>
        /// AlarmHours, AlarmMinutes and AlarmSeconds all go to
        /// SaveOn_Alarm_HoursMinutesSeconds_0_MouseDown, while their TextBlocks get no handlers.
        /// </summary>
        internal Border AlarmHours = new Border();
        internal TextBlock AlarmHoursTB = new TextBlock();
        internal Border AlarmMinutes = new Border();
        internal TextBlock AlarmMinutesTB = new TextBlock();
        internal Border AlarmSeconds = new Border();
        internal TextBlock AlarmSecondsTB = new TextBlock();
        /// <summary>
        /// AlarmSetAt, AlarmSetAfter and AlarmSetNow each have their own MouseDown handler but
        /// share EventOn_Alarm_SetButton_MouseEnter and MouseLeave.
        /// </summary>
        internal Border AlarmSetAt = new Border();
        internal Border AlarmSetAfter = new Border();
        internal Border AlarmTimerRepeat = new Border();
        internal Border AlarmSetNow = new Border();
        /// <summary>
        /// The three alarm sliders share SaveOn_Alarm_Settings_SliderSelected_ValueChanged. A WPF
        /// Slider raises ValueChanged for any change of Value, including one made from code, so
        /// setting these sliders programmatically also runs that handler.
        /// </summary>
        internal Slider AlarmSliderHours = new Slider();
        internal Slider AlarmSliderMinutes = new Slider();
        internal Slider AlarmSliderSeconds = new Slider();
        /// <summary>
        /// AlarmTimerOn is a shared bool toggle; AlarmTimerOnText, AlarmTimerOnPress and
        /// AlarmTimerOnNote get no handlers.
        /// </summary>
        internal Border AlarmTimerOn = new Border();
        internal TextBlock AlarmTimerOnText = new TextBlock();
        internal TextBlock AlarmTimerOnPress = new TextBlock();
        internal TextBlock AlarmTimerOnNote = new TextBlock();
        internal StackPanel AlarmWeekDays = new StackPanel();
        internal Border AlarmOnce = new Border();
        internal Border AlarmEnabled = new Border();
        internal Border AlarmTime = new Border();
        /// <summary>
        /// AlarmTimerType1 and AlarmTimerType2 share SaveOn_Alarm_SetAlarmTimer_MouseDown.
        /// </summary>
        internal Border AlarmTimerType1 = new Border();
        internal Border AlarmTimerType2 = new Border();
        internal Border AlarmNavigate = new Border();
        internal Border AlarmPlay = new Border();
        internal TextBlock AlarmPlayTB = new TextBlock();
        internal Border AlarmLoop = new Border();
        /// <summary>
        /// AlarmAudio1 and AlarmAudio2 share SaveOn_Alarm_AlarmAudioButton_MouseDown, but
        /// AlarmAudio3 goes to SaveOn_Alarm_FieldBrowse_MouseDown instead.
        /// </summary>
        internal Border AlarmAudio1 = new Border();
        internal Border AlarmAudio2 = new Border();
        internal Border AlarmAudio3 = new Border();
        internal Border AlarmFile = new Border();
        /// <summary>
        /// AlarmFileBox gets five handlers: the Field_ GotKeyboardFocus, KeyDown, LostKeyboardFocus
        /// and TextChanged methods it shares with WindowImageBorderTB, plus its own
        /// SaveOn_Alarm_Field_PreviewMouseDown. PreviewMouseDown tunnels, so that handler runs
        /// before the TextBox processes the click.
        /// </summary>
        internal TextBox AlarmFileBox = new TextBox();
        internal Border AlarmFileClear = new Border();
        internal Border AlarmHideBrowser = new Border();
        #endregion Alarm Panel

        #region Font Panel
        internal StackPanel PanelFont = new StackPanel();
        internal StackPanel FontRows = new StackPanel();
        /// <summary>
        /// Neither FontsCB nor FontRows is wired here; the font panel has only its visibility
        /// handler.
        /// </summary>
        internal ComboBox FontsCB = new ComboBox();
        #endregion Font Panel

        #region Color Panel
        internal StackPanel PanelColor = new StackPanel();
        internal StackPanel ColorRows = new StackPanel();
        /// <summary>
        /// The four channel sliders share SaveOn_Color_ColorSlider_ValueChanged, so setting any of
        /// them from code also runs it.
        /// </summary>
        internal Slider ColorR = new Slider();
        internal Slider ColorG = new Slider();
        internal Slider ColorB = new Slider();
        internal Slider ColorA = new Slider();
        #endregion Color Panel

        #region Layout Panel
        internal StackPanel PanelLayout = new StackPanel();
        /// <summary>
        /// The five LayoutLineNBorder elements share LineButton_MouseEnter and
        /// LineButton_MouseLeave; the TimeFields panels get no handlers.
        /// </summary>
        internal Border LayoutLine1Border = new Border();
        internal StackPanel TimeFields1 = new StackPanel();
        internal Border LayoutLine2Border = new Border();
        internal StackPanel TimeFields2 = new StackPanel();
        internal Border LayoutLine3Border = new Border();
        internal StackPanel TimeFields3 = new StackPanel();
        internal Border LayoutLine4Border = new Border();
        internal StackPanel TimeFields4 = new StackPanel();
        internal Border LayoutLine5Border = new Border();
        internal StackPanel TimeFields5 = new StackPanel();
        internal StackPanel LayoutOptions = new StackPanel();

        /// <summary>
        /// None of the Option panels or their numbered borders, nor the TimeButtons panels and the
        /// field borders after them, are wired in InitializeComponent.
        /// </summary>
        internal StackPanel OptionEMPTY = new StackPanel();
        internal Border OptionEMPTY1 = new Border();
        internal StackPanel OptionSPACE = new StackPanel();
        internal Border OptionSPACE1 = new Border();
        internal Border OptionSPACE2 = new Border();
        internal Border OptionSPACE3 = new Border();
        internal Border OptionSPACE4 = new Border();
        internal Border OptionSPACE5 = new Border();
        internal Border OptionSPACE6 = new Border();
        internal StackPanel OptionYEAR = new StackPanel();
        internal Border OptionYEAR1 = new Border();
        internal Border OptionYEAR2 = new Border();
        internal StackPanel OptionMONTH = new StackPanel();
        internal Border OptionMONTH1 = new Border();
        internal Border OptionMONTH2 = new Border();
        internal Border OptionMONTH3 = new Border();
        internal Border OptionMONTH4 = new Border();
        internal StackPanel OptionDAY = new StackPanel();
        internal Border OptionDAY1 = new Border();
        internal Border OptionDAY2 = new Border();
        internal StackPanel OptionWDAY = new StackPanel();
        internal Border OptionWDAY1 = new Border();
        internal Border OptionWDAY2 = new Border();
        internal Border OptionWDAY3 = new Border();
        internal StackPanel OptionHOUR = new StackPanel();
        internal Border OptionHOUR1 = new Border();
        internal Border OptionHOUR2 = new Border();
        internal Border OptionHOUR3 = new Border();
        internal Border OptionHOUR4 = new Border();
        internal Border OptionHOUR5 = new Border();
        internal Border OptionHOUR6 = new Border();
        internal StackPanel OptionAMPM = new StackPanel();
        internal Border OptionAMPM1 = new Border();
        internal Border OptionAMPM2 = new Border();
        internal StackPanel OptionMINUTE = new StackPanel();
        internal Border OptionMINUTE1 = new Border();
        internal StackPanel OptionSECOND = new StackPanel();
        internal Border OptionSECOND1 = new Border();
        internal StackPanel OptionMDOT = new StackPanel();
        internal Border OptionMDOT1 = new Border();
        internal StackPanel OptionCOLON = new StackPanel();
        internal Border OptionCOLON1 = new Border();
        internal StackPanel OptionPERIOD = new StackPanel();
        internal Border OptionPERIOD1 = new Border();
        internal StackPanel OptionMINUS = new StackPanel();
        internal Border OptionMINUS1 = new Border();
        internal StackPanel OptionA1TIMER = new StackPanel();
        internal Border OptionA1TIMER1 = new Border();
        internal Border OptionA1TIMER2 = new Border();
        internal Border OptionA1TIMER3 = new Border();
        internal StackPanel OptionA2TIMER = new StackPanel();
        internal Border OptionA2TIMER1 = new Border();
        internal Border OptionA2TIMER2 = new Border();
        internal Border OptionA2TIMER3 = new Border();
        internal StackPanel OptionA3TIMER = new StackPanel();
        internal Border OptionA3TIMER1 = new Border();
        internal Border OptionA3TIMER2 = new Border();
        internal Border OptionA3TIMER3 = new Border();

        internal StackPanel TimeButtons1 = new StackPanel();
        internal Border YEAR = new Border();
        internal Border MONTH = new Border();
        internal Border DAY = new Border();
        internal Border WDAY = new Border();
        internal Border HOUR = new Border();
        internal Border MINUTE = new Border();
        internal Border SECOND = new Border();
        internal StackPanel TimeButtons2 = new StackPanel();
        internal Border AMPM = new Border();
        internal StackPanel TimeButtons3 = new StackPanel();
        internal Border EMPTY = new Border();
        internal Border SPACE = new Border();
        internal StackPanel TimeButtons4 = new StackPanel();
        internal Border MDOT = new Border();
        internal Border PERIOD = new Border();
        internal Border COLON = new Border();
        internal Border MINUS = new Border();
        internal StackPanel TimeButtons5 = new StackPanel();
        internal Border A1TIMER = new Border();
        internal Border A2TIMER = new Border();
        internal Border A3TIMER = new Border();
        #endregion Layout Panel

        #region Margin Panel
        internal StackPanel PanelMargin = new StackPanel();
        internal StackPanel MarginRows = new StackPanel();
        internal StackPanel MarginSlidersStackpanel = new StackPanel();
        /// <summary>
        /// The four margin sliders share SaveOn_Margin_Settings_MarginSlider_ValueChanged.
        /// </summary>
        internal Slider MarginT = new Slider();
        internal Slider MarginL = new Slider();
        internal Slider MarginR = new Slider();
        internal Slider MarginB = new Slider();
        #endregion Margin Panel

        #region Other Panel
        internal StackPanel PanelOther = new StackPanel();
        /// <summary>
        /// In a plain Window, a Hyperlink raises RequestNavigate but does not open its target by
        /// itself, so HandleLinkClick is attached.
        /// </summary>
        internal Hyperlink WebView2Link = new Hyperlink();
        internal TextBlock ApplicationVersionTB = new TextBlock();
        /// <summary>
        /// The padding, image opacity, corner radius and volume buttons all go to
        /// SaveOn_OtherValueButton_MouseDown; their TextBlocks get no handlers.
        /// </summary>
        internal Border WindowPaddingTButton = new Border();
        internal TextBlock WindowPaddingT = new TextBlock();
        internal Border WindowPaddingBButton = new Border();
        internal TextBlock WindowPaddingB = new TextBlock();
        internal Border WindowPaddingLButton = new Border();
        internal TextBlock WindowPaddingL = new TextBlock();
        internal Border WindowPaddingRButton = new Border();
        internal TextBlock WindowPaddingR = new TextBlock();
        internal Border WindowTransparent = new Border();
        internal Border WindowImageOpacityButton = new Border();
        internal TextBlock ImageOpacityTB = new TextBlock();
        internal Border WindowCornerRadiusButton = new Border();
        internal TextBlock CornerRadiusTB = new TextBlock();
        internal Border WindowVolumeButton = new Border();
        internal TextBlock AudioVolumeTB = new TextBlock();
        /// <summary>
        /// OtherSlider is the only slider in this panel and has its own handler,
        /// SaveOn_OtherSlider_ValueChanged.
        /// </summary>
        internal Slider OtherSlider = new Slider();
        internal Border WindowImageBrowse = new Border();
        /// <summary>
        /// WindowImageBorderTB shares the four Field_ keyboard and text handlers with AlarmFileBox
        /// but has no PreviewMouseDown handler.
        /// </summary>
        internal TextBox WindowImageBorderTB = new TextBox();
        internal Border WindowImageClear = new Border();
        /// <summary>
        /// ShowOnTop, OneLine, MediaPlaybackLimited, SingleInstance and WindowTransparent are
        /// shared bool toggles, while StartWithWindows has its own handler.
        /// </summary>
        internal Border ShowOnTop = new Border();
        internal Border OneLine = new Border();
        internal Border StartWithWindows = new Border();
        /// <summary>
        /// TZoneCB gets no handler in InitializeComponent.
        /// </summary>
        internal ComboBox TZoneCB = new ComboBox();
        /// <summary>
        /// SaveSettingsButton, LoadSettingsButton and ResetSettingsButton each have their own
        /// MouseDown handler.
        /// </summary>
        internal Border SaveSettingsButton = new Border();
        internal Border LoadSettingsButton = new Border();
        internal Border ResetSettingsButton = new Border();
        internal StackPanel PatternRows = new StackPanel();
        internal Border MediaPlaybackLimited = new Border();
        internal Border SingleInstance = new Border();
        #endregion Other Panel

        #region Clock
        /// <summary>
        /// MainGrid and MainBackground each get their own SizeChanged handler.
        /// </summary>
        internal Grid MainGrid = new Grid();
        internal Border MainBackground = new Border();
        internal Border MainBackgroundColor = new Border();
        internal Border MainBackgroundImage = new Border();
        internal Viewbox ClockViewbox = new Viewbox();
        internal Viewbox TimeViewboxSize = new Viewbox();
        internal StackPanel WindowMarginsSP = new StackPanel();
        internal Viewbox Line1Viewbox = new Viewbox();
        /// <summary>
        /// Line1SP through Line5SP share LineSP_SizeChanged; the Viewboxes around them get no
        /// handlers.
        /// </summary>
        internal StackPanel Line1SP = new StackPanel();
        internal Viewbox Line2Viewbox = new Viewbox();
        internal StackPanel Line2SP = new StackPanel();
        internal Viewbox Line3Viewbox = new Viewbox();
        internal StackPanel Line3SP = new StackPanel();
        internal Viewbox Line4Viewbox = new Viewbox();
        internal StackPanel Line4SP = new StackPanel();
        internal Viewbox Line5Viewbox = new Viewbox();
        internal StackPanel Line5SP = new StackPanel();
        /// <summary>
        /// MainPointerRectangle takes MouseMove, right-button down and up, and
        /// ManipulationCompleted. WPF raises manipulation events only when IsManipulationEnabled is
        /// true on the element, and InitializeComponent does not set it.
        /// </summary>
        internal Rectangle MainPointerRectangle = new Rectangle();
        internal Rectangle MainBorderRectangle = new Rectangle();
        #endregion Clock

        #region Buttons
        internal Grid ButtonsGrid = new Grid();
        internal RowDefinition ButtonsBottomRow = new RowDefinition();
        internal Viewbox ButtonsTop = new Viewbox();
        internal StackPanel MoveSkipStackPanel = new StackPanel();
        /// <summary>
        /// ButtonFullScreen goes to ButtonFullScreen_Press, and SkipEnabled is a shared bool
        /// toggle.
        /// </summary>
        internal Border ButtonFullScreen = new Border();
        internal TextBlock FullScreenTB = new TextBlock();
        internal Border SkipEnabled = new Border();
        internal TextBlock SkipEnabledTB = new TextBlock();
        internal Viewbox ButtonsBottom = new Viewbox();
        internal Border ButtonMenu = new Border();
        internal TextBlock ButtonMenuText = new TextBlock();
        /// <summary>
        /// The three alarm buttons and the font, color, layout, margin and other buttons all share
        /// ButtonPanel_MouseDown.
        /// </summary>
        internal Border ButtonAlarm1 = new Border();
        internal Border ButtonAlarm2 = new Border();
        internal Border ButtonAlarm3 = new Border();
        internal StackPanel ButtonsBottomMenuSP = new StackPanel();
        internal Border MiniMenu = new Border();
        /// <summary>
        /// ButtonMenuPrevious, MouseMenu1, MouseMenu2 and ButtonMenuNext share
        /// SaveOn_MiniMenu_MouseDown; the MiniMenu border itself gets no handler.
        /// </summary>
        internal Border ButtonMenuPrevious = new Border();
        internal Border MouseMenu1 = new Border();
        internal TextBlock MouseMenu1TB = new TextBlock();
        internal Border MouseMenu2 = new Border();
        internal Viewbox MouseMenu2Viewbox = new Viewbox();
        internal TextBlock MouseMenu2TB = new TextBlock();
        internal Border ButtonMenuNext = new Border();
        internal Border ButtonFont = new Border();
        internal TextBlock ButtonFontTB = new TextBlock();
        internal Border ButtonColor = new Border();
        internal TextBlock ButtonColorTB = new TextBlock();
        internal Border ButtonLayout = new Border();
        internal TextBlock ButtonLayoutTB = new TextBlock();
        internal Border ButtonMargin = new Border();
        internal TextBlock ButtonMarginTB = new TextBlock();
        internal Border ButtonOther = new Border();
        internal TextBlock ButtonOtherTB = new TextBlock();
        internal Border ButtonExit = new Border();
        /// <summary>
        /// ScreenSaverRectangle gets its own MouseMove and MouseDown handlers.
        /// </summary>
        internal Rectangle ScreenSaverRectangle = new Rectangle();
        #endregion Buttons
        #endregion Layout Elements

        // Hooks the window and its elements up to their event handlers.
        private void InitializeComponent()
        {
            ComposeView();
            #region Window
            Closing += Window_Closing;
            Closed += Window_Closed;
            Loaded += Window_Loaded;
            PreviewMouseDown += Field_Window_PreviewMouseDown;
            MouseLeftButtonDown += MainWindow_ButtonMove_MouseLeftButtonDown;
            MouseWheel += MainWindow_MouseWheel;
            #endregion Window

            #region Settings Panel
            PanelSettings.IsVisibleChanged += PanelSettings_VisibilityChanged;
            #endregion Settings Panel

            #region Alarm Panel
            PanelAlarm.IsVisibleChanged += PanelAlarm_VisibilityChanged;
            Alarm3TimerControlEnabled.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            AlarmHours.MouseDown += SaveOn_Alarm_HoursMinutesSeconds_0_MouseDown;
            AlarmMinutes.MouseDown += SaveOn_Alarm_HoursMinutesSeconds_0_MouseDown;
            AlarmSeconds.MouseDown += SaveOn_Alarm_HoursMinutesSeconds_0_MouseDown;
            AlarmSetAt.MouseDown += SaveOn_Alarm_SetAlarmAtButton_MouseDown;
            AlarmSetAt.MouseEnter += EventOn_Alarm_SetButton_MouseEnter;
            AlarmSetAt.MouseLeave += EventOn_Alarm_SetButton_MouseLeave;
            AlarmSetAfter.MouseDown += SaveOn_Alarm_SetAlarmAfterButton_MouseDown;
            AlarmSetAfter.MouseEnter += EventOn_Alarm_SetButton_MouseEnter;
            AlarmSetAfter.MouseLeave += EventOn_Alarm_SetButton_MouseLeave;
            AlarmTimerRepeat.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            AlarmSetNow.MouseDown += SaveOn_Alarm_SetAlarmNowButton_MouseDown;
            AlarmSetNow.MouseEnter += EventOn_Alarm_SetButton_MouseEnter;
            AlarmSetNow.MouseLeave += EventOn_Alarm_SetButton_MouseLeave;
            AlarmSliderHours.ValueChanged += SaveOn_Alarm_Settings_SliderSelected_ValueChanged;
            AlarmSliderMinutes.ValueChanged += SaveOn_Alarm_Settings_SliderSelected_ValueChanged;
            AlarmSliderSeconds.ValueChanged += SaveOn_Alarm_Settings_SliderSelected_ValueChanged;
            AlarmTimerOn.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            AlarmOnce.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            AlarmEnabled.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            AlarmTimerType1.MouseDown += SaveOn_Alarm_SetAlarmTimer_MouseDown;
            AlarmTimerType2.MouseDown += SaveOn_Alarm_SetAlarmTimer_MouseDown;
            AlarmNavigate.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            AlarmPlay.MouseDown += EventOn_PlayButton_MouseDown;
            AlarmLoop.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            AlarmAudio1.MouseDown += SaveOn_Alarm_AlarmAudioButton_MouseDown;
            AlarmAudio2.MouseDown += SaveOn_Alarm_AlarmAudioButton_MouseDown;
            AlarmAudio3.MouseDown += SaveOn_Alarm_FieldBrowse_MouseDown;
            AlarmFileBox.GotKeyboardFocus += Field_GotKeyboardFocus;
            AlarmFileBox.PreviewMouseDown += SaveOn_Alarm_Field_PreviewMouseDown;
            AlarmFileBox.KeyDown += Field_KeyDown;
            AlarmFileBox.LostKeyboardFocus += Field_LostKeyboardFocus;
            AlarmFileBox.TextChanged += Field_TextChanged;
            AlarmFileClear.MouseDown += SaveOn_Alarm_FieldClear_MouseDown;
            AlarmHideBrowser.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            #endregion Alarm Panel

            #region Font Panel
            PanelFont.IsVisibleChanged += PanelFont_VisibilityChanged;
            #endregion Font Panel

            #region Color Panel
            PanelColor.IsVisibleChanged += PanelColor_VisibilityChanged;
            ColorR.ValueChanged += SaveOn_Color_ColorSlider_ValueChanged;
            ColorG.ValueChanged += SaveOn_Color_ColorSlider_ValueChanged;
            ColorB.ValueChanged += SaveOn_Color_ColorSlider_ValueChanged;
            ColorA.ValueChanged += SaveOn_Color_ColorSlider_ValueChanged;
            #endregion Color Panel

            #region Layout Panel
            PanelLayout.IsVisibleChanged += PanelLayout_VisibilityChanged;
            LayoutLine1Border.MouseEnter += LineButton_MouseEnter;
            LayoutLine1Border.MouseLeave += LineButton_MouseLeave;
            LayoutLine2Border.MouseEnter += LineButton_MouseEnter;
            LayoutLine2Border.MouseLeave += LineButton_MouseLeave;
            LayoutLine3Border.MouseEnter += LineButton_MouseEnter;
            LayoutLine3Border.MouseLeave += LineButton_MouseLeave;
            LayoutLine4Border.MouseEnter += LineButton_MouseEnter;
            LayoutLine4Border.MouseLeave += LineButton_MouseLeave;
            LayoutLine5Border.MouseEnter += LineButton_MouseEnter;
            LayoutLine5Border.MouseLeave += LineButton_MouseLeave;
            #endregion Layout Panel

            #region Margin Panel
            PanelMargin.IsVisibleChanged += PanelMargin_VisibilityChanged;
            MarginT.ValueChanged += SaveOn_Margin_Settings_MarginSlider_ValueChanged;
            MarginL.ValueChanged += SaveOn_Margin_Settings_MarginSlider_ValueChanged;
            MarginR.ValueChanged += SaveOn_Margin_Settings_MarginSlider_ValueChanged;
            MarginB.ValueChanged += SaveOn_Margin_Settings_MarginSlider_ValueChanged;
            #endregion Margin Panel

            #region Other Panel
            PanelOther.IsVisibleChanged += PanelOther_VisibilityChanged;
            WebView2Link.RequestNavigate += HandleLinkClick;
            WindowPaddingTButton.MouseDown += SaveOn_OtherValueButton_MouseDown;
            WindowPaddingBButton.MouseDown += SaveOn_OtherValueButton_MouseDown;
            WindowPaddingLButton.MouseDown += SaveOn_OtherValueButton_MouseDown;
            WindowPaddingRButton.MouseDown += SaveOn_OtherValueButton_MouseDown;
            WindowTransparent.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            WindowImageOpacityButton.MouseDown += SaveOn_OtherValueButton_MouseDown;
            WindowCornerRadiusButton.MouseDown += SaveOn_OtherValueButton_MouseDown;
            WindowVolumeButton.MouseDown += SaveOn_OtherValueButton_MouseDown;
            OtherSlider.ValueChanged += SaveOn_OtherSlider_ValueChanged;
            WindowImageBrowse.MouseDown += SaveOn_WindowBackground_MouseDown;
            WindowImageBorderTB.GotKeyboardFocus += Field_GotKeyboardFocus;
            WindowImageBorderTB.KeyDown += Field_KeyDown;
            WindowImageBorderTB.LostKeyboardFocus += Field_LostKeyboardFocus;
            WindowImageBorderTB.TextChanged += Field_TextChanged;
            WindowImageClear.MouseDown += SaveOn_WindowBackgroundDelete_MouseDown;
            ShowOnTop.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            OneLine.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            StartWithWindows.MouseDown += SaveOn_StartWithWindows_MouseDown;
            SaveSettingsButton.MouseDown += SaveSettings_MouseDown;
            LoadSettingsButton.MouseDown += LoadSettings_MouseDown;
            ResetSettingsButton.MouseDown += ResetSettings_MouseDown;
            MediaPlaybackLimited.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            SingleInstance.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            #endregion Other Panel

            #region Clock
            MainGrid.SizeChanged += MainGrid_SizeChanged;
            MainBackground.SizeChanged += MainWindow_Background_SizeChanged;
            Line1SP.SizeChanged += LineSP_SizeChanged;
            Line2SP.SizeChanged += LineSP_SizeChanged;
            Line3SP.SizeChanged += LineSP_SizeChanged;
            Line4SP.SizeChanged += LineSP_SizeChanged;
            Line5SP.SizeChanged += LineSP_SizeChanged;
            MainPointerRectangle.ManipulationCompleted += MainWindow_MainPointerRectangle_ManipulationCompleted;
            MainPointerRectangle.MouseMove += MainWindow_MainPointerRectangle_MouseMove;
            MainPointerRectangle.MouseRightButtonDown += MainWindow_MainPointerRectangle_MouseRightButtonDown;
            MainPointerRectangle.MouseRightButtonUp += MainWindow_MainPointerRectangle_MouseRightButtonUp;
            #endregion Clock

            #region Buttons
            ButtonFullScreen.MouseDown += ButtonFullScreen_Press;
            SkipEnabled.MouseDown += SaveOn_InvertBoolValue_MouseDown;
            ButtonMenu.MouseDown += ButtonMenu_MouseDown;
            ButtonAlarm1.MouseDown += ButtonPanel_MouseDown;
            ButtonAlarm2.MouseDown += ButtonPanel_MouseDown;
            ButtonAlarm3.MouseDown += ButtonPanel_MouseDown;
            ButtonMenuPrevious.MouseDown += SaveOn_MiniMenu_MouseDown;
            MouseMenu1.MouseDown += SaveOn_MiniMenu_MouseDown;
            MouseMenu2.MouseDown += SaveOn_MiniMenu_MouseDown;
            ButtonMenuNext.MouseDown += SaveOn_MiniMenu_MouseDown;
            ButtonFont.MouseDown += ButtonPanel_MouseDown;
            ButtonColor.MouseDown += ButtonPanel_MouseDown;
            ButtonLayout.MouseDown += ButtonPanel_MouseDown;
            ButtonMargin.MouseDown += ButtonPanel_MouseDown;
            ButtonOther.MouseDown += ButtonPanel_MouseDown;
            ButtonExit.MouseDown += ButtonExit_MouseDown;
            ScreenSaverRectangle.MouseMove += MainWindow_ScreenSaverRectangle_MouseMove;
            ScreenSaverRectangle.MouseDown += ScreenSaverRectangle_MouseDown;
            #endregion Buttons
        }
    }
}
