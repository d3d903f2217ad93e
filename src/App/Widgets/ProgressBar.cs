/*
 * Draws a bar from one image: the cell at OverlayIndex covers the span from the start edge to a
 * fill point, and the cell at ImageIndex covers the rest. Setters store a change and mark a dirty
 * bit. On state update, UpdateSprites reloads the image when ImageName changed and recomputes the
 * fill point and local FillSprites when the image, value or offsets changed. It then copies them
 * into OverlaySprites in absolute coordinates, clipped to the content bounds, which OnDraw draws.
 * Value, StartOffset and EndOffset are kept in [0,1], and seven attributes from index 14 expose
 * the settings for serialization.
 */
using Geometry;
using db;

namespace App.Widgets
{
	using Geometry = global::Geometry;
	// 滑槽插件
	public class ProgressBar : AnchoredWidget
	{
		public const string Progress = "progress";

		// 状态标记
		private const uint ImageNameFlag = 32768u;
		/// <summary>
		/// ImageFlag is raised by changes to the texture, either index and the direction.
		/// </summary>
		private const uint ImageFlag = 16384u;
		private const uint ValueFlag = 65536u;
		private const uint OffsetFlag = 131072u;
		/// <summary>
		/// 32770 is ImageNameFlag plus bit 2, so a new ImageName reloads the texture; FillFlags,
		/// 213248, is OffsetFlag + ValueFlag + ImageFlag + 256 and leaves ImageNameFlag out.
		/// </summary>
		private const uint ReloadFlags = 32770u;
		private const uint FillFlags = 213248u;
		/// <summary>
		/// ClipFlags adds 3713 to FillFlags and ColorFlags adds 4 more, so each rebuild of
		/// FillSprites also rebuilds OverlaySprites and refreshes its blend colors.
		/// </summary>
		private const uint ClipFlags = 216961u;
		private const uint ColorFlags = 216965u;

		// 特性索引
		private const int ImageNameAttribute = 14;
		/// <summary>
		/// Indices 14 to 20 follow the base attributes, with AttributeCount one past the last; a
		/// name at position p in AttributeNames maps to 14 + p.
		/// </summary>
		private const int OverlayIndexAttribute = 15;
		private const int ImageIndexAttribute = 16;
		private const int FillDirectionAttribute = 17;
		private const int ValueAttribute = 18;
		private const int StartOffsetAttribute = 19;
		private const int EndOffsetAttribute = 20;
		private const int AttributeCount = 21;

		protected string ImageName;
		protected Core2.Texture2 FillImage;
		protected uint OverlayIndex;
		protected uint ImageIndex;
		protected SliderOrientation FillDirection;
		protected float Value;
		protected float StartOffset;
		protected float EndOffset;
		/// <summary>
		/// Fill point in pixels inside the widget, set by ComputeFillPosition; only the coordinate
		/// along FillDirection is used for clipping.
		/// </summary>
		protected Geometry.Point FillRect;
		/// <summary>
		/// FillSprites stays in local coordinates; OverlaySprites is the drawn copy, moved by
		/// AbsolutePosition and clipped.
		/// </summary>
		protected Enumerators.ReusableList<Geometry2.ClipRegion> FillSprites;
		protected Enumerators.ReusableList<Geometry2.ClipRegion> OverlaySprites;

		// 构造函数
		public ProgressBar()
		{
			// 构造成员
			ImageName = string.Empty;
			// ImageIndex defaults to 1 and OverlayIndex to 0, the same values Expose resets and
			// IsDefaultAttribute expects.
			ImageIndex = 1;
			FillRect = new Geometry.Point(0, 0);
			FillSprites = new Enumerators.ReusableList<Geometry2.ClipRegion>(2);
			OverlaySprites = new Enumerators.ReusableList<Geometry2.ClipRegion>(2);
		}

		// 文档名字
		public string GetImageName()
		{
			return ImageName;
		}

