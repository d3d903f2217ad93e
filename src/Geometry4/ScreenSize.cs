/*
 * Integer width/height pair kept in the public fields X and Y. Equality compares both components,
 * while the ordering operators compare area only. It converts implicitly to and from Size, parses
 * from and formats to text, and reads and writes through AttributeReader and AttributeWriter. The
 * instance methods TryParse, Serialize and Deserialize wrap the static TryParseInto, WriteTo and
 * ReadFrom; TryParse and Deserialize assign over this. Being a struct, assignments copy it, and
 * Duplicate and the copy constructor make the copy explicit.
 */
using Components;
using Geometry;
using Serialization;
using System;
using System.Globalization;

namespace Geometry4
{
    /// <summary>
    /// 尺寸对象
    /// </summary>
    public struct ScreenSize : ITextParsable, IPersistable
    {
        #region 域 - Zero
        /// <summary>
        /// Set to (0,0) by the static constructor; TryParseInto starts its result from it.
        /// </summary>
        public static readonly ScreenSize Zero;
        #endregion
        #region 域 - X
        public int X;
        #endregion
        #region 域 - Y
        public int Y;
        #endregion

        #region 构造函数 - ScreenSize(int, int)
        public ScreenSize(int theX, int theY)
        {
            this.X = theX;
            this.Y = theY;
        }
        #endregion
        #region 构造函数 - ScreenSize(ScreenSize)
        public ScreenSize(ScreenSize theSource)
        {
            this.X = theSource.X;
            this.Y = theSource.Y;
        }
        #endregion

        #region 属性 - X
        public int GetX()
        {
            return this.X;
        }
        public void SetX(int value)
        {
            this.X = value;
        }
        #endregion
        #region 属性 - Y
        public int GetY()
        {
            return this.Y;
        }
        public void SetY(int value)
        {
            this.Y = value;
        }
        #endregion

        #region 属性 - IsNonNegative
        public bool IsNonNegative()
        {
            return this.X >= 0 && this.Y >= 0;
        }
        #endregion
        #region 属性 - IsZero
        public bool IsZero()
        {
            return this.X == 0 && this.Y == 0;
        }
        #endregion

        #region 属性 - Area
        /// <summary>
        /// 获取面积
        /// </summary>
        /// <value>面积</value>
        public int Area()
        {
            // Int product of the two components; e.g. (1920,1080) gives 2073600. Negative
            // components are not rejected, so (-2,3) has area -6.
            return this.X * this.Y;
        }
        #endregion
        #region 属性 - Ratio
        public float Ratio()
        {
            // A zero height returns 0 instead of dividing; e.g. (16,9) gives about 1.778 and
            // (16,0) gives 0.
            if (this.Y == 0)
            {
                return 0f;
            }
            return (float)this.X / (float)this.Y;
        }
        #endregion

