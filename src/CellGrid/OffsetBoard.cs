/*
 * Converts between pixels and cells on a board that is laid out like the hex boards but moves only
 * diagonally, with sizes from HexMetrics. MixedSize is the block step, BaseSize bounds the slanted
 * edges, and DoubledSize gives the screen size and the first cell's centre. Step and GetDirection
 * use the parity-indexed tables built in each constructor, and AreNeighbours accepts exactly the
 * cells those four diagonal headings reach.
 */
namespace CellGrid {
    class OffsetBoard : BoardBase {
        /// <summary>
        /// Constructors set its size only through the half unit, so the full unit is always even.
        /// </summary>
        protected HexMetrics metrics;
        protected Geometry.Point[][] neighbourOffsets;
        protected int[] directionIndices;

        public OffsetBoard() {
            metrics = new HexMetrics();
            neighbourOffsets = new Geometry.Point[2][];
            directionIndices = new int[4];
            BuildTables();
        }

        public OffsetBoard(int halfSize) {
            metrics = new HexMetrics();
            neighbourOffsets = new Geometry.Point[2][];
            directionIndices = new int[4];
            BuildTables();
            // halfSize 5 gives unit 10, baseSize (7, 7) and MixedSize (7, 14).
            metrics.SetHalfUnit(halfSize);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int HalfSize() { return metrics.HalfUnit(); }

        [System.Runtime.CompilerServices.SpecialName]
        public override void SetHalfSize(int halfSize) { metrics.SetHalfUnit(halfSize); }

        public Geometry.Size ScreenSize() {
            return metrics.DoubledSize();
        }

        public override Geometry.Point PixelToCell(Geometry.Point pixel) {
            Geometry.Point cell = new Geometry.Point();
            // With MixedSize (7, 14), pixel (20, 30) gives block (2, 2) and remainder (6, 2).
            cell.SetX(pixel.GetX() / metrics.MixedSize().GetX());
            cell.SetY(pixel.GetY() / metrics.MixedSize().GetY());
            pixel.SetX(pixel.GetX() - cell.GetX() * metrics.MixedSize().GetX());
            pixel.SetY(pixel.GetY() - cell.GetY() * metrics.MixedSize().GetY());
            // These terms are compared to BaseSize, as HexBoard does with HalfOffset. For
            // remainder (6, 2) and BaseSize (7, 7): widthTerm is 14, heightTerm is 42 and area is
            // 49. Cell (2, 2) is even and fails both corner tests, so it is kept.
            System.Int32 widthTerm = metrics.BaseSize().GetX() * pixel.GetY();
            System.Int32 heightTerm = metrics.BaseSize().GetY() * pixel.GetX();
            System.Int32 area = metrics.BaseSize().GetX() * metrics.BaseSize().GetY();
            if((cell.GetX() & 1) == 1) {
                // The upper half of the block is any y below the BaseSize height, which is half
                // the block height.
                if(pixel.GetY() < metrics.BaseSize().GetY()) {
                    if(widthTerm - heightTerm > 0) {
                        cell.SetX(cell.GetX() - 1);
                    } else {
                        cell.SetY(cell.GetY() - 1);
                    }
                }

                else if(widthTerm + heightTerm - 2 * area < 0) {
                    cell.SetX(cell.GetX() - 1);
                }
            }

            else {
                // A sum below 1 is the top-left corner, which belongs to the cell one left and one
                // up.
                if(area - widthTerm - heightTerm > 0) {
                    cell.SetX(cell.GetX() - 1);
                    cell.SetY(cell.GetY() - 1);
                }

                // A gap above 1 is the bottom-left corner, one column left.
                if(heightTerm + area - widthTerm < 0) {
                    cell.SetX(cell.GetX() - 1);
                }
            }
            return cell;
        }
        public override Geometry.Point CellToPixel(Geometry.Point cell) {
            Geometry.Point pixel = new Geometry.Point();
            pixel.SetX((metrics.DoubledSize().GetX() >> 1)/* The center. */);
            pixel.SetX(pixel.GetX() + cell.GetX() * metrics.MixedSize().GetX());
            // With MixedSize height 14 and DoubledSize height 14, cell (1, 2) gives (1 + 4) * 7 +
            // 7 = 42.
            pixel.SetY(((cell.GetX() & 1) + 2 * cell.GetY()) * (metrics.MixedSize().GetY() >> 1) + (metrics.DoubledSize().GetY() >> 1));
            return pixel;
        }
        public override bool AreNeighbours(Geometry.Point from, Geometry.Point to) {
            Geometry.Point delta = to - from;
            // Cells in the same row at most one column away are accepted for both parities.
            if(delta.X >= -1 && delta.X <= 1 && delta.Y == 0) {
                return true;
            }
            // Odd columns also accept the two diagonals one row down, and even columns the two one
            // row up.
            if((from.X & 1) != 0) {
                return (delta.X == -1 && delta.Y == 1) || (delta.X == 1 && delta.Y == 1);
            } else {
                return (delta.X == -1 && delta.Y == -1) || (delta.X == 1 && delta.Y == -1);
            }
        }
        public override System.Int32 DirectionCount() { return 4; }
        /// <summary>
        /// Parity is re-read each step: from (2, 2), heading 3 gives (3, 2) from the even row, then
        /// (4, 3) from the odd row. Headings outside 0 to 7 throw.
        /// </summary>
        public override Geometry.Point Step(Geometry.Point cell, Heading heading, System.Int32 count) {
            for(System.Int32 i = 0; i < count; i++) {
                cell += neighbourOffsets[cell.X & 1][(System.Int32)heading];
            }
            return cell;
        }
        /// <summary>
        /// The index must be 0 to 3.
        /// </summary>
        public override Heading GetDirection(System.Int32 index) { return (Heading)directionIndices[index]; }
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

            // Only the headings that move one column sideways are listed.
            directionIndices[0] = 1;
            directionIndices[1] = 3;
            directionIndices[2] = 5;
            directionIndices[3] = 7;
        }
    }
}
