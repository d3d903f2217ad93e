/*
 * Holds four vertex objects of a Vector2Value-derived type and exposes them as a node container,
 * an enumerable and a convertible geometry quad. Every constructor allocates all four vertex
 * objects, and no member here reassigns those fields. Setters, SetVertices and the indexer copy
 * values into them, so getters hand out the quad's own live instances. A separate fill counter,
 * usedCount, advances as Add places items into slots A to D in order, and Clear and Dispose reset
 * it. Enumeration, conversion and the point tests always use all four vertices. Static Transform
 * and Interpolate fill a result quad that the caller supplies.
 */
using Data2;
using Enumerators;
using Geometry;
using System;
using System.Collections;
using System.Collections.Generic;

namespace App.Geometry
{
    /// <summary>
    /// 四边形顶点容器
    /// </summary>
    /// <typeparam name="TVertex">顶点类型</typeparam>
    public class Quad< TVertex > : NodeContainer, IEnumerable< TVertex >, IEnumerable
        where TVertex : Vector2Value, new()
    {
        /// <summary>
        /// 顶点数量常量
        /// </summary>
        public const int VertexCount = 4;

        /// <summary>
        /// 名称常量
        /// </summary>
        public const string QuadTag = "quad";

        /// <summary>
        /// 第一个顶点
        /// </summary>
        protected TVertex vertexA;

        /// <summary>
        /// 第二个顶点
        /// </summary>
        protected TVertex vertexB;

        /// <summary>
        /// 第三个顶点
        /// </summary>
        protected TVertex vertexC;

        /// <summary>
        /// 第四个顶点
        /// </summary>
        protected TVertex vertexD;

        /// <summary>
        /// 已添加的顶点数量
        /// </summary>
        protected int usedCount;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Quad()
        {
            // Each slot needs its own instance because every setter copies into these objects
            // instead of replacing them, so a null slot would fail on the first write.
            vertexA = new TVertex( );
            vertexB = new TVertex( );
            vertexC = new TVertex( );
            vertexD = new TVertex( );
        }

        /// <summary>
        /// 按照指定顶点构造
        /// </summary>
        public Quad( Vector2Value a, Vector2Value b, Vector2Value c, Vector2Value d )
        {
            // The vertices are allocated first and then filled by Copy, so the quad keeps no
            // reference to a, b, c or d. usedCount stays 0, so Count reports 0 for a quad built
            // this way.
            vertexA = new TVertex( );
            vertexB = new TVertex( );
            vertexC = new TVertex( );
            vertexD = new TVertex( );
            vertexA.Copy( a );
            vertexB.Copy( b );
            vertexC.Copy( c );
            vertexD.Copy( d );
        }

        /// <summary>
        /// 复制构造函数
        /// </summary>
        public Quad( Quad< TVertex > theQuad )
        {
            vertexA = new TVertex( );
            vertexB = new TVertex( );
            vertexC = new TVertex( );
            vertexD = new TVertex( );
            Copy( theQuad );
        }

        /// <summary>
        /// 按照几何四边形构造
        /// </summary>
        public Quad( global::Geometry.Quad theShape )
        {
            vertexA = new TVertex( );
            vertexB = new TVertex( );
            vertexC = new TVertex( );
            vertexD = new TVertex( );
            // corner0 to corner3 map to A to D in order, the same mapping that SetVertices and the
            // implicit conversion use.
            vertexA.SetCoordinates( theShape.corner0 );
            vertexB.SetCoordinates( theShape.corner1 );
            vertexC.SetCoordinates( theShape.corner2 );
            vertexD.SetCoordinates( theShape.corner3 );
        }

        /// <summary>
        /// 获取已添加的顶点数量
        /// </summary>
        public override int Count
        {
            get
            {
                // Reports how many items Add has placed, not VertexCount. A freshly built quad
                // reports 0 although all four vertices exist, and after four Adds it reports 4.
                return usedCount;
            }
        }

        /// <summary>
        /// 获取第一个顶点
        /// </summary>
        public TVertex GetVertexA()
        {
            return vertexA;
        }

        /// <summary>
        /// 设置第一个顶点
        /// </summary>
        public void SetVertexA( TVertex value )
        {
            // Copies into the existing vertex, so the quad never holds a reference to value
            // itself.
            vertexA.Copy( value );
        }

        /// <summary>
        /// 获取第二个顶点
        /// </summary>
        public TVertex GetVertexB()
        {
            return vertexB;
        }

        /// <summary>
        /// 设置第二个顶点
        /// </summary>
        public void SetVertexB( TVertex value )
        {
            vertexB.Copy( value );
        }

        /// <summary>
        /// 获取第三个顶点
        /// </summary>
        public TVertex GetVertexC()
        {
            return vertexC;
        }

        /// <summary>
        /// 设置第三个顶点
        /// </summary>
        public void SetVertexC( TVertex value )
        {
            vertexC.Copy( value );
        }

        /// <summary>
        /// 获取第四个顶点
        /// </summary>
        public TVertex GetVertexD()
        {
            return vertexD;
        }

        /// <summary>
        /// 设置第四个顶点
        /// </summary>
        public void SetVertexD( TVertex value )
        {
            vertexD.Copy( value );
        }

        /// <summary>
        /// 按编号获取或设置顶点
        /// </summary>
        public TVertex this[ int index ]
        {
            get
            {
                // Indices 0 to 3 map to A to D. Any other index, negative or above 3, falls back
                // to vertexA instead of throwing.
                switch ( index )
                {
                case 0: return vertexA;
                case 1: return vertexB;
                case 2: return vertexC;
                case 3: return vertexD;
                default: return vertexA;
                }
            }
            set
            {
                // An out-of-range index matches no case, so nothing is written. Add reaches this
                // path once usedCount is 4 or more.
                switch ( index )
                {
                case 0:
                    vertexA.Copy( value );
                    break;
                case 1:
                    vertexB.Copy( value );
                    break;
                case 2:
                    vertexC.Copy( value );
                    break;
                case 3:
                    vertexD.Copy( value );
                    break;
                }
            }
        }

        /// <summary>
        /// 获取一个值，指示所有顶点是否相同
        /// </summary>
        public bool AreAllVerticesEqual()
        {
            return vertexA == vertexB && vertexB == vertexC && vertexC == vertexD;
        }

        /// <summary>
        /// 获取字符串形式
        /// </summary>
        public override string ToString()
        {
            return db.StringTable.pae( 7482 );
        }

        /// <summary>
        /// 判断是否相等
        /// </summary>
        public override bool Equals( object obj )
        {
            Quad< TVertex > other = obj as Quad< TVertex >;
            // The as-cast yields null for a null obj or another type, which gives false. Otherwise
            // the static == below compares the quads vertex by vertex.
            return other != null && other == this;
        }

        /// <summary>
        /// 获取哈希值
        /// </summary>
        public override int GetHashCode()
        {
            // XOR ignores order, so a quad with A and C swapped hashes the same as the original,
            // while == still tells them apart.
            return vertexA.GetHashCode( ) ^ vertexD.GetHashCode( ) ^ vertexC.GetHashCode( ) ^ vertexB.GetHashCode( );
        }

        /// <summary>
        /// 获取类型名称
        /// </summary>
        public override string GetTypeName()
        {
            return db.StringTable.pae( 7494 );
        }

        /// <summary>
        /// 回收资源
        /// </summary>
        public override void Dispose()
        {
            // Base cleanup runs first, then the fill counter resets. The vertex coordinates are
            // left unchanged.
            base.Dispose( );
            usedCount = 0;
        }

        /// <summary>
        /// 获取复制结果
        /// </summary>
        public override ICopyable Clone()
        {
            return new Quad< TVertex >( ).Copy( this );
        }

        /// <summary>
        /// 按照类型名称分配子项
        /// </summary>
        public override ICopyable Allocate( string theTypeName )
        {
            // For the one accepted type name this returns the existing vertex at the current fill
            // position, not a new object. usedCount only advances in Add, and at 4 or more the
            // indexer returns vertexA.
            if ( theTypeName == db.StringTable.pae( 7506 ) )
            {
                return this[ usedCount ];
            }
            return null;
        }

        /// <summary>
        /// 添加子项
        /// </summary>
        public override bool Add( ICopyable theItem )
        {
            // A non-TVertex item is rejected before the counter moves. Example: after three Adds
            // usedCount is 3, the next item is copied into vertexD and usedCount becomes 4. A
            // fifth Add raises it to 5, the setter ignores index 4, and base.Add still runs.
            TVertex vertex = theItem as TVertex;
            if ( vertex == null )
            {
                return false;
            }
            this[ usedCount++ ] = vertex;
            return base.Add( theItem );
        }

        /// <summary>
        /// 获取子项类型名称列表
        /// </summary>
        public override string[] GetItemTypeNames()
        {
            return new string[] { db.StringTable.pae( 7522 ) };
        }

        /// <summary>
        /// 是否可以包含指定类型的子项
        /// </summary>
        public override bool CanContain( string theTypeName )
        {
            return theTypeName == db.StringTable.pae( 7538 );
        }

        /// <summary>
        /// 清除
        /// </summary>
        public override void Clear()
        {
            // Only the counter resets, so the next Add writes into vertexA again. The old
            // coordinates remain, and base.Clear is not called.
            usedCount = 0;
        }

        /// <summary>
        /// 获取枚举器
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            // Each call builds a new array of the quad's own vertex references. All four are
            // enumerated whatever Count says, and changes made through the items change the quad.
            return new ArrayEnumerator< TVertex >( new TVertex[] { GetVertexA( ), GetVertexB( ), GetVertexC( ), GetVertexD( ) }, 0, VertexCount );
        }

