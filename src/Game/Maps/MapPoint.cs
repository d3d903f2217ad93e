/*
 * A node of a PathMap: a keyed point with name, scene, location and description strings, whose
 * MapLink items connect it to other points. Its key stays unique inside its map because SetKey
 * re-registers the point under a new key only if the map accepts that key. PathMap's search writes
 * a search state and a distance onto each point, so those two fields are scratch data for the
 * current search. Five XML attributes map to the key and the four strings, and Copy and Clone
 * carry the same data.
 */
using System;
using Data2;
using Serialization;
using Hierarchy;
using Containers;

namespace Game.Maps
{
	public class MapPoint : TypedItemCollection<MapLink>, ICopyable, IKeyed<uint>, IAttributed, IChildNode, IDisposable
	{
		public const uint NoKey = 0xFFFFFFFF;
		public const String PointName = "point";//TAG
		#region Fields
		protected PathMap map;
		protected uint key;
		protected String name;
		protected String sceneName;
		protected String location;
		protected String description;
		/// <summary>
		/// Marks whether PathMap's search has reached this point; reached points keep the mark
		/// until the next reset.
		/// </summary>
		protected SearchState searchState;
		/// <summary>
		/// Number of steps from the search start; ResetSearch sets it to Int32.MaxValue before each
		/// search.
		/// </summary>
		protected int distance;

		/// <summary>
		/// A new point has no key, which HasKey reports, and empty names.
		/// </summary>
		public MapPoint() : base(PointName)
		{
			key = NoKey;
			name = String.Empty;
			sceneName = String.Empty;
			location = String.Empty;
			description = String.Empty;
		}
		#endregion
		#region Properties
		#region Handling of 0-Fields
		ICopyable IChildNode.Parent
		{
			get { return map; }
			// Any parent that is not a PathMap leaves map null, so SetKey treats the point as an
			// orphan.
			set { map = value as PathMap; }
		}
		uint IKeyed<uint>.Key
		{
			get { return key; }
			set { SetKey(value); }
		}
		int IKeyed<uint>.KeyIndex
		{
			get { return (0); }
		}
		#endregion

		public bool HasKey()
		{
			return (key != MapPoint.NoKey);
		}
		public uint GetKey()
		{
			return (key);
		}
		public void SetKey(uint aValue)
		{
			if (key != aValue)
			{
				if (map != null)
				{
					// The new key must be unused and valid in the map; otherwise the call does
					// nothing and the old key stays.
					if (!map.ContainsKey(aValue) && map.IsValidKey(aValue))
					{
						PathMap aMap = map;
						// The old key is removed before the key changes, and the point is then
						// re-added so the map indexes it under the new key.
						aMap.RemoveKey(key);
						key = aValue;
						aMap.Add(this); 
					}
				}
				else
				{//Orphan
					key = aValue;
				}
			}
		}
		public String SceneName
		{
			get { return (sceneName); }
			set { sceneName = value; }
		}
		public String GetName()
		{
			return (name);
		}
		public void SetName(String aValue)
		{
			name = aValue;
		}
		public String Location
		{
			get { return (location); }
			set { location = value; }
		}
		public String GetDescription()
		{
			return (description);
		}
		public void SetDescription(String aValue)
		{
			description = aValue;
		}
		public SearchState GetSearchState()
		{
			return (searchState);
		}
		public void SetSearchState(SearchState aValue)
		{
			searchState = aValue;
		}
		public int GetDistance()
		{
			return (distance);
		}
		public void SetDistance(int aValue)
		{
			distance = aValue;
		}
		#endregion
		#region Operations
		public override String ToString()
		{
			// For example, key 5, location L, name N and scene S give [5: L],'N':'S' followed by
			// the looked-up description in brackets.
			return (String.Format("[{0:G}: {1:G}],'{2}':'{3}'[{4}]", key, location, name, sceneName, LocalizationCatalog.Instance.LookupText(description)));
		}
		public override String GetTypeName() { return (MapPoint.PointName); }
		public override void Dispose()
		{
			base.Dispose();

			name = String.Empty;
			sceneName = String.Empty;
			description = String.Empty;
			searchState = SearchState.None;
		}
		public override ICopyable Copy(ICopyable aSource)
		{
			MapPoint source = aSource as MapPoint;
			if (source != null)
			{
				// A point already in a map keeps its own key; only an orphan takes the source's
				// key.
				if (map == null)
				{
					key = source.key;
				}
				name = source.name;
				sceneName = source.sceneName;
				location = source.location;
				description = source.description;
			}
			return (base.Copy(aSource));
		}

		public override ICopyable Clone()
		{
			return new MapPoint().Copy(this);
		}
		#endregion

		#region XmlSupport Operations
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new String[] {
            "Id", "Name", "Scene", "Location", "GUID"
        });

		public override string GetAttributeName(int aIndex)
		{
			if (aIndex >= 0 && aIndex < 5)
			{
				return (MapPoint.attributeNames.GetName(aIndex));
			}
			return string.Empty;
		}
		public override int GetAttributeIndex(string aAttributeName)
		{
			int index = MapPoint.attributeNames.IndexOf(aAttributeName);
			if (index >= 0)
			{
				return (index);
			}
			return -1;
		}
		public override bool SetAttribute(int aIndex, AttributeReader aValue)
		{
			switch (aIndex)
			{
				case 0:
					// Sets the field directly, without SetKey's map checks.
					this.key = ReaderExtensions.ReadUInt32(aValue);
					return (true);
				case 1:
					this.name = ReaderExtensions.ReadString(aValue);
					return (true);
				case 2:
					this.sceneName = ReaderExtensions.ReadString(aValue);
					return (true);
				case 3:
					this.location = ReaderExtensions.ReadString(aValue);
					return (true);
				// Index 4, listed as GUID, is read into description.
				case 4:
					this.description = ReaderExtensions.ReadString(aValue);
					return (true);
			}
			return (false);
		}
		public override bool GetAttribute(int aIndex, AttributeWriter aValue)
		{
			switch (aIndex)
			{
				case 0:
					aValue.Write(this.key);
					return (true);
				case 1:
					aValue.Write(this.name);
					return (true);
				case 2:
					aValue.Write(this.sceneName);
					return (true);
				case 3:
					aValue.Write(this.location);
					return (true);
				case 4:
					aValue.Write(this.description);
					return (true);
			}
			return (false);
		}
		public override bool IsDefaultAttribute(int aIndex)
		{
			switch (aIndex)
			{
				case 0:
					// Each attribute counts as default while it still holds its constructor value:
					// NoKey or an empty string.
					return (this.key == MapPoint.NoKey);
				case 1:
					return (String.IsNullOrEmpty(this.name));
				case 2:
					return (String.IsNullOrEmpty(this.sceneName));
				case 3:
					return (String.IsNullOrEmpty(this.location));
				case 4:
					return (String.IsNullOrEmpty(this.description));
			}
			return (false);
		}
		public override int GetAttributeCount()
		{
			return (5);
		}
		#endregion
	}




}
