using System;

using db;
using Serialization;
using Data2;
using Animation;

namespace App.Drawing
{
	/// <summary>
	/// 声音帧数据，表示声音实例中的一帧声音数据，是一个帧效果。
	/// </summary>
	public class MotionKeyframe : EasedKeyframe
	{
		/// <summary>
		/// 初始化属性名称表。
		/// </summary>
		static MotionKeyframe()
		{
			// These names take indices 8 through 11.
			AttributeNames = new AttributeNameTable(new string[] { StringTable.Get(8306), StringTable.Get(8324), StringTable.Get(8354), StringTable.Get(8370) });
		}

		/// <summary>
		/// 初始化声音帧数据。
		/// </summary>
		public MotionKeyframe()
			: base()
		{
			// Speed and the command parameter default to 1 and volume to 0; Expose and
			// IsDefaultAttribute use the same values.
			Scale = 1f;
			Opacity = 1f;
		}

		#region Fields

		/// <summary>
		/// 播放方式。
		/// </summary>
		protected CommandKind Kind;

		/// <summary>
		/// 命令参数。
		/// </summary>
		protected float Scale;

		/// <summary>
		/// 播放速度。
		/// </summary>
		protected float Opacity;

		/// <summary>
		/// 音量。
		/// </summary>
		protected float Offset;

		/// <summary>
		/// 属性名称表。
		/// </summary>
		private static readonly AttributeNameTable AttributeNames;

		#endregion Fields

		/// <summary>
		/// 获取播放方式。
		/// </summary>
		public CommandKind GetKind()
		{
			return Kind;
		}

		/// <summary>
		/// 设置播放方式。
		/// </summary>
		public void SetKind(CommandKind value)
		{
			Kind = value;
		}

		/// <summary>
		/// 获取命令参数。
		/// </summary>
		public float GetScale()
		{
			return Scale;
		}

		/// <summary>
		/// 设置命令参数。
		/// </summary>
		public void SetScale(float value)
		{
			Scale = value;
		}

		/// <summary>
		/// 获取播放速度。
		/// </summary>
		public float GetOpacity()
		{
			return Opacity;
		}

		/// <summary>
		/// 设置播放速度。
		/// </summary>
		public void SetOpacity(float value)
		{
			Opacity = value;
		}

		/// <summary>
		/// 获取音量。
		/// </summary>
		public float GetOffset()
		{
			return Offset;
		}

		/// <summary>
		/// 设置音量。
		/// </summary>
		public void SetOffset(float value)
		{
			Offset = value;
		}

		/// <summary>
		/// 重置参数。
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			SetKind(CommandKind.None);
			SetScale(1f);
			SetOpacity(1f);
			SetOffset(0f);
		}

		/// <summary>
		/// 复制。
		/// </summary>
		/// <param name="Source">复制源。</param>
		/// <returns>返回自身。</returns>
		public override ICopyable Copy(ICopyable Source)
		{
			var Value = Source as MotionKeyframe;
			if (Value != null)
			{
				SetKind(Value.Kind);
				SetScale(Value.Scale);
				SetOpacity(Value.Opacity);
				SetOffset(Value.Offset);
			}

			return base.Copy(Source);
		}

		/// <summary>
		/// 克隆。
		/// </summary>
		/// <returns>克隆后的实例。</returns>
		public override ICopyable Clone()
		{
			return (new MotionKeyframe()).Copy(this);
		}

		/// <summary>
		/// 插值。
		/// </summary>
		/// <param name="left">左边的帧数据。</param>
		/// <param name="right">右边的帧数据。</param>
		/// <param name="rate">帧间插值。</param>
		/// <returns>插值后的帧数据。</returns>
		public override bool Lerp(Keyframe left, Keyframe right, float rate)
		{
			var l = left as MotionKeyframe;
			var r = right as MotionKeyframe;
			if (l != null && r != null)
			{
				// Command values are never blended. All four keep Left's values until rate reaches
				// 1, so a command always carries one keyframe's exact values.
				SetKind(rate < 1f ? l.Kind : r.Kind);
				SetScale(rate < 1f ? l.Scale : r.Scale);
				SetOpacity(rate < 1f ? l.Opacity : r.Opacity);
				SetOffset(rate < 1f ? l.Offset : r.Offset);
			}

			return base.Lerp(left, right, rate);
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
				// Own indices start at 8, after EasedKeyframe's 0 through 7.
				return Index + 8;
			}
			if (Name == StringTable.Get(8276))
			{
				// An extra name also resolves to index 9.
				return 9;
			}

			return base.GetAttributeIndex(Name);
		}

		/// <summary>
		/// 获取属性名称。
		/// </summary>
		/// <param name="Index">属性索引号。</param>
		/// <returns></returns>
		public override string GetAttributeName(int Index)
		{
			if (Index >= 8 && Index < 12)
			{
				return AttributeNames.GetName(Index - 8);
			}

			return base.GetAttributeName(Index);
		}

		/// <summary>
		/// 获取属性数量。
		/// </summary>
		/// <returns></returns>
		public override int GetAttributeCount()
		{
			return 12;
		}

		/// <summary>
		/// 获取属性。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <param name="Value">属性值。</param>
		/// <returns></returns>
		public override bool GetAttribute(int Index, AttributeWriter Value)
		{
			switch ((MotionAttribute)Index)
			{
				case MotionAttribute.Kind:
					Value.Write((int)GetKind());
					return true;
				case MotionAttribute.Scale:
					Value.Write(Scale);
					return true;
				case MotionAttribute.Opacity:
					Value.Write(Opacity);
					return true;
				case MotionAttribute.Offset:
					Value.Write(Offset);
					return true;
			}

			return base.GetAttribute(Index, Value);
		}

		/// <summary>
		/// 设置属性。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <param name="Value">属性值。</param>
		/// <returns></returns>
		public override bool SetAttribute(int Index, AttributeReader Value)
		{
			switch ((MotionAttribute)Index)
			{
				case MotionAttribute.Kind:
					// The kind is read and written as its integer value.
					SetKind((CommandKind)ReaderExtensions.ReadInt32(Value));
					return true;
				case MotionAttribute.Scale:
					SetScale(ReaderExtensions.ReadSingle(Value));
					return true;
				case MotionAttribute.Opacity:
					SetOpacity(ReaderExtensions.ReadSingle(Value));
					return true;
				case MotionAttribute.Offset:
					SetOffset(ReaderExtensions.ReadSingle(Value));
					return true;
			}

			return base.SetAttribute(Index, Value);
		}

		/// <summary>
		/// 属性是否为默认值。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <returns>返回Value是否为默认值。</returns>
		public override bool IsDefaultAttribute(int Index)
		{
			switch ((MotionAttribute)Index)
			{
				case MotionAttribute.Kind:
					return Kind == CommandKind.None;
				case MotionAttribute.Scale:
					return Scale.Equals(1f);
				case MotionAttribute.Opacity:
					return Opacity.Equals(1f);
				case MotionAttribute.Offset:
					return Offset.Equals(0f);
			}

			return base.IsDefaultAttribute(Index);
		}

		#endregion Attributes
	}
}
