/*
 * Gives elements without standard controls automation peers, keyboard presses and a rounded focus
 * outline. Attach stores a PressAutomationPeer on each element whose entry is pressable, or a
 * PartAutomationPeer on any other element that yields no peer of its own. Both peer types are
 * stored through reflection on non-public framework members. UseKeyboard then finds the press
 * peers again through FromElement, so it only has an effect after Attach has run. A press, whether
 * from automation or from Space and Enter, is replayed as a left mouse down and up on the element.
 * FocusOutline is the visual that the FocusOutline style draws around a focused element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace ClockWPF {
/// <summary>Gives the window's hand-drawn elements automation peers, keyboard
/// access and a focus outline.</summary>
public static class UiPeers {

	/// <summary>
	/// Reads the framework's non-public static holder of each element's automation peer once, when
	/// the type is first used; SetPeer is that holder's SetValue method.
	/// </summary>
	static readonly object PeerField = typeof(UIElement)
		.GetField("AutomationPeerField", BindingFlags.Static | BindingFlags.NonPublic)
		.GetValue(null);
	static readonly MethodInfo SetPeer = PeerField.GetType().GetMethod("SetValue");
	static readonly PropertyInfo HasPeer = typeof(UIElement)
		.GetProperty("HasAutomationPeer", BindingFlags.Instance | BindingFlags.NonPublic);

	/// <summary>
	/// Stores the peer in the element's holder and sets the non-public flag that marks the element
	/// as having a stored peer.
	/// </summary>
	internal static void Own(UIElement element, AutomationPeer peer) {
		SetPeer.Invoke(PeerField, new object[] { element, peer });
		HasPeer.SetValue(element, true);
	}

	/// <summary>
	/// A pressable entry always gets a press peer, replacing whatever the element would make; any
	/// other element gets a part peer only when CreatePeerForElement yields none.
	/// </summary>
	internal static void Attach(FrameworkElement element, UiText.Text text, string window) {
		if (text.IsPressed) {
			Own(element, new PressAutomationPeer(element, text, window));
		} else if (UIElementAutomationPeer.CreatePeerForElement(element) == null) {
			Own(element, new PartAutomationPeer(element, text));
		}
	}

	/// <summary>Makes every pressable element but the grip focusable, with the
	/// focus outline style, and pressable with Space or Enter.</summary>
	internal static void UseKeyboard(Window window) {
		// FindResource throws if no FocusOutline resource is reachable from the window.
		Style style = (Style)window.FindResource("FocusOutline");
		foreach (var entry in UiText.Entries(window)) {
			UiText.Text text = entry.Text;
			DependencyObject element = entry.Element;
			// Grips get no focus or key handling.
			if (text.Role == "Grip") {
				continue;
			}
			FrameworkElement framework = element as FrameworkElement;
			if (framework == null) {
				continue;
			}
			// Skips elements that Attach gave a part peer, or no peer at all.
			PressAutomationPeer peer = UIElementAutomationPeer.FromElement(framework) as PressAutomationPeer;
			if (peer == null) {
				continue;
			}
			framework.Focusable = true;
			framework.FocusVisualStyle = style;
			// The handler presses on Space or Enter; see PressKey.
			framework.KeyDown += peer.PressKey;
		}
	}

	static readonly PropertyInfo AlwaysShowFocusVisual = typeof(KeyboardNavigation)
		.GetProperty("AlwaysShowFocusVisual", BindingFlags.Static | BindingFlags.NonPublic);
	static readonly MethodInfo ShowFocusVisual = typeof(KeyboardNavigation)
		.GetMethod("ShowFocusVisual", BindingFlags.Static | BindingFlags.NonPublic,
			null, Type.EmptyTypes, null);
	/// <summary>
	/// Sets the global AlwaysShowFocusVisual flag only for the duration of the ShowFocusVisual
	/// call, then restores it. For example, if the flag was false and selected is true, the outline
	/// shows this once and the flag is false again afterwards; if the flag was already true,
	/// selected has no effect.
	/// </summary>
	internal static void ShowOutline(bool selected) {
		bool previous = (bool)AlwaysShowFocusVisual.GetValue(null);
		AlwaysShowFocusVisual.SetValue(null, previous || selected);
		ShowFocusVisual.Invoke(null, null);
		AlwaysShowFocusVisual.SetValue(null, previous);
	}

	/// <summary>Whether the element can be pressed now: enabled, hit-test visible
	/// and visible, in a window that is showing and enabled, and not inside a
	/// hidden group.</summary>
	internal static bool IsPressable(FrameworkElement element, string window) {
		// Checks the element itself first, then its window, then its ancestors.
		if (!element.IsEnabled || !element.IsHitTestVisible || element.Visibility != Visibility.Visible) {
			return false;
		}
		Window owner = Window.GetWindow(element);
		if (owner != null && !owner.IsVisible) {
			return false;
		}
		// A disabled window takes no presses.
		HwndSource source = PresentationSource.FromVisual(element) as HwndSource;
		// NativeMethods is used only here, on the element's native window handle.
		if (source != null && !NativeMethods.IsWindowEnabled(source.Handle)) {
			return false;
		}
		// A hidden ancestor blocks presses only if it is named and that name is registered as a
		// Group for this window; other hidden wrappers are ignored.
		for (DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(element); parent != null; parent = System.Windows.Media.VisualTreeHelper.GetParent(parent)) {
			FrameworkElement wrapper = parent as FrameworkElement;
			if (wrapper != null && wrapper.Visibility != Visibility.Visible
					&& !string.IsNullOrEmpty(wrapper.Name)) {
				UiText.Text overlay = UiText.Find(window, wrapper.Name);
				if (overlay != null && overlay.Role == "Group") {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>The text an element shows: its own if it is a text block, else the
	/// named text blocks inside it, or all of them if none is named.</summary>
	internal static string Shown(FrameworkElement element) {
		// Example: a border holding a TextBlock named Label with "Alarm" and an unnamed one with "
		// 7:00 " gives "Alarm". With neither named, it gives "Alarm 7:00". Trimmed empty texts are
		// dropped, so a border holding no text gives "".
		TextBlock block = element as TextBlock;
		if (block != null) {
			return block.Text;
		}
		TextBlock[] texts = Texts(element).ToArray();
		TextBlock[] named = texts.Where(x => !string.IsNullOrEmpty(x.Name)).ToArray();
		return string.Join(" ", (named.Length > 0 ? named : texts)
			.Select(x => x.Text.Trim()).Where(x => x.Length > 0));
	}

	/// <summary>
	/// Depth-first through the logical tree in child order. The walk does not search inside a
	/// TextBlock once it finds one, and OfType skips children that are plain strings.
	/// </summary>
	internal static IEnumerable<TextBlock> Texts(DependencyObject element) {
		foreach (DependencyObject child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>()) {
			TextBlock text = child as TextBlock;
			if (text != null) {
				yield return text;
			} else {
				foreach (TextBlock nested in Texts(child)) {
					yield return nested;
				}
			}
		}
	}
}

/// <summary>The peer for an element that has none of its own: a text it reads out,
/// an area, or a group.</summary>
public sealed class PartAutomationPeer: FrameworkElementAutomationPeer {
	readonly FrameworkElement element;
	readonly UiText.Text text;
	internal PartAutomationPeer(FrameworkElement owner, UiText.Text text): base(owner) {
		element = owner;
		this.text = text;
	}

	bool IsArea {
		get { return text.Role == "Area"; }
	}

	/// <summary>
	/// A reading entry is Text, Area is Pane, and everything else is Group.
	/// </summary>
	protected override AutomationControlType GetAutomationControlTypeCore() {
		if (text.IsReading) {
			return AutomationControlType.Text;
		}
		return IsArea ? AutomationControlType.Pane : AutomationControlType.Group;
	}

	protected override string GetClassNameCore() {
		return Owner.GetType().Name;
	}

	/// <summary>
	/// For reading entries, the name comes from the entry's Read delegate, or from the shown text
	/// when Read is null or returns null.
	/// </summary>
	protected override string GetNameCore() {
		if (!text.IsReading) {
			return base.GetNameCore();
		}
		return text.Read?.Invoke(element) ?? UiPeers.Shown(element);
	}

	// A text that is read out and an area expose no children.
	protected override List<AutomationPeer> GetChildrenCore() {
		return text.IsReading || IsArea ? null : base.GetChildrenCore();
	}
}

/// <summary>The peer for an element pressed with the mouse: a button, check box,
/// choice or grip, which may also show a value.</summary>
public sealed class PressAutomationPeer: FrameworkElementAutomationPeer, IInvokeProvider, IToggleProvider, ISelectionItemProvider, IValueProvider {
	/// <summary>
	/// on and shown keep the last reported state so that Changed can raise events carrying both the
	/// old and the new value.
	/// </summary>
	readonly FrameworkElement element;
	readonly UiText.Text text;
	readonly string window;
	bool on;
	string shown;

	// Backgrounds that mean a button is not on.
	static readonly Lazy<Color[]> OffColors = new Lazy<Color[]>(() =>
		new[] { "Color_Gray", "Color_GrayLight", "Color_White" }
		.Select(x => ((SolidColorBrush)Application.Current.Resources[x]).Color)
		.ToArray());

	/// <summary>
	/// The cached state is captured before any listener is attached, so the first change compares
	/// against the state at construction.
	/// </summary>
	internal PressAutomationPeer(FrameworkElement owner, UiText.Text text, string window): base(owner) {
		this.element = owner;
		this.text = text;
		this.window = window;
		this.on = this.IsOn;
		this.shown = text.ShowsValue ? this.Value : null;
		// The background tells whether the element is on, the text what it shows.
		Border border = owner as Border;
		// Collects one removal per listener; it stays null when nothing is watched.
		Action unwatch = null;
		if (border != null && (text.Role == "CheckBox" || text.Role == "Choice")) {
			DependencyPropertyDescriptor background = DependencyPropertyDescriptor.FromProperty(Border.BackgroundProperty, typeof(Border));
			background.AddValueChanged(owner, Changed);
			unwatch += () => background.RemoveValueChanged(owner, Changed);
		}
		if (text.ShowsValue) {
			DependencyPropertyDescriptor textDescriptor = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
			// Watches the element itself if it is a TextBlock, else each TextBlock found under it
			// at this moment.
			foreach (TextBlock shows in owner is TextBlock ? new[] { (TextBlock)owner } : UiPeers.Texts(owner)) {
				textDescriptor.AddValueChanged(shows, Changed);
				unwatch += () => textDescriptor.RemoveValueChanged(shows, Changed);
			}
		}
		// The descriptors keep each watched element and this peer in a static table until its
		// listener is removed, so the listeners go when the window closes.
		Window shownIn = Window.GetWindow(owner);
		if (shownIn != null && unwatch != null) {
			shownIn.Closed += delegate { unwatch(); };
		}
	}

	/// <summary>
	/// On means a solid background that is not fully transparent and not one of the off colors.
	/// Example: a Color_Gray background is off, and an accent color is on.
	/// </summary>
	bool IsOn {
		get {
			Border border = element as Border;
			SolidColorBrush brush = border == null ? null : border.Background as SolidColorBrush;
			return brush != null && brush.Color.A > 0
				&& !OffColors.Value.Contains(brush.Color);
		}
	}

	/// <summary>
	/// Any watched change recomputes both cached values, and only what really changed is reported.
	/// ToggleState changes go to check boxes, IsSelected changes go to choices, with
	/// ElementSelected raised only when a choice turns on, and Value changes go to any entry that
	/// shows a value.
	/// </summary>
	void Changed(object sender, EventArgs e) {
		bool wasOn = this.on;
		string wasShown = this.shown;
		this.on = this.IsOn;
		this.shown = this.text.ShowsValue ? this.Value : null;
		if (this.on != wasOn && this.text.Role == "CheckBox") {
			this.RaisePropertyChangedEvent(TogglePatternIdentifiers.ToggleStateProperty, State(wasOn), State(this.on));
		}
		if (this.on != wasOn && this.text.Role == "Choice") {
			this.RaisePropertyChangedEvent(SelectionItemPatternIdentifiers.IsSelectedProperty, wasOn, this.on);
			if (this.on) {
				this.RaiseAutomationEvent(AutomationEvents.SelectionItemPatternOnElementSelected);
			}
		}
		if (this.shown != wasShown) {
			this.RaisePropertyChangedEvent(ValuePatternIdentifiers.ValueProperty, wasShown, this.shown);
		}
	}

	static ToggleState State(bool on) {
		return on ? ToggleState.On : ToggleState.Off;
	}

	/// <summary>
	/// Throws ElementNotEnabledException when the element can't be pressed now. A queued press
	/// checks again when it runs, because the element can change in between. With later false, the
	/// click has run by the time Toggle or Select returns.
	/// </summary>
	void Press(bool later) {
		if (!UiPeers.IsPressable(element, window)) {
			throw new ElementNotEnabledException();
		}
		// A later press runs after the automation call has returned.
		if (later) {
			Owner.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => {
				if (UiPeers.IsPressable(element, window)) {
					Click();
				}
			}));
		} else {
			this.Click();
		}
	}

	/// <summary>
	/// Key repeats are ignored, so holding a key presses once; Handled stops the key from routing
	/// further.
	/// </summary>
	internal void PressKey(object sender, KeyEventArgs e) {
		if ((e.Key != Key.Space && e.Key != Key.Return) || e.IsRepeat
			|| !UiPeers.IsPressable(element, window)) {
			return;
		}
		Click();
		e.Handled = true;
	}

	/// <summary>
	/// Replays a mouse click as down then up, each preview first, so handlers of the mouse events
	/// respond as they would to the mouse.
	/// </summary>
	void Click() {
		this.Raise(UIElement.PreviewMouseDownEvent, UIElement.MouseDownEvent);
		this.Raise(UIElement.PreviewMouseUpEvent, UIElement.MouseUpEvent);
	}

	/// <summary>
	/// One args object serves both the preview and the main event, so Handled set in the preview
	/// carries into the main event.
	/// </summary>
	void Raise(RoutedEvent preview, RoutedEvent main) {
		AutomationPressEventArgs args = new AutomationPressEventArgs { RoutedEvent = preview };
		this.Owner.RaiseEvent(args);
		args.RoutedEvent = main;
		this.Owner.RaiseEvent(args);
	}

	protected override AutomationControlType GetAutomationControlTypeCore() {
		switch (text.Role) {
			case "CheckBox": return AutomationControlType.CheckBox;
			case "Choice": return AutomationControlType.RadioButton;
			case "Grip": return AutomationControlType.Thumb;
			// Button is also the type for any other role.
			default: return AutomationControlType.Button;
		}
	}

	protected override string GetClassNameCore() {
		return Owner.GetType().Name;
	}

	protected override string GetNameCore() {
		string name = base.GetNameCore();
		// Falls back to the shown text when nothing else names the element.
		return string.IsNullOrEmpty(name) ? UiPeers.Shown(element) : name;
	}

	protected override bool IsEnabledCore() {
		return UiPeers.IsPressable(element, window);
	}

	// What the element holds is read through its name and value.
	protected override List<AutomationPeer> GetChildrenCore() {
		return null;
	}

	/// <summary>
	/// Each role offers its own pattern, and Value is added for any entry that shows a value, so a
	/// Button that shows a value offers both Invoke and Value.
	/// </summary>
	public override object GetPattern(PatternInterface patternInterface) {
		bool holds = (patternInterface == PatternInterface.Invoke && this.text.Role == "Button")
			|| (patternInterface == PatternInterface.Toggle && this.text.Role == "CheckBox")
			|| (patternInterface == PatternInterface.SelectionItem && this.text.Role == "Choice")
			|| (patternInterface == PatternInterface.Value && this.text.ShowsValue);
		return holds ? this : base.GetPattern(patternInterface);
	}

	public void Invoke() {
		this.Press(true);
	}

	public ToggleState ToggleState {
		get { return State(this.IsOn); }
	}

	public void Toggle() {
		this.Press(false);
	}

	public bool IsSelected {
		get { return this.IsOn; }
	}

	public IRawElementProviderSimple SelectionContainer {
		get { return null; }
	}

	public void Select() {
		// Pressing a choice that is already on is skipped.
		if (!this.IsOn) {
			this.Press(false);
		}
	}

	public void AddToSelection() {
		// Succeeds only as a no-op on a choice that is already selected.
		if (!this.IsOn) {
			throw new InvalidOperationException("One choice is selected at a time.");
		}
	}

	public void RemoveFromSelection() {
		// Succeeds only as a no-op on a choice that is not selected.
		if (this.IsOn) {
			throw new InvalidOperationException("Select another choice instead.");
		}
	}

	public string Value {
		get { return UiPeers.Shown(element); }
	}

	public bool IsReadOnly {
		get { return true; }
	}

	/// <summary>
	/// The Value pattern is read-only; IsReadOnly reports true.
	/// </summary>
	public void SetValue(string value) {
		throw new InvalidOperationException("The value shows on a button: press it, or use the slider or field that sets it.");
	}
}

/// <summary>
/// Left-button args stamped with the current tick count. A handler can test for this type to tell
/// these presses from real mouse input.
/// </summary>
internal sealed class AutomationPressEventArgs: MouseButtonEventArgs {
	internal AutomationPressEventArgs(): base(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) {
	}
}

/// <summary>A focus visual that draws a rounded outline around the adorned
/// control, following the corners of its border.</summary>
public sealed class FocusOutline: FrameworkElement {
	/// <summary>
	/// Plain properties, set where the outline is created.
	/// </summary>
	public Brush Brush { get; set; }
	public double Thickness { get; set; }
	public double Gap { get; set; }

	protected override void OnRender(DrawingContext drawingContext) {
		var run = Line(AdornedControl(), RenderSize, Thickness, Gap);
		drawingContext.DrawGeometry(null, new Pen(Brush, Thickness),
			RoundedRectangle(run.box, run.corners));
	}

	/// <summary>
	/// Returns the element being adorned, or null when no Adorner is above this visual, in which
	/// case the outline has no border to follow.
	/// </summary>
	DependencyObject AdornedControl() {
		for (DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(this); parent != null; parent = System.Windows.Media.VisualTreeHelper.GetParent(parent)) {
			Adorner adorner = parent as Adorner;
			if (adorner != null) {
				return adorner.AdornedElement;
			}
		}
		return null;
	}

	/// <summary>Where the line goes: a gap outside the control, with corners that
	/// follow the radius of the control's border or of the first border in it.</summary>
	internal static (Rect box, CornerRadius corners) Line(DependencyObject control, Size size,
			double thickness, double gap) {
		// Example: size 100x30, thickness 2, gap 1, and a border with radius 4 and left border
		// thickness 2. Then halfBorder is 1 and middle is 2, so the box is (-2,-2,104,34). A
		// corner of 4 becomes 4+1+2=7, and a square corner becomes 2. Only the left border
		// thickness is used.
		Border border = (control as Border) ?? FirstBorder(control);
		CornerRadius radius = border == null ? default(CornerRadius) : border.CornerRadius;
		double halfBorder = border == null ? 0 : border.BorderThickness.Left / 2;
		double middle = gap + thickness / 2;
		Func<double, double> around = value => (value > 0 ? value + halfBorder : 0) + middle;
		return (new Rect(-middle, -middle, size.Width + 2 * middle, size.Height + 2 * middle),
			new CornerRadius(around(radius.TopLeft), around(radius.TopRight),
				around(radius.BottomRight), around(radius.BottomLeft)));
	}

	/// <summary>A rectangle with its own radius at each corner, the radii scaled
	/// down where they would not fit along a side.</summary>
	static Geometry RoundedRectangle(Rect rect, CornerRadius radii) {
		// The largest scale at or below 1 at which the two radii on every side fit along it.
		// Example: a 104x34 box with all radii 20 gives min(104/40, 34/40)=0.85, so each radius
		// becomes 17.
		double scale = Math.Min(1d, Math.Min(
			Math.Min(rect.Width / (radii.TopLeft + radii.TopRight),
				rect.Width / (radii.BottomLeft + radii.BottomRight)),
			Math.Min(rect.Height / (radii.TopLeft + radii.BottomLeft),
				rect.Height / (radii.TopRight + radii.BottomRight))));
		// Each variable holds one corner's scaled radius, going clockwise from top left.
		double top = radii.TopLeft * scale, right = radii.TopRight * scale;
		double bottom = radii.BottomRight * scale, left = radii.BottomLeft * scale;
		StreamGeometry geometry = new StreamGeometry();
		using (StreamGeometryContext context = geometry.Open()) {
			// The figure starts just after the top-left arc, is not filled and is closed, and each
			// arc runs clockwise.
			context.BeginFigure(new Point(rect.Left + top, rect.Top), false, true);
			context.LineTo(new Point(rect.Right - right, rect.Top), true, false);
			context.ArcTo(new Point(rect.Right, rect.Top + right), new Size(right, right),
				0, false, SweepDirection.Clockwise, true, false);
			context.LineTo(new Point(rect.Right, rect.Bottom - bottom), true, false);
			context.ArcTo(new Point(rect.Right - bottom, rect.Bottom), new Size(bottom, bottom),
				0, false, SweepDirection.Clockwise, true, false);
			context.LineTo(new Point(rect.Left + left, rect.Bottom), true, false);
			context.ArcTo(new Point(rect.Left, rect.Bottom - left), new Size(left, left),
				0, false, SweepDirection.Clockwise, true, false);
			context.LineTo(new Point(rect.Left, rect.Top + top), true, false);
			context.ArcTo(new Point(rect.Left + top, rect.Top), new Size(top, top),
				0, false, SweepDirection.Clockwise, true, false);
		}
		// Freezing makes the geometry unmodifiable.
		geometry.Freeze();
		return geometry;
	}

	/// <summary>
	/// Depth-first, preorder through the visual tree; a null element gives null.
	/// </summary>
	static Border FirstBorder(DependencyObject element) {
		int children = element == null ? 0 : System.Windows.Media.VisualTreeHelper.GetChildrenCount(element);
		for (int i = 0; i < children; i++) {
			DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(element, i);
			Border border = (child as Border) ?? FirstBorder(child);
			if (border != null) {
				return border;
			}
		}
		return null;
	}
}

}
