namespace Guidance
{
	/// <summary>
	/// チュートリアル進行
	/// </summary>
	public class DefaultGuidanceController : GuidanceController
	{
		//------
		// 静的
		//------

		/// <summary>
		/// シングルトンインスタンス
		/// </summary>
		public static readonly DefaultGuidanceController Instance = new DefaultGuidanceController();

		//------
		// 生成と破棄
		//------

		/// <summary>
		/// コンストラクタ
		/// </summary>
		protected DefaultGuidanceController()
		{
		}
	}
}