        #region 方法 - Equals
        public override bool Equals(object obj)
        {
            // Unboxes only when obj is a ScreenSize, so any other type, including a boxed Size,
            // compares unequal.
            return obj is ScreenSize && this == (ScreenSize)obj;
        }
        #endregion
        #region 方法 - GetHashCode
        public override int GetHashCode()
        {
            // The two masks are bitwise complements, so each bit of the hash comes from exactly
            // one of X or Y. Equal sizes give equal hashes, as Equals requires.
            return (this.X.GetHashCode() & -1431655766) | (this.Y.GetHashCode() & 1431655765);
        }
        #endregion
        #region 方法 - ToString
        public override string ToString()
        {
            return this.ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region 方法 - ToString
        /// <summary>
        /// 将值转换为它的等效字符串表示形式。
        /// </summary>
        /// <returns>此实例的等效字符串表示形式。</returns>
        public string ToString(IFormatProvider provider)
        {
            // Writes X, a ';' and Y with no spaces; e.g. (640,480) becomes "640;480".
            return string.Format(provider, "{0}{1}{2}",
                new object[]
                {
                    this.X, ';', this.Y
                }
            );
        }
        #endregion
        #region 方法 - TryParse
        /// <summary>
        /// 从字符串中分析出值
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool TryParse(string s, IFormatProvider provider)
        {
            // Assigning through out this overwrites both fields, including when parsing fails.
            return ScreenSize.TryParseInto(s, provider, out this);
        }
        #endregion
        #region 方法 - Serialize
        /// <summary>
        /// 将值写入缓冲区
        /// </summary>
        /// <param name="source">目标缓冲区对象</param>
        /// <returns>成功返回真, 失败返回假</returns>
        public bool Serialize(AttributeWriter source)
        {
            return ScreenSize.WriteTo(source, this);
        }
        #endregion
        #region 方法 - Deserialize
        /// <summary>
        /// 从字符串流中读取值
        /// </summary>
        /// <param name="source">字符串缓冲区</param>
        /// <returns>成功返回真，失败返回假</returns>
        public bool Deserialize(AttributeReader source)
        {
            return ScreenSize.ReadFrom(source, out this);
        }
        #endregion

        #region 方法 - Assign
        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="theX">X分量</param> 
        /// <param name="theY">Y分量</param> 
        public void Assign(int theX, int theY)
        {
            this.X = theX;
            this.Y = theY;
        }
        #endregion
        #region 方法 - Duplicate 克隆
        /// <summary>
        /// 克隆自身
        /// </summary>
        /// <returns>自身克隆对象的引用</returns>
        public ScreenSize Duplicate()
        {
            return new ScreenSize(this);
        }
        #endregion

        #region 操作符 - ==
        /// <summary>
        /// 判断是否相同
        /// </summary>
        /// <param name="theSize1"></param>
        /// <param name="theSize2"></param>
        /// <returns></returns>
        public static bool operator ==(ScreenSize theSize1, ScreenSize theSize2)
        {
            return theSize1.X == theSize2.X && theSize1.Y == theSize2.Y;
        }
        #endregion
        #region 操作符 - !=
        /// <summary>
        /// 判断是否不同
        /// </summary>
        /// <param name="theSize1"></param>
        /// <param name="theSize2"></param>
        /// <returns></returns>
        public static bool operator !=(ScreenSize theSize1, ScreenSize theSize2)
        {
            return theSize1.X != theSize2.X || theSize1.Y != theSize2.Y;
        }
        #endregion
        #region 操作符 - >
        /// <summary>
        /// 判断是否大于指定的尺寸
        /// </summary>
        /// <param name="theSize1"></param>
        /// <param name="theSize2"></param>
        /// <returns></returns>
        public static bool operator >(ScreenSize theSize1, ScreenSize theSize2)
        {
            // Ordering compares areas only. (2,8) and (4,4) are neither greater nor less than each
            // other, yet == and != still tell them apart.
            return theSize1.Area() > theSize2.Area();
        }
        #endregion
        #region 操作符 - <
        /// <summary>
        /// 判断是否小于指定的尺寸
        /// </summary>
        /// <param name="theSize1"></param>
        /// <param name="theSize2"></param>
        /// <returns></returns>
        public static bool operator <(ScreenSize theSize1, ScreenSize theSize2)
        {
            return theSize1.Area() < theSize2.Area();
        }
        #endregion
        #region 操作符 - >=
        /// <summary>
        /// 判断是否大于等于指定的尺寸
        /// </summary>
        /// <param name="theSize1"></param>
        /// <param name="theSize2"></param>
        /// <returns></returns>
        public static bool operator >=(ScreenSize theSize1, ScreenSize theSize2)
        {
            return theSize1.Area() >= theSize2.Area();
        }
        #endregion
        #region 操作符 - <=
        /// <summary>
        /// 判断是否小于等于指定的尺寸
        /// </summary>
        /// <param name="theSize1"></param>
        /// <param name="theSize2"></param>
        /// <returns></returns>
        public static bool operator <=(ScreenSize theSize1, ScreenSize theSize2)
        {
            return theSize1.Area() <= theSize2.Area();
        }
        #endregion
        #region 操作符 - Size
        /// <summary>
        /// 转换为尺寸类型
        /// </summary>
        /// <param name="theSize"></param>
        /// <returns></returns>
        public static implicit operator Size(ScreenSize theSize)
        {
            return new Size(theSize.X, theSize.Y);
        }
        #endregion
        #region 操作符 - ScreenSize
        /// <summary>
        /// 从尺寸类型转换
        /// </summary>
        /// <param name="theSize"></param>
        /// <returns></returns>
        public static implicit operator ScreenSize(Size theSize)
        {
            return new ScreenSize(theSize.X, theSize.Y);
        }
        #endregion

        #region 方法 - TryParseInto 从字符串中分析出值
        /// <summary>
        /// 从字符串中分析出值
        /// </summary>
        /// <param name="s"></param>
        /// <param name="provider"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryParseInto(string s, IFormatProvider provider, out ScreenSize result)
        {
            // Starts from Zero. If parsing fails after X has parsed, X keeps that value and Y is
            // 0, because int.TryParse leaves 0 in its out argument when it fails.
            result = ScreenSize.Zero;
            // Empty tokens are dropped, so repeated separators produce no empty fields. Only the
            // first two tokens are used; any further tokens are ignored.
            string[] array = s.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (array.Length < 2)
            {
                return false;
            }
            if (!int.TryParse(array[0], NumberStyles.Integer, provider, out result.X))
            {
                return false;
            }
            if (!int.TryParse(array[1], NumberStyles.Integer, provider, out result.Y))
            {
                return false;
            }
            return true;
        }
        #endregion
        #region 方法 - ParseValue 转换成值
        /// <summary>
        /// 转换成值
        /// </summary>
        /// <param name="s"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static ScreenSize ParseValue(string s, IFormatProvider provider)
        {
            string[] array = s.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (array.Length < 2)
            {
                // Fewer than two tokens throws InvalidCastException; a token that is not an
                // integer makes int.Parse throw instead.
                throw new InvalidCastException(string.Format("字符串\"{0}\"不能转换为 {1}类型", s, typeof(ScreenSize)));
            }
            return new ScreenSize
            {
                X = int.Parse(array[0], NumberStyles.Integer, provider),
                Y = int.Parse(array[1], NumberStyles.Integer, provider)
            };
        }
        #endregion
        #region 方法 - WriteTo
        /// <summary>
        /// 将值写入缓冲区
        /// </summary>
        /// <param name="theBufferWriter">缓冲区输出对象</param>
        /// <param name="theSize">被写入的值</param>
        /// <returns>成功返回真, 失败返回假</returns>
        public static bool WriteTo(AttributeWriter theBufferWriter, ScreenSize theSize)
        {
            // X is written before Y, and ReadFrom reads them in the same order.
            if (!theBufferWriter.Write(theSize.X))
            {
                return false;
            }
            if (!theBufferWriter.Write(theSize.Y))
            {
                return false;
            }
            return true;
        }
        #endregion
        #region 方法 - ReadFrom
        /// <summary>
        /// 从字符串流中读取值
        /// </summary>
        /// <param name="theBufferReader">字符串缓冲区</param>
        /// <param name="theSize">值</param>
        /// <returns>成功返回真，失败返回假</returns>
        public static bool ReadFrom(AttributeReader theBufferReader, out ScreenSize theSize)
        {
            if (!theBufferReader.Read(out theSize.X))
            {
                // Any failed read resets the whole value to default (0,0), so a half-read size is
                // never returned.
                theSize = default(ScreenSize);
                return false;
            }
            if (!theBufferReader.Read(out theSize.Y))
            {
                theSize = default(ScreenSize);
                return false;
            }
            return true;
        }
        #endregion

        #region 静态构造函数
        static ScreenSize()
        {
            ScreenSize.Zero = new ScreenSize(0, 0);
        }
        #endregion
    }
}
