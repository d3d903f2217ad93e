/*
 * Keeps the cells of a FieldGrid in a pooled grid and drives them through drawing and per-frame
 * updates. When the grid adds a cell, OnItemAdded gives it its grid location and, if the owning
 * sheet has a mover, its pixel size. The attribute methods add one named attribute after the base
 * ones. Size is claimed by the set, get and default checks without reading, writing or storing
 * anything.
 */
using Containers;
using Core2;
using Data2;
using Geometry;
using Serialization;
using db;

namespace CellGrid
{
    public class CellCollection : PooledGrid<Cell>, IChildNode
    {
        public const string CellsName = "cells";
        protected FieldGrid sheet;
        static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(79930) });

        ICopyable IChildNode.Parent
        {
            get { return sheet; }
            // A parent that is not a FieldGrid leaves sheet null, and OnItemAdded then skips the
            // pixel-size step.
            set { sheet = value as FieldGrid; }
        }

        public FieldGrid GetSheet()
        {
            return sheet;
        }

        public override string GetTypeName()
        {
            return CellsName;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override ICopyable Copy(ICopyable arg)
        {
            return base.Copy(arg);
        }

        public CellCollection() : base(CellsName) { }

        public override ICopyable Clone()
        {
            return new CellCollection().Copy(this);
        }

        public override int GetAttributeIndex(string attributeName)
        {
            int index = attributeNames.IndexOf(attributeName);
            if (index >= 0)
            {
                // Own names start after the base indices: table entry 0 becomes attribute 3, and
                // GetAttributeName maps 3 back to entry 0, with GetAttributeCount's 4 covering
                // indices 0 to 3.
                return index + 3;
            }
            return base.GetAttributeIndex(attributeName);
        }

        public override string GetAttributeName(int attributeIndex)
        {
            if (attributeIndex >= 3 && attributeIndex < 4)
            {
                return attributeNames.GetName(attributeIndex - 3);
            }
            return base.GetAttributeName(attributeIndex);
        }

        public override int GetAttributeCount()
        {
            return 4;
        }

        public override bool SetAttribute(int index, AttributeReader content)
        {
            switch ((CellAttribute)index)
            {
                case CellAttribute.Size:
                    return true;
            }
            return base.SetAttribute(index, content);
        }

        public override bool GetAttribute(int index, AttributeWriter writeTo)
        {
            switch ((CellAttribute)index)
            {
                case CellAttribute.Size:
                    return true;
            }
            return base.GetAttribute(index, writeTo);
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch ((CellAttribute)index)
            {
                case CellAttribute.Size:
                    return true;
            }
            return base.IsDefaultAttribute(index);
        }

        protected override void OnItemAdded(Cell item, int rank, int file)
        {
            // The column index file is passed first and the row index rank second.
            item.Location = new Point(file, rank);
            if (sheet != null && sheet.GetMover() != null)
            {
                item.SetCellSize((Vector22)sheet.GetMover().CellToPixel(item.Location));
            }
        }

        /// <summary>
        /// Three separate passes draw every background before any visual and every visual before
        /// any foreground, so a later cell's background cannot cover an earlier cell's foreground
        /// as one combined loop would allow.
        /// </summary>
        public void PrepareCells(ShapeRenderer token)
        {
            for (int i = 0; i < itemCount; i++)
            {
                cells[i].DrawBackground(token);
            }
            for (int i = 0; i < itemCount; i++)
            {
                cells[i].DrawVisual(token);
            }
            for (int i = 0; i < itemCount; i++)
            {
                cells[i].DrawForeground(token);
            }
        }

        public void AdvanceCells(float moveValue)
        {
            // Only the first itemCount entries of cells are visited, here and in the other loops.
            for (int i = 0; i < itemCount; i++)
            {
                cells[i].SetProgress(moveValue);
            }
        }

        public void FinishCells()
        {
            // Refresh runs from the last cell to the first, the reverse of the other loops.
            for (int i = itemCount - 1; i >= 0; i--)
            {
                cells[i].Refresh();
            }
        }
    }
}
