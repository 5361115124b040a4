// A replacement for the maker's class library, which is not to be had here: only the members that the clock calls.
using GarvaTo.ClassLibrary.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace GarvaTo.ClassLibrary.Configuration
{
	/// <summary>
	/// Settings items kept in one XML file, laid out as
	/// &lt;Data Version="4"&gt;&lt;Items&gt;&lt;T&gt;…&lt;/T&gt;&lt;/Items&gt;&lt;/Data&gt;, each item written by XmlSerializer.
	/// </summary>
	public class SettingsData<T> where T : new()
	{
		static readonly XmlSerializer serializer = new XmlSerializer(typeof(T));

		/// <param name="fileName">the file's name in the program's data folder</param>
		/// <param name="userLevel">true for the user's application data folder, false for the one all users share</param>
		/// <param name="company">the company folder; null takes the assembly's company</param>
		/// <param name="product">the product folder; null takes the assembly's product</param>
		public SettingsData(string fileName, bool userLevel, string company, string product)
		{
			XmlFile = new FileInfo(Path.Combine(AssemblyInfo.DataFolder(userLevel
				? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.CommonApplicationData, company, product), fileName));
		}

		public FileInfo XmlFile { get; set; }

		/// <summary>The version a file must have to be read; Save writes it.</summary>
		public int Version { get; set; }

		public List<T> Items { get; } = new List<T>();

		/// <summary>
		/// Reads the items of the file. A missing file, or one of another version, gives one new
		/// T, so Items[0] always exists.
		/// </summary>
		public SettingsData<T> Load()
		{
			Items.Clear();
			if (XmlFile.Exists)
			{
				var data = XDocument.Load(XmlFile.FullName).Root;
				if ((int?)data.Attribute("Version") == Version)
				{
					foreach (var item in data.Element("Items").Elements())
					{
						using (var reader = item.CreateReader()) Items.Add((T)serializer.Deserialize(reader));
					}
				}
			}
			if (Items.Count == 0) Items.Add(new T());
			return this;
		}

		public void Save()
		{
			// The folder is made on the first save of a new user.
			XmlFile.Directory.Create();
			new XDocument(new XElement("Data", new XAttribute("Version", Version), new XElement("Items", Items.Select(ToXml)))).Save(XmlFile.FullName);
		}

		static XElement ToXml(T item)
		{
			var doc = new XDocument();
			using (var writer = doc.CreateWriter()) serializer.Serialize(writer, item);
			return doc.Root;
		}
	}
}
