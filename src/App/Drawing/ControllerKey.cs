/*
 * A keyframe that carries a command for another scene object: the target's name, the command to
 * run and a numeric argument. These three values are serialized as attribute indexes 8 to 10,
 * after the base keyframe's own. During interpolation they switch from the start key to the end
 * key instead of blending. ControllerTrack reads them when its player reaches a key.
 */
namespace App.Drawing
{
	using System;
	using Components;
	using Serialization;
	using Data2;
	using global::Animation;

	/// <summary>Resource object tween item frame.</summary>
	internal class ControllerKey : EasedKeyframe
	{
		// Attributes
		protected string targetName; // controller目标对象名
		protected ControllerCommand command; // 动作方式
		protected uint argument; // 动作参数


		#region 写死表
		/// <summary>
		/// Names for indexes 8, 9 and 10 in that order; the lookups below offset by 8.
		/// </summary>
		private static readonly AttributeNameTable attributeNames= new AttributeNameTable(new string[]
		{
			db.StringTable.Get(45866),
			db.StringTable.Get(45894),
			db.StringTable.Get(45912)
		});
		#endregion

		/// <summary>Constructor.</summary>
		public ControllerKey()
		{
			targetName= string.Empty;
		}

		/// <summary>Feild functions.</summary>
		public ControllerCommand GetCommand()
	 {
			 return  command; }
		public void SetCommand(ControllerCommand value)
	 {
			 command= value; }
		public string GetTargetName()
	 {
			 return  targetName; }
		public void SetTargetName(string value)
	 {
			 targetName= value; }
		public uint GetArgument()
	 {
			 return  argument; }
		public void SetArgument(uint value)
	 {
			 argument= value; }

		// Virtual Functions

		public override void Expose()
		{
			base.Expose();
			command= ControllerCommand.None;
			targetName= string.Empty;
			argument= 0u;
		}
		public override ICopyable Copy(ICopyable src)
		{
			ControllerKey other = src as ControllerKey;
			if (other != null)
			{
				command= other.GetCommand();
				targetName= other.GetTargetName();
				argument= other.GetArgument();
			}
			return base.Copy(src);
		}
		public override ICopyable Clone()
		{
			return new ControllerKey().Copy(this);
		}
		public override bool Lerp(Keyframe from, Keyframe dest, float amount)
		{
			ControllerKey fromKey = from as ControllerKey;
			ControllerKey destKey = dest as ControllerKey;
			if (fromKey != null && destKey != null)
			{
				// Name, command and argument cannot be blended, so the start key's values hold
				// until amount reaches 1: 0.99 keeps fromKey's values and 1.0 takes destKey's.
				SetTargetName((amount < 1f) ? fromKey.GetTargetName() : destKey.GetTargetName());
				SetCommand((amount < 1f) ? fromKey.command : destKey.command);
				SetArgument((amount < 1f) ? fromKey.argument : destKey.argument);
			}
			// The base still interpolates its own fields, even when the keys are not both
			// ControllerKeys.
			return base.Lerp(from, dest, amount);
		}
		public override int GetAttributeIndex(string name)
		{
			int num= attributeNames.IndexOf(name);
			if (num >= 0)
			{
				return num + 8;
			}
			// An extra accepted name that maps to the argument, index 10.
			if (name == db.StringTable.Get(45840))
			{
				return 10;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int idx)
		{
			if (idx >= 8 && idx < 11)
			{
				return attributeNames.GetName(idx - 8);
			}
			return base.GetAttributeName(idx);
		}
		public override int GetAttributeCount()
		{
			return 11;
		}
		public override bool GetAttribute(int index, AttributeWriter output)
		{
			// Index 8 writes the target name, 9 writes the command as an int and 10 writes the
			// argument; any other index goes to the base.
			if (index != 9)
			{
				if (index != 8)
				{
					if (index != 10)
					{
						return base.GetAttribute(index, output);
					}
					output.Write(argument);
				}
				else
				{
					output.Write(targetName);
				}
				return true;
			}
			output.Write((int)command);
			return true;
		}
		public override bool SetAttribute(int index, AttributeReader input)
		{
			switch (index)
			{
			case 8:
				targetName= ReaderExtensions.ReadString(input);
				return true;
			case 9:
				command= (ControllerCommand)ReaderExtensions.ReadInt32(input);
				return true;
			case 10:
				argument= ReaderExtensions.ReadUInt32(input);
				return true;
			default:
				return base.SetAttribute(index, input);
			}
		}
		public override bool IsDefaultAttribute(int index)
		{
			// The defaults mirror Expose: no command, an empty name and a zero argument.
			switch (index)
			{
			case 9:
				return command == ControllerCommand.None;
			case 8:
				return targetName.Length == 0;
			case 10:
				return argument == 0u;
			default:
				return base.IsDefaultAttribute(index);
			}
		}
	}
}