		// 设置文档名字
		public void SetImageName(string a)
		{
			// 检测变化
			if (ImageName != a)
			{
				// 设置变量
				ImageName = a;

				// 请求重构
				MarkDirty(ImageNameFlag);
			}
		}

		// 图片管理器
		public Core2.Texture2 GetFillImage()
		{
			return FillImage;
		}

		// 设置图片管理器
		public void SetFillImage(Core2.Texture2 a)
		{
			// 检测合法
			if (FillImage != a)
			{
				// 设置变量
				FillImage = a;

				// 请求刷新
				MarkDirty(ImageFlag);
			}
		}

		// 索引
		public uint GetImageIndex()
		{
			return ImageIndex;
		}

		// 设置索引
		public void SetImageIndex(uint a)
		{
			// 检测变化
			if (!ImageIndex.Equals(a))
			{
				// 设置变量
				ImageIndex = a;

				// 请求刷新
				MarkDirty(ImageFlag);
			}
		}

		// 索引
		public uint GetOverlayIndex()
		{
			return OverlayIndex;
		}

		// 设置索引
		public void SetOverlayIndex(uint a)
		{
			// 检测变化
			if (!OverlayIndex.Equals(a))
			{
				// 设置变量
				OverlayIndex = a;

				// 请求刷新
				MarkDirty(ImageFlag);
			}
		}

		// 滑动方向
		public SliderOrientation GetFillDirection()
		{
			return FillDirection;
		}

		// 设置滑动方向
		public void SetFillDirection(SliderOrientation a)
		{
			// 检测变化
			if (FillDirection != a)
			{
				// 设置变量
				FillDirection = a;

				// 请求刷新
				MarkDirty(ImageFlag);
			}
		}

		// 滚动位置
		public float GetValue()
		{
			return Value;
		}

		// 设置滚动位置
		public void AssignValue(float a)
		{
			// Goes through the virtual SetValue, so clamping and any override apply.
			SetValue(a);
		}

		// 起始偏移
		public float GetStartOffset()
		{
			return StartOffset;
		}

		// 设置起始偏移
		public void SetStartOffset(float a)
		{
			// 检测变化
			if (!StartOffset.Equals(a))
			{
				// 设置参数
				StartOffset = System.Math.Max(0.0f, System.Math.Min(1.0f, a));

				// 请求刷新
				MarkDirty(OffsetFlag);
			}
		}

		// 结束偏移
		public float GetEndOffset()
		{
			// The offset setters clamp to [0,1] but test the raw input for change, so passing 1.5
			// while the offset is already 1 still marks OffsetFlag.
			return EndOffset;
		}

		// 设置结束偏移
		public void SetEndOffset(float a)
		{
			// 检测变化
			if (!EndOffset.Equals(a))
			{
				// 设置参数
				EndOffset = System.Math.Max(0.0f, System.Math.Min(1.0f, a));

				// 请求刷新
				MarkDirty(OffsetFlag);
			}
		}

		// 获取类型名字
		public override string GetTypeName()
		{
			return "Slider";
		}

		// 销毁
		public override void Dispose()
		{
			// 预先处理
			base.Dispose();

			// 清空变量
			FillImage = null;
		}

		// 曝光对象
		public override void Expose()
		{
			// 预先处理
			base.Expose();

			// 设置变量
			ImageName = string.Empty;
			// Fields are written directly here, so resetting to defaults raises no dirty bits.
			OverlayIndex = 0;
			ImageIndex = 1;
			FillDirection = SliderOrientation.LeftToRight;
			Value = 0.0f;
			StartOffset = 0.0f;
			EndOffset = 0.0f;
		}

		// 克土隆体
		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			// 预先处理
			ProgressBar b = a as ProgressBar;
			if (b != null)
			{
				// 设置属性
				SetImageName(b.ImageName);
				// Copying through the setters marks the dirty bits, so the copy rebuilds its
				// sprites.
				SetFillImage(b.FillImage);
				SetImageIndex(b.ImageIndex);
				SetOverlayIndex(b.OverlayIndex);
				SetFillDirection(b.FillDirection);
				AssignValue(b.Value);
				SetStartOffset(b.StartOffset);
				SetEndOffset(b.EndOffset);
			}

