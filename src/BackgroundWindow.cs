using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace ClockWPF
{
	/// <summary>
	/// Plays a background video, sound or web page in a quiet PlayerView, in a window kept just behind the
	/// clock over the place of its MainBackground. It follows the clock's place, z-order and visibility, and
	/// goes while the clock lets clicks through, so that they reach the windows below.
	/// </summary>
	sealed class BackgroundWindow : Window
	{
		internal event EventHandler Failed;
		internal event EventHandler Drawn;
		/// <summary>Raised when the clock is shown, hidden or minimized.</summary>
		internal event EventHandler ClockShownChanged;

		readonly MainWindow clock;
		readonly PlayerView view;
		// Topmost has no changed event of its own.
		static readonly DependencyPropertyDescriptor TopmostChange = DependencyPropertyDescriptor.FromProperty(TopmostProperty, typeof(Window));

		internal BackgroundWindow(MainWindow clock, string source)
		{
			this.clock = clock;
			WindowStyle = WindowStyle.None;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
			ShowActivated = false;
			Background = Brushes.Transparent;
			view = new PlayerView(true, source);
			// This window is the sender, as MainWindow compares it with its backgroundWindow.
			view.Failed += (s, e) => Failed?.Invoke(this, e);
			view.Drawn += (s, e) => Drawn?.Invoke(this, e);
			Content = view;
			clock.LocationChanged += Clock_Moved;
			clock.SizeChanged += Clock_Moved;
			clock.MainBackground.SizeChanged += Clock_Moved;
			clock.Activated += Clock_Moved;
			TopmostChange.AddValueChanged(clock, Clock_Moved);
			clock.StateChanged += Clock_ShownChanged;
			clock.IsVisibleChanged += Clock_IsVisibleChanged;
			Follow();
		}

		internal void Update(string message, double volume)
		{
			view.Update(message, volume);
		}

		/// <summary>
		/// The device-pixel rectangle between two screen points (as PointToScreen gives them).
		/// </summary>
		internal static System.Drawing.Rectangle DeviceRect(Point topLeft, Point bottomRight)
		{
			int left = (int)Math.Round(topLeft.X), top = (int)Math.Round(topLeft.Y);
			return new System.Drawing.Rectangle(left, top, (int)Math.Round(bottomRight.X) - left, (int)Math.Round(bottomRight.Y) - top);
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// The player page's transparent corners show what is behind the clock.
			var source = (HwndSource)PresentationSource.FromVisual(this);
			source.CompositionTarget.BackgroundColor = Colors.Transparent;
			NativeMethods.SeeThroughGlass(source.Handle);
		}

		protected override void OnClosed(EventArgs e)
		{
			// A closed window can not be shown again, so the clock's events stop here.
			clock.LocationChanged -= Clock_Moved;
			clock.SizeChanged -= Clock_Moved;
			clock.MainBackground.SizeChanged -= Clock_Moved;
			clock.Activated -= Clock_Moved;
			TopmostChange.RemoveValueChanged(clock, Clock_Moved);
			clock.StateChanged -= Clock_ShownChanged;
			clock.IsVisibleChanged -= Clock_IsVisibleChanged;
			view.Dispose();
			base.OnClosed(e);
		}

		void Clock_Moved(object sender, EventArgs e)
		{
			Follow();
		}

		void Clock_ShownChanged(object sender, EventArgs e)
		{
			Follow();
			ClockShownChanged?.Invoke(this, EventArgs.Empty);
		}

		void Clock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Clock_ShownChanged(sender, EventArgs.Empty);
		}

		internal void Follow()
		{
			// The background is seen only with the clock, and not while the clock lets clicks through.
			if (!clock.IsVisible || clock.WindowState == WindowState.Minimized || PresentationSource.FromVisual(clock.MainBackground) == null ||
				(NativeMethods.GetWindowLong(new WindowInteropHelper(clock).Handle, NativeMethods.GWL_EXSTYLE) & NativeMethods.WS_EX_TRANSPARENT) != 0)
			{
				Hide();
				return;
			}
			Topmost = clock.Topmost;
			Show();
			var rect = DeviceRect(clock.MainBackground.PointToScreen(new Point(0, 0)),
				clock.MainBackground.PointToScreen(new Point(clock.MainBackground.ActualWidth, clock.MainBackground.ActualHeight)));
			// Placed in device pixels and directly below the clock, which an activated clock or a shown
			// window would otherwise cover.
			NativeMethods.SetWindowPos(new WindowInteropHelper(this).Handle, new WindowInteropHelper(clock).Handle,
				rect.X, rect.Y, rect.Width, rect.Height, NativeMethods.SWP_NOACTIVATE);
		}
	}
}
