/*
 * Keeps a deformable grid of tagged vertices in Cells, maps it through WorldMatrix into
 * WorkingCells, and keeps one textured quad per cell in CellVisuals for drawing. Setters raise
 * dirty bits: 256 for vertex edits, 512 for a change of dimensions, 1024 for the material and 2048
 * for the frame. RebuildCellVisuals, run from OnStateUpdate, then refreshes only the quad
 * positions, material, colours or texture coordinates those bits affect. Pointer presses clear the
 * colour of the nearest corner in Cells, and AcceptsPoint only takes a point while its cell still
 * has a visible corner.
 */
namespace Beams
{
	using db;
	using Animation;
	using Serialization;
	using App.Drawing;
	using App.Geometry;
	using Elements;
	using Geometry;
	using Data2;
	using Enumerators;
	using Core2;
	using Resources;
	using Input;
	using Execution;
	using Model;
	using Element = Core2.Element;
	using ResourceManager = Resources.ResourceManager;
	
	public class CellGrid2 : SchematicElement, ICornerPoints, IClothAnchor, IScriptable
	{
		public const string DirtyName = "dirty";
		
		/// <summary>
		/// Local vertex positions and colours; edits through SetCells, ICornerPoints and pointer
		/// input all land here.
		/// </summary>
		protected VertexGrid<Vector2Tagged> Cells = new VertexGrid<Vector2Tagged>();
		/// <summary>
		/// Derived from Cells in RebuildCellVisuals and used for wire drawing, hit testing, bounds
		/// and quad positions.
		/// </summary>
		protected VertexGrid<Vector2Tagged> WorkingCells;
		protected Texture2 Material;
		protected string MaterialName = string.Empty;
		protected uint Frame;
		protected ScriptContainer ScriptModuleObject = new ScriptContainer();
		protected string OnPressAction;
		protected string OnReleaseAction;
		protected bool Pressed;
		/// <summary>
		/// Row-major list with one quad per cell, filled and updated by RebuildCellVisuals and
		/// drawn by OnDraw.
		/// </summary>
		protected ReusableList<Geometry2.Quad> CellVisuals;
		private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(76732), StringTable.pae(76746), StringTable.pae(76772), StringTable.pae(76810) });
		
		public CellGrid2()
		{
			WorkingCells = new VertexGrid<Vector2Tagged>();
			OnPressAction = string.Empty;
			OnReleaseAction = string.Empty;
			CellVisuals = new ReusableList<Geometry2.Quad>();
		}
		
		public VertexGrid<Vector2Tagged> GetCells()
		{
			return Cells;
		}
		
		/// <summary>
		/// Copies value into the grid this element owns rather than keeping the reference, so the
		/// caller's grid can change later without affecting it.
		/// </summary>
		public void SetCells(VertexGrid<Vector2Tagged> value)
		{
			if (Cells != value)
			{
				// A change in column or row count adds bit 512, which makes RebuildCellVisuals
				// reassign the material and redo the colours and texture coordinates as well as
				// the positions.
				if (Cells.ColumnCount() != value.ColumnCount() || Cells.RowCount() != value.RowCount())
				{
					MarkDirty(512u);
				}
				Cells.CopyFrom(value);
				MarkDirty(256u);
			}
		}
		
		public VertexGrid<Vector2Tagged> GetWorkingCells()
		{
			return WorkingCells;
		}
		
		public string GetMaterialName()
		{
			return MaterialName;
		}
		
		public void SetMaterialName(string a)
		{
			if (MaterialName != a)
			{
				MaterialName = a;
				// The texture is reloaded by name on every change of name, so the texture and the
				// name stay paired.
				Material = ResourceManager.Instance.LoadImage(MaterialName);
				MarkDirty(1024u);
			}
		}
		
		public Texture2 GetMaterial()
		{
			return Material;
		}
		
		public void SetMaterial(Texture2 a)
		{
			if ((object)Material != (object)a)
			{
				Material = a;
				MarkDirty(1024u);
			}
		}
		
		public uint GetFrame()
		{
			return Frame;
		}
		
		public void SetFrame(uint a)
		{
			if (Frame != a)
			{
				Frame = a;
				MarkDirty(2048u);
			}
		}
		
		public ScriptContainer ScriptModule
		{
			get
			{
				return ScriptModuleObject;
			}
		}
		
		public string GetOnPressAction()
		{
			return OnPressAction;
		}
		
		public void SetOnPressAction(string a)
		{
			OnPressAction = a;
		}
		
		public string GetOnReleaseAction()
		{
			return OnReleaseAction;
		}
		
		public void SetOnReleaseAction(string a)
		{
			OnReleaseAction = a;
		}
		
		public override string GetTypeName()
		{
			return StringTable.pae(76718);
		}
		
		public override void Dispose()
		{
			base.Dispose();
			Cells.Clear();
			WorkingCells.Clear();
			CellVisuals.Clear();
			Material = null;
		}
		
		public override void Expose()
		{
			base.Expose();
			this.Add(ScriptModuleObject);
			this.Add(Cells);
			// Locked and Selectable are reset to false here, which is the default that
			// IsDefaultAttribute reports for them.
			LockedFlag.Base = SelectableFlag.Base = false;
			// On a fresh instance the name is already empty, so this call finds no change and
			// loads nothing.
			SetMaterialName(string.Empty);
			Frame = 0u;
			Pressed = false;
			SetOnPressAction(string.Empty);
			SetOnReleaseAction(string.Empty);
		}
		
		public override ICopyable Copy(ICopyable a)
		{
			CellGrid2 srcBase = a as CellGrid2;
			if (srcBase != null)
			{
				SetCells(srcBase.GetCells());
				// The texture is copied first; if the names differ, SetMaterialName then replaces
				// it with the image loaded by name.
				SetMaterial(srcBase.GetMaterial());
				SetMaterialName(srcBase.GetMaterialName());
				SetFrame(srcBase.GetFrame());
				SetOnPressAction(srcBase.OnPressAction);
				SetOnReleaseAction(srcBase.OnReleaseAction);
			}
			return base.Copy(a);
		}
		
		public override ICopyable Clone()
		{
			return new CellGrid2().Copy(this);
		}
		
		protected override void OnDraw(ShapeRenderer a)
		{
			// Without a material the textured quads are skipped, though OnDrawWire still outlines
			// the cells.
			if (Material != null)
			{
				a.SetFill(Layer);
				a.SetStroke(DrawMode.Default);
				a.DrawList(CellVisuals);
			}
		}
		
		protected override void OnDrawWire(ShapeRenderer a, Color2 b)
		{
			int num = WorkingCells.LastRowIndex();
			int num2 = WorkingCells.LastColumnIndex();
			Geometry.Quad cell = Geometry.Quad.Empty;
			// The last row and column indices serve as the cell counts, because a grid with n
			// vertex rows has n - 1 cell rows.
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num2; j++)
				{
					WorkingCells.TryGetCell(i, j, out cell);
					a.DrawQuad(cell, b);
				}
			}
		}
		
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			RebuildCellVisuals();
		}
		
		public override void OnEngaged(PointerEvent a, Vector22 b)
		{
			base.OnEngaged(a, b);
			if (WorldEnabled)
			{
				int num;
				int num2;
				// The pointer position is matched against the world-space WorkingCells, but the
				// style is written to the matching vertex in Cells, which is the grid
				// RebuildCellVisuals reads colours from.
				if (WorkingCells.TryFindNearestCorner(b, out num, out num2))
				{
					Cells.GetVertex(num, num2).SetStyle(Color2.Transparent);
					Pressed = true;
					ScriptModuleObject.RunScript(this, OnPressAction, new object[0]);
					// Bit 256 makes the next rebuild redo the quad colours, so the cleared corner
					// shows at once.
					MarkDirty(256u);
				}
			}
		}
		
		public override void OnRedirected(Vector22 a)
		{
			base.OnRedirected(a);
			if (WorldEnabled)
			{
				int num;
				int num2;
				if (WorkingCells.TryFindNearestCorner(a, out num, out num2))
				{
					Cells.GetVertex(num, num2).SetStyle(Color2.Transparent);
					MarkDirty(256u);
				}
			}
		}
		
		public override void OnDisengaged(PointerEvent a, Vector22 b)
		{
			base.OnDisengaged(a, b);
			// Pressed ensures the release script only runs for a press that started on a corner.
			if (Pressed)
			{
				Pressed = false;
				ScriptModuleObject.RunScript(this, OnReleaseAction, new object[0]);
			}
		}
		
		public override int GetAttributeIndex(string a)
		{
			int num = AttributeNames.IndexOf(a);
			if (num >= 0)
			{
				// The four local names take indices 10 to 13, after the base attributes; for
				// example, the third name returns 12.
				return num + 10;
			}
			return base.GetAttributeIndex(a);
		}
		
		public override string GetAttributeName(int a)
		{
			if (a >= 10 && a < 14)
			{
				return AttributeNames.GetName(a - 10);
			}
			return base.GetAttributeName(a);
		}
		
		public override int GetAttributeCount()
		{
			return 14;
		}
		
		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch ((CellGridAttribute)a)
			{
				case CellGridAttribute.MaterialName:
					SetMaterialName(ReaderExtensions.ReadString(b));
					return true;
				case CellGridAttribute.Frame:
					SetFrame(ReaderExtensions.ReadUInt32(b));
					return true;
				case CellGridAttribute.OnPressAction:
					// Unlike the material name and frame, the script actions are assigned directly
					// and raise no dirty bit.
					OnPressAction = ReaderExtensions.ReadString(b);
					return true;
				case CellGridAttribute.OnReleaseAction:
					OnReleaseAction = ReaderExtensions.ReadString(b);
					return true;
				default:
					return base.SetAttribute(a, b);
			}
		}
		
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			switch ((CellGridAttribute)a)
			{
				case CellGridAttribute.MaterialName:
					b.Write(MaterialName);
					return true;
				case CellGridAttribute.Frame:
					b.Write(Frame);
					return true;
				case CellGridAttribute.OnPressAction:
					b.Write(OnPressAction);
					return true;
				case CellGridAttribute.OnReleaseAction:
					b.Write(OnReleaseAction);
					return true;
				default:
					return base.GetAttribute(a, b);
			}
		}
		
		public override bool IsDefaultAttribute(int a)
		{
			switch ((CellGridAttribute)a)
			{
				case CellGridAttribute.MaterialName:
					return string.IsNullOrEmpty(MaterialName);
				case CellGridAttribute.Frame:
					return Frame == 0u;
				case CellGridAttribute.OnPressAction:
					return string.IsNullOrEmpty(OnPressAction);
				case CellGridAttribute.OnReleaseAction:
					return string.IsNullOrEmpty(OnReleaseAction);
				default:
					switch ((AttributeKind)a)
					{
						case AttributeKind.Locked:
							return !LockedFlag.Base;
						case AttributeKind.Selectable:
							return !SelectableFlag.Base;
						default:
							return base.IsDefaultAttribute(a);
					}
			}
		}
		
		public override bool AcceptsPoint(Vector22 a)
		{
			int num;
			int num2;
			if (WorkingCells.TryFindCell(a, out num, out num2))
			{
				// A cell accepts the point while any of its four corners still has nonzero alpha,
				// so once a press has cleared all four corners, hits in that cell fall through.
				for (int i = 0; i < 4; i++)
				{
					if (WorkingCells.GetCellCorner(num, num2, i).Style.AlphaByte != 0)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		protected override void OnResourceRename(ResourceKind kind, string newName, string oldName)
		{
			base.OnResourceRename(kind, newName, oldName);
			if (kind != ResourceKind.Image)
			{
				return;
			}
			// Only a grid that uses the renamed image follows the rename; images it does not use
			// are left alone.
			if (MaterialName != oldName)
			{
				return;
			}
			SetMaterialName(newName);
		}
		
		Vector22 ICornerPoints.GetElementAt(int a)
		{
			return (Vector22)Cells.GetVertex(a);
		}
		
		void ICornerPoints.SetElementAt(int a, Vector22 b)
		{
			// Only a real change to the coordinates marks the grid dirty, which avoids needless
			// rebuilds when the same point is written back.
			if (Cells.GetVertex(a).Coordinates != b)
			{
				Cells.GetVertex(a).Coordinates = b;
				MarkDirty(256u);
			}
		}
		
		int ICornerPoints.GetCount()
		{
			return Cells.VertexCount();
		}
		
		Size2 IClothAnchor.GetSize()
		{
			// Brings the state up to date first, so the returned size reflects pending edits to
			// the grid.
			UpdateState();
			return Cells.GetBorderPolyline().GetSize();
		}
		
		void IClothAnchor.SetSize(Size2 a)
		{
			Cells.FillFromQuad(new Geometry.Quad(a.GetX(), a.GetY()));
			MarkDirty(256u);
		}
		
		Size2 IClothAnchor.GetNaturalSize()
		{
			UpdateState();
			if (Material == null)
			{
				return Cells.GetBorderPolyline().GetSize();
			}
			// With a material, the natural size is the pixel size of its first cell, not of the
			// current frame.
			return (Size2)Material.CellPixelBounds(0u).GetSize();
		}
		
		public void RebuildCellVisuals()
		{
			if (IsDirty(2u))
			{
				// Clearing the name first makes SetMaterialName see a change, so it reloads the
				// image and raises bit 1024.
				string a = MaterialName;
				MaterialName = string.Empty;
				SetMaterialName(a);
			}
			// 449 combines bits 1, 64, 128 and 256.
			if (IsDirty(449u))
			{
				// The copy gives WorkingCells the same dimensions and tags as Cells before the
				// world transform is applied.
				WorkingCells.CopyFrom(Cells);
				VertexGrid<Vector2Tagged>.Transform(WorkingCells, WorldMatrix, Cells);
				Bounds = WorkingCells.GetBorderPolyline();
				// CellVisuals is sized to the cell count; later loops index it row by row, so quad
				// k belongs to row k / cells-per-row.
				CellVisuals.TrimTo(WorkingCells.CellCount());
				int num = WorkingCells.LastRowIndex();
				int num2 = WorkingCells.LastColumnIndex();
				if (CellVisuals.GetCount() > 0)
				{
					int num3 = 0;
					for (int i = 0; i < num; i++)
					{
						int num4 = 0;
						while (num4 < num2)
						{
							Geometry2.Quad model = CellVisuals.GetAt(num3);
							for (int j = 0; j < 4; j++)
							{
								Vector2Tagged node = WorkingCells.GetCellCorner(i, num4, j);
								model[j].SetPosition(node.Coordinates);
							}
							num4++;
							num3 = num3 + 1;
						}
					}
				}
			}
			// 1536 combines bits 512 and 1024, so a new material or new dimensions reassign the
			// texture on every quad.
			if (IsDirty(1536u))
			{
				for (int k = Cells.CellCount(), l = 0; l < k; l++)
				{
					CellVisuals.GetAt(l).SetContext((Element)Material);
				}
			}
			// 773 combines bits 1, 4, 256 and 512; corner colours come from Cells and are
			// multiplied by WorldTint.
			if (IsDirty(773u))
			{
				int num5 = WorkingCells.LastRowIndex();
				int num6 = WorkingCells.LastColumnIndex();
				int num7 = 0;
				for (int m = 0; m < num5; m++)
				{
					int num8 = 0;
					while (num8 < num6)
					{
						Geometry2.Quad model2 = CellVisuals.GetAt(num7);
						for (int n = 0; n < 4; n++)
						{
							Vector2Tagged node2 = Cells.GetCellCorner(m, num8, n);
							model2[n].Style = node2.Style * WorldTint;
						}
						num8++;
						num7 = num7 + 1;
					}
				}
			}
			// 3584 combines bits 512, 1024 and 2048; the index checks skip grids that have no
			// cells in a direction, where the division below would be by zero.
			if (IsDirty(3584u) && WorkingCells.LastRowIndex() > 0 && WorkingCells.LastColumnIndex() > 0)
			{
				int num9 = WorkingCells.LastRowIndex();
				int num10 = WorkingCells.LastColumnIndex();
				Geometry.Bounds affineRect = (Material != null) ? Material.CellBounds(Frame) : Geometry.Bounds.Empty;
				// The frame's texture rectangle is split evenly across the cells; for example, a
				// 100 by 60 rectangle on 4 by 3 cells gives 25 by 20 per cell.
				float num11 = affineRect.GetWidth() / num10;
				float num12 = affineRect.GetHeight() / num9;
				int num13 = 0;
				Geometry.Bounds affineRect2 = affineRect;
				for (int i = 0; i < num9; i++)
				{
					// Each row starts again at the left edge; within a row, each cell moves right
					// by one cell width, and the next row moves down by one cell height.
					affineRect2.Max.Y = affineRect2.Min.Y + num12;
					affineRect2.Min.X = affineRect.GetLeft();
					for (int j = 0; j < num10; j++)
					{
						affineRect2.Max.X = affineRect2.Min.X + num11;
						Geometry2.Quad model3 = CellVisuals.GetAt(num13);
						model3.SetSecondPointsFromRect(affineRect2);
						model3.SetContext((Element)Material);
						affineRect2.Min.X = affineRect2.Min.X + num11;
						num13 = num13 + 1;
					}
					affineRect2.Min.Y = affineRect2.Min.Y + num12;
				}
			}
		}
	}
}
