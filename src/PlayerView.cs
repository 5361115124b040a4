/*
 * Hosts one medium in a WebView2 control: a web page loaded directly, or a local or web medium
 * played through a player page served from a virtual host. Callers construct it, then call Update
 * repeatedly; the first call sets Source, which starts initialization, and later calls forward the
 * message or volume. Initialization configures the browser, and page or player events then set
 * ready and report through Failed, Drawn, Video and Finished. The ended flag, set by Fail or
 * Dispose, turns later handlers and sends into no-ops, so Failed is raised at most once.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using GarvaTo.ClassLibrary.Runtime;

namespace ClockWPF
{
	class PlayerView : WebView2
	{
		internal event EventHandler Failed;
		internal event EventHandler Drawn;
		internal event EventHandler Video;
		internal event EventHandler Finished;

		readonly bool quiet;
		readonly string media;
		readonly bool page;
		string message;
		double volume;
		/// <summary>
		/// For the player, set when the page posts ready; for a web page, set when its navigation
		/// counts as drawn.
		/// </summary>
		bool ready;
		/// <summary>
		/// NavigationId of the latest content load that is not an error page; zero until the first
		/// load.
		/// </summary>
		ulong loaded;
		bool ended;
		bool videoShown;
		DispatcherTimer soundWait;
		static readonly TimeSpan SoundWait = TimeSpan.FromSeconds(20);

		internal bool IsPage { get { return page; } }

		internal PlayerView(bool quiet, string media)
		{
			this.quiet = quiet;
			this.media = media;
			this.page = ClockMedia.IsWebPage(media);
			AllowExternalDrop = false;
			CreationProperties = ClockMedia.CreationProperties();
			CoreWebView2InitializationCompleted += PlayerView_CoreWebView2InitializationCompleted;
			WebMessageReceived += PlayerView_WebMessageReceived;
			ContentLoading += PlayerView_ContentLoading;
			NavigationCompleted += PlayerView_NavigationCompleted;
		}

		/// <summary>
		/// Stores the latest message and volume even after ending. It navigates only while Source
		/// is null. After that, the player gets every message, but a page gets a send only when its
		/// volume changes: 0.5 followed by 0.5 sends nothing, while 0.3 runs the page script again.
		/// </summary>
		internal void Update(string message, double volume)
		{
			// A web page does not poll for the volume - send it again when it changes.
			var changed = page && volume != this.volume;
			this.message = message;
			this.volume = volume;
			if (ended) return;
			if (Source != null)
			{
				if (!page || changed) Send();
				return;
			}
			try
			{
				DefaultBackgroundColor = page ? System.Drawing.Color.White : System.Drawing.Color.Transparent;
				// Setting Source starts WebView2 initialization, which completes in
				// PlayerView_CoreWebView2InitializationCompleted.
				Source = new Uri(page ? media : "https://com.prilevik.clock/player.html");
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is System.Runtime.InteropServices.COMException || ex is ArgumentException)
			{
				Fail(ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Set before disposing so that pending handlers return early instead of using the
			// disposed control.
			ended = true;
			soundWait?.Stop();
			base.Dispose(disposing);
		}

		void Map()
		{
			// Maps the local file's folder to the media host so the player page can load it; web
			// addresses need no mapping.
			if (ClockMedia.IsWebAddress(media)) return;
			try
			{
				CoreWebView2.SetVirtualHostNameToFolderMapping("media.prilevik.clock", Path.GetDirectoryName(media), CoreWebView2HostResourceAccessKind.DenyCors);
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is System.Runtime.InteropServices.COMException || ex is ArgumentException)
			{
				Fail(ex);
			}
		}

		void Send()
		{
			if (ended) return;
			try
			{
				// The player gets the message only after it posts ready; until then the message is
				// kept, and the ready handler sends it.
				if (!page && ready)
				{
					CoreWebView2.PostWebMessageAsJson(message);
				}
				else if (page && CoreWebView2 != null)
				{
					// Browsers block autoplay with sound.
					CoreWebView2.IsMuted = volume <= 0;
					CoreWebView2.ExecuteScriptAsync(ClockMedia.PageScript(volume, quiet));
				}
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is System.Runtime.InteropServices.COMException || ex is ArgumentException)
			{
				Fail(ex);
			}
		}

		void Fail(Exception ex = null)
		{
			// Repeat calls do nothing. Failed is raised later on the dispatcher, after the current
			// WebView2 callback returns, and the exception, if any, is logged.
			if (ended) return;
			ended = true;
			soundWait?.Stop();
			Dispatcher.BeginInvoke(new Action(delegate
			{
				Failed?.Invoke(this, EventArgs.Empty);
				if (ex != null)
				{
					LogHelper.Current.WriteException(ex, null, null);
				}
			}));
		}

		void PlayerView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
		{
			if (ended) return;
			if (!e.IsSuccess)
			{
				Fail(e.InitializationException);
				return;
			}
			// Quiet mode turns off menus, dev tools, keys, zoom, swipe, dialogs and new windows;
			// downloads are cancelled in every mode.
			if (quiet)
			{
				var settings = CoreWebView2.Settings;
				settings.AreDefaultContextMenusEnabled = false;
				settings.AreDevToolsEnabled = false;
				settings.AreBrowserAcceleratorKeysEnabled = false;
				settings.IsStatusBarEnabled = false;
				settings.IsZoomControlEnabled = false;
				settings.IsPinchZoomEnabled = false;
				settings.IsSwipeNavigationEnabled = false;
				settings.AreDefaultScriptDialogsEnabled = false;
				CoreWebView2.NewWindowRequested += delegate (object s, CoreWebView2NewWindowRequestedEventArgs a) { a.Handled = true; };
			}
			CoreWebView2.DownloadStarting += delegate (object s, CoreWebView2DownloadStartingEventArgs a) { a.Cancel = true; };
			CoreWebView2.ProcessFailed += PlayerView_ProcessFailed;
			// Only a non-quiet medium at a web address gets the sound deadline.
			if (!quiet && ClockMedia.IsWebAddress(media)) WaitForSound();
			if (page)
			{
				// The request for the page itself gets a Referer header.
				CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.Document);
				CoreWebView2.WebResourceRequested += PlayerView_WebResourceRequested;
				CoreWebView2.DOMContentLoaded += delegate (object s, CoreWebView2DOMContentLoadedEventArgs a) { Send(); };
				// Sets the initial mute state before the page loads; Send updates it later.
				CoreWebView2.IsMuted = volume <= 0;
			}
			else
			{
				// Serves player.html on its host, then maps the media folder for local files.
				ClockMedia.ServePlayerPage(CoreWebView2);
				Map();
			}
		}

		void PlayerView_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
		{
			e.Request.Headers.SetHeader("Referer", "https://www.prilevik.com/clock/");
		}

		// A web medium that plays no sound within the wait fails.
		void WaitForSound()
		{
			CoreWebView2.IsDocumentPlayingAudioChanged += delegate (object s, object a)
			{
				if (PlaysSound()) soundWait.Stop();
			};
			// Stopped early when audio starts or, for a page, on an input message; at the tick it
			// fails only if audio is still silent.
			soundWait = new DispatcherTimer { Interval = SoundWait };
			soundWait.Tick += delegate (object s, EventArgs a)
			{
				soundWait.Stop();
				if (!ended && !PlaysSound()) Fail();
			};
			soundWait.Start();
		}

		bool PlaysSound()
		{
			// Reading the property can throw; that fails the medium and counts as silence.
			if (ended) return false;
			try
			{
				return CoreWebView2.IsDocumentPlayingAudio;
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is System.Runtime.InteropServices.COMException)
			{
				Fail(ex);
				return false;
			}
		}

		// Makes the playing video element cover the window.
		async void ShowVideoFullScreen()
		{
			try
			{
				// Picks the playing video with the largest client area and requests fullscreen
				// with userGesture set, because browsers refuse fullscreen requests without a user
				// gesture.
				await CoreWebView2.CallDevToolsProtocolMethodAsync("Runtime.evaluate", "{\"expression\":\"(() => { const v = [...document.querySelectorAll('video')].filter(x => !x.paused).sort((a, b) => b.clientWidth * b.clientHeight - a.clientWidth * a.clientHeight)[0]; if (v && !document.fullscreenElement) v.requestFullscreen().catch(() => {}); })()\",\"userGesture\":true}");
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is System.Runtime.InteropServices.COMException || ex is ArgumentException || ex is OperationCanceledException) { }
		}

		// A crashed browser or page process fails the medium.
		void PlayerView_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
		{
			// Other failure kinds are ignored.
			if (e.ProcessFailedKind == CoreWebView2ProcessFailedKind.BrowserProcessExited || e.ProcessFailedKind == CoreWebView2ProcessFailedKind.RenderProcessExited) Fail(new InvalidOperationException("Microsoft Edge WebView2 ended: " + e.ProcessFailedKind + "."));
		}

		void PlayerView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
		{
			if (ended) return;
			// For the player, messages from any source other than player.html are dropped.
			if (!page && e.Source != "https://com.prilevik.clock/player.html") return;
			string data;
			try
			{
				data = e.TryGetWebMessageAsString();
			}
			catch (ArgumentException)
			{
				// A message that is not a string can not be read.
				return;
			}
			if (page)
			{
				// videoShown allows one fullscreen request per loaded page; ContentLoading clears
				// it for each new page.
				if (data == "video" && !videoShown)
				{
					videoShown = true;
					ShowVideoFullScreen();
				}
				else if (data == "input")
				{
					if (soundWait != null) soundWait.Stop();
				}
				return;
			}
			switch (data)
			{
				// The stored message is sent first, and Drawn is raised only if that send did not
				// fail.
				case "ready": ready = true; Send(); if (!ended) Drawn?.Invoke(this, EventArgs.Empty); break;
				case "video": Video?.Invoke(this, EventArgs.Empty); break;
				// Like Failed, Finished is raised later on the dispatcher rather than inside the
				// message handler.
				case "ended": Dispatcher.BeginInvoke(new Action(() => Finished?.Invoke(this, EventArgs.Empty))); break;
				case "failed": Fail(); break;
				default: break;
			}
		}

		// The Referer header is set for the first page only.
		void PlayerView_ContentLoading(object sender, CoreWebView2ContentLoadingEventArgs e)
		{
			if (ended || e.IsErrorPage) return;
			// loaded is zero only before the first content load, so the filter is removed just
			// once; if removal throws, the medium fails.
			if (page && loaded == 0)
			{
				try
				{
					CoreWebView2.RemoveWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.Document);
					CoreWebView2.WebResourceRequested -= PlayerView_WebResourceRequested;
				}
				catch (Exception ex) when (ex is InvalidOperationException || ex is System.Runtime.InteropServices.COMException || ex is ArgumentException)
				{
					Fail(ex);
				}
			}
			loaded = e.NavigationId;
			videoShown = false;
		}

		// A web page counts as drawn once it has loaded.
		void PlayerView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
			// Cancelled navigations are ignored, and once ready is set, later navigations change
			// nothing. A failed navigation still counts as drawn if it is the loaded one and has a
			// 2xx status. Example: with loaded 3, id 3 and status 200 is drawn, while status 404
			// or id 2 fails.
			if (ended || !page || ready || e.WebErrorStatus == CoreWebView2WebErrorStatus.OperationCanceled) return;
			if (!e.IsSuccess && (e.NavigationId != loaded || e.HttpStatusCode < 200 || e.HttpStatusCode > 299))
			{
				Fail();
				return;
			}
			ready = true;
			Drawn?.Invoke(this, EventArgs.Empty);
		}
	}
}
