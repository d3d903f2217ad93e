/*
 * Pairs a 2D location with a tint colour and supplies the per-vertex operations the Quad struct
 * builds on. These are matrix transforms that move the location and keep the tint, linear
 * interpolation of both parts, equality over both parts, and conversion to and from text and
 * attribute streams. Location and Tint are public fields, and Position and Color are plain aliases
 * for them.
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
	public struct Vertex : ITextParsable, IPersistable
	{
		/// <summary>
		/// Location zero with a white tint, set by the static constructor; the starting value for
		/// parsing.
		/// </summary>
		public static readonly Vertex Default;
		/// <summary>Stands for a missing point, as the corner of an empty Grid.</summary>
		public static readonly Vertex PositiveInfinity = new Vertex { Location = new Vector22( float.PositiveInfinity, float.PositiveInfinity ), Tint = Color2.White };
		public Vector22 Location;
		public Color2 Tint;
		public void SetPositionColor( Vector22 position, Color2 color )
		{
			this.Location = position;
			this.Tint = color;
		}
		public void SetCoordinates( float x, float y, Color2 color )
		{
			this.Location.X = x;
			this.Location.Y = y;
			this.Tint = color;
		}
		/// <summary>
		/// Interpolates location and tint separately with the same amount; the ref parameters avoid
		/// copying the input structs.
		/// </summary>
		public static void InterpolateInto( out Vertex result, ref Vertex start, ref Vertex end, float amount )
		{
			Vector22.Lerp( out result.Location, ref start.Location, ref end.Location, amount );
			Color2.Lerp( out result.Tint, ref start.Tint, ref end.Tint, amount );
		}
		public static Vertex Interpolate( Vertex start, Vertex end, float amount )
		{
			Vertex result;
			Vector22.Lerp( out result.Location, ref start.Location, ref end.Location, amount );
			Color2.Lerp( out result.Tint, ref start.Tint, ref end.Tint, amount );
			return result;
		}
		public static implicit operator Vector22( Vertex vertex )
		{
			return vertex.Location;
		}
		public static implicit operator Color2( Vertex vertex )
		{
			return vertex.Tint;
		}
		public static bool operator ==( Vertex left, Vertex right )
		{
			return left.Location == right.Location && left.Tint == right.Tint;
		}
		public static bool operator !=( Vertex left, Vertex right )
		{
			return left.Location != right.Location || left.Tint != right.Tint;
		}
		/// <summary>
		/// Only the location is transformed; the tint is copied unchanged.
		/// </summary>
		public static Vertex operator *( Matrix2 matrix, Vertex vertex )
		{
			Vertex result = vertex;
			result.Location = matrix * vertex.Location;
			return result;
		}
		public static void TransformInto( out Vertex result, Matrix2 matrix, ref Vertex source )
		{
			Vector22.Transform( out result.Location, matrix, ref source.Location );
			result.Tint = source.Tint;
		}
		/// <summary>
		/// Expects three tokens: x, y and a hex tint. Extra tokens are ignored, and fewer than
		/// three returns false with result left as Default. A failing later token leaves result
		/// partly overwritten.
		/// </summary>
		public static bool TryParseVertex( string text, IFormatProvider provider, out Vertex result )
		{
			result = Vertex.Default;
			string[] array = text.Split( Separators.Separators2, StringSplitOptions.RemoveEmptyEntries );
			if( array.Length < 3 )
			{
				return false;
			}
			int num = 0;
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.Location.X ) )
			{
				return false;
			}
			if( !float.TryParse( array[num++], NumberStyles.Float, provider, out result.Location.Y ) )
			{
				return false;
			}
			if( !Color2.TryParseHex( array[num++], provider, out result.Tint ) )
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Fewer than three tokens returns Default, while a malformed number makes float.Parse
		/// throw.
		/// </summary>
		public static Vertex ParseVertex( string text, IFormatProvider provider )
		{
			Vertex result = Vertex.Default;
			string[] array = text.Split( Separators.Separators2, StringSplitOptions.RemoveEmptyEntries );
			if( array.Length < 3 )
			{
				return result;
			}
			int num = 0;
			result.Location.X = float.Parse( array[num++], NumberStyles.Float, provider );
			result.Location.Y = float.Parse( array[num++], NumberStyles.Float, provider );
			result.Tint = Color2.ParseHex( array[num++], provider );
			return result;
		}
		/// <summary>
		/// Writes the location before the tint, and ReadVertex reads them in that order; the
		/// &amp;&amp; stops at the first failed write.
		/// </summary>
		public static bool WriteVertex( AttributeWriter writer, Vertex vertex )
		{
			return Vector22.Write( writer, vertex.Location ) && writer.Write( vertex.Tint );
		}
		/// <summary>
		/// On any failed read the whole vertex is reset to default(Vertex), not to Default.
		/// </summary>
		public static bool ReadVertex( AttributeReader reader, out Vertex vertex )
		{
			if( !Vector22.Read( reader, out vertex.Location ) )
			{
				vertex = default( Vertex );
				return false;
			}
			if( !reader.Read( out vertex.Tint ) )
			{
				vertex = default( Vertex );
				return false;
			}
			return true;
		}
		public override string ToString()
		{
			return ToString( CultureInfo.InvariantCulture );
		}
		public override bool Equals( object obj )
		{
			return obj is Vertex && ( Vertex )obj == this;
		}
		/// <summary>
		/// Hashes only the location; equal vertices share a location, so equal values still give
		/// equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return Location.GetHashCode();
		}
		public string ToString( IFormatProvider provider )
		{
			return string.Format( provider, StringTable.pae( 46404 ), new object[]
			{
				Location,
				';',
				Tint
			} );
		}
		/// <summary>
		/// Parses straight into this struct, so on false it is either Default or partly
		/// overwritten, never left unchanged.
		/// </summary>
		public bool TryParse( string text, IFormatProvider provider )
		{
			return Vertex.TryParseVertex( text, provider, out this );
		}
		public bool Serialize( AttributeWriter writer )
		{
			return Vertex.WriteVertex( writer, this );
		}
		public bool Deserialize( AttributeReader reader )
		{
			return Vertex.ReadVertex( reader, out this );
		}
		public Vector22 Position
		{
			get
			{
				return Location;
			}
			set
			{
				this.Location = value;
			}
		}
		public Color2 Color
		{
			get
			{
				return Tint;
			}
			set
			{
				Tint = value;
			}
		}
		/// <summary>
		/// PositiveInfinity's field initialiser runs before this body, so both static values are
		/// set during the same type initialisation.
		/// </summary>
		static Vertex()
		{
			Default = new Vertex( ( Point )Vector22.Zero, Color2.White );
		}
		public Vertex( Vertex other )
		{
			Location = other.Location;
			Tint = other.Tint;
		}
		/// <summary>
		/// A point on its own gets a white tint.
		/// </summary>
		public Vertex( Point point )
		{
			Location = ( Vector22 )point;
			Tint = Color2.White;
		}
		public Vertex( Point point, Color2 color )
		{
			Location = ( Vector22 )point;
			this.Tint = color;
		}
	}
}
