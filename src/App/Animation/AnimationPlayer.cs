/*
 * Plays a sprite-sheet animation through one shared instance. A stack of names, or a forced name
 * that overrides it, picks which asset is loaded through the resource manager, and the state value
 * picks a clip inside that asset. Setters only raise a dirty flag. Refresh, run from Update after
 * the timer advances, rebuilds the frame layout, restarts or stops the looping timer and tells the
 * owner whether it is animating. Timer ticks advance the drawn cell, and position events from the
 * module host move the layout so the clip's anchor sits on the reported point.
 */
using System;
using System.Collections.Generic;
using Components;
using Core2;
using Geometry;
using Geometry2;
using Input;
using Resources;

namespace App.Animation
{
	public class AnimationPlayer
	{
		protected string currentKey;

		protected CursorAsset animationSet;

		protected TileSheet currentFrame;

		protected Point position;

		protected bool isPlaying;

		protected LanguageCode state;

		protected Stack<string> nameStack;

		/// <summary>
		/// When this name is non-empty it is loaded instead of the stack top, and pushes and pops
		/// still change the stack so it can resume once the forced name is cleared.
		/// </summary>
		protected string forcedName;

		protected ClipRegion frameLayout;

		protected Fader frameTimer;

		protected uint frameIndex;

		protected IAnimationOwner owner;

		/// <summary>
		/// Starts true, so the first Refresh pushes the owner flag and the clip layout even if no
		/// setter has run.
		/// </summary>
		protected bool isDirty;

		public static readonly AnimationPlayer Instance;

		protected AnimationPlayer()
		{
			this.currentKey = string.Empty;
			this.position = default(Point);
			this.nameStack = new Stack<string>();
			this.forcedName = string.Empty;
			this.frameLayout = new ClipRegion();
			this.frameTimer = new Fader();
			this.isDirty = true;
			this.isPlaying = false;
			this.frameTimer.TimeChanged +=  new FaderHandler(this.OnTimerTick);
			// Position updates arrive from the module host's StateChanged event for the life of
			// the singleton.
			ModuleHost.Instance.StateChanged +=  new StateChangedHandler(this.OnPositionChanged);
		}

		public bool GetIsPlaying()
		{
			return this.isPlaying;
		}

		public void SetIsPlaying(bool value)
		{
			if (this.isPlaying != value)
			{
				this.isPlaying = value;
				this.isDirty = true;
			}
		}

		public string PeekName()
		{
			if (this.nameStack.Count == 0)
			{
				return string.Empty;
			}
			return this.nameStack.Peek();
		}

		public int GetStackDepth()
		{
			return this.nameStack.Count;
		}

		public IAnimationOwner Module
		{
			get
			{
				return this.owner;
			}
		}

		public LanguageCode GetState()
		{
			return this.state;
		}

		public void SetState(LanguageCode value)
		{
			if (this.state != value)
			{
				this.state = value;
				this.isDirty = true;
			}
		}

		public void SetOwner(IAnimationOwner value)
		{
			this.owner = value;
		}

		public void Draw(ShapeRenderer renderer)
		{
			if (this.currentFrame != null && this.isPlaying)
			{
				renderer.SetFill(BlendState.Normal);
				renderer.SetStroke(DrawMode.Normal);
				renderer.DrawItem(this.frameLayout);
			}
		}

		public void Update(float deltaTime)
		{
			// The timer advances first, so ticks during this call still index the old clip;
			// pending changes are applied by Refresh afterwards.
			this.frameTimer.Update(deltaTime);
			this.Refresh();
		}

