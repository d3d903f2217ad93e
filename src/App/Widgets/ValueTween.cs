/*
 * Progress bar whose value moves toward a target at a fixed rate instead of jumping. ApplyTarget
 * or SetTargetValue stores a target and marks the bar unsettled. Each OnUpdate then steps Value
 * toward the target by elapsed / Duration, clamping at the target. The bar settles on the first
 * update that finds Value and target equal. Subscribers to ValueChanged hear Changed on every
 * value change, Started when motion begins and Finished when it settles. Duration is serialized as
 * the "rate" attribute, with a default of 1.
 */
namespace App.Widgets
{
    using Serialization;
    using Data2;
    using System;

    public class ValueTween : ProgressBar
    {
        protected float TargetValue;
        protected float Duration;
        /// <summary>
        /// True while no motion is pending. It starts true, so a new bar raises nothing until a
        /// target or value differs.
        /// </summary>
        protected bool IsSettled;
        protected ProgressHandler Handlers;
        private static readonly AttributeNameTable AttributeNames;
        public const string Key = "progress_ex";

        public event ProgressHandler ValueChanged
        {
            add
            {
                // Removing before adding means a handler subscribed twice is still called only
                // once per event.
                this.Handlers -= value;
                this.Handlers += value;
            }
            remove
            {
                this.Handlers -= value;
            }
        }

        public ValueTween()
        {
            this.Duration = 1f;
            this.IsSettled = true;
        }

        public float GetDuration() =>
            this.Duration;

        public void SetDuration(float duration)
        {
            this.Duration = duration;
        }

        public float GetTargetValue() =>
            this.TargetValue;

        public void SetTargetValue(float target)
        {
            this.ApplyTarget(target);
        }

        public override int GetAttributeCount() =>
            0x16;

        public override int GetAttributeIndex(string name)
        {
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
            {
                // The single own name "rate" maps to index 0x15 (21), and "progress" is accepted
                // as another name for the same index.
                return (index + 0x15);
            }
            if (name == "progress")
            {
                return 0x15;
            }
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if ((index >= 0x15) && (index < 0x16))
            {
                return AttributeNames.GetName(index - 0x15);
            }
            return base.GetAttributeName(index);
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            if (((ProgressAttribute) index) == ProgressAttribute.Rate)
            {
                writer.Write(this.Duration);
                return true;
            }
            return base.GetAttribute(index, writer);
        }

        public override void SetValue(float value)
        {
            // Uses an exact float comparison: only a real change calls the base and raises
            // Changed.
            if (!this.Value.Equals(value))
            {
                base.SetValue(value);
                if (this.Handlers != null)
                {
                    this.Handlers(this, ProgressEventType.Changed);
                }
                // Setting the value away from the target while settled restarts motion, so later
                // updates pull the value back to the target.
                if (this.IsSettled && !this.TargetValue.Equals(this.Value))
                {
                    this.IsSettled = false;
                    if (this.Handlers != null)
                    {
                        this.Handlers(this, ProgressEventType.Started);
                    }
                }
            }
        }

        public void ApplyTarget(float target)
        {
            if (!this.TargetValue.Equals(target))
            {
                this.TargetValue = target;
                // Started is raised only on the change from settled to moving. Retargeting during
                // motion only redirects the steps that follow.
                if (!this.TargetValue.Equals(this.Value) && this.IsSettled)
                {
                    this.IsSettled = false;
                    if (this.Handlers != null)
                    {
                        this.Handlers(this, ProgressEventType.Started);
                    }
                }
            }
        }

        public override string GetTypeName() =>
            "progress_ex";

        public override void Dispose()
        {
            base.Dispose();
            // Subscribers are cleared after the base has been disposed.
            this.Handlers = null;
        }

        public override void Expose()
        {
            base.Expose();
            // After the base Expose runs, the target goes back to 0 and the duration to 1.
            // IsSettled and the subscribers are left as they are.
            this.TargetValue = 0f;
            this.Duration = 1f;
        }

        public override ICopyable Copy(ICopyable source)
        {
            // IsSettled and the subscribers are not taken from the source; they stay with this
            // instance.
            ValueTween other = source as ValueTween;
            if (other != null)
            {
                // Duration and TargetValue are copied at this level, before the base copies Value.
                this.SetDuration(other.Duration);
                this.TargetValue = other.TargetValue;
            }
            return base.Copy(source);
        }

        public override ICopyable Clone() =>
            new ValueTween().Copy(this);

        protected override void OnUpdate(float elapsed)
        {
            base.OnUpdate(elapsed);
            if (!this.IsSettled)
            {
                float current = this.Value;
                // Finished fires on the update after the value reached the target, not on the step
                // that reached it.
                if (this.TargetValue.Equals(this.Value))
                {
                    this.IsSettled = true;
                    if (this.Handlers != null)
                    {
                        this.Handlers(this, ProgressEventType.Finished);
                    }
                }
                else
                {
                    if (this.TargetValue > this.Value)
                    {
                        // Example: with Value 0, target 0.5, Duration 2 and elapsed 0.25, each
                        // update adds 0.125. The value reaches 0.5 on the fourth update, and
                        // Finished is raised on the fifth. A zero Duration with a positive elapsed
                        // gives an infinite step, which the clamp turns into a jump to the target.
                        current += elapsed / this.Duration;
                        if (current >= this.TargetValue)
                        {
                            current = this.TargetValue;
                        }
                    }
                    else if (this.TargetValue < this.Value)
                    {
                        current -= elapsed / this.Duration;
                        if (current <= this.TargetValue)
                        {
                            current = this.TargetValue;
                        }
                    }
                    // Goes through this class's SetValue, so every step raises Changed.
                    this.SetValue(current);
                }
            }
        }

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            if (((ProgressAttribute) index) == ProgressAttribute.Rate)
            {
                this.SetDuration(ReaderExtensions.ReadSingle(reader));
                return true;
            }
            return base.SetAttribute(index, reader);
        }

        public override bool IsDefaultAttribute(int index)
        {
            if (((ProgressAttribute) index) == ProgressAttribute.Rate)
            {
                // Compared exactly against 1, the value set by the constructor and by Expose.
                return this.Duration.Equals(1f);
            }
            return base.IsDefaultAttribute(index);
        }

        static ValueTween()
        {
            string[] names = new string[] { "rate" };
            AttributeNames = new AttributeNameTable(names);
        }
    }
}
