/*
 * Defines the base animation keyframe: a frame number, an easing mode and four float parameters,
 * kept in order inside an AnimationTrack. Equality, hashing, comparison and ordering all use only
 * the frame number. While a keyframe is attached, changing its frame first asks the track whether
 * that frame is free and then has the track re-sort. Values are read and written through numbered
 * attributes 0 to 5, and derived keyframes add theirs at higher indices. BlendKeyframes and
 * EaseValue turn an easing mode and its parameters into an eased rate that drives the virtual
 * Lerp; subclasses override Lerp to blend their own fields and then call down to the frame-number
 * blend.
 */
using System;

using db;
using Components;
using Containers;
using Serialization;
using Data2;

namespace Animation
{
	/// <summary>
	/// 帧数据。
	/// </summary>
	public partial class Keyframe : EntityGroup, ICopyable, IKeyed<uint>, IChildNode, IComparable<Keyframe>, IDisposable, IAttributed
	{
		/// <summary>
		/// 空帧值。
		/// </summary>
		public const uint NoFrame = 0xFFFFFFFF;

		/// <summary>
		/// 帧数据。
		/// </summary>
		public const string KeyAttributeName = "key";

		#region Fields

		/// <summary>
		/// 插值方式。
		/// </summary>
		protected EaseKind Easing;

		/// <summary>
		/// 帧编号。
		/// </summary>
		protected uint FrameNumber;

		#region Fields In0

		/// <summary>
		/// 第0个值。
		/// </summary>
		protected float FirstParameter;

		/// <summary>
		/// 第1个值。
		/// </summary>
		protected float SecondParameter;

		/// <summary>
		/// 第2个值。
		/// </summary>
		protected float ThirdParameter;

		/// <summary>
		/// 第3个值。
		/// </summary>
		protected float FourthParameter;

		#endregion Fields In0

		/// <summary>
		/// 所属帧序列。
		/// </summary>
		protected AnimationTrack ParentTrack;

		/// <summary>
		/// 属性名称表。
		/// </summary>
		private static readonly AttributeNameTable AttributeNames;

		#endregion Fields

		/// <summary>
		/// 初始化属性名称表。
		/// </summary>
		static Keyframe()
		{
			// Holds the six attribute names in the order of indices 0 to 5 used by SetAttribute,
			// GetAttribute and IsDefaultAttribute; reordering this array changes which name reads
			// or writes which field.
			AttributeNames = new AttributeNameTable(new string[] { StringTable.Get(8190), StringTable.Get(8204), StringTable.Get(8212), StringTable.Get(8220), StringTable.Get(8228), StringTable.Get(8236) });
		}

		/// <summary>
		/// 获取或设置序列的键值。
		/// </summary>
		uint IKeyed<uint>.Key
		{
			get { return FrameNumber; }
			// Setting the key goes through the Frame property rather than the field, so the owning
			// track's duplicate check and re-sort still apply.
			set { Frame = value; }
		}

		/// <summary>
		/// 获取键的索引。
		/// </summary>
		int IKeyed<uint>.KeyIndex
		{
			// The key is attribute index 0, the frame-number case in SetAttribute and
			// GetAttribute.
			get { return 0; }
		}

		/// <summary>
		/// 构造。新帧为空帧，插值方式为线性。
		/// </summary>
		public Keyframe() : base(KeyAttributeName)
		{
			// A new keyframe starts at NoFrame (uint.MaxValue), so HasFrame is false and CompareTo
			// sorts it after every real frame.
			FrameNumber = NoFrame;
			// Expose is virtual, so a derived keyframe's override runs here, before that derived
			// constructor's own body.
			Expose();
		}

		/// <summary>
		/// 获取所属帧序列。
		/// </summary>
		public AnimationTrack GetParentTrack()
		{
			return ParentTrack;
		}

		/// <summary>
		/// 设置所属帧序列。
		/// </summary>
		public void SetParentTrack(AnimationTrack value)
		{
			ParentTrack = value;
		}

		/// <summary>
		/// 获取父级。
		/// </summary>
		public ICopyable Parent
		{
			get { return ParentTrack; }
			// Any parent that is not an AnimationTrack is stored as null, which leaves the
			// keyframe detached.
			set { ParentTrack = value as AnimationTrack; }
		}

		/// <summary>
		/// 获取插值方式。
		/// </summary>
		public EaseKind GetEasing()
		{
			return Easing;
		}

