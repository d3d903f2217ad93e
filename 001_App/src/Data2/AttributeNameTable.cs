using System.Collections.Generic;
namespace Data2
{
	public class AttributeNameTable
	{
		protected Dictionary<string, int> IndexLookup;
		protected string[] Names;
		public int NameCount
		{
			get
			{
				return Names.Length;
			}
		}
		public string GetName( int index )
		{
			return Names[ index ];
		}
		public string kqq( int index ) { return GetName( index ); }
		public string NameAt( int index ) { return GetName( index ); }
		public string Name( int index ) { return GetName( index ); }
		public string GetNameAt( int index ) { return GetName( index ); }
		public int kqr( string name ) { return IndexOf( name ); }
		public int GetIndex( string name ) { return IndexOf( name ); }
		public int Index( string name ) { return IndexOf( name ); }
		public int kqp() { return NameCount; }
		/// <summary>
		/// Returns -1 for an unknown name. A null name throws.
		/// </summary>
		public int IndexOf( string name )
		{
			int result;
			if( IndexLookup.TryGetValue( name, out result ) )
			{
				return result;
			}
			return -1;
		}
		/// <summary>
		/// The passed array is kept, not copied. A duplicate or null name makes Dictionary.Add
		/// throw.
		/// </summary>
		public AttributeNameTable( params string[] theNames )
		{
			IndexLookup = new Dictionary<string, int>();
			this.Names = theNames;
			int num = theNames.Length;
			for( int i = 0; i < num; i++ )
			{
				IndexLookup.Add( theNames[ i ], i );
			}
		}
	}
}
