using System;
using Geometry;
using Core2;

namespace Geometry2
{
	/// <summary>
	/// 放置参数
	/// </summary>
	public class Placement : Components.IResettable
	{
		/// <summary>
		/// 区域X值
		/// </summary>
		public float PositionX;
		/// <summary>
		/// 区域Y值
		/// </summary>
		public float PositionY;
		/// <summary>
		/// 区域宽度
		/// </summary>
		public float SizeX;
		/// <summary>
		/// 区域高度
		/// </summary>
		public float SizeY;
		/// <summary>
		/// 原点X值
		/// </summary>
		public float OriginX;
		/// <summary>
		/// 原点Y值
		/// </summary>
		public float OriginY;
		/// <summary>
		/// 顶点色
		/// </summary>
		public Core2.Color2 Tint;
		
		/// <summary>
		/// 构造
		/// </summary>
		public Placement()
		{
			// A new placement takes the same default tint that Reset restores.
			Tint = Core2.Color2.White;
		}
		
		/// <summary>
		/// 获取或设置坐标
		/// </summary>
		public Geometry.Vector22 Position
		{
			get
			{
				return this;
			}
			set
			{
				PositionX = value.X;
				PositionY = value.Y;
			}
		}
		
		/// <summary>
		/// 获取或设置尺寸
		/// </summary>
		public Geometry.Vector22 Size
		{
			get
			{
				return new Geometry.Vector22( SizeX, SizeY );
			}
			set
			{
				SizeX = value.X;
				SizeY = value.Y;
			}
		}
		
		/// <summary>
		/// 获取或设置原点
		/// </summary>
		public Geometry.Vector22 Origin
		{
			get
			{
				return new Geometry.Vector22( OriginX, OriginY );
			}
			set
			{
				OriginX = value.X;
				OriginY = value.Y;
			}
		}
		
		/// <summary>
		/// 获取或设置顶点色
		/// </summary>
		public Core2.Color2 Color
		{
			get
			{
				return Tint;
			}
			set
			{
				Tint = value;
			}
		}
		
		/// <summary>
		/// 判断对象是否相同
		/// </summary>
		/// <param name="a">对象</param>
		/// <returns>如果对象相同返回值为真，否则为假</returns>
		public override bool Equals( object a )
		{
			Placement b = a as Placement;
			return b != null && b == this;
		}
		
		/// <summary>
		/// 计算哈希值
		/// </summary>
		/// <returns>哈希值</returns>
		public override int GetHashCode()
		{
			// SizeY and the origin are not part of the hash; SizeX is mixed in twice.
			return ( PositionX.GetHashCode() & 0xFF ) << 24 | ( PositionY.GetHashCode() & 0xFF ) << 16 | ( SizeX.GetHashCode() & 0xFF ) << 8 | SizeX.GetHashCode() & 0xFF;
		}
		
		/// <summary>
		/// 转换为字符串
		/// </summary>
		/// <returns>字符串</returns>
		public override string ToString()
		{
			return ToString( System.Globalization.CultureInfo.InvariantCulture );
		}
		
		/// <summary>
		/// 转换为字符串
		/// </summary>
		/// <param name="a">区域格式器</param>
		/// <returns>字符串</returns>
		public string ToString( System.IFormatProvider a )
		{
			return string.Format( a, db.StringTable.pae( 1308 ), PositionX, PositionY, SizeX, SizeY, OriginX, OriginY, Tint );
		}
		
		/// <summary>
		/// 增减位置
		/// </summary>
		/// <param name="a">偏移X</param>
		/// <param name="b">偏移Y</param>
		/// <returns>无</returns>
		public void Translate( float a, float b )
		{
			PositionX += a;
			PositionY += b;
		}
		
		/// <summary>
		/// 增减位置
		/// </summary>
		/// <param name="a">偏移</param>
		/// <returns>无</returns>
		public void Translate( Geometry.Vector22 a )
		{
			PositionX += a.X;
			PositionY += a.Y;
		}
		
		/// <summary>
		/// 重置
		/// </summary>
		/// <returns>无</returns>
		public void Reset()
		{
			PositionX = 0f;
			PositionY = 0f;
			SizeX = 0f;
			SizeY = 0f;
			OriginX = 0f;
			OriginY = 0f;
			Tint = Core2.Color2.White;
		}
		
		/// <summary>
		/// 复制数值
		/// </summary>
		/// <param name="a">放置参数</param>
		/// <returns>放置参数</returns>
		public Placement CopyFrom( Placement a )
		{
			PositionX = a.PositionX;
			PositionY = a.PositionY;
			SizeX = a.SizeX;
			SizeY = a.SizeY;
			OriginX = a.OriginX;
			OriginY = a.OriginY;
			Tint = a.Tint;
			return this;
		}