		/// <summary>
		/// 设置插值方式。
		/// </summary>
		public void SetEasing(EaseKind value)
		{
			Easing = value;
		}

		#region Values In0

		/// <summary>
		/// 获取第0个值。
		/// </summary>
		public float GetFirstParameter()
		{
			return FirstParameter;
		}

		/// <summary>
		/// 设置第0个值。
		/// </summary>
		public void SetFirstParameter(float value)
		{
			FirstParameter = value;
		}

		/// <summary>
		/// 获取第1个值。
		/// </summary>
		public float GetSecondParameter()
		{
			return SecondParameter;
		}

		/// <summary>
		/// 设置第1个值。
		/// </summary>
		public void SetSecondParameter(float value)
		{
			SecondParameter = value;
		}

		/// <summary>
		/// 获取第2个值。
		/// </summary>
		public float GetThirdParameter()
		{
			return ThirdParameter;
		}

		/// <summary>
		/// 设置第2个值。
		/// </summary>
		public void SetThirdParameter(float value)
		{
			ThirdParameter = value;
		}

		/// <summary>
		/// 获取第3个值。
		/// </summary>
		public float GetFourthParameter()
		{
			return FourthParameter;
		}

		/// <summary>
		/// 设置第3个值。
		/// </summary>
		public void SetFourthParameter(float value)
		{
			FourthParameter = value;
		}

		#endregion Values In0

		/// <summary>
		/// 获取或设置帧编号。
		/// </summary>
		public uint Frame
		{
			get { return FrameNumber; }
			set
			{
				// Assigning the current value does nothing, so the track is not re-sorted
				// needlessly.
				if (FrameNumber != value)
				{
					if (ParentTrack != null)
					{
						// While attached, a move onto a frame that already holds a key is dropped
						// without error: with keys at 0, 10 and 20, moving the key at 10 to 20
						// leaves it at 10, while moving it to 30 stores 30 and the sort places it
						// last.
						if (!ParentTrack.HasKeyAtFrame(value))
						{
							FrameNumber = value;
							// The track is re-sorted after the number changes so that its keys
							// stay ordered by frame.
							ParentTrack.SortKeys();
						}
					}
					else
					{
						// A detached keyframe accepts any value, including one that another
						// keyframe already uses.
						FrameNumber = value;
					}
				}
			}
		}

		/// <summary>
		/// 获取一个值，该值指示是否为非空帧。
		/// </summary>
		/// <returns>返回获取的值。</returns>
		public bool HasFrame()
		{
			return !(FrameNumber == Keyframe.NoFrame);
		}

		/// <summary>
		/// 计算哈希码。
		/// </summary>
		/// <returns>返回哈希码。</returns>
		public override int GetHashCode()
		{
			// Hashes only the frame number, matching == which compares only Frame, so keyframes at
			// the same frame with different values hash and compare equal.
			return FrameNumber.GetHashCode();
		}

		/// <summary>
		/// 检查相等。
		/// </summary>
		/// <param name="obj">比较的对象。</param>
		/// <returns>如果相等则返回true，否则返回false。</returns>
		public override bool Equals(object obj)
		{
			// A source that is not a Keyframe becomes null and so compares unequal.
			return this == (obj as Keyframe);
		}

		/// <summary>
		/// 返回表示当前对象的字符串。
		/// </summary>
		/// <returns>返回表示当前对象的字符串。</returns>
		public override string ToString()
		{
			return string.Format(StringTable.Get(8122), FrameNumber, Easing, FirstParameter);
		}

		#region Implements ICopyable

		/// <summary>
		/// 重置参数。
		/// </summary>
		public virtual void Expose()
		{
			// Resets easing to Linear and all four parameters to zero; the frame number and the
			// parent are left as they are.
			SetEasing(EaseKind.Linear);
			SetFirstParameter(0f);
			SetSecondParameter(0f);
			SetThirdParameter(0f);
			SetFourthParameter(0f);
		}

		/// <summary>
		/// 复制。
		/// </summary>
		/// <param name="Source">复制源。</param>
		/// <returns>返回自身。</returns>
		public override ICopyable Copy(ICopyable Source)
		{
			var key = Source as Keyframe;
			if (key != null)
			{
				// The frame is copied only into a detached keyframe, so copying values onto a key
				// that already sits in a track never moves it or collides with another key.
				if (ParentTrack == null)
				{
					Frame = key.Frame;
				}

				SetEasing(key.GetEasing());
				SetFirstParameter(key.GetFirstParameter());
				SetSecondParameter(key.GetSecondParameter());
				SetThirdParameter(key.GetThirdParameter());
				SetFourthParameter(key.GetFourthParameter());
			}

			// base.Copy runs for every source, including sources that are not keyframes.
			return base.Copy(Source);
		}

