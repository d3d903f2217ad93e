/*
 * Converts between pixels and cells on a hex board whose odd columns sit half a block lower,
 * taking every size from a HexLayout whose height is the board's size. MidOffset is the block step
 * for both conversions, HalfOffset bounds the slanted edges, and DoubleOffset gives the screen
 * size and the first cell's centre. AreNeighbours and Step both branch on column parity; Step and
 * GetDirection read tables that BuildTables fills in each constructor.
 */
namespace CellGrid {
   public class HexBoard : BoardBase {
		protected HexLayout layout;
		/// <summary>
		/// Indexed first by column parity (X &amp; 1), then by heading value 0 to 7, because moving
		/// to the same neighbour takes a different offset in a shifted column.
		/// </summary>
		protected Geometry.Point[][] neighbourOffsets;
		/// <summary>
		/// Maps direction index 0 to 5 onto the heading values that are valid in neighbourOffsets.
		/// </summary>
		protected int[] directionIndices;

		public HexBoard() {
			layout = new HexLayout();
			neighbourOffsets = new Geometry.Point[2][];
			directionIndices = new int[6];
			BuildTables();
		}
		public HexBoard(int size) {
			layout = new HexLayout();
			neighbourOffsets = new Geometry.Point[2][];
			directionIndices = new int[6];
			BuildTables();
			// The tables are built before the size is set; the size only affects the layout, not
			// the tables.
			layout.SetHeight(size);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int Size() { return layout.GetHeight(); }
		[System.Runtime.CompilerServices.SpecialName]
		public void SetSize(int size) { layout.SetHeight(size); }
		/// <summary>
		/// The half size is passed on unchanged as the layout height, with no doubling.
		/// </summary>
		public override void SetHalfSize(int halfSize) { SetSize(halfSize); }

		public Geometry.Size ScreenSize() { return layout.GetDoubleOffset(); }
		/// <summary>
		/// Divides the pixel into a coarse block of MidOffset, then compares the remainder against
		/// the diagonal hex edges to pick the block's cell or the one up or left. The remainder is
		/// written back into the passed pixel, so the caller's value is changed.
		/// </summary>
		public override Geometry.Point PixelToCell(Geometry.Point pixel) {
			Geometry.Point cell = new Geometry.Point();
			// Integer division truncates toward zero, so small negative pixels land in column or
			// row 0.
			cell.SetX(pixel.GetX()/layout.GetMidOffset().GetX());
			cell.SetY(pixel.GetY()/layout.GetMidOffset().GetY());
			pixel.SetX(pixel.GetX()-cell.GetX()*layout.GetMidOffset().GetX());
			pixel.SetY(pixel.GetY()-cell.GetY()*layout.GetMidOffset().GetY());
			// These products compare the remainder (px, py) to the edges without division:
			// widthTerm > heightTerm means py/hy > px/hx. For example, with HalfOffset (10, 10)
			// and remainder (2, 6), widthTerm is 60 and heightTerm is 20.
			System.Int32 widthTerm = layout.GetHalfOffset().GetX()*pixel.GetY();
			System.Int32 heightTerm = layout.GetHalfOffset().GetY()*pixel.GetX();
			System.Int32 area = layout.GetHalfOffset().GetX()*layout.GetHalfOffset().GetY();
			// In an odd column, the upper half of the block splits along its diagonal between the
			// column to the left and the row above.
			if((cell.GetX()&1)==1) {
				if(pixel.GetY()<layout.GetHalfOffset().GetY()) {
					if(widthTerm-heightTerm>0) {
						cell.SetX(cell.GetX()-1);
					} else {
						cell.SetY(cell.GetY()-1);
					}
				} else if(widthTerm+heightTerm-2*area<0) {
					cell.SetX(cell.GetX()-1);
				}
			} else {
				// In an even column, px/hx + py/hy < 1 is the top-left corner, which belongs to
				// the cell one left and one up.
				if(area-widthTerm-heightTerm>0) {
					cell.SetX(cell.GetX()-1);
					cell.SetY(cell.GetY()-1);
				}
				// py/hy - px/hx > 1 is the bottom-left corner, one column left; for a non-negative
				// pixel, at most one of these two tests can hold.
				if(heightTerm+area-widthTerm<0) {
					cell.SetX(cell.GetX()-1);
				}
			}
			return cell;
		}
		public override Geometry.Point CellToPixel(Geometry.Point cell) {
			Geometry.Point pixel = new Geometry.Point();
			pixel.SetX(layout.GetDoubleOffset().GetX()>>1) /* Half the cell width. */;
			// Columns step by the MidOffset width from the first cell's centre.
			pixel.SetX(pixel.GetX()+cell.GetX()*layout.GetMidOffset().GetX());
			// Y steps half a block per unit of (parity + 2*row). For example, with MidOffset
			// height 20, cell (1, 2) gives (1 + 4) * 10 plus half the double-offset height.
			pixel.SetY(((cell.GetX()&1)+2*cell.GetY())*(layout.GetMidOffset().GetY()>>1)+(layout.GetDoubleOffset().GetY()>>1));
			return pixel;
		}
		/// <summary>
		/// The cells accepted here are the same six that the table row for this column's parity
		/// reaches through headings 0, 1, 3, 4, 5 and 7.
		/// </summary>
		public override bool AreNeighbours(Geometry.Point from, Geometry.Point to) {
			Geometry.Point delta = to-from;
			if((from.X&1)!=0) {
				return (delta.X>=-1 && delta.X<=1 && delta.Y>=0 && delta.Y<=1) ||
					(delta.X==0 && delta.Y==-1);
			} else {
				return (delta.X>=-1 && delta.X<=1 && delta.Y>=-1 && delta.Y<=0) ||
					(delta.X==0 && delta.Y==1);
			}
		}
		public override System.Int32 DirectionCount() { return 6; }
		/// <summary>
		/// Parity is re-read before each step because a sideways move changes the column's parity.
		/// For example, from (2, 3), heading 1 gives (3, 2) from the even row and then (4, 2) from
		/// the odd row. A count of zero or less returns the cell unchanged.
		/// </summary>
		public override Geometry.Point Step(Geometry.Point cell, Heading heading, System.Int32 count) {
			for(System.Int32 i=0;i<count;i++) {
				cell+=neighbourOffsets[cell.X&1][(System.Int32)heading];
			}
			return cell;
		}
		/// <summary>
		/// The index must be 0 to 5; any other value throws IndexOutOfRangeException.
		/// </summary>
		public override Heading GetDirection(System.Int32 index) { return (Heading)directionIndices[index]; }
		/// <summary>
		/// Headings 2 and 6 move two columns sideways, keeping parity, and GetDirection never
		/// returns them.
		/// </summary>
		protected void BuildTables() {
			neighbourOffsets[0] = new Geometry.Point[8];
			neighbourOffsets[0][0] = new Geometry.Point(0, -1);
			neighbourOffsets[0][1] = new Geometry.Point(1, -1);
			neighbourOffsets[0][2] = new Geometry.Point(2, 0);
			neighbourOffsets[0][3] = new Geometry.Point(1, 0);
			neighbourOffsets[0][4] = new Geometry.Point(0, 1);
			neighbourOffsets[0][5] = new Geometry.Point(-1, 0);
			neighbourOffsets[0][6] = new Geometry.Point(-2, 0);
			neighbourOffsets[0][7] = new Geometry.Point(-1, -1);

			neighbourOffsets[1] = new Geometry.Point[8];
			neighbourOffsets[1][0] = new Geometry.Point(0, -1);
			neighbourOffsets[1][1] = new Geometry.Point(1, 0);
			neighbourOffsets[1][2] = new Geometry.Point(2, 0);
			neighbourOffsets[1][3] = new Geometry.Point(1, 1);
			neighbourOffsets[1][4] = new Geometry.Point(0, 1);
			neighbourOffsets[1][5] = new Geometry.Point(-1, 1);
			neighbourOffsets[1][6] = new Geometry.Point(-2, 0);
			neighbourOffsets[1][7] = new Geometry.Point(-1, 0);

			directionIndices[0] = 0;
			directionIndices[1] = 1;
			directionIndices[2] = 3;
			directionIndices[3] = 4;
			directionIndices[4] = 5;
			directionIndices[5] = 7;
		}
   }
}
