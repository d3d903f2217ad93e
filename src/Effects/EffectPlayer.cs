/*
 * Moves one sprite along a curve driven by a timed keyframe track and keeps an optional target
 * effect at the same point. Play hands the track to a SequencePlayer. The timer's Started and
 * Stopped events start or stop the target and raise StateChanged, and each Changed event applies
 * the current key's ShapeStyle values. Advance ticks the timer and, while it plays, UpdatePosition
 * computes the point and builds the transform into RenderState, which Draw renders. Recycle clears
 * and reinitializes the player so a pool can reuse it.
 */
using System;
using Animation;
using Components;
using Core2;
using Effects2;
using Geometry;
using Geometry2;
namespace Effects
{
	public enum EffectPlayerState
	{
		Started,
		Stopped
	}

	public delegate void EffectPlayerStateHandler(EffectPlayer player, EffectPlayerState state);

	public class EffectPlayer
	{
		/// <summary>
		/// The player's own track; SetData passes the given track to this track's Copy instead of
		/// replacing it, and ClearState disposes its content.
		/// </summary>
		protected AnimationTrack Data;
		protected SequencePlayer Timer;
		protected Vector22 StartPosition;
		protected Vector22 EndPosition;
		protected Vector22 ControlPosition;
		protected Effect Target;
		protected Vector22 CurrentPosition;
		protected Vector22 Offset;
		protected float Scale;
		protected float Rotation;
		protected float RotationSpeed;
		protected Color2 Interpolation;
		protected uint Index;
		protected bool HasStartTime;
		/// <summary>
		/// Track time of the first keyframe whose hidden flag is set; curve progress is measured
		/// from this point.
		/// </summary>
		protected float StartTime;
		protected Texture2 Sprite;
		protected object Tag;
		protected string Label;
		protected EffectPlayerStateHandler StateChanged;
		protected Matrix3x3 Transform;
		protected Geometry.Quad Orientation;
		protected Geometry2.Quad RenderState;

		public EffectPlayer()
		{
			Data = new TypedAnimationTrack<ShapeStyle>();
			Timer = new SequencePlayer();
			StartPosition = Vector22.Zero;
			EndPosition = Vector22.Zero;
			ControlPosition = Vector22.Zero;
			CurrentPosition = Vector22.Zero;
			Offset = (Vector22)Point.Zero;
			Scale = 1f;
			Label = string.Empty;
			Transform = new Matrix3x3();
			Orientation = Geometry.Quad.Empty;
			RenderState = new Geometry2.Quad();
			InitializeState();
		}

		public Effect GetTarget()
		{
			return Target;
		}

		public void SetTarget(Effect a)
		{
			Target = a;
		}

		public Texture2 GetSprite()
		{
			return Sprite;
		}

		/// <summary>
		/// Setting a sprite sizes Orientation to one sprite cell and clearing it empties
		/// Orientation; setting the same sprite again changes nothing.
		/// </summary>
		public void SetSprite(Texture2 a)
		{
			if (Sprite != a)
			{
				Sprite = a;
				if (Sprite != null)
				{
					Orientation.Assign(Sprite.CellWidth(), Sprite.CellHeight());
					return;
				}

				Orientation = Geometry.Quad.Empty;
			}
		}

		public Vector22 GetStartPosition()
		{
			return StartPosition;
		}

		public void SetStartPosition(Vector22 a)
		{
			StartPosition = a;
		}

		public Vector22 GetEndPosition()
		{
			return EndPosition;
		}

		public void SetEndPosition(Vector22 a)
		{
			EndPosition = a;
		}

		public Vector22 GetControlPosition()
		{
			return ControlPosition;
		}

		public void SetControlPosition(Vector22 a)
		{
			ControlPosition = a;
		}

		public Vector22 GetCurrentPosition()
		{
			return CurrentPosition;
		}

		public AnimationTrack GetData()
		{
			return Data;
		}

		public void SetData(AnimationTrack a)
		{
			Data.Copy(a);
		}

		public object GetTag()
		{
			return Tag;
		}

		public void SetTag(object a)
		{
			Tag = a;
		}

		public string GetLabel()
		{
			return Label;
		}

		public void SetLabel(string a)
		{
			Label = a;
		}

		public EffectPlayerStateHandler GetStateChanged()
		{
			return StateChanged;
		}

		public void SetStateChanged(EffectPlayerStateHandler a)
		{
			StateChanged = a;
		}

		/// <summary>
		/// ClearState runs first, dropping callbacks, sprite, tag and track content;
		/// InitializeState then restores defaults and rewires the timer.
		/// </summary>
		public void Recycle()
		{
			ClearState();
			InitializeState();
		}

		public void ClearState()
		{
			StateChanged = null;
			Sprite = null;
			Tag = null;
			Timer.ClearState();
			Data.Dispose();
			Data.SetParent(null);
			RenderState.Dispose();
		}

