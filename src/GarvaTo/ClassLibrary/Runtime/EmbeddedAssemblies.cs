/*
 * Loads dependency assemblies from this library's own manifest resources when normal binding
 * fails. It hooks the app domain's resolve event at module load and caches each result by simple
 * name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;

namespace GarvaTo.ClassLibrary.Runtime
{
	internal static class EmbeddedAssemblies
	{

		private const string ResourcePrefix = "EmbeddedAssemblies.";

		[ModuleInitializer]
		internal static void Initialize()
		{
			AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;
		}

		/// <summary>
		/// Keyed case-insensitively by simple name only, so a later request for any version of the
		/// same assembly returns the first loaded copy.
		/// </summary>
		private static readonly Dictionary<string, Assembly> Loaded =
			new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

		private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
		{
			var name = new AssemblyName(args.Name).Name;
			lock (Loaded)
			{
				if (Loaded.TryGetValue(name, out var cached))
					return cached;
				var dll = ReadResource(name + ".dll");
				if (dll == null)
					return null;
				// Symbols are optional: without a matching .pdb the assembly still loads, just
				// without debug info.
				var pdb = ReadResource(name + ".pdb");
				var assembly = pdb != null
					? Assembly.Load(dll, pdb)
					: Assembly.Load(dll);
				Loaded.Add(name, assembly);
				return assembly;
			}
		}

		private static byte[] ReadResource(string fileName)
		{
			using (var stream = typeof(EmbeddedAssemblies).Assembly
				.GetManifestResourceStream(ResourcePrefix + fileName))
			{
				if (stream == null)
					return null;
				using (var memory = new MemoryStream())
				{
					stream.CopyTo(memory);
					return memory.ToArray();
				}
			}
		}
	}
}
