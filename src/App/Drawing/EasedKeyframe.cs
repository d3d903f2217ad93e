using System;

using db;
using Core2;
using Serialization;
using Data2;
using Animation;

namespace App.Drawing
{
	/// <summary>
	/// 带插值颜色和启用状态的帧数据。
	/// </summary>
	public class EasedKeyframe : Keyframe
	{
		#region Fields

		/// <summary>
		/// 插值颜色。
		/// </summary>
		protected Color2 Interpolation;

		/// <summary>
		/// 是否启用。
		/// </summary>
		protected bool Enabled;

		/// <summary>
		/// 属性名称表。
		/// </summary>
		private static readonly AttributeNameTable AttributeNames;

		#endregion Fields

		/// <summary>
		/// 初始化属性名称表。
		/// </summary>
		static EasedKeyframe()
		{
			// These names take indices 6 and 7, after the six base attributes.
			AttributeNames = new AttributeNameTable(new string[] { StringTable.Get(8244), StringTable.Get(8258) });
		}

		/// <summary>
		/// 初始化帧数据。
		/// </summary>
		public EasedKeyframe()
			: base()
		{
			Interpolation = Color2.White;
			Enabled = true;
		}

		/// <summary>
		/// 获取插值颜色。
		/// </summary>
		public Color2 GetInterpolation()
		{
			return Interpolation;
		}

		/// <summary>
		/// 设置插值颜色。
		/// </summary>
		public void SetInterpolation(Color2 value)
		{
			Interpolation = value;
		}

		/// <summary>
		/// 获取是否启用。
		/// </summary>
		public bool IsEnabled()
		{
			return Enabled;
		}

		/// <summary>
		/// 设置是否启用。
		/// </summary>
		public void SetEnabled(bool value)
		{
			Enabled = value;
		}

		/// <summary>
		/// 释放资源。
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// 重置参数。
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			Interpolation = Color2.White;
			Enabled = true;
		}

		/// <summary>
		/// 复制。
		/// </summary>
		/// <param name="Source">复制源。</param>
		/// <returns>返回自身。</returns>
		public override ICopyable Copy(ICopyable Source)
		{
			var Value = Source as EasedKeyframe;
			if (Value != null)
			{
				// The fields of this class are copied first; the base then copies the frame,
				// easing and parameters.
				Interpolation = Value.GetInterpolation();
				Enabled = Value.Enabled;
			}

			return base.Copy(Source);
		}

		/// <summary>
		/// 克隆。
		/// </summary>
		/// <returns>克隆后的实例。</returns>
		public override ICopyable Clone()
		{
			return (new EasedKeyframe()).Copy(this);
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
			var l = left as EasedKeyframe;
			var r = right as EasedKeyframe;
			if (l != null && r != null)
			{
				// The colour blends continuously, while Enabled keeps Left's value until rate
				// reaches 1.
				Color2.Lerp(out Interpolation, ref l.Interpolation, ref r.Interpolation, rate);
				Enabled = rate < 1f ? l.Enabled : r.Enabled;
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
				// Own indices start at 6, after the base's 0 through 5.
				return Index + 6;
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
			if (Index >= 6 && Index < 8)
			{
				return AttributeNames.GetName(Index - 6);
			}

			return base.GetAttributeName(Index);
		}

		/// <summary>
		/// 获取属性数量。
		/// </summary>
		/// <returns></returns>
		public override int GetAttributeCount()
		{
			return 8;
		}

		/// <summary>
		/// 设置属性。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <param name="Value">属性值。</param>
		/// <returns></returns>
		public override bool SetAttribute(int Index, AttributeReader Value)
		{
			switch ((EasedAttribute)Index)
			{
				case EasedAttribute.Interpolation:
					SetInterpolation(ReaderExtensions.ReadAkvValue(Value));
					return true;
				case EasedAttribute.Enabled:
					SetEnabled(ReaderExtensions.ReadBool(Value));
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
			switch ((EasedAttribute)Index)
			{
				case EasedAttribute.Interpolation:
					Value.Write(Interpolation);
					return true;
				case EasedAttribute.Enabled:
					Value.Write(Enabled);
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
			switch ((EasedAttribute)Index)
			{
				case EasedAttribute.Interpolation:
					return Interpolation == Color2.White;
				case EasedAttribute.Enabled:
					// The default is true, matching the constructor and Expose.
					return Enabled;
			}

			return base.IsDefaultAttribute(Index);
		}

		#endregion Attributes
	}
}