		/// <summary>
		/// 隐式将放置参数转换为坐标
		/// </summary>
		/// <param name="a">放置参数</param>
		/// <returns>坐标</returns>
		public static implicit operator Geometry.Vector22( Placement a )
		{
			return new Geometry.Vector22( a.PositionX, a.PositionY );
		}
		
		/// <summary>
		/// 获取顶点色
		/// </summary>
		/// <param name="a">放置参数</param>
		/// <returns>顶点色</returns>
		public static implicit operator Core2.Color2( Placement a )
		{
			return a.Tint;
		}
		
		/// <summary>
		/// 判断放置参数是否相同
		/// </summary>
		/// <param name="a">放置参数</param>
		/// <param name="b">放置参数</param>
		/// <returns>如果放置参数相同返回值为真，否则为假</returns>
		public static bool operator ==( Placement a, Placement b )
		{
			if( object.ReferenceEquals( a, b ) )
			{
				return true;
			}
			if( object.ReferenceEquals( a, null ) || object.ReferenceEquals( b, null))
			{
				return false;
			}
			// Exact float equality is used, so values that differ only by rounding count as
			// different.
			return a.PositionX.Equals( b.PositionX ) && a.PositionY.Equals( b.PositionY ) && a.SizeX.Equals( b.SizeX ) && a.SizeY.Equals( b.SizeY ) && a.OriginX.Equals( b.OriginX ) && a.OriginY.Equals( b.OriginY ) && a.Tint == b.Tint;
		}
		
		/// <summary>
		/// 判断放置参数是否不同
		/// </summary>
		/// <param name="a">放置参数</param>
		/// <param name="b">放置参数</param>
		/// <returns>如果放置参数不同返回值为真，否则为假</returns>
		public static bool operator !=( Placement a, Placement b )
		{
			if( object.ReferenceEquals( a, b ) )
			{
				return false;
			}
			if( object.ReferenceEquals( a, null ) || object.ReferenceEquals( b, null ) )
			{
				return true;
			}
			return !a.PositionX.Equals( b.PositionX ) || !a.PositionY.Equals( b.PositionY ) || !a.SizeX.Equals( b.SizeX ) || !a.SizeY.Equals( b.SizeY ) || !a.OriginX.Equals( b.OriginX ) || !a.OriginY.Equals( b.OriginY ) || a.Tint != b.Tint;
		}
		
		/// <summary>
		/// 使用矩阵变换放置参数
		/// </summary>
		/// <param name="a">放置参数</param>
		/// <param name="b">矩阵</param>
		/// <param name="g">源放置参数</param>
		/// <returns>无</returns>
		public static void TransformInto( Placement a, Geometry.Matrix2 b, Placement g )
		{
			// Only the position goes through the matrix; size and origin are copied unchanged, so
			// rotation or scale does not affect them.
			a.PositionX = b.M11 * g.PositionX + b.M12 * g.PositionY + b.M13;
			a.PositionY = b.M21 * g.PositionX + b.M22 * g.PositionY + b.M23;
			a.SizeX = g.SizeX;
			a.SizeY = g.SizeY;
			a.OriginX = g.OriginX;
			a.OriginY = g.OriginY;
			a.Tint = g.Tint;
			return;
		}
		
		/// <summary>
		/// 混合放置参数
		/// </summary>
		/// <param name="a">放置参数</param>
		/// <param name="b">放置参数1</param>
		/// <param name="g">放置参数2</param>
		/// <param name="o">时间</param>
		/// <returns>无</returns>
		public static void Lerp( Placement a, Placement b, Placement g, float o )
		{
			a.PositionX = b.PositionX + ( g.PositionX - b.PositionX ) * o;
			a.PositionY = b.PositionY + ( g.PositionY - b.PositionY ) * o;
			a.SizeX = b.SizeX + ( g.SizeX - b.SizeX ) * o;
			a.SizeY = b.SizeY + ( g.SizeY - b.SizeY ) * o;
			a.OriginX = b.OriginX + ( g.OriginX - b.OriginX ) * o;
			a.OriginY = b.OriginY + ( g.OriginY - b.OriginY ) * o;
			// The tint is blended with the same ratio o, and o is not clamped, so values outside
			// 0..1 extrapolate.
			a.Tint = b.Tint + ( g.Tint - b.Tint ) * o;
		}
	}
}
