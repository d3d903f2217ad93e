using System;
using System.Collections.Generic;
using App.Drawing;
using Data2;
using Elements;
using Geometry;
using Input;
using Links;
using db;
using Serialization;

namespace Beams
{
    /// <summary>
    /// A belt of anchors that are pressed one after another.
    /// </summary>
    public class ConveyorBelt : SchematicElement, Execution.IScriptable
    {
        public const string TypeId = "belt";

        protected Model.ScriptContainer scriptContainer = new Model.ScriptContainer();
        protected List<ConveyorAnchor> anchors;
        protected ConveyorAnchor activeAnchor;
        protected string anchorName;
        protected int stepCount;
        protected string startAnchorName;
        protected string onCompleteName;
        protected string onPartialName;

        protected string onSelectName;
        protected string onStepName;
        private static readonly AttributeNameTable attributeNames;

        public ConveyorBelt()
        {
            Bootstrap.Bootstrap.Initialize();

            anchors = new List<ConveyorAnchor>();
            anchorName = string.Empty;
            startAnchorName = string.Empty;
            onCompleteName = string.Empty;
            onPartialName = string.Empty;
            onSelectName = string.Empty;
            onStepName = string.Empty;
        }
        
        /// <summary>
        /// Get our script module.
        /// </summary>
        public Model.ScriptContainer ScriptModule
        {
            get { return scriptContainer; }
        }
        #region Properties
        /// <summary>
        /// Name of the anchor to use at start.
        /// </summary>
        public string GetStartAnchorName()
        {
            return startAnchorName;
        }
        /// <summary>
        /// Set the starting anchor.
        /// </summary>
        public void SetStartAnchorName(string a)
        {
            startAnchorName = a;
        }

        /// <summary>
        /// Script function run when every anchor has been pressed.
        /// </summary>
        public string GetOnCompleteName()
        {
            return onCompleteName;
        }
        /// <summary>
        /// Set the script function run when every anchor has been pressed.
        /// </summary>
        public void SetOnCompleteName(string a)
        {
            onCompleteName = a;
        }

        /// <summary>
        /// Script function run when the belt got stuck with anchors left.
        /// </summary>
        public string GetOnPartialName()
        {
            return onPartialName;
        }
        /// <summary>
        /// Set the script function run when the belt got stuck with anchors left.
        /// </summary>
        public void SetOnPartialName(string a)
        {
            onPartialName = a;
        }

        /// <summary>
        /// Script function run when an anchor is selected.
        /// </summary>
        public string GetOnSelectName()
        {
            return onSelectName;
        }
        /// <summary>
        /// Set the script function run when an anchor is selected.
        /// </summary>
        public void SetOnSelectName(string a)
        {
            onSelectName = a;
        }

        /// <summary>
        /// Script function run with the step count.
        /// </summary>
        public string GetOnStepName()
        {
            return onStepName;
        }
        /// <summary>
        /// Set the script function run with the step count.
        /// </summary>
        public void SetOnStepName(string a)
        {
            onStepName = a;
        }

        /// <summary>
        /// Name of the active anchor.
        /// </summary>
        public string GetAnchorName()
        {
            return anchorName;
        }
        /// <summary>
        /// Set the name of the active anchor.
        /// </summary>
        public void SetAnchorName(string a)
        {
            if (anchorName != a)
            {
                anchorName = a;
                // Bit 512 is the flag ApplyPendingUpdates checks to look up the anchor by name.
                MarkDirty(512u);
            }
        }
        #endregion

        #region Type identification
        /// <summary>
        /// Get the name of this object's type.
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.Get(75150);
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Release the object and forget our anchors.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            anchors.Clear();
            activeAnchor = null;
        }
        #endregion

        #region Adding
        /// <summary>
        /// Prepare Expose dictionary.
        /// </summary>
        public override void Expose()
        {
            Add(scriptContainer);

            base.Expose();

            startAnchorName = string.Empty;
            anchorName = string.Empty;
            stepCount = 0;
            onCompleteName = string.Empty;
            onPartialName = string.Empty;
            onSelectName = string.Empty;
            onStepName = string.Empty;
        }

