/*
 * An image widget that shows item 0 when its transformed shape faces the front and item 1 when it
 * faces away, re-chosen on every state update. It adds one attribute at index 10 that reads and
 * writes no data. It clears its text on Expose and copies the text on Copy.
 */
namespace App.Drawing
{
	using System;
	using App.FileSystem;
	using Serialization;
	using Data2;
	using global::Animation;

	public class TwoSidedComponent : ImageWidget
	{
		// Constant
		public const string TwoSidedName= "twoside";

		#region 写死表
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]
		{
			db.StringTable.Get(45572)
		});
		#endregion

		#region 带写死表的属性方法
		public override int GetAttributeIndex(string name)
		{
			int num= attributeNames.IndexOf(name);
			if (num >= 0)
			{
				return num + 10;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int idx)
		{
			if (idx >= 10 && idx < 11)
			{
				return attributeNames.GetName(idx - 10);
			}
			return base.GetAttributeName(idx);
		}
		public override int GetAttributeCount()
		{
			return 11;
		}
		public override bool SetAttribute(int index, AttributeReader input)
		{
			// Index 10 is consumed here without reading from input; returning true keeps it from
			// reaching the base.
			if (index == 10)
			{
				return true;
			}
			return base.SetAttribute(index, input);
		}
		public override bool GetAttribute(int index, AttributeWriter output)
		{
			if (index == 10)
			{
				return true;
			}
			return base.GetAttribute(index, output);
		}
		public override bool IsDefaultAttribute(int index)
		{
			if (index == 10)
			{
				// Index 10 is always reported as being at its default.
				return true;
			}
			return base.IsDefaultAttribute(index);
		}
		#endregion

		public override string GetTypeName()
		{
			return db.StringTable.Get(45554);
		}
		/// <summary>Constructor.</summary>
		public TwoSidedComponent()
		{
		}
		/// <summary>Destructor.</summary>
		public override void Dispose()
		{
			// The texture is dropped and the renderer reset only after the base has disposed its
			// own state.
			base.Dispose();
			ImageTexture= null;
			Renderer.Reset();
		}

		#region 虚函数制作
		public override void Expose()
		{
			base.Expose();
			SetText(string.Empty);
		}
		public override ICopyable Copy(ICopyable src)
		{
			TwoSidedComponent other= src as TwoSidedComponent;
			if (other != null)
			{
				SetText(other.GetText());
			}
			return base.Copy(src);
		}
		public override ICopyable Clone()
		{
			return new TwoSidedComponent().Copy(this);
		}
		#endregion

		// handler functions
		protected override void OnStateUpdate()
		{
			// ApplyTwoSided reads TransformedShape, so it must follow UpdateTransformedShape;
			// RefreshFromSources runs after the item index has been set.
			UpdateWorldState();
			RefreshGeometry();
			UpdateTransformedShape();
			ApplyTwoSided();
			RefreshFromSources();
		}
		// private function
		protected void ApplyTwoSided()
		{
			// Front-facing selects item 0 and back-facing selects item 1.
			SetItemIndex(TransformedShape.IsFrontFacing() ? 0u : 1u);
		}
	}
}
