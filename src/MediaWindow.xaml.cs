/*
 * Window whose native handle is passed to NativeMethods.SeeThroughGlass once the handle exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GarvaTo.ClassLibrary.Runtime;

namespace ClockWPF
{
	/// <summary>
	/// Interaction logic for MediaWindow.xaml
	/// </summary>
	public partial class MediaWindow : Window
	{
		public MediaWindow()
		{
			InitializeComponent();
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// The handle only exists from OnSourceInitialized onward, not in the constructor.
			NativeMethods.SeeThroughGlass(new WindowInteropHelper(this).Handle);
		}
	}
}
