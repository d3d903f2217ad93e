/*
 * Treats the board as a plain square grid whose cells are CellScale's full size, twice the half
 * size. PixelToCell divides by that size, CellToPixel returns the cell's centre, and adjacency
 * accepts only the four orthogonal cells. Step reads one eight-entry offset table indexed by
 * heading, and GetDirection lists its four orthogonal headings.
 */
using System;

namespace CellGrid {
    class SquareBoard : BoardBase {
        protected CellScale scale;
        protected Geometry.Point[] neighbourOffsets;
        protected int[] directionIndices;

        public SquareBoard() {
            scale = new CellScale();
            neighbourOffsets = new Geometry.Point[8];
            directionIndices = new int[4];
            BuildTables();
        }

        public SquareBoard(int halfSize) {
            scale = new CellScale();
            neighbourOffsets = new Geometry.Point[8];
            directionIndices = new int[4];
            BuildTables();
            // halfSize 8 gives square cells of 16 pixels.
            scale.SetHalf(halfSize);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int HalfSize() { return scale.Half(); }

        [System.Runtime.CompilerServices.SpecialName]
        public override void SetHalfSize(int halfSize) { scale.SetHalf(halfSize); }

        public Geometry.Size ScreenSize() {
            return scale.ToGridSize();
        }

        public override Geometry.Point PixelToCell(Geometry.Point pixel) {
            Geometry.Point cell = new Geometry.Point();
            // Integer division truncates toward zero: pixel (40, 17) with 16-pixel cells gives (2,
            // 1). A half size of 0 makes the divisor 0 and throws DivideByZeroException.
            cell.SetX(pixel.GetX() / scale.ToGridSize().GetX());
            cell.SetY(pixel.GetY() / scale.ToGridSize().GetY());
            return cell;
        }

        public override Geometry.Point CellToPixel(Geometry.Point cell) {
            Geometry.Point pixel = new Geometry.Point();
            pixel.SetX((scale.ToGridSize().GetX() >> 1)/* Half the cell width. */);
            // With 16-pixel cells, cell (2, 1) maps to (8 + 32, 8 + 16) = (40, 24).
            pixel.SetX(pixel.GetX() + cell.GetX() * scale.ToGridSize().GetX());
            pixel.SetY((scale.ToGridSize().GetY() >> 1)/* Half the cell height. */);
            pixel.SetY(pixel.GetY() + cell.GetY() * scale.ToGridSize().GetY());
            return pixel;
        }

        public override bool AreNeighbours(Geometry.Point from, Geometry.Point to) {
            Geometry.Point delta = to - from;
            // Exactly one axis may differ, and only by one, so diagonal cells and the cell itself
            // return false.
            if(Math.Abs(delta.X) == 1) { return delta.Y == 0;  }
            return Math.Abs(delta.Y) == 1 && delta.X == 0;
        }

        public override System.Int32 DirectionCount() { return 4; }

        public override Geometry.Point Step(Geometry.Point cell, Heading heading, System.Int32 count) {
            for(System.Int32 i = 0; i < count; i++) {
                // One table serves every cell, because square columns are not shifted by parity.
                cell += neighbourOffsets[(System.Int32)heading];
            }
            return cell;
        }
        public override Heading GetDirection(System.Int32 index) { return (Heading)directionIndices[index]; }
        protected void BuildTables() {
            neighbourOffsets[0] = new Geometry.Point(0, -1);
            neighbourOffsets[1] = new Geometry.Point(1, -1);
            neighbourOffsets[2] = new Geometry.Point(1, 0);
            neighbourOffsets[3] = new Geometry.Point(1, 1);
            neighbourOffsets[4] = new Geometry.Point(0, 1);
            neighbourOffsets[5] = new Geometry.Point(-1, 1);
            neighbourOffsets[6] = new Geometry.Point(-1, 0);
            neighbourOffsets[7] = new Geometry.Point(-1, -1);

            // These are the four headings with a zero component, matching AreNeighbours.
            directionIndices[0] = 0;
            directionIndices[1] = 2;
            directionIndices[2] = 4;
            directionIndices[3] = 6;
        }
    }
}