        /// <summary>
        /// 获取泛型枚举器
        /// </summary>
        IEnumerator< TVertex > IEnumerable< TVertex >.GetEnumerator()
        {
            return new ArrayEnumerator< TVertex >( new TVertex[] { GetVertexA( ), GetVertexB( ), GetVertexC( ), GetVertexD( ) }, 0, VertexCount );
        }

        /// <summary>
        /// 按照顶点数组设置
        /// </summary>
        public void SetVertices( Vector2Value[] theVertices )
        {
            // An array shorter than four leaves the quad unchanged without any signal. Elements
            // past index 3 are ignored, and a null array throws at Length.
            if ( theVertices.Length < VertexCount )
            {
                return;
            }
            vertexA.Copy( theVertices[ 0 ] );
            vertexB.Copy( theVertices[ 1 ] );
            vertexC.Copy( theVertices[ 2 ] );
            vertexD.Copy( theVertices[ 3 ] );
        }

        /// <summary>
        /// 按照坐标数组设置
        /// </summary>
        public void SetVertices( Vector22[] thePoints )
        {
            if ( thePoints.Length < VertexCount )
            {
                return;
            }
            vertexA.SetCoordinates( thePoints[ 0 ] );
            vertexB.SetCoordinates( thePoints[ 1 ] );
            vertexC.SetCoordinates( thePoints[ 2 ] );
            vertexD.SetCoordinates( thePoints[ 3 ] );
        }

