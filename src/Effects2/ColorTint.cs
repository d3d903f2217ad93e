/*
 * Keyframe that carries a tint made of four float channels, a Color2 value and a uint index, which
 * the constructor sets to 1, white and 1. Keyframe animation blends two ColorTint keys through
 * Lerp, Clone and Copy duplicate them, and serialization reaches the fields by numeric attribute
 * index. The six names sit at indices 6 to 11, after the base class's range, and are resolved
 * through one static table built in the static constructor. The attribute, Copy and Lerp overrides
 * handle their own fields first and then return the base result, while Expose calls the base first
 * and then resets the fields.
 */
using Animation;
using Components;
using Core2;
using Data2;
using Geometry;
using Serialization;

namespace Effects2
{
    public class ColorTint : Keyframe
    {
        /// <summary>
        /// Protected fields, so Copy and Lerp can read another instance's values directly. Each
        /// channel starts at 1 from the constructor.
        /// </summary>
        protected float RedValue;
        protected float GreenValue;
        protected float BlueValue;
        protected float AlphaValue;
        /// <summary>
        /// Kept as a plain field because Lerp passes it by ref and out to Color2.Lerp, which C#
        /// does not allow for a property.
        /// </summary>
        protected Color2 ColorModeValue;
        /// <summary>
        /// The constructor starts this at 1, Expose sets it to 0, and IsDefaultAttribute counts
        /// only 0 as default, so a freshly constructed tint reports Index as non-default until
        /// Expose runs or it is set to 0.
        /// </summary>
        protected uint IndexValue;

        /// <summary>
        /// Shared by all instances; a name's position in this table plus 6 gives its attribute
        /// index.
        /// </summary>
        private static readonly AttributeNameTable sm_AttributeNames;

        public ColorTint()
        {
            RedValue = 1f;
            GreenValue = 1f;
            BlueValue = 1f;
            AlphaValue = 1f;
            ColorModeValue = Color2.White;
            IndexValue = 1;
        }

        public float Red
        {
            get
            {
                return RedValue;
            }
            set
            {
                RedValue = value;
            }
        }

        public float Green
        {
            get
            {
                return GreenValue;
            }
            set
            {
                GreenValue = value;
            }
        }

        public float Blue
        {
            get
            {
                return BlueValue;
            }
            set
            {
                BlueValue = value;
            }
        }

        public float Alpha
        {
            get
            {
                return AlphaValue;
            }
            set
            {
                AlphaValue = value;
            }
        }

        public Color2 ColorMode
        {
            get
            {
                return ColorModeValue;
            }
            set
            {
                ColorModeValue = value;
            }
        }

        public uint Index
        {
            get
            {
                return IndexValue;
            }
            set
            {
                IndexValue = value;
            }
        }

        /// <summary>
        /// Runs after the base has exposed its own attributes, then puts the channels back to 1,
        /// the color to white and the index to 0.
        /// </summary>
        public override void Expose()
        {
            base.Expose();

            #region Attribute Expose

            RedValue = 1f;
            GreenValue = 1f;
            BlueValue = 1f;
            AlphaValue = 1f;
            ColorModeValue = Color2.White;
            IndexValue = 0;

            #endregion
        }

        #region Clone & Copy

        /// <summary>
        /// Copies the tint fields only when the source is a ColorTint; any other ICopyable leaves
        /// them unchanged, is still passed to base.Copy, and the base result is returned.
        /// </summary>
        public override ICopyable Copy(ICopyable theIInstance)
        {
            ColorTint anInstance = theIInstance as ColorTint;

            if (anInstance != null)
            {
                RedValue = anInstance.RedValue;
                GreenValue = anInstance.GreenValue;
                BlueValue = anInstance.BlueValue;
                AlphaValue = anInstance.AlphaValue;
                ColorModeValue = anInstance.ColorModeValue;
                IndexValue = anInstance.IndexValue;
            }

            return base.Copy(theIInstance);
        }

        public override ICopyable Clone()
        {
            // Every constructor default of the fresh instance is overwritten by Copy, since the
            // source here is always a ColorTint.
            return new ColorTint().Copy(this);
        }

        #endregion

        /// <summary>
        /// Returns no points here, and ValidateDependencies returns false for any input; both are
        /// virtual so subclasses can supply their own.
        /// </summary>
        public virtual Vector22[] GetDependencies()
        {
            return null;
        }

        public virtual bool ValidateDependencies(Vector22[] thePoints)
        {
            return false;
        }

        #region Interpolation

