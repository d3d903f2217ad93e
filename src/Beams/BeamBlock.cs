using System.Collections.Generic;
using App.Drawing;
using Data2;
using Geometry;
using db;
using Serialization;

namespace Beams
{
    /// <summary>
    /// A polygon that beams can hit. Runs a script when a beam enters or leaves it,
    /// and lets the beam bounce on while it is enabled.
    /// </summary>
    public class BeamBlock : PolygonObject, Execution.IScriptable
    {
        public const string TypeId = "beam.block";

        protected Model.ScriptContainer scriptContainer = new Model.ScriptContainer();
        protected string enterFunction;
        protected string exitFunction;
        protected bool enabled;
        private static readonly AttributeNameTable attributeNames;

        public BeamBlock()
        {
            Bootstrap.Bootstrap.Initialize();

            enterFunction = string.Empty;
            exitFunction = string.Empty;
            enabled = true;
        }

        public Model.ScriptContainer ScriptModule
        {
            get { return scriptContainer; }
        }
        #region Properties
        public string GetEnterFunction()
        {
            return enterFunction;
        }
        public void SetEnterFunction(string a)
        {
            enterFunction = a;
        }

        public string GetExitFunction()
        {
            return exitFunction;
        }
        public void SetExitFunction(string a)
        {
            exitFunction = a;
        }

        public bool GetEnabled3()
        {
            return enabled;
        }
        public void SetEnabled3(bool a)
        {
            // Only a real change notifies the field, so setting the same value again does not
            // cause a retrace.
            if (enabled != a)
            {
                enabled = a;
                
                BeamField field = FindBeamManager();
                // Toggling whether a block reflects changes the beam path, so the owning field is
                // told to update.
                if (field != null) { field.NotifyParent(); }
            }
        }

        /// <summary>
        /// Find the beam field we belong to, if any.
        /// </summary>
        public BeamField FindBeamManager()
        {
            // Walks up the ancestors and returns the nearest one that is a BeamField; the search
            // stops at the first parent that is not a SceneObject.
            for (SceneObject p = this; p != null && p.GetParent() != null; p = p.GetParent() as SceneObject)
            {
                BeamField f = p.GetParent() as BeamField;
                if (f != null) { return f; }
            }
            return null;
        }
        #endregion

        #region Type identification
        /// <summary>
        /// Get the name of this object's type.
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.Get(74944);
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Release the object.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
        #endregion

        /// <summary>
        /// Prepare Expose dictionary.
        /// </summary>
        public override void Expose()
        {
            // The script container is registered before the base call, so it is exposed ahead of
            // the base members.
            Add(scriptContainer);

            base.Expose();

            // set default values
            SetEnabled3(true);
            SetEnterFunction(string.Empty);
            SetExitFunction(string.Empty);
        }

        /// <summary>
        /// Copies the argument.
        /// </summary>
        /// <param name="a">Object.</param>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            BeamBlock b = a as BeamBlock;
            if (b != null)
            {
                // Goes through the setter so that copying a different enabled state notifies the
                // beam field.
                SetEnabled3(b.enabled);
                SetEnterFunction(b.enterFunction);
                SetExitFunction(b.exitFunction);
            }
            return base.Copy(a);
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new BeamBlock().Copy(this);
        }

        #region Updating
        /// <summary>
        /// Calculate data before physical movement is handled.
        /// </summary>
        protected override void OnFixedUpdate(float deltaTime)
        {
            base.OnFixedUpdate(deltaTime);
        }

        /// <summary>
        /// Change some data after the state has been obtained.
        /// </summary>
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();

