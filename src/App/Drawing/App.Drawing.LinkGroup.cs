/*
 * Keeps a list of CaseBranch entries that link scene elements found by name under the root. On a
 * state update with dirty bit 128, each bound branch is resolved again and its StateUpdated
 * subscription moves from the old target to the new one. When any subscribed target updates, every
 * branch is applied while the group is enabled in the world. The entry list is added as a child in
 * Expose, and its single attribute index is claimed here without data being read or written.
 */
using System;
namespace App.Drawing
{
	public class LinkGroup : SceneObject
	{
		public const string LinkTag = "link";

		protected App.Connections.EntryList Entries = new App.Connections.EntryList();

		private static readonly Data2.AttributeNameTable AttributeNames;

		public LinkGroup()
			: base()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public App.Connections.EntryList GetEntries()
		{
			return this.Entries;
		}

		public override string GetTypeName()
		{
			return db.StringTable.pae(36496);
		}

		public override void Expose()
		{
			this.Add(this.Entries);
			base.Expose();
		}

		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
			return base.Copy(source);
		}

		public override Data2.ICopyable Clone()
		{
			return new LinkGroup().Copy(this);
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			this.UpdateLinks();
		}

		public override int GetAttributeIndex(string name)
		{
			int index = LinkGroup.AttributeNames.IndexOf(name);
			if (index >= 0)
			{
				return index + 9;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			if (index >= 9 && index < 10)
			{
				return LinkGroup.AttributeNames.GetName(index - 9);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 10;
		}

		public override bool SetAttribute(int index, Serialization.AttributeReader reader)
		{
			LinkAttribute attribute = (LinkAttribute)index;
			// Index 9 is reported as handled without reading anything, so base never processes it.
			if (attribute == LinkAttribute.Entries)
			{
				return true;
			}
			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
		{
			LinkAttribute attribute = (LinkAttribute)index;
			if (attribute == LinkAttribute.Entries)
			{
				return true;
			}
			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			LinkAttribute attribute = (LinkAttribute)index;
			if (attribute == LinkAttribute.Entries)
			{
				return true;
			}
			return base.IsDefaultAttribute(index);
		}

		public void OnTargetChanged(SceneObject target)
		{
			// The target argument is not consulted: a change in any linked target reapplies all
			// branches.
			if (this.WorldEnabled)
			{
				foreach (App.Connections.CaseBranch branch in this.Entries)
				{
					branch.Apply();
				}
			}
		}

		protected void UpdateLinks()
		{
			if (this.IsDirty(128u))
			{
				// The count is read once before the loop starts.
				for (int count = this.Entries.Count, i = 0; i < count; i++)
				{
					App.Connections.CaseBranch branch = this.Entries.GetItem(i);
					if (!branch.IsTargetUnbound())
					{
						if (branch.GetTarget() != null)
						{
							// Unsubscribing before resolving keeps one subscription per branch;
							// otherwise each update would add OnTargetChanged again and one target
							// change would apply the branches several times.
							branch.GetTarget().StateUpdated -= this.OnTargetChanged;
						}
						// A name that resolves to nothing leaves the target null and unsubscribed.
						branch.SetTarget(this.Root.FindDescendantByName<SchematicElement>(branch.GetTargetKey()));
						if (branch.GetTarget() != null)
						{
							branch.GetTarget().StateUpdated += this.OnTargetChanged;
							branch.ResetPrevious();
						}
					}
					if (!branch.IsSourceUnbound())
					{
						// Sources are resolved the same way but not subscribed, so a source change
						// does not trigger Apply.
						branch.SetSource(this.Root.FindDescendantByName<SchematicElement>(branch.GetSourceKey()));
					}
				}
			}
		}

		protected App.Connections.CaseBranch FindEntryByKey(string key)
		{
			for (int count = this.Entries.Count, i = 0; i < count; i++)
			{
				App.Connections.CaseBranch branch = this.Entries.GetItem(i);
				// Linear scan: with duplicate target keys the first entry wins, and no match
				// returns null.
				if (branch.GetTargetKey() == key)
				{
					return branch;
				}
			}
			return null;
		}

		static LinkGroup()
		{
			LinkGroup.AttributeNames = new Data2.AttributeNameTable(new string[]
						{
					      db.StringTable.pae(36508)
						});
		}
	}
}
