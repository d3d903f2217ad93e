/*
 * Stores a four-corner shape as four Vertex values, each a position plus tint. It can be filled
 * from positions, bounds, rectangles or geometry quads, transformed by a matrix, interpolated
 * between two quads, tested for whether a point lies inside, and converted to and from text and
 * attribute streams. Every operation treats the vertices in the fixed order first, second, third,
 * fourth, and the text and stream formats rely on that same order. It is a mutable struct, so
 * methods that change it act on the copy they are called on. Most per-vertex work is handed to the
 * static helpers on Vertex.
 */
using System;
using System.Globalization;
using Components;
using Geometry;
using Serialization;
using db;
using Core2;
namespace Grids
{
	public struct Quad : ITextParsable, IPersistable
	{
		/// <summary>
		/// Four copies of Vertex.Default; the starting value for parsing and the result when text
		/// has too few tokens.
		/// </summary>
		public static readonly Quad Empty;
		public Vertex FirstVertex;
		public Vertex SecondVertex;
		public Vertex ThirdVertex;
		public Vertex FourthVertex;
		/// <summary>
		/// Overwrites this whole struct; after a failed read it is default(Quad), not Empty.
		/// </summary>
		public bool Deserialize( AttributeReader reader )
		{
			return Quad.ReadQuad( reader, out this );
		}
		public bool Serialize( AttributeWriter writer )
		{
			// Writes the vertices from first to fourth and stops at the first failed write, so
			// ReadQuad must read them back in the same order.
			return Vertex.WriteVertex( writer, FirstVertex ) && Vertex.WriteVertex( writer, SecondVertex ) && Vertex.WriteVertex( writer, ThirdVertex ) && Vertex.WriteVertex( writer, FourthVertex );
		}
		public bool TryParse( string text, IFormatProvider provider )
		{
			return Quad.TryParseQuad( text, provider, out this );
		}
		public string ToString( IFormatProvider provider )
		{
			// The format string comes from the string table, and the fifth argument is a semicolon
			// character passed to it as a value.
			return string.Format( provider, StringTable.pae( 46358 ), new object[]
			{
				FirstVertex.ToString( provider ),
				SecondVertex.ToString( provider ),
				ThirdVertex.ToString( provider ),
				FourthVertex.ToString( provider ),
				';'
			} );
		}
		public Vertex First
		{
			get
			{
				return FirstVertex;
			}
			set
			{
				FirstVertex = value;
			}
		}
		public Vertex Second
		{
			get
			{
				return SecondVertex;
			}
			set
			{
				SecondVertex = value;
			}
		}
		public Vertex Third
		{
			get
			{
				return ThirdVertex;
			}
			set
			{
				ThirdVertex = value;
			}
		}
		public Vertex Fourth
		{
			get
			{
				return FourthVertex;
			}
			set
			{
				FourthVertex = value;
			}
		}
		public int VertexCount
		{
			get
			{
				return 4;
			}
		}
		/// <summary>
		/// The getter averages the four tints by summing them and scaling by 0.25; the setter does
		/// not undo that but gives all four corners the same tint.
		/// </summary>
		public Color2 AverageColor
		{
			get
			{
				return ( FirstVertex.Tint + SecondVertex.Tint + ThirdVertex.Tint + FourthVertex.Tint ) * 0.25f;
			}
			set
			{
				FirstVertex.Tint = value;
				SecondVertex.Tint = value;
				ThirdVertex.Tint = value;
				FourthVertex.Tint = value;
			}
		}
		public bool IsUniform
		{
			get
			{
				// Checks the three neighbouring pairs; Vertex equality compares location and tint,
				// so all four corners must match in both.
				return FirstVertex == SecondVertex && SecondVertex == ThirdVertex && ThirdVertex == FourthVertex;
			}
		}
		/// <summary>
		/// Indices 0 to 3 select a corner; any other index reads the first vertex and writes
		/// nothing.
		/// </summary>
		public Vertex this[ int index ]
		{
			get
			{
				int num = index;
				if( num == 0 )
				{
					return FirstVertex;
				}
				if( num == 1 )
				{
					return SecondVertex;
				}
				if( num == 2 )
				{
					return ThirdVertex;
				}
				if( num != 3 )
				{
					return FirstVertex;
				}
				return FourthVertex;
			}
			set
			{
				int num = index;
				if( num == 0 )
				{
					FirstVertex = value;
					return;
				}
				if( num == 1 )
				{
					SecondVertex = value;
					return;
				}
				if( num == 2 )
				{
					ThirdVertex = value;
					return;
				}
				if( num != 3 )
				{
					return;
				}
				FourthVertex = value;
			}
		}
		public Quad( Vertex first, Vertex second, Vertex third, Vertex fourth )
		{
			FirstVertex = first;
			SecondVertex = second;
			ThirdVertex = third;
			FourthVertex = fourth;
		}
		/// <summary>
		/// Each corner starts as Vertex.Default, so it takes that default tint and only its
		/// location comes from the arguments.
		/// </summary>
		public Quad( Vector22 first, Vector22 second, Vector22 third, Vector22 fourth )
		{
			FirstVertex = Vertex.Default;
			SecondVertex = Vertex.Default;
			ThirdVertex = Vertex.Default;
			FourthVertex = Vertex.Default;
			FirstVertex.Location = first;
			SecondVertex.Location = second;
			ThirdVertex.Location = third;
			FourthVertex.Location = fourth;
		}
		public Quad( Quad other )
		{
			FirstVertex = other.FirstVertex;
			SecondVertex = other.SecondVertex;
			ThirdVertex = other.ThirdVertex;
			FourthVertex = other.FourthVertex;
		}
		/// <summary>
		/// Works like the position constructor, taking corner0 to corner3 as first to fourth.
		/// </summary>
		public Quad( Geometry.Quad corners )
		{
			FirstVertex = Vertex.Default;
			SecondVertex = Vertex.Default;
			ThirdVertex = Vertex.Default;
			FourthVertex = Vertex.Default;
			FirstVertex.Location = corners.corner0;
			SecondVertex.Location = corners.corner1;
			ThirdVertex.Location = corners.corner2;
			FourthVertex.Location = corners.corner3;
		}
		/// <summary>
		/// Maps Min to the first corner, the bottom-left to the second, Max to the third and the
		/// top-right to the fourth; only positions change and tints are kept.
		/// </summary>
		public Bounds Positions
		{
			set
			{
				FirstVertex.Position = value.Min;
				SecondVertex.Position = value.GetBottomLeft();
				ThirdVertex.Position = value.Max;
				FourthVertex.Position = value.GetTopRight();
			}
		}
		/// <summary>
		/// Arrays shorter than four are ignored without error, and elements past the fourth are not
		/// read.
		/// </summary>
		public void AssignVertices( Vertex[] vertices )
		{
			if( vertices.Length < VertexCount )
			{
				return;
			}
			FirstVertex = vertices[0];
			SecondVertex = vertices[1];
			ThirdVertex = vertices[2];
			FourthVertex = vertices[3];
		}
		public void AssignPositions( Vector22[] positions )
		{
			if( positions.Length < VertexCount )
			{
				return;
			}
			FirstVertex.Location = positions[0];
			SecondVertex.Location = positions[1];
			ThirdVertex.Location = positions[2];
			FourthVertex.Location = positions[3];
		}
		/// <summary>
		/// Uses the same corner order as the Positions setter: the rectangle's min, bottom-left,
		/// max and top-right. Tints are kept.
		/// </summary>
		public void AssignFromLayout( Rect2 rect )
		{
			FirstVertex.Location = ( Vector22 )rect.Min;
			SecondVertex.Location = ( Vector22 )rect.GetBottomLeft();
			ThirdVertex.Location = ( Vector22 )rect.Max;
			FourthVertex.Location = ( Vector22 )rect.GetTopRight();
		}
		public void AssignFromCorners( Geometry.Quad corners )
		{
			FirstVertex.Location = corners.corner0;
			SecondVertex.Location = corners.corner1;
			ThirdVertex.Location = corners.corner2;
			FourthVertex.Location = corners.corner3;
		}
		public void AssignVertexValues( Vertex first, Vertex second, Vertex third, Vertex fourth )
		{
			FirstVertex = first;
			SecondVertex = second;
			ThirdVertex = third;
			FourthVertex = fourth;
		}
		public Quad Clone()
		{
			return new Quad( this );
		}
		/// <summary>
		/// Translate is called on the stored Location fields themselves, not on copies.
		/// </summary>
		public void TranslateBy( Vector22 offset )
		{
			FirstVertex.Location.Translate( offset );
			SecondVertex.Location.Translate( offset );
			ThirdVertex.Location.Translate( offset );
			FourthVertex.Location.Translate( offset );
		}
		public void Translate( float x, float y )
		{
			FirstVertex.Location.Translate( x, y );
			SecondVertex.Location.Translate( x, y );
			ThirdVertex.Location.Translate( x, y );
			FourthVertex.Location.Translate( x, y );
		}
		public Vertex[] ToVertexArray()
		{
			Vertex[] result = new Vertex[]
			{
				FirstVertex,
				SecondVertex,
				ThirdVertex,
				FourthVertex
			};
			return result;
		}
		public Vector22[] GetPositions()
		{
			Vector22[] result = new Vector22[]
			{
				FirstVertex.Location,
				SecondVertex.Location,
				ThirdVertex.Location,
				FourthVertex.Location
			};
			return result;
		}
		/// <summary>
		/// Accepts either winding, as Geometry.Quad.Contains does.
		/// </summary>
		public bool Contains( Vector22 point )
		{
			return ContainsPointCcw( point ) || ContainsPointCw( point );
		}
		/// <summary>
		/// Each step is the cross product of one edge, running from a corner to the next, with the
		/// vector from that edge's start to the point; a negative value rejects the point. For the
		/// square (0,0),(1,0),(1,1),(0,1) and the point (0.5,0.5), all four edges give 0.5, so the
		/// point is inside. A point on an edge gives 0 and is accepted.
		/// </summary>
		public bool ContainsPointCcw( Vector22 point )
		{
			float num = ( point.Y - FirstVertex.Location.Y ) * ( SecondVertex.Location.X - FirstVertex.Location.X ) - ( point.X - FirstVertex.Location.X ) * ( SecondVertex.Location.Y - FirstVertex.Location.Y );
			if( num < 0f )
			{
				return false;
			}
			num = ( point.Y - SecondVertex.Location.Y ) * ( ThirdVertex.Location.X - SecondVertex.Location.X ) - ( point.X - SecondVertex.Location.X ) * ( ThirdVertex.Location.Y - SecondVertex.Location.Y );
			if( num < 0f )
			{
				return false;
			}
			num = ( point.Y - ThirdVertex.Location.Y ) * ( FourthVertex.Location.X - ThirdVertex.Location.X ) - ( point.X - ThirdVertex.Location.X ) * ( FourthVertex.Location.Y - ThirdVertex.Location.Y );
			if( num < 0f )
			{
				return false;
			}
			num = ( point.Y - FourthVertex.Location.Y ) * ( FirstVertex.Location.X - FourthVertex.Location.X ) - ( point.X - FourthVertex.Location.X ) * ( FirstVertex.Location.Y - FourthVertex.Location.Y );
			if( num < 0f )
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Mirrors the counterclockwise test: the same four cross products must all be zero or
		/// negative, so corners ordered the other way are accepted.
		/// </summary>
		public bool ContainsPointCw( Vector22 point )
		{
			float num = ( point.Y - FirstVertex.Location.Y ) * ( SecondVertex.Location.X - FirstVertex.Location.X ) - ( point.X - FirstVertex.Location.X ) * ( SecondVertex.Location.Y - FirstVertex.Location.Y );
			if( num > 0f )
			{
				return false;
			}
			num = ( point.Y - SecondVertex.Location.Y ) * ( ThirdVertex.Location.X - SecondVertex.Location.X ) - ( point.X - SecondVertex.Location.X ) * ( ThirdVertex.Location.Y - SecondVertex.Location.Y );
			if( num > 0f )
			{
				return false;
			}
			num = ( point.Y - ThirdVertex.Location.Y ) * ( FourthVertex.Location.X - ThirdVertex.Location.X ) - ( point.X - ThirdVertex.Location.X ) * ( FourthVertex.Location.Y - ThirdVertex.Location.Y );
			if( num > 0f )
			{
				return false;
			}
			num = ( point.Y - FourthVertex.Location.Y ) * ( FirstVertex.Location.X - FourthVertex.Location.X ) - ( point.X - FourthVertex.Location.X ) * ( FirstVertex.Location.Y - FourthVertex.Location.Y );
			if( num > 0f )
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Only the locations carry over, through Vertex's implicit conversion to Vector22; tints
		/// are dropped.
		/// </summary>
		public static implicit operator Geometry.Quad( Quad quad )
		{
			return new Geometry.Quad( ( Vector22 )quad.FirstVertex, ( Vector22 )quad.SecondVertex, ( Vector22 )quad.ThirdVertex, ( Vector22 )quad.FourthVertex );
		}
		public static bool operator ==( Quad left, Quad right )
		{
			// Compares all four corners, each by location and tint; the order of the comparisons
			// does not change the result.
			return left.First == right.First && left.Third == right.Third && left.Second == right.Second && left.Fourth == right.Fourth;
		}
		public static bool operator !=( Quad left, Quad right )
		{
			return left.First != right.First || left.Third != right.Third || left.Second != right.Second || left.Fourth != right.Fourth;
		}
		/// <summary>
		/// Copies the quad first, then replaces each vertex with its transformed form;
		/// Vertex.TransformInto moves the location and keeps the tint.
		/// </summary>
		public static Quad operator *( Matrix2 matrix, Quad quad )
		{
			Quad result = quad;
			Vertex.TransformInto( out result.FirstVertex, matrix, ref quad.FirstVertex );
			Vertex.TransformInto( out result.SecondVertex, matrix, ref quad.SecondVertex );
			Vertex.TransformInto( out result.ThirdVertex, matrix, ref quad.ThirdVertex );
			Vertex.TransformInto( out result.FourthVertex, matrix, ref quad.FourthVertex );
			return result;
		}
		public static void TransformInto( out Quad result, Matrix2 matrix, ref Quad source )
		{
			Vertex.TransformInto( out result.FirstVertex, matrix, ref source.FirstVertex );
			Vertex.TransformInto( out result.SecondVertex, matrix, ref source.SecondVertex );
			Vertex.TransformInto( out result.ThirdVertex, matrix, ref source.ThirdVertex );
			Vertex.TransformInto( out result.FourthVertex, matrix, ref source.FourthVertex );
		}
		/// <summary>
		/// Unlike TransformInto, the source arrives by value, so the transform reads from a private
		/// copy of it.
		/// </summary>
		public static void TransformCopyInto( out Quad result, Matrix2 matrix, Quad source )
		{
			Vertex.TransformInto( out result.FirstVertex, matrix, ref source.FirstVertex );
			Vertex.TransformInto( out result.SecondVertex, matrix, ref source.SecondVertex );
			Vertex.TransformInto( out result.ThirdVertex, matrix, ref source.ThirdVertex );
			Vertex.TransformInto( out result.FourthVertex, matrix, ref source.FourthVertex );
		}
		/// <summary>
		/// Blends corner by corner and passes amount unchanged to each vertex's location and tint
		/// interpolation.
		/// </summary>
		public static void InterpolateInto( out Quad result, ref Quad start, ref Quad end, float amount )
		{
			Vertex.InterpolateInto( out result.FirstVertex, ref start.FirstVertex, ref end.FirstVertex, amount );
			Vertex.InterpolateInto( out result.SecondVertex, ref start.SecondVertex, ref end.SecondVertex, amount );
			Vertex.InterpolateInto( out result.ThirdVertex, ref start.ThirdVertex, ref end.ThirdVertex, amount );
			Vertex.InterpolateInto( out result.FourthVertex, ref start.FourthVertex, ref end.FourthVertex, amount );
		}
		public static Quad Interpolate( Quad start, Quad end, float amount )
		{
			Quad result;
			Vertex.InterpolateInto( out result.FirstVertex, ref start.FirstVertex, ref end.FirstVertex, amount );
			Vertex.InterpolateInto( out result.SecondVertex, ref start.SecondVertex, ref end.SecondVertex, amount );
			Vertex.InterpolateInto( out result.ThirdVertex, ref start.ThirdVertex, ref end.ThirdVertex, amount );
			Vertex.InterpolateInto( out result.FourthVertex, ref start.FourthVertex, ref end.FourthVertex, amount );
			return result;
		}
		/// <summary>
		/// Expects twelve tokens, three per corner in order: x, y and a hex tint. Extra tokens are
		/// ignored. On false, result should not be used, because corners parsed before the failing
		/// token have already been overwritten.
		/// </summary>
		public static bool TryParseQuad( string text, IFormatProvider provider, out Quad result )
		{
			result = Quad.Empty;
			string[] array = text.Split( Separators.Separators2, StringSplitOptions.RemoveEmptyEntries );
			if( array.Length < 12 )
			{
				return false;
			}
			int num = 0;
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.FirstVertex.Location.X ) )
			{
				return false;
			}
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.FirstVertex.Location.Y ) )
			{
				return false;
			}
			if( !Color2.TryParseHex( array[num++], provider, out result.FirstVertex.Tint ) )
			{
				return false;
			}
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.SecondVertex.Location.X ) )
			{
				return false;
			}
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.SecondVertex.Location.Y ) )
			{
				return false;
			}
			if( !Color2.TryParseHex( array[num++], provider, out result.SecondVertex.Tint ) )
			{
				return false;
			}
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.ThirdVertex.Location.X ) )
			{
				return false;
			}
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.ThirdVertex.Location.Y ) )
			{
				return false;
			}
			if( !Color2.TryParseHex( array[num++], provider, out result.ThirdVertex.Tint ) )
			{
				return false;
			}
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.FourthVertex.Location.X ) )
			{
				return false;
			}
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.FourthVertex.Location.Y ) )
			{
				return false;
			}
			if( !Color2.TryParseHex( array[num++], provider, out result.FourthVertex.Tint ) )
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Uses the same token layout as TryParseQuad. Fewer than twelve tokens returns Empty, but
		/// a malformed number makes float.Parse throw.
		/// </summary>
		public static Quad ParseQuad( string text, IFormatProvider provider )
		{
			Quad result = Quad.Empty;
			string[] array = text.Split( Separators.Separators2, StringSplitOptions.RemoveEmptyEntries );
			if( array.Length < 12 )
			{
				return result;
			}
			int num = 0;
			result.FirstVertex.Location.X = float.Parse( array[num++], NumberStyles.Float, provider );
			result.FirstVertex.Location.Y = float.Parse( array[num++], NumberStyles.Float, provider );
			result.FirstVertex.Tint = Color2.ParseHex( array[num++], provider );
			result.SecondVertex.Location.X = float.Parse( array[num++], NumberStyles.Float, provider );
			result.SecondVertex.Location.Y = float.Parse( array[num++], NumberStyles.Float, provider );
			result.SecondVertex.Tint = Color2.ParseHex( array[num++], provider );
			result.ThirdVertex.Location.X = float.Parse( array[num++], NumberStyles.Float, provider );
			result.ThirdVertex.Location.Y = float.Parse( array[num++], NumberStyles.Float, provider );
			result.ThirdVertex.Tint = Color2.ParseHex( array[num++], provider );
			result.FourthVertex.Location.X = float.Parse( array[num++], NumberStyles.Float, provider );
			result.FourthVertex.Location.Y = float.Parse( array[num++], NumberStyles.Float, provider );
			result.FourthVertex.Tint = Color2.ParseHex( array[num++], provider );
			return result;
		}
		public static bool WriteQuad( AttributeWriter writer, Quad quad )
		{
			return Vertex.WriteVertex( writer, quad.FirstVertex ) && Vertex.WriteVertex( writer, quad.SecondVertex ) && Vertex.WriteVertex( writer, quad.ThirdVertex ) && Vertex.WriteVertex( writer, quad.FourthVertex );
		}
		public static bool ReadQuad( AttributeReader reader, out Quad quad )
		{
			// Reads the corners in the order Serialize writes them; any failure resets the whole
			// quad to default(Quad) and stops.
			if( !Vertex.ReadVertex( reader, out quad.FirstVertex ) )
			{
				quad = default( Quad );
				return false;
			}
			if( !Vertex.ReadVertex( reader, out quad.SecondVertex ) )
			{
				quad = default( Quad );
				return false;
			}
			if( !Vertex.ReadVertex( reader, out quad.ThirdVertex ) )
			{
				quad = default( Quad );
				return false;
			}
			if( !Vertex.ReadVertex( reader, out quad.FourthVertex ) )
			{
				quad = default( Quad );
				return false;
			}
			return true;
		}
		/// <summary>
		/// Uses the invariant culture, so the text does not depend on the machine's locale.
		/// </summary>
		public override string ToString()
		{
			return ToString( CultureInfo.InvariantCulture );
		}
		public override bool Equals( object obj )
		{
			return obj is Quad && ( Quad )obj == this;
		}
		public override int GetHashCode()
		{
			// XOR of the corner hashes. Vertex hashes only its location, so quads that differ only
			// in tint share a hash, and equality still tells them apart.
			return FirstVertex.GetHashCode() ^ FourthVertex.GetHashCode() ^ ThirdVertex.GetHashCode() ^ SecondVertex.GetHashCode();
		}
		/// <summary>
		/// Reading Vertex.Default here runs Vertex's static initialisation first, so Empty holds
		/// four default vertices.
		/// </summary>
		static Quad()
		{
			Empty = new Quad( Vertex.Default, Vertex.Default, Vertex.Default, Vertex.Default );
		}
	}
}
