/*
 * Represents one keyed step of a dialog that holds Choice items and five attributes: key, enabled
 * flag, tooltip, required flag and command. The key is bound to the owning NodeCollection. SetKey,
 * also reached through IKeyed.Key, renames only when the parent accepts the new key, and then
 * removes and re-adds the node so the collection follows the change. Copy leaves the key alone
 * while a parent is set. Serialization goes through index-based SetAttribute and GetAttribute, and
 * IsDefaultAttribute mirrors the constructor's starting values.
 */
using Containers;
using Serialization;
using Data2;
using db;
using Hierarchy;

namespace App.DialogTree
{
    public class DialogNode : TypedItemCollection<Choice>, IKeyed<string>, IChildNode
    {
        public const string ElementName = "node";
        
        /// <summary>
        /// Set only through Parent, which leaves it null for any parent that is not a
        /// NodeCollection; SetKey and Copy both branch on whether it is null.
        /// </summary>
        protected NodeCollection ParentList;

        protected string NodeKey;
        protected bool IsEnabled;
        protected string Tooltip;
        protected bool IsRequired;
        protected string Command;

        private static readonly AttributeNameTable AttributeNames;

        /// <summary>
        /// Steps start enabled and not required, which IsDefaultAttribute treats as the defaults.
        /// </summary>
        public DialogNode() : base(ElementName)
        {
            NodeKey = string.Empty;
            IsEnabled = true;
            Tooltip = string.Empty;
            Command = string.Empty;
        }

        string IKeyed<string>.Key
        {
            get
            {
                return NodeKey;
            }
            set
            {
                // Assigning through the interface goes through SetKey, so the owning collection's
                // checks and re-adding apply.
                SetKey(value);
            }
        }

        int IKeyed<string>.KeyIndex
        {
            get
            {
                // Zero matches NodeAttribute.Key, the attribute index that holds the key.
                return 0;
            }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool HasKey()
        {
            // Returns false for both a null key and an empty key.
            return !string.IsNullOrEmpty(NodeKey);
        }

        public ICopyable Parent
        {
            get { return ParentList; }
            // Because of the as cast, assigning any other ICopyable type leaves the node without a
            // parent list, and SetKey then treats it as a free-standing node.
            set { ParentList = value as NodeCollection; }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetKey()
        {
            return NodeKey;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetKey(string key)
        {
            // Setting the same key again does nothing; the comparison is ordinal string equality.
            if (NodeKey != key)
            {
                if (null != ParentList)
                {
                    // The rename is refused silently when the key is already used in the
                    // collection or the collection rejects it. For example, in a collection
                    // holding "a" and "b", calling SetKey("b") on node "a" leaves it as "a" with
                    // no error.
                    if (!ParentList.ContainsKey(key) && ParentList.IsValidKey(key))
                    {
                        NodeCollection collection = ParentList;
                        // The old entry is removed before the key changes and the node is added
                        // back afterwards, so the collection finds it under the new key. Changing
                        // NodeKey first would make RemoveKey look for the new key instead of the
                        // old one.
                        collection.RemoveKey(NodeKey);
                        NodeKey = key;
                        collection.Add(this);
                    }
                }
                else
                {
                    // Without a parent any value is taken, including null or an empty string.
                    NodeKey = key;
                }
            }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool GetEnabled()
        {
            return IsEnabled;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetEnabled(bool value)
        {
            IsEnabled = value;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetTooltip()
        {
            return Tooltip;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetTooltip(string value)
        {
            Tooltip = value;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool GetRequired()
        {
            return IsRequired;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetRequired(bool value)
        {
            IsRequired = value;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetCommand()
        {
            return Command;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetCommand(string value)
        {
            Command = value;
        }

        public override string ToString()
        {
            // Tooltip is passed through LocalizationCatalog, so it is used as a lookup key rather
            // than as display text.
            return string.Format(StringTable.pae(73072), NodeKey, LocalizationCatalog.Instance.LookupText(Tooltip));
        }

        public override ICopyable Copy(ICopyable source)
        {
            var other = source as DialogNode;
            if (null != other)
            {
                // While the node sits in a NodeCollection its key is kept, because assigning
                // NodeKey here would bypass the RemoveKey and Add steps that SetKey performs.
                if (null == ParentList)
                    NodeKey = other.NodeKey;
                IsEnabled = other.IsEnabled;
                Tooltip = other.Tooltip;
                IsRequired = other.IsRequired;
                Command = other.Command;
            }
            return base.Copy(source);
        }

        public override ICopyable Clone()
        {
            return new DialogNode().Copy(this);
        }

        public override int GetAttributeIndex(string name)
        {
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
                return index;
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if (index >= 0 && index < 5)
                return AttributeNames.GetName(index);
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 5;
        }

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            #region
            switch ((NodeAttribute)index)
            {
                case NodeAttribute.Key: // 0
                    // The key is assigned directly rather than through SetKey, so reading an
                    // attribute does no parent checks and no re-adding.
                    NodeKey = ReaderExtensions.ReadString(reader);
                    return true;
                case NodeAttribute.Enabled: // 1
                    IsEnabled = ReaderExtensions.ReadBool(reader);
                    return true;
                case NodeAttribute.Tooltip: // 2
                    Tooltip = ReaderExtensions.ReadString(reader);
                    return true;
                case NodeAttribute.Required: // 3
                    IsRequired = ReaderExtensions.ReadBool(reader);
                    return true;
                case NodeAttribute.Command: // 4
                    Command = ReaderExtensions.ReadString(reader);
                    return true;
                default:
                    return base.SetAttribute(index, reader);
            }
            #endregion
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            #region
            switch ((NodeAttribute)index)
            {
                case NodeAttribute.Key: // 0
                    writer.Write(NodeKey);
                    return true;
                case NodeAttribute.Enabled: // 1
                    writer.Write(IsEnabled);
                    return true;
                case NodeAttribute.Tooltip: // 2
                    writer.Write(Tooltip);
                    return true;
                case NodeAttribute.Required: // 3
                    writer.Write(IsRequired);
                    return true;
                case NodeAttribute.Command: // 4
                    writer.Write(Command);
                    return true;
                default:
                    return base.GetAttribute(index, writer);
            }
            #endregion
        }

        public override bool IsDefaultAttribute(int index)
        {
            #region
            switch ((NodeAttribute)index)
            {
                case NodeAttribute.Key: // 0
                    return string.IsNullOrEmpty(NodeKey);
                case NodeAttribute.Enabled: // 1
                    // Defaults follow the constructor: Enabled is default when true and Required
                    // when false, so a new node reports all five of its attributes as default.
                    return IsEnabled;
                case NodeAttribute.Tooltip: // 2
                    return string.IsNullOrEmpty(Tooltip);
                case NodeAttribute.Required: // 3
                    return !IsRequired;
                case NodeAttribute.Command: // 4
                    return string.IsNullOrEmpty(Command);
                default:
                    return base.IsDefaultAttribute(index);
            }
            #endregion
        }

        static DialogNode()
        {
            // The name order must match NodeAttribute indices 0 to 4 as used by the switches: key,
            // enabled, tooltip, required, command.
            AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(73098), StringTable.pae(73110), StringTable.pae(73128), StringTable.pae(73140), StringTable.pae(73168) });
        }
    }
}
