/*
 * Shows animated text items. InformerLayer is a widget that spawns InformerNode objects, each
 * drawing localized, laid-out text whose offset, scale, rotation and colour are driven by a track
 * of InformerNodeStyle keyframes. CreateNode gives a pooled or new node the layer's font, layout
 * settings and styles, then starts its timeline. The node's Started and Stopped events come back
 * to the layer through its callback, which moves the node into the active list and later into the
 * idle pool for reuse. BeamField, also here, turns an editable local area into a world-space
 * wireframe quad when its dirty bits call for it.
 */
using AnimationTrack = Animation.AnimationTrack;
using Alignment = Core2.Alignment;
using ResourceManager = Resources.ResourceManager;
using System.Collections.Generic;
using Animation;
using App.Drawing;
using App.Widgets;
using Beams;
using Components;
using Core2;
using Data;
using Data2;
using Enumerators;
using Geometry;
using Geometry2;
using Hierarchy;
using Informers;
using Resources;
using Serialization;
using Serialization2;

namespace Informers
{
	public class InformerNode
	{
		protected AnimationTrack Styles;
		protected SequencePlayer Timeline;
		protected Rect2 Bounds;
		protected Vector22 Position;
		protected Vector22 StyleTint;
		protected float StyleScale;
		protected float StyleRotation;
		protected Color2 StyleMode;
		protected FontAsset Font;
		protected string RawText;
		protected string DisplayText;
		protected string LayoutText;
		protected Alignment Alignment;
		protected int Width;
		protected bool Wrapping;
		protected object Tag;
		protected InformerNodeCallback Callback;
		/// <summary>
		/// Set by each setter that changes a text or layout input. UpdateLayout clears it and
		/// rebuilds Glyphs once, so several changes between updates cost one rebuild.
		/// </summary>
		protected bool NeedsRebuild;
		protected Matrix3x3 Transform;
		/// <summary>
		/// Glyphs hold the laid-out text in node space. Sprites are regenerated from them through
		/// Transform on every layout update.
		/// </summary>
		protected ReusableList<ClipRegion> Glyphs;
		protected ReusableList<Geometry2.Quad> Sprites;
		public InformerNode ()
		{
			Styles = new TypedAnimationTrack<InformerNodeStyle> ();
			Timeline = new SequencePlayer ();
			Bounds = Rect2.Empty;
			Position = Vector22.Zero;
			StyleTint = Vector22.Zero;
			StyleScale = 1f;
			RawText = string.Empty;
			DisplayText = string.Empty;
			LayoutText = string.Empty;
			Alignment = Alignment.None;
			Wrapping = true;
			Transform = new Matrix3x3 (true);
			Glyphs = new ReusableList<ClipRegion> ();
			Sprites = new ReusableList<Geometry2.Quad> ();
			// Besides resetting fields, this hooks the timeline events and attaches the style
			// track to this node, so the constructor depends on it.
			InitializeDefaults ();
		}
		public AnimationTrack GetStyles ()
		{
			return Styles;
		}
		public void SetStyles (AnimationTrack a)
		{
			// Copies the given track into this node's own track instead of storing the reference.
			Styles.Copy (a);
		}
		public Rect2 GetBounds ()
		{
			return Bounds;
		}
		public void SetBounds (Rect2 a)
		{
			Bounds = a;
		}
		public Vector22 GetPosition ()
		{
			return Position;
		}
		public void SetPosition (Vector22 a)
		{
			Position = a;
		}
		public FontAsset GetFont ()
		{
			return Font;
		}
		public void SetFont (FontAsset a)
		{
			// Reference comparison, so only a different font object flags a rebuild.
			if ((object)Font != (object)a) {
				Font = a;
				NeedsRebuild = true;
			}
		}
		public string Text
		{
			get{ return DisplayText; }
			set
			{
				// This setter skips localization: the value is shown as given, and RawText is left
				// unchanged.
				if (DisplayText != value) {
					DisplayText = value;
					NeedsRebuild = true;
				}
			}
		}
		public string GetRawText ()
		{
			return RawText;
		}
		public void SetRawText (string a)
		{
			// When the raw text changes, it is localized and a rebuild is flagged. With the same
			// raw text the lookup still runs, so a repeat call after the translation changed picks
			// up the new text, and flags a rebuild only if the result differs.
			if (RawText != a) {
				RawText = a;
				DisplayText = LocalizationCatalog.Instance.GetText (RawText);
				NeedsRebuild = true;
				return;
			}
			string b = LocalizationCatalog.Instance.GetText (RawText);
			if (b != DisplayText) {
				DisplayText = b;
				NeedsRebuild = true;
			}
		}
		public Alignment GetAlignment ()
		{
			return Alignment;
		}
		public void SetAlignment (Alignment a)
		{
			if (Alignment != a) {
				Alignment = a;
				NeedsRebuild = true;
			}
		}
		public int GetWidth ()
		{
			return Width;
		}
		public void SetWidth (int a)
		{
			if (Width != a) {
				Width = a;
				NeedsRebuild = true;
			}
		}
		public bool GetWrapping ()
		{
			return Wrapping;
		}
		public void SetWrapping (bool a)
		{
			if (Wrapping != a) {
				Wrapping = a;
				NeedsRebuild = true;
			}
		}
		public object GetTag ()
		{
			return Tag;
		}
		public void SetTag (object a)
		{
			Tag = a;
		}
		public InformerNodeCallback GetCallback ()
		{
			return Callback;
		}
		public void SetCallback (InformerNodeCallback a)
		{
			Callback = a;
		}
		public void ReleaseResources ()
		{
			// Tag and callback are cleared first, so a node returned to the pool holds no
			// reference to its last owner's handler.
			Tag = null;
			Callback = null;
			Styles.Dispose ();
			Styles.SetParent (null);
			Timeline.ClearState ();
			Glyphs.Dispose ();
			Sprites.Dispose ();
		}
		public void ResetAll ()
		{
			// CreateNode calls this on nodes taken from the idle pool, before configuring them.
			ReleaseResources ();
			InitializeDefaults ();
		}
		public void InitializeDefaults ()
		{
			Bounds = Rect2.Empty;
			Position = Vector22.Zero;
			StyleTint = Vector22.Zero;
			StyleRotation = 0f;
			StyleMode = Color2.White;
			Styles.Clear ();
			Font = null;
			RawText = string.Empty;
			DisplayText = string.Empty;
			LayoutText = string.Empty;
			Alignment = Alignment.None;
			Width = 0;
			Wrapping = true;
			Timeline.Initialize ();
			// The handlers are attached on every call, whether from the constructor or from
			// ResetAll, right after Timeline.Initialize.
			Timeline.Started += new HostEventHandler (OnTimelineStart);
			Timeline.Stopped += new HostEventHandler (OnTimelineEnd);
			Timeline.Changed += new HostEventHandler (OnTimelineUpdate);
			// Re-exposes the track and reattaches it to this node, undoing the Dispose and detach
			// done in ReleaseResources.
			Styles.Expose ();
			Styles.SetParent (this);
			Transform.SetIdentity ();
		}
		public void Advance (float a)
		{
			Timeline.Advance (a);
			// Layout and sprites are refreshed only while the player is playing. Once it stops,
			// the last sprites stay and are drawn unchanged.
			if (Timeline.IsPlay) {
				UpdateLayout (a);
			}
		}
		public void Draw (ShapeRenderer a)
		{
			// Nothing is drawn until UpdateLayout has produced at least one sprite.
			if (Sprites.GetCount () > 0) {
				a.SetFill (BlendState.Normal);
				a.SetStroke (DrawMode.Normal);
				a.DrawList (Sprites);
			}
		}
		public void CopyStyleFrom (Keyframe a)
		{
			// Keyframes of any other type are ignored, and the previous style values stay.
			InformerNodeStyle b = a as InformerNodeStyle;
			if (b != null) {
				StyleTint = b.GetTint ();
				StyleScale = b.GetScale ();
				StyleRotation = b.GetRotation ();
				StyleMode = b.GetMode ();
			}
		}
		public void OnTimelineStart (SequencePlayer a)
		{
			// The callback is how the owning layer learns that playback started or stopped; if no
			// callback is set, the event is dropped.
			if (Callback != null) {
				Callback (this, InformerNodeEvent.Started);
			}
		}
		public void OnTimelineEnd (SequencePlayer a)
		{
			if (Callback != null) {
				Callback (this, InformerNodeEvent.Stopped);
			}
		}
		public void OnTimelineUpdate (SequencePlayer a)
		{
			// On each change of the player, the values of its current key become the node's style,
			// and the next UpdateLayout applies them.
			CopyStyleFrom (a.CurrentKey ());
		}
		public void UpdateLayout (float a)
		{
			// The matrix is rebuilt from identity each time, with steps in the order scale,
			// rotate, translate. The translation is the style offset plus the position: StyleTint
			// (0, -10) with Position (100, 50) gives (100, 40).
			Transform.SetIdentity ();
			// Unit scale and zero rotation are skipped because they would leave the matrix
			// unchanged.
			if (!StyleScale.Equals (1f)) {
				Transform.Scale (StyleScale, StyleScale);
			}
			if (!StyleRotation.Equals (0f)) {
				Transform.Rotate (StyleRotation);
			}
			Transform.Translate (StyleTint + Position);
			// Glyph layout is redone only after a text or layout input changed; otherwise only the
			// transform and colours are reapplied.
			if (NeedsRebuild) {
				NeedsRebuild = false;
				Glyphs.Clear ();
				RebuildGlyphs ();
			}
			Sprites.Clear ();
			TextLayoutEngine.AppendAsBlocks (Sprites, (Matrix2)Transform, Glyphs, false);
			// Sprite g takes glyph g's blend mode multiplied by StyleMode, so the two lists are
			// paired by index.
			for (int b = Sprites.GetCount (), g = 0; g < b; g++) {
				Sprites.GetAt (g).SetStyle (Glyphs.GetAt (g).GetBlendMode () * StyleMode);
			}
		}
		protected void RebuildGlyphs ()
		{
			Stack<string> a = new Stack<string> ();
			// The raw text goes on the stack passed to token expansion, together with the
			// localized text that gets expanded.
			a.Push (RawText);
			LayoutText = LocalizationCatalog.Instance.ExpandTokens (DisplayText, a, (FormatSpec)null);
			// Capacity grows to the display text's length and never shrinks here; empty text
			// leaves it as it is.
			if (!string.IsNullOrEmpty (DisplayText) && DisplayText.Length > Glyphs.GetCapacity ()) {
				Glyphs.SetCapacity (DisplayText.Length);
			}
			// Uses the node's Bounds, font, alignment, width and wrapping, with white as the base
			// colour and top vertical alignment.
			TextLayoutEngine.LayoutRichText (Glyphs, Bounds, LayoutText, Font, Color2.White, Alignment, VerticalAlignment.Top, Width, Wrapping);
		}
		public bool TryApplyStyles ()
		{
			// Returns false without starting anything when there is no track. Otherwise the player
			// plays the track forward, and its start event is what puts the node into the layer's
			// active list.
			if (Styles == null) {
				return false;
			}
			Timeline.Track (Styles);
			Timeline.PlayForward ();
			return true;
		}
	}

