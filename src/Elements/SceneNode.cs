/*
 * A scene tree node that keeps its own children in a linked-list container and walks that tree to
 * draw, update, refresh state, search and pass on resource renames. Expose adds the container to
 * the inherited EntityGroup list, and GetParent reaches a node's owner through a ChildrenContainer
 * held as its Parent. Dirty bits collect through MarkDirty and the Parent setter, and UpdateState
 * consumes them by running the state hooks and then clearing them. Serialization uses three fixed
 * attributes, and any other name is stored as a string user attribute.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Elements
{
	public class SceneNode : Containers.EntityGroup, Data2.ICopyable, Data2.IKeyed<string>, Data2.IUserAttributeHolder, Data2.IAttributed, Components.IResettable, Data2.IChildNode, System.IDisposable
	{
		public const string DefaultName = "entity";
		protected Element module;
		/// <summary>
		/// Pending change bits: MarkDirty ORs bits in, and OnUpdateState clears all of them after
		/// running the state hooks.
		/// </summary>
		protected uint dirtyFlags;
		/// <summary>
		/// Linked-list container of child nodes; GetParent treats a Parent that is a
		/// ChildrenContainer as the link to the owning node.
		/// </summary>
		protected ChildrenContainer children2;
		/// <summary>
		/// String values of attributes outside the fixed table, keyed by attribute name.
		/// </summary>
		protected System.Collections.Generic.Dictionary<string, string> userAttributes;
		protected string key;
		protected Data2.ICopyable parent;
		protected object tag;
		protected bool isLocked;
		protected Core2.Color2 placement;
		/// <summary>
		/// Three names, filled in by the static constructor, that map attribute names to indices 0
		/// to 2.
		/// </summary>
		private static readonly Data2.AttributeNameTable attributeNames;

		public SceneNode() : this(DefaultName)
		{
		}

		public SceneNode(string typeName) : base(typeName)
		{
			// The container is created here but only enters the inherited EntityGroup list when
			// Expose runs.
			this.children2 = new ChildrenContainer();
			this.userAttributes = new System.Collections.Generic.Dictionary<string, string>();
			this.key = string.Empty;
		}

		/// <summary>
		/// The base getter returns false and the setter discards the value; Expose, Copy and
		/// attribute reading all go through this property, so they only take effect where it is
		/// overridden.
		/// </summary>
		public virtual bool Visible
		{
			get
			{
				return false;
			}

			set
			{
			}
		}

		/// <summary>
		/// DrawTree and DrawNode call OnDraw only when this is true, and the base returns false.
		/// </summary>
		public virtual bool WorldVisible
		{
			get
			{
				return false;
			}
		}

		Data2.ICopyable Data2.IChildNode.Parent
		{
			get
			{
				return this.parent;
			}

			set
			{
				// Only a real change of reference sets dirty bit 1, so assigning the same parent
				// again leaves the flags alone.
				if(!object.ReferenceEquals(this.parent, value))
				{
					this.parent = value;
					this.MarkDirty(1u);
				}
			}
		}

		string Data2.IKeyed<string>.Key
		{
			get
			{
				return this.key;
			}

			set
			{
				this.key = value;
			}
		}

		int Data2.IKeyed<string>.KeyIndex
		{
			get
			{
				return 0;
			}
		}

		public Element Module
		{
			get
			{
				return this.module;
			}
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public ChildrenContainer GetChildren()
		{
			return this.children2;
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public string GetKey()
		{
			return this.key;
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public void SetKey(string newKey)
		{
			this.key = newKey;
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public Elements.SceneNode GetParent()
		{
		    ChildrenContainer container;
			// Returns null when the parent is null or is not a ChildrenContainer, such as a node
			// added through EntityGroup.Add to a plain EntityGroup; otherwise returns the
			// container's owning node.
			container = this.parent as ChildrenContainer;
			if(container == null)
			{
				return null;
			}
			return container.GetOwnerNode();
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public System.Collections.Generic.LinkedListNode<Elements.SceneNode> GetFirstChildNode()
		{
			return this.children2.GetFirstNode();
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public System.Collections.Generic.LinkedListNode<Elements.SceneNode> GetLastChildNode()
		{
			return this.children2.GetLastNode();
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public int GetChildCount()
		{
			return this.children2.Count;
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public object GetTag()
		{
			return this.tag;
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public void SetTag(object newTag)
		{
			this.tag = newTag;
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public bool IsLocked()
		{
			return this.isLocked;
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public void SetLocked(bool locked)
		{
			this.isLocked = locked;
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public Core2.Color2 GetPlacement()
		{
			return this.placement;
		}

		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		public void SetPlacement(Core2.Color2 newPlacement)
		{
			this.placement = newPlacement;
		}

		public Elements.SceneNode Root
		{
			get
			{
				Elements.SceneNode node;
				// Climbs through GetParent until it returns null, so a node with no
				// ChildrenContainer parent is its own root.
				for(node = this; node.GetParent() != null; node = node.GetParent())
				{
				}
				return node;
			}
		}

		public override string ToString()
		{
			return this.key;
		}

		public virtual void SetModule(Element newModule)
		{
		    Elements.SceneNode.ModuleAssigner assigner;
		    Elements.SceneNode.ModuleAssigner newAssigner;
			newAssigner = new Elements.SceneNode.ModuleAssigner();
			newAssigner.theModule = newModule;
			assigner = newAssigner;
			// Assigns the module to this node and then, through ModuleAssigner, calls SetModule on
			// each child, so the whole subtree ends up with the same module; null clears it the
			// same way.
			this.module = assigner.theModule;
			this.ForEachChild(new System.Action<Elements.SceneNode>(assigner.ApplyModule));
		}

		public virtual Data2.ICopyable AllocateChild(string typeName)
		{
			return null;
		}

		public virtual string[] GetChildrenTypeNames()
		{
			return null;
		}

		public virtual bool CanContainChildren(string typeName)
		{
			return false;
		}

		public override void Dispose()
		{
			// User attributes and the tag are cleared before the EntityGroup disposal, which
			// unlinks and disposes every entry of the inherited list, including the container once
			// Expose has added it.
			this.userAttributes.Clear();
			this.tag = null;
			base.Dispose();
		}

		public virtual void Reset()
		{
			// Dispose empties the inherited list, so Expose must follow it to put the container
			// back and restore the default key, visibility, lock and placement.
			this.Dispose();
			this.Expose();
		}

		public virtual void Expose()
		{
			// EntityGroup.Add refuses an entry whose type name is already present, so a second
			// Expose without a Dispose in between leaves the container added only once.
			this.Add(this.children2);
			this.key = string.Empty;
			this.Visible = true;
			this.isLocked = false;
			this.placement = Core2.Color2.White;
		}

		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
		    Elements.SceneNode sourceNode;
			sourceNode = source as Elements.SceneNode;
			// Only a SceneNode source contributes key, visibility, lock, user attributes and
			// placement; every source then goes on to EntityGroup.Copy, which updates matching
			// entries of the inherited list.
			if(sourceNode != null)
			{
				this.SetKey(sourceNode.key);
				this.Visible = sourceNode.Visible;
				this.SetLocked(sourceNode.isLocked);
				Data2.AttributeCopier.CopyUserAttributes(sourceNode, this);
				this.SetPlacement(sourceNode.placement);
			}
			return base.Copy(source);
		}

		public virtual void OnAddedToParent()
		{
		    Elements.SceneNode parentNode;
			// GetParent returns null without a ChildrenContainer parent, so this hook must only
			// run while the node sits in one.
			parentNode = this.GetParent();
			// A parent without a module leaves this node's module unchanged.
			if(parentNode.Module != null)
			{
				this.SetModule(parentNode.Module);
			}
		}

		public virtual void OnRemovedFromParent()
		{
			// Clears the module for this node and every descendant.
			this.SetModule(null);
		}

		public virtual void OnChildAdded(Elements.SceneNode child)
		{
		}

		public virtual void OnChildRemoved(Elements.SceneNode child)
		{
		}

		protected virtual void OnDraw(Core2.ShapeRenderer renderer)
		{
		}

		protected virtual void OnDrawWire(Core2.ShapeRenderer renderer, Core2.Color2 color)
		{
		}

		protected virtual void OnFixedUpdate(float deltaTime)
		{
		}

		protected virtual void OnUpdate(float deltaTime)
		{
		}

		protected virtual void OnUpdateState(uint flags)
		{
			// The flags passed in are merged with those already pending; the hooks run only when
			// some bit is set, OnStateUpdate before OnStateUpdated, and all bits are cleared
			// afterwards. For example, pending 1 and flags 2 give 3, both hooks run, and the field
			// ends at 0.
			this.dirtyFlags |= flags;
			if(this.dirtyFlags != 0u)
			{
				this.OnStateUpdate();
				this.OnStateUpdated();
				this.dirtyFlags = 0u;
			}
		}

		protected virtual void OnStateUpdate()
		{
		}

		protected virtual void OnStateUpdated()
		{
		}

		protected virtual void OnResourceRename(Resources.ResourceKind kind, string newName, string oldName)
		{
		}

		public override bool SetAttribute(string name, Serialization.AttributeReader reader)
		{
			if(base.SetAttribute(name, reader))
			{
				return true;
			}
			// Any name the base path does not accept, including every name outside the table, is
			// stored as a user attribute, so this overload always returns true.
			this.userAttributes[name] = Serialization.ReaderExtensions.ReadJoined(reader, ';');
			return true;
		}

		public override bool GetAttribute(string name, Serialization.AttributeWriter writer)
		{
			if(base.GetAttribute(name, writer))
			{
				return true;
			}
		    string value;
			// User attributes are consulted only after the fixed attributes; an unknown name
			// writes nothing and returns false.
			if(this.userAttributes.TryGetValue(name, out value))
			{
				writer.Write(value);
				return true;
			}
			return false;
		}

		public override int GetAttributeIndex(string name)
		{
		    int index;
			// Indices come from the three-entry table, and names not in it fall through to the
			// base, which returns -1.
			index = Elements.SceneNode.attributeNames.IndexOf(name);
			if(index >= 0)
			{
				return index;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			// Only indices 0 to 2 have names here; any other index gets the base result, null.
			if(index >= 0 && index < 3)
			{
				return Elements.SceneNode.attributeNames.GetName(index);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 3;
		}

		public override bool SetAttribute(int index, Serialization.AttributeReader reader)
		{
			// The index is cast to EntityAttribute, and values other than the three handled cases
			// go to the base, which returns false.
			switch((EntityAttribute)index)
			{
				case EntityAttribute.Name:
					this.key = Serialization.ReaderExtensions.ReadString(reader);
					return true;
				case EntityAttribute.Visible:
					this.Visible = Serialization.ReaderExtensions.ReadBool(reader);
					return true;
				case EntityAttribute.Placement:
					this.placement = Serialization.ReaderExtensions.ReadAkvValue(reader);
					return true;
				default:
					return base.SetAttribute(index, reader);
			}
		}

		public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
		{
			switch((EntityAttribute)index)
			{
				case EntityAttribute.Name:
					writer.Write(this.key);
					return true;
				case EntityAttribute.Visible:
					writer.Write(this.Visible);
					return true;
				case EntityAttribute.Placement:
					writer.Write(this.placement);
					return true;
				default:
					return base.GetAttribute(index, writer);
			}
		}

		public override bool IsDefaultAttribute(int index)
		{
			switch((EntityAttribute)index)
			{
				case EntityAttribute.Name:
					return false;
				case EntityAttribute.Visible:
					return this.Visible;
				case EntityAttribute.Placement:
					// Placement counts as default when it equals White, the value Expose assigns.
					return this.placement == Core2.Color2.White;
				default:
					return base.IsDefaultAttribute(index);
			}
		}

		public void MarkDirty(uint flags)
		{
			// Bits only accumulate here; nothing runs until UpdateState consumes them.
			this.dirtyFlags |= flags;
		}

		public void MarkChildrenDirty(uint flags)
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			// Marks direct children only, from last to first; deeper descendants keep their flags.
			node = this.children2.GetLastNode();
			while(node != null)
			{
				node.Value.MarkDirty(flags);
				node = node.Previous;
			}
		}

		public bool IsDirty(uint flags)
		{
			return (this.dirtyFlags & flags) != 0u;
		}

		public void DrawTree(Core2.ShapeRenderer renderer)
		{
			// This node is drawn before its children, which go first to last; WorldVisible only
			// gates OnDraw, so a hidden node still draws its subtree.
			if(this.WorldVisible)
			{
				this.OnDraw(renderer);
			}
		    Elements.SceneNode child;
			child = null;
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
				child = node.Value;
				// The next link is taken before recursing, so the walk can go on even if the child
				// changes its own place in the list while drawing.
				node = node.Next;
				child.DrawTree(renderer);
			}
		}

		/// <summary>
		/// Draws this node alone, as DrawTree does before its children.
		/// </summary>
		public void DrawNode(Core2.ShapeRenderer renderer)
		{
			if(this.WorldVisible)
			{
				this.OnDraw(renderer);
			}
		}

		public void DrawWire(Core2.ShapeRenderer renderer, Core2.Color2 color)
		{
			// The fill is set to BlendState.None before the wire hook runs, and no child is drawn.
			renderer.OnFillChanged(Core2.BlendState.None);
			this.OnDrawWire(renderer, color);
		}

		public void FixedUpdateTree(float deltaTime)
		{
		    Elements.SceneNode child;
			child = null;
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			// Children are updated last to first, each with its whole subtree, and this node's own
			// OnFixedUpdate runs after them.
			node = this.children2.GetLastNode();
			while(node != null)
			{
				child = node.Value;
				node = node.Previous;
				child.FixedUpdateTree(deltaTime);
			}
			this.OnFixedUpdate(deltaTime);
		}

		public void UpdateTree(float deltaTime)
		{
		    Elements.SceneNode child;
			child = null;
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			// Same order as FixedUpdateTree: all children last to first, then this node's
			// OnUpdate.
			node = this.children2.GetLastNode();
			while(node != null)
			{
				child = node.Value;
				node = node.Previous;
				child.UpdateTree(deltaTime);
			}
			this.OnUpdate(deltaTime);
		}

		public void UpdateState()
		{
			this.UpdateState(0u, true);
		}

		public void UpdateState(bool recursive)
		{
			this.UpdateState(0u, recursive);
		}

		public void UpdateState(uint flags, bool recursive)
		{
			// The given flags apply only to this node; children are always called with 0 and
			// recursive true, so a child runs its hooks only if it has pending bits of its own.
			// With flags 2 on a parent and a clean child, only the parent's hooks run.
			this.OnUpdateState(flags);
			if(recursive)
			{
			    Elements.SceneNode child;
				child = null;
			    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
				node = this.children2.GetFirstNode();
				while(node != null)
				{
					child = node.Value;
					node = node.Next;
					child.UpdateState(0u, true);
				}
			}
		}

		public bool TryGetUserAttribute(string name, out string value)
		{
			return this.userAttributes.TryGetValue(name, out value);
		}

		public void SetUserAttribute(string name, string value)
		{
			this.userAttributes[name] = value;
		}

		public bool RemoveUserAttribute(string name)
		{
			return this.userAttributes.Remove(name);
		}

		public void RemoveAllUserAttributes()
		{
			this.userAttributes.Clear();
		}

		public System.Collections.Generic.IEnumerator<string> GetUserAttributeEnumerator()
		{
			return this.userAttributes.Keys.GetEnumerator();
		}

		public int GetUserAttributeCount()
		{
			return this.userAttributes.Count;
		}

		public bool AddChild(Elements.SceneNode child)
		{
			return this.children2.AddLast(child) != null;
		}

		public bool InsertChildBefore(System.Collections.Generic.LinkedListNode<Elements.SceneNode> theBefore, Elements.SceneNode child)
		{
			// A null anchor appends the child; the overload taking a SceneNode anchor reaches this
			// case whenever FindItemNode returns null for it.
			if(theBefore == null)
			{
				return this.AddChild(child);
			}
			return this.children2.AddBefore(theBefore, child) != null;
		}

		public bool InsertChildBefore(Elements.SceneNode before, Elements.SceneNode child)
		{
			return this.InsertChildBefore(this.children2.FindItemNode(before), child);
		}

		public bool InsertChildAfter(System.Collections.Generic.LinkedListNode<Elements.SceneNode> theAfter, Elements.SceneNode child)
		{
			// As with InsertChildBefore, a null anchor appends the child.
			if(theAfter == null)
			{
				return this.AddChild(child);
			}
			return this.children2.AddAfter(theAfter, child) != null;
		}

		public bool InsertChildAfter(Elements.SceneNode after, Elements.SceneNode child)
		{
			return this.InsertChildAfter(this.children2.FindItemNode(after), child);
		}

		public bool RemoveChild(System.Collections.Generic.LinkedListNode<Elements.SceneNode> theNode)
		{
			// A null node, or a node holding no child, is refused without touching the container.
			if(theNode == null || theNode.Value == null)
			{
				return false;
			}
			return this.children2.Remove(theNode);
		}

		public bool RemoveChild(Elements.SceneNode child)
		{
			if(child == null)
			{
				return false;
			}
			return this.children2.Remove(child);
		}

		public Elements.SceneNode RemoveChild(string name)
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
		    Elements.SceneNode.NameFinder finder;
		    Elements.SceneNode.NameFinder newFinder;
			newFinder = new Elements.SceneNode.NameFinder();
			newFinder.theName = name;
			finder = newFinder;
			// Only the first child whose key equals name is removed; the method returns that
			// child, or null when none matches or the removal fails.
			node = this.children2.FindItemNodeWhere(new System.Predicate<Elements.SceneNode>(finder.MatchesName));
			if(node == null)
			{
				return null;
			}
		    Elements.SceneNode child;
			child = node.Value;
			if(!this.RemoveChild(node))
			{
				return null;
			}
			return child;
		}

		public void DisposeChildren()
		{
		    Elements.SceneNode child;
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			// Walks last to first and takes the previous link before the child is removed, so the
			// walk survives the removal; each child is removed before it is disposed.
			node = this.children2.GetLastNode();
			child = null;
			while(node != null)
			{
				child = node.Value;
				node = node.Previous;
				this.RemoveChild(child);
				child.Dispose();
			}
		}

		public System.Collections.Generic.LinkedListNode<Elements.SceneNode> FindChildNode(Elements.SceneNode child)
		{
			return this.children2.FindItemNode(child);
		}

		public TNode FindChild<TNode>(string name) where TNode : Elements.SceneNode
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
			    TNode child;
				child = node.Value as TNode;
				// Direct children only, first to last: returns the first that is a TNode and whose
				// key equals name.
				if(child != default(TNode) && child.GetKey() == name)
				{
					return child;
				}
				node = node.Next;
			}
			return default(TNode);
		}

		public TNode FindChild<TNode>(System.Predicate<TNode> thePredicate) where TNode : Elements.SceneNode
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
			    TNode child;
				child = node.Value as TNode;
				if(child != default(TNode) && thePredicate(child))
				{
			   		return child;
				}
				node = node.Next;
			}
			return default(TNode);
		}

		public TNode FindChild<TNode>() where TNode : Elements.SceneNode
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
			    TNode child;
				child = node.Value as TNode;
				if(child != default(TNode))
				{
			   		return child;
				}
				node = node.Next;
			}
			return default(TNode);
		}

		public TNode FindDescendantByName<TNode>(string name) where TNode : Elements.SceneNode
		{
			// Depth-first preorder search that includes this node. The key test comes before the
			// type test, so a node with a matching key but another type returns null without its
			// children being searched.
			if(this.GetKey() == name)
			{
				return this as TNode;
			}
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
			    TNode found;
				found = node.Value.FindDescendantByName<TNode>(name);
				if(found != default(TNode))
				{
					return found;
				}
				node = node.Next;
			}
			return default(TNode);
		}

		public TNode FindDescendantMatching<TNode>(System.Predicate<TNode> thePredicate) where TNode : Elements.SceneNode
		{
		    TNode found;
			// This node is tested first, then each child's subtree in order, so the first match in
			// preorder wins.
			found = this as TNode;
			if(found != default(TNode) && thePredicate(found))
			{
				return found;
			}
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
				found = node.Value.FindDescendantMatching<TNode>(thePredicate);
				if(found != default(TNode))
				{
					return found;
				}
				node = node.Next;
			}
			return default(TNode);
		}

		public TNode FindDescendantOfType<TNode>() where TNode : Elements.SceneNode
		{
		    TNode found;
			found = this as TNode;
			if(found != default(TNode))
			{
				return found;
			}
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
				found = node.Value.FindDescendantOfType<TNode>();
				if(found != default(TNode))
				{
					return found;
				}
				node = node.Next;
			}
			return default(TNode);
		}

		public TNode FindAncestor<TNode>(System.Predicate<TNode> thePredicate) where TNode : Elements.SceneNode
		{
		    Elements.SceneNode ancestor;
			// Starts at the parent, so this node is never returned, and climbs until GetParent
			// returns null.
			ancestor = this.GetParent();
			while(ancestor != null)
			{
			    TNode found;
				found = ancestor as TNode;
				if(found != default(TNode) && thePredicate(found))
				{
					return found;
				}
				ancestor = ancestor.GetParent();
			}
			return default(TNode);
		}

		public TNode FindAncestor<TNode>() where TNode : Elements.SceneNode
		{
		    Elements.SceneNode ancestor;
			ancestor = this.GetParent();
			while(ancestor != null)
			{
			    TNode found;
				found = ancestor as TNode;
				if(found != default(TNode))
				{
					return found;
				}
				ancestor = ancestor.GetParent();
			}
			return default(TNode);
		}

		public void ForEachNodePreorder(System.Action<Elements.SceneNode> theAction)
		{
			// The action sees this node before its descendants; each next link is read before the
			// call, so an action may unlink the current child without stopping the walk.
			theAction(this);
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
			    Elements.SceneNode child;
				child = node.Value;
				node = node.Next;
				child.ForEachNodePreorder(theAction);
			}
		}

		public void ForEachNodePreorder<TNode>(System.Action<TNode> theAction) where TNode : Elements.SceneNode
		{
		    TNode self;
			self = this as TNode;
			// Nodes that are not TNode are skipped, but their children are still visited.
			if(self != default(TNode))
			{
				theAction(self);
			}
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
			    Elements.SceneNode child;
				child = node.Value;
				node = node.Next;
				child.ForEachNodePreorder<TNode>(theAction);
			}
		}

		public void ForEachNodePostorder(System.Action<Elements.SceneNode> theAction)
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			// Children are taken last to first and each subtree is walked through
			// ForEachNodePreorder; the action then runs on this node last.
			node = this.children2.GetLastNode();
			while(node != null)
			{
			    Elements.SceneNode child;
				child = node.Value;
				node = node.Previous;
				child.ForEachNodePreorder(theAction);
			}
			theAction(this);
		}

		public void ForEachNodePostorder<TNode>(System.Action<TNode> theAction) where TNode : Elements.SceneNode
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetLastNode();
			while(node != null)
			{
			    Elements.SceneNode child;
				child = node.Value;
				node = node.Previous;
				child.ForEachNodePreorder<TNode>(theAction);
			}
		    TNode self;
			self = this as TNode;
			if(self != null)
			{
				theAction(self);
			}
		}

		public void ForEachChild(System.Action<Elements.SceneNode> theAction)
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			// Direct children only, first to last, with the next link read before each call.
			node = this.children2.GetFirstNode();
			while(node != null)
			{
			    Elements.SceneNode child;
				child = node.Value;
				node = node.Next;
				theAction(child);
			}
		}

		public void ForEachChild<TNode>(System.Action<TNode> theAction) where TNode : Elements.SceneNode
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			node = this.children2.GetFirstNode();
			while(node != null)
			{
			    TNode child;
				child = node.Value as TNode;
				node = node.Next;
				if(child != default(TNode))
				{
					theAction(child);
				}
			}
		}

		public void RenameResource(Resources.ResourceKind kind, string newName, string oldName)
		{
		    System.Collections.Generic.LinkedListNode<Elements.SceneNode> node;
			// Every descendant is told of the rename before this node's own OnResourceRename runs,
			// with children taken last to first.
			node = this.children2.GetLastNode();
			while(node != null)
			{
				node.Value.RenameResource(kind, newName, oldName);
				node = node.Previous;
			}
			this.OnResourceRename(kind, newName, oldName);
		}

		static SceneNode()
		{
			// The three table entries take indices 0, 1 and 2 in array order, which
			// GetAttributeIndex and GetAttributeName rely on.
			Elements.SceneNode.attributeNames = new Data2.AttributeNameTable(new string[]{db.StringTable.pae(1382), db.StringTable.pae(1394), db.StringTable.pae(1412)});
		}

		/// <summary>
		/// Carries the module into the per-child callback that SetModule uses.
		/// </summary>
		private sealed class ModuleAssigner
		{
			public Element theModule;

			public ModuleAssigner()
			{
			}

			public void ApplyModule(Elements.SceneNode theNode)
			{
				theNode.SetModule(this.theModule);
			}
		}

		/// <summary>
		/// Carries the searched key into the predicate that RemoveChild by name uses.
		/// </summary>
		private sealed class NameFinder
		{
			public string theName;

			public NameFinder()
			{
			}

			public bool MatchesName(Elements.SceneNode theNode)
			{
				return theNode.GetKey() == this.theName;
			}
		}
	}
}
