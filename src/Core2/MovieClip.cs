namespace Core2
{
	/// <summary>
	/// Base for indexed payload holders. The public Get and Set members forward to the abstract
	/// Width, Height, GetHandle and SetHandle. IsValid means the payload is non-null unless a
	/// subclass overrides it.
	/// </summary>
	public abstract class Element
	{
		protected Holder owner;
		public abstract int Width();
		public abstract int Height();
		public abstract object GetHandle();
		public abstract void SetHandle(object value);
		public abstract void Dispose();
		public virtual bool IsValid
		{
			get
			{
				return GetHandle() != null;
			}
		}
		public Holder GetOwner()
		{
			return owner;
		}
		public void SetOwner(Holder value)
		{
			owner = value;
		}
		public int GetFirstIndex()
		{
			return Width();
		}
		public int GetLastIndex()
		{
			return Height();
		}
		public object GetPayload()
		{
			return GetHandle();
		}
		public void SetPayload(object value)
		{
			SetHandle(value);
		}
	}
	public abstract class MovieClip:Element
	{
		protected object userData;
		protected ClipHandler handler;
		protected bool isActive;
		/// <summary>
		/// False here, so Start always refuses and Dispose does nothing until a subclass overrides
		/// IsValid.
		/// </summary>
		public override bool IsValid
		{
			get
			{
				return false;
			}
		}
		public virtual bool IsLooping()
		{
			return false;
		}
		public virtual bool IsActive()
		{
			return false;
		}
		public virtual bool IsPlaying()
		{
			return false;
		}
		public virtual bool IsPaused()
		{
			return false;
		}
		public virtual float Duration()
		{
			return 0f;
		}
		public object GetUserData()
		{
			return userData;
		}
		public void SetUserData(object value)
		{
			userData = value;
		}
		public ClipHandler GetHandler()
		{
			return handler;
		}
		public void SetHandler(ClipHandler value)
		{
			handler = value;
		}
		/// <summary>
		/// The order matters. The clip stops first if asked, then the handler hears Disposed, and
		/// only then does DisposeRaw clear the handler. Clearing earlier would lose the
		/// notification.
		/// </summary>
		public override void Dispose()
		{
			if (!IsValid)
			{
				return;
			}
			if (IsActive())
			{
				Stop();
			}
			if (handler != null)
			{
				handler(this, ClipEvent.Disposed);
			}
			DisposeRaw();
		}
		/// <summary>
		/// When an active clip is no longer playing, StopPlayback fires once. It clears isActive, so
		/// later updates return early.
		/// </summary>
		public virtual void Update(float deltaTime)
		{
			if (!isActive)
			{
				return;
			}
			if (!IsPlaying())
			{
				StopPlayback();
			}
		}
		protected virtual bool StartPlayback(bool value)
		{
			isActive = true;
			if (handler != null)
			{
				handler(this, ClipEvent.Started);
			}
			return true;
		}
		protected virtual bool StopPlayback()
		{
			isActive = false;
			if (handler != null)
			{
				handler(this, ClipEvent.Stopped);
			}
			return true;
		}
		protected virtual bool PausePlayback()
		{
			if (handler != null)
			{
				handler(this, ClipEvent.Paused);
			}
			return true;
		}
		protected virtual bool ResumePlayback()
		{
			if (handler != null)
			{
				handler(this, ClipEvent.Resumed);
			}
			return true;
		}
		protected virtual void DisposeRaw()
		{
			handler = null;
			userData = null;
		}
		/// <summary>
		/// Refuses clips that are invalid or already playing. The parameterless overload passes
		/// false to StartPlayback.
		/// </summary>
		public bool Start()
		{
			if (!IsValid || IsPlaying())
			{
				return false;
			}
			return StartPlayback(false);
		}
		public bool Start(bool value)
		{
			if (!IsValid || IsPlaying())
			{
				return false;
			}
			return StartPlayback(value);
		}
		public bool Stop()
		{
			if (!IsPlaying())
			{
				return false;
			}
			return StopPlayback();
		}
		/// <summary>
		/// Pause and Resume check only IsPaused, not whether the clip is playing.
		/// </summary>
		public bool Pause()
		{
			if (IsPaused())
			{
				return false;
			}
			return PausePlayback();
		}
		public bool Resume()
		{
			if (!IsPaused())
			{
				return false;
			}
			return ResumePlayback();
		}
	}
	
}
