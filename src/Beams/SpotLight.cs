/*
 * Draws a quad from a base image and an overlay image, which are named by resource names and
 * loaded in RefreshRenderer. Each setter marks its own dirty flag, so a state update only reloads
 * images, moves the corner quad, retints it or recomputes the overlay region when needed. When
 * ModuleHost raises StateChanged, ApplyTranslation maps the reported point into local space
 * through the inverse world matrix that RaiseMoved keeps. It stores the result as Anchor, which
 * shifts the overlay's sampling region. The IClothAnchor members report the shape size or the base
 * image's first cell size, and set the shape size.
 */
using Element = Core2.Element;
using ResourceManager = Resources.ResourceManager;
using System;
using App.Drawing;
using Geometry;
using Serialization;
using Elements;
using db;
using Data2;
using Input;
using Resources;
using Core2;
using Geometry2;
namespace Beams
{
	/// <summary>
	/// 定点画面[可扩展]
	/// </summary>
	public class SpotLight : App.Drawing.Quad,IClothAnchor
	{
		///<summary>插件标识名</summary>
		public const String SpotKey="spot";
		/// <summary>
		/// 锚点
		/// </summary>
		protected Texture2 BaseImage;
		/// <summary>
		/// 锚点名称
		/// </summary>
		protected String BaseImageName=String.Empty;
		/// <summary>
		/// 锚点索引
		/// </summary>
		protected uint FrameIndex=0U;
		/// <summary>
		/// 面板
		/// </summary>
		protected Texture2 OverlayImage;
		/// <summary>
		/// 面板名称
		/// </summary>
		protected String OverlayImageName=String.Empty;
		/// <summary>
		/// 变换器
		/// </summary>
		protected Bounds Region=Bounds.Unit;
		/// <summary>
		/// 定点裁剪器
		/// </summary>
		protected CornerQuad Renderer=new CornerQuad();
		/// <summary>
		/// Inverse of the world matrix, refreshed by RaiseMoved; ApplyTranslation uses it to bring
		/// world points into local space.
		/// </summary>
		protected Matrix3x3 Translation=new Matrix3x3();
		/// <summary>
		/// Local point from the last ApplyTranslation; the overlay region is placed around it.
		/// </summary>
		protected Vector22 Anchor=Vector22.Zero;
		/// <summary>
		/// 跟随尺寸
		/// </summary>
		protected bool IsVisible=true;
		private static readonly AttributeNameTable AttributeNames=new AttributeNameTable(new String[]{StringTable.pae(76540),StringTable.pae(76556)});
		/// <summary>
		/// 锚点名称
		/// </summary>
		public String GetBaseImageName()
		{
			return BaseImageName;
		}

		public void SetBaseImageName(String value)
		{
			if(BaseImageName!=value)
			{
				BaseImageName=value;
				// 1024 lies in the 1026 mask, so the next RefreshRenderer reloads the base image
				// by name.
				MarkDirty(1024U);
			}
		}
		/// <summary>
		/// 面板名称
		/// </summary>
		public String GetOverlayImageName()
		{
			return OverlayImageName;
		}

		public void SetOverlayImageName(String value)
		{
			if(OverlayImageName!=value)
			{
				OverlayImageName=value;
				// 4096 lies in the 4098 mask, which reloads the overlay image.
				MarkDirty(4096U);
			}
		}
		/// <summary>
		/// 锚点
		/// </summary>
		public Texture2 GetBaseImage()
		{
			return BaseImage;
		}

		public void SetBaseImage(Texture2 value)
		{
			if(!ReferenceEquals(BaseImage,value))
			{
				BaseImage=value;
				// 512 makes RefreshRenderer reset the primary image and its cell offsets;
				// SetFrameIndex marks the same flag.
				MarkDirty(512U);
			}
		}
		/// <summary>
		/// 锚点索引
		/// </summary>
		public uint GetFrameIndex()
		{
			return FrameIndex;
		}

		public void SetFrameIndex(uint value)
		{
			if(FrameIndex!=value)
			{
				FrameIndex=value;
				MarkDirty(512U);
			}
		}
		/// <summary>
		/// 面板
		/// </summary>
		public Texture2 GetOverlayImage()
		{
			return OverlayImage;
		}