	/// <summary>
	/// Keyframe type for InformerNode's track. It has ShapeStyle's tint offset, scale, rotation and
	/// mode but no hidden flag, at attributes 6 to 9.
	/// </summary>
	public class InformerNodeStyle : Keyframe
	{
		private const int TintAttribute = 6;
		private const int ScaleAttribute = 7;
		private const int RotationAttribute = 8;
		private const int ModeAttribute = 9;

		protected Vector22 Tint;
		protected float Scale;
		protected float Rotation;
		protected Color2 Mode;
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable (new string[] {
			db.StringTable.GetString (74694),
			db.StringTable.GetString (74714),
			db.StringTable.GetString (74728),
			db.StringTable.GetString (74742)
		});
		public InformerNodeStyle ()
		{
			Tint = Vector22.Zero;
			Scale = 1f;
			Mode = Color2.White;
		}
		public Vector22 GetTint ()
		{
			return Tint;
		}
		public void SetTint (Vector22 a)
		{
			Tint = a;
		}
		public float GetScale ()
		{
			return Scale;
		}
		public void SetScale (float a)
		{
			Scale = a;
		}
		public float GetRotation ()
		{
			return Rotation;
		}
		public void SetRotation (float a)
		{
			Rotation = a;
		}
		public Color2 GetMode ()
		{
			return Mode;
		}
		public void SetMode (Color2 a)
		{
			Mode = a;
		}
		public override void Expose ()
		{
			base.Expose ();
			Tint = Vector22.Zero;
			Scale = 1f;
			Rotation = 0f;
			Mode = Color2.White;
		}
		public override ICopyable Copy (ICopyable a)
		{
			InformerNodeStyle b = a as InformerNodeStyle;
			if (b != null) {
				Tint = b.Tint;
				Scale = b.Scale;
				Rotation = b.Rotation;
				Mode = b.Mode;
			}
			return base.Copy (a);
		}
		public override ICopyable Clone ()
		{
			return new InformerNodeStyle ().Copy (this);
		}
		public override bool Lerp (Keyframe a, Keyframe b, float g)
		{
			// The base blend runs first, and the result is true whatever the base returned and
			// whatever types were passed.
			base.Lerp (a, b, g);
			InformerNodeStyle o = a as InformerNodeStyle;
			InformerNodeStyle r = b as InformerNodeStyle;
			if (o != null && r != null) {
				// Fields blend only when both ends are InformerNodeStyle; otherwise they keep
				// their previous values.
				Vector22.Lerp (out Tint, ref o.Tint, ref r.Tint, g);
				SetScale (EasingMath.Lerp (o.Scale, r.Scale, g));
				SetRotation (EasingMath.Lerp (o.Rotation, r.Rotation, g));
				Color2.Lerp (out Mode, ref o.Mode, ref r.Mode, g);
			}
			return true;
		}
		public override int GetAttributeIndex (string a)
		{
			int b = attributeNames.IndexOf (a);
			if (b >= 0) {
				return b + 6;
			}
			return base.GetAttributeIndex (a);
		}
		public override string GetAttributeName (int a)
		{
			// Indices 6 to 9 map to name positions 0 to 3; GetAttributeCount returns 10.
			if (a >= 6 && a < 10) {
				return attributeNames.GetName (a - 6);
			}
			return base.GetAttributeName (a);
		}
		public override int GetAttributeCount ()
		{
			return 10;
		}
		public override bool SetAttribute (int a, AttributeReader b)
		{
			switch (a) {
			case TintAttribute:
				Tint = Vector22.Read (b);
				return true;
			case ScaleAttribute:
				Scale = ReaderExtensions.ReadSingle (b);
				return true;
			case RotationAttribute:
				Rotation = ReaderExtensions.ReadSingle (b);
				return true;
			case ModeAttribute:
				Mode = ReaderExtensions.ReadAkvValue (b);
				return true;
			default:
				return base.SetAttribute (a, b);
			}
		}
		public override bool GetAttribute (int a, AttributeWriter b)
		{
			switch (a) {
			case TintAttribute:
				Vector22.Write (b, Tint);
				return true;
			case ScaleAttribute:
				b.Write (Scale);
				return true;
			case RotationAttribute:
				b.Write (Rotation);
				return true;
			case ModeAttribute:
				b.Write (Mode);
				return true;
			default:
				return base.GetAttribute (a, b);
			}
		}
		public override bool IsDefaultAttribute (int a)
		{
			switch (a) {
			case TintAttribute:
				return Tint == Vector22.Zero;
			case ScaleAttribute:
				return Scale.Equals (1f);
			case RotationAttribute:
				return Rotation.Equals (0f);
			case ModeAttribute:
				return Mode == Color2.White;
			default:
				return base.IsDefaultAttribute (a);
			}
		}
	}
}

