/*
 * Declares the window's program modes and field color classes, plus TimeField, which pairs a color
 * with fixed text or with a function that formats a DateTime.
 */
using System;
using System.Windows;

namespace ClockWPF
{
	public partial class MainWindow : Window
	{
		enum ProgramMode
		{
			Clock,
			ScreenSaver,
			Preview,
		}

		internal enum FieldColor
		{
			None,
			Date,
			Week,
			Time,
			Timer,
			Space,
		}
		internal class TimeField
		{
			public readonly FieldColor Color;
			public readonly string Text;
			/// <summary>
			/// Only the second constructor sets this; it leaves Text null, so a field never holds
			/// both.
			/// </summary>
			public readonly Func<DateTime, string> Value;
			public TimeField(FieldColor color, string text = null) { Color = color; Text = text; }
			public TimeField(FieldColor color, Func<DateTime, string> value) { Color = color; Value = value; }
		}
	}
}