		public void Refresh()
		{
			if (this.isDirty)
			{
				this.isDirty = false;
				if (this.owner != null)
				{
					// The owner is told it is animating only when the state is Active and playback
					// is on.
					this.owner.SetAnimating(this.state == LanguageCode.Active && this.isPlaying);
				}
				if (this.animationSet != null)
				{
					// The clip index is the state's numeric value; the clip starts at its first cell.
					this.currentFrame = this.animationSet.GetChild((int)this.state);
					this.frameIndex = 0u;
				}
				if (this.currentFrame != null)
				{
					this.frameLayout.SetViewport(this.currentFrame.GetImage());
					this.frameLayout.SetCorners(this.currentFrame.GetCellBounds(this.frameIndex));
					this.frameLayout.SetBox(this.currentFrame.GetCellRegion(this.frameIndex));
					this.frameLayout.SetBlendMode(Color2.White);
					this.frameLayout.SetStartCorner(this.position - this.currentFrame.GetAnchor());
					// A frame rate of 0 means a still frame, so the timer is stopped, not restarted.
					if (!this.currentFrame.GetSpacing().Equals(0f))
					{
						this.frameTimer.Restart();
						this.frameTimer.SetLoop(true);
						// The duration is the cell count divided by the spacing: a 4x2 sheet (8
						// cells) with spacing 16 loops every 0.5 time units.
						this.frameTimer.SetDuration((float)(this.currentFrame.GetColumns() * this.currentFrame.GetRows()) / this.currentFrame.GetSpacing());
					}
					else
					{
						this.frameTimer.Stop();
					}
				}
			}
		}

		protected void OnTimerTick(Fader timer)
		{
			// Single-cell clips never change cell, so ticks are ignored for them.
			if (this.currentFrame != null && this.currentFrame.GetColumns() * this.currentFrame.GetRows() > 1)
			{
				// The 0.9999 factor keeps the index below the cell count: with 8 cells, progress
				// 1.0 gives 7.9992, which truncates to 7 rather than the out-of-range 8.
				uint frame = (uint)((float)(this.currentFrame.GetRows() * this.currentFrame.GetColumns()) * timer.GetProgress() * 0.9999f);
				if (frame != this.frameIndex)
				{
					this.frameIndex = frame;
					this.frameLayout.SetBox(this.currentFrame.GetCellRegion(this.frameIndex));
				}
			}
		}

		public void OnPositionChanged(Point value)
		{
			this.position = value;
			if (this.currentFrame != null)
			{
				this.frameLayout.SetStartCorner(this.position - this.currentFrame.GetAnchor());
			}
		}

		protected bool LoadKey(string key)
		{
			// currentKey is updated before loading, so repeating a key is skipped and reported as
			// success even when its previous load failed.
			if (key == this.currentKey)
			{
				return true;
			}
			this.currentKey = key;
			CursorAsset asset = Resources.ResourceManager.Instance.LoadMesh(this.currentKey);
			if (asset == null)
			{
				// After a failed load the set, frame and layout are cleared, so Draw shows
				// nothing.
				this.animationSet = null;
				this.currentFrame = null;
				this.frameLayout.Reset();
				return false;
			}
			this.frameIndex = 0u;
			this.animationSet = asset;
			this.currentFrame = this.animationSet.GetChild((int)this.state);
			this.isDirty = true;
			return true;
		}

		public void PushName(string name)
		{
			if (string.IsNullOrEmpty(this.forcedName))
			{
				this.LoadKey(name);
			}
			// The name is pushed even while a forced name is active, so it takes effect once the
			// forced name is cleared.
			this.nameStack.Push(name);
		}

		public void PopName()
		{
			if (this.nameStack.Count != 0)
			{
				this.nameStack.Pop();
			}
			if (string.IsNullOrEmpty(this.forcedName))
			{
				// After the last name is popped, PeekName returns the empty string, and that is
				// passed to LoadKey as the key.
				this.LoadKey(this.PeekName());
			}
		}

		public void SetForcedName(string name)
		{
			this.forcedName = name;
			if (!string.IsNullOrEmpty(name))
			{
				this.LoadKey(this.forcedName);
				return;
			}
			// Clearing the forced name (null or empty) falls back to the top of the name stack.
			this.LoadKey(this.PeekName());
		}

		static AnimationPlayer()
		{
			AnimationPlayer.Instance = new AnimationPlayer();
		}
	}
}
