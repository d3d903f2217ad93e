/*
 * Describes view files for each platform and language, and draws image frames and text frames.
 * ViewRegistry.Instance holds ViewCollection entries by name. Each collection holds ViewItem
 * entries: FindCurrentView sorts them and returns the file of the first item that fits the running
 * module kind and the catalog language, and the Resolve methods map a file name back to its
 * collection's alias. Frame and StaticFrame store their settings through setters that raise dirty
 * bits. A later state update reads those bits in RefreshItems and ApplyContentState to reload the
 * texture, rebuild and clip its regions, and size the text block. Each class maps attribute names
 * to integer keys through a name table, so values can be read and written by key.
 */
namespace App.Widgets
{
    using Geometry = global::Geometry;
    using lb = FrameAttribute;
    using anh = FrameImageAttribute;
    using kr = ViewCollectionAttribute;
    using kx = ViewItemAttribute;
    using System;
    using jx = Components.PlatformType;
    using ResourceManager = Resources.ResourceManager;
    using Components;
    using Containers;
    using Core;
    using Core2;
    using Data;
    using Data2;
    using Enumerators;
    using global::Geometry;
    using Geometry2;
    using Hierarchy;
    using Resources;
    using Serialization;
    using Serialization2;

    // Collection of views
    public class ViewCollection : TypedItemCollection<ViewItem>, ICopyable, IKeyed<string>, IDisposable, IAttributed
    {
        /// <summary>
        /// Type name that the parameterless constructor passes to the base collection.
        /// </summary>
        public const string ViewName = "view";

        /// <summary>
        /// Collection key, exposed through IKeyed and through the IDName attribute; it is empty
        /// until it is set.
        /// </summary>
        protected string KeyValue;
        /// <summary>
        /// Value returned by ResolveFileAlias and ResolveAlias when a file is found in this
        /// collection; it is read and written as the CurrentView attribute.
        /// </summary>
        protected string Alias;

        /// <summary>
        /// Local attribute names. Position i in this array is the integer key for that name, so the
        /// order must match the keys that SetAttribute and GetAttribute switch on.
        /// </summary>
        private static readonly string[] TypeAttributeSignature;

        public ViewCollection()
            : this(ViewName)
        {
        }

        public ViewCollection(string typeName)
            : base(typeName)
        {
            // Both strings start empty rather than null, and IsDefaultAttribute treats empty as
            // unset.
            KeyValue = string.Empty;
            Alias = string.Empty;
        }


        #region IKeyed<string> Members

        string IKeyed<string>.Key
        {
            get
            {
                return KeyValue;
            }
            set
            {
                KeyValue = value;
            }
        }

        /// <summary>
        /// Reports which attribute key carries the collection key, here IDName.
        /// </summary>
        int IKeyed<string>.KeyIndex
        {
            get
            {
                return (int)kr.IDName;
            }
        }

        #endregion

        public string GetKey()
        {
            return KeyValue;
        }

        public string GetAlias()
        {
            return Alias;
        }

        /// <summary>
        /// Case-sensitive linear search of the local names. A hit returns its array position as the
        /// key, and any other name is resolved by the base class.
        /// </summary>
        public override int GetAttributeIndex(string key)
        {
            for (int i = 0; i < TypeAttributeSignature.Length; ++i)
            {
                if (TypeAttributeSignature[i] == key)
                    return i;
            }
            return base.GetAttributeIndex(key);
        }

        public override string GetAttributeName(int key)
        {
            // Keys from 0 up to kr.Length are looked up in the local table by position; the base
            // class handles all other keys.
            if (key >= 0 && key < (int)kr.Length)
            {
                return TypeAttributeSignature[key];
            }
            return base.GetAttributeName(key);
        }
        public override int GetAttributeCount()
        {
            return (int)kr.Length;
        }

        /// <summary>
        /// Both local attributes are read as strings and stored directly. Other keys are passed on
        /// so that inherited attributes still load.
        /// </summary>
        public override bool SetAttribute(int key, AttributeReader value)
        {
            switch ((kr)key)
            {
                case kr.IDName:
                    KeyValue = ReaderExtensions.ReadString(value);
                    return true;
                case kr.CurrentView:
                    Alias = ReaderExtensions.ReadString(value);
                    return true;

                default:
                    return base.SetAttribute(key, value);
            }
        }

