/*
 * Counts the playback frames of linked scene objects and runs a script depending on how the total
 * compares with a threshold. Each Pin in Slots names a target. On a state update RefreshPins
 * relinks every pin whose target no longer matches and subscribes OnPinChanged to the target's
 * HostFinished, so a finished target marks the node dirty. When flag 512 or 16 is dirty and the
 * node is world-enabled, EvaluateCondition sums the frames, compares the sum using Mode, and runs
 * the true or false script and then the value script with the sum. Changes to the mode or the
 * threshold mark flag 512.
 */
namespace App.Drawing
{
    using System;

    using Components;
    using Containers;
    using Links;
    using Serialization;
    using Components2;
    using Data2;
    using Signals;
    using Execution;

    public class ThresholdCounter : SceneObject, IScriptable
    {
        public const string SummatorKey = "summator";

        // Created before the base constructor runs, yet they become attributes of the node only
        // once its Expose adds them.
        protected ChildList<SceneObject, Pin> Slots = new ChildList<SceneObject, Pin>(1024u);
        /// <summary>
        /// Runs the output scripts; ScriptModule exposes it for IScriptable.
        /// </summary>
        protected Model.ScriptContainer moduleRuntime = new Model.ScriptContainer();

        protected CompareMode Mode;
        protected int Threshold;
        protected string ValueOutput;
        protected string TrueOutput;
        protected string FalseOutput;
        protected bool Evaluated;

        public ThresholdCounter() : base()
        {
            
            // Output script names start empty, which IsDefaultAttribute counts as default.
            ValueOutput = string.Empty;
            TrueOutput = string.Empty;
            FalseOutput = string.Empty;
        }

        public ChildList<SceneObject, Pin> GetSlots()
        {
            return this.Slots;
        }

        public Model.ScriptContainer ScriptModule
        {
            get { return moduleRuntime; }
        }

        public CompareMode GetMode()
        {
            return Mode;
        }

        public void SetMode(CompareMode a)
        {
            // Only a real change marks flag 512, which RefreshPins checks before it evaluates.
            if (Mode != a)
            {
                Mode = a;
                this.MarkDirty(512u);
            }
        }

        public int GetThreshold()
        {
            return Threshold;
        }

        public void SetThreshold(int a)
        {
            if (Threshold != a)
            {
                Threshold = a;
                this.MarkDirty(512u);
            }
        }

        public string GetValueOutput()
        {
            return ValueOutput;
        }

        public void SetValueOutput(string a)
        {
            // The output setters mark nothing dirty, so a new script name takes effect at the next
            // evaluation triggered by something else.
            ValueOutput = a;
        }

        public string GetTrueOutput()
        {
            return TrueOutput;
        }

        public void SetTrueOutput(string a)
        {
            TrueOutput = a;
        }

        public string GetFalseOutput()
        {
            return FalseOutput;
        }

        public void SetFalseOutput(string a)
        {
            FalseOutput = a;
        }

        public override string GetTypeName()
        {
            return "ag";
        }

        public override void Expose()
        {
            // Both containers are added before base.Expose. The attributes are then reset, and
            // SetMode and SetThreshold mark dirty only if the values were not already Equal and 0.
            this.Add(Slots);
            
            this.Add(moduleRuntime);
            
            base.Expose();

            this.SetMode(CompareMode.Equal);
            this.SetThreshold(0);
            this.SetValueOutput(string.Empty);
            this.SetTrueOutput(string.Empty);
            this.SetFalseOutput(string.Empty);
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            // asignation section

            ThresholdCounter z1 = a as ThresholdCounter;
            if (z1 != null)
            {
                // Values go through the setters, so a different mode or threshold marks flag 512.
                this.SetMode(z1.Mode);
                this.SetThreshold(z1.Threshold);
                
                this.SetValueOutput(z1.ValueOutput);
                this.SetTrueOutput(z1.TrueOutput);
                
                this.SetFalseOutput(z1.FalseOutput);
            }

            // inheritance section
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            ThresholdCounter a = new ThresholdCounter();
            return a.Copy(this);
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();

            // handling section

            this.RefreshPins();
        }

        /// <summary>
        /// RefreshPins hooks this to a linked target's HostFinished; marking 512 makes the next
        /// refresh evaluate again.
        /// </summary>
        protected virtual void OnPinChanged(SceneObject a)
        {
            this.MarkDirty(512u);
        }

        /// <summary>
        /// Table positions plus 9 give indices 9 to 13, with 0 to 8 left to the base. Example:
        /// level is position 1, so its index is 10.
        /// </summary>
        private static readonly AttributeNameTable AttributeIndexer = new AttributeNameTable(new string[] { "condition", "level", "true", "false", "mark" });

        public override int GetAttributeIndex(string a)
        {
            int z1 = ThresholdCounter.AttributeIndexer.IndexOf(a);
            if (z1 >= 0)
            {
                return z1 + 9;
            }

            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= 9 && a < 9 + 5)
            {
                return ThresholdCounter.AttributeIndexer.GetName(a - 9);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 9 + 5;
        }

