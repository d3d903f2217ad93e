/*
 * Holds one offset value as an animation keyframe for StreamNode. StreamNode's track allocates
 * these keys, its WriteState stores Blend into Style, and its ApplyState reads Style back into
 * Blend. Lerp blends the offset between two keys before the base keyframe data is blended. The
 * attribute methods serialize the offset as the one extra attribute after the base class's 13.
 */
namespace App.Drawing
{
	using global::Animation;
	using Bootstrap;
	using Data2;
	using db;
	using global::Geometry;
	using Serialization;

	/// <summary>
	/// ストリームのブレンド値を保持するキーフレーム。
	/// </summary>
	internal class StyleNode : SizedElement
	{
		/// <summary>
		/// Offset value that this keyframe interpolates for StreamNode.Blend.
		/// </summary>
		private Vector22 style;

		private static readonly AttributeNameTable attributeNames;

		public StyleNode()
		{
			Bootstrap.Ensure();

			style = Vector22.Zero;
		}

		public Vector22 Style
		{
			get
			{
				return style;
			}

			set
			{
				style = value;
			}
		}

		/// <summary>
		/// 状態を初期化する。
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			style = Vector22.Zero;
		}

		public override ICopyable Copy(ICopyable a)
		{
			StyleNode holder = a as StyleNode;

			if (holder != null)
			{
				Style = holder.Style;
			}

			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			StyleNode holder = new StyleNode();

			return holder.Copy(this);
		}

		/// <summary>
		/// If either key is not a StyleNode, style keeps its current value and only the base
		/// interpolation runs.
		/// </summary>
		public override bool Lerp(Keyframe a, Keyframe b, float ratio)
		{
			StyleNode holder1 = a as StyleNode;
			StyleNode holder2 = b as StyleNode;

			if (holder1 != null && holder2 != null)
			{
				// Style is written straight into the field by reference; the base Lerp still runs
				// after it.
				Vector22.Lerp(out style, ref holder1.style, ref holder2.style, ratio);
			}

			return base.Lerp(a, b, ratio);
		}

		public override int GetAttributeIndex(string name)
		{
			int index = attributeNames.IndexOf(name);

			// jump offsetを求める
			if (index >= 0)
			{
				// The only attribute is index 13, after the 13 base attributes.
				return (index + 13);
			}

			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int a)
		{
			if (a >= 13 && a < 14)
			{
				return attributeNames.GetName(a - 13);
			}

			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 14;
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			if (index == 13)
			{
				style = Vector22.Read(reader);
				return true;
			}

			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			if (index == 13)
			{
				Vector22.Write(writer, style);
				return true;
			}

			return base.GetAttribute(index, writer);
		}

		/// <summary>
		/// Zero is the value the constructor and Expose set, so an offset that was never moved
		/// counts as default.
		/// </summary>
		public override bool IsDefaultAttribute(int index)
		{
			if (index == 13)
			{
				return style == Vector22.Zero;
			}

			return base.IsDefaultAttribute(index);
		}

		/// <summary>
		/// The single name in this table sits at index 13, so GetAttributeName and
		/// GetAttributeIndex shift it by 13.
		/// </summary>
		static StyleNode()
		{
			Bootstrap.Ensure();

			attributeNames = new AttributeNameTable(new string[] { StringTable.GetString(46178) });
		}
	}
}
