/*
 * Spawns pooled Projectile particles, keeps the live ones in ActiveParticles, and advances and
 * draws them each frame. Timeline playback drives emission. A keyframe whose blend mode is Start
 * activates the node and schedules EmitTimer, and a Stop key halts the timer. The timer's Started
 * event fires one burst of EmitCount particles, and its Stopped event spawns the particles owed
 * for the elapsed time and restarts the timer. HandleParticleEvent tracks particles as they spawn
 * and expire, returns expired ones to NodePool, and raises Finished once the timeline has stopped
 * and none remain.
 */
using System.Collections.Generic;
using Animation;
using Components;
using Core2;
using Data2;
using Geometry;
using Pools;
using Resources;
using Serialization;

namespace Effects2
{
	/// <summary>
	/// Indices continue from SceneNodeAttribute.Count, so ResourceName is 4, BlendMode 5, EmitCount
	/// 6, UseDirectionForce 7, EmitOffset 8 and Count 9. The order must match the names in
	/// EmitterAttributeNames.
	/// </summary>
	public enum EmitterAttribute
	{
		ResourceName = SceneNodeAttribute.Count,

		BlendMode,

		EmitCount,

		UseDirectionForce,

		EmitOffset,

		Count
	}

	public class ParticleEmitter : SceneNode, IEmitterHost
	{
		public const string EmitterName = "emitter";

		/// <summary>
		/// The Min/Max pairs are ranges handed to RandomUtil.NextFloatSpread when a particle is
		/// spawned or its direction is picked. They move through Trajectory keyframes in ReadState
		/// and WriteState, not through the attribute methods.
		/// </summary>
		protected float RotationMin;

		protected float RotationMax;

		protected float SpreadMin;

		/// <summary>
		/// Particles per burst, and also the factor applied to EmitInterval to give the timer
		/// period: 0.1 × 3 gives 0.3.
		/// </summary>
		protected uint EmitCount;

		protected BlendState BlendMode;

		protected float EmitInterval;

		/// <summary>
		/// Set by a Start key and cleared by a Stop key; EmitOverTime only spawns and restarts the
		/// timer while it is true.
		/// </summary>
		protected bool IsActive;

		protected float SpeedMin;

		protected float SpeedMax;

		protected float SizeMin;

		protected float SizeMax;

		protected float SpinMin;

		protected float SpinMax;

		protected float OpacityMin;

		protected float OpacityMax;

		protected float Gravity;

		protected bool UseDirectionForce;

		protected Vector22 EmitOffset;

		/// <summary>
		/// Live particles owned by this emitter; each one goes back to NodePool when it expires or
		/// when the emitter is disposed.
		/// </summary>
		protected LinkedList<Projectile> ActiveParticles = new LinkedList<Projectile>();

		/// <summary>
		/// Created by its initializer so that it already exists when the base constructor calls
		/// Expose, which subscribes EmitBurst and EmitOverTime to it.
		/// </summary>
		protected Fader EmitTimer = new Fader();

		protected Texture2 Material;

		protected string ResourceName;

		// The particle track is created once, before the base constructor's Expose adds it. SetParticleSlots
		// copies into it and never replaces it.
		protected AnimationTrack ParticleSlots = new TypedAnimationTrack<ColorTint>(db.StringTable.Get(32600));

		/// <summary>
		/// Receives Started when the timeline plays, and Finished once the timeline is stopped and
		/// no particles are left.
		/// </summary>
		protected NotifyHandler StateChangedHandler;

		/// <summary>
		/// Explicit interface member returning the tint that RefreshTransform has already combined
		/// with the parent chain.
		/// </summary>
		Color2 IEmitterHost.GetWorldTint()
		{
			return WorldTint;
		}

		public float GetRotationMin()
		{
			return RotationMin;
		}

		public void SetRotationMin(float value)
		{
			RotationMin = value;
		}

		public float GetRotationMax()
		{
			return RotationMax;
		}

		public void SetRotationMax(float value)
		{
			RotationMax = value;
		}

		public float GetSpreadMin()
		{
			return SpreadMin;
		}

		public void SetSpreadMin(float value)
		{
			SpreadMin = value;
		}

		public string GetResourceName()
		{
			return ResourceName;
		}

