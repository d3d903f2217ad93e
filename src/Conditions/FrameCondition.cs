/*
 * Tests the linked scene object's playback frame against a stored frame number using one of six
 * comparisons. Evaluate reads the frame on every call, so its result follows playback, and it
 * returns false whenever no entity is linked. Frame and comparison are serialized as attributes 1
 * and 2 after the base's index 0, with NoFrame and Equal as their defaults.
 */
namespace Conditions
{
	using System;
	using System.Runtime.CompilerServices;
	using App.Drawing;
	using Links;
	using Serialization;
	using db;
	using Data2;
	using Animation;

	public class FrameCondition : EntityLink<SceneObject>
	{
		/// <summary>
		/// Equals uint.MaxValue. The constructor starts Frame at this value, and IsDefaultAttribute
		/// treats it as the default.
		/// </summary>
		public const uint NoFrame = 4294967295u;

		protected uint frameValue;
		protected FrameCompare comparison;

		private static readonly AttributeNameTable attributeNames;

		public FrameCondition()
		{
			frameValue = uint.MaxValue;
		}

		public uint Frame
		{
			get
			{
				return frameValue;
			}

			set
			{
				frameValue = value;
			}
		}

		[SpecialName]
		public FrameCompare GetComparison()
		{
			return comparison;
		}

		[SpecialName]
		public void SetComparison(FrameCompare a)
		{
			comparison = a;
		}

		public override string ToString()
		{
			string text = "";
			// Unknown comparison values leave the operator text empty.
			switch (comparison)
			{
			case FrameCompare.Equal:
				text = db.StringTable.pae(34604);
				break;
			case FrameCompare.NotEqual:
				text = db.StringTable.pae(34612);
				break;
			case FrameCompare.Greater:
				text = db.StringTable.pae(34620);
				break;
			case FrameCompare.GreaterOrEqual:
				text = db.StringTable.pae(34626);
				break;
			case FrameCompare.Less:
				text = db.StringTable.pae(34634);
				break;
			case FrameCompare.LessOrEqual:
				text = db.StringTable.pae(34640);
				break;
			}
			// The format receives the target name, the operator text and the frame number, in that
			// order.
			return string.Format(db.StringTable.pae(34648), targetName, text, frameValue);
		}

		public override ICopyable Copy(ICopyable a)
		{
			FrameCondition other = a as FrameCondition;
			if (other != null)
			{
				Frame = other.frameValue;
				SetComparison(other.comparison);
			}
			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			return new FrameCondition().Copy(this);
		}

		public override int GetAttributeIndex(string a)
		{
			int num = attributeNames.IndexOf(a);
			if (num >= 0)
			{
				return num + 1;
			}
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a)
		{
			// Only 1 and 2 belong to this class; every other index goes to the base.
			if (a >= 1 && a < 3)
			{
				return attributeNames.GetName(a - 1);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 3;
		}

		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch ((FrameAttribute)a)
			{
			case FrameAttribute.Frame:
				Frame = ReaderExtensions.ReadUInt32(b);
				return true;
			case FrameAttribute.Comparison:
				// Read as unsigned here but written as int in GetAttribute. Both carry the same
				// bits for enum values in range.
				SetComparison((FrameCompare)ReaderExtensions.ReadUInt32(b));
				return true;
			default:
				return base.SetAttribute(a, b);
			}
		}

		public override bool GetAttribute(int a, AttributeWriter b)
		{
			switch ((FrameAttribute)a)
			{
			case FrameAttribute.Frame:
				b.Write(frameValue);
				return true;
			case FrameAttribute.Comparison:
				b.Write((int)comparison);
				return true;
			default:
				return base.GetAttribute(a, b);
			}
		}

		public override bool IsDefaultAttribute(int a)
		{
			switch ((FrameAttribute)a)
			{
			case FrameAttribute.Frame:
				return frameValue == 4294967295u;
			case FrameAttribute.Comparison:
				return comparison == FrameCompare.Equal;
			default:
				return base.IsDefaultAttribute(a);
			}
		}

		public bool Evaluate()
		{
			if (linkedEntity == null)
			{
				return false;
			}
			// Comparison values not listed below leave the result false.
			bool result = false;
			switch (comparison)
			{
			case FrameCompare.Equal:
				result = linkedEntity.GetPlayback().Frame == frameValue;
				break;
			case FrameCompare.NotEqual:
				result = (linkedEntity.GetPlayback().Frame != frameValue);
				break;
			case FrameCompare.Greater:
				result = (linkedEntity.GetPlayback().Frame > frameValue);
				break;
			case FrameCompare.Less:
				result = (linkedEntity.GetPlayback().Frame < frameValue);
				break;
			case FrameCompare.GreaterOrEqual:
				result = (linkedEntity.GetPlayback().Frame >= frameValue);
				break;
			case FrameCompare.LessOrEqual:
				result = (linkedEntity.GetPlayback().Frame <= frameValue);
				break;
			}
			return result;
		}

		public bool IsPaused()
		{
			// True when no entity is linked or the linked one is not playing.
			return (linkedEntity != null && !linkedEntity.IsPlay) || linkedEntity == null;
		}

		static FrameCondition()
		{
			attributeNames = new AttributeNameTable(new string[]
			{
				StringTable.pae(34686),
				StringTable.pae(34700)
			});
		}
	}
}
