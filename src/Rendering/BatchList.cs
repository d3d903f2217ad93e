using System.Collections.Generic;

namespace Rendering
{
	/// <summary>
	/// 采样筹备
	/// </summary>
	public class BatchList
	{
		/// <summary>
		/// 采样列表
		/// </summary>
		protected System.Collections.Generic.List<TextureBatch> batches;
		
		/// <summary>
		/// 构造
		/// </summary>
		public BatchList()
		{
			batches = new System.Collections.Generic.List<TextureBatch>();
			return;
		}
	}
}
