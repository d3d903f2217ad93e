/*
 * Widget that owns a set of running effects, which are updated and drawn along with it. AddEffect
 * takes an effect from the shared resource pool, subscribes HandleEffectEvent to its state changes
 * and starts it. The effect joins the Effects list when that callback reports Started. It leaves
 * the list, unsubscribed and returned to the pool, when the callback reports Finished. Each update
 * ticks and flushes the live effects, each draw renders them after the widget, and state updates
 * forward a dirty flag to them. The one added attribute, "class" at index 14, is neither read nor
 * written.
 */
namespace App.Widgets
{
    using global::Geometry;
    using Serialization;
    using Effects2;
    using Enumerators;
    using Core2;
    using Data2;
    using System;
    using System.Collections.Generic;

    public class EffectGroup : AnchoredWidget
    {
        /// <summary>
        /// Holds effects that have reported Started and not yet Finished. In this class,
        /// HandleEffectEvent is the only code that adds to or removes from it.
        /// </summary>
        protected List<Effect> Effects;
        public const string Key = "emitter";
        private static readonly AttributeNameTable AttributeNames;

        public EffectGroup()
        {
            this.Effects = new List<Effect>();
        }

        public override int GetAttributeCount() =>
            15;

        public override int GetAttributeIndex(string name)
        {
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
            {
                return (index + 14);
            }
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if ((index >= 14) && (index < 15))
            {
                return AttributeNames.GetName(index - 14);
            }
            return base.GetAttributeName(index);
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            // The class attribute carries no data: getting and setting it succeed without touching
            // the writer or reader, and IsDefaultAttribute reports it as default.
            if (((EffectGroupAttribute) index) == EffectGroupAttribute.Class)
            {
                return true;
            }
            return base.GetAttribute(index, writer);
        }

        public override string GetTypeName() =>
            "emitter";

        public override ICopyable Copy(ICopyable source)
        {
            return base.Copy(source);
        }

        public override ICopyable Clone() =>
            new EffectGroup().Copy(this);

        protected virtual void HandleEffectEvent(Effect effect, ActionState state)
        {
            switch (state)
            {
                case ActionState.Started:
                    this.Effects.Add(effect);
                    return;

                case ActionState.Finished:
                    this.Effects.Remove(effect);
                    // The handler is removed before the release, so the pooled effect stops
                    // calling back into this group once it is handed out again.
                    effect.SetStateChanged((ActionCallback) Delegate.Remove(effect.GetStateChanged(), new ActionCallback(this.HandleEffectEvent)));
                    ResourcePool.Instance.Release(effect);
                    break;
            }
        }

        protected void NotifyStateChanged()
        {
            // Effects are invalidated only when this widget carries dirty flag 2, and the same
            // flag is passed down to each of them.
            if (base.IsDirty(2))
            {
                foreach (Effect effect in this.Effects)
                {
                    effect.InvalidateDescendants(2);
                }
            }
        }

        public Effect AddEffect(Point position, string name)
        {
            // A null from the pool makes this method return null without subscribing or starting
            // anything.
            Effect effect = ResourcePool.Instance.Acquire(name);
            if (effect == null)
            {
                return null;
            }
            effect.SetOrientation((Vector22) position);
            // The handler is combined before Start, so a Started notification raised during Start
            // already reaches this group and adds the effect to the list.
            effect.SetStateChanged((ActionCallback) Delegate.Combine(effect.GetStateChanged(), new ActionCallback(this.HandleEffectEvent)));
            effect.Flush();
            effect.Start();
            return effect;
        }

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            if (((EffectGroupAttribute) index) == EffectGroupAttribute.Class)
            {
                return true;
            }
            return base.SetAttribute(index, reader);
        }

        protected override void OnUpdate(float elapsed)
        {
            base.OnUpdate(elapsed);
            // Iterating from the end lets an effect that finishes during its tick be removed from
            // the list without shifting the items still to be visited.
            for (int i = this.Effects.Count - 1; i >= 0; i--)
            {
                Effect effect = this.Effects[i];
                effect.TickUpdate(elapsed);
                effect.Flush();
            }
        }

        public override bool IsDefaultAttribute(int index)
        {
            if (((EffectGroupAttribute) index) == EffectGroupAttribute.Class)
            {
                return true;
            }
            return base.IsDefaultAttribute(index);
        }

        protected override void OnDraw(ShapeRenderer renderer)
        {
            base.OnDraw(renderer);
            foreach (Effect effect in this.Effects)
            {
                effect.Draw(renderer);
            }
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            this.NotifyStateChanged();
        }

        static EffectGroup()
        {
            string[] names = new string[] { "class" };
            AttributeNames = new AttributeNameTable(names);
        }
    }
}
