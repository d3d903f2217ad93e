namespace Geometry
{
	/// <summary>
	/// 控点位移数据
	/// </summary>
	public class QuadraticCurve
	{
		/// <summary>
		/// 第一个控制点
		/// </summary>
		protected Vector22 startPoint;
		/// <summary>
		/// 第二个控制点
		/// </summary>
		protected Vector22 controlPoint;
		/// <summary>
		/// 最后一个控制点
		/// </summary>
		protected Vector22 endPoint;
		
		/// <summary>
		/// 构造
		/// </summary>
		public QuadraticCurve()
		{
		}
		
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="a">第一个控制点</param>
		/// <param name="b">第二个控制点</param>
		/// <param name="g">最后一个控制点</param>
		public QuadraticCurve( Vector22 a, Vector22 b, Vector22 g )
		{
			startPoint = a;
			controlPoint = b;
			endPoint = g;
		}
		
		/// <summary>
		/// 获取或设置第一个控制点
		/// </summary>
		public Vector22 StartPoint
		{
			get
			{
				return startPoint;
			}
			set
			{
				startPoint = value;
			}
		}
		
		/// <summary>
		/// 获取或设置第二个控制点
		/// </summary>
		public Vector22 ControlPoint
		{
			get
			{
				return controlPoint;
			}
			set
			{
				controlPoint = value;
			}
		}
		
		/// <summary>
		/// 获取或设置最后一个控制点
		/// </summary>
		public Vector22 EndPoint
		{
			get
			{
				return endPoint;
			}
			set
			{
				endPoint = value;
			}
		}
		
		/// <summary>
		/// 执行计算
		/// </summary>
		/// <param name="a">时间比率</param>
		/// <returns>位移输出值</returns>
		public Vector22 Evaluate( float a )
		{
			float b = 1f - a;
			// Quadratic Bezier: (1-t)²·P0 + 2t(1-t)·P1 + t²·P2. For example, t=0.5 weights the
			// three points 0.25, 0.5 and 0.25.
			return startPoint * b * b + controlPoint * 2f * a * b + endPoint * a * a;
		}
	}
}