namespace App.Windows
{
	using Geometry = global::Geometry;
	public class InformerLayer : AnchoredWidget
	{
		private const int StateKeyAttribute = 14;
		private const int FontNameAttribute = 15;
		private const int AlignmentAttribute = 16;
		private const int WidthAttribute = 17;
		private const int WrappingAttribute = 18;

		public const string InformerKey = "informer";
		/// <summary>
		/// ActiveNodes holds nodes whose timeline has started and not yet stopped. IdleNodes holds
		/// stopped nodes waiting for CreateNode to reuse them. A node that is created but not yet
		/// started is in neither list.
		/// </summary>
		protected LinkedList<InformerNode> ActiveNodes;
		protected LinkedList<InformerNode> IdleNodes;
		/// <summary>
		/// Template track copied into each new node. OnStateUpdate loads it from FormatRegistry
		/// under StateKey.
		/// </summary>
		protected AnimationTrack Styles = new TypedAnimationTrack<InformerNodeStyle> ();
		protected string StateKey;
		/// <summary>
		/// Set when StateKey changes. OnStateUpdate clears it and reloads Styles, so several key
		/// changes before one state update cause a single load.
		/// </summary>
		protected bool StateDirty;
		protected string FontName;
		protected FontAsset Font;
		protected Alignment Alignment;
		protected int Width3;
		protected bool Wrapping;
		protected NodeChangedHandler NodeChanged;
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable (new string[] {
			db.StringTable.GetString (74776),
			db.StringTable.GetString (74798),
			db.StringTable.GetString (74810),
			db.StringTable.GetString (74834),
			db.StringTable.GetString (74862)
		});
		public InformerLayer ()
		{
			ActiveNodes = new LinkedList<InformerNode> ();
			IdleNodes = new LinkedList<InformerNode> ();
			StateKey = string.Empty;
			FontName = string.Empty;
			Alignment = Alignment.None;
			Wrapping = true;
		}
		public string GetStateKey ()
		{
			return StateKey;
		}
		public void SetStateKey (string a)
		{
			if (StateKey != a) {
				StateKey = a;
				StateDirty = true;
			}
		}
		public AnimationTrack GetStyles ()
		{
			return Styles;
		}
		public void SetStyles (AnimationTrack a)
		{
			Styles.Copy (a);
		}
		public FontAsset GetFont ()
		{
			return Font;
		}
		public void SetFont (FontAsset a)
		{
			// Sets the font without touching FontName. Copy uses this to take the source's loaded
			// font without loading it again.
			Font = a;
		}
		public string GetFontName ()
		{
			return FontName;
		}
		public void SetFontName (string a)
		{
			// The font is loaded only when the name actually changes.
			if (FontName != a) {
				FontName = a;
				Font = ResourceManager.Instance.LoadSprite (FontName);
			}
		}
		public Alignment GetAlignment ()
		{
			return Alignment;
		}
		public void SetAlignment (Alignment a)
		{
			Alignment = a;
		}
		public int GetWidth ()
		{
			return Width3;
		}
		public void SetWidth (int a)
		{
			Width3 = a;
		}
		public bool GetWrapping ()
		{
			return Wrapping;
		}
		public void SetWrapping (bool a)
		{
			Wrapping = a;
		}
		public int GetNodeCount ()
		{
			return ActiveNodes.Count;
		}
		public NodeChangedHandler GetNodeChanged ()
		{
			return NodeChanged;
		}
		public void SetNodeChanged (NodeChangedHandler a)
		{
			NodeChanged = a;
		}
		public override string GetTypeName ()
		{
			return "GameKit.informer";
		}
		public override void Dispose ()
		{
			base.Dispose ();
			Styles.Dispose ();
			Styles.SetParent (null);
		}
		public override void Expose ()
		{
			base.Expose ();
			Styles.Expose ();
			Styles.SetParent (this);
			StateKey = string.Empty;
			FontName = string.Empty;
			Font = null;
			Alignment = Alignment.None;
			Width3 = 0;
			Wrapping = true;
		}
		public override ICopyable Copy (ICopyable a)
		{
			InformerLayer b = a as InformerLayer;
			if (b != null) {
				Styles.Copy (b.Styles);
				StateKey = b.StateKey;
				FontName = b.GetFontName ();
				SetFont (b.GetFont ());
				Alignment = b.GetAlignment ();
				Width3 = b.GetWidth ();
				Wrapping = b.GetWrapping ();
			}
			return base.Copy (a);
		}
		public override ICopyable Clone ()
		{
			return new InformerLayer ().Copy (this);
		}
		protected override void OnDraw (ShapeRenderer a)
		{
			base.OnDraw (a);
			for (LinkedListNode<InformerNode> b = ActiveNodes.First; b != null; b = b.Next) {
				b.Value.Draw (a);
			}
		}
		protected override void OnUpdate (float a)
		{
			base.OnUpdate (a);
			// The next link is read before Advance, because advancing can stop the node, and the
			// Stopped callback removes it from ActiveNodes, after which its Next is null.
			LinkedListNode<InformerNode> b = ActiveNodes.First;
			while (b != null) {
				InformerNode g = b.Value;
				b = b.Next;
				g.Advance (a);
			}
		}
		protected override void OnStateUpdate ()
		{
			base.OnStateUpdate ();
			if (StateDirty) {
				StateDirty = false;
				FormatRegistry.Load (StateKey, Styles);
			}
		}
		public override int GetAttributeIndex (string a)
		{
			int b = attributeNames.IndexOf (a);
			if (b >= 0) {
				// For example, the second name gives 1 + 14 = 15, which is FontNameAttribute.
				return b + 14;
			}
			return base.GetAttributeIndex (a);
		}
		public override string GetAttributeName (int a)
		{
			// Indices 14 to 18 map to name positions 0 to 4; GetAttributeCount returns 19.
			if (a >= 14 && a < 19) {
				return attributeNames.GetName (a - 14);
			}
			return base.GetAttributeName (a);
		}
		public override int GetAttributeCount ()
		{
			return 19;
		}
		public override bool SetAttribute (int a, AttributeReader b)
		{
			switch (a) {
			case StateKeyAttribute:
				SetStateKey (ReaderExtensions.ReadString (b));
				return true;
			case FontNameAttribute:
				SetFontName (ReaderExtensions.ReadString (b));
				return true;
			case AlignmentAttribute:
				// Stored as an int and cast back, so any int value is accepted.
				Alignment = (Alignment)ReaderExtensions.ReadInt32 (b);
				return true;
			case WidthAttribute:
				Width3 = ReaderExtensions.ReadInt32 (b);
				return true;
			case WrappingAttribute:
				Wrapping = ReaderExtensions.ReadBool (b);
				return true;
			default:
				return base.SetAttribute (a, b);
			}
		}
		public override bool GetAttribute (int a, AttributeWriter b)
		{
			switch (a) {
			case StateKeyAttribute:
				b.Write (StateKey);
				return true;
			case FontNameAttribute:
				b.Write (FontName);
				return true;
			case AlignmentAttribute:
				b.Write ((int)Alignment);
				return true;
			case WidthAttribute:
				b.Write (Width3);
				return true;
			case WrappingAttribute:
				b.Write (Wrapping);
				return true;
			default:
				return base.GetAttribute (a, b);
			}
		}
		public override bool IsDefaultAttribute (int a)
		{
			switch (a) {
			case StateKeyAttribute:
				return string.IsNullOrEmpty (StateKey);
			case FontNameAttribute:
				return FontName == string.Empty;
			case AlignmentAttribute:
				return Alignment == Alignment.None;
			case WidthAttribute:
				return Width3 == 0;
			case WrappingAttribute:
				// Wrapping defaults to true, so only false counts as non-default.
				return Wrapping;
			default:
				return base.IsDefaultAttribute (a);
			}
		}
		protected void OnNodeStateChanged (InformerNode a, InformerNodeEvent b)
		{
			switch (b) {
			case InformerNodeEvent.Started:
				// A started node joins the active list, and subscribers are told it was Added.
				ActiveNodes.AddLast (a);
				if (NodeChanged != null) {
					NodeChanged (this, NodeChangeKind.Added, a);
				}
				break;
			case InformerNodeEvent.Stopped:
				// A stopped node moves from the active list to the idle pool. The layer's handler
				// is removed, so the node's later events no longer reach this layer.
				ActiveNodes.Remove (a);
				IdleNodes.AddLast (a);
				a.SetCallback (a.GetCallback () - new InformerNodeCallback (OnNodeStateChanged));
				if (NodeChanged != null) {
					NodeChanged (this, NodeChangeKind.Removed, a);
				}
				break;
			}
		}
		public InformerNode CreateNode (string a)
		{
			// Null or empty text creates nothing and returns null.
			if (string.IsNullOrEmpty (a)) {
				return null;
			}
			InformerNode b = null;
			// The first idle node is reused and reset before anything is set on it; when the pool
			// is empty, a new node is made.
			if (IdleNodes.Count > 0) {
				b = IdleNodes.First.Value;
				IdleNodes.Remove (b);
				b.ResetAll ();
			} else {
				b = new InformerNode ();
			}
			b.SetStyles (Styles);
			b.SetFont (Font);
			b.SetAlignment (Alignment);
			b.SetWidth (Width3);
			b.SetWrapping (Wrapping);
			// The node sits at the centre of the layer's absolute bounds, and its layout box is
			// centred on that point. For a 200 by 80 layer the box is (-100, -40, 200, 80).
			b.SetPosition ((Vector22)AbsoluteBounds ().GetCenter ());
			b.SetBounds (new Rect2 (-(Width () / 2), -(Height () / 2), Width (), Height ()));
			b.SetRawText (a);
			// The handler is added before playback starts, so start and stop events from playback
			// reach OnNodeStateChanged.
			b.SetCallback (b.GetCallback () + new InformerNodeCallback (OnNodeStateChanged));
			b.TryApplyStyles ();
			// The node is returned whether or not a style track was applied.
			return b;
		}
	}
}