		/// <summary>
		/// 克隆。
		/// </summary>
		/// <returns>克隆后的实例。</returns>
		public override ICopyable Clone()
		{
			// The new keyframe has no parent, so this Copy call also takes over the frame number.
			return (new Keyframe()).Copy(this);
		}

		#endregion Implements ICopyable

		/// <summary>
		/// 插值。
		/// </summary>
		/// <param name="left">左边的帧数据。</param>
		/// <param name="right">右边的帧数据。</param>
		/// <param name="rate">数据速率。</param>
		/// <returns>插值后的帧数据。</returns>
		public virtual bool Lerp(Keyframe left, Keyframe right, float rate)
		{
			// Adding 0.5 before the cast to uint rounds a non-negative blended frame to the
			// nearest whole frame: 12.5 becomes 13 and 12.4 becomes 12. Only the frame number is
			// blended here; easing and the parameters are not touched.
			FrameNumber = (uint)(EasingMath.Lerp(left.FrameNumber, right.FrameNumber, rate) + 0.5f);

			return true;
		}

		#region Attributes

		/// <summary>
		/// 获取是否存在指定的属性。
		/// </summary>
		/// <param name="Name">属性名称。</param>
		/// <returns>返回属性索引号。</returns>
		public override int GetAttributeIndex(string Name)
		{
			int Index = AttributeNames.IndexOf(Name);
			if (Index >= 0)
			{
				return Index;
			}
			// Two further names are accepted as aliases for indices 2 and 1, so they read and
			// write the same fields as the table entries at those positions.
			if (Name == StringTable.Get(8164))
			{
				return 2;
			}
			if (Name == StringTable.Get(8174))
			{
				return 1;
			}

			// Names not found here fall through to the base class lookup.
			return base.GetAttributeIndex(Name);
		}

		/// <summary>
		/// 获取属性名称。
		/// </summary>
		/// <param name="Index">属性索引号。</param>
		/// <returns></returns>
		public override string GetAttributeName(int Index)
		{
			// Indices 0 to 5 belong to this class; derived keyframes add theirs from 6 upward.
			if (Index >= 0 && Index < 6)
			{
				return AttributeNames.GetName(Index);
			}

			return base.GetAttributeName(Index);
		}

		/// <summary>
		/// 获取属性数量。
		/// </summary>
		/// <returns></returns>
		public override int GetAttributeCount()
		{
			// Returns a fixed six; derived keyframes return larger fixed totals that include these
			// six.
			return 6;
		}

		/// <summary>
		/// 设置属性。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <param name="Value">属性值。</param>
		/// <returns></returns>
		public override bool SetAttribute(int Index, AttributeReader Value)
		{
			switch (Index)
			{
				case 0:
					// The frame is set through the Frame property, so a loaded frame that collides
					// with another key in the same track is ignored.
					Frame = ReaderExtensions.ReadUInt32(Value);
					return true;
				case 1:
					// Easing is read as an unsigned number and cast to EaseKind with no range
					// check.
					Easing = (EaseKind)ReaderExtensions.ReadUInt32(Value);
					return true;
				case 2:
					FirstParameter = ReaderExtensions.ReadSingle(Value);
					return true;
				case 3:
					SecondParameter = ReaderExtensions.ReadSingle(Value);
					return true;
				case 4:
					ThirdParameter = ReaderExtensions.ReadSingle(Value);
					return true;
				case 5:
					FourthParameter = ReaderExtensions.ReadSingle(Value);
					return true;
			}

			return base.SetAttribute(Index, Value);
		}

		/// <summary>
		/// 获取属性。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <param name="Value">属性值。</param>
		/// <returns></returns>
		public override bool GetAttribute(int Index, AttributeWriter Value)
		{
			switch (Index)
			{
				case 0:
					Value.Write(FrameNumber);
					return true;
				case 1:
					// Easing is written out as its int value.
					Value.Write((int)Easing);
					return true;
				case 2:
					Value.Write(FirstParameter);
					return true;
				case 3:
					Value.Write(SecondParameter);
					return true;
				case 4:
					Value.Write(ThirdParameter);
					return true;
				case 5:
					Value.Write(FourthParameter);
					return true;
			}

			return base.GetAttribute(Index, Value);
		}