            // Every state update marks bit 512 dirty.
            MarkDirty();
        }
        /// <summary>
        /// Notify the beam field that we moved.
        /// </summary>
        protected override void RaiseMoved()
        {
            base.RaiseMoved();

            BeamField field = FindBeamManager();
            // A moved block can change where beams hit, so the field is told after the base move
            // handling.
            if (field != null) { field.NotifyParent(); }
        }
        #endregion

        #region Networking
        /// <summary>
        /// Get the index of the attribute with the specified name.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            int i = attributeNames.IndexOf(name);
            // Our names take indices 11 to 13, right after the base attributes; the count of 14
            // below must grow with this table.
            if (i >= 0) return i + 11;
            return base.GetAttributeIndex(name);
        }

        /// <summary>
        /// Get the name of the attribute with the specified index.
        /// </summary>
        public override string GetAttributeName(int index)
        {
            int x = index - 11;
            if (x >= 0 && x < 3)
                return attributeNames.GetName(x);
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Get the amount of attributes this object has.
        /// </summary>
        public override int GetAttributeCount() { return 14; }

        /// <summary>
        /// Set an attribute value.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader a)
        {
            switch ((BeamBlockAttribute)index)
            {
                case BeamBlockAttribute.Enabled: SetEnabled3(ReaderExtensions.ReadBool(a)); return true;
                case BeamBlockAttribute.EnterFunction: SetEnterFunction(ReaderExtensions.ReadString(a)); return true;
                case BeamBlockAttribute.ExitFunction: SetExitFunction(ReaderExtensions.ReadString(a)); return true;
                default: return base.SetAttribute(index, a);
            }
        }

        /// <summary>
        /// Writes an attribute value.
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter x)
        {
            switch ((BeamBlockAttribute)index)
            {
                case BeamBlockAttribute.Enabled: x.Write(enabled); return true;
                case BeamBlockAttribute.EnterFunction: x.Write(enterFunction); return true;
                case BeamBlockAttribute.ExitFunction: x.Write(exitFunction); return true;
                default: return base.GetAttribute(index, x);
            }
        }

        /// <summary>
        /// Check whether the specified attribute is set to its default.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            switch ((BeamBlockAttribute)index)
            {
            	// The default value is true, so an enabled block counts as default.
            	case BeamBlockAttribute.Enabled: return enabled;
                case BeamBlockAttribute.EnterFunction: return string.IsNullOrEmpty(enterFunction);
                case BeamBlockAttribute.ExitFunction: return string.IsNullOrEmpty(exitFunction);
                default: return base.IsDefaultAttribute(index);
            }
        }
        #endregion

        #region Custom logic
        /// <summary>
        /// Check the dirty state of our data.
        /// </summary>
        protected void MarkDirty()
        {
            IsDirty(512u);
        }

        /// <summary>
        /// Run our script's enter callback.
        /// </summary>
        /// <param name="source">Beam source that hit us.</param>
        public void RaiseEnter(BeamSource source)
        {
            // The source parameter is not passed to the script; the enter function is called with
            // no arguments.
            scriptContainer.RunScript(this, enterFunction, new object[0]);
        }

        /// <summary>
        /// Run our script's exit callback.
        /// </summary>
        /// <param name="source">Beam source that no longer hits us.</param>
        public void RaiseExit(BeamSource source)
        {
            scriptContainer.RunScript(this, exitFunction, new object[0]);
        }
        #endregion

        static BeamBlock()
        {
            Bootstrap.Bootstrap.Initialize();
            // The order of names must match the attribute enum: enabled, enter, exit.
            attributeNames = new AttributeNameTable(new string[] { StringTable.Get(74968), StringTable.Get(74984), StringTable.Get(75020) });
        }
    }

    /// <summary>
    /// Shoots a beam that bounces off beam blocks.
    /// </summary>
    public class BeamSource : ConductorElement
    {
        public const string TypeId = "beam.source";

        protected Vector22 direction;
        protected uint maxBounces;
        protected Vector22 worldDirection;
        protected Matrix3x3 transform;
        protected Dictionary<BeamBlock, byte> currentHits;
        protected Dictionary<BeamBlock, byte> previousHits;
        private static readonly AttributeNameTable attributeNames;

        public BeamSource()
        {
            Bootstrap.Bootstrap.Initialize();

            direction = Vector22.UnitX;
            maxBounces = 100;
            worldDirection = Vector22.UnitX;
            transform = new Matrix3x3();
            currentHits = new Dictionary<BeamBlock, byte>();
            previousHits = new Dictionary<BeamBlock, byte>();
        }

        #region Properties
        /// <summary>
        /// Direction the beam is shot in.
        /// </summary>
        public Vector22 GetDirection()
        {
            return direction;
        }

        /// <summary>
        /// Set the direction the beam is shot in.
        /// </summary>
        public void SetDirection(Vector22 a)
        {
            // The direction is kept normalized, so comparison and the default check against UnitX
            // work on unit vectors.
            Vector22 b = Vector22.Normalized(a);
            if (!direction.Equals(b))
            {
                direction = b;
                // Bit 11 is set for a direction change and bit 12 for a bounce limit change; a
                // trace runs only if TraceBeam's mask includes them.
                MarkDirty(1 << 11);
            }
        }


        /// <summary>
        /// Maximum number of blocks the beam may hit.
        /// </summary>
        public uint GetMaxBounces()
        {
            return maxBounces;
        }

        /// <summary>
        /// Set the maximum number of blocks the beam may hit.
        /// </summary>
        public void SetMaxBounces(uint a)
        {
            if (maxBounces != a)
            {
                maxBounces = a;
                MarkDirty(1 << 12);
            }
        }

        /// <summary>
        /// Find the beam field we belong to, if any.
        /// </summary>
        public BeamField FindBeamManager()
        {
            for (SceneObject p = this; p != null && p.GetParent() != null; p = p.GetParent() as SceneObject)
            {
                BeamField f = p.GetParent() as BeamField;
                if (f != null) { return f; }
            }
            return null;
        }
        #endregion

        #region Type identification
        /// <summary>
        /// Get the name of this object's type.
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.Get(75056);
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Release the object and forget the blocks we hit.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            currentHits.Clear();
            previousHits.Clear();
        }
        #endregion

        /// <summary>
        /// Prepare Expose dictionary.
        /// </summary>
        public override void Expose()
        {
            base.Expose();

            // These defaults are set directly, bypassing the setters, so no dirty bits are raised.
            direction = Vector22.UnitX;
            worldDirection = Vector22.UnitX;
            maxBounces = 100;
        }

        /// <summary>
        /// Copies the argument.
        /// </summary>
        /// <param name="a">Object.</param>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            BeamSource b = a as BeamSource;
            if (b != null)
            {
                SetDirection(b.direction);
                SetMaxBounces(b.maxBounces);
            }
            return base.Copy(a);
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new BeamSource().Copy(this);
        }

        #region Updating
        /// <summary>
        /// Calculate data before physical movement is handled.
        /// </summary>
        protected override void OnFixedUpdate(float deltaTime)
        {
            base.OnFixedUpdate(deltaTime);
        }

        /// <summary>
        /// Change some data after the state has been obtained.
        /// </summary>
        protected override void OnStateUpdate()
        {
            // Order matters: state and geometry are refreshed before the trace, and render points
            // and the conductor are rebuilt from the points the trace produced.
            UpdateWorldState();
            RefreshGeometry();
            TraceBeam();
            UpdateRenderPoints();
            RebuildConductor();
        }

        /// <summary>
        /// Keep the inverse of our world transform.
        /// </summary>
        protected override void RaiseMoved()
        {
            base.RaiseMoved();
            // Stores the inverse world transform in transform; if inversion fails the previous
            // matrix stays.
            GetWorldPosition().TryInvert(transform);
        }
        #endregion

        #region Networking
        /// <summary>
        /// Get the index of the attribute with the specified name.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            int i = attributeNames.IndexOf(name);
            // Our names take indices 14 and 15 after the base attributes, matching a count of 16.
            if (i >= 0) return i + 14;
            return base.GetAttributeIndex(name);
        }

        /// <summary>
        /// Get the name of the attribute with the specified index.
        /// </summary>
        public override string GetAttributeName(int index)
        {
            int x = index - 14;
            if (x >= 0 && x < 2)
                return attributeNames.GetName(x);
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Get the amount of attributes this object has.
        /// </summary>
        public override int GetAttributeCount() { return 16; }

        /// <summary>
        /// Set an attribute value.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader a)
        {
            switch ((BeamSourceAttribute)index)
            {
                case BeamSourceAttribute.Direction: SetDirection(Vector22.Read(a)); return true;
                case BeamSourceAttribute.MaxBounces: SetMaxBounces(ReaderExtensions.ReadUInt32(a)); return true;
                default: return base.SetAttribute(index, a);
            }
        }

        /// <summary>
        /// Writes an attribute value.
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter x)
        {
            switch ((BeamSourceAttribute)index)
            {
                case BeamSourceAttribute.Direction: Vector22.Write(x, direction); return true;
                case BeamSourceAttribute.MaxBounces: x.Write(maxBounces); return true;
                default: return base.GetAttribute(index, x);
            }
        }

        /// <summary>
        /// Check whether the specified attribute is set to its default.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            switch ((BeamSourceAttribute)index)
            {
                case BeamSourceAttribute.Direction: return direction.Equals(Vector22.UnitX);
                case BeamSourceAttribute.MaxBounces: return maxBounces == 100U;
                default: return base.IsDefaultAttribute(index);
            }
        }
        #endregion

        #region Custom logic
        /// <summary>
        /// Trace the beam through the beam field, bouncing off enabled blocks,
        /// and notify blocks that the beam enters or leaves.
        /// </summary>
        protected void TraceBeam()
        {
            // The world direction is recomputed only on these dirty bits, so a change to direction
            // or to the world transform must set one of them or the ray keeps its old heading.
            if (IsDirty(2241u))
            {
                // Set ray direction.
                worldDirection = Vector22.Normalized(GetWorldPosition() * direction -
                    GetWorldPosition() * Vector22.Zero);
            }

            // This mask covers more bits than the direction check, so the path is retraced on some
            // changes that leave the world direction as it was.
            if (IsDirty(6337u))
            {
                BeamField field = FindBeamManager();
                if (field != null)
                {
                    Vector22 end = Vector22.Zero;

                    // Flags the render points as changed, since the point list is rebuilt from
                    // scratch below.
                    MarkDirty(1 << 8);

                    Points.Clear();
                    // The first point is the local origin; every later point is mapped back into
                    // local space through the inverse transform kept by RaiseMoved.
                    Points.Add(Vector22.Zero);

                    SweepState ray = new SweepState(GetWorldFacing(), worldDirection);
                    int edge;
                    bool finished = false;
                    bool found = true;
                    int bounces = 0;
                    // Clearing here makes the current set hold only this trace's hits, so the
                    // comparison with the previous set below yields the enters and exits.
                    currentHits.Clear();
                    // The loop stops when no block lies ahead, when a disabled block absorbs the
                    // beam, or when the bounce limit is reached.
                    while (!finished && found != false)
                    {
                        BeamBlock next = null;
                        int edgeIndex = -1;
                        // Starting at float.MaxValue lets any hit become the nearest one in
                        // FindNearestBlock.
                        float distance = float.MaxValue;
                        found = FindNearestBlock(field, ray, ref next, ref edgeIndex, ref distance);
                        if (found)
                        {
                            SweepState reflected;
                            if (ray.TryReflect(out reflected, (EdgeRef)next.GetWireShape().GetSegment(edgeIndex)))
                            {
                                Points.Add((Matrix2)transform * reflected.Start);
                                if (next.GetEnabled3())
                                {
                                    // Bounce on, slightly off the block.
                                    ray = reflected; ray.Start += ray.End * 1e-3f;
                                }
                                else
                                {
                                    finished = true;
                                }
                                // A disabled block still counts as hit, so it gets enter and exit
                                // callbacks even though the beam stops there.
                                currentHits[next] = 1;
                            }
                            // A miss on reflection still counts toward the limit, which keeps the
                            // loop from spinning on a block it can intersect but not reflect from.
                            ++bounces;
                            // With maxBounces at 0 the first hit already reaches the limit, since
                            // the counter is 1 when compared.
                            if (bounces >= maxBounces) { finished = true; }
                        }
                    }
                    // Blocks that are no longer hit.
                    foreach (BeamBlock oldHit in previousHits.Keys)
                    {
                        if (!currentHits.ContainsKey(oldHit))
                            oldHit.RaiseExit(this);
                    }
                    // Blocks that are newly hit.
                    foreach (BeamBlock newHit in currentHits.Keys)
                    {
                        if (!previousHits.ContainsKey(newHit))
                            newHit.RaiseEnter(this);
                    }
                    {
                        // Swapping instead of copying reuses both dictionaries; the old previous
                        // set is cleared at the start of the next trace.
                        Dictionary<BeamBlock, byte> stage = currentHits;
                        currentHits = previousHits;
                        previousHits = stage;

                        // Finish the beam at the border of the field.
                        SweepState endRay;
                        // Only a beam that was not absorbed or capped is extended to the field
                        // border.
                        if (!finished && ray.TryIntersectNearest(out end, out edge, field.GetWireframe()))
                        {
                            Points.Add((Matrix2)transform * end);

                            // The reflected ray at the border is kept in the local variable only
                            // and adds no further points.
                            if (ray.TryReflect(out endRay, (EdgeRef)field.GetWireframe().GetEdge(edge)))
                            {
                                ray = endRay;
                                ray.Start += ray.End * 1e-3f;
                            }
                        }
                        ForEachChild();
                    }
                }
            }
        }

        /// <summary>
        /// Find the nearest beam block hit by the ray in the given object and, recursively, its children.
        /// </summary>
        protected bool FindNearestBlock(SceneObject a, SweepState x, ref BeamBlock hit, ref int edgeIndex, ref float distance)
        {
            // Returns true when this object or any descendant gave a nearer hit than the distance
            // passed in, so a later call can return false even though an earlier one found a
            // block.
            bool found = false;
            BeamBlock block = a as BeamBlock;
            if (block != null)
            {
                Vector22 w;
                int bf;
                if (x.TryIntersectNearest(out w, out bf, block.GetWireShape()))
                {
                    float fg = Vector22.Distance(w, x.Start);
                    // Strict comparison keeps the first block found when two hits are at the same
                    // distance.
                    if (distance > fg)
                    {
                        hit = block;
                        edgeIndex = bf;
                        distance = fg;
                        found = true;
                    }
                }
            }

            foreach (SceneObject cur in a.GetChildren())
            {
                // The recursive call comes first so the search always runs into every child, even
                // after a hit was found.
                found = FindNearestBlock(cur, x, ref hit, ref edgeIndex, ref distance) || found;
            }
            return found;
        }
        #endregion

        static BeamSource()
        {
            Bootstrap.Bootstrap.Initialize();
            attributeNames = new AttributeNameTable(new string[] { StringTable.Get(75082), StringTable.Get(75104) });
        }
    }
}
