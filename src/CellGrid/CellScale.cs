/*
 * Keeps a square cell's full size and half size in step: each setter recomputes the other by a bit
 * shift. An odd size is lost if rebuilt from half, so SetSize(7) gives half 3, and SetHalf(3)
 * gives 6.
 */
using System;

namespace CellGrid {
    class CellScale {
        int size;
        int half;

        [System.Runtime.CompilerServices.SpecialName]
        public int Size() { return size; }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetSize(int value) {
            size = value;
            half = size >> 1;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int Half() { return half; }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetHalf(int value) {
            half = value;
            size = half << 1;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Size ToGridSize() {
            return new Geometry.Size(size, size);
        }
    }
}
