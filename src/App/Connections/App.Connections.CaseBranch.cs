/*
 * A branch links one value on a source element to one value on a target element, each picked by a
 * name key, an AnchorKind and a corner index. Changing the source key or the target element walks
 * up the parents to the owning LinkGroup and flags it with bit 128. On its next update the group
 * uses IsTargetUnbound and IsSourceUnbound to decide which keys to look up again, rebinds the
 * elements, and calls ResetPrevious for a newly bound target. Each time the target updates, the
 * group calls Apply, which reads through ReadValue and writes through WriteValue. Seven fields are
 * read and written as attributes by index.
 */
using System;
namespace App.Connections
{
	using Geometry = global::Geometry;
	/// <summary>
	/// One link inside a LinkGroup. When the Target property changes, the change is added to the
	/// Source property, scaled by Weight.
	/// </summary>
	public class CaseBranch : Data2.TypedObject, Data2.IChildNode
	{
		public const string CaseTag = "case";

		/// <summary>
		/// Assigned through IChildNode.Parent. FindLinkGroup starts its walk here, so while it is
		/// null a key change flags no group.
		/// </summary>
		protected Data2.ICopyable ParentNode;

		/// <summary>
		/// Name the group looks up from its root to find Source. An empty key with a null Source
		/// counts as already bound.
		/// </summary>
		protected string SourceKey;

		protected App.Drawing.SchematicElement Source;

		/// <summary>
		/// Chooses which value Apply reads and writes on Source; SourceIndex matters only for the
		/// corner kinds.
		/// </summary>
		protected AnchorKind SourceKind;

		protected int SourceIndex;

		protected string TargetKey;

		protected App.Drawing.SchematicElement Target;

		protected AnchorKind TargetKind;

		protected int TargetIndex;

		/// <summary>
		/// Target value seen at the last Apply or ResetPrevious, and the baseline for the next
		/// change. It is not one of the seven attributes.
		/// </summary>
		protected float PreviousValue;

		/// <summary>
		/// Scale applied to each target change. With a weight of 1, a target moving from 10 to 14
		/// adds 4 to the source; with 0 the source keeps its value.
		/// </summary>
		protected float Weight;

		private static readonly Data2.AttributeNameTable AttributeNames;

		public CaseBranch()
			: base()
		{
			this.SourceKey = string.Empty;
			this.TargetKey = string.Empty;
			// A weight of 1 matches what IsDefaultAttribute and Dispose treat as the default.
			this.Weight = 1f;
		}