		/// <summary>
		/// 属性是否为默认值。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <returns>返回Value是否为默认值。</returns>
		public override bool IsDefaultAttribute(int Index)
		{
			switch (Index)
			{
				case 0:
					// Each default here matches what the constructor and Expose set.
					return FrameNumber == Keyframe.NoFrame;
				case 1:
					return Easing == EaseKind.Linear;
				case 2:
					return FirstParameter.Equals(0f);
				case 3:
					return SecondParameter.Equals(0f);
				case 4:
					return ThirdParameter.Equals(0f);
				case 5:
					return FourthParameter.Equals(0f);
			}

			return base.IsDefaultAttribute(Index);
		}

		#endregion Attributes

		#region Static Operators

		/// <summary>
		/// 比较两个数据。
		/// </summary>
		/// <param name="comp1">比较数据。</param>
		/// <param name="comp2">比较数据。</param>
		/// <returns>如果相等，返回true，否则返回false。</returns>
		public static bool operator ==(Keyframe comp1, Keyframe comp2)
		{
			// The same reference, including two nulls, counts as equal before any null check is
			// made.
			if (object.ReferenceEquals(comp1, comp2))
			{
				return true;
			}

			if (object.ReferenceEquals(comp1, null) || object.ReferenceEquals(comp2, null))
			{
				return false;
			}

			// Only frame numbers are compared; easing and the parameters play no part.
			return (comp1.Frame == comp2.Frame);
		}

		/// <summary>
		/// 比较两个数据。
		/// </summary>
		/// <param name="comp1">比较数据。</param>
		/// <param name="comp2">比较数据。</param>
		/// <returns>如果不相等，返回true，否则返回false。</returns>
		public static bool operator !=(Keyframe comp1, Keyframe comp2)
		{
			if (object.ReferenceEquals(comp1, comp2))
			{
				return false;
			}

			if (object.ReferenceEquals(comp1, null) || object.ReferenceEquals(comp2, null))
			{
				return true;
			}

			return !(comp1.Frame == comp2.Frame);
		}

		/// <summary>
		/// 比较两个数据。
		/// </summary>
		/// <param name="comp1">比较数据。</param>
		/// <param name="comp2">比较数据。</param>
		/// <returns>返回比较后的结果。</returns>
		public static bool operator >(Keyframe comp1, Keyframe comp2)
		{
			if (object.ReferenceEquals(comp1, comp2))
			{
				return false;
			}

			if (object.ReferenceEquals(comp1, null) || object.ReferenceEquals(comp2, null))
			{
				return false;
			}

			return (comp1.Frame > comp2.Frame);
		}

		/// <summary>
		/// 比较两个数据。
		/// </summary>
		/// <param name="comp1">比较数据。</param>
		/// <param name="comp2">比较数据。</param>
		/// <returns>返回比较后的结果。</returns>
		public static bool operator <(Keyframe comp1, Keyframe comp2)
		{
			if (object.ReferenceEquals(comp1, comp2))
			{
				return false;
			}

			if (object.ReferenceEquals(comp1, null) || object.ReferenceEquals(comp2, null))
			{
				return true;
			}

			return (comp1.Frame < comp2.Frame);
		}

		/// <summary>
		/// 比较两个数据。
		/// </summary>
		/// <param name="comp1">比较数据。</param>
		/// <param name="comp2">比较数据。</param>
		/// <returns>返回比较后的结果。</returns>
		public static bool operator >=(Keyframe comp1, Keyframe comp2)
		{
			if (object.ReferenceEquals(comp1, comp2))
			{
				return true;
			}

			if (object.ReferenceEquals(comp1, null) || object.ReferenceEquals(comp2, null))
			{
				return false;
			}

			return (comp1.Frame >= comp2.Frame);
		}

		/// <summary>
		/// 比较两个数据。
		/// </summary>
		/// <param name="comp1">比较数据。</param>
		/// <param name="comp2">比较数据。</param>
		/// <returns>返回比较后的结果。</returns>
		public static bool operator <=(Keyframe comp1, Keyframe comp2)
		{
			if (object.ReferenceEquals(comp1, comp2))
			{
				return true;
			}

			if (object.ReferenceEquals(comp1, null) || object.ReferenceEquals(comp2, null))
			{
				return true;
			}

			return (comp1.Frame <= comp2.Frame);
		}

