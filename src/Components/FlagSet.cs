/*
 * Wraps a uint so callers can clear it, OR in flag bits and test for bits, and read back the raw
 * word.
 */
using System.Runtime.CompilerServices;

namespace Components
{
    // A 32-bit set of flags.
    public struct FlagSet
    {
        private uint bagFlags;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Clear()
        {
            bagFlags = 0u;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(uint flags)
        {
            bagFlags |= flags;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool HasFlag(uint flags)
        {
            // This is true if any of the given bits is set, not all of them. For example,
            // HasFlag(5) is true when only bit 1 is set.
            return (bagFlags & flags) != 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator uint(FlagSet bag)
        {
            return bag.bagFlags;
        }
    }
}
