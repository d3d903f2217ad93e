/*
 * Stores a cell position as two 16-bit fields, a row read back as an ElementKind and a column,
 * plus a shared sentinel for no position. The column, column kind, layer, mark and bonus accessors
 * all read and write the same _column field, so setting any one of them replaces the value the
 * others return.
 */
using CellRow = CellGrid.ElementKind;
using CellColumn = System.UInt16;
using CellLayer = System.UInt16;
using CellMark = System.UInt16;
using CellBonus = System.UInt16;

namespace CellGrid
{
    public class CellAddress
    {
        private ushort _row;
        private ushort _column;
        /// <summary>
        /// The sentinel puts ushort.MaxValue in both fields, whereas the parameterless constructor
        /// leaves both at 0, which IsUnset treats as a real position.
        /// </summary>
        public static readonly CellAddress Unset = new CellAddress { _row = ushort.MaxValue, _column = ushort.MaxValue };

        public CellAddress()
        {
        }

        public CellAddress(ushort row, ushort column)
        {
            _row = row;
            _column = column;
        }

        public bool IsUnset()
        {
            // Either field at MaxValue is enough, so (5, 65535) also counts as unset.
            return _row == ushort.MaxValue || _column == ushort.MaxValue;
        }

        public CellRow GetRow()
        {
            return (CellRow)_row;
        }

        public void SetRow(CellRow value)
        {
            _row = (ushort)value;
        }

        public ushort GetColumn()
        {
            return _column;
        }

        public void SetColumn(ushort value)
        {
            _column = value;
        }

        public CellColumn GetColumnKind()
        {
            return (CellColumn)_column;
        }

        public void SetColumnKind(CellColumn value)
        {
            _column = (ushort)value;
        }

        public CellLayer GetLayer()
        {
            return (CellLayer)_column;
        }

        public void SetLayer(CellLayer value)
        {
            _column = (ushort)value;
        }

        public CellMark GetMark()
        {
            return (CellMark)_column;
        }

        public void SetMark(CellMark value)
        {
            _column = (ushort)value;
        }

        public CellBonus Bonus
        {
            get { return (CellBonus)_column; }
            set { _column = (ushort)value; }
        }
    }
}
