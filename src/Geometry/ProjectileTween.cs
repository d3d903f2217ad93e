using System;
using Geometry;

namespace Geometry
{
	/// <summary>
	/// 抛体位移
	/// </summary>
	public class ProjectileTween : Tweening.Tween<Vector22>
	{
		/// <summary>
		/// 加速度
		/// </summary>
		protected Vector22 acceleration;
		/// <summary>
		/// 速度
		/// </summary>
		protected Vector22 velocity;
		
		/// <summary>
		/// 初始化
		/// </summary>
		/// <returns>无</returns>
		public override void Expose()
		{
			base.Expose();
			acceleration = Vector22.Zero;
			velocity = Vector22.Zero;
			// The interpolator is set again after every Expose, because Dispose clears it on each
			// Reset.
			interpolator = ComputePosition;
			return;
		}
		
		/// <summary>
		/// 位移数据函数
		/// </summary>
		/// <param name="a">开始值</param>
		/// <param name="b">结束值</param>
		/// <param name="g">时间比率</param>
		/// <returns>位移数据</returns>
		public Vector22 ComputePosition( Vector22 a, Vector22 b, float g )
		{
			// Here g is the normalized ratio in 0..1, and velocity and acceleration are pre-scaled
			// by the flight time, so the end argument is not used.
			return a + velocity * g + acceleration * ( 0.5f * g * g );
		}
		
		/// <summary>
		/// 使用速度和加速度，起始点向终止点位移
		/// </summary>
		/// <param name="a">开始值</param>
		/// <param name="b">结束值</param>
		/// <param name="g">初速度</param>
		/// <param name="o">加速度</param>
		/// <returns>如果操作成功返回值为真，否则为假</returns>
		public bool Launch( Vector22 a, Vector22 b, float g, float o )
		{
			//距离
			float r = Vector22.Distance( a, b );
			//距离是否为0
			if( r.Equals( 0f ) )
			{
				// A zero distance would divide by zero when the direction is normalized, so it is
				// rejected.
				return false;
			}
			//时间
			float x = 0f;
			float y, @as;
			//如果加速度为0
			if( o.Equals( 0f ) )
			{
				// With no acceleration the time is distance over speed; a zero speed gives an
				// infinite time.
				x = System.Math.Abs( r / g );
			}
			else
			{
				// This is the discriminant of r = g·t + ½·o·t²; a negative value means the path
				// never covers the distance.
				y = g * g + 2f * o * r;
				//开方无解
				if( y < 0f )
				{
					return false;
				}
				else if( y.Equals( 0f ) )
				{
					x = -g / o;
				}
				else
				{
					//数据转换提速
					@as = 1f / o;
					y = Components.MathUtil.SqrtFast( y );
					x = ( -g + y ) * @as;
					// If the '+' root is negative, the '-' root is tried; the result is not
					// checked again.
					if( x < 0f )
					{
						x = ( -g - y ) * @as;
					}
				}
			}
			//数据转换提速
			float by = 1f / r;
			//方向
			Vector22 @do = ( b - a ) * by;
			//速度
			velocity = @do * ( g * x );
			//加速度
			acceleration = @do * ( o * x * x );
			return Play( a, b, x );
		}

		/// <summary>
		/// 构造
		/// </summary>
		public ProjectileTween()
		{
			acceleration = Vector22.Zero;
			velocity = Vector22.Zero;
		}
	}
}
