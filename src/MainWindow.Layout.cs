/*
 * Drives the settings panel's per-line layout, margin and window pages, and applies those settings
 * to the five clock lines. Lines are numbered 1 to 5, and controls are found by composed names
 * such as "Line3SP", "MarginLine2L" or "TimeFields4", so these names must match the markup and the
 * elements built by AddLineFields and AddMarginRows. Click and slider handlers write into Settings
 * and then call SaveValues. The Load_ methods read Settings and repaint borders, texts,
 * visibilities and margins. RepairSettings and IsUsable are static checks that reset out-of-range
 * settings to the defaults of a fresh AppSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;

namespace ClockWPF
{
    public partial class MainWindow : Window
    {
        private void FontsCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, so nothing is written then;
            // otherwise the font at the same index in fonts is stored, which assumes fonts and the
            // combo items share one order.
            if (FontsCB.SelectedIndex < 0)
                return;
            Settings["FontLine" + Settings.SelectedLine] = fonts[FontsCB.SelectedIndex];
            SaveValues();
        }

        private void WatchSelection()
        {
            // Both focus handlers pass handledEventsToo = true, so the outline is refreshed even
            // when a control has already handled the focus event.
            PreviewMouseDown += SelectOn_MainWindow_PreviewMouseDown;
            AddHandler(Keyboard.GotKeyboardFocusEvent,
                       (KeyboardFocusChangedEventHandler)((s, e) => Load_Help_FocusOutline()), true);
            AddHandler(Keyboard.LostKeyboardFocusEvent,
                       (KeyboardFocusChangedEventHandler)((s, e) =>
                       {
                           // Only a loss of focus to nothing needs handling here; a move to
                           // another element raises GotKeyboardFocus, which already refreshes the
                           // outline.
                           if (e.NewFocus == null) Load_Help_FocusOutline();
                       }), true);
        }

        private void SelectOn_MainWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Ignores automation presses, clicks while the panel is hidden, sources that are not
            // DependencyObjects, and clicks from another PresentationSource such as a popup.
            if (e is AutomationPressEventArgs || PanelSettings.Visibility != Visibility.Visible
                || !(e.OriginalSource is DependencyObject element)
                || PresentationSource.FromDependencyObject(element) != PresentationSource.FromVisual(this)) return;

            bool insidePanel = IsInPanel(element);
            // Inside the panel, the element that UiText.Described returns for the click gets
            // focus; when there is none, Focus fails, or the click is outside, focus is cleared
            // instead. The "!= true" test treats a null target as a failure.
            if (!insidePanel || (UiText.Described("MainWindow", element, out _) as IInputElement)?.Focus() != true)
                Deselect();
            // Right presses inside the panel are marked handled so they do not route further.
            if (insidePanel && e.ChangedButton == MouseButton.Right) e.Handled = true;
        }

        private void Deselect()
        {
            Keyboard.ClearFocus();
            // Clearing the window's logical focus as well leaves the focus scope no remembered
            // element to give keyboard focus back to when the window is activated again.
            FocusManager.SetFocusedElement(this, null);
        }

        /// <summary>
        /// The outline shows only for a focused element in the panel that is its own described
        /// element.
        /// </summary>
        private void Load_Help_FocusOutline() =>
            UiPeers.ShowOutline(Keyboard.FocusedElement is DependencyObject element
                                && IsInPanel(element)
                                && UiText.Described("MainWindow", element, out _) == element);

        /// <summary>
        /// ContentElements such as a Run are not Visuals and cannot use IsDescendantOf, so the loop
        /// climbs logical parents first; a null parent fails the Visual test and gives false, as
        /// does a hidden panel.
        /// </summary>
        private bool IsInPanel(DependencyObject element)
        {
            while (element is ContentElement) element = LogicalTreeHelper.GetParent(element);
            return PanelSettings.IsVisible && element is Visual visual && visual.IsDescendantOf(PanelSettings);
        }

        /// <summary>
        /// A line counts as visible when its StackPanel has measured width, so collapsed or empty
        /// lines, and every line before the first layout pass, are left out.
        /// </summary>
        private List<int> VisibleLines() => Enumerable.Range(1, 5)
                                                      .Where(i => LineStack(i).ActualWidth > 0).ToList();

        private StackPanel LineStack(int line) => (StackPanel)FindName("Line" + line + "SP");

        /// <summary>
        /// The hover handlers take the line number from the first digit of the border name, so name
        /// must contain it, as in "MarginLine3Border" giving 3.
        /// </summary>
        private Border LineRow(string name, double width, HorizontalAlignment alignment, params UIElement[] children)
        {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement child in children) row.Children.Add(child);
            Border border = Named(new Border
            {
                Style        = (Style)FindResource("Border_LineRow"),
                Width        = width,
                HorizontalAlignment = alignment,
                Child        = row
            }, name);
            border.MouseEnter += LineButton_MouseEnter;
            border.MouseLeave += LineButton_MouseLeave;
            return border;
        }

        private void Load_Help_SelectedLine_Settings()
        {
            List<int> lines = VisibleLines();
            if (lines.Count > 0 && !lines.Contains(Settings.SelectedLine))
            {
                Settings.SelectedLine = lines[0];
                SaveValues();
            }
            Load_Help_Enable_LineSettings();
        }

        private void Load_Help_Enable_LineSettings()
        {
            List<int> visible = VisibleLines();
            // Each line's font sample, margin row and pattern row are enabled only while that line
            // is visible; the sliders and font box follow the selected line.
            for (int i = 1; i <= 5; i++)
                foreach (string control in new[] { "FontLine" + i + "SampleBorder",
                                                   "MarginLine" + i + "Border",
                                                   "PatternLine" + i + "Border"})
                    ((UIElement)FindName(control)).IsEnabled = visible.Contains(i);
            MarginSlidersStackpanel.IsEnabled = FontsCB.IsEnabled = visible.Contains(Settings.SelectedLine);
            Load_MiniMenu_Arrows();
        }

        private void Load_Help_LineColors()
        {
            // Highlights are cleared first so that only the selected line is coloured, and only
            // while the margin or font page is open.
            for (int i = 1; i <= 5; i++) LineStack(i).Background = ColorTransparent0;
            if (PanelSettings.Visibility == Visibility.Visible
                && (PanelMargin.Visibility == Visibility.Visible || PanelFont.Visibility == Visibility.Visible))
                LineStack(Settings.SelectedLine).Background = ColorLine1;
        }

        private void LineButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering temporarily highlights the hovered line in place of the selected one;
            // hidden lines are ignored, and MouseLeave restores the normal colours.
            int line = FindFirstDigit(((Border)sender).Name);
            if (!VisibleLines().Contains(line)) return;
            for (int i = 1; i <= 5; i++) LineStack(i).Background = ColorTransparent0;
            LineStack(line).Background = ColorLine1;
        }

        private void LineButton_MouseLeave(object sender, MouseEventArgs e) => Load_Help_LineColors();

        private void Load_Help_Layout_SpaceOpacity()
        {
            // Space fields are faint (0.20) on the layout page so they stay visible for editing,
            // invisible elsewhere, and other fields are fully opaque.
            bool inLayout = PanelSettings.Visibility == Visibility.Visible && PanelLayout.Visibility == Visibility.Visible;
            foreach (string field in LineFields)
                Field(field).Digit.Opacity = ((string)Settings[field]).StartsWith("SPACE")
                                             ? (inLayout ? 0.20 : 0) : 1;
        }

        /// <summary>
        /// Each separator character from ".·:|_" becomes 'ø' and every other character 'Ø', so
        /// "12:30" gives "ØØøØØ"; the length is kept so the pattern lines up with the digit text.
        /// </summary>
        internal static string Pattern(string text) =>
            new string(text.Select(c => ".·:|_".IndexOf(c) >= 0 ? 'ø' : 'Ø').ToArray());

        // Each line field has a pattern TextBlock (holding ø or Ø) drawn before its digit TextBlock
        private (TextBlock Pattern, TextBlock Digit) Field(string lineField)
        {
            // Lookups by name are cached in fieldBlocks, so each pair is found once; the "P" and
            // "D" names are those given in AddLineFields.
            if (!fieldBlocks.TryGetValue(lineField, out (TextBlock, TextBlock) block))
            {
                block = ((TextBlock)FindName(lineField + "P"), (TextBlock)FindName(lineField + "D"));
                fieldBlocks.Add(lineField, block);
            }
            return block;
        }

        /// <summary>
        /// EMPTY never shows and non-timer fields always show. A timer field shows only when its
        /// alarm's timer type is non-zero and its week string holds at least one '1'; the alarm
        /// number is the field's first digit, mapped onto the Alarm1 setting names by AlarmChange.
        /// </summary>
        private bool FieldShows(string lineField)
        {
            string field = (string)Settings[lineField];
            if (field == "EMPTY") return false;
            if (TimeFields[field].Color != FieldColor.Timer) return true;
            int alarm = FindFirstDigit(field);
            return (int)Settings[AlarmChange("Alarm1TimerType", alarm)] != 0
                && ((string)Settings[AlarmChange("Alarm1Week", alarm)]).Contains("1");
        }

        private bool PatternShows(string lineField)
        {
            string enabled = "Pattern" + FindFirstDigit(lineField)
                           + (((string)Settings[lineField]).StartsWith("SPACE") ? "SpaceEnabled" : "TextEnabled");
            return FieldShows(lineField) && FontWithPattern(lineField) && (bool)Settings[enabled];
        }

        /// <summary>
        /// Visible digits of the line's fields are joined in LineFields order, space fields adding
        /// a single space, and the ends are trimmed.
        /// </summary>
        internal string LineText(int line) => string.Concat(LineFields
            .Where(n => FindFirstDigit(n) == line && Field(n).Digit.Visibility == Visibility.Visible)
            .Select(n => TimeFields[(string)Settings[n]].Color == FieldColor.Space ? " " : Field(n).Digit.Text)).Trim();

        private void AddLineFields()
        {
            // Fields are grouped by their line digit, so each line's Grid cells and buttons keep
            // LineFields order.
            foreach (var group in LineFields.GroupBy(FindFirstDigit))
            {
                string[] fields = group.ToArray();
                StackPanel buttons = (StackPanel)FindName("TimeFields" + group.Key);
                for (int i = 0; i < fields.Length; i++)
                {
                    Grid field = new Grid();
                    field.Children.Add(Named(new TextBlock(), fields[i] + "P"));
                    // Both blocks share one Grid cell, and the pattern block is added first so it
                    // is drawn beneath the digit.
                    field.Children.Add(Named(new TextBlock(), fields[i] + "D"));
                    LineStack(group.Key).Children.Add(field);

                    Border button = Named(new Border { Child = new Viewbox { Child = new TextBlock() } }, fields[i]);
                    button.MouseDown += TimeField_MouseDown;
                    if (i == 0) button.CornerRadius = new CornerRadius(10, 0, 0, 10);
                    // The first button is rounded on the left and the last on the right; a line
                    // with one field gets only the right rounding, as the second assignment wins.
                    if (i == fields.Length - 1) button.CornerRadius = new CornerRadius(0, 10, 10, 0);
                    buttons.Children.Add(button);
                }
            }
        }

        private void Load_Layout_Settings_and_Results()
        { 
            Load_Layout_Settings();
            Load_Layout_Results();
        }

        private void Load_Layout_Settings()
        {
            // Field visibility and the time and timer lists are rebuilt before the buttons and
            // option panel are repainted.
            Create_Lists_Time_and_Timer_and_CollapseEMPTY();
            Load_Layout_Settings_TimeField_Text_and_Opacity();
            Load_Layout_Settings_TimeField_Backgrounds();
            Load_Layout_Settings_TimeButton_Backgrounds();
            Load_Layout_Settings_Options_Panel();
            Load_MiniMenu();
            Load_Color_Results_Colors();
            Load_Font_Results_Fonts();
        }

        private void Load_Layout_Results()
        { 
            // Fixed texts are set before the space opacity pass.
            Load_Layout_Results_Separators_and_Patterns();
            Load_Help_Layout_SpaceOpacity();
        }

        // Replace any setting that is unusable with its default; the replaced names are returned.
        internal static string[] RepairSettings(AppSettings settings)
        {
            // Reading a setting can throw TargetInvocationException, and such a setting counts as
            // unusable too; each one found is replaced by the value from a fresh AppSettings.
            AppSettings defaults = new AppSettings();
            string[] unusable = AppSettings.GetSettingNames()
                .Where(n => { try { return !IsUsable(n, settings[n]); } catch (TargetInvocationException) { return true; } })
                .ToArray();
            foreach (string name in unusable) settings[name] = defaults[name];
            return unusable;
        }

        private static bool IsUsable(string name, object value)
        {
            bool finite(double x) => !double.IsNaN(x) && !double.IsInfinity(x);
            switch (name)
            {
                // The 1 to 5 range matches the five lines, and the TZone range of -12 to 14
                // matches the entries TZoneCB_Fill offers.
                case "SelectedLine": return (int)value >= 1 && (int)value <= 5;
                case "SelectedLayoutField": return LineFields.Contains((string)value);
                case "SelectedColorField": return ColorGroups.Contains((string)value);
                // A null string is matched as "" so it fails the pattern instead of throwing.
                case "SelectedColorThumb": return Regex.IsMatch((string)value ?? "", "^Color[RGBA]Thumb$");
                case "SelectedMarginThumb": return Regex.IsMatch((string)value ?? "", "^Margin[TLRB]Thumb$");
                case "SelectedOtherField": return Regex.IsMatch((string)value ?? "", "^Window(CornerRadius|ImageOpacity|Volume|Padding[TLRB])Button$");
                case "TZone": return (int)value >= -12 && (int)value <= 14;
                // window geometry only has to be a number
                case "LeftSettings": case "Top": case "Left": case "TopSettings": return finite((double)value);
                default:
                    if (value is double d) return finite(d) && d >= 0;
                    if (value is Thickness t) return finite(t.Left) && finite(t.Top) && finite(t.Right) && finite(t.Bottom);
                    // Time of day values must lie in [0, 24 h).
                    if (value is TimeSpan span) return span >= TimeSpan.Zero && span < TimeSpan.FromDays(1);
                    if (LineFields.Contains(name)) return value is string field && TimeFields.ContainsKey(field);
                    // Week strings must be seven characters, each '0' or '1'.
                    if (Regex.IsMatch(name, "^Alarm\\dWeek$")) return value is string day && Regex.IsMatch(day, "^[01]{7}$");
                    return true; // strings and flags can be used as they are, even if empty
            }
        }

        private void Load_Layout_Results_Separators_and_Patterns()
        {
            // Only fields whose TimeField has fixed Text are filled here, digit and matching
            // pattern together; fields with a null Text are skipped.
            foreach (string lineField in LineFields)
                if (TimeFields[(string)Settings[lineField]].Text is string text)
                {
                    (TextBlock pattern, TextBlock digit) block = Field(lineField);
                    (block.digit.Text, block.pattern.Text) = (text, Pattern(text));
                }
            // Runs the tick handler once now so the remaining fields are filled without waiting
            // for the timer.
            DispatcherTimer_Tick();
        }

        /// <summary>
        /// Counts the TimeFields keys that RemoveLastDigit maps to name; with keys "X1", "X2", "X3"
        /// the count for "X" is 3.
        /// </summary>
        private int Return_Layout_MaxOptions(string name) =>
            TimeFields.Keys.Count(k => RemoveLastDigit(k) == name);

        private void Create_Lists_Time_and_Timer_and_CollapseEMPTY()
        {
            TimeList.Clear();
            TimerList.Clear();
            foreach (string lineField in LineFields)
            {
                TimeField field = TimeFields[(string)Settings[lineField]];
                // TimeList holds fields with a time Value, TimerList the timer fields; both are
                // cleared first so a changed layout leaves no stale entries.
                if (field.Value != null) TimeList.Add(lineField);
                if (field.Color == FieldColor.Timer) TimerList.Add(lineField);

                (TextBlock pattern, TextBlock digit) block = Field(lineField);
                SetVisible(block.digit, FieldShows(lineField));
                SetVisible(block.pattern, PatternShows(lineField));
            }
        }

        private void Load_Layout_Settings_Options_Panel()
        {
            // A group with one option is stored as the bare group name, so selected becomes group
            // + "1" to match its single option border, named "Option" + group + n.
            string field = (string)Settings[Settings.SelectedLayoutField];
            string group = RemoveLastDigit(field);
            int options = Return_Layout_MaxOptions(group);
            string selected = options == 1 ? group + options : field;
            for (int n = 1; n <= options; n++)
                ((Border)FindName("Option" + group + n)).Background =
                    group + n == selected ? ColorBlueLight : ColorGrayLight;
            // Only the option panel named "Option" + group stays visible.
            foreach (StackPanel panel in LayoutOptions.Children)
                panel.Visibility = panel.Name == "Option" + group ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Load_Layout_Settings_TimeButton_Backgrounds()
        {
            // The group button of the selected field is highlighted, all others are gray.
            string selectedGroup = RemoveLastDigit((string)Settings[Settings.SelectedLayoutField]);
            foreach (string group in TimeFields.Keys.Select(RemoveLastDigit).Distinct())
                ((Border)FindName(group)).Background = group == selectedGroup ? ColorBlueLight : ColorGray;
        }

        private void Load_Layout_Settings_TimeField_Backgrounds()
        {
            for (int n = 1; n <= 5; n++)
                foreach (Border buttonBorder in ((StackPanel)FindName("TimeFields" + n)).Children)
                    buttonBorder.Background = buttonBorder.Name == Settings.SelectedLayoutField ? ColorRed : ColorWhite;
        }

        private void Load_Layout_Settings_TimeField_Text_and_Opacity()
        {
            foreach (string lineField in LineFields)
            {
                string field = (string)Settings[lineField];
                Border button = (Border)FindName(lineField);
                SetBorderText(button, field);
                // EMPTY buttons are dimmed to 0.1 opacity.
                button.Child.Opacity = field == "EMPTY" ? 0.1 : 1;
            }
        }

        private void TimeField_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string lineField = ((Border)sender).Name;
            // Clicking the field that is already selected acts like clicking its group button,
            // which cycles to the next option; the handler does not read e, so null is passed.
            if (lineField == Settings.SelectedLayoutField)
                TimeButton_MouseDown(FindName(RemoveLastDigit((string)Settings[lineField])), null);
            else
            {
                Settings.SelectedLayoutField = lineField;
                SaveValues();
            }
        }

        private void TimeButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string group = ((Border)sender).Name;
            // A single-use group may appear on only one field, so every other field starting with
            // the group name is set to EMPTY.
            if (SingleUseButtons.Contains(group))
                foreach (string lineField in LineFields.Where(n => n != Settings.SelectedLayoutField))
                    if (((string)Settings[lineField]).StartsWith(group)) Settings[lineField] = "EMPTY";

            string selectedField = (string)Settings[Settings.SelectedLayoutField];
            int options = Return_Layout_MaxOptions(group);
            if (options > 1)
            {
                // The option cycles: with 3 options, "group2" becomes "group3" and "group3" wraps
                // to "group1"; a field from another group starts at 1. A single option keeps the
                // bare name.
                int n = selectedField.StartsWith(group) ? FindLastDigit(selectedField) + 1 : 1;
                group += n > options ? 1 : n;
            }
            Settings[Settings.SelectedLayoutField] = group;
            SaveValues();
        }

        private void OptionButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The option border name is "Option" plus the field value; single-option groups are
            // stored without their digit, as in TimeButton_MouseDown.
            string field = ((Border)sender).Name.Substring("Option".Length);
            Settings[Settings.SelectedLayoutField] =
                Return_Layout_MaxOptions(RemoveLastDigit(field)) == 1 ? RemoveLastDigit(field) : field;
            SaveValues();
        }

        private void Load_Margin_Settings_and_Results()
        {
            Load_Margin_Settings();
            Load_Margin_Results();
        }

        private void Load_Margin_Results() => Load_Margin_Results_LineSP_Margins();

        private void Load_Margin_Settings()
        {
            Load_Margin_Settings_LineMarginSliders();
            Load_Margin_Settings_LineMarginSliders_Thumbs();
            Load_Margin_Settings_MarginButtons();
            Load_Margin_Settings_MarginDetails();
            Load_MiniMenu();
        }

        private void AddMarginRows()
        {
            // Each row's value texts are named "MarginLine" + n + side letter in TLRB order, and
            // the button "MarginLine" + n; the margin button, detail and reset methods find them
            // by these names.
            for (int line = 1; line <= 5; line++)
            {
                string name = "MarginLine" + line;
                StackPanel valueText = new StackPanel { Orientation = Orientation.Horizontal };
                for (int side = 0; side < 4; side++)
                    valueText.Children.Add(PartText(name + "TLRB"[side], side, 30,
                                                    SaveOn_Margin_Settings_MarginValue_MouseDown));
                Border row = LineRow(name + "Border", 410, HorizontalAlignment.Right,
                                     SettingsButton(name, 170, "LINE " + line + " MARGINS", SaveOn_Margin_or_Font_Settings_LineButton_MouseDown),
                                     new Border
                                     {
                                         Width      = 240,
                                         Padding    = new Thickness(20, 0, 20, 0),
                                         Background = Brushes.Transparent,
                                         Child      = new Viewbox { Child = valueText }
                                     });
                row.Background = (Brush)FindResource("Color_GrayDark2");
                MarginRows.Children.Add(row);
            }
        }

        /// <summary>
        /// The setting counts in 1/scale of size, plus 1, rounded by Convert.ToInt32: width 400,
        /// setting 10, scale 200 gives 400/200*10+1 = 21. An unmeasured size of 0 gives 0.
        /// </summary>
        internal static int ScaledMargin(double size, double setting, int scale) =>
            size == 0 ? 0 : Convert.ToInt32(size / scale * setting + 1);

        private void LineSP_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Margins depend on measured size, and the size change may hide or show a line, so the
            // selected line and enabling are checked again.
            Load_Margin_Results_LineSP_Margins();
            if (PanelSettings.Visibility == Visibility.Visible)
                Load_Help_SelectedLine_Settings();
            else
                Load_Help_Enable_LineSettings();
        }

        private void Load_Margin_Results_LineSP_Margins()
        {
            for (int n = 1; n <= 5; n++)
            {
                Thickness margin = (Thickness)Settings[$"MarginLine{n}"];
                StackPanel line = LineStack(n);
                double h = line.ActualHeight, w = line.ActualWidth;
                // Left and right scale with the line's width, top and bottom with its height.
                line.Margin = new Thickness(ScaledMargin(w, margin.Left, 200), ScaledMargin(h, margin.Top, 200),
                                            ScaledMargin(w, margin.Right, 200), ScaledMargin(h, margin.Bottom, 200));
            }
        }

        private void Load_Margin_Settings_LineMarginSliders()
        {
            Thickness margin = (Thickness)Settings["MarginLine" + Settings.SelectedLine];
            // controlsLoading makes the ValueChanged handler return, so each slider assignment
            // does not save a Thickness built from partly updated sliders; finally clears the flag
            // even on an exception.
            controlsLoading = true;
            try
            {
                MarginL.Value = margin.Left;
                MarginR.Value = margin.Right;
                MarginT.Value = margin.Top;
                MarginB.Value = margin.Bottom;
            }
            finally { controlsLoading = false; }
        }

        private void Load_Margin_Settings_LineMarginSliders_Thumbs()
        {
            foreach (Slider slider in new[] { MarginL, MarginT, MarginR, MarginB } )
                slider.BorderBrush = Settings.SelectedMarginThumb == slider.Name + "Thumb"
                                     ? ColorBlueLight : ColorGray;
        }

        private void Load_Margin_Settings_MarginButtons()
        {
            for (int n = 1; n <= 5; n++)
                ((Border)FindName("MarginLine" + n)).Background =
                    n == Settings.SelectedLine ? ColorBlueLight : ColorGray;
        }

        private void Load_Margin_Settings_MarginDetails()
        {
            for (int n = 1; n <= 5; n++)
            {
                string name = "MarginLine" + n;
                Thickness margin = (Thickness)Settings[name];
                ((TextBlock)FindName(name + "L")).Text = margin.Left.ToString();
                ((TextBlock)FindName(name + "R")).Text = margin.Right.ToString();
                ((TextBlock)FindName(name + "T")).Text = margin.Top.ToString();
                ((TextBlock)FindName(name + "B")).Text = margin.Bottom.ToString();
            }
        }

        private void SaveOn_Margin_Settings_MarginThumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is a part inside the slider template, and its TemplatedParent is the
            // slider whose name is stored.
            Settings.SelectedMarginThumb = ((FrameworkElement)((FrameworkElement)sender).TemplatedParent).Name + "Thumb";
            SaveValues();
        }

        private void SaveOn_Margin_Settings_MarginSlider_ValueChanged(object o,
                                                                      RoutedPropertyChangedEventArgs<double> e)
        {
            if (controlsLoading) return;
            // The whole Thickness is rebuilt from the four sliders for the selected line, then
            // saved through SaveSliderValue.
            Settings["MarginLine" + Settings.SelectedLine] = new Thickness(MarginL.Value, MarginT.Value,
                                                                           MarginR.Value, MarginB.Value);
            SaveSliderValue();
        }


        private void SaveOn_Margin_or_Font_Settings_LineButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Shared by margin and font line buttons; the line is the first digit of the button
            // name.
            Settings.SelectedLine = FindFirstDigit(((FrameworkElement)sender).Name);
            SaveValues();
        }

        private void SaveOn_Margin_Settings_MarginValue_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string name = ((TextBlock)sender).Name;
            // The last letter is the side and the rest the setting name: "MarginLine3T" clears Top
            // of "MarginLine3".
            string line = name.Substring(0, name.Length - 1);
            Thickness margin = (Thickness)Settings[line];
            switch (name[name.Length - 1])
            {
                case 'L': margin.Left   = 0; break;
                case 'T': margin.Top    = 0; break;
                case 'R': margin.Right  = 0; break;
                case 'B': margin.Bottom = 0; break;
            }
            // Thickness is a struct, so the changed copy must be stored back or the reset would be
            // lost.
            Settings[line] = margin;
            SaveValues();
        }

        private void Load_Other_Settings_and_Results()
        {
            Load_Other_Settings();
            Load_Other_Results();
        }

        private void Load_Other_Results()
        {
            Load_Other_Results_PatternVisibility();
            Load_Other_Results_WindowBackgroundImage();
            Load_Other_Results_WindowCornerRadius();
            Load_Other_Results_WindowImageOpacity();
            Load_Other_Results_OneLine();
            Load_Other_Results_WindowMargins();
            Load_Other_Results_TransparentWindow();
        }

        private void Load_Other_Settings()
        {
            Load_Other_Settings_Buttons();
            Load_Other_Settings_StartWithWindowsButton();
            Load_Other_Settings_OtherSlider_Value();
            Load_Other_Settings_ValueButtons();
            Load_Other_Settings_Values_Text();
            Load_MiniMenu();
        }

        private void TZoneCB_Fill()
        {
            // Clear and the SelectedIndex assignment raise SelectionChanged, so the handler is
            // detached until the 27 entries from -12 to +14 are in place; a TZone outside that
            // range leaves nothing selected.
            TZoneCB.SelectionChanged -= SaveOn_TZoneCB_SelectionChanged; // without this, it changes the setting
            TZoneCB.Items.Clear();
            for (int hours = -12; hours <= 14; hours++)
            {
                TZoneCB.Items.Add(new TextBlock { Text = hours > 0 ? "+" + hours : hours.ToString() });
                if (hours == Settings.TZone) TZoneCB.SelectedIndex = TZoneCB.Items.Count - 1;
            }
            TZoneCB.SelectionChanged += SaveOn_TZoneCB_SelectionChanged;
        }

        private void MainWindow_Background_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Margins and corner radius are derived from the measured background size, so they are
            // recomputed on resize.
            Load_Other_Results_WindowMargins();
            Load_Other_Results_WindowCornerRadius();
            Load_MediaWindow_and_ButtonsWindow_LocationSizeState();
        }

        private void Load_Other_Results_WindowCornerRadius()
        {
            // The radius counts in 1/200 of the shorter side: a 300×200 background with setting 50
            // gives 1 × 50 = 50, so setting 100 rounds to half the shorter side.
            double percent = Math.Min(MainBackground.ActualWidth, MainBackground.ActualHeight) / 200;
            CornerRadius radius = new CornerRadius(percent * Settings.WindowCornerRadius);
            (MainBackgroundImage.CornerRadius, MainBackgroundColor.CornerRadius) = (radius, radius);
            Background_Media_Update();
        }

        private void Load_Other_Results_WindowImageOpacity()
        {
            // The setting is a percentage applied only while backgroundWindow is null; otherwise
            // the image is fully opaque.
            MainBackgroundImage.Opacity = backgroundWindow == null ? Settings.WindowImageOpacity / 100.0 : 1;
        }

        private void Window_Load_Transparency()
        {
            KeepLockedClockTransparent();
            // WPF allows AllowsTransparency to be set only before the window is shown, so a later
            // change needs the restart in Load_Other_Results_TransparentWindow.
            AllowsTransparency = Settings.WindowTransparent;
            if (!AllowsTransparency)
                WindowChrome.GetWindowChrome(this).GlassFrameThickness = WindowChrome.GlassFrameCompleteThickness;
        }

        private void Load_Other_Results_TransparentWindow()
        {
            KeepLockedClockTransparent();
            // Restarts only in clock mode after loading, when the setting differs from the live
            // window, and only once because of the restarting flag.
            if (restarting || programMode != ProgramMode.Clock || !IsLoaded
                || Settings.WindowTransparent == AllowsTransparency) return;
            restarting = true;
            // BeginInvoke defers the restart until the current settings load has finished.
            Dispatcher.BeginInvoke(new Action(() => { App.StartAgain(); ExitProgram(); }));
        }

        private void KeepLockedClockTransparent()
        {
            // A locked clock is always made transparent, and both transparency paths call this
            // first so the check sees the forced value.
            if (programMode == ProgramMode.Clock && Settings.IsLocked && !Settings.WindowTransparent)
                Settings.WindowTransparent = true;
        }

        private void Load_Other_Results_OneLine()
        {
            // In one-line mode the lines sit side by side with a fixed viewbox height; otherwise
            // they stack with a fixed width.
            WindowMarginsSP.Orientation = Settings.OneLine ? Orientation.Horizontal : Orientation.Vertical;
            foreach (Viewbox line in new[] { Line1Viewbox, Line2Viewbox, Line3Viewbox, Line4Viewbox, Line5Viewbox })
                (line.Width, line.Height) =
                    Settings.OneLine ? (double.NaN, 1000d) : (1000d, double.NaN);
        }

        /// <summary>
        /// Side is clamped to [0, MaxPadding], and opposite to what remains, so together they never
        /// exceed MaxPadding; with MaxPadding M, side M+5 and opposite 3 give (M, 0).
        /// </summary>
        internal static (double Side, double Opposite) LinkedPadding(double side, double opposite) =>
            (Side: Math.Max(0, Math.Min(side, MaxPadding)),
             Opposite: Math.Max(0, Math.Min(opposite, MaxPadding - Math.Max(0, Math.Min(side, MaxPadding)))));
    }
}
