/*
 * Adds to SizedElement an IndexPair value that keyframes interpolate and serialization stores as
 * attribute 13. Assignments through the Transform property, including those in Copy and Lerp,
 * normalize the value. Expose resets it to IndexPair.Empty, which is also the value
 * IsDefaultAttribute treats as the default.
 */
namespace App.Drawing
{
	using global::Animation;
	using Bootstrap;
	using Data2;
	using db;
	using Ranges;
	using Serialization;

	public class TransformNode : SizedElement
	{
		/// <summary>
		/// The value that TransformNode keyframes interpolate; Normalize runs each time the
		/// property is set.
		/// </summary>
		protected IndexPair transform;

		/// <summary>
		/// Holds the one attribute name that GetAttributeIndex and GetAttributeName translate.
		/// </summary>
		private static readonly AttributeNameTable attributeNames;

		public TransformNode()
		{
			Bootstrap.Ensure();
			transform = default(IndexPair);
		}

		public IndexPair Transform
		{
			get
			{
				return transform;
			}

			set
			{
				transform = value;
				transform.Normalize();
			}
		}

		public bool HasBinding()
		{
			if (ParentTrack == null)
			{
				return false;
			}

			TextElement text = ParentTrack.GetParent() as TextElement;

			if (text == null)
			{
				return false;
			}

			return false;
		}

		public void UpdateBinding(bool layout)
		{
			if (layout)
			{
				if (ParentTrack == null)
				{
					return;
				}

				TextElement text = ParentTrack.GetParent() as TextElement;
			}
		}

		/// <summary>
		/// 状態を初期化する。
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			transform = IndexPair.Empty;
		}

		public override ICopyable Copy(ICopyable a)
		{
			TransformNode holder = a as TransformNode;

			if (holder != null)
			{
				// Copied through the property so Normalize also runs on the copy.
				Transform = holder.Transform;
			}

			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			TransformNode holder = new TransformNode();

			return holder.Copy(this);
		}

		public override bool Lerp(Keyframe a, Keyframe b, float ratio)
		{
			TransformNode holder1 = a as TransformNode;
			TransformNode holder2 = b as TransformNode;

			if (holder1 != null && holder2 != null)
			{
				// The value is interpolated between the two keyframes and stored through the
				// property so that it is normalized; other keyframe types reach only the base.
				Transform = IndexPair.Interpolate(holder1.Transform, holder2.Transform, ratio);
			}

			return base.Lerp(a, b, ratio);
		}

		public override int GetAttributeIndex(string name)
		{
			int index = attributeNames.IndexOf(name);

			// jump offsetを求める
			if (index >= 0)
			{
				// The single name maps to 13, right after the base indices.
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
			// One past the highest index, 13.
			return 14;
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			if (index == 13)
			{
				// The field is set directly, so Normalize does not run for values read from
				// serialized data.
				transform = IndexPair.ReadRange(reader);
				return true;
			}

			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			if (index == 13)
			{
				// Writes the raw field, which is what SetAttribute reads back.
				IndexPair.WriteRange(writer, transform);
				return true;
			}

			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			if (index == 13)
			{
				// Compares against the value Expose sets.
				return transform == IndexPair.Empty;
			}

			return base.IsDefaultAttribute(index);
		}

		static TransformNode()
		{
			Bootstrap.Ensure();

			attributeNames = new AttributeNameTable(new string[] { StringTable.GetString(46194) });
		}
	}
}
