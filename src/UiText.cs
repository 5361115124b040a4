using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ClockWPF
{
	/// <summary>
	/// Names and explains the app's windows as a whole, from the map in <see cref="UiCatalog"/>, so the
	/// result is the same as writing them in the XAML one by one, and shows the description of a control in a help line.
	/// </summary>
	public static class UiText
	{
		/// <summary>
		/// These role strings are compared by the Is* properties below and written out as a node's
		/// Role in the exported tree.
		/// </summary>
		public const string Button = "Button";
		public const string CheckBox = "CheckBox";
		public const string Choice = "Choice";
		public const string Grip = "Grip";
		public const string Tab = "Tab";
		public const string Section = "Section";
		public const string Group = "Group";
		/// <summary>The read-only text.</summary>
		public const string Value = "Value";
		public const string Area = "Area";

		/// <summary>What one control is called, what it is for and what kind it is.</summary>
		public sealed class Text
		{
			public Text(string name, string purpose, string role = null, bool documentOnly = false, bool showsValue = false, Func<FrameworkElement, string> read = null)
			{
				Name = name;
				Purpose = purpose;
				Role = role;
				DocumentOnly = documentOnly;
				ShowsValue = showsValue;
				Read = read;
			}
			public string Name { get; }
			public string Purpose { get; }
			/// <summary>The kind of control. Null means the kind is taken from the control itself.</summary>
			public string Role { get; }
			public bool DocumentOnly { get; }
			public bool ShowsValue { get; }
			public Func<FrameworkElement, string> Read { get; }
			/// <summary>Pressed, switched on or off, or chosen.</summary>
			public bool IsPressed { get { return Role == Button || Role == CheckBox || Role == Choice || Role == Grip; } }
			/// <summary>A tab or a section.</summary>
			public bool IsLargePart { get { return Role == Tab || Role == Section; } }
			/// <summary>The read-only text.</summary>
			public bool IsReading { get { return Role == Value; } }
		}

		static Dictionary<string, Text> _items;
		/// <summary>
		/// Built from the catalogue on first use and kept for the life of the process.
		/// </summary>
		static Dictionary<string, Text> Items { get { return _items ?? (_items = UiCatalog.Build()); } }

		/// <summary>The description of a control of a window, from its name; <c>null</c> for a control the map does not describe.</summary>
		public static Text Find(string window, string name)
		{
			Text text;
			// Keys are the window's class name, a dot, then the control's name: window "Tray" and
			// name "Exit" give "Tray.Exit".
			return Items.TryGetValue(window + "." + name, out text) ? text : null;
		}

		/// <summary>The descriptions of a window and its controls: the map's key, the description, and the control when it has one - null for a window.</summary>
		internal static IEnumerable<(string Key, Text Text, DependencyObject Element)> Entries(FrameworkElement window)
		{
			string prefix = window.GetType().Name + ".";
			// The rest of the key after the prefix is looked up with FindName. A key whose control
			// the window lacks yields a null element.
			return Items.Where(x => x.Key.StartsWith(prefix, StringComparison.Ordinal))
				.Select(x => (x.Key, x.Value, window.FindName(x.Key.Substring(prefix.Length)) as DependencyObject));
		}

		/// <summary>Gives a window an automation id - its class name - and its controls their names and help texts; then <c>UiPeers.Attach</c> is called for each control.</summary>
		public static void Apply(FrameworkElement window)
		{
			// Here and below only empty properties are filled, so a value already set in the XAML
			// is kept.
			if (string.IsNullOrEmpty(AutomationProperties.GetAutomationId(window))) AutomationProperties.SetAutomationId(window, window.GetType().Name);
			foreach (var item in Entries(window).Where(x => x.Element != null))
			{
				Text text = item.Text;
				DependencyObject element = item.Element;
				// A document-only name stays out of the spoken name. The " • " separator becomes
				// ", " for the automation name.
				if (text.Name != null && !text.DocumentOnly && string.IsNullOrEmpty(AutomationProperties.GetName(element))) AutomationProperties.SetName(element, text.Name.Replace(" • ", ", "));
				if (string.IsNullOrEmpty(AutomationProperties.GetHelpText(element))) AutomationProperties.SetHelpText(element, text.Purpose);
				// Only framework elements get peers; a content element such as a link gets its
				// name and help text alone.
				if (element is FrameworkElement built) UiPeers.Attach(built, text, window.GetType().Name);
			}
		}

		/// <summary>The help line for a window, from the first of the given controls that is described in the catalog; or null when none is.</summary>
		internal static string HelpText(string window, params DependencyObject[] elements)
		{
			foreach (var element in elements)
			{
				var described = Described(window, element, out Text text);
				// The first described element wins, so the order of the arguments is their
				// priority.
				if (described != null) return HelpLine(NameOf(described, text), AutomationProperties.GetHelpText(described));
			}
			return null;
		}

		/// <summary>The nearest of a control and its parents that the catalog describes, tabs and sections aside.</summary>
		internal static DependencyObject Described(string window, DependencyObject element, out Text text)
		{
			for (var shown = element; shown != null; shown = Parent(shown))
			{
				string name = (shown as FrameworkElement)?.Name ?? (shown as FrameworkContentElement)?.Name;
				text = string.IsNullOrEmpty(name) ? null : Find(window, name);
				// A tab or section is passed over so a control without its own entry does not take
				// the whole tab's text; the walk goes on to its parents.
				if (text != null && !text.IsLargePart) return shown;
			}
			text = null;
			return null;
		}

		/// <summary>The name a control is read under: the catalog's, else its automation name, else its peer's.</summary>
		static string NameOf(DependencyObject element, Text text)
		{
			string name = text.Name;
			if (string.IsNullOrEmpty(name)) name = AutomationProperties.GetName(element);
			// The last resort is the name the control's own automation peer gives.
			if (string.IsNullOrEmpty(name) && element is UIElement shown) name = System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(shown)?.GetName();
			return name;
		}

		/// <summary>The help line for one control; without a name it is the description alone.</summary>
		internal static string HelpLine(string name, string purpose)
		{
			// HelpLine("Snooze", "Delays the alarm") gives "SNOOZE • Delays the alarm".
			return string.IsNullOrEmpty(name) ? purpose : name.ToUpperInvariant() + " • " + purpose;
		}

		/// <summary>The next one up - the child of a popup goes to the popup.</summary>
		static DependencyObject Parent(DependencyObject element)
		{
			var shown = element as FrameworkElement;
			// In the visual tree, a popup's child leads to a separate root that ends the walk. Its
			// logical parent, the popup, keeps the walk inside the window.
			if (shown?.Parent is System.Windows.Controls.Primitives.Popup popup) return popup;
			// VisualTreeHelper only takes visuals, so content elements such as links and runs go
			// up the logical tree.
			return element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
		}

		/// <summary>Shows a window's description of the control that the mouse is over and the control that keyboard focus is on, in its help line - the help line's own text when neither is described.</summary>
		internal static void ShowHelp(Window window, FrameworkElement box, TextBlock help)
		{
			string name = window.GetType().Name;
			DependencyObject drawn = null;
			DependencyObject pointed = null;
			// Whatever the help line showed when this was called is shown again whenever nothing
			// under the mouse or focus is described.
			string idle = help.Text;
			void Refresh()
			{
				var focused = Keyboard.FocusedElement as DependencyObject;
				// Focus in any other window is ignored.
				if (focused != null && Window.GetWindow(focused) != window) focused = null;
				string text = HelpText(name, drawn, pointed, focused) ?? idle;
				// The text is assigned only when it changes, so steady mouse movement does not
				// keep resetting it.
				if (help.Text != text) help.Text = text;
			}
			window.PreviewMouseMove += (s, e) =>
			{
				DependencyObject original = e.OriginalSource as DependencyObject;
				// An event from a popup comes from the popup's own presentation source. The hit
				// test runs in that root, in its coordinates.
				UIElement root = original == null ? window : PresentationSource.FromDependencyObject(original)?.RootVisual as UIElement ?? window;
				// the topmost visible part under the pointer
				DependencyObject hit = null;
				// Invisible elements and their children are skipped. The first hit, the topmost,
				// ends the test.
				VisualTreeHelper.HitTest(root,
					delegate (DependencyObject d) { UIElement visual = d as UIElement; return visual != null && !visual.IsVisible ? HitTestFilterBehavior.ContinueSkipSelfAndChildren : HitTestFilterBehavior.Continue; },
					delegate (HitTestResult r) { hit = r.VisualHit; return HitTestResultBehavior.Stop; },
					new PointHitTestParameters(e.GetPosition(root)));
				// the box itself changes nothing
				for (var part = hit; part != null; part = Parent(part))
					if (part == box) return;
				// Both the hit-tested visual and the event's source are kept, since either may be
				// the one the catalogue describes.
				drawn = hit;
				pointed = e.OriginalSource as DependencyObject;
				Refresh();
			};
			window.MouseLeave += (s, e) => { drawn = pointed = null; Refresh(); };
			// Pressing in the box clears the mouse targets, so the focused control's text is
			// shown.
			box.PreviewMouseDown += (s, e) => { drawn = pointed = null; Refresh(); };
			// These handlers also take events already marked handled, so no focus change is
			// missed.
			window.AddHandler(Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler((s, e) => Refresh()), true);
			window.AddHandler(Keyboard.LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler((s, e) => Refresh()), true);
		}

		/// <summary>The keys of the map for a window whose controls the window doesn't have.</summary>
		public static string[] Missing(FrameworkElement window)
		{
			// These are the keys whose control FindName does not find in the window.
			return Entries(window).Where(x => x.Element == null).Select(x => x.Key).ToArray();
		}
	}
}
