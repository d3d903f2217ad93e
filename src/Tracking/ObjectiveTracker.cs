/*
 * Keeps objective definitions in a PathMap and per-objective progress in a PointMap, where each
 * state carries a marked flag and the map also holds one active id. Writes by id are refused for
 * ids missing from Objectives, and states are created on demand, so an id never written reads as
 * not completed. SharedObjectiveTracker exposes one shared instance through Instance, and its
 * protected constructor keeps other code from creating more.
 */
using System.Collections.Generic;

namespace Tracking {
  public class ObjectiveTracker {
    protected Game.Maps.PathMap Objectives;
    protected MapPoints.PointMap States;
    public ObjectiveTracker() {
      Objectives = new Game.Maps.PathMap();
      States = new MapPoints.PointMap();
    }
    [System.Runtime.CompilerServices.SpecialName] public Game.Maps.PathMap GetObjectives() { return Objectives; }
    [System.Runtime.CompilerServices.SpecialName] public MapPoints.PointMap GetStates() { return States; }

    public bool IsCompleted(uint id) {
      MapPoints.MapPoint state = null;
      // An id with no state yet counts as not completed.
      return States.TryGetPoint(id, out state) && state.ReadMarked();
    }
    public bool SetObjectiveCompleted(uint id, bool completed) {
      MapPoints.MapPoint state = null;
      // Ids not defined in Objectives return false and create no state.
      if (!Objectives.ContainsKey(id))
        return false;
      state = States.GetOrCreatePoint(id);
      if (state != null)
        state.WriteMarked(completed);
      return true;
    }
    public uint GetActiveId() { return States.ReadMapId(); }
    /// <summary>
    /// Checks that the id is defined, then writes it as the active id; no completion flag changes.
    /// </summary>
    public bool ResetObjective(uint id) {
      if (!Objectives.ContainsKey(id))
        return false;
      States.WriteMapId(id);
      return true;
    }
    /// <summary>
    /// Marks the objective complete and makes it the active id; nothing is removed from either map.
    /// </summary>
    public bool CompleteAndRemoveObjective(uint id) {
      MapPoints.MapPoint state = null;
      if (!Objectives.ContainsKey(id))
        return false;
      state = States.GetOrCreatePoint(id);
      if (state != null)
        state.WriteMarked(true);
      States.WriteMapId(id);
      return true;
    }
    /// <summary>
    /// Same as the id overload, but the objective is found by scene and location; returns false
    /// when none matches.
    /// </summary>
    public bool CompleteAndRemoveObjective(string scene, string location) {
      Game.Maps.MapPoint point = Objectives.FindPoint(scene, location);
      if (point == null)
        return false;
      MapPoints.MapPoint state = null;
      state = States.GetOrCreatePoint(point.GetKey());
      if (state != null)
        state.WriteMarked(true);
      States.WriteMapId(point.GetKey());
      return true;
    }
    /// <summary>
    /// Clears the flag for the objective found by scene and location, creating its state if needed;
    /// the active id is left unchanged.
    /// </summary>
    public bool MarkIncomplete(string scene, string location) {
      Game.Maps.MapPoint point = Objectives.FindPoint(scene, location);
      if (point == null)
        return false;
      MapPoints.MapPoint state = null;
      state = States.GetOrCreatePoint(point.GetKey());
      if (state != null)
        state.WriteMarked(false);
      return true;
    }
    /// <summary>
    /// Creates a state for each defined objective where needed and marks each one complete; the
    /// active id is not changed.
    /// </summary>
    public void MarkAllComplete() {
      MapPoints.MapPoint state;
      foreach (Game.Maps.MapPoint point in Objectives) {
        state = States.GetOrCreatePoint(point.GetKey());
        if (state != null)
          state.WriteMarked(true);
      }
    }
    public List<Game.Maps.MapPoint> FindObjectives(string sourceType, string sourceName, string targetType, string targetName) { return Objectives.FindPathByName(sourceType, sourceName, targetType, targetName); }
    public bool IsLocationTracked(string name) { return Objectives.IsNameValid(name); }
    public bool IsSceneTracked(string name) { return Objectives.IsNameAvailable(name); }

    public void DisposeAll() {
      Objectives.Dispose();
      States.Dispose();
    }
  }

  public class SharedObjectiveTracker: ObjectiveTracker {
    /// <summary>
    /// Built when the class is first used; every screen reading Instance shares the same objectives
    /// and states.
    /// </summary>
    public static readonly SharedObjectiveTracker Instance = new SharedObjectiveTracker();
    protected SharedObjectiveTracker() {
    }
  }
}