        public override bool SetAttribute(int a, AttributeReader b)
        {
            CounterAttribute z1 = (CounterAttribute)a;
            switch (z1)
            {
                case CounterAttribute.ConditionAttributeIndex:
                    // Attribute reads assign the fields directly and bypass the setters, so
                    // loading marks no flag 512.
                    this.Mode = (CompareMode)ReaderExtensions.ReadInt32(b);
                    return true;
                case CounterAttribute.LevelAttributeIndex:
                    this.Threshold = ReaderExtensions.ReadInt32(b);
                    return true;
                case CounterAttribute.TrueAttributeIndex:
                    this.ValueOutput = ReaderExtensions.ReadString(b);
                    return true;
                case CounterAttribute.FalseAttributeIndex:
                    this.TrueOutput = ReaderExtensions.ReadString(b);
                    return true;
                case CounterAttribute.MarkAttributeIndex:
                    this.FalseOutput = ReaderExtensions.ReadString(b);
                    return true;
            }

            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, AttributeWriter b)
        {
            CounterAttribute z1 = (CounterAttribute)a;
            switch (z1)
            {
                case CounterAttribute.ConditionAttributeIndex:
                    b.Write((int)this.Mode);
                    return true;
                case CounterAttribute.LevelAttributeIndex:
                    b.Write(this.Threshold);
                    return true;
                case CounterAttribute.TrueAttributeIndex:
                    b.Write(this.ValueOutput);
                    return true;
                case CounterAttribute.FalseAttributeIndex:
                    b.Write(this.TrueOutput);
                    return true;
                case CounterAttribute.MarkAttributeIndex:
                    b.Write(this.FalseOutput);
                    return true;
            }

            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            CounterAttribute z1 = (CounterAttribute)a;
            switch (z1)
            {
                case CounterAttribute.ConditionAttributeIndex:
                    return this.Mode == CompareMode.Equal;
                case CounterAttribute.LevelAttributeIndex:
                    return this.Threshold == 0;
                case CounterAttribute.TrueAttributeIndex:
                    return string.IsNullOrEmpty(this.ValueOutput);
                case CounterAttribute.FalseAttributeIndex:
                    return string.IsNullOrEmpty(this.TrueOutput);
                case CounterAttribute.MarkAttributeIndex:
                    return string.IsNullOrEmpty(this.FalseOutput);
            }

            return base.IsDefaultAttribute(a);
        }

        protected void RefreshPins()
        {
            // Flag 1024 means pin targets may have changed. For each pin whose link does not match
            // its target name, the old target is unsubscribed before relinking, so a replaced
            // target keeps no stale handler. A lookup that returns null leaves the pin unlinked
            // and unsubscribed.
            if (this.IsDirty(1024u))
            {
                int z1 = this.Slots.Count;

                for (int i = 0; i < z1; i++)
                {
                    Pin z2 = this.Slots.ItemAt(i);
                    if (!z2.MatchesTarget())
                    {
                        if (z2.LinkedEntity() != null)
                        {
                            z2.LinkedEntity().HostFinished -= OnPinChanged;
                        }

                        z2.LinkedEntity(this.Root.FindDescendantByName<SceneObject>(z2.TargetName()));
                        if (z2.LinkedEntity() != null)
                        {
                            z2.LinkedEntity().HostFinished += OnPinChanged;
                        }
                    }
                }
            }

            // Mask 528 covers flags 512 and 16; no evaluation happens while the node is not
            // world-enabled.
            if (this.IsDirty(528u) && this.WorldEnabled)
            {
                this.EvaluateCondition();
            }
        }

        public int ComputeCount()
        {
            // Each pin adds its target's frame when its state is Add and subtracts it for any
            // other state; an unlinked pin adds 0. Example: an Add pin at frame 5 and a Sub pin at
            // frame 2 give 3; no pins give 0.
            int d1 = 0;
            int z1 = this.Slots.Count;

            for (int i = 0; i < z1; i++)
            {
                Pin z2 = this.Slots.ItemAt(i);
                d1 += ((int)z2.GetFrame()) * (z2.GetState() == PinState.Add ? 1 : -1);
            }

            return d1;
        }

        protected bool EvaluateCondition()
        {
            int z1 = this.ComputeCount();
            bool d1 = false;

            // A Mode outside the six cases leaves the result false, so the false script runs.
            switch (this.Mode)
            {
                case CompareMode.Equal:
                    d1 = z1 == this.Threshold;
                    break;
                case CompareMode.NotEqual:
                    d1 = z1 != this.Threshold;
                    break;
                case CompareMode.GreaterOrEqual:
                    d1 = z1 >= this.Threshold;
                    break;
                case CompareMode.LessOrEqual:
                    d1 = z1 <= this.Threshold;
                    break;
                case CompareMode.Greater:
                    d1 = z1 > this.Threshold;
                    break;
                case CompareMode.Less:
                    d1 = z1 < this.Threshold;
                    break;
            }

            // The branch script runs before the value script, which gets the count as its only
            // argument. Both run on every evaluation, not only when the outcome changes, and the
            // method always returns true.
            moduleRuntime.RunScript(this, d1 ? this.TrueOutput : this.FalseOutput, new object[0]);
            moduleRuntime.RunScript(this, this.ValueOutput, new object[] { z1 });
            return true;
        }
    }
}
