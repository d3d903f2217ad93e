/*
 * Draws a textured mesh shaped by a grid of control points and rebuilds its quads lazily from
 * dirty bits. The setters store values and mark bits: 256 for points, 512 for grid size, 1024 for
 * texture and 2048 for region. OnStateUpdate then runs UpdateCloth, which transforms Points into
 * Solved, refreshes the quads in Vertices and gives each quad its slice of the texture. OnDraw
 * only submits Vertices, so edits appear after a state update. Points can also be changed through
 * the corner-point and anchor interfaces and through keyframes.
 */
using System.Runtime.CompilerServices;
using App.Geometry;
using Geometry;
using Serialization;
using db;
using Data2;
using Resources;
using ResourceManager = Resources.ResourceManager;
using Element = Core2.Element;
using Enumerators;
using Core2;
using Elements;
using Animation;

namespace App.Drawing
{
	public class ClothSimulation : SchematicElement, ICornerPoints, IClothAnchor
	{
		public const string ClothKey = "cloth";

		/// <summary>
		/// Untransformed control points. All edits land here.
		/// </summary>
		protected VertexGrid<Vector2Value> Points = new VertexGrid<Vector2Value>();
		/// <summary>
		/// World-space version of Points, rebuilt by UpdateCloth. It feeds Bounds, the wireframe
		/// and the quad corners.
		/// </summary>
		protected VertexGrid<Vector2Value> Solved = new VertexGrid<Vector2Value>();
		protected Texture2 Texture;
		protected string TextureName = string.Empty;
		/// <summary>
		/// Texture cell index passed to Texture.CellBounds to choose the texture slice that is
		/// mapped onto the grid.
		/// </summary>
		protected uint Region;
		/// <summary>
		/// One quad per grid cell in row-major order, trimmed to Solved.CellCount() in UpdateCloth.
		/// </summary>
		protected ReusableList<Geometry2.Quad> Vertices = new ReusableList<Geometry2.Quad>();

		private static readonly AttributeNameTable attributeNames;

		public ClothSimulation()
		{
		}

		[SpecialName]
		public VertexGrid<Vector2Value> GetPoints()
		{
			return Points;
		}

		[SpecialName]
		public void SetPoints(VertexGrid<Vector2Value> value)
		{
			// A change in grid dimensions also sets 512. UpdateCloth then redoes texture contexts,
			// tint and texture slices as well as positions.
			if (Points != value)
			{
				if (Points.ColumnCount() != value.ColumnCount() || Points.RowCount() != value.RowCount())
				{
					MarkDirty(512u);
				}
				Points.CopyFrom(value);
				MarkDirty(256u);
			}
		}

		[SpecialName]
		public VertexGrid<Vector2Value> GetSolved()
		{
			return Solved;
		}

		[SpecialName]
		public string GetTextureName()
		{
			return TextureName;
		}

		[SpecialName]
		public void SetTextureName(string a)
		{
			if (TextureName != a)
			{
				TextureName = a;
				// Loads the image by name immediately and marks 1024 so that the quads pick it up.
				Texture = ResourceManager.Instance.LoadImage(TextureName);
				MarkDirty(1024u);
			}
		}

		[SpecialName]
		public Texture2 GetTexture()
		{
			return Texture;
		}

		[SpecialName]
		public void SetTexture(Texture2 a)
		{
			if (Texture != a)
			{
				Texture = a;
				MarkDirty(1024u);
			}
		}

		[SpecialName]
		public uint GetRegion()
		{
			return Region;
		}

		[SpecialName]
		public void SetRegion(uint a)
		{
			if (Region != a)
			{
				Region = a;
				MarkDirty(2048u);
			}
		}

		public override string GetTypeName()
		{
			return StringTable.pae(34944);
		}

		public override void Dispose()
		{
			base.Dispose();
			Points.Clear();
			Solved.Clear();
			Vertices.Clear();
			Texture = null;
		}

		public override void Expose()
		{
			base.Expose();
			SetTextureName(string.Empty);
			Region = 0u;
		}

		public override ICopyable Copy(ICopyable a)
		{
			ClothSimulation other = a as ClothSimulation;
			if (other != null)
			{
				SetPoints(other.GetPoints());
				// The texture is set first. If the names differ, SetTextureName then reloads by
				// name and replaces it.
				SetTexture(other.GetTexture());
				SetTextureName(other.GetTextureName());
				SetRegion(other.GetRegion());
			}
			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			return new ClothSimulation().Copy(this);
		}

