/*
 * Keeps a quad as four AffineTransform vertex objects and two texture slots, and exposes each
 * vertex's first, second and third point as positions, texture coordinates and colors. The
 * constructor only allocates the arrays, so SetVertices must supply four vertices before any
 * accessor, comparison, hash, Transform or Lerp touches them. Clear returns the quad to that empty
 * state. Equality, hashing and the static helpers work vertex by vertex in index order 0 to 3.
 */
using System;

namespace Rendering
{
	/// <summary>
	/// 四边形
	/// </summary>
	public class Quad
	{
		/// <summary>
		/// 顶点缓冲
		/// </summary>
		protected AffineTransform[] vertices;
		/// <summary>
		/// 纹理
		/// </summary>
		protected Core2.Element[] textures;
		
		/// <summary>
		/// 索引
		/// </summary>
		public static readonly int[] TriangleIndices;
		
		/// <summary>
		/// 构造
		/// </summary>
		public Quad()
		{
			// Clear assigns null to these slots, so AffineTransform is a reference type and every
			// entry stays null until SetVertices fills it.
			vertices = new AffineTransform[4];
			textures = new Core2.Element[2];
		}
		
		/// <summary>
		/// 获取顶点0
		/// </summary>
		public AffineTransform FirstVertex
		{
			get
			{
				return vertices[0];
			}
		}
		
		/// <summary>
		/// 获取顶点1
		/// </summary>
		public AffineTransform SecondVertex
		{
			get
			{
				return vertices[1];
			}
		}
		
		/// <summary>
		/// 获取顶点2
		/// </summary>
		public AffineTransform ThirdVertex
		{
			get
			{
				return vertices[2];
			}
		}
		
		/// <summary>
		/// 获取顶点3
		/// </summary>
		public AffineTransform FourthVertex
		{
			get
			{
				return vertices[3];
			}
		}
		
		/// <summary>
		/// 获取顶点
		/// </summary>
		/// <param name="a">索引</param>
		public AffineTransform this[int a]
		{
			get
			{
				// An index outside 0 to 3 throws IndexOutOfRangeException, because the array
				// always has length 4.
				return vertices[a];
			}
		}
		
		/// <summary>
		/// 获取顶点数量
		/// </summary>
		public int VertexCount
		{
			get
			{
				return vertices.Length;
			}
		}

		/// <summary>
		/// 获取或设置位置矩形
		/// </summary>
		public Geometry.Quad Positions
		{
			get
			{
				// Each vertex goes through its conversion to Vector22, so only the position part
				// reaches the result.
				return new Geometry.Quad( (Geometry.Vector22)vertices[0], (Geometry.Vector22)vertices[1], (Geometry.Vector22)vertices[2], (Geometry.Vector22)vertices[3] );
			}
			set
			{
				vertices[0].SetFirstPoint( value.corner0 );
				vertices[1].SetFirstPoint( value.corner1 );
				vertices[2].SetFirstPoint( value.corner2 );
				vertices[3].SetFirstPoint( value.corner3 );
			}
		}
		
		/// <summary>
		/// 使用区域设置位置矩形
		/// </summary>
		public Geometry.Bounds RectPositions
		{
			set
			{
				// Corner order is Min, bottom-left, Max, top-right. With TriangleIndices this
				// gives the triangles Min, bottom-left, Max and Max, top-right, Min, which share
				// the Min to Max diagonal.
				vertices[0].SetFirstPoint( value.Min );
				vertices[1].SetFirstPoint( value.GetBottomLeft() );
				vertices[2].SetFirstPoint( value.Max );
				vertices[3].SetFirstPoint( value.GetTopRight() );
			}
		}
		
		/// <summary>
		/// 获取或设置纹理坐标矩形
		/// </summary>
		public Geometry.Quad TexCoords
		{
			get
			{
				return new Geometry.Quad( vertices[0].GetSecondPoint(), vertices[1].GetSecondPoint(), vertices[2].GetSecondPoint(), vertices[3].GetSecondPoint() );
			}
			set
			{
				vertices[0].SetSecondPoint( value.corner0 );
				vertices[1].SetSecondPoint( value.corner1 );
				vertices[2].SetSecondPoint( value.corner2 );
				vertices[3].SetSecondPoint( value.corner3 );
			}
		}
		
		/// <summary>
		/// 使用区域设置纹理坐标矩形
		/// </summary>
		public Geometry.Bounds RectTexCoords
		{
			set
			{
				// Uses the same corner order as RectPositions, so each vertex's texture corner
				// matches its position corner.
				vertices[0].SetSecondPoint( value.Min );
				vertices[1].SetSecondPoint( value.GetBottomLeft() );
				vertices[2].SetSecondPoint( value.Max );
				vertices[3].SetSecondPoint( value.GetTopRight() );
			}
		}
		
		/// <summary>
		/// 获取或设置颜色矩形
		/// </summary>
		public Geometry.Quad Colors
		{
			get
			{
				return new Geometry.Quad( vertices[0].GetThirdPoint(), vertices[1].GetThirdPoint(), vertices[2].GetThirdPoint(), vertices[3].GetThirdPoint() );
			}
			set
			{
				vertices[0].SetThirdPoint( value.corner0 );
				vertices[1].SetThirdPoint( value.corner1 );
				vertices[2].SetThirdPoint( value.corner2 );
				vertices[3].SetThirdPoint( value.corner3 );
			}
		}
		