		/// <summary>
		/// Reloads the image only when the name actually changes, then marks dirty bit 64. Setting
		/// the same name again does nothing, which is why ApplyResourceName blanks the name first
		/// to force a reload.
		/// </summary>
		public void SetResourceName(string name)
		{
			if (ResourceName != name)
			{
				ResourceName = name;

				Material = Resources.ResourceManager.Instance.LoadImage(ResourceName);

				MarkDirty(64u);
			}
		}

		public Texture2 GetMaterial()
		{
			return Material;
		}

		/// <summary>
		/// Assigns a texture directly without touching ResourceName, so the two can differ until a
		/// name is set again.
		/// </summary>
		public void SetMaterial(Texture2 material)
		{
			if (Material != material)
			{
				Material = material;

				MarkDirty(64u);
			}
		}

		public uint GetEmitCount()
		{
			return EmitCount;
		}

		public void SetEmitCount(uint count)
		{
			EmitCount = count;
		}

		public AnimationTrack GetParticleSlots()
		{
			return ParticleSlots;
		}

		public void SetParticleSlots(AnimationTrack track)
		{
			ParticleSlots.Copy(track);
		}

		public bool GetUseDirectionForce()
		{
			return UseDirectionForce;
		}

		public void SetUseDirectionForce(bool value)
		{
			UseDirectionForce = value;
		}

		public BlendState GetBlendMode()
		{
			return BlendMode;
		}

		public void SetBlendMode(BlendState mode)
		{
			BlendMode = mode;
		}

		public Vector22 GetEmitOffset()
		{
			return EmitOffset;
		}

		public void SetEmitOffset(Vector22 offset)
		{
			EmitOffset = offset;
		}

		public NotifyHandler GetStateChangedHandler()
		{
			return StateChangedHandler;
		}

		public void SetStateChangedHandler(NotifyHandler handler)
		{
			StateChangedHandler = handler;
		}

		public override string GetTypeName()
		{
			return db.StringTable.Get(32624);
		}

		/// <summary>
		/// Base cleanup runs first. Live particles are pooled objects, so each is handed back to
		/// NodePool before the list is emptied, and the timer is disposed last.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			Material = null;

			StateChangedHandler = null;

			foreach (Projectile particle in ActiveParticles)
			{
				NodePool.Instance.Release(particle);
			}

			ActiveParticles.Clear();

			EmitTimer.Dispose();
		}

		/// <summary>
		/// By the time this body runs, the base constructor has already called Expose, so these
		/// lines repeat defaults Expose set. ResourceName is written directly here, so no image is
		/// loaded.
		/// </summary>
		public ParticleEmitter()
		{
			BlendMode = BlendState.Normal;

			EmitOffset = Vector22.Zero;

			ResourceName = string.Empty;
		}

		/// <summary>
		/// ParticleSlots is added before base.Expose adds Slots. The defaults below must agree with
		/// IsDefaultAttribute: an empty name, Normal blend, one particle, no direction force and a
		/// zero offset. OpacityMin starts at 1 and OpacityMax at 0.
		/// </summary>
		public override void Expose()
		{
			Add(ParticleSlots);

			base.Expose();

			ParticleSlots.Expose();

			EmitTimer.Expose();

			// Started triggers a burst of EmitCount particles; Stopped runs EmitOverTime, which
			// restarts the timer itself and so gives repeated emission.
			EmitTimer.Started += EmitBurst;
			EmitTimer.Stopped += EmitOverTime;

			SetRotationMin(0.0f);

			SetRotationMax(0.0f);

			SetSpreadMin(0.0f);

			SetResourceName(string.Empty);

			SetBlendMode(BlendState.Normal);

			SetEmitCount(1u);

			SetUseDirectionForce(false);

			SetEmitOffset(Vector22.Zero);

			EmitInterval = 0.1f;

			IsActive = false;

			SpeedMin = 0.0f;

			SpeedMax = 0.0f;

			SizeMin = 0.0f;

			SizeMax = 0.0f;

			SpinMin = 0.0f;

			SpinMax = 0.0f;

			OpacityMin = 1.0f;

			OpacityMax = 0.0f;

			Gravity = 0.0f;
		}

