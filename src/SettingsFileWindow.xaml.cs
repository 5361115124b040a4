using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ClockWPF
{
	/// <summary>
	/// Asks which settings groups to save, load or reset. After OK, the caller reads Preset,
	/// CustomGroups and CheckedKeys.
	/// </summary>
	public partial class SettingsFileWindow : Window
	{
		public enum Mode { Save, Load, Reset }

		readonly List<CheckBox> boxes = new List<CheckBox>();
		/// <summary>The keys that the CUSTOM preset checks: the boxes as last checked by hand.</summary>
		string[] custom;

		/// <param name="preset">Custom, Theme, User or All: the name of a PresetList item after "Preset"</param>
		/// <param name="customGroups">the keys of the CUSTOM preset, separated by commas</param>
		/// <param name="file">the settings file to load from</param>
		/// <param name="present">the settings the file has values for, when loading</param>
		public SettingsFileWindow(Mode mode, string preset, string customGroups, string file, string[] present)
		{
			InitializeComponent();
			Title = mode == Mode.Load ? "Load settings: " + Path.GetFileName(file) : mode + " settings";
			OkButton.Content = mode == Mode.Reset ? "Reset..." : mode.ToString();
			custom = (customGroups ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var tab in SettingsGroup.Groups.GroupBy(x => x.Tab))
			{
				var row = new WrapPanel { Margin = new Thickness(0, 0, 0, 8) };
				foreach (var group in tab)
				{
					// A group of which the file has no value cannot be loaded.
					var box = new CheckBox { Content = group.Label, Tag = group, Margin = new Thickness(0, 2, 16, 2), IsEnabled = mode != Mode.Load || group.Names.Intersect(present).Any() };
					box.Click += Box_Click;
					boxes.Add(box);
					row.Children.Add(box);
				}
				GroupsPanel.Children.Add(new TextBlock { Text = tab.Key, FontWeight = FontWeights.Bold });
				GroupsPanel.Children.Add(row);
			}
			// The boxes exist now, so choosing the preset checks them. A preset name that the
			// list lacks chooses CUSTOM.
			PresetList.SelectedItem = FindName("Preset" + preset) as ComboBoxItem ?? PresetCustom;
			UiText.Apply(this);
			UiPeers.UseKeyboard(this);
		}

		public string Preset => ((FrameworkElement)PresetList.SelectedItem).Name.Substring("Preset".Length);

		public string CustomGroups => string.Join(",", custom);

		public string[] CheckedKeys => boxes.Where(x => x.IsChecked == true).Select(x => ((SettingsGroup)x.Tag).Key).ToArray();

		void PresetList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var preset = Preset;
			foreach (var box in boxes)
			{
				var group = (SettingsGroup)box.Tag;
				box.IsChecked = preset == "All" || (preset == "Custom" ? custom.Contains(group.Key) : group.Preset == preset);
			}
		}

		// Checking a box by hand makes the choice CUSTOM, with the boxes as they are now.
		void Box_Click(object sender, RoutedEventArgs e)
		{
			custom = CheckedKeys;
			PresetList.SelectedItem = PresetCustom;
		}

		void OkButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
