/*
 * Expression node for a comparison that holds one comparison mode and a list of operands, renders
 * itself as text, and exposes the mode as a single serializable attribute. The attribute methods
 * map the name "cond" to index 1, while reading and writing go through the Condition member of
 * CompareAttribute. The mode is stored as a byte widened to an unsigned 16-bit value. Copy and
 * Clone carry the mode across and leave the rest of the copy to the base class.
 */
namespace App.Logic
{
    using Components;
    using Model;
    using Serialization;
    using Data2;
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;

    public class CompareCondition : ExpressionNode
    {
        public const string CommandName = "compare";
        /// <summary>
        /// Holds the enum's zero value until it is set. IsDefaultAttribute treats only Equal as the
        /// default.
        /// </summary>
        protected CompareMode Comparison;
        protected ArgumentList Operands;

        public CompareCondition() : base(CommandName)
        {
            // The operand list is created once and registered with the base node through Add, and
            // GetOperands hands out this same instance.
            this.Operands = new ArgumentList();
            this.Add(this.Operands);
        }
        /// <summary>
        /// Name table with the single entry "cond"; its position 0 maps to attribute index 1.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames;

        [SpecialName]
        public CompareMode GetComparison() =>
            this.Comparison;

        [SpecialName]
        public void SetComparison(CompareMode mode)
        {
            this.Comparison = mode;
        }

        [SpecialName]
        public ArgumentList GetOperands() =>
            this.Operands;

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(128);
            int count = this.Operands.Count;
            string symbol = string.Empty;
            // A mode outside the six listed cases leaves the symbol empty instead of failing.
            switch (this.Comparison)
            {
                case CompareMode.Equal:
                    symbol = db.StringTable.pae(26400);
                    break;

                case CompareMode.NotEqual:
                    symbol = db.StringTable.pae(26408);
                    break;

                case CompareMode.Less:
                    symbol = db.StringTable.pae(26416);
                    break;

                case CompareMode.Greater:
                    symbol = db.StringTable.pae(26422);
                    break;

                case CompareMode.LessOrEqual:
                    symbol = db.StringTable.pae(26428);
                    break;

                case CompareMode.GreaterOrEqual:
                    symbol = db.StringTable.pae(26436);
                    break;
            }
            builder.Append(db.StringTable.pae(26444));
            // With no operands only the symbol is formatted, so the text still shows which
            // comparison this is.
            if (count == 0)
            {
                builder.AppendFormat(db.StringTable.pae(26450), symbol);
            }
            else
            {
                bool hasTerm = false;
                int i = 0;
                // Even-indexed operands open a new term formatted together with the symbol, and
                // odd-indexed ones are appended right after it as the term's other side. A
                // separator goes before every term except the first. Example: three operands give
                // term(op0, symbol) op1, separator, term(op2, symbol).
                for (; i < count; i++)
                {
                    if (i % 2 == 0)
                    {
                        if (hasTerm)
                        {
                            builder.Append(db.StringTable.pae(26480));
                        }
                        builder.AppendFormat(db.StringTable.pae(26492), this.Operands.GetItem(i).ToString(), symbol);
                        hasTerm = true;
                    }
                    else
                    {
                        builder.Append(this.Operands.GetItem(i).ToString());
                    }
                }
                // After the loop i equals the operand count, so an odd count means the last term
                // has no right-hand operand, and a fixed closing piece is appended in its place.
                if (i % 2 == 1)
                {
                    builder.Append(db.StringTable.pae(26512));
                }
            }
            builder.Append(db.StringTable.pae(26524));
            return builder.ToString();
        }

        public override int GetAttributeCount() =>
            2;

        public override int GetAttributeIndex(string name)
        {
            // Own names are offset by one, so index 0 is not used here. Unknown names return -1
            // instead of deferring to a base lookup.
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
            {
                return (index + 1);
            }
            return -1;
        }

        public override string GetAttributeName(int index)
        {
            // Only index 1 is named here; any other index gives an empty string.
            if ((index >= 1) && (index < 2))
            {
                return AttributeNames.GetName(index - 1);
            }
            return string.Empty;
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            if (((CompareAttribute) index) == CompareAttribute.Condition)
            {
                // The mode is narrowed to a byte and written as a 16-bit value. SetAttribute
                // reverses this, so a mode must fit in a byte to round-trip.
                writer.Write((ushort) ((byte) this.Comparison));
                return true;
            }
            return false;
        }

        public override string GetTypeName() =>
            "compare";

        public override void Dispose()
        {
            base.Dispose();
        }

        public override ICopyable Copy(ICopyable source)
        {
            // The mode is copied only when the source is a CompareCondition; the base copy runs in
            // every case.
            CompareCondition other = source as CompareCondition;
            if (other != null)
            {
                this.Comparison = other.Comparison;
            }
            return base.Copy(source);
        }

        /// <summary>
        /// Clone builds a fresh node, whose constructor has already created its own operand list,
        /// then copies this node's state into it.
        /// </summary>
        public override ICopyable Clone() =>
            new CompareCondition().Copy(this);

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            if (((CompareAttribute) index) == CompareAttribute.Condition)
            {
                this.Comparison = (CompareMode) ((byte) ReaderExtensions.ReadUInt16(reader));
                return true;
            }
            return false;
        }

        public override bool IsDefaultAttribute(int index)
        {
            // Reports default only for the condition attribute set to Equal; every other index and
            // mode reports non-default.
            return ((((CompareAttribute) index) == CompareAttribute.Condition) && (this.Comparison == CompareMode.Equal));
        }

        static CompareCondition()
        {
            string[] names = new string[] { "cond" };
            AttributeNames = new AttributeNameTable(names);
        }
    }
}
