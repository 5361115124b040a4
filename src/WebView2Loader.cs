using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace ClockWPF
{
	/// <summary>
	/// Copies the WebView2 native loader (<c>WebView2Loader.dll</c>) for the architecture the process runs as,
	/// from this assembly's resources, into %LocalAppData%\&lt;company&gt;\&lt;product&gt;\WebView2Loader\&lt;WebView2 version&gt;\&lt;architecture&gt;,
	/// and points WebView2 at that folder. The file is written only when it is missing or differs.
	/// </summary>
	internal static class WebView2Loader
	{
		/// <summary>
		/// Set after the first call, so the folder is chosen at most once per process.
		/// </summary>
		static bool isSet;

		public static void UseOwn()
		{
			if (isSet) return;
			// For example, X64 becomes "x64", giving the resource
			// "runtimes\win-x64\native\WebView2Loader.dll".
			string architecture = System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
			byte[] file;
			using (var stream = typeof(WebView2Loader).Assembly.GetManifestResourceStream("runtimes\\win-" + architecture + "\\native\\WebView2Loader.dll"))
			{
				if (stream == null) { isSet = true; return; }	// no loader for this architecture - WebView2's own search is left to find it
				using (var memory = new MemoryStream()) { stream.CopyTo(memory); file = memory.ToArray(); }
			}
			// The folder includes the WebView2 assembly version, so loaders for different versions
			// never overwrite each other.
			string loader = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.CompanyName, Application.ProductName, "WebView2Loader", typeof(CoreWebView2Environment).Assembly.GetName().Version.ToString(), architecture);
			string fileName = Path.Combine(loader, "WebView2Loader.dll");
			// The whole file is compared. A changed copy is rewritten, and an identical one is
			// left alone.
			if (!File.Exists(fileName) || !File.ReadAllBytes(fileName).SequenceEqual(file))
			{
				Directory.CreateDirectory(loader);
				File.WriteAllBytes(fileName, file);
			}
			CoreWebView2Environment.SetLoaderDllFolderPath(loader);
			isSet = true;
		}
	}
}