		/// <summary>
		/// Emitter settings go through the setters, so a different ResourceName reloads its image.
		/// The base copy then copies node properties and rewinds.
		/// </summary>
		public override ICopyable Copy(ICopyable source)
		{
			var other = source as ParticleEmitter;

			if (other != null)
			{
				SetRotationMin(other.RotationMin);

				SetRotationMax(other.RotationMax);

				SetSpreadMin(other.SpreadMin);

				SetResourceName(other.ResourceName);

				SetBlendMode(other.BlendMode);

				SetUseDirectionForce(other.UseDirectionForce);

				SetEmitOffset(other.EmitOffset);

				SetEmitCount(other.EmitCount);

				EmitInterval = other.EmitInterval;

				SpeedMin = other.SpeedMin;

				SpeedMax = other.SpeedMax;

				SizeMin = other.SizeMin;

				SizeMax = other.SizeMax;

				SpinMin = other.SpinMin;

				SpinMax = other.SpinMax;

				OpacityMin = other.OpacityMin;

				OpacityMax = other.OpacityMax;

				Gravity = other.Gravity;
			}

			return base.Copy(source);
		}

		public override ICopyable Clone()
		{
			return new ParticleEmitter().Copy(this);
		}

		/// <summary>
		/// Called from the base constructor, so this node's keyframe track holds Trajectory keys,
		/// which ReadState, WriteState and OnFinished rely on.
		/// </summary>
		public override AnimationTrack CreateSlotContainer()
		{
			return new TypedAnimationTrack<Trajectory>();
		}

		/// <summary>
		/// Base placement values are applied first. Then, for a Trajectory key, each emitter field
		/// is read from the key property it is paired with; WriteState uses the same pairing in
		/// reverse, so a change to one side needs the matching change on the other.
		/// </summary>
		public override void ReadState(Keyframe key)
		{
			base.ReadState(key);

			var trajectory = key as Trajectory;

			if (trajectory != null)
			{
				RotationMin = trajectory.GetOpacity();

				RotationMax = trajectory.GetBrightness();

				SpreadMin = trajectory.GetContrast();

				EmitInterval = trajectory.GetRate();

				SpeedMin = trajectory.GetOffset2();

				SpeedMax = trajectory.GetSpread();

				SizeMin = trajectory.GetHue();

				SizeMax = trajectory.GetSaturation();

				SpinMin = trajectory.GetLightness();

				SpinMax = trajectory.GetTint();

				OpacityMin = trajectory.GetScale();

				OpacityMax = trajectory.GetSkew();

				Gravity = trajectory.GetTwist();
			}
		}

		public override void WriteState(Keyframe key)
		{
			base.WriteState(key);

			var trajectory = key as Trajectory;

			if (trajectory != null)
			{
				trajectory.SetOpacity(RotationMin);

				trajectory.SetBrightness(RotationMax);

				trajectory.SetContrast(SpreadMin);

				trajectory.SetRate(EmitInterval);

				trajectory.SetOffset(SpeedMin);

				trajectory.SetSpread(SpeedMax);

				trajectory.SetHue(SizeMin);

				trajectory.SetSaturation(SizeMax);

				trajectory.SetLightness(SpinMin);

				trajectory.SetTint(SpinMax);

				trajectory.SetScale(OpacityMin);

				trajectory.SetSkew(OpacityMax);

				trajectory.SetTwist(Gravity);
			}
		}

		/// <summary>
		/// The emission timer is ticked first, then every particle, then the timeline through
		/// base.OnUpdate.
		/// </summary>
		protected override void OnUpdate(float deltaTime)
		{
			EmitTimer.Update(deltaTime);

			var node = ActiveParticles.First;

			while (node != null)
			{
				var particle = node.Value;

				// Next is taken before Advance so the walk can go on even if this particle is
				// removed from the list during its own Advance.
				node = node.Next;

				particle.Advance(deltaTime);
			}

			base.OnUpdate(deltaTime);
		}

		/// <summary>
		/// Nothing is drawn while there is no material. Fill and stroke are set once for all
		/// particles, which then render in list order.
		/// </summary>
		protected override void OnDraw(ShapeRenderer renderer)
		{
			if (Material != null)
			{
				renderer.SetFill(BlendMode);

				renderer.SetStroke(DrawMode.None);

				for (LinkedListNode<Projectile> node = ActiveParticles.First; node != null; node = node.Next)
				{
					node.Value.Render(renderer);
				}
			}
		}