		/// <summary>
		/// 使用区域设置颜色矩形
		/// </summary>
		public Geometry.Bounds RectColors
		{
			set
			{
				// Same corner order again: the Bounds Min becomes the color value of vertex 0 and
				// Max becomes the color value of vertex 2.
				vertices[0].SetThirdPoint( value.Min );
				vertices[1].SetThirdPoint( value.GetBottomLeft() );
				vertices[2].SetThirdPoint( value.Max );
				vertices[3].SetThirdPoint( value.GetTopRight() );
			}
		}
		
		/// <summary>
		/// 获取纹理
		/// </summary>
		public Core2.Element PrimaryTexture
		{
			get
			{
				return textures[0];
			}
		}
		
		/// <summary>
		/// 获取造影纹理
		/// </summary>
		public Core2.Element SecondaryTexture
		{
			get
			{
				return textures[1];
			}
		}
		
		/// <summary>
		/// 获取或设置顶点色
		/// </summary>
		public Core2.Color2 Color
		{
			get
			{
				// Averages the four per-vertex weights. For example, one channel holding 1, 1, 0
				// and 0 across the vertices gives 2 × 0.25 = 0.5.
				return ( vertices[0].Weight + vertices[1].Weight + vertices[2].Weight + vertices[3].Weight ) * 0.25f;
			}
			set
			{
				// One value goes to all four vertices, so a later read averages four equal
				// weights.
				vertices[0].Weight = value;
				vertices[1].Weight = value;
				vertices[2].Weight = value;
				vertices[3].Weight = value;
			}
		}
		
		/// <summary>
		/// 判断顶点是否相同
		/// </summary>
		public bool IsUniform
		{
			get
			{
				// True only when the pairs 0–1, 1–2 and 2–3 each compare equal under
				// AffineTransform's == operator.
				return vertices[0] == vertices[1] && vertices[1] == vertices[2] && vertices[2] == vertices[3];
			}
		}
		
		/// <summary>
		/// 转换为字符串
		/// </summary>
		/// <returns>字符串</returns>
		public override string ToString()
		{
			// Formats the four vertices with the current culture, using format text taken from the
			// string table.
			return string.Format( db.StringTable.pae( 1234 ), vertices[0], vertices[1], vertices[2], vertices[3] );
		}
		
		/// <summary>
		/// 判断对象是否相同
		/// </summary>
		/// <param name="a">对象</param>
		/// <returns>如果对象相同返回值为真，否则为假</returns>
		public override bool Equals( object a )
		{
			Quad b = a as Quad;
			// b has static type Quad here, so == calls the overloaded operator below and compares
			// vertices rather than references.
			return b != null && b == this;
		}
		
		/// <summary>
		/// 计算哈希值
		/// </summary>
		/// <returns>哈希值</returns>
		public override int GetHashCode()
		{
			// Packs the low byte of each vertex hash into one byte of the result, with vertex 0 in
			// the highest byte. For example, hashes 0x1234, 0xAB, 0x01 and 0x2FF give 0x34AB01FF.
			return ( vertices[0].GetHashCode() & 0xFF ) << 24 | ( vertices[1].GetHashCode() & 0xFF ) << 16 | ( vertices[2].GetHashCode() & 0xFF ) << 8 | vertices[3].GetHashCode() & 0xFF;
		}
		
		/// <summary>
		/// 重置
		/// </summary>
		/// <returns>无</returns>
		public void Clear()
		{
			int a = VertexCount;
			for( int b = 0; b < a; b++ )
			{
				// Only the references are dropped here; the vertex objects themselves stay as they
				// were for anyone still holding them.
				vertices[b] = null;
			}
			a = textures.Length;
			for( int b = 0; b < a; b++ )
			{
				textures[b] = null;
			}
			return;
		}
		
		/// <summary>
		/// 设置顶点
		/// </summary>
		/// <param name="theVertices">顶点参数</param>
		/// <returns>如果操作成功返回值为真，否则为假</returns>
		public bool SetVertices( params AffineTransform[] theVertices )
		{
			// Any count other than four is rejected before anything is written, so a failed call
			// leaves the quad unchanged.
			if( theVertices.Length != vertices.Length )
			{
				return false;
			}
			int a = VertexCount;
			for( int b = 0; b < a; b++ )
			{
				// Stores the caller's references rather than copies, so later changes to those
				// objects show up in this quad.
				vertices[b] = theVertices[b];
			}
			return true;
		}
		
		/// <summary>
		/// 设置纹理
		/// </summary>
		/// <param name="theTextures">纹理参数</param>
		/// <returns>如果操作成功返回值为真，否则为假</returns>
		public bool SetTextures( params Core2.Element[] theTextures )
		{
			// Textures beyond the two slots are ignored, and the call returns true whatever it is
			// given.
			int a = textures.Length;
			for( int b = 0; b < a; b++ )
			{
				//如果输入参数的成员数量小于纹理数量，剩余的纹理设置为null
				if( b < theTextures.Length )
				{
					textures[b] = theTextures[b];
				}
				else
				{
					textures[b] = null;
				}
			}
			return true;
		}
		