        /// <summary>
        /// Copies the argument.
        /// </summary>
        /// <param name="a">Object.</param>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            ConveyorBelt b = a as ConveyorBelt;
            if (b != null)
            {
                // Progress fields are not copied, so a clone starts without an active anchor or
                // step count.
                startAnchorName = b.startAnchorName;
                onCompleteName = b.onCompleteName;
                onPartialName = b.onPartialName;
                onSelectName = b.onSelectName;
                onStepName = b.onStepName;
            }
            return base.Copy(a);
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new ConveyorBelt().Copy(this);
        }

        /// <summary>
        /// Collect our anchors once we are in the scene.
        /// </summary>
        public override void OnAddedToParent()
        {
            base.OnAddedToParent();

            CollectAnchors();
            // With no saved active anchor the belt asks for a reset on the next state update; a
            // restored name keeps the saved progress.
            if (string.IsNullOrEmpty(anchorName))
                // Reset the anchors.
                MarkDirty(1u << 8);
        }
        #endregion
        #region Updating
        /// <summary>
        /// Change some data after the state has been obtained.
        /// </summary>
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            
            ApplyPendingUpdates();
        }
        #endregion

        #region Networking
        /// <summary>
        /// Get the index of the attribute with the specified name.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            int i = attributeNames.IndexOf(name);
            // Belt names take indices 10 to 16, matching a count of 17.
            if (i >= 0) { return i + 10; }
            return base.GetAttributeIndex(name);
        }

        /// <summary>
        /// Get the name of the attribute with the specified index.
        /// </summary>
        public override string GetAttributeName(int index)
        {
            int x = index - 10;
            if (x >= 0 && x < 7)
                return attributeNames.GetName(x);
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Amount of properties to be serialized.
        /// </summary>
        public override int GetAttributeCount() { return 17; }

        /// <summary>
        /// Sets an attribute value.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader a)
        {
            switch ((ConveyorBeltAttribute)index)
            {
                case ConveyorBeltAttribute.StartAnchor: startAnchorName = ReaderExtensions.ReadString(a); return true;
                case ConveyorBeltAttribute.AnchorName: SetAnchorName(ReaderExtensions.ReadString(a)); return true;
                case ConveyorBeltAttribute.StepCount: stepCount = ReaderExtensions.ReadInt32(a); return true;
                case ConveyorBeltAttribute.OnComplete: onCompleteName = ReaderExtensions.ReadString(a); return true;
                case ConveyorBeltAttribute.OnPartial: onPartialName = ReaderExtensions.ReadString(a); return true;
                case ConveyorBeltAttribute.OnSelect: onSelectName = ReaderExtensions.ReadString(a); return true;
                case ConveyorBeltAttribute.OnStep: onStepName = ReaderExtensions.ReadString(a); return true;
                default: return base.SetAttribute(index, a);
            }
        }

        /// <summary>
        /// Writes an attribute value.
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter x)
        {
            switch ((ConveyorBeltAttribute)index)
            {
                case ConveyorBeltAttribute.StartAnchor: x.Write(startAnchorName); return true;
                case ConveyorBeltAttribute.AnchorName: x.Write(anchorName); return true;
                case ConveyorBeltAttribute.StepCount: x.Write(stepCount); return true;
                case ConveyorBeltAttribute.OnComplete: x.Write(onCompleteName); return true;
                case ConveyorBeltAttribute.OnPartial: x.Write(onPartialName); return true;
                case ConveyorBeltAttribute.OnSelect: x.Write(onSelectName); return true;
                case ConveyorBeltAttribute.OnStep: x.Write(onStepName); return true;
                default: return base.GetAttribute(index, x);
            }
        }

        /// <summary>
        /// Check whether the specified attribute is set to its default.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            switch ((ConveyorBeltAttribute)index)
            {
                case ConveyorBeltAttribute.StartAnchor: return string.IsNullOrEmpty(startAnchorName);
                case ConveyorBeltAttribute.AnchorName: return string.IsNullOrEmpty(anchorName);
                case ConveyorBeltAttribute.StepCount: return stepCount == 0;
                case ConveyorBeltAttribute.OnComplete: return string.IsNullOrEmpty(onCompleteName);
                case ConveyorBeltAttribute.OnPartial: return string.IsNullOrEmpty(onPartialName);
                case ConveyorBeltAttribute.OnSelect: return string.IsNullOrEmpty(onSelectName);
                case ConveyorBeltAttribute.OnStep: return string.IsNullOrEmpty(onStepName);
                default: return base.IsDefaultAttribute(index);
            }
        }
        #endregion

        #region Custom logic
        /// <summary>
        /// Save anchors.
        /// </summary>
        protected void CollectAnchors()
        {
            anchors.Clear();
            ForEachChild(AddAnchor);
        }

        /// <summary>
        /// Recalculate all of our data.
        /// </summary>
        protected void ApplyPendingUpdates()
        {
            // A reset runs before the name lookup, and since it empties anchorName, the lookup is
            // skipped in the same update.
            if (IsDirty(1u << 8))
            {
                ResetAnchors();
            }
            if (IsDirty(1u << 9) && !string.IsNullOrEmpty(anchorName))
            {
                // Restores the active anchor from a received name and replays the step count to
                // the script.
                activeAnchor = this.FindDescendantByName<ConveyorAnchor>(anchorName);
                scriptContainer.RunScript(this, onStepName, new object[] { stepCount });
            }
        }

        /// <summary>
        /// Try to select a certain anchor.
        /// </summary>
        public bool SelectAnchor(ConveyorAnchor a)
        {
            // Only anchors collected as direct children of this belt can be selected.
            if (!anchors.Contains(a)) return false;
            if (activeAnchor == a) return true;

            // Mark the way from the active anchor as pressed.
            if (activeAnchor != null)
            {
                // With an active anchor, the pressed path follows the child slot given by the
                // target's order, which ChainDownward set when it enabled that anchor.
                MarkPathTo(activeAnchor, a, a.GetOrder());
            }
            else
            {
                // The first selection has no path, so only the chosen anchor is pressed and
                // locked.
                a.SetPressed(true);
                a.SetLockedOverride(true);
            }

            // Every unpressed anchor is disabled and its order cleared so that only the chains
            // enabled below can be picked next.
            foreach (ConveyorAnchor other in anchors)
            {
                if (!other.GetPressed())
                {
                    other.SetEnabledOverride(false);
                    other.SetOrder(int.MaxValue);
                }
            }

            activeAnchor = a;
            // anchorName is set directly, not through SetAnchorName, so no dirty bit is raised and
            // ApplyPendingUpdates does not run the step script again.
            anchorName = a.GetKey();

            scriptContainer.RunScript(this, onSelectName, new object[] { a });

            {
                int enabledCount = 0; // number of anchors that have been enabled

                // Each of the four child slots is followed from the new anchor; enabled anchors
                // remember their slot as their order.
                enabledCount += ChainDownward(activeAnchor, 0);
                enabledCount += ChainDownward(activeAnchor, 1);
                enabledCount += ChainDownward(activeAnchor, 2);
                enabledCount += ChainDownward(activeAnchor, 3);

                // No reachable anchor left: the belt is complete if every anchor is pressed,
                // otherwise it is stuck and resets on the next update.
                if (enabledCount == 0)
                {
                    if (!HasNoUnvisitedAnchors())
                    {
                        scriptContainer.RunScript(this, onPartialName, new object[0]);
                        // Reset the anchors.
                        MarkDirty(1u << 8);
                    }
                    else
                    {
                        scriptContainer.RunScript(this, onCompleteName, new object[0]);
                    }
                }
                else
                {
                    // The count is raised before the script call, so the step script sees the new
                    // value, starting at 1.
                    scriptContainer.RunScript(this, onStepName, new object[] { ++stepCount });
                }

                return true;
            }
        }

        /// <summary>
        /// Enable the chain of anchors below the given one at the given child index.
        /// </summary>
        protected int ChainDownward(ConveyorAnchor anchor, int id)
        {
            int c = 0;
            // Follows the same child slot down the links until a link is missing, points nowhere,
            // or reaches a pressed anchor.
            while (id < anchor.GetChildren2().Count &&
                   anchor.GetChildren2().ItemAt(id).LinkedEntity() != null)
            {
                anchor = anchor.GetChildren2().ItemAt(id).LinkedEntity();
                if (anchor == null || anchor.GetPressed()) break;

                anchor.SetEnabledOverride(true);
                anchor.SetOrder(id);
                ++c;
            }
            return c;
        }

        /// <summary>
        /// Press the anchors from the specified anchor down to the one we're looking for.
        /// </summary>
        protected bool MarkPathTo(ConveyorAnchor a, ConveyorAnchor b, int id)
        {
            ConveyorAnchor x = a;
            while (id < x.GetChildren2().Count && x.GetChildren2().ItemAt(id).LinkedEntity() != null)
            {
                x = x.GetChildren2().ItemAt(id).LinkedEntity();
                // Reaching an already pressed anchor ends the walk with false, but anchors pressed
                // before that stay pressed.
                if (x == null || x.GetPressed()) return false;

                x.SetPressed(true);
                x.SetLockedOverride(true);

                // Returns true only when the walk reaches the target; without a match it presses
                // down the whole chain and returns false.
                if (x == b) return true;
            }
            return false;
        }

        /// <summary>
        /// Reset all anchors and enable the starting one.
        /// </summary>
        public void ResetAnchors()
        {
            // Disable everything
            foreach (ConveyorAnchor anchor in anchors)
            {
                // Pressed and locked are cleared along with enabled so a reset belt can be walked
                // again from the start.
                anchor.SetEnabledOverride(false);
                anchor.SetPressed(false);
                anchor.SetLockedOverride(false);

                anchor.SetOrder(int.MaxValue);
            }

            {
                ConveyorAnchor first = this.FindDescendantByName<ConveyorAnchor>(startAnchorName);
                // A missing start anchor leaves every anchor disabled, so nothing can be selected.
                if (first != null)
                    first.SetEnabledOverride(true);
                activeAnchor = null;
                anchorName = string.Empty;
                stepCount = 0;
                // The step script is called with 0 so scripts can reset their view.
                scriptContainer.RunScript(this, onStepName, new object[] { stepCount });
            }
        }

        /// <summary>
        /// Is there no anchor left that has not been pressed?
        /// </summary>
        protected bool HasNoUnvisitedAnchors()
        {
            List<ConveyorAnchor> lookInHere = anchors;
            // True also for a belt with no anchors.
            return lookInHere.Find(b => !b.GetPressed()) == null;
        }

        private void AddAnchor(SceneNode a)
        {
            ConveyorAnchor anchor = a as ConveyorAnchor;
            if (anchor != null)
                anchors.Add(anchor);
        }
        #endregion

        static ConveyorBelt()
        {
            Bootstrap.Bootstrap.Initialize();
            attributeNames = new AttributeNameTable(new string[] { StringTable.Get(75162), StringTable.Get(75190), StringTable.Get(75206), StringTable.Get(75228), StringTable.Get(75260), StringTable.Get(75284), StringTable.Get(75324) });
        }
    }
    /// <summary>
    /// An anchor of a belt that can be pressed.
    /// </summary>
    public class ConveyorAnchor : ButtonWidget
    {
        public const string TypeId = "belt.anchor";

        // The dirty bit passed here is the one UpdateParentLink checks before refreshing the
        // links.
        protected ChildList<ConveyorAnchor, EntityLink<ConveyorAnchor>> children3 = new ChildList<ConveyorAnchor, EntityLink<ConveyorAnchor>>(1 << 11);
        protected int order;
        private static readonly AttributeNameTable attributeNames;
        
        /// <summary>
        /// Links to the anchors below us.
        /// </summary>
        public ChildList<ConveyorAnchor, EntityLink<ConveyorAnchor>> GetChildren2()
        {
            return children3;
        }

        /// <summary>
        /// Get our child position.
        /// </summary>
        public int GetOrder() { return order; }
        /// <summary>
        /// Set our child position.
        /// </summary>
        public void SetOrder(int a) { order = a; }
        #region Type identification
        /// <summary>
        /// Get the name of this object's type.
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.Get(75358);
        }
        #endregion

        #region Adding
        /// <summary>
        /// Prepare Expose dictionary.
        /// </summary>
        public override void Expose()
        {
            Add(children3);

            base.Expose();

            // Anchors start hidden and disabled until the belt enables them.
            SelfVisibleFlag.Base = false;
            WorldEnabled = false;
        }

        /// <summary>
        /// Copies the argument.
        /// </summary>
        /// <param name="a">Object.</param>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            return base.Copy(a);
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new ConveyorAnchor().Copy(this);
        }
        #endregion

        #region Updating
        /// <summary>
        /// Change some data after the state has been obtained.
        /// </summary>
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();

            UpdateParentLink();
        }
        /// <summary>
        /// Let our belt select us when we are released.
        /// </summary>
        public override void OnDisengaged(PointerEvent enb, Vector22 lol)
        {
            base.OnDisengaged(enb, lol);

            ConveyorBelt up = GetParent() as ConveyorBelt;
            // A belt only selects anchors that are enabled and not already pressed.
            if (up != null && WorldEnabled && !PressedFlag)
            {
                up.SelectAnchor(this);
            }
        }
        #endregion

        #region Networking
        /// <summary>
        /// Get the index of the attribute with the specified name.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            int i = attributeNames.IndexOf(name);
            // Anchor names take indices 17 and 18, matching a count of 19.
            if (i >= 0) { return i + 17; }
            return base.GetAttributeIndex(name);
        }

        /// <summary>
        /// Get the name of the attribute with the specified index.
        /// </summary>
        public override string GetAttributeName(int index)
        {
            int x = index - 17;
            if (x >= 0 && x < 2)
                return attributeNames.GetName(x);
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Amount of properties to be serialized.
        /// </summary>
        public override int GetAttributeCount() { return 19; }

        /// <summary>
        /// Sets an attribute value.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader a)
        {
            switch ((ConveyorAnchorAttribute)index)
            {
                case ConveyorAnchorAttribute.Pressed: SetPressed(ReaderExtensions.ReadBool(a)); return true;
                case ConveyorAnchorAttribute.Order: order = ReaderExtensions.ReadInt32(a); return true;
                default: return base.SetAttribute(index, a);
            }
        }

        /// <summary>
        /// Writes an attribute value.
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter x)
        {
            switch ((ConveyorAnchorAttribute)index)
            {
                case ConveyorAnchorAttribute.Pressed: x.Write(GetPressed()); return true;
                case ConveyorAnchorAttribute.Order: x.Write(order); return true;
                default: return base.GetAttribute(index, x);
            }
        }

        /// <summary>
        /// Check whether the specified attribute is set to its default.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            ConveyorAnchorAttribute o = (ConveyorAnchorAttribute)index;
            switch (o)
            {
                case ConveyorAnchorAttribute.Pressed: return !PressedFlag;
                // int.MaxValue marks an anchor not reached by any chain, which is also its
                // default.
                case ConveyorAnchorAttribute.Order: return order == int.MaxValue;
                default:
                    AttributeKind e = (AttributeKind)index;
                    // Visible is defaulted to false here, so its default check is overridden to
                    // match.
                    if (e == AttributeKind.Visible) { return !SelfVisibleFlag.Base; }
                    return base.IsDefaultAttribute(index);
            }
        }
        #endregion

        #region Custom logic
        /// <summary>
        /// Refresh the links to the anchors below us.
        /// </summary>
        protected void UpdateParentLink()
        {
            if (IsDirty(1 << 11))
            {
                SceneObject pm = GetParent() as SceneObject;
                if (pm != null)
                {
                    // Links are resolved against the parent, so linked anchors are found among
                    // siblings.
                    children3.SetOwnerOnItems(pm);
                }
            }
        }

        /// <summary>
        /// Create the object.
        /// </summary>
        public ConveyorAnchor()
        {
            Bootstrap.Bootstrap.Initialize();

            order = int.MaxValue;
        }
        #endregion

        static ConveyorAnchor()
        {
            Bootstrap.Bootstrap.Initialize();
            attributeNames = new AttributeNameTable(new string[] { StringTable.Get(75384), StringTable.Get(75402) });
        }
    }
}