			return base.Copy(a);
		}

		// 克隆一份
		public override Data2.ICopyable Clone()
		{
			return new ProgressBar().Copy(this);
		}

		// 绘制矩形
		public override Geometry.Size GetPreferredSize()
		{
			// 检测对齐
			UpdateState();

			// 检测合法
			if (FillImage != null && FillImage.HasImage())
			{
				// The preferred size is the pixel size of cell 0, whatever ImageIndex and
				// OverlayIndex are; with no loaded image the base size applies.
				return FillImage.CellPixelBounds(0).GetSize();
			}

			// 返回默认
			return base.GetPreferredSize();
		}

		// 绘制插件
		protected override void OnDraw(Core2.ShapeRenderer a)
		{
			// 预先处理
			base.OnDraw(a);

			// 绘制内容
			if (OverlaySprites.GetCount() > 0)
			{
				// OverlaySprites is drawn over what the base class draws.
				a.DrawList(OverlaySprites);
			}
		}

		// 状态更新
		protected override void OnStateUpdate()
		{
			// 预先处理
			base.OnStateUpdate();

			// 刷新缓冲
			UpdateSprites();
		}

		// 获取特性索引
		public override int GetAttributeIndex(string a)
		{
			// 查询特性
			var b = AttributeNames.IndexOf(a);

			// 检测结果
			if (b >= 0)
			{
				// 返回结果
				return b + ImageNameAttribute;
			}

			// 返回结果
			return base.GetAttributeIndex(a);
		}

		// 获取特性名字
		public override string GetAttributeName(int a)
		{
			// 检测范围
			if (a >= ImageNameAttribute && a < AttributeCount)
			{
				// 返回结果
				return AttributeNames.GetName(a - ImageNameAttribute);
			}

			// 返回结果
			return base.GetAttributeName(a);
		}

		// 获取特性数量
		public override int GetAttributeCount()
		{
			// 返回结果
			return AttributeCount;
		}

		// 写入特性
		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			// 检测索引
			switch (a)
			{
				case ImageNameAttribute:
					// 属性文档
					SetImageName(Serialization.ReaderExtensions.ReadString(b));
					return true;

				case ImageIndexAttribute:
					// 属性图块
					SetImageIndex(Serialization.ReaderExtensions.ReadUInt32(b));
					return true;

				case OverlayIndexAttribute:
					// 属性图块
					SetOverlayIndex(Serialization.ReaderExtensions.ReadUInt32(b));
					return true;

				// Any stored integer is cast to SliderOrientation; a value outside the four
				// handled cases leaves FillRect unchanged in ComputeFillPosition.
				case FillDirectionAttribute:
					// 属性滑动
					SetFillDirection((SliderOrientation) Serialization.ReaderExtensions.ReadInt32(b));
					return true;

				// Read values pass through SetValue and are clamped like set ones.
				case ValueAttribute:
					// 属性滚动
					AssignValue(Serialization.ReaderExtensions.ReadSingle(b));
					return true;

				case StartOffsetAttribute:
					// 属性滑头
					SetStartOffset(Serialization.ReaderExtensions.ReadSingle(b));
					return true;

				case EndOffsetAttribute:
					// 属性滑槽
					SetEndOffset(Serialization.ReaderExtensions.ReadSingle(b));
					return true;
			}

