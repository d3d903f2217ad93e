/*
 * Collection of MapPoints keyed by uint that finds points by name and scene and finds a route
 * between two points with a breadth-first wave. FindPath resets every point's search state and
 * distance, then grows the wave one ring per step by following MapLink targets. BuildPath then
 * walks back from the target, choosing the reached neighbour with the lowest distance. Searches
 * share the fields stored on the points, so each search overwrites the marks of the last one. The
 * map can also be loaded from or saved to a location through FormatRegistry.
 */
using Data2;
using Serialization2;
using System;
using System.Collections.Generic;

namespace Game.Maps
{
	public class PathMap : Containers.NamedItemCollection<uint, MapPoint>
	{
		public const String ElementName = "map";//TAG

		public static readonly PathMap Default = new PathMap();

		public PathMap() : base(ElementName)
		{
		}

		public override ICopyable Clone()
		{
			return new PathMap().Copy(this);
		}

		/// <summary>
		/// Find location on this map by string name
		/// </summary>
		/// <param name="locationName"></param>
		/// <returns></returns>
		public MapPoint FindPoint(String locationName,String sceneName)
		{
			var e = Items.GetEnumerator();
			while (e.MoveNext())
			{
				// Both the name and the scene must match, ignoring case; the first match in
				// enumeration order is returned.
				if (String.Equals(e.Current.GetName(), locationName, StringComparison.InvariantCultureIgnoreCase) && String.Equals(e.Current.SceneName, sceneName, StringComparison.InvariantCultureIgnoreCase))
				{
					return e.Current;
				}
			}
			return null;
		}
		/// <summary>
		/// Create Path
		/// </summary>
		/// <param name="fromName"></param>
		/// <param name="toName"></param>
		/// <returns></returns>
		public List<MapPoint> FindPathByName(String fromName, String fromSceneName, String toName, String toSceneName)
		{
			MapPoint from = this.FindPoint(fromName, fromSceneName);
			if (from == null)
			{
				return null;
			}
			MapPoint to = this.FindPoint(toName, toSceneName);
			if (to == null)
			{
				return null;
			}
			return this.FindPath(from, to);
		}
		public List<MapPoint> FindPath(MapPoint fromLocation, MapPoint toLocation)
		{
			if (fromLocation == null || toLocation == null)
			{
				return null;
			}
			//from is equal to, so single-point path
			if (Object.ReferenceEquals(fromLocation, toLocation))
			{
				List<MapPoint> same = new List<MapPoint>();
				same.Add(fromLocation);
				return (same);
			}

			ResetSearch();

			List<MapPoint> waveFront = new List<MapPoint>(8);
			int step = 0;
			// The start gets distance 0 and each expansion marks newly reached points with step + 1,
			// so first-ring neighbours get 1.
			fromLocation.SetDistance(step);
			fromLocation.SetSearchState(SearchState.WaveFront);
			waveFront.Add(fromLocation);

			// Each pass expands the current ring. For example, on A-B-C, pass one marks B at 1,
			// and pass two marks C at 2 and stops. An empty ring means the target is unreachable.
			while (ExpandWavefront(waveFront, toLocation, step + 1) == false)
			{
				step++;
				if (waveFront.Count == 0)
				{
					return null;
				}
			}
			return BuildPath(fromLocation, toLocation);
		}
		protected bool ExpandWavefront(List<MapPoint> theWaveFront, MapPoint targetLocation, int aStep)
		{
			bool success = false;
			// Capturing the count keeps points added in this pass out of it, so one pass covers
			// exactly one ring.
			int count = theWaveFront.Count; //Avoid enumerator list
			MapPoint location;
			MapPoint location2;
			for (int i = 0; i < count && !success; i++)
			{
				location = theWaveFront[i];
				if (location != null)
				{
					foreach (MapLink connection in location)
					{
						location2 = null;
						// The WaveFront mark doubles as the visited flag, so no point is queued
						// twice, the start included.
						if (TryGetItem(connection.ReadTargetId(), out location2) && location2 != null && location2.GetSearchState() != SearchState.WaveFront)
						{
							location2.SetSearchState(SearchState.WaveFront);
							location2.SetDistance(aStep);
							theWaveFront.Add(location2);

							if (Object.ReferenceEquals(targetLocation, location2))
							{
								success = true;
								break;
							}
						}
					}
				}
			}
			//Remove old locations
			theWaveFront.RemoveRange(0, count);

			return success;
		}

		/// <summary>
		/// Switch From to To and find best step to fit
		/// </summary>
		/// <param name="fromLocation"></param>
		/// <param name="toLocation"></param>
		/// <returns></returns>
		protected List<MapPoint> BuildPath(MapPoint fromLocation, MapPoint toLocation)
		{
			if (fromLocation == null || toLocation == null)
			{
				return null;
			}
			//Switch TO to FROM and find best route
			List<MapPoint> path = new List<MapPoint>(8);
			MapPoint currentLocation = toLocation;
			path.Add(currentLocation);


			while (!Object.ReferenceEquals(currentLocation, fromLocation))
			{
				MapPoint location = null;
				MapPoint nextLocation;
				foreach (MapLink connection in currentLocation)
				{
					nextLocation = null;
					// Follows the current point's own links and keeps the reached neighbour with
					// the smallest distance; on a tie, the first one found wins.
					if (TryGetItem(connection.ReadTargetId(), out nextLocation) && nextLocation != null && nextLocation.GetSearchState() == SearchState.WaveFront)
					{
						if (location == null || nextLocation.GetDistance() < location.GetDistance())
						{
							location = nextLocation;
						}
					}
				}

				currentLocation = location;
				// No reached neighbour, or a point already on the path, ends the walk with null
				// instead of looping.
				if (currentLocation == null || path.Contains(currentLocation))
				{
					return null;
				}
				path.Add(currentLocation);
			}

			// The list runs from the target back to the start.
			return path;
		}

		protected void ResetSearch()
		{
			//Reset Locations
			foreach (MapPoint l in Items)
			{
				l.SetSearchState(SearchState.None);
				l.SetDistance(System.Int32.MaxValue);
			}
		}
		public bool IsNameValid(string location)
		{
			return FormatRegistry.Load(location, this);
		}
		public bool IsNameAvailable(string location)
		{
			return FormatRegistry.Save(location, this);
		}
	}
}
