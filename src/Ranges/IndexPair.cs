using System;
using System.Globalization;
using System.Linq;
using Components;
using Serialization;

namespace Ranges
{
	/// <summary>
	/// integer pair
	/// </summary>
	public struct IndexPair : ITextParsable , IPersistable
	{
		public static readonly IndexPair Empty = new IndexPair( 0 , 0 );
		public static readonly IndexPair Unit = new IndexPair( 0 , 1 );

		public int Start;
		public int End;

		/// <summary>
		/// initialize
		/// </summary>
		public IndexPair( IndexPair a )
		{
			Start = a.GetStart();
			End = a.GetEnd();
		}

		/// <summary>
		/// initialize
		/// </summary>
		public IndexPair( int a , int b )
		{
			Start = a;
			End = b;
		}

		public int GetStart()
		{
			return Start;
		}

		public void SetStart( int a )
		{
			Start = a;
		}

		public int GetEnd()
		{
			return End;
		}

		public void SetEnd( int a )
		{
			End = a;
		}

		/// <summary>
		/// Signed: negative when End &lt; Start. Call Normalize first when a size is needed.
		/// </summary>
		public int Length
		{
			get
			{
				return End - Start;
			}
		}

		public bool IsEmpty()
		{
			return Start == End;
		}

		public bool HasNoExtent()
		{
			return Start == End;
		}

		public override bool Equals( object a )
		{
			return a is IndexPair && this == ( IndexPair ) a;
		}

		public override int GetHashCode()
		{
			// The XOR makes (a, b) and (b, a) hash alike, and every (n, n) hashes to 0.
			return Start.GetHashCode() ^ End.GetHashCode();
		}

