using System.Collections.Generic;

namespace Rendering
{
	/// <summary>
	/// 采样部件
	/// </summary>
	public class TextureBatch
	{
		/// <summary>
		/// 顶点
		/// </summary>
		protected System.Collections.Generic.List<AffineTransform> vertices;
		/// <summary>
		/// 索引
		/// </summary>
		protected System.Collections.Generic.List<int> indices;
		/// <summary>
		/// 纹理
		/// </summary>
		protected System.Collections.Generic.List<Core2.Element> textures;
		/// <summary>
		/// 渲染操作类型
		/// </summary>
		protected Core2.BlendState material;
		
		/// <summary>
		/// 构造
		/// </summary>
		public TextureBatch()
		{
			vertices = new System.Collections.Generic.List<AffineTransform>();
			indices = new System.Collections.Generic.List<int>();
			textures = new System.Collections.Generic.List<Core2.Element>();
		}
		
		/// <summary>
		/// 获取顶点数量
		/// </summary>
		public int VertexCount
		{
			get
			{
				return vertices.Count;
			}
		}
		
		/// <summary>
		/// 获取顶点索引数量
		/// </summary>
		public int IndexCount
		{
			get
			{
				return indices.Count;
			}
		}
		
		/// <summary>
		/// 设置渲染操作
		/// </summary>
		/// <param name="a">渲染操作类型</param>
		/// <param name="theTextures">纹理参数</param>
		/// <returns>无</returns>
		public void Configure( Core2.BlendState a, params Core2.Element[] theTextures )
		{
			// Configure drops any vertices and indices already collected before switching to the
			// new state.
			vertices.Clear();
			indices.Clear();
			textures.Clear();
			material = a;
			textures.AddRange( theTextures );
		}
	}
}
