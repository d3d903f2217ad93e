/*
 * Draws a quad layer that combines two textures through one CornerQuad: target becomes the
 * renderer's primary and source its secondary. Property setters only store values and set dirty
 * bits, 512 for textures and 1024 for blend and filter. OnStateUpdate then runs
 * ApplyPendingChanges, which pushes each dirty part (shape, tint, textures, offsets) to the
 * renderer. Path setters load images through ResourceManager, so copying, resource renames and
 * reloads all work through the paths. StyleNode keyframes carry the Blend value for animation.
 */
namespace App.Drawing
{
	using global::Animation;
	using Bootstrap;
	using Core2;
	using Data2;
	using db;
	using Elements;
	using global::Geometry;
	using Geometry2;
	using Resources;
	using ResourceManager = Resources.ResourceManager;
	using Element = Core2.Element;
	using Serialization;

	/// <summary>
	/// 2枚のテクスチャを合成して描画する矩形レイヤークラス。
	/// </summary>
	public class StreamNode : Quad, IClothAnchor
	{
		/// <summary>
		/// XMLのタグ。
		/// </summary>
		public const string StreamTypeName = "stream";

		/// <summary>
		/// ソースのテクスチャ。
		/// </summary>
		protected Texture2 source;

		/// <summary>
		/// ソースのリソース名。
		/// </summary>
		protected string sourcePath = string.Empty;

		/// <summary>
		/// ターゲットのテクスチャ。
		/// </summary>
		protected Texture2 target;

		/// <summary>
		/// ターゲットのリソース名。
		/// </summary>
		protected string targetPath = string.Empty;

		/// <summary>
		/// Top-left corner of the texture access rectangle built in ApplyPendingChanges.
		/// </summary>
		protected Vector22 blend = default(Vector22);

		/// <summary>
		/// Width and height of that rectangle.
		/// </summary>
		protected Size2 filter = default(Size2);

		/// <summary>
		/// The one renderer drawn by OnDraw and disposed with the node.
		/// </summary>
		protected CornerQuad renderer = new CornerQuad();

		/// <summary>
		/// 属性リスト。
		/// </summary>
		private static readonly AttributeNameTable attributeNames;

		/// <summary>
		/// インスタンスの初期化を行う。
		/// </summary>
		public StreamNode()
		{
			Bootstrap.Ensure();

		}

		/// <summary>
		/// ソースのリソース名。
		/// </summary>
		public string SourcePath
		{
			get
			{
				return sourcePath;
			}

			set
			{
				// Equal values are ignored, so reassigning the same path does not reload;
				// ApplyPendingChanges clears the field first to force a reload.
				if (sourcePath != value)
				{
					sourcePath = value;
					source = ResourceManager.Instance.LoadImage(sourcePath);
					MarkDirty(512u);
				}
			}
		}

		/// <summary>
		/// ターゲットのリソース名。
		/// </summary>
		public string TargetPath
		{
			get
			{
				return targetPath;
			}

			set
			{
				if (targetPath != value)
				{
					targetPath = value;
					target = ResourceManager.Instance.LoadImage(targetPath);
					MarkDirty(512u);
				}
			}
		}

		public Texture2 Source
		{
			get
			{
				return source;
			}

			set
			{
				// Assigning a texture directly leaves the path unchanged, and Copy below carries
				// paths, not textures.
				if (source != value)
				{
					source = value;
					MarkDirty(512u);
				}
			}
		}

		public Texture2 Target
		{
			get
			{
				return target;
			}

			set
			{
				if (target != value)
				{
					target = value;
					MarkDirty(512u);
				}
			}
		}

		public Vector22 Blend
		{
			get
			{
				return blend;
			}

			set
			{
				if (blend != value)
				{
					blend = value;
					MarkDirty(1024u);
				}
			}
		}

		public Size2 Filter
		{
			get
			{
				return filter;
			}

			set
			{
				if (filter != value)
				{
					filter = value;
					MarkDirty(1024u);
				}
			}
		}

		public override string GetTypeName()
		{
			return StringTable.GetString(46088);
		}

		/// <summary>
		/// 状態を破棄する。
		/// </summary>
		public override void Dispose()
		{
			source = null;
			target = null;

			renderer.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// 状態を初期化する。
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			renderer.ResetCorners();

			// Set through the properties, so non-empty paths are replaced and the dirty bits are
			// set; Filter resets to one.
			SourcePath = string.Empty;
			TargetPath = string.Empty;
			Blend = Vector22.Zero;
			Filter = Size2.One;
		}

		public override ICopyable Copy(ICopyable a)
		{
			StreamNode stream = a as StreamNode;

			if (stream != null)
			{
				// Paths go through the setters, so the copy loads its own textures before the base
				// copy runs.
				Blend = stream.Blend;
				Filter = stream.Filter;
				TargetPath = stream.TargetPath;
				SourcePath = stream.SourcePath;
			}

			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			StreamNode holder = new StreamNode();

			return holder.Copy(this);
		}

		public override AnimationTrack CreateState()
		{
			return new TypedAnimationTrack<StyleNode>();
		}

		public override void ApplyState(Keyframe target)
		{
			// Only StyleNode keyframes carry Blend; other keyframe types go to the base unchanged.
			StyleNode state = target as StyleNode;

			if (state != null)
			{
				Blend = state.Style;
			}

			base.ApplyState(target);
		}

		public override void WriteState(Keyframe target)
		{
			StyleNode state = target as StyleNode;

			if (state != null)
			{
				state.Style = blend;
			}

			base.WriteState(target);
		}

