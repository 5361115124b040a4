using System.Windows;

namespace ClockWPF
{
	/// <summary>
	/// The buttons over the clock while an alarm plays. MainWindow places the window, hooks the
	/// buttons' handlers and writes their texts.
	/// </summary>
	public partial class ButtonsWindow : Window
	{
		public ButtonsWindow()
		{
			InitializeComponent();
			UiText.Apply(this);
			UiPeers.UseKeyboard(this);
		}
	}
}
