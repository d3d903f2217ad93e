namespace Core2
{
	/// <summary>
	/// Base for indexed payload holders. The public Get and Set members forward to the abstract
	/// Read and Write members. IsValid means the payload is non-null unless a subclass overrides
	/// it.
	/// </summary>
	public abstract class Element
	{
		protected Holder owner;
		public abstract int ReadFirstIndex();
		public abstract int ReadLastIndex();
		public abstract object ReadPayload();
		public abstract void WritePayload(object value);
		public abstract void Dispose();
		public virtual bool IsValid
		{
			get
			{
				return ReadPayload() != null;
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
			return ReadFirstIndex();
		}
		public int GetLastIndex()
		{
			return ReadLastIndex();
		}
		public object GetPayload()
		{
			return ReadPayload();
		}
		public void SetPayload(object value)
		{
			WritePayload(value);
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
		public virtual bool CanStart()
		{
			return false;
		}
		public virtual bool ShouldStopOnDispose()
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
		public virtual float GetDuration()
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
			if (ShouldStopOnDispose())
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
		/// When an active clip is no longer playing, OnStop fires once. OnStop clears isActive, so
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
				OnStop();
			}
		}
		protected virtual bool OnStart(bool value)
		{
			isActive = true;
			if (handler != null)
			{
				handler(this, ClipEvent.Started);
			}
			return true;
		}
		protected virtual bool OnStop()
		{
			isActive = false;
			if (handler != null)
			{
				handler(this, ClipEvent.Stopped);
			}
			return true;
		}
		protected virtual bool OnPause()
		{
			if (handler != null)
			{
				handler(this, ClipEvent.Paused);
			}
			return true;
		}
		protected virtual bool OnResume()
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
		/// false to OnStart.
		/// </summary>
		public bool Start()
		{
			if (!IsValid || IsPlaying())
			{
				return false;
			}
			return OnStart(false);
		}
		public bool Start(bool value)
		{
			if (!IsValid || IsPlaying())
			{
				return false;
			}
			return OnStart(value);
		}
		public bool Stop()
		{
			if (!IsPlaying())
			{
				return false;
			}
			return OnStop();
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
			return OnPause();
		}
		public bool Resume()
		{
			if (!IsPaused())
			{
				return false;
			}
			return OnResume();
		}
	}
	
}
