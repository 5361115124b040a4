/*
 * Checks ClockMedia's tests for web addresses and web pages, and that WebView2Loader.UseOwn writes
 * the embedded loader of the running process's architecture under local application data, in a
 * folder per WebView2 version and architecture.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace ClockWPF.Tests
{
	public class MediaTests
	{
		/// <summary>
		/// A web address ending in a sound file, in upper case too, is not a page.
		/// </summary>
		[Theory]
		[InlineData("https://example.com/news", true, true)]
		[InlineData("http://example.com/music/song.MP3", true, false)]
		[InlineData(@"C:\Music\song.mp3", false, false)]
		[InlineData("", false, false)]
		public void WebAddressesAndPages(string text, bool address, bool page)
		{
			Assert.Equal(address, ClockMedia.IsWebAddress(text));
			Assert.Equal(page, ClockMedia.IsWebPage(text));
		}

		[Fact]
		public void UseOwnWritesTheEmbeddedLoaderOfTheProcessArchitecture()
		{
			string architecture = RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
			var embedded = new MemoryStream();
			// On x64 the resource name is "runtimes\win-x64\native\WebView2Loader.dll".
			typeof(UiNode).Assembly.GetManifestResourceStream("runtimes\\win-" + architecture + "\\native\\WebView2Loader.dll").CopyTo(embedded);
			string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Contoso", "Clock", "WebView2Loader",
				typeof(CoreWebView2Environment).Assembly.GetName().Version.ToString(), architecture, "WebView2Loader.dll");
			// On Windows, File.Delete throws when the folder is missing too (a first run).
			if (File.Exists(file)) File.Delete(file);
			// The file was deleted beforehand, so the bytes compared are the ones this call wrote.
			WebView2Loader.UseOwn();
			Assert.Equal(embedded.ToArray(), File.ReadAllBytes(file));
		}
	}
}