		protected override void OnDraw(ShapeRenderer drawer)
		{
			// Nothing is drawn until at least one texture is present.
			if (target != null || source != null)
			{
				drawer.SetFill(Layer);
				drawer.SetStroke(DrawMode.Masked);
				drawer.DrawItem(renderer);
			}
		}

		/// <summary>
		/// stateの更新関数
		/// </summary>
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();

			ApplyPendingChanges();
		}

		public override int GetAttributeIndex(string name)
		{
			int index = attributeNames.IndexOf(name);

			// jump offsetを求める
			if (index >= 0)
			{
				// Names map to 9, 10 and 11 after the base indices, so the third name gives 11.
				return (index + 9);
			}

			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			if (index >= 9 && index < 12)
			{
				return attributeNames.GetName(index - 9);
			}

			return base.GetAttributeName(index);
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			switch ((StreamAttribute)index)
			{
				case StreamAttribute.Target:
					// Read through the setter so the image is loaded and marked dirty.
					TargetPath = ReaderExtensions.ReadString(reader);
					return true;

				case StreamAttribute.Source:
					SourcePath = ReaderExtensions.ReadString(reader);
					return true;

				case StreamAttribute.Filter:
					filter = Size2.ReadCoords(reader);
					return true;

				default:
					return base.SetAttribute(index, reader);
			}
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			switch ((StreamAttribute)index)
			{
				case StreamAttribute.Target:
					writer.Write(targetPath);
					return true;

				case StreamAttribute.Source:
					writer.Write(sourcePath);
					return true;

				case StreamAttribute.Filter:
					Size2.WriteCoords(writer, filter);
					return true;

				default:
					return base.GetAttribute(index, writer);
			}
		}

		public override bool IsDefaultAttribute(int index)
		{
			switch ((StreamAttribute)index)
			{
				case StreamAttribute.Target:
					// An empty path is the default.
					return targetPath == string.Empty;

				case StreamAttribute.Source:
					return sourcePath == string.Empty;

				case StreamAttribute.Filter:
					return filter == Size2.Zero;

				default:
					return base.IsDefaultAttribute(index);
			}
		}

		public override int GetAttributeCount()
		{
			return 12;
		}

		protected override void OnResourceRename(ResourceKind resourceKind, string newName, string oldName)
		{
			base.OnResourceRename(resourceKind, newName, oldName);

			// Only image renames matter. Both paths are checked because source and target may name
			// the same image.
			if (resourceKind != ResourceKind.Image)
			{
				return;
			}

			if (targetPath == oldName)
			{
				TargetPath = newName;
			}

			if (sourcePath == oldName)
			{
				SourcePath = newName;
			}
		}

		Size2 IClothAnchor.GetSize()
		{
			return Module.GetDisplayMode();
		}

		/// <summary>
		/// レイヤの矩形を設定する。
		/// </summary>
		void IClothAnchor.SetSize(Size2 size)
		{
			SetShape(new global::Geometry.Quad(size.GetX(), size.GetY()));
		}

		/// <summary>
		/// レイヤの矩形を取得する。
		/// </summary>
		Size2 IClothAnchor.GetNaturalSize()
		{
			// The natural size is the source's first mip level, or the display mode size when
			// there is no source.
			if (source == null)
			{
				return Module.GetDisplayMode();
			}

			return (Size2)source.GetMipLevel(0).GetSize();
		}

		protected void ApplyPendingChanges()
		{
			// Each non-empty path is cleared and then reassigned through its setter, which makes
			// ResourceManager load the image again. The setter also sets the texture bit, so the
			// block below applies the new texture in this same call.
			if (IsDirty(2u))
			{
				if (!string.IsNullOrEmpty(targetPath))
				{
					string path = targetPath;
					targetPath = string.Empty;
					TargetPath = path;
				}

				if (!string.IsNullOrEmpty(sourcePath))
				{
					string path = sourcePath;
					sourcePath = string.Empty;
					SourcePath = path;
				}
			}

			if (IsDirty(449u))
			{
				renderer.SetFromPointQuad(TransformedShape);
			}

			if (IsDirty(5u))
			{
				renderer.SetAllTints(WorldTint);
			}

			// Textures go to the renderer as primary (target) and secondary (source), and the
			// source's first cell bounds scale the texture access.
			if (IsDirty(512u))
			{
				renderer.SetPrimary((Element)target);
				renderer.SetSecondary((Element)source);

				if (source != null)
				{
					renderer.ApplyQuadAccessScales(source.CellBounds(0));
				}
			}

			if (IsDirty(1024u))
			{
				// Example: filter (1, 1) and blend (0.25, 0) give a unit-sized rectangle whose
				// top-left corner is at (0.25, 0).
				Bounds bounds = Bounds.Unit;
				bounds.SetWidth(filter.X);
				bounds.SetHeight(filter.Y);
				bounds.SetTopLeft(blend);
				renderer.ApplyQuadAccessOffsets(bounds);
			}
		}

		public void RefreshBounds()
		{
			if (source == null)
			{
				return;
			}

			// Sizes the renderer to the source's pixel dimensions; without a source nothing
			// changes.
			renderer.SetSize(source.PixelWidth(), source.PixelHeight());
		}

		static StreamNode()
		{
			Bootstrap.Ensure();

			// The three names, in table order, take indices 9 to 11.
			attributeNames = new AttributeNameTable(new string[] { StringTable.GetString(46104), StringTable.GetString(46128), StringTable.GetString(46154) });
		}
	}
}