        /// <summary>
        /// Blends only when both keys are ColorTint; otherwise this instance keeps its values and
        /// only the base blend runs. theRatio is passed through unchanged, so any clamping or
        /// easing is left to EasingMath.Lerp and Color2.Lerp.
        /// </summary>
        public override bool Lerp(Keyframe theA, Keyframe theB, float theRatio)
        {
            ColorTint anInstance = theA as ColorTint;
            ColorTint anInstanceB = theB as ColorTint;
            if (anInstance != null && anInstanceB != null)
            {
                RedValue = EasingMath.Lerp(anInstance.RedValue, anInstanceB.RedValue, theRatio);
                GreenValue = EasingMath.Lerp(anInstance.Green, anInstanceB.Green, theRatio);
                BlueValue = EasingMath.Lerp(anInstance.BlueValue, anInstanceB.BlueValue, theRatio);
                AlphaValue = EasingMath.Lerp(anInstance.AlphaValue, anInstanceB.AlphaValue, theRatio);
                Color2.Lerp(out ColorModeValue, ref anInstance.ColorModeValue, ref anInstanceB.ColorModeValue, theRatio);
                IndexValue = EasingMath.Lerp(anInstance.IndexValue, anInstanceB.IndexValue, theRatio);
            }

            return base.Lerp(theA, theB, theRatio);
        }

        #endregion

        #region Attribute

        public override int GetAttributeIndex(string theName)
        {
            // Example: "Tint_R" sits at position 1, so it maps to 7. A name not in the table gives
            // a negative index and is looked up in the base instead.
            int index = sm_AttributeNames.IndexOf(theName);
            if (index >= 0)
            {
                return index + 6;
            }

            return base.GetAttributeIndex(theName);
        }

        public override string GetAttributeName(int theIndex)
        {
            // Only 6 through 11 belong to this class. For example, 7 maps back to position 1,
            // "Tint_R".
            if (theIndex >= 6 && theIndex < 12)
            {
                return sm_AttributeNames.GetName(theIndex - 6);
            }

            return base.GetAttributeName(theIndex);
        }

        public override int GetAttributeCount()
        {
            // The offset of 6 plus the six names in sm_AttributeNames.
            return 12;
        }

        public override bool SetAttribute(int theIndex, AttributeReader theValue)
        {
            // An index that matches no ColorAttribute case falls through to the base. A handled
            // case consumes one value from the reader and returns true.
            switch ((ColorAttribute)theIndex)
            {
                case ColorAttribute.Red:
                    RedValue = theValue.ReadSingle();
                    return true;
                case ColorAttribute.Green:
                    GreenValue = theValue.ReadSingle();
                    return true;
                case ColorAttribute.Blue:
                    BlueValue = theValue.ReadSingle();
                    return true;
                case ColorAttribute.Alpha:
                    AlphaValue = theValue.ReadSingle();
                    return true;
                case ColorAttribute.ColorMode:
                    ColorModeValue = ReaderExtensions.ReadAkvValue(theValue);
                    return true;
                case ColorAttribute.Index:
                    IndexValue = ReaderExtensions.ReadUInt32(theValue);
                    return true;
            }


            return base.SetAttribute(theIndex, theValue);
        }

        public override bool GetAttribute(int theIndex, AttributeWriter theValue)
        {
            switch ((ColorAttribute)theIndex)
            {
                case ColorAttribute.Red:
                    theValue.Write(RedValue);
                    return true;
                case ColorAttribute.Green:
                    theValue.Write(GreenValue);
                    return true;
                case ColorAttribute.Blue:
                    theValue.Write(BlueValue);
                    return true;
                case ColorAttribute.Alpha:
                    theValue.Write(AlphaValue);
                    return true;
                case ColorAttribute.ColorMode:
                    theValue.Write(ColorModeValue);
                    return true;
                case ColorAttribute.Index:
                    theValue.Write(IndexValue);
                    return true;
            }

            return base.GetAttribute(theIndex, theValue);
        }

        public override bool IsDefaultAttribute(int theIndex)
        {
            // Uses exact float equality, so a channel at 0.9999 counts as non-default.
            switch ((ColorAttribute)theIndex)
            {
                case ColorAttribute.Red:
                    return RedValue.Equals(1f);
                case ColorAttribute.Green:
                    return GreenValue.Equals(1f);
                case ColorAttribute.Blue:
                    return BlueValue.Equals(1f);
                case ColorAttribute.Alpha:
                    return AlphaValue.Equals(1f);
                case ColorAttribute.ColorMode:
                    return ColorModeValue.Equals(Color2.White);
                case ColorAttribute.Index:
                    return IndexValue == 0;
            }

            return base.IsDefaultAttribute(theIndex);
        }

        #endregion

        /// <summary>
        /// Runs once before the type is first used, so sm_AttributeNames is ready for every
        /// attribute lookup.
        /// </summary>
        static ColorTint()
        {
            sm_AttributeNames = new AttributeNameTable(new string[] { "Alpha", "Tint_R", "Tint_G", "Tint_B", "Scale", "Visible" });
        }
    }
}
