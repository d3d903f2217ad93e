using System;

namespace Components
{
	/// <summary>
	/// 类型兼容性
	/// </summary>
	public class TypeCompatibility
	{
		protected gi checker;
		
		public static readonly TypeCompatibility instance;
		
		protected TypeCompatibility()
		{
			return;
		}

		public void SetChecker( gi a )
		{
			checker = a;
		}
		
		public bool AreCompatible( System.Type a, System.Type b )
		{
			if( checker == null )
			{
				return false;
			}
			// Without a checker set, no two types are considered compatible.
			return checker.__nb98949796a8bd4198e0e22d9( a, b );
		}

		static TypeCompatibility()
		{
			instance = new TypeCompatibility();
		}
	}
}
