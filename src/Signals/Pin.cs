/*
 * Links to a SceneObject by name and carries a sign, Add or Sub, that ThresholdCounter uses when
 * it sums frames. The state is stored as attribute index 1, modifier, written as its integer
 * value, with Add as the default. GetFrame reports the linked object's current playback frame, or
 * 0 when nothing is linked.
 */
namespace Signals
{
    using System;

    using Links;
    using Serialization;
    using Components2;
    using Data2;

    using App.Drawing;

    public class Pin : EntityLink<SceneObject>
    {
        protected PinState State;
        private static readonly AttributeNameTable AttributeIndexer = new AttributeNameTable(new string[] { "modifier" });

        public PinState GetState()
        {
            return this.State;
        }

        public void SetState(PinState a)
        {
            this.State = a;
        }

        public override string ToString()
        {
            string z1 = string.Empty;
            
            // Add renders as +, Sub as -, and any other state with no sign. Example: Sub with
            // target door gives "(- door)".
            switch (this.State)
            {
                case PinState.Add:
                    z1 = "+";
                    break;
                case PinState.Sub:
                    z1 = "-";
                    break;
            }

            return string.Format("({0} {1})", z1, this.targetName);
        }

        public override string GetTypeName()
        {
            return "ao";
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            // asignation section

            Pin z1 = a as Pin;
            if (z1 != null)
            {
                // Only the state is copied here; everything else is left to base.Copy.
                this.State = z1.State;
            }

            // inheritance section
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            var a = new Pin();
            return a.Copy(this);
        }

        public override int GetAttributeIndex(string a)
        {
            int z1 = Pin.AttributeIndexer.IndexOf(a);
            if (z1 >= 0)
            {
                // The single name maps to index 1, with index 0 left to the base, which gives a
                // count of 2.
                return z1 + 1;
            }

            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= 1 && a < 1 + 1)
            {
                return Pin.AttributeIndexer.GetName(a - 1);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 1 + 1;
        }

        public override bool SetAttribute(int a, AttributeReader b)
        {
            PinAttribute z1 = (PinAttribute)a;

            switch (z1)
            {
                case PinAttribute.ModifierAttributeIndex:
                    // The integer is cast without a range check; a value that is neither Add nor
                    // Sub renders with no sign and counts as negative in
                    // ThresholdCounter.ComputeCount.
                    this.State = (PinState)ReaderExtensions.ReadInt32(b);
                    return true;
            }

            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, AttributeWriter b)
        {
            PinAttribute z1 = (PinAttribute)a;

            switch (z1)
            {
                case PinAttribute.ModifierAttributeIndex:
                    b.Write((int)this.State);
                    return true;
            }

            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            PinAttribute z1 = (PinAttribute)a;

            switch (z1)
            {
                case PinAttribute.ModifierAttributeIndex:
                    return this.State == PinState.Add;
            }

            return base.IsDefaultAttribute(a);
        }

        public uint GetFrame()
        {
            // An unlinked pin reports frame 0, so whatever its state it adds nothing to a
            // ThresholdCounter sum.
            if (this.linkedEntity != null)
            {
                return this.linkedEntity.GetPlayback().Frame;
            }

            return 0u;
        }
    }
}
