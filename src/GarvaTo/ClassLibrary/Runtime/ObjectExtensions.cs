// A replacement for the maker's class library, which is not to be had here: only the members that the clock calls.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace GarvaTo.ClassLibrary.Runtime
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// Gives each writable property that has a DefaultValue that value, converted to the
		/// property's type: [DefaultValue(800)] on a double gives 800.0. Fields are left alone.
		/// </summary>
		public static void ResetPropertiesToDefault(this object o)
		{
			foreach (var property in o.GetType().GetProperties())
			{
				var attr = property.GetCustomAttribute<DefaultValueAttribute>();
				if (attr != null && property.CanWrite)
				{
					property.SetValue(o, attr.Value == null ? null : Convert.ChangeType(attr.Value, property.PropertyType, CultureInfo.InvariantCulture));
				}
			}
		}
	}
}
