/*
 * Turns collections into one line of text and back. ToText joins items with ';', and ParseList
 * splits on any character in Separators2, clears the target collection and adds each token that
 * parses. The generic overloads pick a typed overload by comparing typeof(TItem) with bool, byte,
 * int, char, float and string, casting through object. Other types go through ITextParsable, and
 * unsupported types throw. Floats use the invariant culture in both directions, whatever provider
 * is passed in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Core2;

namespace Components
{
	/// <summary>
	/// 格式化相关的 Extension
	/// </summary>
	public static class Separators
	{
		public const char Separator = ';';
		/// <summary>
		/// Reading accepts any of these, so ';'-joined output reads back and comma, space or
		/// line-break lists are accepted too. A string or char item containing one of them does not
		/// come back as one item.
		/// </summary>
		public static readonly char[] Separators2 = { Separator , ',' , ' ' , '\r' , '\n' };

		public static string ToText<TItem>( ICollection<TItem> theCollection )
		{
			return ToText( theCollection , CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// Checks exact types in order; the double cast through object lets a generic collection
		/// reach the typed overload. A TItem compatible with ITextParsable is written with its
		/// ToString(IFormatProvider), and anything else throws.
		/// </summary>
		public static string ToText<TItem>( ICollection<TItem> theCollection , IFormatProvider a )
		{
			Type myType = typeof( TItem );
			if( myType == typeof( bool ) )
			{
				return ToText( ( ICollection<bool> ) ( object ) theCollection , a );
			}
			else if( myType == typeof( byte ) )
			{
				return ToText( ( ICollection<byte> ) ( object ) theCollection , a );
			}
			else if( myType == typeof( int ) )
			{
				return ToText( ( ICollection<int> ) ( object ) theCollection , a );
			}
			else if( myType == typeof( char ) )
			{
				return ToText( ( ICollection<char> ) ( object ) theCollection , a );
			}
			else if( myType == typeof( float ) )
			{
				return ToText( ( ICollection<float> ) ( object ) theCollection , a );
			}
			else if( myType == typeof( string ) )
			{
				return ToText( ( ICollection<string> ) ( object ) theCollection , a );
			}
			else if( TypeCompatibility.instance.AreCompatible( myType , typeof( ITextParsable ) ) )
			{
				return ToFormattableText<TItem>( theCollection , a );
			}
			else
			{
				throw new Exception( "ToStringOfCollection-> 错误的数值类型!" );
			}
		}

		/// <summary>
		/// The provider is not used here: bool text is True or False, giving for example
		/// "True;False".
		/// </summary>
		public static string ToText( ICollection<bool> theCollection , IFormatProvider a )
		{
			int myCount = theCollection.Count;
			// 32 characters per item is only a starting capacity; the builder grows past it.
			StringBuilder myResult = new StringBuilder( myCount * 32 );
			foreach( var element in theCollection )
			{
				// The separator goes in only after something has been written, so the text never
				// starts with ';'.
				if( myResult.Length != 0 )
				{
					myResult.Append( Separator );
				}
				myResult.Append( element.ToString() );
			}
			return myResult.ToString();
		}

		public static string ToText( ICollection<byte> theCollection , IFormatProvider a )
		{
			int myCount = theCollection.Count;
			StringBuilder myResult = new StringBuilder( myCount * 32 );
			foreach( var element in theCollection )
			{
				if( myResult.Length != 0 )
				{
					myResult.Append( Separator );
				}
				myResult.Append( element.ToString( a ) );
			}
			return myResult.ToString();
		}

		public static string ToText( ICollection<int> theCollection , IFormatProvider a )
		{
			int myCount = theCollection.Count;
			StringBuilder myResult = new StringBuilder( myCount * 32 );
			foreach( var element in theCollection )
			{
				if( myResult.Length != 0 )
				{
					myResult.Append( Separator );
				}
				myResult.Append( element.ToString( a ) );
			}
			return myResult.ToString();
		}

		public static string ToText( ICollection<char> theCollection , IFormatProvider a )
		{
			int myCount = theCollection.Count;
			StringBuilder myResult = new StringBuilder( myCount * 32 );
			foreach( var element in theCollection )
			{
				if( myResult.Length != 0 )
				{
					myResult.Append( Separator );
				}
				myResult.Append( element );
			}
			return myResult.ToString();
		}

		public static string ToText( ICollection<float> theCollection , IFormatProvider a )
		{
			int myCount = theCollection.Count;
			StringBuilder myResult = new StringBuilder( myCount * 32 );
			foreach( var element in theCollection )
			{
				if( myResult.Length != 0 )
				{
					myResult.Append( Separator );
				}
				// Floats are always written in the invariant culture so the decimal mark is
				// never one of the Separators2 characters.
				myResult.Append( element.ToString( CultureInfo.InvariantCulture ) );
			}
			return myResult.ToString();
		}

		public static string ToText( ICollection<string> theCollection , IFormatProvider a )
		{
			int myCount = theCollection.Count;
			StringBuilder myResult = new StringBuilder( myCount * 32 );
			foreach( var element in theCollection )
			{
				// An empty string contributes nothing, so an empty first item leaves no trace:
				// ["", "a"] is written as "a".
				if( myResult.Length != 0 )
				{
					myResult.Append( Separator );
				}
				myResult.Append( element );
			}
			return myResult.ToString();
		}

		/// <summary>
		/// Picked by overload resolution for a direct call with ICollection&lt;Color2&gt;; each
		/// colour is written with its own ToString(IFormatProvider).
		/// </summary>
		public static string ToText( ICollection<Color2> theCollection , IFormatProvider a )
		{
			int myCount = theCollection.Count;
			StringBuilder myResult = new StringBuilder( myCount * 32 );
			foreach( var element in theCollection )
			{
				if( myResult.Length != 0 )
				{
					myResult.Append( Separator );
				}
				myResult.Append( element.ToString( a ) );
			}
			return myResult.ToString();
		}

		public static string ToFormattableText<TItem>( ICollection<TItem> theCollection , IFormatProvider a )
		{
			int myCount = theCollection.Count;
			StringBuilder myResult = new StringBuilder( myCount * 32 );
			foreach( var element in theCollection )
			{
				// The cast from TItem goes through object; an element that is not ITextParsable
				// throws InvalidCastException here.
				ITextParsable myElement = ( ITextParsable ) ( object ) element;
				if( myResult.Length != 0 )
				{
					myResult.Append( Separator );
				}
				myResult.Append( myElement.ToString( a ) );
			}
			return myResult.ToString();
		}

		public static bool ParseList<TItem>( string a , ICollection<TItem> theCollection )
		{
			return ParseList( a , CultureInfo.InvariantCulture , theCollection );
		}

		/// <summary>
		/// Returns true for every supported type, even when no token parses; a parse failure shows
		/// up only as fewer items.
		/// </summary>
		public static bool ParseList<TItem>( string a , IFormatProvider b , ICollection<TItem> theCollection )
		{
			Type myType = typeof( TItem );
			if( myType == typeof( bool ) )
			{
				return ParseList( a , b , ( ICollection<bool> ) ( object ) theCollection );
			}
			else if( myType == typeof( byte ) )
			{
				return ParseList( a , b , ( ICollection<byte> ) ( object ) theCollection );
			}
			else if( myType == typeof( int ) )
			{
				return ParseList( a , b , ( ICollection<int> ) ( object ) theCollection );
			}
			else if( myType == typeof( char ) )
			{
				return ParseList( a , b , ( ICollection<char> ) ( object ) theCollection );
			}
			else if( myType == typeof( float ) )
			{
				return ParseList( a , b , ( ICollection<float> ) ( object ) theCollection );
			}
			else if( myType == typeof( string ) )
			{
				return ParseList( a , b , ( ICollection<string> ) ( object ) theCollection );
			}
			else if( TypeCompatibility.instance.AreCompatible( myType , typeof( ITextParsable ) ) )
			{
				// Among ITextParsable types, only Color2 is read, with default(Color2) as the
				// empty element that ParseWithConstructor fills. Other compatible types throw like
				// unsupported ones.
				if( myType == typeof( Color2 ) )
				{
					return ParseWithConstructor<TItem>( a , b , ()=>
					{
						return default( Color2 );
					} , theCollection );
				}
				else
				{
					throw new Exception( "TryParseToCollection-> 错误的数值类型!" );
				}
			}
			else
			{
				throw new Exception( "TryParseToCollection-> 错误的数值类型!" );
			}
		}

		public static bool ParseList( string a , IFormatProvider b , ICollection<bool> theCollection )
		{
			// RemoveEmptyEntries drops runs of separators, so "true,,false" yields two tokens.
			string[] myStringList = a.Split( Separators2 , StringSplitOptions.RemoveEmptyEntries );
			// Clearing first means existing items are replaced, not appended to.
			theCollection.Clear();
			for( int index = 0 , count = myStringList.Length ; index < count ; index++ )
			{
				bool myTemp;
				// bool.TryParse ignores case, and other tokens are skipped silently:
				// "true;x;False" gives [true, false].
				if( bool.TryParse( myStringList[index] , out myTemp ) )
				{
					theCollection.Add( myTemp );
				}
			}
			return true;
		}

		public static bool ParseList( string a , IFormatProvider b , ICollection<byte> theCollection )
		{
			string[] myStringList = a.Split( Separators2 , StringSplitOptions.RemoveEmptyEntries );
			theCollection.Clear();
			for( int index = 0 , count = myStringList.Length ; index < count ; index++ )
			{
				byte myTemp;
				// Values outside 0 to 255 fail and are skipped, so "1;300;7" gives [1, 7].
				if( byte.TryParse( myStringList[index] , NumberStyles.Integer , b , out myTemp ) )
				{
					theCollection.Add( myTemp );
				}
			}
			return true;
		}

		public static bool ParseList( string a , IFormatProvider b , ICollection<int> theCollection )
		{
			string[] myStringList = a.Split( Separators2 , StringSplitOptions.RemoveEmptyEntries );
			theCollection.Clear();
			for( int index = 0 , count = myStringList.Length ; index < count ; index++ )
			{
				int myTemp;
				// NumberStyles.Integer allows a leading sign, so "-3;+4" gives [-3, 4] using the
				// provider's sign symbols.
				if( int.TryParse( myStringList[index] , NumberStyles.Integer , b , out myTemp ) )
				{
					theCollection.Add( myTemp );
				}
			}
			return true;
		}

		public static bool ParseList( string a , IFormatProvider b , ICollection<char> theCollection )
		{
			string[] myStringList = a.Split( Separators2 , StringSplitOptions.RemoveEmptyEntries );
			theCollection.Clear();
			for( int index = 0 , count = myStringList.Length ; index < count ; index++ )
			{
				char myTemp;
				// Only single-character tokens parse; "ab" is skipped.
				if( char.TryParse( myStringList[index] , out myTemp ) )
				{
					theCollection.Add( myTemp );
				}
			}
			return true;
		}

		public static bool ParseList( string a , IFormatProvider b , ICollection<float> theCollection )
		{
			string[] myStringList = a.Split( Separators2 , StringSplitOptions.RemoveEmptyEntries );
			theCollection.Clear();
			for( int index = 0 , count = myStringList.Length ; index < count ; index++ )
			{
				float myTemp;
				// NumberStyles.Float allows a decimal point and an exponent, but not group
				// separators. Floats are always read in the invariant culture, matching ToText.
				if( float.TryParse( myStringList[index] , NumberStyles.Float , CultureInfo.InvariantCulture , out myTemp ) )
				{
					theCollection.Add( myTemp );
				}
			}
			return true;
		}

		public static bool ParseList( string a , IFormatProvider b , ICollection<string> theCollection )
		{
			string[] myStringList = a.Split( Separators2 , StringSplitOptions.RemoveEmptyEntries );
			theCollection.Clear();
			for( int index = 0 , count = myStringList.Length ; index < count ; index++ )
			{
				// Every token is kept as it is, so nothing is dropped here.
				theCollection.Add( myStringList[index] );
			}
			return true;
		}

		public static bool ParseWithConstructor<TItem>( string a , IFormatProvider b , Func<ITextParsable> theConstructor , ICollection<TItem> theCollection )
		{
			// A null constructor returns false before the collection is cleared, so the existing
			// items stay.
			if( theConstructor == null )
			{
				return false;
			}
			string[] myStringList = a.Split( Separators2 , StringSplitOptions.RemoveEmptyEntries );
			theCollection.Clear();
			int myCount = myStringList.Length;
			ITextParsable myElement = null;
			for( int index = 0 ; index < myCount ; index++ )
			{
				// A new element is requested for each token, and it is added only when its own
				// TryParse accepts the token.
				myElement = theConstructor();
				if( myElement.TryParse( myStringList[index] , b ) )
				{
					// Cast back through object to TItem; elements that theConstructor produces
					// must be TItem, or this throws.
					theCollection.Add( ( TItem ) ( object ) myElement );
				}
			}
			return true;
		}
	}
}
