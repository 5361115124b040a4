using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using Forms = System.Windows.Forms;

namespace ClockWPF
{
	/// <summary>
	/// Starts the program by its command line: the clock (no argument), the screen saver ("/s"),
	/// its preview ("/p &lt;handle&gt;" or "/p:&lt;handle&gt;") or the UI export ("ExportUi [folder]").
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Set in the environment of the clock that StartAgain starts, so that the single clock
		/// check does not hand it over to the clock that is exiting.
		/// </summary>
		const string Restarted = "CLOCK_RESTARTED";

		/// <summary>The caption of the clock's message boxes: the product name.</summary>
		internal static string Caption => Forms.Application.ProductName;

		/// <summary>Signalled by a second start of the clock, for the running clock to show itself.</summary>
		static EventWaitHandle showClock;

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			// The static initializer of SettingsManager loads the user's settings before any window reads them.
			_ = SettingsManager.AppSettings;
			WebView2Loader.UseOwn();
			string first = e.Args.FirstOrDefault()?.ToLowerInvariant();
			if (first == UiTreeExporter.Argument.ToLowerInvariant())
			{
				UiTreeExporter.Export(e.Args.ElementAtOrDefault(1));
				Shutdown();
			}
			else if (first == "/s")
			{
				foreach (var screen in Forms.Screen.AllScreens) new MainWindow(screen.Bounds);
			}
			// Windows passes the preview window's handle as a separate argument or after a colon.
			else if (first == "/p" || first?.StartsWith("/p:") == true)
			{
				new MainWindow(new IntPtr(long.Parse(first == "/p" ? e.Args[1] : first.Substring(3))));
			}
			else
			{
				StartClock();
			}
		}

		/// <summary>
		/// Hands over to a running clock of this user when SingleInstance is on; otherwise starts
		/// the clock, which from then on shows itself whenever another start hands over to it.
		/// </summary>
		void StartClock()
		{
			showClock = new EventWaitHandle(false, EventResetMode.AutoReset,
				Forms.Application.CompanyName + "-" + Forms.Application.ProductName + "-" + Environment.UserName, out bool createdNew);
			if (!createdNew && SettingsManager.AppSettings.Items[0].SingleInstance && Environment.GetEnvironmentVariable(Restarted) == null)
			{
				// Windows lets only the process that the user just started take the foreground; it hands
				// that on, so that the running clock can come to the front.
				NativeMethods.AllowSetForegroundWindow(NativeMethods.ASFW_ANY);
				showClock.Set();
				Shutdown();
				return;
			}
			var clock = new MainWindow();
			// A background thread, so that it never keeps the process alive.
			new Thread(() =>
			{
				while (showClock.WaitOne()) clock.Dispatcher.BeginInvoke(new Action(clock.ShowRunningClock));
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Starts this program again with the same arguments; the caller exits right after.
		/// </summary>
		internal static void StartAgain()
		{
			var start = new ProcessStartInfo(Forms.Application.ExecutablePath,
				string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(x => "\"" + x + "\""))) { UseShellExecute = false };
			start.EnvironmentVariables[Restarted] = "1";
			Process.Start(start);
		}
	}
}
