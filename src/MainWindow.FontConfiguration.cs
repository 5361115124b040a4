/*
 * Builds and refreshes the font panel: five line rows with a clickable sample each, a combo box
 * listing the resource fonts and then the installed fonts, and the clock fields whose digits and
 * patterns take the font of their line. Settings store font names, and a font's number is its
 * 1-based position in fonts. Selection handlers are detached while the combo box is filled or set
 * from a saved value, so those changes are not handled as user choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ClockWPF
{
	// Font selection configuration interface
	// +------+-----------------+ +-------------+
	// | FONT | Font name       | | FONT Sample |
	// +------+-----------------+ +-------------+
	// | <- LINE 1, 2, 3, 4 or 5 -> | <- Sample -> |
	// +--------------------------+---------------+
	public partial class MainWindow : Window
	{
		void Load_Font_Settings_and_Results()
		{

			Load_Font_Settings();
			Load_Font_Results();
		}


		void Load_Font_Settings()
		{
			FontsCB_SelectedIndex_SavedFont();
			Load_Font_Settings_LineButtons();
			Load_Font_Settings_LineDetails();
			Load_MiniMenu();
		}


		void Load_Font_Results()
		{
			Load_Font_Results_Fonts();
			Load_Other_Results_PatternVisibility();
		}


		void AddFontRows()
		{
			for (var i = 1; i <= 5; i++)
			{
				// The names built here are looked up later: FontLine{i}SampleTB by
				// Load_Font_Settings_LineDetails, and the line digit in FontLine{i}Sample by
				// FontLineSample_MouseDown.
				var name = "FontLine" + i;
				var sample = this.Named(new TextBlock
				{
					Foreground = ColorGrayLight,
					Padding = new Thickness(0),
					TextAlignment = TextAlignment.Left,
				}, name + "SampleTB");
				// The Viewbox scales the 1000-size runs of the sample down to fit the 340-wide
				// border.
				var sampleBorder = this.Named(new Border
				{
					Width = 340,
					Padding = new Thickness(20, 0, 20, 0),
					Background = Brushes.Transparent,
					Child = new Viewbox
					{
						HorizontalAlignment = HorizontalAlignment.Left,
						Child = sample,
					}
				}, name + "Sample");
				sampleBorder.MouseDown += FontLineSample_MouseDown;
				var rowBorder = LineRow(name + "SampleBorder", PanelWidth, HorizontalAlignment.Right,
					SettingsButton(name, 140, $"LINE {i} FONT", SaveOn_Margin_or_Font_Settings_LineButton_MouseDown),
					sampleBorder);
				rowBorder.Background = (Brush)FindResource("Color_GrayDark2");
				FontRows.Children.Add(rowBorder);
			}
		}


		void FontsCB_Fill()
		{
			// Detached so that clearing and refilling the items does not run
			// FontsCB_SelectionChanged.
			FontsCB.SelectionChanged -= FontsCB_SelectionChanged;
			FontsCB.Items.Clear();
			fonts.Clear();
			// Resource fonts come first and so take the lowest numbers; a name listed twice keeps
			// its first position, because IndexOf finds the first match.
			fonts.AddRange(ResourcesFonts);
			using (var fontsCollection = new System.Drawing.Text.InstalledFontCollection())
			{
				fonts.AddRange(fontsCollection.Families.Select(x => x.Name));
			}
			for (int i = 0; i < fonts.Count; i++)
			{
				// The shown number i + 1 matches FontNumber, so item 0 is font 1.
				FontsCB.Items.Add(ShowFontSample(new TextBlock(), i + 1, fonts[i], ListedFontFamily(fonts[i])));
			}
			FontsCB.SelectionChanged += FontsCB_SelectionChanged;
		}

		TextBlock ShowFontSample(TextBlock text, int number, string name, FontFamily family)
		{
			// Clearing first lets the same line sample TextBlock be refilled on every reload.
			text.Inlines.Clear();
			text.Inlines.Add(new System.Windows.Documents.Run($"{number} • {name} • ")
			{ FontSize = 1000, FontFamily = (FontFamily)resources["Rubik_Regular"] });
			text.Inlines.Add(new System.Windows.Documents.Run(FontSample)
			{ FontSize = 1000, FontFamily = family });
			return text;
		}

		int FontNumber(string font)
		{
			// A font that is not listed gives 0, because IndexOf returns -1.
			return fonts.IndexOf(font) + 1;
		}


		string ShownFont(int line)
		{
			// A font that is not listed falls back to the default font of the line.
			var value = (string)Settings["FontLine" + line];
			return fonts.Contains(value) ? value : Settings.GetDefaultValue<string>("FontLine" + line);
		}


		FontFamily ListedFontFamily(string font)
		{
			// Resource fonts are taken from the resources dictionary by name; any other name is
			// built as a system font family.
			return ResourcesFonts.Contains(font) ? (FontFamily)resources[font] : new FontFamily(font);
		}


		void Load_Font_Results_Fonts()
		{
			var results = Enumerable.Range(1, 5).Select(line => ListedFontFamily(ShownFont(line))).ToArray();
			foreach (var field in LineFields)
			{
				var parts = Field(field);
				// The first digit of the field name picks its line; a field whose first digit is 3
				// takes results[2].
				parts.Pattern.FontFamily = parts.Digit.FontFamily = results[FindFirstDigit(field) - 1];
			}
		}

		// Moves the font selection by the given number, wrapping around at either end.
		void FontsCB_SelectedIndex_PlusMinus1(int number)
		{
			var max = FontsCB.Items.Count - 1;
			// Subtracting means number 1 moves to the item above; with 10 items at index 0, i is
			// -1 and wraps to 9.
			var i = FontsCB.SelectedIndex - number;
			if (i < 0) i = max;
			if (i > max) i = 0;
			FontsCB.SelectedIndex = i;
		}


		void FontsCB_SelectedIndex_SavedFont()
		{
			FontsCB.SelectionChanged -= FontsCB_SelectionChanged;
			// A saved font that is not listed gives index -1, which leaves the combo box with no
			// selection.
			FontsCB.SelectedIndex = FontNumber((string)Settings["FontLine" + Settings.SelectedLine]) - 1;
			FontsCB.SelectionChanged += FontsCB_SelectionChanged;
		}

		// Loads font configuration selected background
		void Load_Font_Settings_LineButtons()
		{
			for (int i = 1; i <= 5; i++)
			{
				((Border)FindName("FontLine" + i)).Background = i == Settings.SelectedLine ? ColorBlueLight : ColorGray;
			}
		}


		void Load_Font_Settings_LineDetails()
		{
			for (int i = 1; i <= 5; i++)
			{
				var font = (string)Settings["FontLine" + i];
				// The label shows the saved name and its number (0 when not listed), while the
				// sample is drawn in the shown font, which falls back to the line default.
				ShowFontSample((TextBlock)FindName($"FontLine{i}SampleTB"), FontNumber(font), font, ListedFontFamily(ShownFont(i)));
			}
		}

		// Restores the default font of the line.
		void FontLineSample_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// A border named FontLine3Sample gives FontLine3; setting it raises a FontLine change
			// that reloads the font settings and results.
			var name = "FontLine" + FindFirstDigit(((Border)sender).Name);
			Settings[name] = Settings.GetDefaultValue<string>(name);
			SaveValues();
		}

	}
}
