using System.Collections.Generic;
using Core2;
using Data2;
using Serialization;

namespace Elements
{
    /// <summary>
    /// Element
    /// </summary>
    public class Element : Containers.EntityGroup, Data2.IUserAttributeHolder
    {
        /// <summary>
        /// Exposed attribute names, with index 0 for Text. GetAttributeCount and GetAttributeName
        /// assume exactly one entry.
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { AttributeIndex.Text.ToString() });
        /// <summary>
        /// Root node of this element.
        /// </summary>
        protected SceneNode rootNode;
        protected Geometry.Size displayMode;
        protected string text;
        protected System.Collections.Generic.Dictionary<string, string> userAttributes;
        /// <summary>
        /// Bit set of pending changes. Flags only accumulate until FlushPending clears them.
        /// </summary>
        protected uint pendingFlags;

        /// <summary>
        ///  Client Data
        /// </summary>
        protected object tag;

        public const string DefaultTypeName = "element";

        public Element() : this(DefaultTypeName)
        {
        }

        /// <summary>
        /// Create Element
        /// </summary>
        public Element(string nodeTypeName)
			: base(nodeTypeName)
        {
            displayMode = Geometry.Size.Zero;
            text = string.Empty;
            userAttributes = new Dictionary<string, string>();

            // expose attributes
            this.Expose();
        }

