/*
 * Stores flags as bits in bytes and words. BitSet owns a byte array sized in bytes, so BitSet(2)
 * holds bits 0 to 15, and it sends every read and write through BitOps. BitOps puts bit b in byte
 * b >> 3 at position b & 7, reads indexes past the end as false and drops writes to them. It also
 * has single-byte and 32-bit versions whose index wraps, helpers that join and split 16-bit
 * halves, and a packer that turns a list of flags into one byte.
 */
using UnityEngine;

namespace Bits
{
public class BitSet
{
    protected             byte[]                                               Bytes;
    
    public BitSet(int a)
    {
        // A size of zero or less leaves Bytes null.
        if(a > 0)
        {
            Bytes = new byte[a];
        }
    }
    
    public BitSet(BitSet a)
    {
        // Copies the array contents, so the two sets change independently.
        CopyFrom(a);
    }
    
    public bool this[int a]
    {
        get
        {
            return (BitOps.TestBit(Bytes, a));
        }
        set
        {
            BitOps.AssignBit(Bytes, a, value);
        }
    }
    
    public BitSet CopyFrom(BitSet a)
    {
        if(a.Bytes == null)
        {
            Bytes = null;
            return (this);
        }
        Bytes = new byte[a.Bytes.Length];
        for(int i=0;i < Bytes.Length;i++)
        {
            Bytes[i] = a.Bytes[i];
        }
        return (this);
    }
    
    public void SetBit(int a)
    {
        BitOps.AssignBit(Bytes, a, true);
    }
    
    public void SetBit(int a, bool b)
    {
        BitOps.AssignBit(Bytes, a, b);
    }
    
    public bool GetBit(int a)
    {
        return (BitOps.TestBit(Bytes, a));
    }
    
    public void ClearBit(int a)
    {
        BitOps.AssignBit(Bytes, a, false);
    }
    
    public bool TryClearBit(int a)
    {
        // Returns true only when the bit was set and is now cleared. An unset or out-of-range bit
        // returns false.
        if(!BitOps.TestBit(Bytes, a))
        {
            return (false);
        }
        BitOps.AssignBit(Bytes, a, false);
        return (true);
    }

    public bool AnyBitSet(params int[] theBitIndexes)
    {
        // Stops at the first set bit. An empty argument list returns false.
        foreach(int i in theBitIndexes)
        {
            if(BitOps.TestBit(Bytes, i))
            {
                return (true);
            }
        }
        return (false);
    }
    
    public void ClearAll()
    {
        // Zeros every byte but keeps the array and its size.
        for(int i=0;i < Bytes.Length;i++)
        {
            Bytes[i] = 0;
        }
    }
}

public static class BitOps
{
    public static bool TestBit(byte[] a, int b)
    {
        // Example: b = 10 tests byte 1 with mask 4. A byte index at or past the end reads as
        // false.
        if(a.Length <= b >> 3)
        {
            return (false);
        }
        return ((a[b >> 3] & 1 << (b & 7)) != 0);
    }
    
    public static bool AssignBit(byte[] a, int b, bool g)
    {
        // Writes past the end are dropped and reported as false.
        if(a.Length <= b >> 3)
        {
            return (false);
        }
        if(g)
        {
            a[b >> 3] |= (byte)(1 << (b & 7));
        }
        else
        {
            a[b >> 3] &= (byte)~(1 << (b & 7));
        }
        return (true);
    }
    
    public static bool TestBit(byte a, int b)
    {
        // The index wraps with & 7, so bit 9 of a byte is treated as bit 1.
        return ((a & 1 << (b & 7)) != 0);
    }
    
    public static byte AssignBit(ref byte a, int b, bool g)
    {
        if(g)
        {
            a |= (byte)(1 << (b & 7));
        }
        else
        {
            a &= (byte)~(1 << (b & 7));
        }
        return (a);
    }
    
    public static bool TestBit(uint a, int b)
    {
        // Same as the byte version, but the index wraps with & 31 across 32 bits.
        return ((a & 1 << (b & 31)) != 0);
    }
    
    public static uint AssignBit(ref uint a, int b, bool g)
    {
        if(g)
        {
            a |= (uint)(1 << (b & 31));
        }
        else
        {
            a &= ~(uint)(1 << (b & 31));
        }
        return (a);
    }
    
    public static uint CombineWords(ushort a, ushort b)
    {
        // a fills the low 16 bits and b the high 16, so 0x1234 and 0x5678 give 0x56781234.
        // HighWord and LowWord split the value back.
        return (uint)(a | b << 16);
    }
    
    public static ushort HighWord(uint a)
    {
        return ((ushort)(a >> 16));
    }
    
    public static ushort LowWord(uint a)
    {
        return ((ushort)(a & 0xffffffff));
    }

    public static byte PackBits(params byte[] theBits)
    {
        byte code=0;
        for(int i=0,j=theBits.Length;i < j;i++)
        {
            // Argument i sets bit i when it is nonzero, so (1, 0, 1) gives 5. A ninth argument
            // wraps to bit 0 and overwrites the first.
            AssignBit(ref code, i, theBits[i] != 0);
        }
        return (code);
    }
}
}
