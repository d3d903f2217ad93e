namespace Flow
{
	/// <summary>
	/// タスク管理
	/// </summary>
	public class DefaultTaskTracker : TaskTracker
	{
		//------
		// 静的
		//------

		/// <summary>
		/// シングルトンインスタンス
		/// </summary>
		public static readonly DefaultTaskTracker Instance = new DefaultTaskTracker();

		//------
		// 生成と破棄
		//------

		/// <summary>
		/// コンストラクタ
		/// </summary>
		protected DefaultTaskTracker()
		{
		}
	}
}