        /// <summary>
        /// Writes the two strings unchanged; other keys go to the base class so that inherited
        /// attributes are written too.
        /// </summary>
        public override bool GetAttribute(int key, AttributeWriter value)
        {
            switch ((kr)key)
            {
                case kr.IDName:
                    value.Write(KeyValue);
                    return true;
                case kr.CurrentView:
                    value.Write(Alias);
                    return true;

                default:
                    return base.GetAttribute(key, value);
            }
        }

        /// <summary>
        /// An attribute counts as default when its string is null or empty.
        /// </summary>
        public override bool IsDefaultAttribute(int key)
        {
            switch ((kr)key)
            {
                case kr.IDName:
                    return string.IsNullOrEmpty(KeyValue);
                case kr.CurrentView:
                    return string.IsNullOrEmpty(Alias);

                default:
                    return base.IsDefaultAttribute(key);
            }
        }

        /// <summary>
        /// Sorts Items in place with ViewItem.Compare, then returns the file name of the first item
        /// that PlatformLanguageFilter accepts, or an empty string when none does. On one platform,
        /// Compare places the item whose language sorts later first. An item tagged "de" therefore
        /// precedes one with an empty language. With catalog language "de" both match, so the "de"
        /// item wins over the empty fallback.
        /// </summary>
        public string FindCurrentView()
        {
            ViewItem resuorceView;
            {
                PlatformLanguageFilter aRuleObject = new PlatformLanguageFilter();
                aRuleObject.aPlatform = ApplicationManager.Instance.GetModuleKind();
                aRuleObject.aLang = LocalizationCatalog.Instance.Language;
                // The sort changes the stored order of Items, not a copy. It has to run before
                // Find, because Find returns the first match.
                Items.Sort();

                resuorceView = Items.Find(aRuleObject.MatchesCurrent);
            }
            if (resuorceView != null)
            {
                return resuorceView.GetFileName();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first item whose file name equals theFileName ignoring case, or null when
        /// none does; a null theFileName matches nothing.
        /// </summary>
        public ViewItem FindByFileName(string theFileName)
        {
            FileNameFilter aRuleObject = new FileNameFilter();
            aRuleObject.theFileName = theFileName;
            return Items.Find(aRuleObject.MatchesFileName);
        }

        static ViewCollection()
        {
            // The order of this table fixes the keys: the first entry gets key 0 and the second
            // gets key 1.
            TypeAttributeSignature = new string[] { db.StringTable.pae(6652), db.StringTable.pae(6666) };
        }

        /// <summary>
        /// Holds the running platform and language so that MatchesCurrent can be passed to
        /// List.Find as a predicate.
        /// </summary>
        private sealed class PlatformLanguageFilter
        {
            public jx aPlatform;
            public string aLang;

            /// <summary>
            /// An item matches when its platform is jx.Any or equals aPlatform, and its language is
            /// empty or equals aLang ignoring case. For example, an item with jx.Any and an empty
            /// language matches every platform and language.
            /// </summary>
            public bool MatchesCurrent(ViewItem theItem)
            {
                return (theItem.GetPlatform() == jx.Any || theItem.GetPlatform() == aPlatform)
                    && (string.IsNullOrEmpty(theItem.Language) || string.Equals(theItem.Language, aLang, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Holds the name being searched for so that MatchesFileName can be passed to List.Find.
        /// </summary>
        private sealed class FileNameFilter
        {
            public string theFileName;

            public bool MatchesFileName(ViewItem anItem)
            {
                return anItem.GetFileName().Equals(theFileName, StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }

    /// <summary>
    /// One view file with the platform and language it applies to. Compare orders these items so
    /// that FindCurrentView can sort a collection of them.
    /// </summary>
    public class ViewItem : TypedObject, IComparable<ViewItem>
    {
        public const string ItemName = "item";

        protected string FileName;
        /// <summary>
        /// The constructor does not set this field, so it holds the enum's default value until the
        /// platform attribute is read.
        /// </summary>
        protected jx Platform;
        protected string LanguageCode;

        /// <summary>
        /// Attribute names whose array positions are the local keys: "file" is 0, "platform" is 1
        /// and "lang" is 2.
        /// </summary>
        protected static readonly string[] attributeNames;

        public ViewItem()
        {
            FileName = string.Empty;
            LanguageCode = string.Empty;
        }

        public string GetFileName()
        {
            return FileName;
        }

        public jx GetPlatform()
        {
            return Platform;
        }

        public string Language
        {
            get
            {
                return LanguageCode;
            }
        }

        public override string GetTypeName()
        {
            return ItemName;
        }

        /// <summary>
        /// When other is a ViewItem, copies the three fields and then lets the base class copy its
        /// own state; any other object gets only the base copy.
        /// </summary>
        public override ICopyable Copy(ICopyable other)
        {
            ViewItem kvView = other as ViewItem;
            if (kvView != null)
            {
                FileName = kvView.FileName;
                Platform = kvView.Platform;
                LanguageCode = kvView.LanguageCode;
            }
            return base.Copy(other);
        }

        public override ICopyable Clone()
        {
            return new ViewItem().Copy(this);
        }

        /// <summary>
        /// Case-sensitive linear search: a name found at position i gets key i, and otherwise the
        /// base class decides.
        /// </summary>
        public override int GetAttributeIndex(string key)
        {
            for (int i = 0; i < attributeNames.Length; ++i)
            {
                if (attributeNames[i] == key)
                    return i;
            }
            return base.GetAttributeIndex(key);
        }

        public override string GetAttributeName(int key)
        {
            if (key >= 0 && key < (int)kx.Length)
            {
                return attributeNames[key];
            }
            return base.GetAttributeName(key);
        }
        public override int GetAttributeCount()
        {
            return (int)kx.Length;
        }

        /// <summary>
        /// The platform attribute arrives as text and ValueKindConverter.ParseKind turns it into
        /// the enum; GetAttribute writes it back with FormatKind.
        /// </summary>
        public override bool SetAttribute(int key, AttributeReader value)
        {
            switch ((kx)key)
            {
                case kx.FileName:
                    FileName = ReaderExtensions.ReadString(value);
                    return true;
                case kx.Platform:
                    Platform = ValueKindConverter.ParseKind(ReaderExtensions.ReadString(value));
                    return true;
                case kx.Language:
                    LanguageCode = ReaderExtensions.ReadString(value);
                    return true;
                default:
                    return base.SetAttribute(key, value);
            }
        }

        /// <summary>
        /// Writes the three fields, with the platform passed through FormatKind so that
        /// SetAttribute can parse it back.
        /// </summary>
        public override bool GetAttribute(int key, AttributeWriter value)
        {
            switch ((kx)key)
            {
                case kx.FileName:
                    value.Write(FileName);
                    return true;
                case kx.Platform:
                    value.Write(ValueKindConverter.FormatKind(Platform));
                    return true;
                case kx.Language:
                    value.Write(LanguageCode);
                    return true;
                default:
                    return base.GetAttribute(key, value);
            }
        }

        /// <summary>
        /// A platform of jx.Any and empty strings count as default.
        /// </summary>
        public override bool IsDefaultAttribute(int key)
        {
            switch ((kx)key)
            {
                case kx.FileName:
                    return string.IsNullOrEmpty(FileName);
                case kx.Platform:
                    return Platform == jx.Any;
                case kx.Language:
                    return string.IsNullOrEmpty(LanguageCode);
                default:
                    return base.IsDefaultAttribute(key);
            }
        }

        /// <summary>
        /// List.Sort in FindCurrentView reaches the ordering through this interface.
        /// </summary>
        int IComparable<ViewItem>.CompareTo(ViewItem other)
        {
            return ViewItem.Compare(this, other);
        }

        /// <summary>
        /// Orders by platform, then by language ignoring case, in descending order. The result is 1
        /// (a sorts after b) when a's platform is lower, or when the platforms are equal and a's
        /// language sorts earlier. Equal platform and language give 0, and a null item sorts before
        /// any item. Example: on one platform, "en" against "fr" gives 1, so "fr" comes first.
        /// </summary>
        public static int Compare(ViewItem a, ViewItem b)
        {
            if (object.ReferenceEquals(a, b))
            {
                return 0;
            }
            if (null == a)
            {
                return -1;
            }
            if (null == b)
            {
                return 1;
            }
            // Equality is checked first with the same case-insensitive rule that MatchesCurrent
            // uses, so items that differ only in the case of the language compare as equal.
            if (a.Platform == b.Platform && string.Equals(a.Language, b.Language, StringComparison.InvariantCultureIgnoreCase))
            {
                return 0;
            }
            if (a.Platform < b.Platform || (a.Platform == b.Platform && string.Compare(a.Language, b.Language, StringComparison.InvariantCultureIgnoreCase) < 0))
            {
                return 1;
            }
            return -1;
        }

        static ViewItem()
        {
            attributeNames = new string[] { "file", "platform", "lang" };
        }
    }

    /// <summary>
    /// Registry of view collections, reached through the static Instance. Collections are found by
    /// name, and a file name can be resolved back to the alias of the collection that holds it.
    /// </summary>
    public class ViewRegistry : EntityGroup
    {
        public const string ViewsName = "views";

        /// <summary>
        /// Child collection of ViewCollection entries keyed by name.
        /// </summary>
        protected EntryCollection<string, ViewCollection> ViewsByName;
        protected EntryCollection<string, ViewCollection> ViewsByKey;
        /// <summary>
        /// The single shared registry, created in the static constructor.
        /// </summary>
        public static readonly ViewRegistry Instance;

        public ViewRegistry()
            : base(ViewsName)
        {
            // The entry collection takes ViewCollection.ViewName as its type name, and Add makes
            // it part of this group.
            ViewsByName = new EntryCollection<string, ViewCollection>(ViewCollection.ViewName);
            Add(ViewsByName);
        }

        public ViewCollection GetView(string id)
        {
            ViewCollection spriteview = null;
            // If the id is not found, null is returned: TryGetItem leaves the out value null.
            ViewsByName.TryGetItem(id, out spriteview);
            return spriteview;
        }

        /// <summary>
        /// Searches the collections in enumeration order and returns the alias of the first one
        /// holding an item whose file name matches ignoring case; that alias may be empty. With no
        /// match the input is returned unchanged. Example: if a collection with alias "menu_main"
        /// holds an item "Menu_PC.xml", passing "menu_pc.xml" returns "menu_main".
        /// </summary>
        public string ResolveFileAlias(string resourceFile)
        {
            foreach (ViewCollection a in ViewsByName)
            {
                ViewItem diskView = a.FindByFileName(resourceFile);
                if (diskView != null)
                {
                    return a.GetAlias();
                }
            }
            return resourceFile;
        }

        /// <summary>
        /// Same lookup as GetView: returns null when no collection has that name.
        /// </summary>
        public ViewCollection LookupView(string id)
        {
            ViewCollection spriteview = null;
            ViewsByName.TryGetItem(id, out spriteview);
            return spriteview;
        }

        /// <summary>
        /// Same search and fallback as ResolveFileAlias.
        /// </summary>
        public string ResolveAlias(string resourceFile)
        {
            foreach (ViewCollection a in ViewsByName)
            {
                ViewItem diskView = a.FindByFileName(resourceFile);
                if (diskView != null)
                {
                    return a.GetAlias();
                }
            }
            return resourceFile;
        }

        public bool IsKnownName(string id)
        {
            return FormatRegistry.Load(id, this);
        }

        public bool IsKnownAlias(string id)
        {
            return FormatRegistry.Save(id, this);
        }

        static ViewRegistry()
        {
            Instance = new ViewRegistry();
        }
    }

    /// <summary>
    /// Widget that draws one cell of a texture as regions that TextLayoutEngine.AddNineSliceMeshes
    /// lays over its bounds. The setters raise separate dirty bits, and RefreshItems turns them
    /// into a reloaded texture, a rebuilt list of local regions, and a shifted and clipped list
    /// that OnDraw renders.
    /// </summary>
    public class Frame : AnchoredWidget
    {
        public const string FrameName = "frame";

        protected String Source;
        /// <summary>
        /// Texture that RefreshItems loads from Source. It is null until then, and stays null when
        /// no resource manager exists.
        /// </summary>
        protected Texture2 Resource;
        /// <summary>
        /// Cell of Resource that is drawn; it is passed to CellBounds.
        /// </summary>
        protected uint Index;
        protected Geometry.Alignment Alignment;
        /// <summary>
        /// Regions in local coordinates, built from the texture cell. OutputItems holds the same
        /// regions moved to the absolute position and clipped, and OnDraw draws only that list.
        /// </summary>
        protected ReusableList<ClipRegion> InputItems;
        protected ReusableList<ClipRegion> OutputItems;

        /// <summary>
        /// Names of the local attributes; the name at position i has key anh.Source + i.
        /// </summary>
        private static readonly AttributeNameTable TypeAttributeSignature;

        public Frame()
        {
            Source = string.Empty;
            Alignment = Geometry.Alignment.Empty;
            // Both region lists start with capacity 9 and are filled by RefreshItems.
            InputItems = new ReusableList<ClipRegion>(9);
            OutputItems = new ReusableList<ClipRegion>(9);
        }

        public string GetSource()
        {
            return Source;
        }

        /// <summary>
        /// Raises dirty bit 32768 only when the name actually changes; RefreshItems checks that bit
        /// before reloading the texture.
        /// </summary>
        public void SetSource(string fileName)
        {
            if (Source != fileName)
            {
                Source = fileName;
                MarkDirty(32768u);
            }
        }

        public Texture2 GetResource()
        {
            return Resource;
        }

        /// <summary>
        /// Compares by reference. A change raises bit 16384, which is part of the mask RefreshItems
        /// uses to rebuild the input regions.
        /// </summary>
        public void SetResource(Texture2 value)
        {
            if (Resource != value)
            {
                Resource = value;
                MarkDirty(16384u);
            }
        }

        public uint GetIndex()
        {
            return Index;
        }

        /// <summary>
        /// A change raises bit 65536, which is part of the masks that rebuild the regions.
        /// </summary>
        public void SetIndex(uint value)
        {
            if (Index != value)
            {
                Index = value;
                MarkDirty(65536u);
            }
        }

        public Geometry.Alignment GetAlignment()
        {
            return Alignment;
        }

        /// <summary>
        /// A change raises bit 131072, which is also part of the masks that rebuild the regions.
        /// </summary>
        public void SetAlignment(Geometry.Alignment value)
        {
            if (Alignment != value)
            {
                Alignment = value;
                MarkDirty(131072u);
            }
        }

        public override string GetTypeName()
        {
            return FrameName;
        }

        /// <summary>
        /// After the base disposal, resets every region in both lists and drops the texture
        /// reference; the lists keep their entries.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            InputItems.ForEach(it => it.Reset());
            OutputItems.ForEach(it => it.Reset());
            Resource = null;
        }

        /// <summary>
        /// Assigns the fields directly, so this reset raises no dirty bits; Resource is left as it
        /// is.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            Source = string.Empty;
            Index = 0u;
            Alignment = (Geometry.Alignment)Geometry.Defaults.Empty;
        }

        /// <summary>
        /// Goes through the setters, so each value that differs raises its dirty bit and the next
        /// state update reloads or rebuilds as needed. The texture reference is shared with the
        /// source frame.
        /// </summary>
        public override ICopyable Copy(ICopyable other)
        {
            Frame aFrame = other as Frame;
            if (aFrame != null)
            {
                SetSource(aFrame.Source);
                SetResource(aFrame.Resource);
                SetIndex(aFrame.Index);
                SetAlignment(aFrame.Alignment);
            }
            return base.Copy(other);
        }

        public override ICopyable Clone()
        {
            return new Frame().Copy(this);
        }

        /// <summary>
        /// Draws nothing until RefreshItems has produced output regions; fill and stroke are set to
        /// their defaults before each draw.
        /// </summary>
        protected override void OnDraw(ShapeRenderer argument)
        {
            if (OutputItems.GetCount() > 0)
            {
                argument.SetFill(BlendState.Default);
                argument.SetStroke(DrawMode.Default);
                argument.DrawList(OutputItems);
            }
        }

        /// <summary>
        /// Runs the base update first, then rebuilds the regions according to the current dirty
        /// bits.
        /// </summary>
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            RefreshItems();
        }

        /// <summary>
        /// UpdateState is called before Resource is read. With a usable image the result is the
        /// size of cell 0, not of the cell chosen by Index; otherwise it is the current placement
        /// size.
        /// </summary>
        public override Size GetPreferredSize()
        {
            UpdateState();
            if (Resource != null && Resource.HasImage())
            {
                return Resource.CellPixelBounds(0u).GetSize();
            }
            return placement2.GetSize();
        }

        public override int GetAttributeIndex(string key)
        {
            // A table hit at position i maps to key anh.Source + i; for example, the second name
            // gives anh.Source + 1.
            int index = TypeAttributeSignature.IndexOf(key);
            if (index >= 0)
            {
                return index + (int)anh.Source;
            }
            return base.GetAttributeIndex(key);
        }

        public override string GetAttributeName(int key)
        {
            // Only keys from anh.Source up to anh.Length belong here, and the offset is subtracted
            // before indexing the table.
            if ((int)anh.Source <= key && key < (int)anh.Length)
            {
                return TypeAttributeSignature.GetName(key - (int)anh.Source);
            }
            return base.GetAttributeName(key);
        }

        public override int GetAttributeCount()
        {
            return (int)anh.Length;
        }

        /// <summary>
        /// Each local attribute goes through its setter, so loading a value also raises the
        /// matching dirty bit.
        /// </summary>
        public override bool SetAttribute(int key, AttributeReader value)
        {
            switch ((anh)key)
            {
                case anh.Source:
                    SetSource(ReaderExtensions.ReadString(value));
                    return true;
                case anh.Index:
                    SetIndex(ReaderExtensions.ReadUInt32(value));
                    return true;
                case anh.Alignment:
                    SetAlignment(Geometry.Alignment.Read(value));
                    return true;
                default:
                    return base.SetAttribute(key, value);
            }
        }

        /// <summary>
        /// Writes the index as an unsigned integer and the alignment through
        /// Geometry.Alignment.Write, the same forms SetAttribute reads.
        /// </summary>
        public override bool GetAttribute(int key, AttributeWriter value)
        {
            switch ((anh)key)
            {
                case anh.Source:
                    value.Write(Source);
                    return true;
                case anh.Index:
                    value.Write(Index);
                    return true;
                case anh.Alignment:
                    Geometry.Alignment.Write(value, Alignment);
                    return true;
                default:
                    return base.GetAttribute(key, value);
            }
        }

        /// <summary>
        /// An empty source, index 0 and an alignment whose IsEmpty holds count as default.
        /// </summary>
        public override bool IsDefaultAttribute(int key)
        {
            switch ((anh)key)
            {
                case anh.Source:
                    return Source == string.Empty;
                case anh.Index:
                    return Index == 0u;
                case anh.Alignment:
                    return Alignment.IsEmpty();
                default:
                    return base.IsDefaultAttribute(key);
            }
        }

        /// <summary>
        /// Turns dirty bits into drawable regions in four steps, each reading what the previous one
        /// wrote, so their order matters. First the texture is reloaded under mask 32770, which
        /// contains SetSource's 32768. Then the input regions are rebuilt under 213248, which is
        /// 131072 + 65536 + 16384 + 256 and so covers SetAlignment, SetIndex and SetResource. Then
        /// the output regions are rebuilt, and last the blend mode is applied.
        /// </summary>
        protected void RefreshItems()
        {
            if (IsDirty(32770u))
            {
                ResourceManager manager = ResourceManager.Instance;
                if (manager != null)
                {
                    // SetResource raises 16384 when the loaded texture differs, and that bit is in
                    // the mask checked next.
                    SetResource(manager.LoadImage(Source));
                }
            }

            if (IsDirty(213248u))
            {
                // The list is cleared before it is rebuilt, so regions never pile up across
                // updates.
                InputItems.Clear();
                // With no image, or one for which HasImage is false, the input list stays empty, so
                // nothing is drawn.
                if (Resource != null && Resource.HasImage())
                {
                    TextLayoutEngine.AddNineSliceMeshes(InputItems, LocalBounds(), (Core2.Element)Resource, Resource.CellBounds(Index), Alignment, wireColor);
                }
            }

            if (IsDirty(216961u))
            {
                // The output is the input regions shifted to AbsolutePosition and clipped to
                // ContentBounds. Its mask, 216961, is 213248 + 2048 + 1024 + 512 + 128 + 1, so it
                // contains every bit of the input mask.
                OutputItems.Clear();
                TextLayoutEngine.AppendShiftedOptional(OutputItems, InputItems, AbsolutePosition(), false);
                TextLayoutEngine.ClipAll(OutputItems, ContentBounds());
            }
            if (IsDirty(216965u))
            {
                // The mask 216965 is the output mask plus bit 4; wireColor is set on each output
                // region.
                OutputItems.ForEach(it => it.SetBlendMode(wireColor));
            }
        }

        static Frame()
        {
            // The order of this table fixes the keys anh.Source, anh.Source + 1 and anh.Source +
            // 2.
            TypeAttributeSignature = new AttributeNameTable(new string[] { db.StringTable.pae(6802), db.StringTable.pae(6816), db.StringTable.pae(6842) });
        }
    }

    /// <summary>
    /// Frame with a rich text block child whose font, format, colour, alignment, padding, line
    /// limit and wrapping are set through this class. Expose adds the block as a child, and
    /// ApplyContentState copies the frame's extent to it.
    /// </summary>
    public class StaticFrame : Frame
    {
        public const string StaticName = "static";

        /// <summary>
        /// Created together with the frame and reused across Expose calls; every text accessor
        /// forwards to it.
        /// </summary>
        protected RichTextBlock Content = new RichTextBlock();

        private static readonly AttributeNameTable TypeAttributeSignature;

        public StaticFrame()
        {
        }

        public FontAsset GetFont()
        {
            return Content.GetFont();
        }

        public void SetFont(FontAsset value)
        {
            Content.SetFont(value);
        }

        /// <summary>
        /// Title, subtitle, border style, margin and spacing are this class's accessors for the
        /// block's font name, text format, document, padding and max lines. The attribute keys
        /// reach the block through them, for example lb.FontFamily through SetTitle and lb.Overflow
        /// through SetMargin.
        /// </summary>
        public string GetTitle()
        {
            return Content.GetFontName();
        }

        public void SetTitle(string value)
        {
            Content.SetFontName(value);
        }

        public string Text
        {
            get
            {
                return Content.Text;
            }
            set
            {
                Content.Text = value;
            }
        }

        public String GetSubtitle()
        {
            return Content.GetTextFormat();
        }

        public void SetSubtitle(String value)
        {
            Content.SetTextFormat(value);
        }

        public FormatSpec GetBorderStyle()
        {
            return Content.GetDocument();
        }

        public void SetBorderStyle(FormatSpec value)
        {
            Content.SetDocument(value);
        }

        public Color2 GetColor()
        {
            return Content.WireColor();
        }

        public void SetColor(Color2 value)
        {
            Content.SetWireColor(value);
        }

        public Core2.Alignment GetHorizontalAlign()
        {
            return Content.GetAlignment();
        }

        public void SetHorizontalAlign(Core2.Alignment value)
        {
            Content.SetAlignment(value);
        }

        public VerticalAlignment GetVerticalAlign()
        {
            return Content.GetVerticalAlignment();
        }

        public void SetVerticalAlign(VerticalAlignment value)
        {
            Content.SetVerticalAlignment(value);
        }

        public Geometry.Defaults GetMargin()
        {
            return Content.GetPadding();
        }

        public void SetMargin(Geometry.Defaults value)
        {
            Content.SetPadding(value);
        }

        public int GetSpacing()
        {
            return Content.GetMaxLines();
        }

        public void SetSpacing(int value)
        {
            Content.SetMaxLines(value);
        }

        public bool GetWrap()
        {
            return Content.GetWrap();
        }

        public void SetWrap(bool value)
        {
            Content.SetWrap(value);
        }

        public TextBlock GetContentObject()
        {
            return Content;
        }

        public override string GetTypeName()
        {
            return StaticName;
        }

        /// <summary>
        /// Resets the block, locks it and sets left and top alignment, which are the values
        /// IsDefaultAttribute treats as default. The Contains check stops repeated Expose calls
        /// from adding the block twice.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            Content.Reset();
            Content.SetLocked(true);
            SetHorizontalAlign(Core2.Alignment.Left);
            SetVerticalAlign(VerticalAlignment.Top);
            if (!children2.Contains(Content))
            {
                AddChild(Content);
            }
        }

        /// <summary>
        /// Copies the text settings through the block's setters before the base copy runs.
        /// </summary>
        public override ICopyable Copy(ICopyable other)
        {
            StaticFrame aStatic = other as StaticFrame;
            if (aStatic != null)
            {
                SetTitle(aStatic.GetTitle());
                SetFont(aStatic.GetFont());
                SetSubtitle(aStatic.GetSubtitle());
                Text = aStatic.Text;
                SetColor(aStatic.GetColor());
                SetHorizontalAlign(aStatic.GetHorizontalAlign());
                SetVerticalAlign(aStatic.GetVerticalAlign());
                SetMargin(aStatic.GetMargin());
                SetSpacing(aStatic.GetSpacing());
                SetWrap(aStatic.GetWrap());
            }
            return base.Copy(other);
        }

        public override ICopyable Clone()
        {
            return new StaticFrame().Copy(this);
        }

        /// <summary>
        /// Takes the larger value on each axis from the frame size and the text size. Example: an
        /// image cell of 32 by 32 and text of 100 by 20 give 100 by 32.
        /// </summary>
        public override Size GetPreferredSize()
        {
            Size aT = base.GetPreferredSize();
            Size bT = Content.GetPreferredSize();
            aT.X = Math.Max(bT.X, aT.X);
            aT.Y = Math.Max(bT.Y, aT.Y);
            return aT;
        }

        /// <summary>
        /// The frame's update runs first, then the extent is pushed to the block.
        /// </summary>
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            ApplyContentState();
        }

        /// <summary>
        /// A local name at position i maps to lb.BeginResource + i. "Pivot", which is not in the
        /// table, is accepted as a second name for the lb.Overflow key.
        /// </summary>
        public override int GetAttributeIndex(string key)
        {
            int index = TypeAttributeSignature.IndexOf(key);
            if (index >= 0)
            {
                return index + (int)lb.BeginResource;
            }
            if (key == "Pivot")
            {
                return (int)lb.Overflow;
            }
            return base.GetAttributeIndex(key);
        }

        public override string GetAttributeName(int key)
        {
            if ((int)lb.BeginResource <= key && key < (int)lb.Length)
            {
                return TypeAttributeSignature.GetName(key - (int)lb.BeginResource);
            }
            return base.GetAttributeName(key);
        }

        public override int GetAttributeCount()
        {
            return (int)lb.Length;
        }

        /// <summary>
        /// The alignments are read as Int32 values and cast to their enums, the colour is read with
        /// ReadAkvValue and the margin with ReadCorners.
        /// </summary>
        public override bool SetAttribute(int key, AttributeReader value)
        {
            switch ((lb)key)
            {
                case lb.FontFamily:
                    SetTitle(ReaderExtensions.ReadString(value));
                    return true;
                case lb.Text:
                    SetSubtitle(ReaderExtensions.ReadString(value));
                    return true;
                case lb.HAlign:
                    SetHorizontalAlign((Core2.Alignment)ReaderExtensions.ReadInt32(value));
                    return true;
                case lb.VAlign:
                    SetVerticalAlign((VerticalAlignment)ReaderExtensions.ReadInt32(value));
                    return true;
                case lb.ColorPixelShader:
                    SetColor(ReaderExtensions.ReadAkvValue(value));
                    return true;
                case lb.Overflow:
                    SetMargin(Geometry.Defaults.ReadCorners(value));
                    return true;
                case lb.MaxLineCount:
                    SetSpacing(ReaderExtensions.ReadInt32(value));
                    return true;
                case lb.LineBreak:
                    SetWrap(ReaderExtensions.ReadBool(value));
                    return true;

                default:
                    return base.SetAttribute(key, value);
            }
        }

        /// <summary>
        /// Writes each value in the form SetAttribute reads back: the alignments as integers and
        /// the margin as corners.
        /// </summary>
        public override bool GetAttribute(int key, AttributeWriter value)
        {
            switch ((lb)key)
            {
                case lb.FontFamily:
                    value.Write(GetTitle());
                    return true;
                case lb.Text:
                    value.Write(GetSubtitle());
                    return true;
                case lb.HAlign:
                    value.Write((int)GetHorizontalAlign());
                    return true;
                case lb.VAlign:
                    value.Write((int)GetVerticalAlign());
                    return true;
                case lb.ColorPixelShader:
                    value.Write(GetColor());
                    return true;
                case lb.Overflow:
                    Geometry.Defaults.WriteCorners(value, GetMargin());
                    return true;
                case lb.MaxLineCount:
                    value.Write(GetSpacing());
                    return true;
                case lb.LineBreak:
                    value.Write(GetWrap());
                    return true;

                default:
                    return base.GetAttribute(key, value);
            }
        }

        /// <summary>
        /// The defaults are an empty font name and format, left and top alignment, white, a zero
        /// margin and 0 max lines. Wrapping counts as default when it is on, so only a disabled
        /// wrap is non-default.
        /// </summary>
        public override bool IsDefaultAttribute(int key)
        {
            switch ((lb)key)
            {
                case lb.FontFamily:
                    return GetTitle() == String.Empty;
                case lb.Text:
                    return GetSubtitle() == String.Empty;
                case lb.HAlign:
                    return GetHorizontalAlign() == Core2.Alignment.Left;
                case lb.VAlign:
                    return GetVerticalAlign() == VerticalAlignment.Top;
                case lb.ColorPixelShader:
                    return GetColor() == Color2.White;
                case lb.Overflow:
                    return GetMargin().IsZero();
                case lb.MaxLineCount:
                    return GetSpacing() == 0;
                case lb.LineBreak:
                    return GetWrap();

                default:
                    return base.IsDefaultAttribute(key);
            }
        }

        /// <summary>
        /// Copies the frame's extent into the block when dirty bit 256 is set; Frame's rebuild
        /// masks also contain that bit.
        /// </summary>
        protected void ApplyContentState()
        {
            if (IsDirty(256u))
            {
                Content.SetExtent(Extent());
            }
        }

        /// <summary>
        /// Forwards the arguments unchanged to the block's SetFormattedText.
        /// </summary>
        public void SendArguments(params object[] theArgs)
        {
            Content.SetFormattedText(theArgs);
        }

        static StaticFrame()
        {
            TypeAttributeSignature = new AttributeNameTable(new string[] { "font-family", "text", "h-align", "v-align", "color-pixel-shader", "overflow", "max-line-count", "line-break" });
        }
    }
}
