using System;
using System.Windows;
using System.Windows.Threading;

namespace ClockWPF
{
	/// <summary>
	/// The buttons over the clock while an alarm plays. MainWindow places the window, hooks the
	/// buttons' handlers and writes their texts; the snooze button's time now is kept here.
	/// </summary>
	public partial class ButtonsWindow : Window
	{
		readonly DispatcherTimer nowTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

		public ButtonsWindow()
		{
			InitializeComponent();
			UiText.Apply(this);
			UiPeers.UseKeyboard(this);
			nowTimer.Tick += (s, e) => ShowNow();
			// The timer runs only while the window shows.
			IsVisibleChanged += (s, e) =>
			{
				if (IsVisible)
				{
					ShowNow();
					nowTimer.Start();
				}
				else
				{
					nowTimer.Stop();
				}
			};
		}

		// The clock's time: the computer's time moved by the time zone setting, as the clock shows it.
		void ShowNow()
		{
			NowTB.Text = DateTime.Now.AddHours(SettingsManager.AppSettings.Items[0].TZone).ToString("HH:mm");
		}
	}
}
