using System.Windows;
using WinForms = System.Windows.Forms;

namespace ClockWPF
{
	// The clock's icon in the notification area and its menu.
	public partial class MainWindow : Window
	{
		private void CreateNotifyIcon()
		{
			// The items take their captions from UiCatalog's Tray. entries, in TrayMenu's order.
			foreach (var (key, item) in TrayMenu)
			{
				item.Text = UiText.Find("Tray", key).Name;
				contextMenu.MenuItems.Add(item);
			}
			OnTopMenuItem.Click += (s, e) => { Settings.ShowOnTop = !Settings.ShowOnTop; SaveValues(); };
			LockMenuItem.Click += (s, e) => { Settings.IsLocked = !Settings.IsLocked; SaveValues(); };
			CenterHMenuItem.Click += (s, e) => CenterMainWindow(true);
			CenterVMenuItem.Click += (s, e) => CenterMainWindow(false);
			SettingsMenuItem.Click += (s, e) => ToggleVisible(PanelSettings);
			MaximizeMenuItem.Click += (s, e) => Save_WindowState(WindowState.Maximized);
			NormalMenuItem.Click += (s, e) => Save_WindowState(WindowState.Normal);
			// Minimized is not saved, so the window is minimized directly.
			MinimizeMenuItem.Click += (s, e) => WindowState = WindowState.Minimized;
			ExitMenuItem.Click += (s, e) => ExitProgram();
			// The items that show a setting are brought up to date as the menu opens.
			contextMenu.Popup += (s, e) =>
			{
				OnTopMenuItem.Text = UiText.Find("Tray", nameof(OnTopMenuItem)).Name + (Settings.ShowOnTop ? " ON" : " OFF");
				LockMenuItem.Checked = Settings.IsLocked;
			};
			notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(WinForms.Application.ExecutablePath);
			notifyIcon.ContextMenu = contextMenu;
			notifyIcon.Visible = true;
		}

		/// <summary>Saves the state of the shown placement; Settings_PropertyChanged gives it to the window.</summary>
		private void Save_WindowState(WindowState state)
		{
			Settings["WindowState" + PlacementSuffix] = state;
			SaveValues();
		}
	}
}
