/*
 * Drives one slide with a Switch timeline. Each change in the timeline's value sets
 * CurrentPosition between FromPosition and ToPosition and raises Updated, and when the timeline
 * finishes it raises Completed. Play, Reverse, Prepare and Complete turn the switch on or off,
 * either animated or snapped. Reset disposes and reinitializes the timeline so the object can be
 * reused, and Tag carries any caller data.
 */
using System;
using Components;
using Geometry;

namespace App.Widgets
{
    public class SlideMove : IResettable, IDisposable
    {
        public SlideMove()
        {
            this.Timeline = new Switch();
            this.Initialize();
        }

        public object GetTag()
        {
            return this.Tag;
        }

        public void SetTag(object a)
        {
            this.Tag = a;
        }

        public Vector22 GetFromPosition()
        {
            return this.FromPosition;
        }

        public void SetFromPosition(Vector22 a)
        {
            this.FromPosition = a;
        }

        public Vector22 GetToPosition()
        {
            return this.ToPosition;
        }

        public void SetToPosition(Vector22 a)
        {
            this.ToPosition = a;
        }

        /// <summary>
        /// Speed is kept as the timeline's Position rather than in a field of its own.
        /// </summary>
        public float GetSpeed()
        {
            return this.Timeline.Position;
        }

        public void SetSpeed(float a)
        {
            this.Timeline.Position = a;
        }

        public Switch GetTimeline()
        {
            return this.Timeline;
        }

        public Switch.TimelineState GetTimelineState()
        {
            return this.Timeline.State;
        }

        public Vector22 GetCurrentPosition()
        {
            return this.CurrentPosition;
        }

        public event SlideMoveHandler Completed
        {
            // Removing before adding keeps each handler subscribed at most once, so subscribing
            // again on a reused move does not double the calls.
            add
            {
                this.CompletedHandler -= value;
                this.CompletedHandler += value;
            }
            remove
            {
                this.CompletedHandler -= value;
            }
        }

        public event SlideMoveHandler Updated
        {
            add
            {
                this.UpdatedHandler -= value;
                this.UpdatedHandler += value;
            }
            remove
            {
                this.UpdatedHandler -= value;
            }
        }

        /// <summary>
        /// Called from the constructor and again by Reset; each call hooks this object's handlers
        /// to the timeline's ValueChanged and Finished events.
        /// </summary>
        public void Initialize()
        {
            this.Timeline.Initialize();
            this.Timeline.ValueChanged += this.RaiseUpdated;
            this.Timeline.Finished += this.OnTimelineFinished;
        }

        public void Dispose()
        {
            this.Timeline.Dispose();
            // Only Completed subscribers are dropped; Updated subscribers survive Dispose and
            // Reset.
            this.CompletedHandler = null;
        }

        public void Reset()
        {
            this.Dispose();
            this.Initialize();
        }

        public void Advance(float a)
        {
            this.Timeline.Advance(a);
        }

        private void OnTimelineFinished(Switch a)
        {
            if (this.CompletedHandler != null)
            {
                this.CompletedHandler(this);
            }
        }

        public void RaiseUpdated(Switch a)
        {
            // a.Value is the blend factor passed to Lerp, with FromPosition as the first point and
            // ToPosition as the second.
            this.CurrentPosition = Vector22.Lerp(this.FromPosition, this.ToPosition, a.Value);
            if (this.UpdatedHandler != null)
            {
                this.UpdatedHandler(this);
            }
        }

        /// <summary>
        /// Play and Reverse return what the switch reports for turning on or off; Prepare and
        /// Complete snap the switch and give no result.
        /// </summary>
        public bool Play()
        {
            return this.Timeline.TurnOn();
        }

        public bool Reverse()
        {
            return this.Timeline.TurnOff();
        }

        public void Prepare()
        {
            this.Timeline.SnapOn();
        }

        public void Complete()
        {
            this.Timeline.SnapOff();
        }

        public TObject GetTagAs<TObject>() where TObject : class
        {
            return this.Tag as TObject;
        }

        private readonly Switch Timeline;

        private Vector22 FromPosition;

        private Vector22 ToPosition;

        private Vector22 CurrentPosition;

        private SlideMove.SlideMoveHandler CompletedHandler;

        private SlideMove.SlideMoveHandler UpdatedHandler;

        private object Tag;

        public delegate void SlideMoveHandler(SlideMove theMoveSwitch);
    }
}
