using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace ClockWPF
{
	/// <summary>
	/// The media rules and WebView2 parts that PlayerView and MainWindow share. Its static fields hold no
	/// WPF type, so the address rules also run where WPF does not.
	/// </summary>
	internal static class ClockMedia
	{
		/// <summary>
		/// The sound and video file endings that the file dialogs offer and the player page plays.
		/// </summary>
		internal static readonly string[] Extensions = { ".mp3", ".wav", ".m4a", ".aac", ".ogg", ".opus", ".flac", ".mp4", ".m4v", ".webm" };

		// The address that PlayerView.Update loads, and the host that PlayerView.Map maps a file's folder to.
		const string PlayerPage = "https://com.prilevik.clock/player.html";
		const string MediaHost = "https://media.prilevik.clock/";

		/// <summary>Whether the text is an http or https address.</summary>
		internal static bool IsWebAddress(string text)
		{
			return Uri.TryCreate(text, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		/// <summary>
		/// Whether the medium is a web address whose path does not end as a media file, so it opens as a page.
		/// </summary>
		internal static bool IsWebPage(string media)
		{
			return IsWebAddress(media) && !Extensions.Any(x => new Uri(media).AbsolutePath.EndsWith(x, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Whether the WebView2 runtime is installed: its version can be read.</summary>
		internal static bool RuntimeIsInstalled()
		{
			try
			{
				return CoreWebView2Environment.GetAvailableBrowserVersionString() != null;
			}
			catch (WebView2RuntimeNotFoundException)
			{
				return false;
			}
		}

		/// <summary>
		/// PlayerView's creation properties: user data in %LocalAppData%\&lt;company&gt;\&lt;product&gt;\WebView2.
		/// </summary>
		internal static CoreWebView2CreationProperties CreationProperties()
		{
			return new CoreWebView2CreationProperties
			{
				UserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					System.Windows.Forms.Application.CompanyName, System.Windows.Forms.Application.ProductName, "WebView2"),
				// An alarm rings without anyone clicking its page first.
				AdditionalBrowserArguments = "--autoplay-policy=no-user-gesture-required"
			};
		}

		/// <summary>Answers the requests for the player page's address with the embedded page.</summary>
		internal static void ServePlayerPage(CoreWebView2 core)
		{
			core.AddWebResourceRequestedFilter(PlayerPage, CoreWebView2WebResourceContext.All);
			core.WebResourceRequested += delegate (object sender, CoreWebView2WebResourceRequestedEventArgs e)
			{
				e.Response = core.Environment.CreateWebResourceResponse(
					typeof(ClockMedia).Assembly.GetManifestResourceStream("ClockWPF.Resources.player.html"), 200, "OK", "Content-Type: text/html; charset=utf-8");
			};
		}

		/// <summary>
		/// The JSON message for the player page. A local file goes as an address on the media host, which
		/// PlayerView.Map maps to the file's folder. The alarm's medium is shown whole; the background's fills
		/// its place.
		/// </summary>
		internal static string PlayerMessage(string source, bool loop, double volume, bool play, double cornerRadius, Color color, double opacity, bool alarm)
		{
			var address = IsWebAddress(source) ? source : MediaHost + Uri.EscapeDataString(Path.GetFileName(source));
			// A web address may hold characters that a JSON string must escape.
			var text = string.Concat(address.Select(c => c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString()));
			string json(bool x) => x ? "true" : "false";
			return string.Format(CultureInfo.InvariantCulture,
				"{{\"source\":\"{0}\",\"loop\":{1},\"volume\":{2},\"play\":{3},\"cornerRadius\":{4},\"color\":\"rgba({5},{6},{7},{8})\",\"opacity\":{9},\"alarm\":{10}}}",
				text, json(loop), volume, json(play), cornerRadius, color.R, color.G, color.B, color.A / 255d, opacity, json(alarm));
		}

		/// <summary>
		/// The script run in a web page on each new document and volume change: it sets the volume of the
		/// page's media, posts "video" when a video plays and, unless quiet, "input" on the person's input.
		/// </summary>
		internal static string PageScript(double volume, bool quiet)
		{
			// The listeners are added once per document; later runs only change the volume.
			return string.Format(CultureInfo.InvariantCulture, @"(() => {{
	window.clockVolume = {0};
	document.querySelectorAll('video, audio').forEach(m => m.volume = window.clockVolume);
	if (window.clockWatching) return;
	window.clockWatching = true;
	document.addEventListener('playing', e => {{ e.target.volume = window.clockVolume; if (e.target instanceof HTMLVideoElement) chrome.webview.postMessage('video'); }}, true);
	{1}
}})();", volume, quiet ? "" : "['pointerdown', 'keydown', 'wheel'].forEach(t => addEventListener(t, () => chrome.webview.postMessage('input'), true));");
		}
	}
}
