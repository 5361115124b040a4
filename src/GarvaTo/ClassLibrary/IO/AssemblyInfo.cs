// A replacement for the maker's class library, which is not to be had here: only the members that the clock calls.
using System;
using System.IO;
using System.Reflection;

namespace GarvaTo.ClassLibrary.IO
{
	/// <summary>Facts about the program's files and folders that the settings, the log and the Run key need.</summary>
	public sealed class AssemblyInfo
	{
		/// <summary>The program that was started: the exe whose path the Run key holds.</summary>
		public static AssemblyInfo Entry { get; } = new AssemblyInfo();

		/// <summary>The full path of the entry module, for example C:\Tools\ClockWPF.exe.</summary>
		public string ModuleFileName => Assembly.GetEntryAssembly().Location;

		/// <summary>The entry module's name without its extension, for example ClockWPF.</summary>
		public string ModuleBaseName => Path.GetFileNameWithoutExtension(ModuleFileName);

		/// <summary>
		/// root\company\product, with this assembly's company and product where none is given. This
		/// library is compiled into the program, so its assembly is the program's.
		/// </summary>
		internal static string DataFolder(Environment.SpecialFolder root, string company = null, string product = null)
		{
			var assembly = typeof(AssemblyInfo).Assembly;
			return Path.Combine(Environment.GetFolderPath(root),
				company ?? assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company,
				product ?? assembly.GetCustomAttribute<AssemblyProductAttribute>().Product);
		}
	}
}
