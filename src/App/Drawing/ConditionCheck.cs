/*
 * Binds a list of frame conditions to scene objects found by name under the root, and picks one of
 * two named scripts to run from its own ScriptContainer. It does this on each state update and
 * whenever a linked object raises HostStarted. EvaluateCheck is the single path. When flag 128 is
 * dirty it first re-links stale conditions. Then, if flags in 272 are dirty and the object is
 * world-enabled, it tests the conditions and hands TrueScriptValue or FalseScriptValue to
 * ScriptModuleValue.RunScript. The two script names are plain strings, serialised as attributes 9
 * and 10 on top of the base set.
 */
using Conditions;
using Data2;
using Execution;
using Links;
using Model;
using Serialization;
using db;

namespace App.Drawing
{
    /// <summary>
    /// Scene object that binds conditions to named scene objects and runs either the true or the
    /// false script from its own script container.
    /// </summary>
    public class ConditionCheck : SceneObject, IScriptable
    {
        public const string CheckTag = "check";

        /// <summary>
        /// Owns the procedures the two script names are looked up in; RunScript there returns false
        /// without running anything when a name is empty or not found.
        /// </summary>
        protected ScriptContainer ScriptModuleValue = new ScriptContainer();
        // 128u is the dirty flag EvaluateCheck tests before re-linking targets.
        protected ChildList<SceneObject, FrameCondition> ConditionsValue = new ChildList<SceneObject, FrameCondition>(128u);
        /// <summary>
        /// Held as a name, not a procedure, so it is resolved in the script container on every run.
        /// </summary>
        protected string TrueScriptValue;
        protected string FalseScriptValue;
        /// <summary>
        /// Shared by all instances and filled once by the static constructor; GetAttributeIndex and
        /// GetAttributeName offset its positions by 9.
        /// </summary>
        private static readonly AttributeNameTable sm_AttributeNames;

        public ConditionCheck()
        {
            // Both names start empty rather than null; IsDefaultAttribute treats empty and null
            // alike.
            TrueScriptValue = string.Empty;
            FalseScriptValue = string.Empty;
        }

        /// <summary>
        /// Returns the live list; conditions added to it are linked to their targets only when
        /// EvaluateCheck next finds flag 128 dirty.
        /// </summary>
        public ChildList<SceneObject, FrameCondition> Conditions
        {
            get
            {
                return ConditionsValue;
            }
        }

        public string TrueScript
        {
            get
            {
                return TrueScriptValue;
            }
            set
            {
                TrueScriptValue = value;
            }
        }

        public string FalseScript
        {
            get
            {
                return FalseScriptValue;
            }
            set
            {
                FalseScriptValue = value;
            }
        }

        public ScriptContainer ScriptModule
        {
            get
            {
                return ScriptModuleValue;
            }
        }

        public override string GetTypeName()
        {
            return StringTable.Get(34516);
        }

        /// <summary>
        /// The children are added before base.Expose so they are part of the object when the base
        /// exposes it.
        /// </summary>
        public override void Expose()
        {
            Add(ConditionsValue);
            Add(ScriptModuleValue);
            base.Expose();

            #region Attribute Expose

            // Any script names set before Expose are cleared here.
            TrueScript = string.Empty;
            FalseScript = string.Empty;
            #endregion
        }

        #region Clone & Copy 
        public override ICopyable Copy(ICopyable theIInstance)
        {
            ConditionCheck anInstance = theIInstance as ConditionCheck;

            if (anInstance != null)
            {
                // Goes through the setters, which only assign; the conditions list and script
                // container are not copied by this method.
                TrueScript = anInstance.TrueScriptValue;
                FalseScript = anInstance.FalseScriptValue;
            }

            return base.Copy(theIInstance);
        }

        public override ICopyable Clone()
        {
            return new ConditionCheck().Copy(this);
        }

        #endregion

        #region Update %

        protected override void OnStateUpdate()
        {
            // The check runs after the base update on every state update, so re-linking and script
            // selection each happen at most once per update when their flags are dirty.
            base.OnStateUpdate();
            EvaluateCheck();
        }

        public virtual void OnConditionChanged(SceneObject theObject)
        {
            // Subscribed to HostStarted of each linked object in EvaluateCheck; theObject is
            // ignored and the full check runs again, including re-linking if flag 128 is still
            // dirty.
            EvaluateCheck();
        }

        #endregion

        #region Attribute %

        /// <summary>
        /// The two script names take indices 9 and 10, after the base attributes.
        /// </summary>
        public override int GetAttributeIndex(string theName)
        {
            int index = sm_AttributeNames.IndexOf(theName);
            if (index >= 0)
            {
                // Example: "CloseExpression" is entry 1 in the table, so it maps to 10; unknown
                // names go to the base class.
                return index + 9;
            }

            return base.GetAttributeIndex(theName);
        }