		public void SetOverlayImage(Texture2 value)
		{
			if(!ReferenceEquals(OverlayImage,value))
			{
				OverlayImage=value;
				// 2048 resets the secondary image and also lies in the 10496 mask, so the region
				// is recomputed for the new image size.
				MarkDirty(2048U);
			}
		}
		/// <summary>
		/// 跟随尺寸
		/// </summary>
		public bool GetVisible()
		{
			return IsVisible;
		}

		public void SetVisible(bool value)
		{
			IsVisible=value;
		}

		public override String GetTypeName()
		{
			return StringTable.pae(76528);
		}

		public override void Dispose()
		{
			BaseImage=null;
			OverlayImage=null;
			Renderer.Dispose();
			// Unsubscribes from the shared host before base teardown, matching the subscription in
			// Expose.
			ModuleHost.Instance.StateChanged-=ApplyTranslation;
			base.Dispose();
		}

		public override void Expose()
		{
			base.Expose();
			LockedFlag.Base=false;
			SelectableFlag.Base=false;
			Renderer.ResetCorners();
			SetBaseImageName(String.Empty);
			FrameIndex=0U;
			SetOverlayImageName(String.Empty);
			Region=Bounds.Unit;
			IsVisible=true;
			ModuleHost.Instance.StateChanged+=ApplyTranslation;
		}
		public override ICopyable Copy(ICopyable source)
		{
			SpotLight other=source as SpotLight;
			if(other!=null)
			{
				SetBaseImageName(other.GetBaseImageName());
				SetOverlayImageName(other.GetOverlayImageName());
				SetFrameIndex(other.GetFrameIndex());
				IsVisible=other.IsVisible;
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			return new SpotLight().Copy(this);
		}

		protected override void OnDraw(ShapeRenderer renderer)
		{
			// Nothing is drawn until at least one image has loaded.
			if(OverlayImage!=null||BaseImage!=null)
			{
				renderer.SetFill(Layer);
				renderer.SetStroke(DrawMode.Textured);
				renderer.DrawItem(Renderer);
			}
		}

		protected override void RaiseMoved()
		{
			base.RaiseMoved();
			// Keeps Translation equal to the inverse of the new world matrix.
			WorldMatrix.TryInvert(Translation);
		}

		/// <summary>
		/// 处理数据变化
		/// </summary>
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			RefreshRenderer();
		}

		public override int GetAttributeIndex(String name)
		{
			int index=AttributeNames.IndexOf(name);
			if(index>=0)
			{
				return (int)index+9;
			}
			return base.GetAttributeIndex(name);
		}

		public override String GetAttributeName(int index)
		{
			if(index>=9&&index<9+3)
			{
				return AttributeNames.GetName(index-9);
			}
			return base.GetAttributeName(index);
		}

		public override bool SetAttribute(int index,AttributeReader reader)
		{
			SpotLightAttribute attribute=(SpotLightAttribute)index;
			switch(attribute)
			{
			case SpotLightAttribute.OverlayImageName:
			{
				SetOverlayImageName(ReaderExtensions.ReadString(reader));
				return true;
			}
			case SpotLightAttribute.BaseImageName:
			{
				SetBaseImageName(ReaderExtensions.ReadString(reader));
				return true;
			}
			case SpotLightAttribute.IsVisible:
			{
				SetVisible(ReaderExtensions.ReadBool(reader));
				return true;
			}
			}
			return base.SetAttribute(index,reader);
		}