        /// <summary>
        /// Root node
        /// </summary>
        public SceneNode Root
        {
            get { return this.rootNode; }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Size GetDisplayMode()
        {
            return this.displayMode;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetDisplayMode(Geometry.Size value)
        {
            // Setting an unchanged value adds no pending flag, so no state update is triggered.
            if (this.displayMode == value) return;
            this.displayMode = value;
            this.AddPendingFlags(1);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetText()
        {
            return this.text;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetText(string value)
        {
            // Unlike SetDisplayMode, changing the text adds no pending flag.
            this.text = value;
        }

        /// <summary>
        /// Client Data
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public object GetTag()
        {
            return this.tag;
        }

        /// <summary>
        /// Client Data
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetTag(object value)
        {
            this.tag = value;
        }

        /// <summary>
        /// Expose attributes and methods
        /// </summary>
        public virtual void Expose()
        {
            // Runs from the constructor and from Reset, so subclass overrides run before their own
            // constructors have finished.
            this.SetDisplayMode(Geometry.Size.Zero);
            this.SetText(string.Empty);
        }

        public override void Dispose()
        {
            this.rootNode = null;
            // Base disposal runs after this element's own data is cleared.
            this.userAttributes.Clear();
            this.tag = null;
            base.Dispose();
        }

        public override ICopyable Copy(ICopyable from)
        {
            Element elementFrom = from as Element;
            if (elementFrom != null)
            {
				this.SetDisplayMode(elementFrom.displayMode);
				this.SetText(elementFrom.text);

                // copy the root node and its attributes
                if (this.rootNode != null) this.rootNode.Copy(elementFrom.rootNode);
            }

            return base.Copy(from);
        }

        /// <summary>
        /// Called on draw
        /// </summary>
        protected virtual void OnDraw(ShapeRenderer drawer)
        {
        }

        /// <summary>
        /// Called on fixed update
        /// </summary>
        protected virtual void OnFixedUpdate(float timeStep)
        {
        }

        /// <summary>
        /// Called on update
        /// </summary>
        protected virtual void OnUpdate(float timeDelta)
        {
        }

        /// <summary>
        /// Called when there was a changed in state
        /// </summary>
        protected virtual void OnStateUpdate()
        {
        }

        protected virtual void OnFlushed()
        {
        }

        /// <summary>
        /// The factory that allocates this element's content by type name.
        /// </summary>
        public virtual Components2.RenderHandle GetRenderHandle()
        {
            return Registry.NodeFactory.Instance;
        }

        public virtual Components2.RenderHandle __n356e0e7bbe58dcee242169c5()
        {
            return this.GetRenderHandle();
        }

        /// <summary>
        /// Called before loading
        /// </summary>
        protected virtual void OnLoadStarting(string path)
        {
            // Clears the current tree before the new content is loaded into it.
            if (this.rootNode != null)
                // default reset
                this.rootNode.Reset();
        }

        /// <summary>
        /// Called after loading
        /// </summary>
        protected virtual void OnLoaded(string path)
        {
        }

        /// <summary>
        /// Called before saved.
        /// </summary>
        protected virtual void OnSaveStarting(string path)
        {
        }

        /// <summary>
        /// Called after saved.
        /// </summary>
        protected virtual void OnSaved(string path)
        {
        }

        protected virtual void OnSelfReferenced()
        {
        }

        protected virtual void OnSelfAdded()
        {
        }

        /// <summary>
        /// Callback to load resources.
        /// </summary>
        public virtual bool CanLoadNode(ICopyable from, ICopyable to)
        {
            // Loading into this element itself triggers OnSelfReferenced; loading is still allowed
            // either way.
            if (object.ReferenceEquals(to, this))
            {
                this.OnSelfReferenced();
            }

            return true;
        }

        /// <summary>
        /// Callback to create node
        /// </summary>
        public virtual bool AcceptAnyNode(ICopyable from, ICopyable to)
        {
            return true;
        }

        /// <summary>
        /// Callback to save resources.
        /// </summary>
        public virtual bool CanSaveNode(ICopyable from, ICopyable to)
        {
            if (object.ReferenceEquals(to, this))
            {
                this.OnSelfAdded();
            }

            SceneNode node = to as SceneNode;
            // Locked nodes are skipped when saving.
            if (node != null && node.IsLocked()) return false;

            return true;
        }

        /// <summary>
        /// Load from a file.
        /// </summary>
        public virtual bool Load(string path)
        {
            this.OnLoadStarting(path);
            // On failure OnLoaded is not called, but OnLoadStarting has already reset the root
            // node.
            if (Serialization2.FormatRegistry.Load(path, null, this, new ElementFilter(this.CanLoadNode), new ElementFilter(this.AcceptAnyNode)) == false)
            {
                return(false);
            }

            this.OnLoaded(path);
            return true;
        }

        /// <summary>
        /// Save to a file.
        /// </summary>
        public virtual bool Save(string path)
        {
            this.OnSaveStarting(path);
            if (Serialization2.FormatRegistry.Save(path, null, this, new ElementFilter(this.CanSaveNode)) == false)
            {
                return(false);
            }

            this.OnSaved(path);
            return true;
        }

        /// <summary>
        /// Set attribute
        /// </summary>
        public override bool SetAttribute(string name, AttributeReader arg)
        {
            // find the attribute in the base first
            if (base.SetAttribute(name, arg) == true) return true;

            // otherwise keep it as a user attribute
            string inputValue;
            if (arg.Read(out inputValue) == true)
            {
                this.userAttributes[name] = inputValue;
            }

            return(true);
        }

        /// <summary>
        /// Get attribute
        /// </summary>
        public override bool GetAttribute(string name, AttributeWriter arg)
        {
            // find the attribute in the base first
            if (base.GetAttribute(name, arg) == true) return true;

            // otherwise look it up in the user attributes
            string outputValue;
            if (this.userAttributes.TryGetValue(name, out outputValue) == true)
            {
                arg.Write(outputValue);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get attribute index
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            // exposed attributes
            int thisIndex = attributeNames.IndexOf(name);
            if (thisIndex >= 0) return(thisIndex);
            // "movestate" is an alias that resolves to the Text index.
            if (name == "movestate") return((int)AttributeIndex.Text);

            return(base.GetAttributeIndex(name));
        }

        /// <summary>
        /// Get attribute name
        /// </summary>
        public override string GetAttributeName(int index)
        {
            int arrayCount = 1;
            // Only index 0 is handled here; every other index is passed to the base.
            if (index >= 0 && index < arrayCount) return(attributeNames.GetName(index));
            return(base.GetAttributeName(index));
        }

        /// <summary>
        /// Get attribute count
        /// </summary>
        public override int GetAttributeCount()
        {
            // Counts only this class's own attribute and does not include the base count.
            return(1);
        }

        /// <summary>
        /// Set attribute
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader arg)
        {
            AttributeIndex attrIndex = (AttributeIndex)index;
            if(attrIndex == AttributeIndex.Text)
            {
                // Assigns the field directly, so no pending flag is added.
                text = ReaderExtensions.ReadString(arg);
                return(true);
            }

            return(base.SetAttribute(index, arg));
        }

        /// <summary>
        /// Get attribute
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter arg)
        {
            AttributeIndex attrIndex = (AttributeIndex)index;
            if(attrIndex == AttributeIndex.Text)
            {
                arg.Write(text);
                return(true);
            }
            
            return base.GetAttribute(index, arg);
        }

        /// <summary>
        /// Is this attribute default
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            AttributeIndex attrIndex = (AttributeIndex)index;
            if (attrIndex == AttributeIndex.Text)
            {
                return(string.IsNullOrEmpty(this.text));
            }

            return base.IsDefaultAttribute(index);
        }

        /// <summary>
        /// Reset user data.
        /// </summary>
        public void Reset()
        {
            // Dispose clears user data and the root reference, then Expose restores defaults on
            // the same instance.
            this.Dispose();
            this.Expose();
        }

        /// <summary>
        /// Invalidate this element (will be invalidating child nodes as well)
        /// </summary>
        public void AddPendingFlags(uint invalidFlags)
        {
            this.pendingFlags |= invalidFlags;
        }

        /// <summary>
        /// Invalidate all child nodes
        /// </summary>
        public void InvalidateDescendants(uint invalidFlags)
        {
            if (this.rootNode == null) return;
            // Marks every node in the tree in preorder but leaves this element's own pending flags
            // unchanged.
            this.rootNode.ForEachNodePreorder((SceneNode theNode) =>
            {
                theNode.MarkDirty(invalidFlags);
            });
        }

        /// <summary>
        /// Draw this element
        /// </summary>
        public void Draw(ShapeRenderer drawer)
        {
            // draw this element
            if (this.rootNode != null)
                this.rootNode.DrawTree(drawer);

            // called virtual draw function
            this.OnDraw(drawer);
        }

        /// <summary>
        /// Fixed update this element
        /// </summary>
        public void TickFixedUpdate(float timeStep)
        {
            // virtual
            this.OnFixedUpdate(timeStep);

            // fixed update this element
            if(this.rootNode != null)
                this.rootNode.FixedUpdateTree(timeStep);
        }

        /// <summary>
        /// Update this element
        /// </summary>
        public void TickUpdate(float timeDelta)
        {
            // virtual
            this.OnUpdate(timeDelta);

            // update this element
            if(this.rootNode != null)
                this.rootNode.UpdateTree(timeDelta);
        }

        /// <summary>
        /// Update state
        /// </summary>
        public void Flush()
        {
            // Passing zero runs OnStateUpdate and OnFlushed only if flags were already pending;
            // the node tree state is updated in any case.
            this.FlushPending(0);
        }

        /// <summary>
        /// Update state
        /// </summary>
        public void FlushPending(uint invalidFlags)
        {
            this.pendingFlags |= invalidFlags;

            // virtual
            if(this.pendingFlags != 0) this.OnStateUpdate();

            // update this element
            if(this.rootNode != null)
                this.rootNode.UpdateState();

            // Checked again because OnStateUpdate or the node update may add flags.
            if(this.pendingFlags != 0) this.OnFlushed();

            // reset invalid flags
            this.pendingFlags = 0;
        }

        #region User Data
        public bool TryGetUserAttribute(string name, out string value)
        {
            return (this.userAttributes.TryGetValue(name, out value));
        }

        public void SetUserAttribute(string name, string value)
        {
            // Overwrites any existing value and accepts null.
            this.userAttributes[name] = value;
        }

        public bool RemoveUserAttribute(string name)
        {
            return (this.userAttributes.Remove(name));
        }

        public void RemoveAllUserAttributes()
        {
            this.userAttributes.Clear();
        }

        /// <summary>
        /// Get enumerator to iterate user attributes.
        /// </summary>
        public System.Collections.Generic.IEnumerator<string> GetUserAttributeEnumerator()
        {
            // Modifying the user attributes while this enumerator is in use invalidates it.
            return (this.userAttributes.Keys.GetEnumerator());
        }

        /// <summary>
        /// Get count of attributes.
        /// </summary>
        public int GetUserAttributeCount()
        {
            return (this.userAttributes.Count);
        }
        #endregion // User Data
        /// <summary>
        /// Forwards a resource change to the node tree.
        /// </summary>
        /// <param name="kind">Resource kind</param>
        /// <param name="newName">New name</param>
        /// <param name="oldName">Old name</param>
        public void NotifyChange(Resources.ResourceKind kind, string newName, string oldName)
        {
            if(this.rootNode != null)
                this.rootNode.RenameResource(kind, newName, oldName);
        }

        /// <summary>
        /// Get first child node
        /// </summary>
        public TNode FindNode<TNode>(string theUniqueNodeName) where TNode : SceneNode
        {
            if (this.rootNode == null) return default(TNode);
            // Returns null when there is no root node or no match.
            return (this.rootNode.FindDescendantByName<TNode>(theUniqueNodeName));
        }

        public TNode FindNodeWhere<TNode>(System.Predicate<TNode> thePredicate) where TNode : SceneNode
        {
            if (this.rootNode == null) return default(TNode);
            return (this.rootNode.FindDescendantMatching<TNode>(thePredicate));
        }

        /// <summary>
        /// Get first child node
        /// </summary>
        public TNode FindFirstNode<TNode>() where TNode : SceneNode
        {
            if (this.rootNode == null) return default(TNode);
            return (this.rootNode.FindDescendantOfType<TNode>());
        }

        /// <summary>
        /// Calls the action for each node of the given type.
        /// </summary>
        public void ForEachNode<TNode>(System.Action<TNode> theAction) where TNode : SceneNode
        {
            if (this.rootNode != null)
                this.rootNode.ForEachNodePreorder<TNode>(theAction);
        }
    }
}