			// 返回默认
			return base.SetAttribute(a, b);
		}

		// 读取特性
		public override bool GetAttribute(int a, Serialization.AttributeWriter b)
		{
			// 检测索引
			switch (a)
			{
				case ImageNameAttribute:
					// 输出属性
					b.Write(ImageName);
					return true;

				case ImageIndexAttribute:
					// 输出属性
					b.Write(ImageIndex);
					return true;

				case OverlayIndexAttribute:
					// 输出属性
					b.Write(OverlayIndex);
					return true;

				case FillDirectionAttribute:
					// 输出属性
					b.Write((int) FillDirection);
					return true;

				case ValueAttribute:
					// 输出属性
					b.Write(Value);
					return true;

				case StartOffsetAttribute:
					// 输出属性
					b.Write(StartOffset);
					return true;

				case EndOffsetAttribute:
					// 输出属性
					b.Write(EndOffset);
					return true;
			}

			// 返回默认
			return base.GetAttribute(a, b);
		}

		// 是否是默认特性
		public override bool IsDefaultAttribute(int a)
		{
			// 检测索引
			switch (a)
			{
				case ImageNameAttribute:
					// 输出属性
					return ImageName == string.Empty;

				case ImageIndexAttribute:
					// 输出属性
					return ImageIndex == 1;

				case OverlayIndexAttribute:
					// 输出属性
					return OverlayIndex == 0;

				case FillDirectionAttribute:
					// 输出属性
					return FillDirection == SliderOrientation.LeftToRight;

				case ValueAttribute:
					// 输出属性
					return Value.Equals(0.0f);

				case StartOffsetAttribute:
					// 输出属性
					return StartOffset.Equals(0.0f);

				case EndOffsetAttribute:
					// 输出属性
					return EndOffset.Equals(0.0f);
			}

			// 返回默认
			return base.IsDefaultAttribute(a);
		}

		// 设置滚动位置
		public virtual void SetValue(float a)
		{
			// 检测范围
			a = System.Math.Max(0.0f, a);
			// Clamped before the change test: 1.3 becomes 1 and -0.2 becomes 0, so repeated
			// out-of-range input marks ValueFlag once.
			a = System.Math.Min(1.0f, a);

			// 检测变化
			if (!a.Equals(Value))
			{
				// 设置变量
				Value = a;

				// 请求刷新
				MarkDirty(ValueFlag);
			}
		}

		// 计算滑头
		public virtual void ComputeFillPosition()
		{
			// 获取比例
			var a = StartOffset + Value * (1.0f - StartOffset - EndOffset);

			// 检测方向
			switch (FillDirection)
			{
				// a maps Value into the span left after the offsets: StartOffset 0.25, EndOffset
				// 0.25 and Value 0.5 give 0.25 + 0.5 * 0.5 = 0.5, so a width of 200 puts X at 100,
				// with Y at half the height.
				case SliderOrientation.LeftToRight:
					FillRect.X = (int) (Width() * a);
					FillRect.Y = Height() >> 1;
					break;

				// The bottom-up fill measures from the bottom edge, so with a = 0.25 and height
				// 100, Y = 75.
				case SliderOrientation.BottomToTop:
					FillRect.X = Width() >> 1;
					FillRect.Y = (int) (Height() * (1.0f - a));
					break;

				case SliderOrientation.RightToLeft:
					FillRect.X = (int) (Width() * (1.0f - a));
					FillRect.Y = Height() >> 1;
					break;

				case SliderOrientation.TopToBottom:
					FillRect.X = Width() >> 1;
					FillRect.Y = (int) (Height() * a);
					break;
			}
		}

		// 刷新缓冲
		public void UpdateSprites()
		{
			// 检测文档
			if (IsDirty(ReloadFlags))
			{
				// 获取管理器
				var a = Resources.ResourceManager.Instance;

				// 检测合法
				if (a != null)
				{
					// 获取组合
					SetFillImage(a.LoadImage(ImageName));
				}
			}

			// 检测矩形
			if (IsDirty(FillFlags))
			{
				// 计算滑头
				ComputeFillPosition();

				// 更新单元
				FillSprites.Clear();

				// 检测编剧
				if (FillImage != null && FillImage.HasImage())
				{
					// 计算矩形
					var r = Geometry.Rect2.Empty;
					// r runs from the start edge to the fill point and r1 from the fill point to
					// the far edge, both sized by placement2: LeftToRight with X = 100 on a 200x20
					// box gives r = (0,0,100,20) and r1 = (100,0,100,20).
					var r1 = Geometry.Rect2.Empty;
					switch (FillDirection)
					{
						case SliderOrientation.LeftToRight:
							r = new Geometry.Rect2(0, 0, FillRect.X, placement2.GetHeight());
							r1 = new Geometry.Rect2(FillRect.X, 0, placement2.GetWidth() - FillRect.X, placement2.GetHeight());
							break;

						case SliderOrientation.RightToLeft:
							r = new Geometry.Rect2(FillRect.X, 0, placement2.GetWidth() - FillRect.X, placement2.GetHeight());
							r1 = new Geometry.Rect2(0, 0, FillRect.X, placement2.GetHeight());
							break;

						case SliderOrientation.TopToBottom:
							r = new Geometry.Rect2(0, 0, placement2.GetWidth(), FillRect.Y);
							r1 = new Geometry.Rect2(0, FillRect.Y, placement2.GetWidth(), placement2.GetHeight() - FillRect.Y);
							break;

						case SliderOrientation.BottomToTop:
							r = new Geometry.Rect2(0, FillRect.Y, placement2.GetWidth(), placement2.GetHeight() - FillRect.Y);
							r1 = new Geometry.Rect2(0, 0, placement2.GetWidth(), FillRect.Y);
							break;
					}

					// 获取区块
					if (!r1.IsDegenerate() && FillImage.IsInRange(ImageIndex))
					{
						// The ImageIndex cell fills r1 and is skipped when r1 has no area or the
						// index is out of range.
						var i = FillSprites.AddNew();
						i.SetViewport(FillImage);
						i.SetCorners(LocalBounds());
						i.SetBox(FillImage.CellBounds(ImageIndex));
						i.SetBlendMode(wireColor);
						i.ClipTo(r1);
					}

					// 获取区块
					if (!r.IsDegenerate() && FillImage.IsInRange(OverlayIndex))
					{
						// The OverlayIndex cell fills r under the same checks, so at most two
						// sprites are built.
						var i = FillSprites.AddNew();
						i.SetViewport(FillImage);
						i.SetCorners(LocalBounds());
						i.SetBox(FillImage.CellBounds(OverlayIndex));
						i.SetBlendMode(wireColor);
						i.ClipTo(r);
					}
				}
			}

			// 刷新单元
			if (IsDirty(ClipFlags))
			{
				// 更新单元
				OverlaySprites.Clear();

				// 绘制插件
				Data.TextLayoutEngine.AppendShiftedOptional(OverlaySprites, FillSprites, AbsolutePosition(), false);
				// The absolute copy is clipped to ContentBounds; FillSprites itself is not clipped
				// to it.
				Data.TextLayoutEngine.ClipAll(OverlaySprites, ContentBounds());
			}

			// 刷新单元
			if (IsDirty(ColorFlags))
			{
				// Blend colors are refreshed in both lists from wireColor without rebuilding them.
				for (int g = OverlaySprites.GetCount(), i = 0; i < g; i++)
				{
					OverlaySprites.GetAt(i).SetBlendMode(wireColor);
					FillSprites.GetAt(i).SetBlendMode(wireColor);
				}
			}
		}

		// 变化滚动
		public void AddValue(float a)
		{
			// A relative change, clamped by SetValue: 0.75 plus 0.5 gives 1.
			SetValue(Value + a);
		}

		/// <summary>
		/// The order must match indices 14 to 20: ImageName, OverlayIndex, ImageIndex,
		/// FillDirection, Value, StartOffset, EndOffset.
		/// </summary>
		private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable("Document", "TileX", "TileY", "Direction", "Position", "Slider", "Slot");
	}
}
