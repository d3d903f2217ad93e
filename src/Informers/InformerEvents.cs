namespace Informers
{
	/// <summary>What happened to an informer node's style timeline.</summary>
	public enum InformerNodeEvent
	{
		Started,
		Stopped,
	}

	/// <summary>Whether a node joined or left a layer's active nodes.</summary>
	public enum NodeChangeKind
	{
		Added,
		Removed,
	}

	public delegate void InformerNodeCallback(InformerNode node, InformerNodeEvent e);

	public delegate void NodeChangedHandler(App.Windows.InformerLayer layer, NodeChangeKind kind, InformerNode node);
}