        /// <summary>
        /// 按照矩形设置
        /// </summary>
        public void SetVertices( Rect2 theRect )
        {
            // Min and Max land in A and C, so A and C are opposite corners, and B and D form the
            // other diagonal.
            vertexA.SetCoordinates( ( Vector22 )theRect.Min );
            vertexB.SetCoordinates( ( Vector22 )theRect.GetBottomLeft( ) );
            vertexC.SetCoordinates( ( Vector22 )theRect.Max );
            vertexD.SetCoordinates( ( Vector22 )theRect.GetTopRight( ) );
        }

        /// <summary>
        /// 按照几何四边形设置
        /// </summary>
        public void SetVertices( global::Geometry.Quad theShape )
        {
            vertexA.SetCoordinates( theShape.corner0 );
            vertexB.SetCoordinates( theShape.corner1 );
            vertexC.SetCoordinates( theShape.corner2 );
            vertexD.SetCoordinates( theShape.corner3 );
        }

        /// <summary>
        /// 按照指定顶点设置
        /// </summary>
        public void SetVertices( Vector2Value a, Vector2Value b, Vector2Value c, Vector2Value d )
        {
            vertexA.Copy( a );
            vertexB.Copy( b );
            vertexC.Copy( c );
            vertexD.Copy( d );
        }