		/// <summary>
		/// After the base has refreshed transform, tint and visibility, the image is reloaded if
		/// dirty bit 2 is set.
		/// </summary>
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();

			ApplyResourceName();
		}

		protected override void OnPlayed(SequencePlayer player)
		{
			base.OnPlayed(player);

			if (StateChangedHandler != null)
			{
				StateChangedHandler(this, NotifyKind.Started);
			}
		}

		/// <summary>
		/// Acts only while the player is playing, and casts the current key to Trajectory, so the
		/// track must hold Trajectory keys. A Start key activates emission and schedules a first
		/// timer run of EmitInterval × EmitCount (0.1 × 1 = 0.1 with the defaults). A Stop key
		/// deactivates emission and stops the timer, while live particles keep being updated.
		/// </summary>
		protected override void OnFinished(SequencePlayer player)
		{
			base.OnFinished(player);

			if (player.IsPlay)
			{
				var keyframe = (Trajectory)player.CurrentKey();

				switch (keyframe.GetBlendMode())
				{
					case global::Effects2.BlendMode.Start:
						{
							IsActive = true;

							if (!EmitTimer.GetIsPlaying())
							{
								// The timer is started through ActionScheduler rather than here,
								// and only when it is not already playing, so repeated Start keys
								// do not restart a running period.
								ActionScheduler.Instance.Schedule(() => EmitTimer.Play(EmitInterval * EmitCount));
							}

							break;
						}

					case global::Effects2.BlendMode.Stop:
						{
							IsActive = false;

							EmitTimer.Stop();

							break;
						}

					default:
						{
							break;
						}
				}
			}
		}

		/// <summary>
		/// Finished is raised here only when no particles are alive; otherwise HandleParticleEvent
		/// raises it when the last one expires.
		/// </summary>
		protected override void OnStopped(SequencePlayer player)
		{
			base.OnStopped(player);

			EmitTimer.Stop();

			if (ActiveParticles.Count == 0 && StateChangedHandler != null)
			{
				StateChangedHandler(this, NotifyKind.Finished);
			}
		}

		/// <summary>
		/// Pause and resume keep the emission timer in step with the timeline.
		/// </summary>
		protected override void OnPaused(SequencePlayer player)
		{
			base.OnPaused(player);

			EmitTimer.Pause();
		}

		protected override void OnResumed(SequencePlayer player)
		{
			base.OnResumed(player);

			EmitTimer.Continue();
		}

		/// <summary>
		/// Virtual hook: an override can return false to skip a spawn, and SpawnParticle then takes
		/// nothing from the pool.
		/// </summary>
		public virtual bool ComputeSpawn(ref Vector22 position, ref Vector22 velocity)
		{
			ComputeEmitPosition(ref position);

			ComputeEmitVelocity(ref velocity);

			return true;
		}

		/// <summary>
		/// Emits from the node's world origin, the image of the local origin under WorldMatrix.
		/// </summary>
		protected virtual void ComputeEmitPosition(ref Vector22 position)
		{
			position = WorldMatrix * Vector22.Zero;
		}

		/// <summary>
		/// Picks a value between RotationMin and RotationMax, then an angle from SpreadMin and half
		/// that value, and builds a unit direction at the negated angle.
		/// </summary>
		protected virtual void ComputeEmitVelocity(ref Vector22 velocity)
		{
			var spread = RandomUtil.NextFloatSpread(RotationMin, RotationMax);

			var angle = RandomUtil.NextFloatSpread(SpreadMin, spread * 0.5f);

			var direction = new Vector22(MathUtil.Cos(-angle), MathUtil.Sin(-angle));

			// WorldMatrix applies translation as well, so subtracting the world position leaves
			// only the matrix's rotation and scale before normalizing.
			velocity = Vector22.Normalized(WorldMatrix * direction - GetWorldPosition());
		}

		/// <summary>
		/// Names for attributes 4 to 8, in EmitterAttribute order; a name's position in this table
		/// plus 4 gives its attribute index.
		/// </summary>
		static readonly AttributeNameTable EmitterAttributeNames = new AttributeNameTable(db.StringTable.Get(32642), db.StringTable.Get(32660), db.StringTable.Get(32682), db.StringTable.Get(32700), db.StringTable.Get(32724));

		/// <summary>
		/// For example, the name at table position 2 maps to 2 + 4 = 6, which is EmitCount; names
		/// not in this table fall through to the base node.
		/// </summary>
		public override int GetAttributeIndex(string name)
		{
			int index = EmitterAttributeNames.IndexOf(name);

			if (index >= 0)
			{
				return index + (int)EmitterAttribute.ResourceName;
			}

			return base.GetAttributeIndex(name);
		}

		/// <summary>
		/// Indices 4 to 8 map back to table positions 0 to 4; anything else is passed to the base.
		/// </summary>
		public override string GetAttributeName(int index)
		{
			if (index >= (int)EmitterAttribute.ResourceName && index < (int)EmitterAttribute.Count)
			{
				return EmitterAttributeNames.GetName(index - (int)EmitterAttribute.ResourceName);
			}

			return base.GetAttributeName(index);
		}

		/// <summary>
		/// Counts every index, base ones included, because EmitterAttribute.Count is 9.
		/// </summary>
		public override int GetAttributeCount()
		{
			return (int)EmitterAttribute.Count;
		}

		/// <summary>
		/// Values are read through the setters, so a ResourceName attribute loads its image;
		/// unknown indices go to the base.
		/// </summary>
		public override bool SetAttribute(int index, AttributeReader reader)
		{
			switch ((EmitterAttribute)index)
			{
				case EmitterAttribute.ResourceName:
					{
						SetResourceName(ReaderExtensions.ReadString(reader));

						return true;
					}

				case EmitterAttribute.BlendMode:
					{
						SetBlendMode((BlendState)ReaderExtensions.ReadInt32(reader));

						return true;
					}

				case EmitterAttribute.EmitCount:
					{
						SetEmitCount(ReaderExtensions.ReadUInt32(reader));

						return true;
					}

				case EmitterAttribute.UseDirectionForce:
					{
						SetUseDirectionForce(ReaderExtensions.ReadBool(reader));

						return true;
					}

				case EmitterAttribute.EmitOffset:
					{
						SetEmitOffset(Vector22.Read(reader));

						return true;
					}

				default:
					{
						break;
					}
			}

			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			switch ((EmitterAttribute)index)
			{
				case EmitterAttribute.ResourceName:
					{
						writer.Write(ResourceName);

						return true;
					}

				case EmitterAttribute.BlendMode:
					{
						writer.Write((int)BlendMode);

						return true;
					}

				case EmitterAttribute.EmitCount:
					{
						writer.Write(EmitCount);

						return true;
					}

				case EmitterAttribute.UseDirectionForce:
					{
						writer.Write(UseDirectionForce);

						return true;
					}

				case EmitterAttribute.EmitOffset:
					{
						Vector22.Write(writer, EmitOffset);

						return true;
					}

				default:
					{
						break;
					}
			}

			return base.GetAttribute(index, writer);
		}

		/// <summary>
		/// Reports whether each attribute still holds the value Expose gives it; the two places
		/// must be kept in step.
		/// </summary>
		public override bool IsDefaultAttribute(int index)
		{
			switch ((EmitterAttribute)index)
			{
				case EmitterAttribute.ResourceName:
					{
						return ResourceName == string.Empty;
					}

				case EmitterAttribute.BlendMode:
					{
						return BlendMode == BlendState.Normal;
					}

				case EmitterAttribute.EmitCount:
					{
						return EmitCount == 1u;
					}

				case EmitterAttribute.UseDirectionForce:
					{
						return UseDirectionForce == false;
					}

				case EmitterAttribute.EmitOffset:
					{
						return EmitOffset == Vector22.Zero;
					}

				default:
					{
						break;
					}
			}

			return base.IsDefaultAttribute(index);
		}

		/// <summary>
		/// The rename is forwarded first. The emitter then follows it only for an image resource
		/// whose old name is the one in use, reloading under the new name.
		/// </summary>
		protected override void OnResourceRename(ResourceKind kind, string newName, string oldName)
		{
			RenameResource(kind, newName, oldName);

			if (kind != ResourceKind.Image)
			{
				return;
			}

			if (ResourceName != oldName)
			{
				return;
			}

			SetResourceName(newName);
		}

		/// <summary>
		/// Spawns EmitCount particles at once; a spawn refused by ComputeSpawn is not retried, so
		/// fewer may appear.
		/// </summary>
		protected void EmitBurst(Fader timer)
		{
			for (uint i = 0u; i < EmitCount; ++i)
			{
				SpawnParticle();
			}
		}

		/// <summary>
		/// Spawns one particle per whole period elapsed and carries the leftover time into the next
		/// run. With elapsed 0.35 and duration 0.1, count is 3 and remainder is 0.05: three
		/// particles spawn and the timer restarts 0.05 into a new period. If the timeline is not
		/// playing or IsActive is false, the timer is left stopped.
		/// </summary>
		protected void EmitOverTime(Fader timer)
		{
			if (Timeline.IsPlay && IsActive)
			{
				int count = (int)(timer.GetElapsed() / timer.GetDuration());

				int i;

				for (i = 0; i < count; ++i)
				{
					SpawnParticle();
				}

				// The new period uses the current EmitInterval × EmitCount, so a changed interval
				// or count takes effect from the next period.
				var remainder = timer.GetElapsed() - timer.GetDuration() * count;

				timer.PlayFrom(EmitInterval * EmitCount, remainder);
			}
		}

		/// <summary>
		/// Spawned appends the particle to ActiveParticles. Expired removes it, returns it to the
		/// pool and, if the timeline is stopped and nothing remains, raises Finished. Other kinds
		/// are ignored.
		/// </summary>
		public void HandleParticleEvent(Projectile particle, EmitterEvent kind)
		{
			switch (kind)
			{
				case EmitterEvent.Spawned:
					{
						ActiveParticles.AddLast(particle);

						break;
					}

				case EmitterEvent.Expired:
					{
						ActiveParticles.Remove(particle);

						NodePool.Instance.Release(particle);

						if (!IsPlay && ActiveParticles.Count == 0 && StateChangedHandler != null)
						{
							StateChangedHandler(this, NotifyKind.Finished);
						}

						break;
					}

				default:
					{
						break;
					}
			}
		}

		/// <summary>
		/// When dirty bit 2 is set and a name is present, the name is blanked and set again so that
		/// SetResourceName sees a change and reloads the image; an empty name is left alone.
		/// </summary>
		protected void ApplyResourceName()
		{
			if (IsDirty(0x2u) && !string.IsNullOrEmpty(ResourceName))
			{
				var name = ResourceName;

				ResourceName = string.Empty;

				SetResourceName(name);
			}
		}

		/// <summary>
		/// Returns false without touching the pool when ComputeSpawn refuses. Otherwise a pooled
		/// particle is configured from the emitter's settings and the computed position and
		/// velocity.
		/// </summary>
		protected bool SpawnParticle()
		{
			var position = (Vector22)Point.Zero;

			var velocity = Vector22.Zero;

			if (!ComputeSpawn(ref position, ref velocity))
			{
				return false;
			}

			var particle = NodePool.Instance.Acquire();

			particle.Emitter = this;

			particle.SetPivot(EmitOffset);

			particle.SetBaseOrientation(position);

			particle.SetDrag(RandomUtil.NextFloatSpread(SpeedMin, SpeedMax));

			particle.SetSpinRate(velocity);

			particle.SetWeight(RandomUtil.NextFloatSpread(SizeMin, SizeMax));

			// The base spin is Gravity, plus the velocity's angle when UseDirectionForce is set.
			particle.SetBaseSpin(Gravity + (UseDirectionForce ? Vector22.Angle(velocity) : 0.0f));

			particle.SetGravity(RandomUtil.NextFloatSpread(SpinMin, SpinMax));

			particle.SetBaseScale(RandomUtil.NextFloatSpread(OpacityMin, OpacityMax));

			particle.SetTrack(Material);

			particle.SetClip(ParticleSlots);

			// Reset runs last, after every property of the particle has been set.
			particle.Reset();

			return true;
		}
	}
}