		public override AnimationTrack CreateState()
		{
			return new TypedAnimationTrack<ColorGradient>();
		}

		/// <summary>
		/// Keyframe stops become the control grid and the keyframe mode becomes Region. WriteState
		/// does the reverse, so the two methods must stay paired.
		/// </summary>
		public override void ApplyState(Keyframe a)
		{
			ColorGradient gradient = a as ColorGradient;
			if (gradient != null)
			{
				SetPoints(gradient.GetStops());
				SetRegion(gradient.GetMode());
			}
			base.ApplyState(a);
		}

		public override void WriteState(Keyframe a)
		{
			ColorGradient gradient = a as ColorGradient;
			if (gradient != null)
			{
				gradient.SetStops(GetPoints());
				gradient.SetMode(Region);
			}
			base.WriteState(a);
		}

		protected override void OnDraw(ShapeRenderer a)
		{
			if (Texture != null)
			{
				a.SetFill(Layer);
				a.SetStroke(DrawMode.Normal);
				a.DrawList(Vertices);
			}
		}

		protected override void OnDrawWire(ShapeRenderer a, Color2 b)
		{
			// Both loops run once per cell along each side, because a side's last vertex index
			// equals its cell count.
			int num = Solved.LastRowIndex();
			int num2 = Solved.LastColumnIndex();
			global::Geometry.Quad quad = global::Geometry.Quad.Empty;
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num2; j++)
				{
					Solved.TryGetCell(i, j, out quad);
					a.DrawQuad(quad, b);
				}
			}
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			UpdateCloth();
		}

		public override int GetAttributeIndex(string a)
		{
			int num = attributeNames.IndexOf(a);
			if (num >= 0)
			{
				return num + 9;
			}
			// Alias name that resolves to the same index 9 as the table's single entry.
			if (a == StringTable.pae(34958))
			{
				return 9;
			}
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a)
		{
			// Only index 9 belongs to this class; indexes 0..8 belong to the base.
			if (a >= 9 && a < 10)
			{
				return attributeNames.GetName(a - 9);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 10;
		}

		public override bool SetAttribute(int a, AttributeReader b)
		{
			ClothAttribute attribute = (ClothAttribute)a;
			if (attribute == ClothAttribute.Texture)
			{
				SetTextureName(ReaderExtensions.ReadString(b));
				return true;
			}
			return base.SetAttribute(a, b);
		}

		public override bool GetAttribute(int a, AttributeWriter b)
		{
			ClothAttribute attribute = (ClothAttribute)a;
			if (attribute == ClothAttribute.Texture)
			{
				b.Write(TextureName);
				return true;
			}
			return base.GetAttribute(a, b);
		}

		public override bool IsDefaultAttribute(int a)
		{
			ClothAttribute attribute = (ClothAttribute)a;
			if (attribute == ClothAttribute.Texture)
			{
				return TextureName == string.Empty;
			}
			return base.IsDefaultAttribute(a);
		}

		protected override void OnResourceRename(ResourceKind kind, string newName, string oldName)
		{
			base.OnResourceRename(kind, newName, oldName);
			if (kind != ResourceKind.Image)
			{
				return;
			}
			// Follows a rename only for the image this cloth uses, and reloads it under the new
			// name.
			if (TextureName != oldName)
			{
				return;
			}
			SetTextureName(newName);
		}

		Vector22 ICornerPoints.GetElementAt(int a)
		{
			return (Vector22)Points.GetVertex(a);
		}

		void ICornerPoints.SetElementAt(int a, Vector22 b)
		{
			// a is a flat vertex index into Points. Only a real change marks 256.
			if (Points.GetVertex(a).Coordinates != b)
			{
				Points.GetVertex(a).Coordinates = b;
				MarkDirty(256u);
			}
		}

		int ICornerPoints.GetCount()
		{
			return Points.VertexCount();
		}

		Size2 IClothAnchor.GetSize()
		{
			UpdateState();
			return Points.GetBorderPolyline().GetSize();
		}

		void IClothAnchor.SetSize(Size2 a)
		{
			// Refills the grid from a quad of the given width and height, then marks the points
			// dirty.
			Points.FillFromQuad(new global::Geometry.Quad(a.GetX(), a.GetY()));
			MarkDirty(256u);
		}

		Size2 IClothAnchor.GetNaturalSize()
		{
			UpdateState();
			if (Texture == null)
			{
				return Points.GetBorderPolyline().GetSize();
			}
			// The natural size is the pixel size of texture cell 0, not of Region. Without a
			// texture it falls back to the current border size.
			return (Size2)Texture.CellPixelBounds(0u).GetSize();
		}

		public void UpdateCloth()
		{
			// Bit 2 forces a reload. Clearing TextureName first defeats the equality check in
			// SetTextureName, so the same name loads again.
			if (IsDirty(2u))
			{
				string text = TextureName;
				TextureName = string.Empty;
				SetTextureName(text);
			}
			// 449 = 256 + 128 + 64 + 1. Point edits, together with bits 128, 64 and 1, trigger a
			// full re-solve.
			if (IsDirty(449u))
			{
				Solved.CopyFrom(Points);
				// Solved takes the WorldMatrix transform of Points, and its border polyline
				// becomes Bounds.
				VertexGrid<Vector2Value>.Transform(Solved, WorldMatrix, Points);
				Bounds = Solved.GetBorderPolyline();
				// Quads are filled row-major through index i. Example: 3×3 vertices give rows 0..1
				// and columns 0..1, which are quads 0..3.
				Vertices.TrimTo(Solved.CellCount());
				int num = Solved.LastRowIndex();
				int num2 = Solved.LastColumnIndex();
				if (Vertices.GetCount() > 0)
				{
					int i = 0;
					for (int j = 0; j < num; j++)
					{
						int num3 = 0;
						while (num3 < num2)
						{
							Geometry2.Quad quad = Vertices.GetAt(i);
							// Corners k = 0..3 of cell (j, num3) go into the quad in the order
							// GetCellCorner defines.
							for (int k = 0; k < 4; k++)
							{
								Vector2Value corner = Solved.GetCellCorner(j, num3, k);
								quad[k].SetPosition(corner.Coordinates);
							}
							num3++;
							i++;
						}
					}
				}
			}
			// 1536 = 1024 + 512. A new texture or a new grid size attaches the texture to every
			// quad again.
			if (IsDirty(1536u))
			{
				int num4 = Points.CellCount();
				for (int l = 0; l < num4; l++)
				{
					Vertices.GetAt(l).SetContext((Element)Texture);
				}
			}
			// 517 = 512 + 4 + 1. The tint is reapplied after grid resizes and on bits 4 and 1.
			if (IsDirty(517u))
			{
				int num5 = Points.CellCount();
				for (int m = 0; m < num5; m++)
				{
					Vertices.GetAt(m).SetStyle(WorldTint);
				}
			}
			// 3584 = 2048 + 1024 + 512. The index checks keep the divisions below from dividing by
			// a zero cell count.
			if (IsDirty(3584u) && Solved.LastRowIndex() > 0 && Solved.LastColumnIndex() > 0)
			{
				int num6 = Solved.LastRowIndex();
				int num7 = Solved.LastColumnIndex();
				Bounds region = (Texture != null) ? Texture.CellBounds(Region) : global::Geometry.Bounds.Empty;
				// The region is split evenly. Example: a 100×50 region over 2 columns and 2 rows
				// gives 50×25 slices.
				float num8 = region.GetWidth() / (float)num7;
				float num9 = region.GetHeight() / (float)num6;
				int num10 = 0;
				Bounds cell = region;
				for (int n = 0; n < num6; n++)
				{
					// The cell rectangle moves left to right within a row, with X reset to the
					// region's left at the start of each row, then moves down one slice height.
					cell.Max.Y = cell.Min.Y + num9;
					cell.Min.X = region.GetLeft();
					for (int num11 = 0; num11 < num7; num11++)
					{
						cell.Max.X = cell.Min.X + num8;
						Geometry2.Quad quad2 = Vertices.GetAt(num10);
						quad2.SetSecondPointsFromRect(cell);
						quad2.SetContext((Element)Texture);
						cell.Min.X += num8;
						num10++;
					}
					cell.Min.Y += num9;
				}
			}
		}

		static ClothSimulation()
		{
			attributeNames = new AttributeNameTable(new string[]
			{
				StringTable.pae(34976)
			});
		}
	}
}
