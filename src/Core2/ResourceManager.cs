namespace Core2
{
	/// <summary>
	/// 资源管理器
	/// </summary>
	public class ResourceManager
	{
		/// <summary>
		/// 提供者
		/// </summary>
		protected ResourceProvider provider;
		
		/// <summary>
		/// 静态管理器
		/// </summary>
		public static ResourceManager Instance;
		
		/// <summary>
		/// 构造
		/// </summary>
		protected ResourceManager()
		{
			return;
		}
		
		/// <summary>
		/// 设置提供者
		/// </summary>
		/// <param name="a">提供者</param>
		/// <returns>无</returns>
		public void SetProvider( ResourceProvider a )
		{
			if( a == null )
			{
				// A null provider is ignored, so once a provider is set it can be replaced but
				// never removed.
				return;
			}
			provider = a;
			return;
		}
		
		/// <summary>
		/// 获取资源
		/// </summary>
		/// <param name="a">资源名称</param>
		/// <returns>资源</returns>
		public MovieClip GetResource( string a )
		{
			if( provider == null )
			{
				// Lookups return null until a provider has been set.
				return null;
			}
			return provider.FindResource( a );
		}

		/// <summary>
		/// 构造
		/// </summary>
		static ResourceManager()
		{
			Instance = new ResourceManager();
		}
	}
}
