/*
 * A statement node that names a target and a method and owns an ArgumentList of expression nodes
 * as its child. ToString renders the formatted target and method, then each argument separated by
 * a string-table separator, then a closing string-table entry. Target and method name are the only
 * serialised attributes, at indices 1 and 2. Every other index or name is answered locally as
 * unknown rather than passed to the base class.
 */
using System.Text;

using App.Logic;
using Data2;
using Model;
using Serialization;
using db;

namespace Calls
{
    /// <summary>
    /// Statement that calls a named method on a named target with a list of argument expressions.
    /// </summary>
    public class MethodCall : StatementNode, ICallTarget, ICallSource
    {
        public const string InvokeTag = "invoke";

        protected string TargetValue;

        protected string MethodNameValue;

        protected ArgumentList ArgumentsValue;

        /// <summary>
        /// Registers the argument list as a child right away, so every instance, including one made
        /// by Clone, has one.
        /// </summary>
        public MethodCall() : base(InvokeTag)
        {
            this.ArgumentsValue = new ArgumentList();
            this.Add(this.ArgumentsValue);
        }

        /// <summary>
        /// Filled by the static constructor; entry 0 maps to index 1 and entry 1 to index 2.
        /// </summary>
        private static readonly AttributeNameTable sm_AttributeNames;

        public string Target
        {
            get
            {
                return TargetValue;
            }
            set
            {
                TargetValue = value;
            }
        }

        public string MethodName
        {
            get
            {
                return MethodNameValue;
            }
            set
            {
                MethodNameValue = value;
            }
        }

        public ArgumentList Arguments
        {
            get
            {
                return ArgumentsValue;
            }
        }

        public override string ToString()
        {
            // 128 is only the starting capacity; the builder grows as needed.
            StringBuilder aBuilder = new StringBuilder(128);
            {
                // The separator goes before every argument except the first: arguments x and y
                // give x, separator, y.
                bool aWithSeparator = false;
                aBuilder.AppendFormat(StringTable.Get(34276), TargetValue, MethodNameValue);
                foreach (ExpressionNode aElement in ArgumentsValue)
                {
                    if (aWithSeparator)
                    {
                        aBuilder.Append(StringTable.Get(34298));
                    }
                    aBuilder.Append(aElement.ToString());
                    aWithSeparator = true;
                }
                // The closing text is appended even when there are no arguments.
                aBuilder.Append(StringTable.Get(34306));
            }

            return aBuilder.ToString();
        }

        public override string GetTypeName()
        {
            return StringTable.Get(34312);
        }

        /// <summary>
        /// Adds nothing to base disposal.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        #region Clone & Copy 

        /// <summary>
        /// Copies only target and method name; the argument list is left to the base copy.
        /// </summary>
        public override ICopyable Copy(ICopyable theIInstance)
        {
            MethodCall anInstance = theIInstance as MethodCall;

            if (anInstance != null)
            {
                TargetValue = anInstance.TargetValue;
                MethodNameValue = anInstance.MethodNameValue;
            }

            return base.Copy(theIInstance);
        }

        public override ICopyable Clone()
        {
            return new MethodCall().Copy(this);
        }

        #endregion

        #region Attribute 

        /// <summary>
        /// Only indices 1 and 2 are local; everything else returns an empty name rather than
        /// deferring to the base class.
        /// </summary>
        public override string GetAttributeName(int theIndex)
        {
            if (theIndex >= 1 && theIndex < 3)
            {
                return sm_AttributeNames.GetName(theIndex - 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Unknown names give -1 instead of asking the base class.
        /// </summary>
        public override int GetAttributeIndex(string theName)
        {
            // Example: "action" is entry 1 in the table, so it returns 2.
            int index = sm_AttributeNames.IndexOf(theName);
            if (index >= 0)
            {
                return index + 1;
            }
            return -1;
        }

        public override bool SetAttribute(int theIndex, AttributeReader theValue)
        {
            // Any index other than the two local ones returns false and is not passed to the base
            // class.
            switch ((CallAttribute)theIndex)
            {
                case CallAttribute.Target:
                    TargetValue = theValue.ReadString();
                    return true;
                case CallAttribute.MethodName:
                    MethodNameValue = theValue.ReadString();
                    return true;

            }
            return false;
        }

        public override bool GetAttribute(int theIndex, AttributeWriter theValue)
        {
            switch ((CallAttribute)theIndex)
            {
                case CallAttribute.Target:
                    theValue.Write(TargetValue);
                    return true;
                case CallAttribute.MethodName:
                    theValue.Write(MethodNameValue);
                    return true;

            }
            // Unknown indices write nothing and return false.
            return false;
        }

        public override bool IsDefaultAttribute(int theIndex)
        {
            switch ((CallAttribute)theIndex)
            {
                case CallAttribute.Target:
                    // Null and empty both count as default, so an unset target is not written out.
                    return string.IsNullOrEmpty(TargetValue);
                case CallAttribute.MethodName:
                    return string.IsNullOrEmpty(MethodNameValue);
            }
            // Indices outside the two local ones report as not default.
            return false;
        }

        /// <summary>
        /// Index 0 plus the two local attributes.
        /// </summary>
        public override int GetAttributeCount()
        {
            return 3;
        }

        static MethodCall()
        {
            // Target is serialised as "behavior" and the method name as "action", in that order.
            sm_AttributeNames = new AttributeNameTable(new string[] { "behavior", "action" });
        }
        #endregion
    }
}
