/*
 * Provides array-backed collection helpers. ArrayEnumerator steps through the slice [startIndex,
 * endIndex) of an array. ObjectPool keeps returned items in an array used as a stack, resetting
 * them on Take and disposing them on Return. SerializableArray holds a fixed number of
 * default-constructed items and turns them into ';'-joined text or archive entries. Its enumerator
 * supports foreach, and its static helpers choose per-item behaviour by whether TItem counts as
 * IPersistable or ITextParsable, throwing when it counts as neither.
 */
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using Components;
using Serialization;

namespace Enumerators
{
    public class ArrayEnumerator<TValue> : IEnumerator<TValue>
    {
        private int currentIdx;
        private readonly int _startIndex;
        private readonly int _endIndex;
        private TValue[] _collection;

        public ArrayEnumerator(TValue[] collection, int startIndex, int endIndex)
        {
            // The index starts one before startIndex, so the first MoveNext lands on it.
            currentIdx = startIndex - 1;
            _startIndex = startIndex;
            _endIndex = endIndex;
            _collection = collection;
        }

        object IEnumerator.Current
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get { return Current; }
        }

        public TValue Current
        {
            get
            {
                // Current is the default value before the first MoveNext, after the end, and after
                // Dispose.
                if (_collection == null || currentIdx >= _endIndex || currentIdx < 0)
                {
                    return default(TValue);
                }
                return _collection[currentIdx];
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)] public int GetIndex() { return currentIdx; }

