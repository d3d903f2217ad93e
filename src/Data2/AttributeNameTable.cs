/*
 * Maps attribute names to their positions in the constructor's array in both directions: GetName
 * by index and IndexOf by name, which gives -1 for an unknown name.
 */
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
		public int IndexOf( string name )
		{
			int result;
			if( IndexLookup.TryGetValue( name, out result ) )
			{
				return result;
			}
			return -1;
		}
		public AttributeNameTable( params string[] theNames )
		{
			IndexLookup = new Dictionary<string, int>();
			// The caller's array is kept as given, so later changes to it show in GetName but not
			// in IndexOf.
			this.Names = theNames;
			int num = theNames.Length;
			for( int i = 0; i < num; i++ )
			{
				// Dictionary.Add throws on a duplicate name, so every name must be unique.
				IndexLookup.Add( theNames[ i ], i );
			}
		}
	}
}