		/// <summary>
		/// Resets motion and render values, reinitializes the timer and subscribes its Started,
		/// Stopped and Changed events, then exposes the track and parents it to this player.
		/// </summary>
		public void InitializeState()
		{
			StartPosition = Vector22.Zero;
			EndPosition = Vector22.Zero;
			ControlPosition = Vector22.Zero;
			CurrentPosition = Vector22.Zero;
			Offset = Vector22.Zero;
			Scale = 1f;
			Rotation = 0f;
			RotationSpeed = 0f;
			Interpolation = Color2.White;
			Label = string.Empty;
			RenderState.ResetVertices();
			Orientation = Geometry.Quad.Empty;
			Transform.SetIdentity();
			Timer.Initialize();
			Timer.Started += new HostEventHandler(OnPlayStarted);
			Timer.Stopped += new HostEventHandler(OnPlayStopped);
			Timer.Changed += new HostEventHandler(OnTick);
			Data.Expose();
			Data.SetParent(this);
		}

		/// <summary>
		/// Positions are recomputed only while the timer reports playing, after it has advanced.
		/// </summary>
		public void Advance(float a)
		{
			Timer.Advance(a);
			if (Timer.IsPlay)
			{
				UpdatePosition(a);
			}
		}

		/// <summary>
		/// Draws only when RenderState.AreVerticesSame returns false.
		/// </summary>
		public void Draw(ShapeRenderer a)
		{
			if (!RenderState.AreVerticesSame())
			{
				a.SetFill(BlendState.Normal);
				a.SetStroke(DrawMode.Normal);
				a.DrawItem(RenderState);
			}
		}

		/// <summary>
		/// The start time is captured once per Play: while HasStartTime is false, the test reduces
		/// to the style's hidden flag being true.
		/// </summary>
		public void ApplyFrame(Keyframe a)
		{
			ShapeStyle style = a as ShapeStyle;
			if (style != null)
			{
				Offset = style.GetTint();
				Scale = style.GetScale();
				RotationSpeed = style.GetRotation();
				Interpolation = style.GetMode();
				if (!HasStartTime && HasStartTime != style.GetHidden())
				{
					StartTime = Data.FrameToTime(a.Frame).ToSingle();
					HasStartTime = true;
				}
			}
		}

		public void OnPlayStarted(SequencePlayer a)
		{
			if (Target != null)
			{
				Target.Start();
			}

			if (StateChanged != null)
			{
				StateChanged(this, EffectPlayerState.Started);
			}
		}

		public void OnPlayStopped(SequencePlayer a)
		{
			if (Target != null)
			{
				Target.Stop();
			}

			if (StateChanged != null)
			{
				StateChanged(this, EffectPlayerState.Stopped);
			}
		}

		public void OnTick(SequencePlayer a)
		{
			ApplyFrame(a.CurrentKey());
		}

		/// <summary>
		/// Progress t = (position − StartTime) / (duration − StartTime) is capped at 1 and squared
		/// to ease in, then feeds a quadratic Bézier from start through control to end. Example:
		/// halfway gives t = 0.25 and weights 0.5625, 0.375 and 0.0625. Without a start time the
		/// point stays at StartPosition. Offset is then added, and rotation accumulates speed ×
		/// elapsed time, e.g. 90 × 0.5 adds 45.
		/// </summary>
		public void UpdatePosition(float a)
		{
			if (HasStartTime)
			{
				Distance position = Timer.Position();
				float t = (float)(position.ToSingle() - StartTime) / (float)(Data.GetDuration().ToSingle() - StartTime);
				t = Math.Min(t, 1f);
				t *= t;
				float inverse = 1f - t;
				float tSquared = t * t;
				float inverseSquared = inverse * inverse;
				CurrentPosition = StartPosition * inverseSquared + ControlPosition * t * inverse * 2f + EndPosition * tSquared;
			}
			else
			{
				CurrentPosition = StartPosition;
			}

			CurrentPosition += Offset;
			Rotation += RotationSpeed * a;
			// Rebuilds the transform from identity on each call and skips a scale of 1, a rotation
			// of 0 and a zero translation.
			Transform.SetIdentity();
			if (!Scale.Equals(1f))
			{
				Transform.Scale(Scale, Scale);
			}

			if (!Rotation.Equals(0f))
			{
				Transform.Rotate(Rotation);
			}

			if (CurrentPosition != Vector22.Zero)
			{
				Transform.Translate(CurrentPosition);
			}

			Geometry2.Quad.Transform(RenderState, Transform, ref Orientation);
			if (Sprite != null)
			{
				RenderState.SetStyle(Interpolation);
				RenderState.SetContext((Core2.Element)Sprite);
				RenderState.SetSecondPointsFromRect(Sprite.CellBounds(Index));
			}

			// The target follows the curve position, offset included.
			if (Target != null)
			{
				Target.SetOrientation(CurrentPosition);
				Target.Flush();
			}
		}

		/// <summary>
		/// Moves the target to the start point, clears the captured start time so the first
		/// qualifying keyframe sets it again, then plays the track forward.
		/// </summary>
		public bool Play()
		{
			if (Data == null)
			{
				return false;
			}

			if (Target != null)
			{
				Target.SetOrientation(StartPosition);
				Target.Flush();
			}

			HasStartTime = false;
			StartTime = 0f;
			Timer.Track(Data);
			Timer.PlayForward();
			return true;
		}
	}
}