        public override string GetAttributeName(int theIndex)
        {
            // Only 9 and 10 are local, which is why GetAttributeCount reports 11.
            if (theIndex >= 9 && theIndex < 11)
            {
                return sm_AttributeNames.GetName(theIndex - 9);
            }

            return base.GetAttributeName(theIndex);
        }

        public override int GetAttributeCount()
        {
            return 11;
        }

        public override bool SetAttribute(int theIndex, AttributeReader theValue)
        {
            // Indices not matched here go to the base class; whatever ReadString returns is stored
            // unchanged.
            switch ((ConditionAttribute)theIndex)
            {
                case ConditionAttribute.TrueScript:
                    TrueScriptValue = theValue.ReadString();
                    return true;
                case ConditionAttribute.FalseScript:
                    FalseScriptValue = theValue.ReadString();
                    return true;
            }

            return base.SetAttribute(theIndex, theValue);
        }
        public override bool GetAttribute(int theIndex, AttributeWriter theValue)
        {
            switch ((ConditionAttribute)theIndex)
            {
                case ConditionAttribute.TrueScript:
                    theValue.Write(TrueScriptValue);
                    return true;
                case ConditionAttribute.FalseScript:
                    theValue.Write(FalseScriptValue);
                    return true;
            }

            return base.GetAttribute(theIndex, theValue);
        }

        public override bool IsDefaultAttribute(int theIndex)
        {
            switch ((ConditionAttribute)theIndex)
            {
                case ConditionAttribute.TrueScript:
                    return string.IsNullOrEmpty(TrueScriptValue);
                case ConditionAttribute.FalseScript:
                    return string.IsNullOrEmpty(FalseScriptValue);
            }

            return base.IsDefaultAttribute(theIndex);
        }

        #endregion

        public bool AllConditionsTrue()
        {

            // Starts true, so an empty condition list gives true.
            bool aRet = true;
            for (int aDnStep = ConditionsValue.Count, anIndex = 0; anIndex < aDnStep; ++anIndex)
            {
                // Once a condition's IsPaused returns false, the && short-circuits and later
                // conditions are not queried, though the loop still runs to its end.
                aRet = aRet && ConditionsValue.ItemAt(anIndex).IsPaused();
            }
            return aRet;
        }

        public bool AllConditionsFalse()
        {

            bool aRet = true;
            for (int aDnStep = ConditionsValue.Count, anIndex = 0; anIndex < aDnStep; ++anIndex)
            {
                // Returns true only when Evaluate is true for every condition; example: results
                // true, false, true give false, and the third Evaluate is never called.
                aRet = aRet && ConditionsValue.ItemAt(anIndex).Evaluate();
            }
            return aRet;
        }

        /// <summary>
        /// First re-links each condition whose target no longer matches: it unsubscribes from the
        /// old object and subscribes to the new one, so no object keeps an extra handler.
        /// </summary>
        protected void EvaluateCheck()
        {
            if (IsDirty(128u))
            {
                SceneObject aRoot = Root as SceneObject;
                // The count is read once before the loop.
                for (int aDnStep = ConditionsValue.Count, anIndex = 0; anIndex < aDnStep; ++anIndex)
                {
                    FrameCondition aCondition = ConditionsValue.ItemAt(anIndex);
                    // Conditions whose target already matches keep their link and handler
                    // untouched.
                    if (!aCondition.MatchesTarget())
                    {
                        if (aCondition.LinkedEntity() != null)
                        {
                            // Detaching before replacing the link stops the old object from
                            // calling OnConditionChanged after the target has moved.
                            aCondition.LinkedEntity().HostStarted -= new ChangeHandler(OnConditionChanged);
                        }
                        // With no root, the link is cleared rather than kept.
                        aCondition.LinkedEntity(aRoot != null ? aRoot.FindDescendantByName<SceneObject>(aCondition.TargetName()) : null);
                        if (aCondition.LinkedEntity() != null)
                        {
                            // The handler goes only on the newly found object; if no descendant
                            // has the name, the condition stays unlinked with no handler.
                            aCondition.LinkedEntity().HostStarted += new ChangeHandler(OnConditionChanged);
                        }
                    }
                }
            }

            // Scripts run only when the 272u flags are dirty and the object is enabled in the
            // world; exactly one of the two scripts runs.
            if (IsDirty(272u)
                && WorldEnabled && AllConditionsTrue())
            {
                // Example: two conditions, both IsPaused true, Evaluate true then false: the gate
                // passes, aRet is false and FalseScriptValue runs.
                bool aRet = AllConditionsFalse();
                if (aRet)
                {
                    // The RunScript result is ignored; an empty or unknown name simply runs
                    // nothing.
                    ScriptModuleValue.RunScript(this, TrueScriptValue);
                    return;
                }
                ScriptModuleValue.RunScript(this, FalseScriptValue);
            }
        }


        static ConditionCheck()
        {
            // Entry 0 is the true script and entry 1 the false script; the order must match
            // ConditionAttribute.
            sm_AttributeNames = new AttributeNameTable(new string[] { "OpenExpression", "CloseExpression" });
        }
    }
}
