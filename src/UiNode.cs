using System.Runtime.Serialization;

namespace ClockWPF {
/// <summary>One node of the window's control tree, as tools read it: its name,
/// what it is, and what it holds.</summary>
[DataContract]
public class UiNode {

	/// <summary>
	/// Order fixes the member order in the output. EmitDefaultValue false leaves out nulls and a
	/// false Hidden.
	/// </summary>
	[DataMember(Order = 1)]
	public string Name { get; set; }

	[DataMember(Order = 2, EmitDefaultValue = false)]
	public string Description { get; set; }

	[DataMember(Order = 3)]
	public string Role { get; set; }

	/// <summary>The XAML name (x:Name) of a node that is itself named.</summary>
	[DataMember(Order = 4, EmitDefaultValue = false)]
	public string Id { get; set; }

	/// <summary>The slider's bounds.</summary>
	[DataMember(Order = 5, EmitDefaultValue = false)]
	public int? Min { get; set; }

	[DataMember(Order = 6, EmitDefaultValue = false)]
	public int? Max { get; set; }

	/// <summary>Whether the node is hidden.</summary>
	[DataMember(Order = 7, EmitDefaultValue = false)]
	public bool Hidden { get; set; }

	[DataMember(Order = 8, EmitDefaultValue = false)]
	public System.Collections.Generic.List<UiNode> Items { get; set; }

	/// <summary>
	/// The list is made on the first child, so a leaf serialises without Items.
	/// </summary>
	public void Add(UiNode child) {
		(Items ?? (Items = new System.Collections.Generic.List<UiNode>())).Add(child);
	}

	public override string ToString() {
		return Role + " " + Name;
	}
}
}