        public bool MoveNext()
        {
            // After Dispose the array reference is null, so MoveNext stays false.
            return _collection != null ? ++currentIdx < _endIndex : false;
        }
        public void Reset()
        {
            currentIdx = _startIndex - 1;
        }
        public void Dispose()
        {
            // Dispose only drops the reference; the array and its items are untouched.
            _collection = null;
        }
    }

    // A pool of reusable items kept in a contiguous array.
    public class ObjectPool<TItem> : System.IDisposable where TItem : class, new()
    {
        /// <summary>
        /// Slots [0, pooledCount) hold idle items and the rest are null; the top of the stack is at
        /// pooledCount - 1.
        /// </summary>
        protected TItem[] items;
        protected int pooledCount;

        public ObjectPool()
        { }

        public ObjectPool(int initCapacity)
        {
            EnsureCapacity(initCapacity);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int GetCapacity()
        {
            return items != null ? items.Length : 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetCapacity(int value)
        {
            EnsureCapacity(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int GetPooledCount()
        {
            return pooledCount;
        }

        public void EnsureCapacity(int szCap)
        {
            // The capacity never shrinks, and a negative request is ignored.
            if (items != null && items.Length >= szCap || szCap < 0)
            {
                return;
            }

            // Array.Resize creates the array when items is null and copies existing slots
            // otherwise.
            System.Array.Resize(ref items, szCap);
        }

        public void Dispose()
        {
            if (items != null)
            {
                int itemListCount = items.Length;
                for (int arrIndex = 0; arrIndex < itemListCount; arrIndex++)
                {
                    // Empty slots are null and skipped, so only pooled IDisposable items are
                    // disposed.
                    System.IDisposable item = items[arrIndex] as System.IDisposable;
                    if (item != null)
                    {
                        item.Dispose();
                    }
                    items[arrIndex] = null;
                }

                items = null;
            }

            pooledCount = 0;
        }

        public TItem Take()
        {
            TItem item = null;
            if (pooledCount > 0)
            {
                // The item is popped from the top and its slot cleared, so the pool no longer
                // references an item it has handed out.
                item = items[--pooledCount];
                items[pooledCount] = null;

                // Only reused items are reset; a freshly constructed item is returned as built.
                IResettable resettable = item as IResettable;
                if (resettable != null)
                {
                    resettable.Reset();
                }
            }
            else
            {
                item = new TItem();
            }

            return item;
        }

        public void Return(TItem theItem)
        {
            if (theItem == null)
            {
                return;
            }
            if (items == null || items.Length <= pooledCount)
            {
                // Growth is about 1.5 times plus 2. For example, with 0 items pooled the capacity
                // becomes 2, then 5 at 2 items, then 9 at 5 items.
                EnsureCapacity(pooledCount + (pooledCount >> 1) + 2);
            }
            // The item is disposed when returned, and Take resets it before reuse.
            System.IDisposable IDispose = theItem as System.IDisposable;
            if (IDispose != null)
            {
                IDispose.Dispose();
            }

            items[pooledCount++] = theItem;
        }
    }

    // A fixed-size array of items that can be formatted, parsed and serialized.
    [System.Reflection.DefaultMemberAttribute("Item")]
    public class SerializableArray<TItem> : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<TItem>, System.IDisposable, IPersistable, ITextParsable where TItem : class, new()
    {
        /// <summary>
        /// The length is fixed at construction, and every slot holds its own new TItem.
        /// </summary>
        protected TItem[] items;

        public SerializableArray(int count)
        {
            items = new TItem[count];

            for (int i = 0; i < count; i++)
            {
                items[i] = new TItem();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int GetLength()
        {
            return items.Length;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TItem GetItem(int index)
        {
            return items[index];
        }

        System.Collections.Generic.IEnumerator<TItem> System.Collections.Generic.IEnumerable<TItem>.GetEnumerator()
        {
            return new ArrayEnumerator<TItem>(items, 0, items.Length);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new ArrayEnumerator<TItem>(items, 0, items.Length);
        }

        public override string ToString()
        {
            return ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Items are disposed but kept in the array, so the collection still enumerates them.
        /// </summary>
        public void Dispose()
        {
            int itemListCount = items.Length;

            for (int i = 0; i < itemListCount; i++)
            {
                System.IDisposable item = items[i] as System.IDisposable;
                if (item != null)
                {
                    item.Dispose();
                }
            }
        }

        public string ToString(System.IFormatProvider format)
        {
            return FormatItems(this, format);
        }

        public bool TryParse(string strValue, System.IFormatProvider format)
        {
            return TryParseItems(strValue, format, this);
        }

        public bool Serialize(AttributeWriter theArchive)
        {
            return SerializeItems(theArchive, this);
        }

        public bool Deserialize(AttributeReader theArchive)
        {
            return DeserializeItems(theArchive, this);
        }

        // Helper.

        public TItem Find(System.Predicate<TItem> thePredicate)
        {
            int itemListCount = items.Length;

            for (int i = 0; i < itemListCount; i++)
            {
                // Returns the first match in index order, or null when none matches.
                if (thePredicate(items[i])) { return items[i]; }
            }

            return null;
        }

        public bool Exists(System.Predicate<TItem> thePredicate)
        {
            int itemListCount = items.Length;

            for (int i = 0; i < itemListCount; i++)
            {
                if (thePredicate(items[i])) { return true; }
            }

            return false;
        }

        public void ForEach(System.Action<TItem> theAction)
        {
            int itemListCount = items.Length;

            for (int i = 0; i < itemListCount; i++)
            {
                theAction(items[i]);
            }
        }

        public static bool TryParseItems(string strValue, System.IFormatProvider format, SerializableArray<TItem> theSet)
        {
            System.Type itemType = typeof(TItem);
            if (TypeCompatibility.instance.AreCompatible(itemType, typeof(ITextParsable)))
            {
                // Values are split on Separators.Separators2 with empty entries dropped. Extra
                // values are ignored, and items with no value keep their old contents.
                string[] valueArray = strValue.Split(Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);

                int itemCount = System.Math.Min(valueArray.Length, theSet.GetLength());

                // Each item's TryParse result is not checked, so this returns true even if some
                // items failed to parse.
                for (int i = 0; i < itemCount; i++)
                {
                    (theSet.GetItem(i) as ITextParsable).TryParse(valueArray[i], format);
                }

                return true;
            }

            throw new System.Exception(FormatFlags.ASET_FORMT_EXCEPT1);
        }

        public static string FormatItems(SerializableArray<TItem> theSet, System.IFormatProvider format)
        {
            System.Type itemType = typeof(TItem);
            if (TypeCompatibility.instance.AreCompatible(itemType, typeof(ITextParsable)))
            {
                int itemCount = theSet.GetLength();
                // The buffer is presized at 32 characters per item. Items are joined with ';' in
                // index order.
                System.Text.StringBuilder sb = new System.Text.StringBuilder(itemCount * 32);
                for (int i = 0; i < itemCount; i++)
                {
                    if (i != 0)
                    { sb.Append(';'); }
                    sb.Append((theSet.GetItem(i) as ITextParsable).ToString(format));
                }

                return sb.ToString();
            }

            throw new System.Exception(FormatFlags.ASET_FORMT_EXCEPT2);
        }

        public static bool SerializeItems(AttributeWriter theArchive, SerializableArray<TItem> theSet)
        {
            System.Type itemType = typeof(TItem);
            // IPersistable is tested first, so a type that is both is written through Serialize
            // and not as text.
            if (TypeCompatibility.instance.AreCompatible(itemType, typeof(IPersistable)))
            {
                // Each item's Serialize result is not checked; every item is written and true is
                // returned.
                foreach (TItem item in theSet)
                {
                    (item as IPersistable).Serialize(theArchive);
                }
                return true;
            }

            if (TypeCompatibility.instance.AreCompatible(itemType, typeof(ITextParsable)))
            {
                foreach (TItem item in theSet)
                {
                    // The text form uses the invariant culture, so the archive does not depend on
                    // the current locale.
                    theArchive.Write((item as ITextParsable).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                return true;
            }

            throw new System.NotImplementedException(FormatFlags.ASET_SERIALIZE_TYPE_NULL);
        }

        public static bool DeserializeItems(AttributeReader theArchive, SerializableArray<TItem> theSet)
        {
            System.Type itemType = typeof(TItem);
            if (TypeCompatibility.instance.AreCompatible(itemType, typeof(IPersistable)))
            {
                for (int i = 0; i < theSet.GetLength(); i++)
                {
                    // Reading stops at the first item that fails. Later items keep their old
                    // contents, and the method still returns true.
                    if (!(theSet.GetItem(i) as IPersistable).Deserialize(theArchive)) { break; }
                }

                return true;
            }

            if (TypeCompatibility.instance.AreCompatible(itemType, typeof(ITextParsable)))
            {
                string readStr;
                for (int i = 0; i < theSet.GetLength(); i++)
                {
                    // Reading stops when the archive has no more strings. Each string is parsed in
                    // the invariant culture, and parse failures are not checked.
                    if (!theArchive.Read(out readStr)) { break; }
                    (theSet.GetItem(i) as ITextParsable).TryParse(readStr, System.Globalization.CultureInfo.InvariantCulture);
                }

                return true;
            }

            throw new System.NotImplementedException(FormatFlags.ASET_SERIALIZE_TYPE_NULL);
        }
    }
}
