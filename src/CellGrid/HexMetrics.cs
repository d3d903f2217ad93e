/*
 * Derives three cached sizes from one unit size: baseSize is the unit times 0.70710677, rounded;
 * doubledSize is twice baseSize; mixedSize takes baseSize's width and doubledSize's height. Both
 * setters first fix unit and half unit together, then rebuild all three, so the sizes always
 * follow the latest setter.
 */
namespace CellGrid {
    class HexMetrics {
        protected int unitSize;
        protected int halfUnit;
        protected Geometry.Size baseSize;
        protected Geometry.Size doubledSize;
        protected Geometry.Size mixedSize;

        [System.Runtime.CompilerServices.SpecialName]
        public int UnitSize() { return unitSize; }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetUnitSize(int value) {
            unitSize = value;
            halfUnit = unitSize >> 1;
            // Adding 0.5 before the cast rounds positive values to the nearest integer: unit 10
            // gives 7.57, so baseSize (7, 7), doubledSize (14, 14), mixedSize (7, 14).
            baseSize.SetX((int)(unitSize * 0.70710677f + 0.5f));
            baseSize.SetY((int)(unitSize * 0.70710677f + 0.5f));
            doubledSize.SetX(baseSize.GetX() << 1);
            doubledSize.SetY(baseSize.GetY() << 1);
            mixedSize.SetX(baseSize.GetX());
            mixedSize.SetY(doubledSize.GetY());
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int HalfUnit() { return halfUnit; }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetHalfUnit(int value) {
            halfUnit = value;
            // The unit is always even here, so the half-unit route can never produce an odd unit.
            unitSize = halfUnit << 1;
            baseSize.SetX((int)(unitSize * 0.70710677f + 0.5f));
            baseSize.SetY((int)(unitSize * 0.70710677f + 0.5f));
            doubledSize.SetX(baseSize.GetX() << 1);
            doubledSize.SetY(baseSize.GetY() << 1);
            mixedSize.SetX(baseSize.GetX());
            mixedSize.SetY(doubledSize.GetY());
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Size BaseSize() { return baseSize; }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Size DoubledSize() { return doubledSize; }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Size MixedSize() { return mixedSize; }

        /// <summary>
        /// All sizes stay zero until a setter runs.
        /// </summary>
        public HexMetrics() {
            baseSize = Geometry.Size.Zero;
            doubledSize = Geometry.Size.Zero;
            mixedSize = Geometry.Size.Zero;
        }

    }
}
