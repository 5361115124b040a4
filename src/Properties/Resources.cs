using System.IO;

namespace ClockWPF.Properties
{
	/// <summary>
	/// The built-in alarm sounds, embedded from src/Resources as ClockWPF.Resources.&lt;file name&gt;.
	/// </summary>
	internal static class Resources
	{
		// Each read opens a fresh stream, because SoundPlayer plays a stream from where it stands
		// and the sounds are played again and again.
		internal static Stream Audio1 => Embedded("Audio1.wav");

		internal static Stream Audio2 => Embedded("Audio2.wav");

		static Stream Embedded(string name) => typeof(Resources).Assembly.GetManifestResourceStream("ClockWPF.Resources." + name);
	}
}
