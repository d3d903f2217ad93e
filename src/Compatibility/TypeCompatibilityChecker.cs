using System;
using Components;

namespace Compatibility
{
    /// <summary>
    /// Checks whether a type can be used where another type is expected.
    /// </summary>
    public class TypeCompatibilityChecker : ITypeCompatibilityChecker
    {
        /// <summary>
        /// Determines whether the source type is assignable to the target type.
        /// </summary>
        /// 
        /// <param name="theSource">The source type.</param>
        /// <param name="theTarget">The target type.</param>
        /// 
        /// <returns>
        /// true if compatible, false if not.
        /// </returns>
        bool ITypeCompatibilityChecker.IsCompatible(Type theSource, Type theTarget)
        {
            // The check runs from target to source, so a derived source type passes for a base
            // target and the reverse fails; a null target throws.
            return theTarget.IsAssignableFrom(theSource);
        }
    }
}
