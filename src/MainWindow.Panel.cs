using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace ClockWPF
{
	// Tabs and the settings panel, the buttons over the clock, the pointer, the mini menu, lock and on top.
	public partial class MainWindow : Window
	{
		/// <summary>Hides the buttons and the border 3 seconds after they were last shown.</summary>
		DispatcherTimer hideTimer;
		/// <summary>Brings a faded clock back once the pointer is off it.</summary>
		DispatcherTimer leaveTimer;
		/// <summary>Where a right-button drag over the clock started; null when none is under way.</summary>
		Point? rightDragStart;

		/// <summary>The captions of the mini menu: the parts of a color, the sides of a margin or padding, and the Other tab's values.</summary>
		static readonly Dictionary<string, string> MiniMenuTexts = new Dictionary<string, string>
		{
			["ColorR"] = "RED", ["ColorG"] = "GREEN", ["ColorB"] = "BLUE", ["ColorA"] = "OPACITY",
			["MarginT"] = "TOP", ["MarginL"] = "LEFT", ["MarginR"] = "RIGHT", ["MarginB"] = "BOTTOM",
			["WindowCornerRadiusButton"] = "CORNERS", ["WindowImageOpacityButton"] = "OPACITY", ["WindowVolumeButton"] = "VOLUME",
		};

		// === Tabs and the settings panel ===

		private void ButtonPanel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var name = ((FrameworkElement)sender).Name;
			// A click on the button of the open tab closes the panel.
			if (PanelSettings.Visibility == Visibility.Visible && Settings.ButtonPanel == name)
			{
				SetVisible(PanelSettings, false);
			}
			else
			{
				// The tab is chosen before the panel opens, so the panel opens on it.
				Settings.ButtonPanel = name;
				SaveValues();
				SetVisible(PanelSettings, true);
			}
			// Handled, so the window does not start a drag for this click.
			e.Handled = true;
		}

		private void ButtonsWindow_ButtonPanel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Media_Stop();
			ButtonPanel_MouseDown(ButtonAlarm3, e);
		}

		/// <summary>
		/// Shows the tab that Settings.ButtonPanel names, and marks its button red while the panel is open.
		/// </summary>
		private void Settings_ButtonPanel_Changed()
		{
			var tabs = new (Border Button, UIElement Panel)[]
			{
				(ButtonAlarm1, PanelAlarm), (ButtonAlarm2, PanelAlarm), (ButtonAlarm3, PanelAlarm), (ButtonFont, PanelFont),
				(ButtonColor, PanelColor), (ButtonLayout, PanelLayout), (ButtonMargin, PanelMargin), (ButtonOther, PanelOther),
			};
			var open = PanelSettings.Visibility == Visibility.Visible;
			var shown = tabs.FirstOrDefault(x => x.Button.Name == Settings.ButtonPanel).Panel;
			foreach (var tab in tabs)
			{
				tab.Button.Background = open && tab.Button.Name == Settings.ButtonPanel ? ColorRed : ColorGray;
				SetVisible(tab.Panel, tab.Panel == shown);
			}
			// The alarm tab stays shown from one alarm to another, so it is filled for the selected one here.
			if (shown == PanelAlarm)
			{
				Load_Alarm_Settings();
			}
			Load_MiniMenu();
		}

		private void PanelSettings_VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// PlacementSuffix follows the panel, so the window takes the placement and state of the clock
			// with or without its settings.
			Load_MainWindow_LocationSizeState();
			Load_Other_Results_WindowMargins();
			Settings_ButtonPanel_Changed();
			// The mini menu and the tab buttons show with the panel.
			if ((bool)e.NewValue)
			{
				ShowMiniMenu(true);
			}
		}

		private void PanelAlarm_VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue) { Load_Alarm_Settings(); }
		}

		private void PanelFont_VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The selected line is marked on the clock only while the Fonts or Margins tab shows.
			Load_Help_LineColors();
			if ((bool)e.NewValue) { Load_Font_Settings(); }
		}

		private void PanelColor_VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue) { Load_Color_Settings(); }
		}

		private void PanelLayout_VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Spaces are seen faintly only while the Layout tab shows.
			Load_Help_Layout_SpaceOpacity();
			if ((bool)e.NewValue) { Load_Layout_Settings(); }
		}

		private void PanelMargin_VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Load_Help_LineColors();
			if ((bool)e.NewValue) { Load_Margin_Settings(); }
		}

		private void PanelOther_VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Start with Windows is read from the registry, which may have changed meanwhile.
			if ((bool)e.NewValue) { Load_Other_Settings(); }
		}

		// === The buttons over the clock ===

		private void CreateDispatcherTimerH()
		{
			// Load_All_Settings_and_Results runs again when settings are loaded, so the timers are made once.
			if (hideTimer != null) { return; }
			hideTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
			hideTimer.Tick += (s, e) =>
			{
				// The pointer area gets no MouseMove over the buttons, so they stay while the pointer is on them.
				if (ButtonsGrid.IsMouseOver) { return; }
				hideTimer.Stop();
				SetVisible(ButtonsGrid, false);
				SetVisible(MainBorderRectangle, false);
			};
			leaveTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
			leaveTimer.Tick += (s, e) =>
			{
				var p = System.Windows.Forms.Cursor.Position;
				if (!new Rect(RenderSize).Contains(PointFromScreen(new Point(p.X, p.Y)))) { SetTransparent(false); }
			};
		}

		/// <summary>
		/// Shows the buttons, the window's border, or both; false leaves that part as it is. Both hide 3
		/// seconds after the last call. A locked clock shows neither.
		/// </summary>
		private void Show_Border_and_Buttons(bool buttons, bool border = false)
		{
			hideTimer.Stop();
			// The screen saver and its preview show neither.
			if (Settings.IsLocked || programMode != ProgramMode.Clock)
			{
				SetVisible(ButtonsGrid, false);
				SetVisible(MainBorderRectangle, false);
				return;
			}
			if (buttons) { SetVisible(ButtonsGrid, true); }
			if (border) { SetVisible(MainBorderRectangle, true); }
			hideTimer.Start();
		}

		private void ButtonMenu_MouseDown(object sender, MouseButtonEventArgs e)
		{
			ShowMiniMenu(ButtonsBottomMenuSP.Visibility != Visibility.Visible);
			e.Handled = true;
		}

		/// <summary>Shows or hides the mini menu and the tab buttons; the menu button is red while they show.</summary>
		private void ShowMiniMenu(bool shown)
		{
			SetVisible(ButtonsBottomMenuSP, shown);
			ButtonMenu.Background = shown ? ColorRed : ColorGray;
			if (!shown) { SetVisible(PanelSettings, false); }
		}

		private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// While an alarm plays, Ctrl turns STOP MEDIA ON MOUSE MOVE on or off.
			if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) { SaveOn_Alarm_AlarmNavigate(); }
		}

		// === The pointer ===

		private void MainWindow_MainPointerRectangle_MouseMove(object sender, MouseEventArgs e)
		{
			// Showing or hiding the buttons under a still pointer raises MouseMove too; only a real move counts.
			if (!PointerMoved()) { return; }
			if (Settings.IsLocked) { SetTransparent(true); }
			else { Show_Border_and_Buttons(true, true); }
		}

		private void MainWindow_MainPointerRectangle_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			rightDragStart = e.GetPosition(this);
			// Captured, so the button's release reaches the pointer area over the buttons or off the window too.
			MainPointerRectangle.CaptureMouse();
		}

		private void MainWindow_MainPointerRectangle_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (rightDragStart is Point start) { Alarm3TimerControl_Move(e.GetPosition(this) - start); }
			rightDragStart = null;
			MainPointerRectangle.ReleaseMouseCapture();
		}

		private void MainWindow_MainPointerRectangle_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			Alarm3TimerControl_Move(e.TotalManipulation.Translation);
		}

		/// <summary>
		/// With timer 3 control on, a move to the left starts alarm 3's count-down, to the right its
		/// count-up, and down stops its timer and hides it.
		/// </summary>
		private void Alarm3TimerControl_Move(Vector move)
		{
			// A shorter move is a click, not a drag or a swipe.
			const double least = 50;
			if (!Settings.Alarm3TimerControlEnabled || Math.Max(Math.Abs(move.X), Math.Abs(move.Y)) < least) { return; }
			if (Math.Abs(move.X) > Math.Abs(move.Y))
			{
				if (move.X < 0) { SetAlarmAfter(3, 1); }
				else { SetAlarmNow(3); }
			}
			else if (move.Y > 0)
			{
				Settings.Alarm3Enabled = false;
				Settings.Alarm3TimerType = 0;
				SaveValues();
			}
		}

		// === The mini menu ===

		private void SaveOn_MiniMenu_MouseDown(object sender, MouseButtonEventArgs e)
		{
			SaveOn_MiniMenu_MouseDownOrMouseWheel(sender, true);
			e.Handled = true;
		}

		private void MainWindow_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// The screen saver and its preview change no settings.
			if (programMode != ProgramMode.Clock) { return; }
			SaveOn_MiniMenu_MouseDownOrMouseWheel(e.Delta > 0 ? ButtonMenuNext : ButtonMenuPrevious, false);
		}

		/// <summary>
		/// The control that the arrows change: the selected slider of the last opened tab, or else the
		/// font list.
		/// </summary>
		private Control MiniMenuTarget()
		{
			var panel = Settings.ButtonPanel;
			// The thumb settings are the slider's name + "Thumb".
			return panel == ButtonColor.Name ? (Control)FindName(Settings.SelectedColorThumb.Replace("Thumb", ""))
				: panel == ButtonMargin.Name ? (Control)FindName(Settings.SelectedMarginThumb.Replace("Thumb", ""))
				: panel == ButtonOther.Name ? OtherSlider
				: (Control)FontsCB;
		}

		/// <summary>Moves the slider one step; its ValueChanged saves the value.</summary>
		private static void ChangeSlider(Slider slider, int direction)
		{
			slider.Value = Math.Round(slider.Value) + direction;
		}

		/// <summary>The name after current, the first after the last or when current is not among them.</summary>
		private static string Next(string current, params string[] names) =>
			names[(Array.IndexOf(names, current) + 1) % names.Length];

		/// <summary>
		/// MouseMenu1 says what the arrows change, such as LINE 1 FONT; MouseMenu2 the part and its value,
		/// such as TOP • 0.
		/// </summary>
		private void Load_MiniMenu()
		{
			var target = MiniMenuTarget();
			var line = Settings.SelectedLine;
			var other = Settings.SelectedOtherField;
			var value = target is Slider slider ? Math.Round(slider.Value).ToString() : null;
			string item, part;
			if (Settings.ButtonPanel == ButtonColor.Name)
			{
				item = ColorSettings.First(x => x.Names[0] == Settings.SelectedColorField).Label.ToUpperInvariant() + " COLOR";
				part = MiniMenuTexts[target.Name] + " • " + value;
			}
			else if (Settings.ButtonPanel == ButtonMargin.Name)
			{
				item = $"LINE {line} MARGINS";
				part = MiniMenuTexts[target.Name] + " • " + value;
			}
			else if (Settings.ButtonPanel == ButtonOther.Name)
			{
				// A padding side is named by the letter after "WindowPadding", as the margin sides are.
				var padding = other.StartsWith("WindowPadding");
				item = padding ? "PADDING" : MiniMenuTexts[other];
				part = padding ? MiniMenuTexts["Margin" + other["WindowPadding".Length]] + " • " + value : value;
			}
			else
			{
				var font = (string)Settings["FontLine" + line];
				item = $"LINE {line} FONT";
				part = FontNumber(font) + " • " + font;
			}
			MouseMenu1TB.Text = item;
			MouseMenu2TB.Text = part;
			Load_MiniMenu_Arrows();
		}

		private void Load_MiniMenu_Arrows()
		{
			ButtonMenuPrevious.IsEnabled = ButtonMenuNext.IsEnabled = MiniMenuTarget().IsEnabled;
		}

		// === Lock and on top ===

		private void Load_ShowOnTop_Window()
		{
			Topmost = Settings.ShowOnTop;
		}

		private void Window_Load_IsLocked_UI()
		{
			var locked = Settings.IsLocked;
			ResizeMode = locked ? ResizeMode.NoResize : ResizeMode.CanResize;
			// A locked clock lets clicks through under the pointer, so its settings could not be used.
			if (locked) { SetVisible(PanelSettings, false); }
			else { SetTransparent(false); }
			Show_Border_and_Buttons(false);
		}

		/// <summary>
		/// A locked clock fades and lets clicks through while the pointer is over it, and its background
		/// window goes meanwhile; leaveTimer brings both back when the pointer leaves, since a window that
		/// clicks go through gets no MouseLeave.
		/// </summary>
		private void SetTransparent(bool on)
		{
			var hwnd = new WindowInteropHelper(this).Handle;
			var style = NativeMethods.GetWindowLong(hwnd, NativeMethods.GWL_EXSTYLE);
			NativeMethods.SetWindowLong(hwnd, NativeMethods.GWL_EXSTYLE,
				on ? style | NativeMethods.WS_EX_TRANSPARENT : style & ~NativeMethods.WS_EX_TRANSPARENT);
			backgroundWindow?.Follow();
			Opacity = on ? 0.2 : 1;
			if (on) { leaveTimer.Start(); }
			else { leaveTimer.Stop(); }
		}
	}
}
