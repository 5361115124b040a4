/*
 * Checks the library pieces the clock rests on, each against a file under a fresh temp path that
 * the test deletes afterwards. SettingsData is saved and loaded again from disk, and a file of
 * another version or a missing file yields one new item. ResetPropertiesToDefault must convert a
 * DefaultValue to the property's type. UiTreeExporter's JSON and Markdown are read back, and
 * LogHelper's WritingException event must be able to stop one exception from being logged.
 */
using GarvaTo.ClassLibrary.Configuration;
using GarvaTo.ClassLibrary.Runtime;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ClockWPF.Tests
{
	public class LibraryTests
	{
		public class Item
		{
			public string Text;
			public int Number;
		}

		/// <summary>
		/// Opacity is a float with a double default, so the reset has to narrow it; Text has no
		/// DefaultValue, so the reset must leave it alone.
		/// </summary>
		public class Defaults
		{
			[DefaultValue(0.5)]
			public float Opacity { get; set; }
			public string Text { get; set; } = "kept";
		}

		/// <summary>
		/// The GUID keeps paths apart across runs, for example
		/// "ClockWPF.Tests-&lt;guid&gt;-settings.xml" in the temp folder.
		/// </summary>
		static string TempFile(string name) => Path.Combine(Path.GetTempPath(), "ClockWPF.Tests-" + Guid.NewGuid() + "-" + name);

		/// <summary>
		/// XmlFile points the store at the test's own file instead of the Settings.xml that the
		/// name would choose.
		/// </summary>
		static SettingsData<Item> Data(string file, int version) => new SettingsData<Item>("Settings.xml", true, null, null) { XmlFile = new FileInfo(file), Version = version };

		[Fact]
		public void SettingsDataReadsBackWhatItSaved()
		{
			string file = TempFile("settings.xml");
			var data = Data(file, 4);
			data.Items.Add(new Item { Text = "Blue", Number = 7 });
			data.Save();
			// the layout that MainWindow's ReadSettingsFile reads
			var root = XDocument.Load(file).Root;
			Assert.Equal("4", root.Attribute("Version").Value);
			Assert.Equal("Blue", root.Element("Items").Element("Item").Element("Text").Value);
			// A new instance is loaded, so the values come from the file and not from memory.
			var item = Assert.Single(Data(file, 4).Load().Items);
			Assert.Equal("Blue", item.Text);
			Assert.Equal(7, item.Number);
			File.Delete(file);
		}

		[Fact]
		public void SettingsDataOfAnotherVersionGivesANewItem()
		{
			string file = TempFile("settings.xml");
			var old = Data(file, 3);
			old.Items.Add(new Item { Text = "Blue" });
			old.Save();
			// A version 3 file read as version 4 is dropped, leaving one item with default fields,
			// so Text is null.
			Assert.Null(Assert.Single(Data(file, 4).Load().Items).Text);
			Assert.Single(Data(file + ".missing", 4).Load().Items);
			File.Delete(file);
		}

		[Fact]
		public void ResetPropertiesToDefaultConvertsEachDefaultToItsPropertysType()
		{
			// AppSettings' constructor rests on this method. Reflection would widen an int default
			// to a double property by itself, but not narrow a double to a float.
			var defaults = new Defaults { Opacity = 1 };
			defaults.ResetPropertiesToDefault();
			Assert.Equal(0.5f, defaults.Opacity);
			Assert.Equal("kept", defaults.Text);
		}

		[Fact]
		public void UiTreeExporterWritesTheTreeAsJsonAndMarkdown()
		{
			var root = new UiNode { Name = "Contoso Clock", Role = "Program" };
			root.Add(new UiNode { Name = "Stop", Role = "Button", Description = "Stops the alarm.", Id = "ButtonsStop", Hidden = true });
			string folder = TempFile("export");
			UiTreeExporter.Write(root, folder);
			string json = File.ReadAllText(Path.Combine(folder, "ui-tree-wpf.json"));
			// A newline with two tabs means the JSON is indented with tabs, with the child's
			// properties two levels deep.
			Assert.Contains("\n\t\t", json);
			using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json)))
			{
				var read = (UiNode)new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(UiNode)).ReadObject(stream);
				var stop = Assert.Single(read.Items);
				Assert.Equal(new object[] { "Contoso Clock", "Program", "Stop", "Button", "Stops the alarm.", "ButtonsStop", true },
					new object[] { read.Name, read.Role, stop.Name, stop.Role, stop.Description, stop.Id, stop.Hidden });
			}
			var lines = File.ReadAllLines(Path.Combine(folder, "ui-tree-wpf.md"));
			// One line per node: the root and its one child.
			Assert.Equal(2, lines.Length);
			Assert.Matches(@"^- .*Contoso Clock.*Program", lines[0]);
			// The root is not hidden, and UiTreeMarkdown adds ", hidden" only when Hidden is set.
			Assert.DoesNotContain("hidden", lines[0]);
			Assert.Matches(@"^\s+- .*Stop.*Button.*hidden.*Stops the alarm\.", lines[1]);
			Directory.Delete(folder, true);
		}

		[Fact]
		public void LogHelperWritesAnExceptionUnlessCancelled()
		{
			var log = LogHelper.Current;
			log.LogFile = TempFile("log.txt");
			// Only the exception with the message "cancelled" is stopped; the handler is removed
			// in the finally so later uses of the shared LogHelper.Current are not cancelled.
			EventHandler<LogHelperEventArgs> cancel = (sender, e) => e.Cancel = e.Exception.Message == "cancelled";
			log.WritingException += cancel;
			try
			{
				log.WriteException(new InvalidOperationException("cancelled"), null, null);
				Assert.False(File.Exists(log.LogFile));
				log.WriteException(new InvalidOperationException("written"), null, null);
				string text = File.ReadAllText(log.LogFile);
				Assert.Contains("InvalidOperationException: written", text);
				File.Delete(log.LogFile);
			}
			finally { log.WritingException -= cancel; }
		}
	}
}