        /// <summary>
        /// 按照指定偏移平移
        /// </summary>
        public void Translate( Vector22 theOffset )
        {
            vertexA.Coordinates.Translate( theOffset );
            vertexB.Coordinates.Translate( theOffset );
            vertexC.Coordinates.Translate( theOffset );
            vertexD.Coordinates.Translate( theOffset );
        }

        /// <summary>
        /// 按照指定偏移平移
        /// </summary>
        public void Translate( float x, float y )
        {
            vertexA.Coordinates.Translate( x, y );
            vertexB.Coordinates.Translate( x, y );
            vertexC.Coordinates.Translate( x, y );
            vertexD.Coordinates.Translate( x, y );
        }

        /// <summary>
        /// 获取顶点数组
        /// </summary>
        public TVertex[] ToVertexArray()
        {
            return new TVertex[] { vertexA, vertexB, vertexC, vertexD };
        }

        /// <summary>
        /// 获取坐标数组
        /// </summary>
        public Vector22[] ToPointArray()
        {
            return new Vector22[] { vertexA.Coordinates, vertexB.Coordinates, vertexC.Coordinates, vertexD.Coordinates };
        }

        /// <summary>
        /// 对每个顶点执行指定操作
        /// </summary>
        public void ForEachVertex( Action< TVertex > theAction )
        {
            theAction( vertexA );
            theAction( vertexB );
            theAction( vertexC );
            theAction( vertexD );
        }

        /// <summary>
        /// 检测是否有顶点满足指定条件
        /// </summary>
        public bool AnyVertex( Predicate< TVertex > thePredicate )
        {
            // The predicate is tried in the order A, B, C, D, and the remaining vertices are
            // skipped after the first true.
            return thePredicate( vertexA ) || thePredicate( vertexB ) || thePredicate( vertexC ) || thePredicate( vertexD );
        }

