// A replacement for the maker's class library, which is not to be had here: only the members that the clock calls.
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace GarvaTo.ClassLibrary.Runtime
{
	public static class Serializer
	{
		/// <summary>The data-contract JSON of o, on one line.</summary>
		public static string SerializeToJson(object o, Encoding encoding)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = JsonReaderWriterFactory.CreateJsonWriter(stream, encoding, false))
				{
					new DataContractJsonSerializer(o.GetType()).WriteObject(writer, o);
				}
				return encoding.GetString(stream.ToArray());
			}
		}

		/// <summary>
		/// The JSON with each member and element on its own line, indented by indent for each level.
		/// Text inside strings is kept as it is; empty objects and arrays stay on one line.
		/// </summary>
		public static string FormatJson(string json, string indent)
		{
			var text = new StringBuilder();
			int depth = 0;
			bool inString = false;
			for (int i = 0; i < json.Length; i++)
			{
				char c = json[i];
				if (inString)
				{
					text.Append(c);
					if (c == '\\') text.Append(json[++i]);
					else if (c == '"') inString = false;
					continue;
				}
				switch (c)
				{
					case '"': inString = true; text.Append(c); break;
					case '{':
					case '[':
						int next = i + 1;
						while (next < json.Length && char.IsWhiteSpace(json[next])) next++;
						if (next < json.Length && (json[next] == '}' || json[next] == ']')) { text.Append(c).Append(json[next]); i = next; break; }
						text.Append(c);
						NewLine(text, indent, ++depth);
						break;
					case '}':
					case ']': NewLine(text, indent, --depth); text.Append(c); break;
					case ',': text.Append(c); NewLine(text, indent, depth); break;
					case ':': text.Append(": "); break;
					default: if (!char.IsWhiteSpace(c)) text.Append(c); break;
				}
			}
			return text.ToString();
		}

		static void NewLine(StringBuilder text, string indent, int depth)
		{
			text.AppendLine();
			for (int i = 0; i < depth; i++) text.Append(indent);
		}
	}
}
