/*
 * Implements a tagged variant value that holds nothing (Null), a bool, an int, a float, a string
 * or any object reference, with Kind deciding which storage field is meaningful. Setters such as
 * SetInt change the tag and the matching slot, while the As* accessors and ToString read the value
 * back converted to the requested type, parsing text with the invariant culture and falling back
 * to zero or false instead of failing. Kind changes come in three forms: ConvertToKind is lossy
 * and always succeeds, TryChangeKind succeeds only when the old value converts, with CanChangeKind
 * predicting its answer, and the TryAssign* methods keep the current kind and convert the incoming
 * value into it. Static helpers compare two values across kinds, compute arithmetic into a
 * destination value, and write or read a value as a kind number followed by a kind-specific
 * payload.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Components
{
    /// <summary>
    /// Also known as "Variant"
    /// Represents a variable, can be integer, floating, string, and even custom objects.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public class DataValue : BaseObject, IDisposable, Serialization.IPersistable
    {
        /// <summary>
        /// Tag that decides which of the storage fields below is meaningful; every reader switches
        /// on it before touching IntValue, FloatValue or ObjectValue. A new instance starts as
        /// Null.
        /// </summary>
        [FieldOffset(0)]
        protected ValueKind Kind = ValueKind.Null;
        /// <summary>
        /// Holds Int values and also Bool values, stored as 1 or 0. It occupies the same four bytes
        /// as FloatValue, so writing one overwrites the other; after SetFloat this field holds the
        /// float's bit pattern, not its rounded value, which is why every cross-kind read goes
        /// through AsInt, AsFloat or Convert instead of reading the other field.
        /// </summary>
        [FieldOffset(4)]
        protected int IntValue = 0;
        /// <summary>
        /// Float storage overlapping IntValue; meaningful only while Kind is Float. Because the two
        /// fields share storage, zeroing either one, as Reset does with IntValue, also zeroes the
        /// other.
        /// </summary>
        [FieldOffset(4)]
        protected float FloatValue = 0;
        /// <summary>
        /// Reference slot used by the String and Object kinds. It sits at its own offset, so it
        /// never overlaps the numeric slot, and it may be null under either kind: ToString then
        /// reads a String as empty text and an Object as "null".
        /// </summary>
        [FieldOffset(8)]
        protected object ObjectValue = null;

        #region Constructors
        /// <summary>
        /// Creates a Null value, which IsEmpty reports as empty and which reads as false, 0, 0f and
        /// an empty string.
        /// </summary>
        public DataValue()
            :base()
        {
            Kind = ValueKind.Null;
        }
        /// <summary>
        /// Sets only the tag, leaving the numeric slot at zero and the reference null, so new
        /// DataValue(ValueKind.Int) reads as 0, a String kind reads as empty text and an Object
        /// kind reads as the text "null".
        /// </summary>
        public DataValue(ValueKind type)
            :base()
        {
            Kind = type;
        }
        /// <summary>
        /// Each typed constructor delegates to the matching setter, so this one stores the bool as
        /// 1 or 0 in IntValue.
        /// </summary>
        public DataValue(bool val)
            :base()
        {
            SetBool(val);
        }
        public DataValue(int val)
            :base()
        {
            SetInt(val);
        }
        public DataValue(float val)
            :base()
        {
            SetFloat(val);
        }
        /// <summary>
        /// A null string still produces the String kind; it then reads as empty text, as 0 through
        /// AsInt and as false through AsBool.
        /// </summary>
        public DataValue(string val)
            :base()
        {
            SetString(val);
        }
        #endregion
        #region Accessors
        /// <summary>
        /// True only for the Null kind. A value produced by SetNull has kind Object with a null
        /// reference and is therefore not empty, even though it holds no object.
        /// </summary>
        public bool IsEmpty()
        {
            return Kind == ValueKind.Null;
        }
        public ValueKind GetKind()
        {
            return Kind;
        }
        /// <summary>
        /// Same as ConvertToKind: the old value is read through an accessor and the change never
        /// fails, so text that is not a number becomes 0 or 0f, and non-empty text becomes true for
        /// a Bool.
        /// </summary>
        public void SetKind(ValueKind value)
        {
            ConvertToKind(value);
        }
        /// <summary>
        /// Formats numbers with the invariant culture, so the text parses back through AsInt,
        /// AsFloat and ParseBool whatever the current culture; 1.5f always prints as "1.5", never
        /// "1,5". Bools print as lowercase "true" or "false", and the Null kind and any kind not
        /// listed print as empty text.
        /// </summary>
        public override string ToString()
        {
            switch (Kind)
            {
                case ValueKind.Bool:
                    // Any nonzero stored int counts as true, matching AsBool and the 1-or-0
                    // normalisation done by SetBool and TryChangeKind.
                    if (IntValue == 0)
                    {
                        return "false";
                    }
                    else
                    {
                        return "true";
                    }
                case ValueKind.Int:
                    return IntValue.ToString(CultureInfo.InvariantCulture);
                case ValueKind.Float:
                    return Convert.ToString(FloatValue, CultureInfo.InvariantCulture);
                case ValueKind.String:
                    // A String kind whose reference is null reads as empty text, whereas an Object
                    // kind with a null reference reads as the literal "null" below.
                    if (ObjectValue == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return ObjectValue.ToString();
                    }
                case ValueKind.Object:
                    if (ObjectValue == null)
                    {
                        return "null";
                    }
                    else
                    {
                        return ObjectValue.ToString();
                    }
                default:
                    return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Accepts only DataValue arguments and defers to EqualsValue, which requires identical
        /// kinds. The null test here uses the overloaded == operator, which is reference identity,
        /// so it only rejects a null reference or a non-DataValue argument.
        /// </summary>
        public override bool Equals(object obj)
        {
            DataValue val = obj as DataValue;
            if (val == null)
                return false;
            return EqualsValue(val);
        }

        /// <summary>
        /// Mixes the stored value with a kind term, so values that EqualsValue treats as equal get
        /// equal hashes, while Int 1 and Bool true, which share IntValue 1, are hashed with
        /// different kind terms. Every Null-kind value hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            switch (Kind)
            {
                case ValueKind.Null:
                    return 0;
                case ValueKind.Bool:
                    return IntValue.GetHashCode() ^ Kind.GetHashCode();
                case ValueKind.Int:
                    return IntValue.GetHashCode() ^ Kind.GetHashCode();
                case ValueKind.Float:
                    return FloatValue.GetHashCode() ^ Kind.GetHashCode();
                // A String with a null reference hashes to its kind alone. The string hash is
                // content based, which agrees with the text comparison EqualsValue uses for
                // strings.
                case ValueKind.String:
                    if (ObjectValue == null)
                        return Kind.GetHashCode();
                    else
                        return ObjectValue.GetHashCode() ^ Kind.GetHashCode();
                // Uses the referenced object's own hash, so two Object values holding the same
                // reference, which EqualsValue treats as equal, always hash alike.
                case ValueKind.Object:
                    if (ObjectValue == null)
                        return Kind.GetHashCode();
                    else
                        return ObjectValue.GetHashCode() ^ Kind.GetHashCode();
                default:
                    return base.GetHashCode();
            }
        }

        /// <summary>
        /// Release the referenced object held by this instance.
        /// </summary>
        public void Dispose()
        {
            // Only the reference is dropped; Kind stays as it was, so a String value afterwards
            // reads as empty text and an Object value as "null", while numeric kinds are
            // unaffected.
            ObjectValue = null;
        }
        /// <summary>
        /// Returns the value to the state of a fresh instance: tag Null, reference cleared, and
        /// both numbers zeroed by the single IntValue assignment through the shared storage.
        /// </summary>
        public override void Reset()
        {
            Dispose();
            Kind = ValueKind.Null;
            IntValue = 0;
        }

        /// <summary>
        /// Copy the DataValue instance
        /// </summary>
        /// <param name="other">The DataValue instance to copy from. If other is null, this will be converted to a null value.</param>
        /// <returns>This DataValue object.</returns>
        public DataValue CopyFrom(DataValue other)
        {
            if (other == null)
            {
                SetEmpty();
                return this;
            }
            // The old reference is dropped before copying, so copying a numeric source does not
            // leave a previous string or object reachable from this instance.
            ObjectValue = null;

            Kind = other.Kind;
            // Only the slot matching the copied kind is written; a Null source copies nothing but
            // the tag. String and Object references are assigned, so both values then point to the
            // same object.
            switch (Kind)
            {
                case ValueKind.Bool:
                case ValueKind.Int:
                    // Bool and Int both live in IntValue, so one assignment covers both kinds.
                    IntValue = other.IntValue;
                    break;
                case ValueKind.Float:
                    FloatValue = other.FloatValue;
                    break;
                case ValueKind.Object:
                case ValueKind.String:
                    ObjectValue = other.ObjectValue;
                    break;
            }
            return this;
        }
        /// <summary>
        /// Whether this DataValue instance equals to another one.
        /// </summary>
        /// <param name="other">The DataValue instance to compare with.</param>
        /// <returns>true if the given DataValue instance equals to this one, otherwise return false.</returns>
        public bool EqualsValue(DataValue other)
        {
            // Values of different kinds are never equal here, unlike IsEqual, which compares
            // across kinds; Int 1 and Bool true are unequal under EqualsValue but equal under
            // IsEqual.
            if (other.GetKind() != Kind)
            {
                return false;
            }

            switch (Kind)
            {
                case ValueKind.Bool:
                    return AsBool() == other.AsBool();
                case ValueKind.Int:
                    return IntValue.Equals(other.AsInt());
                case ValueKind.Float:
                    // float.Equals treats NaN as equal to NaN, unlike the == operator, so two
                    // Float values holding NaN compare equal here.
                    return FloatValue.Equals(other.AsFloat());
                case ValueKind.String:
                    // Compares the printed text with string.Equals, which is ordinal, so a String
                    // holding a null reference equals a String holding empty text because both
                    // print as empty.
                    return ToString().Equals(other.ToString());
                case ValueKind.Object:
                    // Objects compare by reference, so two separately boxed copies of the same
                    // number held as Object values are unequal.
                    return System.Object.ReferenceEquals(ObjectValue, other.AsObject());
                default:
                    // The Null kind, and any kind not listed above, compares instance identity
                    // here, so two separate Null values are unequal under EqualsValue even though
                    // IsEqual treats them as equal.
                    return System.Object.ReferenceEquals(other, this);
            }
        }
        #region Serialize/Deserialize
        /// <summary>
        /// Serialize a DataValue instance.
        /// </summary>
        /// <param name="serializer">The writer to serialize to.</param>
        /// <returns>Return true if serialization succeed, or return false.</returns>
        public bool Serialize(Serialization.AttributeWriter serializer)
        {
            // Delegates to WriteValue, which returns true on every path.
            return WriteValue(serializer, this);
        }

        /// <summary>
        /// Deserialize a DataValue instance.
        /// </summary>
        /// <param name="deserializer">The reader to deserialize from.</param>
        /// <returns>Return true if deserialization succeed, or return false.</returns>
        public bool Deserialize(Serialization.AttributeReader deserializer)
        {
            // Delegates to ReadValue, which reports false only when the leading kind number cannot
            // be read.
            return ReadValue(deserializer, this);
        }
        #endregion

        //Convert this DataValue instance to a null variable.
        public void SetEmpty()
        {
            // IntValue is left as it is; it is never read while the kind is Null, and GetHashCode
            // returns 0 for Null regardless of it.
            Kind = ValueKind.Null;
            ObjectValue = null;
        }
        /// <summary>
        /// Convert this DataValue instance to a boolean variable.
        /// </summary>
        /// <param name="val">The boolean value.</param>
        public void SetBool(bool val)
        {
            Kind = ValueKind.Bool;
            // Storing exactly 1 or 0 lets AsInt, the int comparisons and the int arithmetic treat
            // a Bool as an int without further normalisation.
            IntValue = (val ? 1 : 0);
        }
        /// <summary>
        /// Convert this DataValue instance to a integer variable.
        /// </summary>
        /// <param name="val">The integer value.</param>
        public void SetInt(int val)
        {
            Kind = ValueKind.Int;
            IntValue = val;
        }
        /// <summary>
        /// Convert this DataValue instance to a floating variable.
        /// </summary>
        /// <param name="val">The floating value.</param>
        public void SetFloat(float val)
        {
            Kind = ValueKind.Float;
            // Writing FloatValue overwrites IntValue through the shared storage, so the Kind
            // change above must stay in step with it.
            FloatValue = val;
        }
        /// <summary>
        /// Convert this DataValue instance to a string variable.
        /// </summary>
        /// <param name="val">The string value.</param>
        public void SetString(string val)
        {
            Kind = ValueKind.String;
            // The reference is stored as given; a null string is allowed and reads as empty text.
            ObjectValue = val;
        }
        /// <summary>
        /// Convert this DataValue instance to a general referenced object.
        /// </summary>
        /// <param name="val">The referenced object.</param>
        public void SetObject(object val)
        {
            Kind = ValueKind.Object;
            ObjectValue = val;
        }
        /// <summary>
        /// Convert this DataValue instance to a null object with type 'object'.
        /// </summary>
        public void SetNull()
        {
            // Differs from SetEmpty: the kind becomes Object, so IsEmpty returns false, ToString
            // gives "null", and the comparison and arithmetic helpers treat the value as an Object
            // rather than as Null.
            Kind = ValueKind.Object;
            ObjectValue = null;
        }
        /// <summary>
        /// Convert this DataValue instance to a variable depending on the type of the parameter obj.
        /// </summary>
        /// <param name="obj">The object as parameter to be converted.</param>
        /// <returns>True if the operation succeed, otherwise return false.</returns>
        public bool SetFromObject(object obj)
        {
            // Boxed primitives are matched by their runtime type, so the first branch whose type
            // test matches decides the resulting kind. The method returns true on every path that
            // does not throw.
            if (obj is bool)
            {
                SetBool(Convert.ToBoolean(obj));
                return true;
            }
            else if (obj is long || obj is int || obj is short || obj is sbyte || obj is ulong || obj is uint || obj is ushort || obj is byte)
            {
                // Convert.ToInt32 throws OverflowException when a long, ulong or uint lies outside
                // the Int32 range, for example 3000000000L; smaller integer types always fit.
                SetInt(Convert.ToInt32(obj));
                return true;
            }
            else if (obj is double || obj is float)
            {
                // Doubles are narrowed to float, so digits beyond float precision are rounded
                // away; 0.1 stored as a double comes back through AsFloat as the nearest float.
                SetFloat(Convert.ToSingle(obj));
                return true;
            }
            else if (obj is string)
            {
                SetString(obj.ToString());
                return true;
            }


            // Anything not matched above, such as a decimal, a char or a custom type, is stored by
            // reference as an Object; a DataValue argument is copied by content instead. A null
            // argument also lands in the Object branch, giving the same state as SetNull.
            DataValue varTmp = obj as DataValue;
            if (varTmp != null)
            {
                CopyFrom(varTmp);
            }
            else
            {
                Kind = ValueKind.Object;
                ObjectValue = obj;
            }
            return true;
        }
        #region SetValue
        /// <summary>
        /// Keeps this value's current kind and converts the other value into it through the
        /// accessors, so an Int target assigned from "42" becomes 42 and from "x" becomes 0,
        /// because AsInt turns parse failures into 0. An Object target receives AsObject, which
        /// boxes a Bool as the int 1 or 0. Only a Null target refuses: it returns false and stays
        /// unchanged.
        /// </summary>
        public bool TryAssignValue(DataValue other)
        {
            switch (Kind)
            {
                case ValueKind.Bool:
                    SetBool(other.AsBool());
                    return true;
                case ValueKind.Int:
                    SetInt(other.AsInt());
                    return true;
                case ValueKind.Float:
                    SetFloat(other.AsFloat());
                    return true;
                case ValueKind.String:
                    SetString(other.ToString());
                    return true;
                case ValueKind.Object:
                    SetObject(other.AsObject());
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Converts the bool into the current kind: 1 or 0 for Int, 1f or 0f for Float, lowercase
        /// text for String and a boxed bool for Object. A Null target returns false and keeps its
        /// state.
        /// </summary>
        public bool TryAssignBool(bool val)
        {
            switch (Kind)
            {
                case ValueKind.Bool:
                    SetBool(val);
                    return true;
                case ValueKind.Int:
                    SetInt(val ? 1 : 0);
                    return true;
                case ValueKind.Float:
                    SetFloat(val ? 1f : 0f);
                    return true;
                case ValueKind.String:
                    SetString(val ? "true" : "false");
                    return true;
                case ValueKind.Object:
                    SetObject(val);
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Any nonzero int becomes true for a Bool target. A Float target receives the int widened
        /// to float, which rounds large values: 16777217 becomes 16777216.
        /// </summary>
        public bool TryAssignInt(int val)
        {
            switch (Kind)
            {
                case ValueKind.Bool:
                    SetBool(val != 0);
                    return true;
                case ValueKind.Int:
                    SetInt(val);
                    return true;
                case ValueKind.Float:
                    SetFloat(val);
                    return true;
                case ValueKind.String:
                    SetString(val.ToString(CultureInfo.InvariantCulture));
                    return true;
                case ValueKind.Object:
                    SetObject(val);
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// For an Int target the cast truncates toward zero, so 2.7f gives 2 and -2.7f gives -2;
        /// AsInt and ConvertToKind instead round through Convert.ToInt32, giving 3 and -3. A Bool
        /// target becomes true for any value other than 0, so 0.1f gives true.
        /// </summary>
        public bool TryAssignFloat(float val)
        {
            switch (Kind)
            {
                case ValueKind.Bool:
                    SetBool(!val.Equals(0f));
                    return true;
                case ValueKind.Int:
                    SetInt((int)val);
                    return true;
                case ValueKind.Float:
                    SetFloat(val);
                    return true;
                case ValueKind.String:
                    SetString(val.ToString(CultureInfo.InvariantCulture));
                    return true;
                case ValueKind.Object:
                    SetObject(val);
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Text is parsed with the invariant culture into the current kind. A Bool target accepts
        /// only integer text, so "2" gives true and "0" gives false, while "true" fails; this is
        /// stricter than ParseBool. An Int target rejects "2.5" while a Float target accepts both
        /// "2.5" and "1e3". On any failed parse the method returns false and the value keeps its
        /// previous contents.
        /// </summary>
        public bool TryAssignString(string val)
        {
            switch (Kind)
            {
                case ValueKind.Bool:
                    {
                        int result;
                        if (!int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                        {
                            return false;
                        }
                        SetBool(result != 0);
                        return true;
                    }
                case ValueKind.Int:
                    {
                        int result;
                        if (!int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                        {
                            return false;
                        }
                        SetInt(result);
                        return true;
                    }
                case ValueKind.Float:
                    {
                        float result;
                        if (!float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                        {
                            return false;
                        }
                        SetFloat(result);
                        return true;
                    }
                case ValueKind.String:
                    // string.ToString with a format provider returns the same text, so the string
                    // is stored unchanged.
                    SetString(val.ToString(CultureInfo.InvariantCulture));
                    return true;
                case ValueKind.Object:
                    SetObject(val);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts through the TryGet* helpers: a Bool target accepts almost any object because
        /// TryGetBool treats unknown non-null objects as true, while Int and Float targets accept
        /// only bools, numbers and parsable text and otherwise return false without changing
        /// anything. A String target stores the object's ToString text.
        /// </summary>
        public bool TryAssignObject(object val)
        {
            switch (Kind)
            {
                case ValueKind.Bool:
                    bool boolVal;
                    if (!TryGetBool(val, out boolVal))
                    {
                        return false;
                    }
                    SetBool(boolVal);
                    return true;
                case ValueKind.Int:
                    int intVal;
                    if (!TryGetInt(val, out intVal))
                    {
                        return false;
                    }
                    SetInt(intVal);
                    return true;
                case ValueKind.Float:
                    float floatVal;
                    if (!TryGetFloat(val, out floatVal))
                    {
                        return false;
                    }
                    SetFloat(floatVal);
                    return true;
                case ValueKind.String:
                    SetString(val.ToString());
                    return true;
                case ValueKind.Object:
                    SetObject(val);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Lossy conversion that always switches to the requested kind. Each case reads the old
        /// value through an accessor while Kind still has its old tag, because the accessor is
        /// evaluated as the setter's argument before the setter changes Kind. For example, String
        /// "abc" becomes Int 0 and Float 2.5f becomes Int 2 by round-half-to-even. A kind not
        /// listed leaves the value unchanged.
        /// </summary>
        public void ConvertToKind(ValueKind newType)
        {
            if (Kind == newType)
                return;

            switch (newType)
            {
                case ValueKind.Null:
                    SetEmpty();
                    break;
                case ValueKind.Bool:
                    // Goes through AsBool, so String "abc" becomes true here, because ParseBool
                    // treats any non-empty text that is not a number as true.
                    SetBool(AsBool());
                    break;
                case ValueKind.Int:
                    SetInt(AsInt());
                    break;
                case ValueKind.Float:
                    SetFloat(AsFloat());
                    break;
                case ValueKind.String:
                    SetString(ToString());
                    break;
                case ValueKind.Object:
                    SetObject(AsObject());
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Checked conversion that changes the kind in place only when the old value converts; on
        /// false the kind and reference stay as they were. Unlike ConvertToKind it writes the
        /// target slot directly and, when leaving the String or Object kind for a Bool, Int or
        /// Float, clears ObjectValue so the old reference is no longer held. A requested kind not
        /// listed falls through to the final false.
        /// </summary>
        public bool TryChangeKind(ValueKind newType)
        {
            if (Kind == newType)
                return true;

            bool boolVal;
            switch (newType)
            {
                case ValueKind.Null:
                    SetEmpty();
                    return true;
                case ValueKind.Bool:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            // A Null value converts to the zero of the target kind: false here, 0
                            // for Int, 0f for Float, and a null reference for String or Object.
                            IntValue = 0;
                            Kind = newType;
                            return true;
                        case ValueKind.Int:
                            {
                                // Normalises any nonzero int to 1 so the stored bool is always 1
                                // or 0.
                                IntValue = (IntValue == 0 ? 0 : 1);
                                Kind = newType;
                                return true;
                            }
                        case ValueKind.Float:
                            {
                                IntValue = FloatValue.Equals(0f) ? 0 : 1;
                                Kind = newType;
                                return true;
                            }
                        case ValueKind.String:
                            // ParseBool reports success for every non-null string, so this branch
                            // fails only when the reference is null; "0" converts to false and
                            // "abc" to true.
                            if (ObjectValue == null || !ParseBool(ObjectValue.ToString(), out boolVal))
                            {
                                return false;
                            }
                            ObjectValue = null;
                            IntValue = (boolVal ? 1 : 0);
                            Kind = newType;
                            return true;
                        case ValueKind.Object:
                            // TryGetBool reports success on every path that does not throw, and a
                            // null reference converts to false, so this branch does not return
                            // false.
                            if (!TryGetBool(ObjectValue, out boolVal))
                            {
                                return false;
                            }
                            IntValue = (boolVal ? 1 : 0);
                            ObjectValue = null;
                            Kind = newType;
                            return true;
                    }
                    break;
                case ValueKind.Int:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            IntValue = 0;
                            Kind = newType;
                            return true;
                        case ValueKind.Bool:
                            IntValue = (IntValue == 0 ? 0 : 1);
                            Kind = newType;
                            return true;
                        case ValueKind.Float:
                            // Convert.ToInt32 rounds to the nearest integer with ties to even, so
                            // 2.5f gives 2 and 3.5f gives 4; NaN or a value outside the Int32
                            // range throws OverflowException.
                            IntValue = Convert.ToInt32(FloatValue);
                            Kind = newType;
                            return true;
                        case ValueKind.String:
                            // int.TryParse writes IntValue even when it fails, storing 0 and
                            // thereby zeroing the shared FloatValue, but the kind stays String and
                            // ObjectValue is untouched, so the visible value is unchanged. Only
                            // plain integer text such as "-12" succeeds; "2.0" and "1e3" fail
                            // here.
                            if (ObjectValue == null || !int.TryParse(ObjectValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out IntValue))
                            {
                                return false;
                            }
                            ObjectValue = null;
                            Kind = newType;
                            return true;
                        case ValueKind.Object:
                            // TryGetInt also writes its out slot on failure; the kind stays
                            // Object, so the reference remains the value. Null and types such as a
                            // custom object fail here.
                            if (!TryGetInt(ObjectValue, out IntValue))
                            {
                                return false;
                            }
                            ObjectValue = null;
                            Kind = newType;
                            return true;
                    }
                    break;
                case ValueKind.Float:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            FloatValue = 0f;
                            Kind = newType;
                            return true;
                        case ValueKind.Bool:
                            FloatValue = (IntValue == 0 ? 0f : 1f);
                            Kind = newType;
                            return true;
                        case ValueKind.Int:
                            // Ints beyond 2^24 in magnitude can round when widened, so this
                            // direction can change the number even though it always succeeds.
                            FloatValue = Convert.ToSingle(IntValue);
                            Kind = newType;
                            return true;
                        case ValueKind.String:
                            // NumberStyles.Float accepts a decimal point, a sign and an exponent,
                            // so "1e3" gives 1000f; a failed parse only clobbers the unused
                            // numeric slot and leaves the kind String.
                            if (ObjectValue == null || !float.TryParse(ObjectValue.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out FloatValue))
                            {
                                return false;
                            }
                            ObjectValue = null;
                            Kind = newType;
                            return true;
                        // TryGetFloat fails for null and for objects that are not bools, numbers
                        // or strings, leaving the kind Object and the reference in place.
                        case ValueKind.Object:
                            if (!TryGetFloat(ObjectValue, out FloatValue))
                            {
                                return false;
                            }
                            ObjectValue = null;
                            Kind = newType;
                            return true;
                    }
                    break;
                case ValueKind.String:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            ObjectValue = null;
                            Kind = newType;
                            return true;
                        case ValueKind.Bool:
                            // The text matches what ToString prints for a Bool, so converting back
                            // through TryChangeKind to Bool restores the same value.
                            ObjectValue = IntValue == 0 ? "false" : "true";
                            Kind = newType;
                            return true;
                        case ValueKind.Int:
                            ObjectValue = IntValue.ToString(CultureInfo.InvariantCulture);
                            Kind = newType;
                            return true;
                        case ValueKind.Float:
                            ObjectValue = FloatValue.ToString(CultureInfo.InvariantCulture);
                            Kind = newType;
                            return true;
                        case ValueKind.Object:
                            // A null object becomes the literal text "null", matching what
                            // ToString showed for it, rather than a null string.
                            ObjectValue = (ObjectValue != null ? ObjectValue.ToString() : "null");
                            Kind = newType;
                            return true;
                    }
                    break;
                case ValueKind.Object:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            ObjectValue = null;
                            Kind = newType;
                            return true;
                        case ValueKind.Bool:
                            // Bools are boxed as a bool here, whereas AsObject boxes a Bool kind
                            // as the int 1 or 0.
                            ObjectValue = (IntValue == 0 ? false : true);
                            Kind = newType;
                            return true;
                        case ValueKind.Int:
                            ObjectValue = IntValue;
                            Kind = newType;
                            return true;
                        case ValueKind.Float:
                            ObjectValue = FloatValue;
                            Kind = newType;
                            return true;
                        // The reference already holds the string, so only the tag changes.
                        case ValueKind.String:
                            Kind = newType;
                            return true;
                    }
                    break;
            }

            return false;
        }
        /// <summary>
        /// Predicts TryChangeKind without changing anything, running the same parse or TryGet call
        /// into throwaway locals. Conversions to String or Object, and from Null, Bool, Int or
        /// Float to a Bool, Int or Float kind, always report true; only text and object sources can
        /// report false. A requested kind not listed reports false.
        /// </summary>
        public bool CanChangeKind(ValueKind newType)
        {
            if (Kind == newType)
                return true;

            bool boolVal;
            int intVal;
            float floatVal;
            switch (newType)
            {
                case ValueKind.Null:
                    return true;
                case ValueKind.Bool:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            return true;
                        case ValueKind.Int:
                            return true;
                        case ValueKind.Float:
                            return true;
                        case ValueKind.String:
                            // Matches TryChangeKind: false only when the string reference is null,
                            // since ParseBool succeeds for any other text.
                            return (ObjectValue == null ? false : ParseBool(ObjectValue.ToString(), out boolVal));
                        case ValueKind.Object:
                            return TryGetBool(ObjectValue, out boolVal);
                    }
                    break;
                case ValueKind.Int:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            return true;
                        case ValueKind.Bool:
                            return true;
                        case ValueKind.Float:
                            return true;
                        case ValueKind.String:
                            if (ObjectValue == null)
                                return false;
                            return int.TryParse(ObjectValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out intVal);
                        case ValueKind.Object:
                            return TryGetInt(ObjectValue, out intVal);
                    }
                    break;
                case ValueKind.Float:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            return true;
                        case ValueKind.Bool:
                            return true;
                        case ValueKind.Int:
                            return true;
                        case ValueKind.String:
                            if (ObjectValue == null)
                                return false;
                            return float.TryParse(ObjectValue.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatVal);
                        case ValueKind.Object:
                            return TryGetFloat(ObjectValue, out floatVal);
                    }
                    break;
                case ValueKind.String:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            return true;
                        case ValueKind.Bool:
                            return true;
                        case ValueKind.Int:
                            return true;
                        case ValueKind.Float:
                            return true;
                        case ValueKind.Object:
                            return true;
                    }
                    break;
                case ValueKind.Object:
                    switch (Kind)
                    {
                        case ValueKind.Null:
                            return true;
                        case ValueKind.Bool:
                            return true;
                        case ValueKind.Int:
                            return true;
                        case ValueKind.Float:
                            return true;
                        case ValueKind.String:
                            return true;
                    }
                    break;
            }

            return false;
        }
        #endregion
        #region ToValue
        /// <summary>
        /// Reads the value as a bool without ever failing: a Float is true for any value other than
        /// 0, including NaN because NaN.Equals(0f) is false; text goes through ParseBool, objects
        /// through TryGetBool, and the Null kind and any kind not listed give false.
        /// </summary>
        public bool AsBool()
        {
            switch (Kind)
            {
                case ValueKind.Bool:
                    return (IntValue != 0);
                case ValueKind.Int:
                    return (IntValue != 0);
                case ValueKind.Float:
                    return (false == FloatValue.Equals(0f));
                case ValueKind.String:
                    bool val1 = false;
                    if (ObjectValue != null)
                    {
                        // ParseBool's success flag is ignored; for a non-null string it always
                        // settles on true or false, and a null reference keeps the default false.
                        ParseBool(ObjectValue.ToString(), out val1);
                    }
                    return val1;
                case ValueKind.Object:
                    bool val2;
                    // TryGetBool assigns val2 on every path that does not throw, so its decision
                    // is returned directly.
                    TryGetBool(ObjectValue, out val2);
                    return val2;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads the value as an int without failing on content: Bool gives 1 or 0, Float is
        /// rounded by Convert.ToInt32 (2.5f to 2, 3.5f to 4, OverflowException when out of range),
        /// text must be plain integer text or 0 is returned, and objects go through TryGetInt,
        /// which also yields 0 on failure.
        /// </summary>
        public int AsInt()
        {
            switch (Kind)
            {
                case ValueKind.Bool:
                    {
                        if (IntValue == 0)
                            return 0;
                        else
                            return 1;
                    }
                case ValueKind.Int:
                    {
                        return IntValue;
                    }
                case ValueKind.Float:
                    {
                        return Convert.ToInt32(FloatValue);
                    }
                case ValueKind.String:
                    {
                        int resultTmp = 0;
                        if (ObjectValue != null)
                        {
                            // Uses NumberStyles.Integer, so "2.0" and "1e3" read as 0 here, while
                            // TryGetInt, used for the Object kind, parses text with
                            // NumberStyles.Float and accepts an exponent such as "1e3".
                            int.TryParse(ObjectValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out resultTmp);
                        }
                        return resultTmp;
                    }
                case ValueKind.Object:
                    {
                        int resultTmp;
                        TryGetInt(ObjectValue, out resultTmp);
                        return resultTmp;
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same scheme as AsInt with float results: an Int widens through Convert.ToSingle, text
        /// parses with NumberStyles.Float in the invariant culture so "1.5" gives 1.5f whatever the
        /// current culture, and a failed parse or unknown object gives 0f.
        /// </summary>
        public float AsFloat()
        {
            switch (this.Kind)
            {
                case ValueKind.Bool:
                    {
                        if (IntValue == 0)
                            return 0f;
                        else
                            return 1f;
                    }
                case ValueKind.Int:
                    {
                        return Convert.ToSingle(IntValue);
                    }
                case ValueKind.Float:
                    {
                        return FloatValue;
                    }
                case ValueKind.String:
                    {
                        float resultTmp = 0;
                        if (ObjectValue != null)
                        {
                            float.TryParse(ObjectValue.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out resultTmp);
                        }
                        return resultTmp;
                    }
                case ValueKind.Object:
                    {
                        float resultTmp;
                        TryGetFloat(ObjectValue, out resultTmp);
                        return resultTmp;
                    }
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Returns the payload boxed: a Bool kind comes back as the int 1 or 0 rather than a bool,
        /// so an Object target filled from a Bool through TryAssignValue or ConvertToKind holds an
        /// int. String and Object kinds return the stored reference itself.
        /// </summary>
        public object AsObject()
        {
            switch (this.Kind)
            {
                case ValueKind.Null:
                    return null;
                case ValueKind.Int:
                    return IntValue;
                case ValueKind.Bool:
                    return IntValue;
                case ValueKind.Float:
                    return FloatValue;
                case ValueKind.Object:
                    return ObjectValue;
                case ValueKind.String:
                    return ObjectValue;
                default:
                    return null;
            }
        }
        #endregion
        #region Static Methods
        /// <summary>
        /// Decides a bool from text and reports failure only for a null string. The tests run in
        /// order: the words "true" and "false" in any case, then bool.TryParse, which also accepts
        /// them with surrounding whitespace, then any invariant-culture number, where 0 means false
        /// and anything else true, and finally any remaining text, which is true when non-empty. So
        /// "FALSE" and "0.0" give false, "2" and "no" give true, and "" gives false with a success
        /// result.
        /// </summary>
        public static bool ParseBool(string p, out bool val)
        {
            if (p == null)
            {
                val = false;
                return false;
            }
            else if (p.Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                val = true;
                return true;
            }
            else if (p.Equals("false", StringComparison.InvariantCultureIgnoreCase))
            {
                val = false;
                return true;
            }
            else if (bool.TryParse(p, out val))
            {
                return true;
            }
            else
            {
                float resultTmp;
                if (float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out resultTmp))
                {
                    val = (resultTmp.Equals(0f) ? false : true);
                    return true;
                }
                val = string.IsNullOrEmpty(p) ? false : true;
                return true;
            }
        }
        /// <summary>
        /// Reads a boxed value as a bool. The listed numeric types go through Convert.ToInt32,
        /// which rounds, so 0.4 gives false and 0.6 gives true, and values out of Int32 range throw
        /// OverflowException. long and ulong are not listed, so they reach the final branch, where
        /// any non-null object, 0L included, counts as true. Strings go to ParseBool, and null
        /// gives false, still with a success result.
        /// </summary>
        public static bool TryGetBool(object p, out bool val)
        {
            if (p is bool)
            {
                val = (bool)p;
                return true;
            }
            else if (
                p is int
                || p is short
                || p is sbyte
                || p is uint
                || p is ushort
                || p is byte
                || p is float
                || p is double
                )
            {
                val = (Convert.ToInt32(p) == 0 ? false : true);
                return true;
            }
            else
            {
                string s = p as string;
                if (s != null)
                {
                    return ParseBool(s, out val);
                }
                val = (p == null) ? false : true;
                return true;
            }
        }
        /// <summary>
        /// Reads a boxed value as an int. Numbers go through Convert.ToInt32, which rounds floats
        /// and doubles to the nearest integer with ties to even and throws OverflowException when
        /// the value does not fit. Strings parse with NumberStyles.Float, so "1e3" gives 1000.
        /// Anything else, including null, yields 0 and false.
        /// </summary>
        public static bool TryGetInt(object p, out int val)
        {
            if (p is bool)
            {
                val = (bool)p ? 1 : 0;
                return true;
            }
            else if (
                p is long
                || p is int
                || p is short
                || p is sbyte
                || p is ulong
                || p is uint
                || p is ushort
                || p is byte
                || p is float
                || p is double
                )
            {
                val = Convert.ToInt32(p);
                return true;
            }
            else
            {
                string s = p as string;
                if (s != null)
                {
                    return int.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
                }
                val = 0;
                return false;
            }
        }
        /// <summary>
        /// Same shape as TryGetInt with float results: bools give 1f or 0f, doubles narrow to float
        /// and large longs lose precision, strings parse with NumberStyles.Float in the invariant
        /// culture, and unknown types or null yield 0f and false.
        /// </summary>
        public static bool TryGetFloat(object p, out float val)
        {
            if (p is bool)
            {
                val = (bool)p ? 1 : 0;
                return true;
            }
            else if (
                p is long
                || p is int
                || p is short
                || p is sbyte
                || p is ulong
                || p is uint
                || p is ushort
                || p is byte
                || p is float
                || p is double
                )
            {
                val = Convert.ToSingle(p);
                return true;
            }
            else
            {
                string s = p as string;
                if (s != null)
                {
                    return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
                }
                val = 0;
                return false;
            }
        }

        #endregion

        #region Operators

        /// <summary>
        /// Both equality operators compare identity only, so two DataValue instances holding the
        /// same int are not ==; use Equals, EqualsValue or IsEqual to compare contents.
        /// </summary>
        public static bool operator ==(DataValue a, DataValue b)
        {
            return System.Object.ReferenceEquals(a, b);
        }

        public static bool operator !=(DataValue a, DataValue b)
        {
            return !System.Object.ReferenceEquals(a, b);
        }

        /// <summary>
        /// The implicit conversions read through the accessors and so never fail on content, but
        /// the operand must not be a null reference, since the accessor is called on it.
        /// </summary>
        public static implicit operator bool(DataValue a)
        {
            return a.AsBool();
        }

        public static implicit operator int(DataValue a)
        {
            return a.AsInt();
        }

        public static implicit operator float(DataValue a)
        {
            return a.AsFloat();
        }

        /// <summary>
        /// Goes through ToString, so an Object holding null converts to "null" while a String
        /// holding null converts to empty text.
        /// </summary>
        public static implicit operator string(DataValue a)
        {
            return a.ToString();
        }
        #endregion
        #region Serialize/Deserialize Method
        /// <summary>
        /// Writes the kind as an int, then a payload chosen by that kind: a bool, an int, a float
        /// or the printed text. Null and Object kinds write only the kind, so an object reference
        /// is never persisted. The result is true on every path.
        /// </summary>
        public static bool WriteValue(Serialization.AttributeWriter serializer, DataValue v)
        {
            serializer.Write((int)v.GetKind());
            switch (v.GetKind())
            {
                case ValueKind.Bool:
                    serializer.Write(v.AsBool());
                    break;
                case ValueKind.Int:
                    serializer.Write(v.AsInt());
                    break;
                case ValueKind.Float:
                    serializer.Write(v.AsFloat());
                    break;
                case ValueKind.String:
                    serializer.Write(v.ToString());
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Reads the kind number and then the matching payload, in the same order WriteValue wrote
        /// them; only the kind read is checked for failure. An Object kind comes back through
        /// SetNull because no payload was written for it, and an unrecognised kind number leaves v
        /// unchanged while still returning true.
        /// </summary>
        public static bool ReadValue(Serialization.AttributeReader deserializer, DataValue v)
        {
            int vType;
            if (!deserializer.Read(out vType))
            {
                return false;
            }

            switch ((ValueKind)vType)
            {
                case ValueKind.Null:
                    v.SetEmpty();
                    break;
                case ValueKind.Bool:
                    v.SetBool(Serialization.ReaderExtensions.ReadBool(deserializer));
                    break;
                case ValueKind.Int:
                    v.SetInt(Serialization.ReaderExtensions.ReadInt32(deserializer));
                    break;
                case ValueKind.Float:
                    v.SetFloat(Serialization.ReaderExtensions.ReadSingle(deserializer));
                    break;
                case ValueKind.String:
                    v.SetString(Serialization.ReaderExtensions.ReadString(deserializer));
                    break;
                case ValueKind.Object:
                    v.SetNull();
                    break;
            }
            return true;
        }
        #endregion
        #region Overload Methods
        /// <summary>
        /// Dispatches to the comparison helper for the requested mode; an unknown mode returns
        /// false.
        /// </summary>
        public static bool EvaluateComparison(DataValue a, DataValue b, CompareMode compareType)
        {
            switch (compareType)
            {
                case CompareMode.Equal:
                    return IsEqual(a, b);
                case CompareMode.NotEqual:
                    return IsNotEqual(a, b);
                case CompareMode.Greater:
                    return IsGreater(a, b);
                case CompareMode.GreaterOrEqual:
                    return IsGreaterOrEqual(a, b);
                case CompareMode.Less:
                    return IsLess(a, b);
                case CompareMode.LessOrEqual:
                    return IsLessOrEqual(a, b);
                default:
                    return false;
            }
        }
        /// <summary>
        /// Cross-kind equality. The same instance, including two null references, is equal, and
        /// exactly one null reference is unequal. Bool and Int compare as ints, so true equals 1;
        /// Bool or Int against a Float compare as floats, so 2 equals 2.0f; a String paired with a
        /// bool or number compares printed text, so "5" equals 5. Null equals only Null, and an
        /// Object equals only an Object holding the same reference.
        /// </summary>
        public static bool IsEqual(DataValue a, DataValue b)
        {
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }
            if ((null == a) || (null == b))
            {
                return false;
            }
            switch (a.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                                return false;
                            case ValueKind.Int:
                                return false;
                            case ValueKind.Float:
                                return false;
                            case ValueKind.String:
                                return false;
                        }
                        // Null against Object has no case here and falls through to the final
                        // false.
                        break;
                    }
                case ValueKind.Bool:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                                return (a.AsBool() == b.AsBool());
                            case ValueKind.Int:
                                return (a.AsInt() == b.AsInt());
                            case ValueKind.Float:
                                float val1 = a.AsFloat();
                                return (val1.Equals(b.AsFloat()));
                            case ValueKind.String:
                                // Compares the printed text, so Bool true equals String "true" but
                                // not String "1".
                                return (a.ToString() == b.ToString());
                        }
                        break;
                    }
                case ValueKind.Int:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() == b.AsInt());
                            case ValueKind.Float:
                                float val2 = a.AsFloat();
                                return (val2.Equals(b.AsFloat()));
                            case ValueKind.String:
                                return (a.ToString() == b.ToString());
                        }
                        break;
                    }
                // Float against String is not compared as text here and always gives false, for
                // example 2.5f and "2.5", while String against Float below does compare text, so
                // the result depends on argument order.
                case ValueKind.Float:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                return (a.AsFloat().Equals(b.AsFloat()));
                            case ValueKind.String:
                                return false;
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                return (a.ToString() == b.ToString());
                        }
                        break;
                    }
                case ValueKind.Object:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                return false;
                            case ValueKind.Object:
                                // Reads ObjectValue directly, so two Object values that both hold
                                // null are equal.
                                return System.Object.ReferenceEquals(a.ObjectValue, b.ObjectValue);
                        }
                        break;
                    }
                default:
                    break;
            }
            return false;
        }
        /// <summary>
        /// Mostly the opposite of IsEqual, but not a pure negation: Float against String compares
        /// text here, so 2.5f and "2.5" are neither equal nor not-equal; an Object against any
        /// other kind returns false; and Null against Object has no case and reaches the final
        /// true.
        /// </summary>
        public static bool IsNotEqual(DataValue a, DataValue b)
        {
            if (System.Object.ReferenceEquals(a, b))
            {
                return false;
            }
            if ((null == a) || (null == b))
            {
                return true;
            }
            switch (a.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                                return true;
                            case ValueKind.Int:
                                return true;
                            case ValueKind.Float:
                                return true;
                            case ValueKind.String:
                                return true;
                        }
                        break;
                    }
                case ValueKind.Bool:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                                return (a.AsBool() != b.AsBool());
                            case ValueKind.Int:
                                return (a.AsInt() != b.AsInt());
                            case ValueKind.Float:
                                float val1 = a.AsFloat();
                                return (!val1.Equals(b.AsFloat()));
                            case ValueKind.String:
                                return (a.ToString() != b.ToString());
                        }
                        break;
                    }
                case ValueKind.Int:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() != b.AsInt());
                            case ValueKind.Float:
                                float val2 = a.AsFloat();
                                return (!val2.Equals(b.AsFloat()));
                            case ValueKind.String:
                                return (a.ToString() != b.ToString());
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                return (!a.AsFloat().Equals(b.AsFloat()));
                            case ValueKind.String:
                                return (a.ToString() != b.ToString());
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                return (a.ToString() != b.ToString());
                        }
                        break;
                    }
                case ValueKind.Object:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                return false;
                            case ValueKind.Object:
                                return (!System.Object.ReferenceEquals(a.ObjectValue, b.ObjectValue));
                        }
                        break;
                    }
            }
            return true;
        }
        /// <summary>
        /// Orders values across kinds. A null reference sorts lowest, so a null a is never greater
        /// and any non-null a is greater than a null b; the Null kind sorts below every other
        /// listed kind. Bool and Int compare as ints, any Float makes a float comparison, and any
        /// pair involving a String compares printed text with invariant-culture ordering, so 10 is
        /// not greater than "9" because "10" sorts before "9". An Object on either side gives
        /// false.
        /// </summary>
        public static bool IsGreater(DataValue a, DataValue b)
        {
            if (System.Object.ReferenceEquals(a, b))
            {
                return false;
            }
            if (System.Object.ReferenceEquals(a, null))
            {
                return false;
            }
            if (System.Object.ReferenceEquals(b, null))
            {
                return true;
            }
            switch (a.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                                return false;
                            case ValueKind.Int:
                                return false;
                            case ValueKind.Float:
                                return false;
                            case ValueKind.String:
                                return false;
                        }
                        break;
                    }
                case ValueKind.Bool:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() > b.AsInt());
                            case ValueKind.Float:
                                return (a.AsFloat() > b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) > 0);
                        }
                        break;
                    }
                case ValueKind.Int:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() > b.AsInt());
                            case ValueKind.Float:
                                return (a.AsFloat() > b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) > 0);
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                return (a.AsFloat() > b.AsFloat());
                            case ValueKind.String:
                                return(string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) > 0);
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                return(string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) > 0);
                        }
                        break;
                    }
            }
            return false;
        }
        /// <summary>
        /// Mirror of IsGreater: a null reference or the Null kind sorts first, so IsLess(null, x)
        /// is true for any non-null x and a Null kind is less than Bool, Int, Float and String.
        /// Numbers and text follow the same rules as IsGreater, and an Object on either side,
        /// including Null against Object, gives false.
        /// </summary>
        public static bool IsLess(DataValue a, DataValue b)
        {
            if (System.Object.ReferenceEquals(a, b))
            {
                return false;
            }
            if (System.Object.ReferenceEquals(a, null))
            {
                return true;
            }
            if (System.Object.ReferenceEquals(b, null))
            {
                return false;
            }
            switch (a.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                                return true;
                            case ValueKind.Int:
                                return true;
                            case ValueKind.Float:
                                return true;
                            case ValueKind.String:
                                return true;
                        }
                        break;
                    }
                case ValueKind.Bool:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() < b.AsInt());
                            case ValueKind.Float:
                                return (a.AsFloat() < b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) < 0);
                        }
                        break;
                    }
                case ValueKind.Int:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() < b.AsInt());
                            case ValueKind.Float:
                                return (a.AsFloat() < b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) < 0);
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                return (a.AsFloat() < b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) < 0);
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) < 0);
                        }
                        break;
                    }
            }
            return false;
        }
        /// <summary>
        /// Same ordering as IsGreater with ties included: the same instance, and two Null kinds,
        /// count as equal, and a Null kind is not greater than or equal to any other listed kind.
        /// An Object operand still gives false, so this is not always the negation of IsLess, which
        /// also returns false for Object operands.
        /// </summary>
        public static bool IsGreaterOrEqual(DataValue a, DataValue b)
        {
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }
            if (System.Object.ReferenceEquals(a, null))
            {
                return false;
            }
            if (System.Object.ReferenceEquals(b, null))
            {
                return true;
            }
            switch (a.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                                return false;
                            case ValueKind.Int:
                                return false;
                            case ValueKind.Float:
                                return false;
                            case ValueKind.String:
                                return false;
                        }
                        break;
                    }
                case ValueKind.Bool:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() >= b.AsInt());
                            case ValueKind.Float:
                                return (a.AsFloat() >= b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) >= 0);
                        }
                        break;
                    }
                case ValueKind.Int:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() >= b.AsInt());
                            case ValueKind.Float:
                                return (a.AsFloat() >= b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) >= 0);
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                return (a.AsFloat() >= b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) >= 0);
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                return(string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) >= 0);
                        }
                        break;
                    }
            }
            return false;
        }
        /// <summary>
        /// Same ordering as IsLess with ties included: a null a, and a Null-kind a against Null,
        /// Bool, Int, Float or String, always give true. Otherwise an Object operand gives false,
        /// unless the two arguments are the same instance.
        /// </summary>
        public static bool IsLessOrEqual(DataValue a, DataValue b)
        {
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }
            if (System.Object.ReferenceEquals(a, null))
            {
                return true;
            }
            if (System.Object.ReferenceEquals(b, null))
            {
                return false;
            }
            switch (a.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return true;
                            case ValueKind.Bool:
                                return true;
                            case ValueKind.Int:
                                return true;
                            case ValueKind.Float:
                                return true;
                            case ValueKind.String:
                                return true;
                        }
                        break;
                    }
                case ValueKind.Bool:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() <= b.AsInt());
                            case ValueKind.Float:
                                return (a.AsFloat() <= b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) <= 0);
                        }
                        break;
                    }
                case ValueKind.Int:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                return (a.AsInt() <= b.AsInt());
                            case ValueKind.Float:
                                return (a.AsFloat() <= b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) <= 0);
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                return (a.AsFloat() <= b.AsFloat());
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) <= 0);
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (b.GetKind())
                        {
                            case ValueKind.Null:
                                return false;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                return (string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCulture) <= 0);
                        }
                        break;
                    }
            }
            return false;
        }
        /// <summary>
        /// a is always the destination and b and c the operands; Negate writes -b into a and
        /// ignores c. Each operation returns false for combinations it does not handle, which in
        /// most such cases leaves a untouched, and an unknown operator returns false.
        /// </summary>
        public static bool ApplyArithmetic(DataValue a, DataValue b, DataValue c, ArithmeticOp arithType)
        {
            switch (arithType)
            {
                case ArithmeticOp.Add:
                    return Add(a, b, c);
                case ArithmeticOp.Subtract:
                    return Subtract(a, b, c);
                case ArithmeticOp.Multiply:
                    return Multiply(a, b, c);
                case ArithmeticOp.Divide:
                    return Divide(a, b, c);
                case ArithmeticOp.Modulo:
                    return Modulo(a, b, c);
                case ArithmeticOp.Negate:
                    return NegateInto(a, b);
                default:
                    return false;
            }
        }
        /// <summary>
        /// Result kind follows the operands: Bool and Int add as ints, so true + true gives Int 2;
        /// any Float makes a Float, so 1 + 2.5f gives 3.5f; any String concatenates printed text,
        /// so 1 + "x" gives "1x". A Null operand acts as identity and a becomes a copy of the other
        /// operand, with two Nulls giving Null. An Object operand on either side returns false and
        /// leaves a unchanged.
        /// </summary>
        public static bool Add(DataValue a, DataValue b, DataValue c)
        {
            switch (b.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.SetEmpty();
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                a.CopyFrom(c);
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Bool:
                case ValueKind.Int:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.CopyFrom(b);
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                // Both operands are read before a is written, so in these computed
                                // cases a may be the same instance as b or c.
                                a.SetInt((b.AsInt() + c.AsInt()));
                                return true;
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() + c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                a.SetString((b.ToString() + c.ToString()));
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.CopyFrom(b);
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() + c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                a.SetString((b.ToString() + c.ToString()));
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.CopyFrom(b);
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                a.SetString((b.ToString() + c.ToString()));
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Numbers subtract with the same kind promotion as Add. A Null left operand negates a
        /// numeric right one, so Null - 3 gives -3, but gives Null against text; a Null right
        /// operand copies the left. When the right operand is a String, or the left is one, the
        /// first occurrence of the right's printed text is removed from the left's printed text, so
        /// 1234 - "23" gives String "14".
        /// </summary>
        public static bool Subtract(DataValue a, DataValue b, DataValue c)
        {
            switch (b.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.SetEmpty();
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                a.SetInt((-c.AsInt()));
                                return true;
                            case ValueKind.Float:
                                a.SetFloat((-c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                a.SetEmpty();
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Bool:
                case ValueKind.Int:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.CopyFrom(b);
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                a.SetInt((b.AsInt() - c.AsInt()));
                                return true;
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() - c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                {
                                    string str = b.ToString();
                                    // An empty right-hand text is found at index 0 and
                                    // Remove(index, 0) changes nothing, so 12 - "" gives String
                                    // "12" rather than Int 12.
                                    int index = str.IndexOf(c.ToString(), StringComparison.InvariantCulture);
                                    if (index >= 0)
                                    {
                                        a.SetString(str.Remove(index, (c.ToString().Length)));
                                    }
                                    else
                                    {
                                        // Text not found: the left Int is kept as a number, so 12
                                        // - "x" stays Int 12.
                                        a.SetInt(b.AsInt());
                                    }
                                    return true;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.CopyFrom(b);
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() - c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                {
                                    string str = b.ToString();
                                    int index = str.IndexOf(c.ToString(), StringComparison.InvariantCulture);
                                    if (index >= 0)
                                    {
                                        a.SetString(str.Remove(index, (c.ToString().Length)));
                                    }
                                    else
                                    {
                                        // Text not found: the left Float is kept as a number, so
                                        // 2.5f - "x" stays Float 2.5f.
                                        a.SetFloat(b.AsFloat());
                                    }
                                    return true;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.CopyFrom(b);
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                {
                                    string str = b.ToString();
                                    int index = str.IndexOf(c.ToString(), StringComparison.InvariantCulture);
                                    if (index >= 0)
                                    {
                                        a.SetString(str.Remove(index, (c.ToString().Length)));
                                    }
                                    else
                                    {
                                        // Text not found: the left text is kept, so "abc" - 5
                                        // gives "abc", while "a5b" - 5 gives "ab".
                                        a.SetString(b.ToString());
                                    }
                                    return true;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Bool and Int multiply as ints and any Float promotes to float, so 3 * 2.5f gives 7.5f
        /// and true * 4 gives Int 4. A Null on either side, or a String on the left, makes a Null
        /// and returns true, except that Float * Null copies the Float. Int * String empties a and
        /// returns false, whereas Float * String returns false with a unchanged; an Object operand
        /// returns false.
        /// </summary>
        public static bool Multiply(DataValue a, DataValue b, DataValue c)
        {
            switch (b.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                a.SetEmpty();
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Bool:
                case ValueKind.Int:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.SetEmpty();
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                a.SetInt((b.AsInt() * c.AsInt()));
                                return true;
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() * c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                a.SetEmpty();
                                return false;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.CopyFrom(b);
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() * c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                return false;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                a.SetEmpty();
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }
            return false;
        }
        /// <summary>
        /// Same kind rules as Multiply. Int division truncates toward zero, so 7 / 2 gives 3 and -7
        /// / 2 gives -3, and an Int divisor of 0 or a Bool divisor of false throws
        /// DivideByZeroException. Float division by zero follows IEEE rules instead, so 1 / 0f
        /// gives positive infinity and 0 / 0f gives NaN.
        /// </summary>
        public static bool Divide(DataValue a, DataValue b, DataValue c)
        {
            switch (b.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                a.SetEmpty();
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Bool:
                case ValueKind.Int:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.SetEmpty();
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                a.SetInt((b.AsInt() / c.AsInt()));
                                return true;
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() / c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                a.SetEmpty();
                                return false;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.CopyFrom(b);
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() / c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                return false;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                a.SetEmpty();
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Same kind rules as Multiply. The int remainder takes the sign of the dividend, so -7 % 3
        /// gives -1 and 7 % -3 gives 1, and a zero int divisor throws DivideByZeroException. Float
        /// remainders follow the same sign rule, so 7.5f % 2 gives 1.5f, and a zero float divisor
        /// gives NaN.
        /// </summary>
        public static bool Modulo(DataValue a, DataValue b, DataValue c)
        {
            switch (b.GetKind())
            {
                case ValueKind.Null:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                a.SetEmpty();
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Bool:
                case ValueKind.Int:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.SetEmpty();
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                                a.SetInt((b.AsInt() % c.AsInt()));
                                return true;
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() % c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                a.SetEmpty();
                                return false;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.Float:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                                a.CopyFrom(b);
                                return true;
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                                a.SetFloat((b.AsFloat() % c.AsFloat()));
                                return true;
                            case ValueKind.String:
                                return false;
                            default:
                                break;
                        }
                        break;
                    }
                case ValueKind.String:
                    {
                        switch (c.GetKind())
                        {
                            case ValueKind.Null:
                            case ValueKind.Bool:
                            case ValueKind.Int:
                            case ValueKind.Float:
                            case ValueKind.String:
                                a.SetEmpty();
                                return true;
                            default:
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }
            return false;
        }


        /// <summary>
        /// Writes -b into a: Bool and Int negate as ints, so true gives Int -1; Float negates as
        /// float; Null and String both give Null. An Object b returns false and leaves a unchanged.
        /// </summary>
        public static bool NegateInto(DataValue a, DataValue b)
        {
            switch (b.GetKind())
            {
                case ValueKind.Null:
                    a.SetEmpty();
                    return true;
                case ValueKind.Bool:
                case ValueKind.Int:
                    a.SetInt(-(b.AsInt()));
                    return true;
                case ValueKind.Float:
                    a.SetFloat(-(b.AsFloat()));
                    return true;
                case ValueKind.String:
                    a.SetEmpty();
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Adds b into a while keeping a's kind, unlike Add, which promotes. Bool combines by
        /// logical OR; Int adds b read through AsInt, so Int 1 plus Float 2.6f gives 4 because
        /// AsInt rounds 2.6f to 3; Float adds b read through AsFloat; String appends b's printed
        /// text. A Null a stays Null yet returns true, and an Object a returns false.
        /// </summary>
        public static bool AddInPlace(DataValue a, DataValue b)
        {
            switch (a.GetKind())
            {
                case ValueKind.Null:
                    return true;
                case ValueKind.Bool:
                    a.SetBool(a.AsBool() || b.AsBool());
                    return true;
                case ValueKind.Int:
                    a.SetInt(a.AsInt() + b.AsInt());
                    return true;
                case ValueKind.Float:
                    a.SetFloat(a.AsFloat() + b.AsFloat());
                    return true;
                case ValueKind.String:
                    a.SetString(a.ToString() + b.ToString());
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// The kind of a wins. A Null a is left alone and the call returns true. For Bool,
        /// "subtract" clears a where b is true, so true - true gives false. For String, the
        /// first occurrence of b's text is removed, and a is left unchanged when that text is not
        /// found. For example, "abcb" minus "b" gives "acb".
        /// </summary>
        public static bool SubtractInPlace(DataValue a, DataValue b)
        {
            switch (a.GetKind())
            {
                case ValueKind.Null:
                    return true;
                case ValueKind.Bool:
                    a.SetBool(a.AsBool() && !b.AsBool());
                    return true;
                case ValueKind.Int:
                    // b is rounded through AsInt first, so 10 minus Float 2.5f gives 8, since
                    // Convert.ToInt32 rounds 2.5 to 2 with ties to even.
                    a.SetInt(a.AsInt() - b.AsInt());
                    return true;
                case ValueKind.Float:
                    // A String b contributes its parsed value, or 0f when the text is not a
                    // number, so 5.5f minus "x" stays 5.5f.
                    a.SetFloat(a.AsFloat() - b.AsFloat());
                    return true;
                case ValueKind.String:
                    {
                        int index = a.ToString().IndexOf(b.ToString(), StringComparison.InvariantCulture);
                        if (index >= 0)
                        {
                            a.SetString(a.ToString().Remove(index, b.ToString().Length));
                        }
                        return true;
                    }
                default:
                    return false;
            }
        }
        #endregion
    }
}