namespace Beams
{
	public class BeamField : SchematicElement, ICornerPoints
	{
		private const int AreaAttribute = 10;

		public const string FieldName = "beam.field";
		/// <summary>
		/// Area is in local space. wireframe is Area transformed by WorldMatrix, and
		/// UpdateWireframe recomputes it.
		/// </summary>
		protected Geometry.Bounds Area;
		protected Geometry.Quad wireframe;
		protected BeamSource FieldParent;
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable (new string[] {
			db.StringTable.GetString (74932)
		});
		public BeamField ()
		{
			Area = Geometry.Bounds.Empty;
			wireframe = Geometry.Quad.Empty;
		}
		public Geometry.Bounds GetArea ()
		{
			return Area;
		}
		public void SetArea (Geometry.Bounds a)
		{
			if (Area != a) {
				Area = a;
				// Bit 256 marks the area as changed. It is part of UpdateWireframe's mask 449, so
				// the wireframe follows at the next state update.
				MarkDirty (256u);
			}
		}
		public Geometry.Quad GetWireframe ()
		{
			return wireframe;
		}
		public override string GetTypeName ()
		{
			return "TorneVex.beam.field";
		}
		public override void Dispose ()
		{
			FieldParent = null;
			base.Dispose ();
		}
		public override void Expose ()
		{
			base.Expose ();
			// Replaces the empty area from the constructor with (-128, -128, 256, 256), which also
			// marks it dirty.
			SetArea (new Geometry.Bounds (-128f, -128f, 256f, 256f));
		}
		public override ICopyable Copy (ICopyable a)
		{
			BeamField b = a as BeamField;
			if (b != null) {
				SetArea (b.Area);
			}
			return base.Copy (a);
		}
		public override ICopyable Clone ()
		{
			return new BeamField ().Copy (this);
		}
		public override void OnAddedToParent ()
		{
			base.OnAddedToParent ();
			// The source is searched for among this element's descendants. If none is found,
			// FieldParent keeps its previous value.
			BeamSource a = this.FindDescendantOfType<BeamSource> ();
			if (a != null) {
				FieldParent = a;
			}
		}
		/// <summary>
		/// Empty, so normal rendering draws nothing; only OnDrawWire draws the outline.
		/// </summary>
		protected override void OnDraw (ShapeRenderer a)
		{
		}
		protected override void OnDrawWire (ShapeRenderer a, Color2 b)
		{
			a.DrawQuadOutline (wireframe, b);
		}
		protected override void OnFixedUpdate (float a)
		{
			base.OnFixedUpdate (a);
		}
		protected override void OnStateUpdate ()
		{
			base.OnStateUpdate ();
			UpdateWireframe ();
		}
		public override int GetAttributeIndex (string a)
		{
			int b = attributeNames.IndexOf (a);
			if (b >= 0) {
				return b + 10;
			}
			return base.GetAttributeIndex (a);
		}
		public override string GetAttributeName (int a)
		{
			if (a >= 10 && a < 11) {
				return attributeNames.GetName (a - 10);
			}
			return base.GetAttributeName (a);
		}
		public override int GetAttributeCount ()
		{
			return 11;
		}
		public override bool SetAttribute (int a, AttributeReader b)
		{
			if (a == AreaAttribute) {
				SetArea (Geometry.Bounds.Read (b));
				return true;
			}
			return base.SetAttribute (a, b);
		}
		public override bool GetAttribute (int a, AttributeWriter b)
		{
			if (a == AreaAttribute) {
				Geometry.Bounds.Write (b, Area);
				return true;
			}
			return base.GetAttribute (a, b);
		}
		public override bool IsDefaultAttribute (int a)
		{
			if (a == AreaAttribute) {
				return Area == Geometry.Bounds.Empty;
			}
			return base.IsDefaultAttribute (a);
		}
		Vector22 ICornerPoints.GetElementAt (int a)
		{
			// The corner index goes straight to Area's indexer; GetCount reports 4 corners.
			return Area[a];
		}
		int ICornerPoints.GetCount ()
		{
			return 4;
		}
		void ICornerPoints.SetElementAt (int a, Vector22 b)
		{
			// Only a changed corner marks dirty, using the same bit as SetArea.
			if (Area[a] != b) {
				Area[a] = b;
				MarkDirty (256u);
			}
		}
		protected void UpdateWireframe ()
		{
			if (IsDirty (449u)) {
				// Runs when any bit in 449 is set, including the area bit 256. The area is
				// transformed into a world-space quad, and Bounds becomes that quad's bounding
				// box.
				Geometry.Bounds.Transform (out wireframe, (Matrix2)WorldMatrix, ref Area);
				Bounds = wireframe.GetBounds ();
			}
		}
		public void NotifyParent ()
		{
			if (FieldParent != null) {
				// Sets bit 4096 on the found source; with no source found, this does nothing.
				FieldParent.MarkDirty (4096u);
			}
		}
	}
}
