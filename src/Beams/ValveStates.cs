/*
 * A keyframe that holds one byte per valve link, where 1 means active and 0 means inactive, in the
 * same order as the valve's links. Interpolation does not blend the bytes: it keeps the source
 * states until the end of the step and then takes the target states. The array is serialized as
 * attribute 8 and is always written.
 */
namespace Beams
{
	using db;
	using Serialization;
	using App.Drawing;
	using Data2;
	using Enumerators;
	using Animation;
	
	public class ValveStates : EasedKeyframe
	{
		protected ResizableArray<byte> States;
		private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(76676) });
		
		public ValveStates()
		{
			States = new ResizableArray<byte>();
		}
		
		public ResizableArray<byte> GetStates()
		{
			return States;
		}
		
		/// <summary>
		/// The array this keyframe owns is filled via CopyFrom and the field is never replaced.
		/// </summary>
		public void SetStates(ResizableArray<byte> value)
		{
			States.CopyFrom(value);
		}
		
		public override void Dispose()
		{
			States.Clear();
			base.Dispose();
		}
		
		public override ICopyable Copy(ICopyable a)
		{
			ValveStates srcBase = a as ValveStates;
			if (srcBase != null)
			{
				States.CopyFrom(srcBase.GetStates());
			}
			return base.Copy(a);
		}
		
		public override ICopyable Clone()
		{
			return new ValveStates().Copy(this);
		}
		
		public override bool Lerp(Keyframe a, Keyframe b, float g)
		{
			ValveStates srcBase = a as ValveStates;
			ValveStates target = b as ValveStates;
			if (srcBase != null && target != null)
			{
				// A step rather than a blend: at g = 0.5 the source bytes are kept, and only g of
				// 1 or more takes the target's.
				if (g < 1f)
				{
					States.CopyFrom(srcBase.GetStates());
				}
				else
				{
					States.CopyFrom(target.GetStates());
				}
			}
			return base.Lerp(a, b, g);
		}
		
		public override int GetAttributeIndex(string a)
		{
			int num = AttributeNames.IndexOf(a);
			if (num >= 0)
			{
				// The single local name takes index 8, directly after the base attributes.
				return num + 8;
			}
			return base.GetAttributeIndex(a);
		}
		
		public override string GetAttributeName(int a)
		{
			if (a >= 8 && a < 9)
			{
				return AttributeNames.GetName(a - 8);
			}
			return base.GetAttributeName(a);
		}
		
		public override int GetAttributeCount()
		{
			return 9;
		}
		
		public override bool SetAttribute(int a, AttributeReader b)
		{
			ValveStatesAttribute attribute = (ValveStatesAttribute)a;
			if (attribute == ValveStatesAttribute.States)
			{
				ResizableArray<byte>.DeserializeItems(b, States);
				return true;
			}
			return base.SetAttribute(a, b);
		}
		
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			ValveStatesAttribute attribute = (ValveStatesAttribute)a;
			if (attribute == ValveStatesAttribute.States)
			{
				ResizableArray<byte>.SerializeItems(b, States);
				return true;
			}
			return base.GetAttribute(a, b);
		}
		
		public override bool IsDefaultAttribute(int a)
		{
			ValveStatesAttribute attribute = (ValveStatesAttribute)a;
			if (attribute == ValveStatesAttribute.States)
			{
				// Never reported as default, so the states are written even when the array is
				// empty.
				return false;
			}
			return base.IsDefaultAttribute(a);
		}
	}
}