		/// <summary>
		/// 转换为字符串
		/// </summary>
		/// <param name="a">区域格式器</param>
		/// <returns>字符串</returns>
		public string ToString( System.IFormatProvider a )
		{
			// Unlike ToString(), this passes the provider to every vertex's ToFormattedString as
			// well as to string.Format.
			return string.Format( a, db.StringTable.pae( 1268 ), vertices[0].ToFormattedString( a ), vertices[1].ToFormattedString( a ), vertices[2].ToFormattedString( a ), vertices[3].ToFormattedString( a ) );
		}
		
		/// <summary>
		/// 获取顶点数组
		/// </summary>
		/// <returns>顶点数组</returns>
		public AffineTransform[] GetVertices()
		{
			// Returns the internal array itself, so writing into it replaces this quad's vertices
			// directly.
			return vertices;
		}
		
		/// <summary>
		/// 隐式将四边形转换为矩形
		/// </summary>
		/// <param name="a">四边形</param>
		/// <returns>矩形</returns>
		public static implicit operator Geometry.Quad( Quad a )
		{
			// Keeps only the positions; texture coordinates, colors and textures are dropped.
			return a.Positions;
		}
		
		/// <summary>
		/// 判断四边形是否相同
		/// </summary>
		/// <param name="a">四边形1</param>
		/// <param name="b">四边形2</param>
		/// <returns>如果四边形相同返回值为真，否则为假</returns>
		public static bool operator ==( Quad a, Quad b )
		{
			// Covers the same instance and also two nulls, which compare equal.
			if( object.ReferenceEquals( a, b ) )
			{
				return true;
			}
			if( object.ReferenceEquals( a, null ) || object.ReferenceEquals( b, null))
			{
				return false;
			}
			return a.vertices[0] == b.vertices[0] && a.vertices[1] == b.vertices[1] && a.vertices[2] == b.vertices[2] && a.vertices[3] == b.vertices[3];
		}
		
		/// <summary>
		/// 判断四边形是否不同
		/// </summary>
		/// <param name="a">四边形1</param>
		/// <param name="b">四边形2</param>
		/// <returns>如果四边形不同返回值为真，否则为假</returns>
		public static bool operator !=( Quad a, Quad b )
		{
			if( object.ReferenceEquals( a, b ) )
			{
				return false;
			}
			if( object.ReferenceEquals( a, null ) || object.ReferenceEquals( b, null ) )
			{
				return true;
			}
			return a.vertices[0] != b.vertices[0] || a.vertices[1] != b.vertices[1] || a.vertices[2] != b.vertices[2] || a.vertices[3] != b.vertices[3];
		}
		
		/// <summary>
		/// 使用矩阵变换四边形
		/// </summary>
		/// <param name="a">四边形</param>
		/// <param name="b">矩阵</param>
		/// <param name="g">源四边形</param>
		/// <returns>四边形a</returns>
		public static Quad Transform( Quad a, Geometry.Matrix2 b, Quad g )
		{
			// Writes into a's existing vertex objects, so a must already hold four vertices.
			// Textures are then copied from g, and a is returned for chaining.
			AffineTransform.Transform( a.vertices[0], b, g.vertices[0] );
			AffineTransform.Transform( a.vertices[1], b, g.vertices[1] );
			AffineTransform.Transform( a.vertices[2], b, g.vertices[2] );
			AffineTransform.Transform( a.vertices[3], b, g.vertices[3] );
			a.textures[0] = g.textures[0];
			a.textures[1] = g.textures[1];
			return a;
		}
		
		/// <summary>
		/// 混合四边形
		/// </summary>
		/// <param name="a">四边形</param>
		/// <param name="b">四边形1</param>
		/// <param name="g">四边形2</param>
		/// <param name="o">时间</param>
		/// <returns>四边形a</returns>
		public static Quad Lerp( Quad a, Quad b, Quad g, float o )
		{
			// Blends each vertex of b toward g by o, writing into a's vertex objects. o is passed
			// through without any range check.
			AffineTransform.Lerp( a.vertices[0], b.vertices[0], g.vertices[0], o );
			AffineTransform.Lerp( a.vertices[1], b.vertices[1], g.vertices[1], o );
			AffineTransform.Lerp( a.vertices[2], b.vertices[2], g.vertices[2], o );
			AffineTransform.Lerp( a.vertices[3], b.vertices[3], g.vertices[3], o );
			// Textures are not blended; a takes b's textures whatever o is.
			a.textures[0] = b.textures[0];
			a.textures[1] = b.textures[1];
			return a;
		}

		/// <summary>
		/// 构造
		/// </summary>
		static Quad()
		{
			// Two triangles, 0-1-2 and 2-3-0, cover the quad for indexed drawing and reuse
			// vertices 0 and 2.
			TriangleIndices = new int[]{ 0, 1, 2, 2, 3, 0 };
		}
	}
}
