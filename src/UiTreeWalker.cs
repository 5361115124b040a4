using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace ClockWPF
{
	/// <summary>Reads a window's controls into a tree of nodes, from the window's own logical tree and the descriptions in UiCatalog.</summary>
	public static class UiTreeWalker
	{
		/// <summary>One window and its controls.</summary>
		public static UiNode Read(Window window)
		{
			return Read(window.GetType().Name, window);
		}

		/// <summary>One control and its children; null for an inline that is not a link.</summary>
		static UiNode Read(string window, DependencyObject element)
		{
			// Runs and other inlines are part of their text block's caption, not nodes of their
			// own; only links are kept.
			if (element is Inline && !(element is Hyperlink)) return null;
			string id = (element as FrameworkElement)?.Name ?? (element as FrameworkContentElement)?.Name;
			var text = string.IsNullOrEmpty(id) ? null : UiText.Find(window, id);
			var node = Describe(element, id, text);
			// A leaf's children are not read, so a button's content never becomes separate nodes.
			if (!IsLeaf(element, text))
				foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
					Attach(node, Read(window, child));
			return node;
		}

		/// <summary>A control whose children are not read: a text box, a combo box, a range, a button, a list item, a link, or a described control that is pressed or read.</summary>
		static bool IsLeaf(DependencyObject element, UiText.Text text)
		{
			// The && binds tighter than ||, so the pressed and read-only checks apply only to a
			// described control.
			return element is TextBoxBase || element is ComboBox || element is RangeBase || element is ButtonBase || element is ListBoxItem || element is Hyperlink || text != null && (text.IsPressed || text.IsReading);
		}

		/// <summary>How the control is read: its automation name, the catalog's, or its own words; its help text, or the catalog's description.</summary>
		static UiNode Describe(DependencyObject element, string id, UiText.Text text)
		{
			string automationId = AutomationProperties.GetAutomationId(element);
			// The automation name, which Apply may already have set from the catalogue, comes
			// before the catalogue name. The automation id comes before the element's name. A
			// range's limits are cast to int, dropping any fraction.
			var node = new UiNode
			{
				Name = Clean(AutomationProperties.GetName(element)) ?? Clean(text?.Name) ?? Clean(Caption(element)),
				Description = Clean(AutomationProperties.GetHelpText(element)) ?? Clean(text?.Purpose),
				Role = text?.Role ?? RoleOf(element),
				Id = string.IsNullOrEmpty(automationId) ? string.IsNullOrEmpty(id) ? null : id : automationId,
				Min = (int?)(element as RangeBase)?.Minimum, Max = (int?)(element as RangeBase)?.Maximum
			};
			var shown = element as UIElement;
			node.Hidden = shown != null && shown.Visibility != Visibility.Visible && node.Role != UiText.Tab;	// a tab is never hidden
			return node;
		}

		/// <summary>A control's own words - its content, the text of a text block, or the text of a link.</summary>
		static string Caption(DependencyObject element)
		{
			switch (element)
			{
				// Only string content counts; any other content gives no caption.
				case ContentControl content: return content.Content as string;
				case TextBlock text: return text.Text;
				case Hyperlink link: return new TextRange(link.ContentStart, link.ContentEnd).Text;
			}
			return null;
		}

		static string Clean(string value)
		{
			// Whitespace-only text becomes null so that ?? moves on to the next source. Line
			// breaks become spaces.
			return string.IsNullOrWhiteSpace(value) ? null : value.Replace("\r", " ").Replace("\n", " ").Trim();
		}

		static string RoleOf(DependencyObject element)
		{
			// an item of a list is a choice
			if (element is ListBoxItem) return UiText.Choice;
			// Order matters: a list item and a check box must be matched before ButtonBase and
			// Selector.
			if (element is CheckBox) return UiText.CheckBox;	// before ButtonBase, which a check box is
			if (element is ButtonBase) return UiText.Button;
			if (element is Selector) return "List";
			if (element is RangeBase) return "Slider";
			// a read-only box shows a value
			if (element is TextBoxBase shown) return !shown.IsReadOnly ? "Text" : UiText.Value;
			if (element is Hyperlink) return "Link";
			if (element is TextBlock) return "Label";
			return UiText.Group;	// a panel, with no other role of its own
		}

		static void Attach(UiNode parent, UiNode child)
		{
			if (child == null) return;
			// A label without a description, or a group without a name or description, is dropped.
			// Its own children are attached to the parent in its place.
			bool empty = child.Role == "Label" && child.Description == null;
			bool aimless = child.Role == UiText.Group && child.Description == null && child.Name == null;
			if (empty || aimless)
			{
				if (child.Items != null) foreach (var grandchild in child.Items) Attach(parent, grandchild);	// its controls go to the parent
				return;
			}
			parent.Add(child);
		}
	}
}