		public override string ToString()
		{
			return ToString( CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// ToString
		/// </summary>
		public string ToString( IFormatProvider a )
		{
			// Writes "start;end", which TryParseRange reads back: (2, 7) gives "2;7".
			return string.Format( a , "{0}{1}{2}" , Start , Separators.Separator , End );
		}

		/// <summary>
		/// TryParse
		/// </summary>
		public bool TryParse( string a , IFormatProvider b )
		{
			// Overwrites the whole struct. After a failed parse, the fields hold Empty or a
			// partial result: "3;x" leaves (3, 0).
			return TryParseRange( a , b , out this );
		}

		/// <summary>
		/// Serialize
		/// </summary>
		public bool Serialize( AttributeWriter a )
		{
			return WriteRange( a , this );
		}

		/// <summary>
		/// Deserialize
		/// </summary>
		public bool Deserialize( AttributeReader a )
		{
			return ReadRange( a , out this );
		}

		/// <summary>
		/// Set the start and end values of this range.
		/// </summary>
		public void Set( int a , int b )
		{
			Start = a;
			End = b;
		}

		/// <summary>
		/// A copy of the range.
		/// </summary>
		public object Clone()
		{
			object aa = new IndexPair( this );
			return aa;
		}

		/// <summary>
		/// Sets A and B values to something where A is smaller.
		/// </summary>
		public void Normalize()
		{
			if( Start <= End )
			{
				return;
			}
			int t = End;
			End = Start;
			Start = t;
		}

		/// <summary>
		/// Determines if a value is contained this range.
		/// </summary>
		public bool Contains( int a )
		{
			// Both ends are inclusive: (2, 5) contains 2 and 5. Equal ends contain nothing, and a
			// reversed pair such as (5, 2) contains nothing either.
			if( IsEmpty() )
			{
				return false;
			}
			return GetStart() <= a && a <= GetEnd();
		}

		/// <summary>
		/// Determines if two ranges overlap each other.
		/// </summary>
		public bool Overlaps( IndexPair a )
		{
			// Touching endpoints count as overlap: (0, 3) and (3, 6) overlap.
			if( Contains( a.GetStart() ) )
			{
				return true;
			}
			if( Contains( a.GetEnd() ) )
			{
				return true;
			}
			if( a.Contains( GetStart() ) )
			{
				return true;
			}
			if( a.Contains( GetEnd() ) )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the segment where the two ranges overlap each other.
		/// </summary>
		public IndexPair Intersect( IndexPair a )
		{
			// Starts from this range and takes any endpoint of a that lies inside it: (0, 5) and
			// (3, 8) give (3, 5). Ranges that do not overlap give (0, 0).
			IndexPair t = new IndexPair( 0 , 0 );
			if( !Overlaps( a ) )
			{
				return t;
			}
			t = this;
			if( t.Contains( a.GetStart() ) )
			{
				t.SetStart( a.GetStart() );
			}
			if( t.Contains( a.GetEnd() ) )
			{
				t.SetEnd( a.GetEnd() );
			}
			return t;
		}

		/// <summary>
		/// operator==
		/// </summary>
		public static bool operator ==( IndexPair a , IndexPair b )
		{
			return a.Start == b.Start && a.End == b.End;
		}

		/// <summary>
		/// operator!=
		/// </summary>
		public static bool operator !=( IndexPair a , IndexPair b )
		{
			return a.Start != b.Start || a.End != b.End;
		}

		/// <summary>
		/// 插值
		/// </summary>
		public static IndexPair Interpolate( IndexPair a , IndexPair b , float g )
		{
			// Each endpoint is interpolated on its own with integer truncation.
			IndexPair r = new IndexPair
			{
				Start = EasingMath.Lerp( a.GetStart() , b.GetStart() , g ) ,
				End = EasingMath.Lerp( a.GetEnd() , b.GetEnd() , g )
			};
			return r;
		}

		/// <summary>
		/// TryParse from string
		/// </summary>
		public static bool TryParseRange( string a , IFormatProvider b , out IndexPair g )
		{
			g = Empty;
			// Any Separators2 character splits, so "2, 7" parses. Tokens after the second are
			// ignored, and a null string throws.
			string[] myStringElems = a.Split( Separators.Separators2 , StringSplitOptions.RemoveEmptyEntries );
			if( myStringElems.Length < 2 )
			{
				return false;
			}
			if( !int.TryParse( myStringElems[0] , NumberStyles.Integer , b , out g.Start ) )
			{
				return false;
			}
			if( !int.TryParse( myStringElems[1] , NumberStyles.Integer , b , out g.End ) )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Parse from string
		/// </summary>
		public static IndexPair ParseRange( string a , IFormatProvider b )
		{
			// Fewer than two tokens throws InvalidCastException. Bad or out-of-range numbers throw
			// from int.Parse.
			string[] myStringElems = a.Split( Separators.Separators2 , StringSplitOptions.RemoveEmptyEntries );
			if( myStringElems.Length < 2 )
			{
				throw new InvalidCastException( string.Format( "\'{0}\' cannot cast to \'{1}\'" , a , typeof( IndexPair ) ) );
			}
			IndexPair r = new IndexPair();
			r.Start = int.Parse( myStringElems[0] , NumberStyles.Integer , b );
			r.End = int.Parse( myStringElems[1] , NumberStyles.Integer , b );
			return r;
		}

		/// <summary>
		/// Serialize a
		/// </summary>
		public static bool WriteRange( AttributeWriter a , IndexPair b )
		{
			// Start is written before End; ReadRange reads them in the same order.
			bool result = a.Write( b.Start );
			if( !result )
			{
				return false;
			}
			result = a.Write( b.End );
			if( !result )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Deserialize a
		/// </summary>
		public static bool ReadRange( AttributeReader a , out IndexPair b )
		{
			bool result = a.Read( out b.Start );
			if( !result )
			{
				// A failed read leaves (0, 0), not a half-read pair.
				b = new IndexPair
				{
					Start = 0 ,
					End = 0
				};
				return false;
			}
			result = a.Read( out b.End );
			if( !result )
			{
				b = new IndexPair
				{
					Start = 0 ,
					End = 0
				};
				return false;
			}
			return true;
		}

		/// <summary>
		/// return Deserialize
		/// </summary>
		public static IndexPair ReadRange( AttributeReader a )
		{
			IndexPair b;
			// The success flag is dropped, so a failed read and a stored (0, 0) look the same.
			ReadRange( a , out b );
			return b;
		}
	}
}