		Data2.ICopyable Data2.IChildNode.Parent
		{
			get
			{
				return this.ParentNode;
			}
			set
			{
				this.ParentNode = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetSourceKey()
		{
			return this.SourceKey;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSourceKey(string key)
		{
			// Changing the key flags the owning group with bit 128, so UpdateLinks resolves it
			// again. Setting the same key does nothing.
			if (this.SourceKey != key)
			{
				this.SourceKey = key;
				App.Drawing.LinkGroup group = this.FindLinkGroup();
				if (group != null)
				{
					group.MarkDirty(128u);
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public App.Drawing.SchematicElement GetSource()
		{
			return this.Source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSource(App.Drawing.SchematicElement element)
		{
			this.Source = element;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public AnchorKind GetSourceKind()
		{
			return this.SourceKind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSourceKind(AnchorKind kind)
		{
			this.SourceKind = kind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetSourceIndex()
		{
			return this.SourceIndex;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSourceIndex(int index)
		{
			this.SourceIndex = index;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetTargetKey()
		{
			return this.TargetKey;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTargetKey(string key)
		{
			// Unlike SetSourceKey, this does not mark the group dirty. It relies on the group
			// being flagged some other way.
			this.TargetKey = key;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public App.Drawing.SchematicElement GetTarget()
		{
			return this.Target;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTarget(App.Drawing.SchematicElement element)
		{
			// Compares references, so assigning the same element does not flag the group.
			// UpdateLinks itself calls this setter, so rebinding to a different element flags bit
			// 128 again.
			if ((object)this.Target != (object)element)
			{
				this.Target = element;
				App.Drawing.LinkGroup group = this.FindLinkGroup();
				if (group != null)
				{
					this.FindLinkGroup().MarkDirty(128u);
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public AnchorKind GetTargetKind()
		{
			return this.TargetKind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTargetKind(AnchorKind kind)
		{
			this.TargetKind = kind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetTargetIndex()
		{
			return this.TargetIndex;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTargetIndex(int index)
		{
			this.TargetIndex = index;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float GetPreviousValue()
		{
			return this.PreviousValue;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPreviousValue(float value)
		{
			this.PreviousValue = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float GetWeight()
		{
			return this.Weight;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetWeight(float value)
		{
			this.Weight = value;
		}

		public override string ToString()
		{
			// Format arguments 0 to 4 are the source key and kind, then the target key and kind,
			// then the weight.
			return string.Format(db.StringTable.pae(36288), new object[]
				    {
				        this.SourceKey, 
				        this.SourceKind, 
				        this.TargetKey, 
				        this.TargetKind, 
				        this.Weight
				    });
		}

		public override string GetTypeName()
		{
			return db.StringTable.pae(36338);
		}

		/// <summary>
		/// Clears references to both elements, so a disposed branch reads and writes nothing.
		/// </summary>
		public override void Dispose()
		{
			this.SourceKey = string.Empty;
			this.Source = null;
			this.SourceKind = AnchorKind.None;
			this.TargetKey = string.Empty;
			this.Target = null;
			this.TargetKind = AnchorKind.None;
			this.Weight = 1f;
			base.Dispose();
		}

		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
			CaseBranch other = source as CaseBranch;
			if (other != null)
			{
				this.SourceKey = other.SourceKey;
				// Element references are shared with the copied branch, not cloned.
				this.Source = other.Source;
				this.SourceKind = other.SourceKind;
				this.SourceIndex = other.SourceIndex;
				this.TargetKey = other.TargetKey;
				this.Target = other.Target;
				this.TargetKind = other.TargetKind;
				this.TargetIndex = other.TargetIndex;
				this.Weight = other.Weight;
			}
			// Own fields are copied before the base copy. If the source is not a CaseBranch, only
			// the base fields are copied.
			return base.Copy(source);
		}

		public override Data2.ICopyable Clone()
		{
			return new CaseBranch().Copy(this);
		}

		public override int GetAttributeIndex(string name)
		{
			// The seven names use indices 0 to 6 with no base offset. A name that is not found
			// returns a negative index and falls through to the base lookup.
			int index = CaseBranch.AttributeNames.IndexOf(name);
			if (index >= 0)
			{
				return index;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			// The range 0 to 6 covers the seven names in the static table.
			if (index >= 0 && index < 7)
			{
				return CaseBranch.AttributeNames.GetName(index);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			// Only this class's seven attributes are counted.
			return 7;
		}

		public override bool SetAttribute(int index, Serialization.AttributeReader reader)
		{
			switch ((CaseAttribute)index)
			{
				case CaseAttribute.SourceKey:
				{
					// Loading a source key goes through SetSourceKey, so it can flag the group.
					// The target key at case TargetKey uses SetTargetKey, which does not flag the
					// group, and the weight is assigned directly.
					this.SetSourceKey(Serialization.ReaderExtensions.ReadString(reader));
					return true;
				}
				case CaseAttribute.SourceKind:
				{
					// The stored integer is cast to AnchorKind without a range check. A value with
					// no matching case reads as 0 in ReadValue and is not written by WriteValue.
					this.SetSourceKind((AnchorKind)Serialization.ReaderExtensions.ReadInt32(reader));
					return true;
				}
				case CaseAttribute.SourceIndex:
				{
					this.SetSourceIndex(Serialization.ReaderExtensions.ReadInt32(reader));
					return true;
				}
				case CaseAttribute.TargetKey:
				{
					this.SetTargetKey(Serialization.ReaderExtensions.ReadString(reader));
					return true;
				}
				case CaseAttribute.TargetKind:
				{
					this.SetTargetKind((AnchorKind)Serialization.ReaderExtensions.ReadInt32(reader));
					return true;
				}
				case CaseAttribute.TargetIndex:
				{
					this.SetTargetIndex(Serialization.ReaderExtensions.ReadInt32(reader));
					return true;
				}
				case CaseAttribute.Weight:
				{
					this.Weight = Serialization.ReaderExtensions.ReadSingle(reader);
					return true;
				}
			}
			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
		{
			switch ((CaseAttribute)index)
			{
				case CaseAttribute.SourceKey:
				{
					// Each value is written with the same type that SetAttribute reads: strings
					// for keys, integers for kinds and indices, and a float for the weight.
					writer.Write(this.SourceKey);
					return true;
				}
				case CaseAttribute.SourceKind:
				{
					writer.Write((int)this.SourceKind);
					return true;
				}
				case CaseAttribute.SourceIndex:
				{
					writer.Write(this.SourceIndex);
					return true;
				}
				case CaseAttribute.TargetKey:
				{
					writer.Write(this.TargetKey);
					return true;
				}
				case CaseAttribute.TargetKind:
				{
					writer.Write((int)this.TargetKind);
					return true;
				}
				case CaseAttribute.TargetIndex:
				{
					writer.Write(this.TargetIndex);
					return true;
				}
				case CaseAttribute.Weight:
				{
					writer.Write(this.Weight);
					return true;
				}
			}
			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			switch ((CaseAttribute)index)
			{
				case CaseAttribute.SourceKey:
				{
					return string.IsNullOrEmpty(this.SourceKey);
				}
				case CaseAttribute.SourceKind:
				{
					return this.SourceKind == AnchorKind.None;
				}
				case CaseAttribute.SourceIndex:
				{
					return this.SourceIndex == 0;
				}
				case CaseAttribute.TargetKey:
				{
					return string.IsNullOrEmpty(this.TargetKey);
				}
				case CaseAttribute.TargetKind:
				{
					return this.TargetKind == AnchorKind.None;
				}
				case CaseAttribute.TargetIndex:
				{
					return this.TargetIndex == 0;
				}
				case CaseAttribute.Weight:
				{
					// The comparison is exact, so a weight of 0.9999 is not treated as the
					// default.
					return this.Weight.Equals(1f);
				}
			}
			return base.IsDefaultAttribute(index);
		}

		/// <summary>
		/// Despite its name, this is true when the reference already matches its key: either both
		/// are empty, or the element's key equals TargetKey. UpdateLinks looks up again only when
		/// it is false.
		/// </summary>
		public bool IsTargetUnbound()
		{
			// && binds tighter than ||. For example, a null Target with TargetKey "lamp" gives
			// false, so UpdateLinks looks the key up again.
			return this.Target == null && string.IsNullOrEmpty(this.TargetKey) || (this.Target != null && this.Target.GetKey() == this.TargetKey);
		}

		public bool IsSourceUnbound()
		{
			// Uses the same test as IsTargetUnbound, applied to Source and SourceKey.
			return this.Source == null && string.IsNullOrEmpty(this.SourceKey) || (this.Source != null && this.Source.GetKey() == this.SourceKey);
		}

		/// <summary>
		/// Walks up the chain of parents until it finds a LinkGroup. It stops with null at a node
		/// that is not an IChildNode.
		/// </summary>
		public App.Drawing.LinkGroup FindLinkGroup()
		{
			Data2.ICopyable node = this.ParentNode;
			while (node != null)
			{
				if (node is App.Drawing.LinkGroup)
				{
					return node as App.Drawing.LinkGroup;
				}
				Data2.IChildNode child = node as Data2.IChildNode;
				if (child == null)
				{
					return null;
				}
				// Each pass moves up one parent. An ancestor that is ICopyable but not IChildNode
				// ends the search.
				node = child.Parent;
			}
			return null;
		}

		/// <summary>
		/// Source gains Weight times how far Target moved since the last call. For example, target
		/// 10 to 14 with weight 0.5 adds 2 to source. PreviousValue is then moved forward so the
		/// same change is never applied twice.
		/// </summary>
		public bool Apply()
		{
			// The target is read once, and that same value is used in the change and then stored
			// as PreviousValue.
			float targetValue = CaseBranch.ReadValue(this.Target, this.TargetKind, this.TargetIndex);
			// With a null Source, ReadValue gives 0 and WriteValue returns false, so nothing is
			// written but PreviousValue still moves forward.
			float sourceValue = CaseBranch.ReadValue(this.Source, this.SourceKind, this.SourceIndex) + (this.Weight * (targetValue - this.PreviousValue));
			this.PreviousValue = targetValue;
			// Returns whether the source value was actually written.
			return CaseBranch.WriteValue(this.Source, this.SourceKind, this.SourceIndex, sourceValue);
		}

		public void ResetPrevious()
		{
			// Sets the baseline to the current target value, so that binding a new target does not
			// apply its whole value as a change.
			this.PreviousValue = CaseBranch.ReadValue(this.Target, this.TargetKind, this.TargetIndex);
		}

		/// <summary>
		/// A null element, a non-corner element for corner kinds, or an unknown kind all read as 0.
		/// </summary>
		public static float ReadValue(App.Drawing.SchematicElement element, AnchorKind kind, int index)
		{
			if (element == null)
			{
				return 0f;
			}
			Geometry.ICornerPoints cornersX, cornersY;
			AnchorKind selected = kind;
			switch (selected)
			{
				case AnchorKind.OriginX:
				{
					return element.GetOrigin().X;
				}
				case AnchorKind.OriginY:
				{
					return element.GetOrigin().Y;
				}
				case AnchorKind.ScaleX:
				{
					return element.GetScale().X;
				}
				case AnchorKind.ScaleY:
				{
					return element.GetScale().Y;
				}
				case AnchorKind.Angle:
				{
					return element.GetAngle();
				}
				case AnchorKind.CornerX:
				{
					cornersX = element as Geometry.ICornerPoints;
					if (cornersX != null)
					{
						// The index goes straight to the corner set. On a LineEmitter, any index
						// other than 0 or 1 reads as zero.
						return cornersX.GetElementAt(index).X;
					}
					return 0f;
				}
				case AnchorKind.CornerY:
				{
					cornersY = element as Geometry.ICornerPoints;
					if (cornersY != null)
					{
						return cornersY.GetElementAt(index).Y;
					}
					return 0f;
				}
			}
			return 0f;
		}

		public static bool WriteValue(App.Drawing.SchematicElement element, AnchorKind kind, int index, float value)
		{
			if (element == null)
			{
				// Returning false here makes Apply report that nothing was written for a null
				// element.
				return false;
			}
			Geometry.ICornerPoints cornersX, cornersY;
			AnchorKind selected = kind;
			switch (selected)
			{
				case AnchorKind.OriginX:
				{
					// Only one axis is written; the other axis is read back and kept.
					element.SetOrigin(new Geometry.Vector22(value, element.GetOrigin().Y));
					return true;
				}
				case AnchorKind.OriginY:
				{
					element.SetOrigin(new Geometry.Vector22(element.GetOrigin().X, value));
					return true;
				}
				case AnchorKind.ScaleX:
				{
					element.SetScale(new Geometry.Vector22(value, element.GetScale().Y));
					return true;
				}
				case AnchorKind.ScaleY:
				{
					element.SetScale(new Geometry.Vector22(element.GetScale().X, value));
					return true;
				}
				case AnchorKind.Angle:
				{
					element.SetAngle(value);
					return true;
				}
				case AnchorKind.CornerX:
				{
					cornersX = element as Geometry.ICornerPoints;
					if (cornersX != null)
					{
						// Writes one corner axis and keeps the other. On a LineEmitter, only x
						// changes the length.
						cornersX.SetElementAt(index, new Geometry.Vector22(value, cornersX.GetElementAt(index).Y));
						return true;
					}
					// A non-corner element leaves the switch and returns false at the end.
					break;
				}
				case AnchorKind.CornerY:
				{
					cornersY = element as Geometry.ICornerPoints;
					if (cornersY != null)
					{
						cornersY.SetElementAt(index, new Geometry.Vector22(cornersY.GetElementAt(index).X, value));
						return true;
					}
					break;
				}
			}
			return false;
		}

		static CaseBranch()
		{
			// The order of this array sets each attribute's index, 0 to 6, which the switch
			// statements and GetAttributeName rely on.
			CaseBranch.AttributeNames = new Data2.AttributeNameTable(new string[]
						{
					      db.StringTable.pae(36350), 
					      db.StringTable.pae(36364), 
					      db.StringTable.pae(36388), 
					      db.StringTable.pae(36412), 
					      db.StringTable.pae(36428), 
					      db.StringTable.pae(36454), 
					      db.StringTable.pae(36480)
						});
		}
	}
}
