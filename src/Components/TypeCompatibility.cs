/*
 * A single static instance forwards type-compatibility queries to a checker installed through
 * SetChecker; while no checker is set, including after passing null, AreCompatible answers false.
 */
using System;

namespace Components
{
	/// <summary>
	/// 类型兼容性
	/// </summary>
	public class TypeCompatibility
	{
		protected ITypeCompatibilityChecker checker;
		
		public static readonly TypeCompatibility instance;
		
		protected TypeCompatibility()
		{
			return;
		}

		public void SetChecker( ITypeCompatibilityChecker a )
		{
			checker = a;
		}
		
		public bool AreCompatible( System.Type a, System.Type b )
		{
			if( checker == null )
			{
				return false;
			}
			return checker.IsCompatible( a, b );
		}

		static TypeCompatibility()
		{
			instance = new TypeCompatibility();
		}
	}
}