		/// <summary>
		/// 转换为帧编号。
		/// </summary>
		/// <param name="Do">数据。</param>
		/// <returns></returns>
		public static implicit operator uint(Keyframe Do)
		{
			// The keyframe is dereferenced directly, so converting null throws
			// NullReferenceException; a NoFrame keyframe converts to uint.MaxValue.
			return Do.FrameNumber;
		}

		#endregion Static Operators

		#region Implements IComparable<T>

		/// <summary>
		/// 比较。
		/// </summary>
		/// <param name="Data">比较数据。</param>
		/// <returns>如果该值小于输入值则返回负数，等于输入值则返回0，大于输入值则返回正数。</returns>
		int IComparable<Keyframe>.CompareTo(Keyframe Data)
		{
			// A null argument sorts before this keyframe.
			if (Data == null)
			{
				return 1;
			}

			// Ordering by the raw number puts NoFrame keys after all real frames.
			return FrameNumber.CompareTo(Data.FrameNumber);
		}

		#endregion Implements IComparable<T>

		#region Instances

		/// <summary>
		/// 重置帧数据实例。
		/// </summary>
		public void Reset()
		{
			// Releases held state through Dispose first, then restores the default easing and
			// parameters through Expose.
			Dispose();
			Expose();
		}

		/// <summary>
		/// 按插值方式计算速率。
		/// </summary>
		/// <param name="Rate">速率。</param>
		/// <param name="Mode">插值方式。</param>
		/// <returns>返回获取的值。</returns>
		public static float EaseValue(float Rate, EaseKind Mode, float A1, float A2, float A3, float AA)
		{
			// Maps a 0-to-1 rate onto an eased rate. Step jumps from 0 to 1 only when the rate
			// reaches 1, unlike BlendKeyframes, whose Step switches at 0.5: at rate 0.7 this
			// returns 0 while BlendKeyframes copies Right. Modes outside the listed cases return
			// 0.
			switch (Mode)
			{
				case EaseKind.Step:
					if (Rate < 1f)
					{
						return 0f;
					}
					else
					{
						return 1f;
					}
				case EaseKind.Linear:
					return Rate;
				case EaseKind.OneParameter:
					// The number of curve parameters grows with the mode, from one for
					// OneParameter up to four for FourParameters.
					return EasingMath.QuadraticCurve(Rate, A1);

				case EaseKind.TwoParameters:
					return EasingMath.CubicCurve(Rate, A1, A2);

				case EaseKind.ThreeParameters:
					return EasingMath.QuarticCurve(Rate, A1, A2, A3);

				case EaseKind.FourParameters:
					return EasingMath.QuinticCurve(Rate, A1, A2, A3, AA);

				default:
					return 0f;
			}
		}

		/// <summary>
		/// 插值。
		/// </summary>
		/// <param name="Frame">输出帧数据。</param>
		/// <param name="Left">左边的帧数据。</param>
		/// <param name="Right">右边的帧数据。</param>
		/// <param name="Rate">数据速率。</param>
		/// <returns>插值后的帧数据。</returns>
		public static bool BlendKeyframes(Keyframe Frame, Keyframe Left, Keyframe Right, float Rate, EaseKind Mode, float A1, float A2, float A3, float A)
		{
			switch (Mode)
			{
				case EaseKind.Step:
					// Step copies the nearer key whole instead of blending; a detached output also
					// takes that key's frame number.
					Frame.Copy(Rate < 0.5f ? Left : Right);
					return true;

				case EaseKind.Linear:
					// Linear passes the rate to Lerp unchanged; the curve modes below first
					// reshape the rate with their parameters.
					Frame.Lerp(Left, Right, Rate);
					return true;

				case EaseKind.OneParameter:
					Frame.Lerp(Left, Right, EasingMath.QuadraticCurve(Rate, A1));
					return true;

				case EaseKind.TwoParameters:
					Frame.Lerp(Left, Right, EasingMath.CubicCurve(Rate, A1, A2));
					return true;

				case EaseKind.ThreeParameters:
					Frame.Lerp(Left, Right, EasingMath.QuarticCurve(Rate, A1, A2, A3));
					return true;

				case EaseKind.FourParameters:
					Frame.Lerp(Left, Right, EasingMath.QuinticCurve(Rate, A1, A2, A3, A));
					return true;

				default:
					// An unknown mode leaves Frame unchanged and reports false.
					return false;
			}
		}

		#endregion Instances
	}
}
