namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// net48 has no ModuleInitializerAttribute. The C# compiler matches it by name, so this one
	/// makes [ModuleInitializer] in EmbeddedAssemblies compile and run when the module loads.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