        /// <summary>
        /// 检测指定点是否在逆时针四边形内
        /// </summary>
        public bool ContainsPointCcw( Vector22 thePoint )
        {
            // Walks the edges A-B, B-C, C-D and D-A, with the modulo wrapping index 3 back to 0.
            // The point is rejected once it lies strictly right of an edge, and a zero value on an
            // edge line still counts as inside. Example: for A(0,0), B(1,0), C(1,1), D(0,1) and
            // point (0.5,0.5), edge A-B gives 0.5*1 - 0.5*0 = 0.5, and all four edges are
            // positive, so the result is true. The same-side test equals containment only for a
            // convex quad.
            Vector22[] points = ToPointArray( );
            for ( int i = 0; i < VertexCount; i++ )
            {
                if ( EdgeSide( points[ i ], points[ ( i + 1 ) % VertexCount ], thePoint ) < 0f )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检测指定点是否在顺时针四边形内
        /// </summary>
        public bool ContainsPointCw( Vector22 thePoint )
        {
            // Mirror of ContainsPointCcw, where any strictly positive edge value means outside.
            // For the square listed as (0,0), (0,1), (1,1), (1,0), the first edge gives 0.5*0 -
            // 0.5*1 = -0.5 for (0.5,0.5), and all four edges are negative.
            Vector22[] points = ToPointArray( );
            for ( int i = 0; i < VertexCount; i++ )
            {
                if ( EdgeSide( points[ i ], points[ ( i + 1 ) % VertexCount ], thePoint ) > 0f )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 计算指定点相对于边的方向
        /// </summary>
        private static float EdgeSide( Vector22 theStart, Vector22 theEnd, Vector22 thePoint )
        {
            // This is the z component of the cross product (end - start) x (point - start). It is
            // positive when the point is left of the start-to-end direction with Y upward,
            // negative when right, and zero when collinear. Example: start (0,0), end (1,0) and
            // point (0,1) give 1*1 - 0*0 = 1.
            return ( thePoint.Y - theStart.Y ) * ( theEnd.X - theStart.X ) - ( thePoint.X - theStart.X ) * ( theEnd.Y - theStart.Y );
        }

        /// <summary>
        /// 隐式转换为几何四边形
        /// </summary>
        public static implicit operator global::Geometry.Quad( Quad< TVertex > theQuad )
        {
            // Each vertex is cast to Vector2Value and then converted to Vector22. The four points
            // fill the geometry quad in A to D order, matching how the geometry-quad constructor
            // reads corner0 to corner3 back.
            return new global::Geometry.Quad( ( Vector22 )( Vector2Value )theQuad.vertexA, ( Vector22 )( Vector2Value )theQuad.vertexB, ( Vector22 )( Vector2Value )theQuad.vertexC, ( Vector22 )( Vector2Value )theQuad.vertexD );
        }

        /// <summary>
        /// 相等运算
        /// </summary>
        public static bool operator ==( Quad< TVertex > theLeft, Quad< TVertex > theRight )
        {
            // Identity, including both operands being null, returns true before any vertex is
            // read, and exactly one null returns false. The vertices are then compared in the
            // order A, C, B, D, stopping at the first mismatch.
            if ( object.ReferenceEquals( theLeft, theRight ) )
            {
                return true;
            }
            if ( object.ReferenceEquals( theLeft, null ) || object.ReferenceEquals( theRight, null ) )
            {
                return false;
            }
            return theLeft.GetVertexA( ) == theRight.GetVertexA( ) && theLeft.GetVertexC( ) == theRight.GetVertexC( ) && theLeft.GetVertexB( ) == theRight.GetVertexB( ) && theLeft.GetVertexD( ) == theRight.GetVertexD( );
        }

        /// <summary>
        /// 不等运算
        /// </summary>
        public static bool operator !=( Quad< TVertex > theLeft, Quad< TVertex > theRight )
        {
            // Exact negation of ==, with the same null handling and the results inverted. Any
            // differing vertex makes it true.
            if ( object.ReferenceEquals( theLeft, theRight ) )
            {
                return false;
            }
            if ( object.ReferenceEquals( theLeft, null ) || object.ReferenceEquals( theRight, null ) )
            {
                return true;
            }
            return theLeft.GetVertexA( ) != theRight.GetVertexA( ) || theLeft.GetVertexC( ) != theRight.GetVertexC( ) || theLeft.GetVertexB( ) != theRight.GetVertexB( ) || theLeft.GetVertexD( ) != theRight.GetVertexD( );
        }

        /// <summary>
        /// 按照指定矩阵变换，结果写入指定四边形
        /// </summary>
        public static Quad< TVertex > Transform( Quad< TVertex > theResult, Matrix2 theMatrix, Quad< TVertex > theQuad )
        {
            // Each result vertex is written from the matching source vertex through the matrix,
            // and theResult is returned for chaining. theResult must be non-null, since its vertex
            // fields are used directly.
            Vector2Value.TransformInto( theResult.vertexA, theMatrix, theQuad.vertexA );
            Vector2Value.TransformInto( theResult.vertexB, theMatrix, theQuad.vertexB );
            Vector2Value.TransformInto( theResult.vertexC, theMatrix, theQuad.vertexC );
            Vector2Value.TransformInto( theResult.vertexD, theMatrix, theQuad.vertexD );
            return theResult;
        }

        /// <summary>
        /// 在两个四边形之间插值，结果写入指定四边形
        /// </summary>
        public static Quad< TVertex > Interpolate( Quad< TVertex > theResult, Quad< TVertex > theBegin, Quad< TVertex > theEnd, float theAmount )
        {
            // theAmount goes unchanged to every per-vertex Blend, so all four corners use the same
            // factor between theBegin and theEnd. theResult is filled in place and returned.
            Vector2Value.Blend( theResult.vertexA, theBegin.vertexA, theEnd.vertexA, theAmount );
            Vector2Value.Blend( theResult.vertexB, theBegin.vertexB, theEnd.vertexB, theAmount );
            Vector2Value.Blend( theResult.vertexC, theBegin.vertexC, theEnd.vertexC, theAmount );
            Vector2Value.Blend( theResult.vertexD, theBegin.vertexD, theEnd.vertexD, theAmount );
            return theResult;
        }
    }
}
