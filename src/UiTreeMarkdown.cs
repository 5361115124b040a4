using System.Text;

namespace ClockWPF
{
	/// <summary>The Markdown page of an exported UI tree, written beside its JSON.</summary>
	internal static class UiTreeMarkdown
	{
		/// <summary>Each node on its own line of a list nested by depth: its name, role, whether it is hidden, and its description.</summary>
		public static string Write(UiNode root)
		{
			var text = new StringBuilder();
			Write(text, root, 0);
			return text.ToString();
		}

		static void Write(StringBuilder text, UiNode node, int depth)
		{
			text.Append(' ', depth * 2).Append("- **").Append(node.Name).Append("** (").Append(node.Role).Append(node.Hidden ? ", hidden)" : ")");
			if (!string.IsNullOrEmpty(node.Description)) text.Append(": ").Append(node.Description);
			text.AppendLine();
			if (node.Items != null)
			{
				foreach (var child in node.Items) Write(text, child, depth + 1);
			}
		}
	}
}
