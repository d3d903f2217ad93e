namespace Core2
{
	/// <summary>
	/// 资源提供者
	/// </summary>
	public abstract class ResourceProvider
	{
		/// <summary>
		/// Implementations decide what an unknown name returns; the manager passes the result
		/// through unchanged.
		/// </summary>
		public abstract MovieClip FindResource( string a );

		/// <summary>
		/// 构造
		/// </summary>
		protected ResourceProvider()
		{
			return;
		}
	}
}