		public override bool GetAttribute(int index,AttributeWriter writer)
		{
			SpotLightAttribute attribute=(SpotLightAttribute)index;
			switch(attribute)
			{
			case SpotLightAttribute.OverlayImageName:
			{
				writer.Write(OverlayImageName);
				return true;
			}
			case SpotLightAttribute.BaseImageName:
			{
				writer.Write(BaseImageName);
				return true;
			}
			case SpotLightAttribute.IsVisible:
			{
				writer.Write(IsVisible);
				return true;
			}
			}
			return base.GetAttribute(index,writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			SpotLightAttribute attribute=(SpotLightAttribute)index;
			switch(attribute)
			{
			case SpotLightAttribute.OverlayImageName:
			{
				return OverlayImageName==String.Empty;
			}
			case SpotLightAttribute.BaseImageName:
			{
				return BaseImageName==String.Empty;
			}
			case SpotLightAttribute.IsVisible:
			{
				// Default is true, as Expose sets it.
				return IsVisible;
			}
			}
			return base.IsDefaultAttribute(index);
		}

		public override int GetAttributeCount()
		{
			return 12;
		}

		protected override void OnResourceRename(ResourceKind kind,String newName,String oldName)
		{
			base.OnResourceRename(kind,newName,oldName);
			// Only image renames apply; if both names match the old name, both are renamed, and
			// each setter marks its reload flag.
			if(kind==ResourceKind.Image)
			{
				if(OverlayImageName==oldName)
				{
					SetOverlayImageName(newName);
				}
				if(BaseImageName==oldName)
				{
					SetBaseImageName(newName);
				}
			}
		}

		Size2 IClothAnchor.GetSize()
		{
			return Shape.GetBounds().GetSize();
		}

		void IClothAnchor.SetSize(Size2 size)
		{
			SetShape(new Geometry.Quad(size.GetX(),size.GetY()));
		}

		Size2 IClothAnchor.GetNaturalSize()
		{
			// Brings state up to date first so BaseImage matches the current name; without a base
			// image the shape's size is returned.
			UpdateState(false);
			if(BaseImage==null)
			{
				return Shape.GetBounds().GetSize();
			}
			return (Size2)BaseImage.CellPixelBounds(0U).GetSize();
		}

		/// <summary>
		/// 状态刷新
		/// </summary>
		protected void RefreshRenderer()
		{
			ResourceManager manager=ResourceManager.Instance;
			// 1026 is 1024 plus 2 and 4098 is 4096 plus 2, so flag 2 reloads both images; a load
			// that changes an image marks 512 or 2048, which later blocks test.
			if(IsDirty(1026U))
			{
				SetBaseImage(manager.LoadImage(BaseImageName));
			}
			if(IsDirty(4098U))
			{
				SetOverlayImage(manager.LoadImage(OverlayImageName));
			}
			if(IsDirty(449U))
			{
				// Corner positions follow the transformed shape when any flag in 449 (256, 128,
				// 64, 1) is dirty.
				Renderer.SetFromPointQuad(TransformedShape);
			}
			if(IsDirty(5U))
			{
				Renderer.SetAllTints(WorldTint);
			}
			if(IsDirty(10496U))
			{
				Bounds bounds=Shape.GetBounds();
				if(OverlayImage!=null)
				{
					// Region edges are in overlay widths measured from the anchor: with bounds
					// -50..50, overlay width 100 and Anchor.X 0, X runs 0..1; moving Anchor.X to
					// 20 gives -0.2..0.8.
					Region.Min.X=-(Anchor.X-bounds.Min.X-OverlayImage.PixelWidth()/2f)/OverlayImage.PixelWidth();
					Region.Max.X=(bounds.Max.X-Anchor.X+OverlayImage.PixelWidth()/2f)/OverlayImage.PixelWidth();
					Region.Min.Y=-(Anchor.Y-bounds.Min.Y-OverlayImage.PixelHeight()/2f)/OverlayImage.PixelHeight();
					Region.Max.Y=(bounds.Max.Y-Anchor.Y+OverlayImage.PixelHeight()/2f)/OverlayImage.PixelHeight();
					Renderer.ApplyQuadAccessScales(Region);
				}
				else
				{
					// Without an overlay the region returns to unit bounds and no scales are
					// applied.
					Region=Bounds.Unit;
				}
			}
			if(IsDirty(512U))
			{
				Renderer.SetPrimary((Element)BaseImage);
				if(BaseImage!=null)
				{
					// FrameIndex picks which cell of the base image supplies the offsets.
					Renderer.ApplyQuadAccessOffsets(BaseImage.CellBounds(FrameIndex));
				}
			}
			if(IsDirty(2048U))
			{
				Renderer.SetSecondary((Element)OverlayImage);
			}
		}
		/// <summary>
		/// 边框矩形变换
		/// </summary>
		public void ApplyTranslation(Point point)
		{
			if(IsVisible&&IsWorldEnabled())
			{
				// Skipped while IsVisible is false or the object is disabled in the world;
				// otherwise the mapped point marks 8192, part of the 10496 mask, to recompute the
				// region.
				Anchor=(Vector22)((Matrix2)Translation*point);
				MarkDirty(8192U);
			}
		}
	}
}
