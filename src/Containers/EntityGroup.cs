/*
 * Holds a flat list of copyable children in which each type name appears at most once, and keeps
 * each child's Parent link in step when children are added, removed, detached or disposed. Get
 * finds a child by type name. Copy uses that lookup to copy a source group's children into
 * matching children already present here, and ignores source children without a match.
 */
using Containers;
using Data2;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Containers
{
	public class EntityGroup : Data2.TypedObject, Data2.IAttributed, Data2.ICopyable, Data2.IElementMap, System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<Data2.ICopyable>, System.IDisposable
	{
		protected string name;
		protected System.Collections.Generic.List<Data2.ICopyable> children;

		public EntityGroup(string typeName)
		{
			this.name = string.Empty;
			this.children = new System.Collections.Generic.List<Data2.ICopyable>();
			this.name = typeName;
		}

		public int Count
		{
			get
			{
				return this.children.Count;
			}
		}

		public override string ToString()
		{
			return this.name;
		}

		public override string GetTypeName()
		{
			return this.name;
		}

		public override void Dispose()
		{
			base.Dispose();
		    Data2.IChildNode childNode;
			// Each child is unlinked from this group before it is disposed, and the list is
			// emptied afterwards.
			foreach(Data2.ICopyable child in this.children)
			{
				childNode = child as Data2.IChildNode;
				if(childNode != null)
				{
					childNode.Parent = null;
				}
				child.Dispose();
			}
			this.children.Clear();
		}

		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
		    Data2.IElementMap sourceMap;
			sourceMap = source as Data2.IElementMap;
			if(sourceMap != null)
			{
			    System.Collections.Generic.IEnumerator<Data2.ICopyable> sourceEnumerator;
				sourceEnumerator = sourceMap.GetEnumerator();
				while(sourceEnumerator.MoveNext())
				{
				    Data2.ICopyable sourceChild;
					sourceChild = sourceEnumerator.Current;
					{
					    Data2.ICopyable target;
						// Copy never adds children: a source child only updates an existing child
						// with the same type name.
						target = this.Get(sourceChild.GetTypeName());
						if(target != null)
						{
							target.Copy(sourceChild);
						}
					}
				}
			}
			return this;
		}

		public override Data2.ICopyable Clone()
		{
			return new Containers.EntityGroup(this.name).Copy(this);
		}

		public virtual Data2.ICopyable Get(string typeName)
		{
		    Containers.EntityGroup.TypeNameFilter filter;
		    Containers.EntityGroup.TypeNameFilter newFilter;
			newFilter = new Containers.EntityGroup.TypeNameFilter();
			newFilter.theTypeName = typeName;
			filter = newFilter;
			// Returns the first child whose GetTypeName equals typeName by ordinal string
			// equality, or null when there is none.
			return this.children.Find(new System.Predicate<Data2.ICopyable>(filter.MatchesTypeName));
		}

		public virtual bool Add(Data2.ICopyable child)
		{
			// Null children and children whose type name is already present are refused with
			// false, which keeps type names unique in the list.
			if(child == null || this.Get(child.GetTypeName()) != null)
			{
				return false;
			}
			this.children.Add(child);
		    Data2.IChildNode childNode;
			childNode = child as Data2.IChildNode;
			if(childNode != null)
			{
				childNode.Parent = this;
			}
			return true;
		}

		public virtual bool Remove(Data2.ICopyable child)
		{
			bool removed;
			removed = this.children.Remove(child);
			// The Parent link is cleared only when the child was actually in the list.
			if(removed)
			{
			    Data2.IChildNode childNode;
				childNode = child as Data2.IChildNode;
				if(childNode != null)
				{
					childNode.Parent = null;
				}
			}
			return removed;
		}

		public virtual bool Contains(Data2.ICopyable child)
		{
			return this.children.Contains(child);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return (System.Collections.IEnumerator)this.children.GetEnumerator();
		}

		public System.Collections.Generic.IEnumerator<Data2.ICopyable> GetEnumerator()
		{
			return (System.Collections.Generic.IEnumerator<Data2.ICopyable>)this.children.GetEnumerator();
		}

		/// <summary>
		/// Unlike Dispose, this empties the list and clears Parent links without disposing the
		/// children.
		/// </summary>
		public void DetachChildren()
		{
		    Data2.IChildNode childNode;
			childNode = null;
			foreach(Data2.ICopyable child in this.children)
			{
				childNode = child as Data2.IChildNode;
				if(childNode != null)
				{
					childNode.Parent = null;
				}
			}
			this.children.Clear();
		}

		private sealed class TypeNameFilter
		{
			/// <summary>
			/// Holds the searched type name for the predicate used by Get.
			/// </summary>
			public string theTypeName;

			public TypeNameFilter()
			{
			}

			public bool MatchesTypeName(Data2.ICopyable theEntity)
			{
				return theEntity.GetTypeName() == this.theTypeName;
			}
		}
	}
}
