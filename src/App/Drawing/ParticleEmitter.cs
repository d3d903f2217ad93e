/*
 * Spawns pooled particles from its world position on a timer, and keeps the live ones in a list
 * that it updates and draws. Playback keys drive the timer. A Start key sets isEmitting and plays
 * Timer for Rate × EmitCount. Timer.Started emits a burst of EmitCount particles, and
 * Timer.Stopped emits enough particles to cover any overshoot and then replays. Each particle gets
 * a position and direction from ComputeEmission, which subclasses override, plus values drawn from
 * the min/max pairs. HandleParticleEvent adds spawned particles to the list and releases expired
 * ones to the pool.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Components;
using Geometry;
using Serialization;
using db;
using Effects2;
using Data2;
using Resources;
using ResourceManager = Resources.ResourceManager;
using Animation;
using Core2;
using Pools;

namespace App.Drawing
{
	public class ParticleEmitter : SchematicElement, IEmitterHost
	{
		public const string TypeKey = "emitter";

		/// <summary>
		/// The min/max pairs are range arguments to RandomUtil.NextFloatSpread. MinRadius and
		/// MaxRadius feed the direction jitter, not the spawn distance.
		/// </summary>
		protected float MinRadius;
		protected float MaxRadius;
		/// <summary>
		/// Base heading in radians. It is used negated when the direction is built.
		/// </summary>
		protected float AngleSpread;
		protected uint EmitCount;
		/// <summary>
		/// Per-particle period. Timer runs for Rate × EmitCount, so 0.1 with 5 particles gives 0.5.
		/// </summary>
		protected float Rate;
		/// <summary>
		/// Start and Stop keys set and clear this flag. OnPeriodic replays the timer only while it
		/// is true.
		/// </summary>
		protected bool isEmitting;
		protected float MinLife;
		protected float MaxLife;
		protected float MinScale;
		protected float MaxScale;
		protected float MinSpin;
		protected float MaxSpin;
		protected float MinAlpha;
		protected float MaxAlpha;
		protected float Gravity;
		protected bool InheritVelocity;
		protected Vector22 Origin2;

		protected LinkedList<Projectile> particles = new LinkedList<Projectile>();
		protected Fader Timer = new Fader();
		protected Texture2 Texture;
		protected string TextureName = string.Empty;
		/// <summary>
		/// Animation track handed to every particle. Expose adds it as a child before the base
		/// setup runs.
		/// </summary>
		protected AnimationTrack Properties = new TypedAnimationTrack<ColorTint>(StringTable.pae(34722));

		private static readonly AttributeNameTable attributeNames;

		public ParticleEmitter()
		{
		}

		[SpecialName]
		public float GetMinRadius()
		{
			return MinRadius;
		}

		[SpecialName]
		public void SetMinRadius(float a)
		{
			MinRadius = a;
		}

		[SpecialName]
		public float GetMaxRadius()
		{
			return MaxRadius;
		}

		[SpecialName]
		public void SetMaxRadius(float a)
		{
			MaxRadius = a;
		}

		[SpecialName]
		public float GetAngleSpread()
		{
			return AngleSpread;
		}

		[SpecialName]
		public void SetAngleSpread(float a)
		{
			AngleSpread = a;
		}

		[SpecialName]
		public string GetTextureName()
		{
			return TextureName;
		}

		[SpecialName]
		public void SetTextureName(string a)
		{
			if (TextureName != a)
			{
				TextureName = a;
				// Only marks 256; the actual load happens later in ApplyTexture.
				MarkDirty(256u);
			}
		}

		[SpecialName]
		public Texture2 GetTexture()
		{
			return Texture;
		}

		[SpecialName]
		public void SetTexture(Texture2 a)
		{
			Texture = a;
		}

		[SpecialName]
		public uint GetEmitCount()
		{
			return EmitCount;
		}

		[SpecialName]
		public void SetEmitCount(uint a)
		{
			EmitCount = a;
		}

		[SpecialName]
		public AnimationTrack GetProperties()
		{
			return Properties;
		}

		[SpecialName]
		public void SetProperties(AnimationTrack a)
		{
			Properties.Copy(a);
		}

		[SpecialName]
		public bool GetInheritVelocity()
		{
			return InheritVelocity;
		}

		[SpecialName]
		public void SetInheritVelocity(bool a)
		{
			InheritVelocity = a;
		}

		[SpecialName]
		public Vector22 GetOrigin2()
		{
			return Origin2;
		}

		[SpecialName]
		public void SetOrigin2(Vector22 a)
		{
			Origin2 = a;
		}

		[SpecialName]
		public Color2 GetTint2()
		{
			return WorldTint;
		}

		public override string GetTypeName()
		{
			return StringTable.pae(34746);
		}

		public override void Dispose()
		{
			base.Dispose();
			Texture = null;
			Timer.Dispose();
		}

		public override void Expose()
		{
			// The Timer events are hooked here, so no burst or periodic emission happens before
			// Expose. The defaults below are the values IsDefaultAttribute checks for the four
			// serialized attributes.
			Add(Properties);
			base.Expose();
			Timer.Expose();
			Timer.Started += this.OnBurst;
			Timer.Stopped += this.OnPeriodic;
			SetMinRadius(0f);
			SetMaxRadius(0f);
			SetAngleSpread(0f);
			SetTextureName(string.Empty);
			SetEmitCount(1u);
			SetInheritVelocity(false);
			SetOrigin2(Vector22.Zero);
			Rate = 0.1f;
			isEmitting = false;
			MinLife = 0f;
			MaxLife = 0f;
			MinScale = 0f;
			MaxScale = 0f;
			MinSpin = 0f;
			MaxSpin = 0f;
			MinAlpha = 1f;
			MaxAlpha = 0f;
			Gravity = 0f;
		}

		public override ICopyable Copy(ICopyable a)
		{
			ParticleEmitter other = a as ParticleEmitter;
			// isEmitting, the particle list and Texture are not copied. ApplyTexture reloads
			// Texture from the copied name.
			if (other != null)
			{
				MinRadius = other.MinRadius;
				MaxRadius = other.MaxRadius;
				SetAngleSpread(other.AngleSpread);
				SetTextureName(other.TextureName);
				SetEmitCount(other.EmitCount);
				SetInheritVelocity(other.InheritVelocity);
				SetOrigin2(other.Origin2);
				Rate = other.Rate;
				MinLife = other.MinLife;
				MaxLife = other.MaxLife;
				MinScale = other.MinScale;
				MaxScale = other.MaxScale;
				MinSpin = other.MinSpin;
				MaxSpin = other.MaxSpin;
				MinAlpha = other.MinAlpha;
				MaxAlpha = other.MaxAlpha;
				Gravity = other.Gravity;
			}
			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			return new ParticleEmitter().Copy(this);
		}

		public override AnimationTrack CreateState()
		{
			return new TypedAnimationTrack<TweenTransform>();
		}

		/// <summary>
		/// Keyframe fields serve as parameter slots. WriteState must mirror this mapping exactly,
		/// or values move between parameters on a round trip.
		/// </summary>
		public override void ApplyState(Keyframe a)
		{
			base.ApplyState(a);
			TweenTransform transform = a as TweenTransform;
			if (transform != null)
			{
				SetMinRadius(transform.GetLeft());
				SetMaxRadius(transform.GetTop());
				AngleSpread = transform.GetRight();
				Rate = transform.GetZoom();
				MinLife = transform.GetRotation();
				MaxLife = transform.GetSkew();
				MinScale = transform.GetBottom();
				MaxScale = transform.GetFront();
				MinSpin = transform.GetBack();
				MaxSpin = transform.GetTilt();
				MinAlpha = transform.GetOpacity();
				MaxAlpha = transform.GetPan();
				Gravity = transform.GetScale();
			}
		}

		public override void WriteState(Keyframe a)
		{
			base.WriteState(a);
			TweenTransform transform = a as TweenTransform;
			if (transform != null)
			{
				transform.SetLeft(MinRadius);
				transform.SetTop(MaxRadius);
				transform.SetRight(AngleSpread);
				transform.SetZoom(Rate);
				transform.SetRotation(MinLife);
				transform.SetSkew(MaxLife);
				transform.SetBottom(MinScale);
				transform.SetFront(MaxScale);
				transform.SetBack(MinSpin);
				transform.SetTilt(MaxSpin);
				transform.SetOpacity(MinAlpha);
				transform.SetPan(MaxAlpha);
				transform.SetScale(Gravity);
			}
		}

		protected override void OnUpdate(float a)
		{
			base.OnUpdate(a);
			Timer.Update(a);
			// Next is read before Advance, so the walk survives the current node being removed
			// during the call.
			LinkedListNode<Projectile> linkedListNode = particles.First;
			while (linkedListNode != null)
			{
				Projectile value = linkedListNode.Value;
				linkedListNode = linkedListNode.Next;
				value.Advance(a);
			}
		}

		protected override void OnDraw(ShapeRenderer a)
		{
			// With no texture, or a texture without an image, nothing is drawn, although particles
			// still update.
			if (Texture == null || !Texture.HasImage())
			{
				return;
			}
			a.SetFill(Layer);
			a.SetStroke(DrawMode.Normal);
			for (LinkedListNode<Projectile> linkedListNode = particles.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				linkedListNode.Value.Render(a);
			}
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			ApplyTexture();
		}

		protected override void OnHostFinished(SequencePlayer a)
		{
			base.OnHostFinished(a);
			// Acts only while the player is playing and its current key is a TweenTransform.
			if (!a.IsPlay)
			{
				return;
			}
			TweenTransform transform = a.CurrentKey() as TweenTransform;
			if (transform == null)
			{
				return;
			}
			switch (transform.GetAnchor())
			{
			case BlendMode.Start:
				isEmitting = true;
				if (!Timer.GetIsPlaying())
				{
					// Starting the timer is deferred through the scheduler when one exists;
					// otherwise it starts at once.
					ActionScheduler scheduler = ActionScheduler.Instance;
					if (scheduler != null)
					{
						scheduler.Schedule(new Action(this.StartTimer));
						return;
					}
					StartTimer();
				}
				break;
			case BlendMode.Stop:
				isEmitting = false;
				Timer.Stop();
				break;
			}
		}

		protected override void OnHostStopped(SequencePlayer a)
		{
			base.OnHostStopped(a);
			Timer.Stop();
		}

		protected override void OnHostPaused(SequencePlayer a)
		{
			base.OnHostPaused(a);
			Timer.Pause();
		}

		protected override void OnHostResumed(SequencePlayer a)
		{
			base.OnHostResumed(a);
			Timer.Continue();
		}

		public virtual bool ComputeEmission(ref Vector22 a, ref Vector22 b)
		{
			// Default emission: the world position of the local origin, with the direction from
			// ComputeVelocity.
			ComputeOrigin(ref a);
			ComputeVelocity(ref b);
			return true;
		}

		protected virtual void ComputeOrigin(ref Vector22 a)
		{
			a = (Matrix2)WorldMatrix * Vector22.Zero;
		}

		protected virtual void ComputeVelocity(ref Vector22 a)
		{
			// The angle is drawn around AngleSpread, using half of a MinRadius/MaxRadius draw as
			// the spread argument. The unit vector for -angle is moved into world space, has
			// GetWorldFacing() subtracted and is normalized.
			float num = RandomUtil.NextFloatSpread(MinRadius, MaxRadius);
			float angle = RandomUtil.NextFloatSpread(AngleSpread, num * 0.5f);
			Vector22 b = new Vector22(MathUtil.Cos(-angle), MathUtil.Sin(-angle));
			a = Vector22.Normalized((Matrix2)WorldMatrix * b - GetWorldFacing());
		}

		public override int GetAttributeIndex(string a)
		{
			// Table names map to 9..12 after the base's 9 attributes. The extra alias maps to 11,
			// the third table entry.
			int num = attributeNames.IndexOf(a);
			if (num >= 0)
			{
				return num + 9;
			}
			if (a == StringTable.pae(34764))
			{
				return 11;
			}
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a)
		{
			if (a >= 9 && a < 13)
			{
				return attributeNames.GetName(a - 9);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 13;
		}

		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch ((EmitterAttribute)a)
			{
			case EmitterAttribute.Texture:
				SetTextureName(ReaderExtensions.ReadString(b));
				return true;
			case EmitterAttribute.Count:
				SetEmitCount(ReaderExtensions.ReadUInt32(b));
				return true;
			case EmitterAttribute.InheritVelocity:
				SetInheritVelocity(ReaderExtensions.ReadBool(b));
				return true;
			case EmitterAttribute.Origin:
				SetOrigin2(Vector22.Read(b));
				return true;
			default:
				return base.SetAttribute(a, b);
			}
		}

		public override bool GetAttribute(int a, AttributeWriter b)
		{
			switch ((EmitterAttribute)a)
			{
			case EmitterAttribute.Texture:
				b.Write(TextureName);
				return true;
			case EmitterAttribute.Count:
				b.Write(EmitCount);
				return true;
			case EmitterAttribute.InheritVelocity:
				b.Write(InheritVelocity);
				return true;
			case EmitterAttribute.Origin:
				Vector22.Write(b, Origin2);
				return true;
			default:
				return base.GetAttribute(a, b);
			}
		}

		public override bool IsDefaultAttribute(int a)
		{
			switch ((EmitterAttribute)a)
			{
			case EmitterAttribute.Texture:
				return TextureName == string.Empty;
			case EmitterAttribute.Count:
				return EmitCount == 1u;
			case EmitterAttribute.InheritVelocity:
				return !InheritVelocity;
			case EmitterAttribute.Origin:
				return Origin2 == Vector22.Zero;
			default:
				return base.IsDefaultAttribute(a);
			}
		}

		protected override void OnResourceRename(ResourceKind kind, string newName, string oldName)
		{
			base.OnResourceRename(kind, newName, oldName);
			if (kind != ResourceKind.Image)
			{
				return;
			}
			if (TextureName != oldName)
			{
				return;
			}
			SetTextureName(newName);
		}

		/// <summary>
		/// Runs when Timer starts and emits EmitCount particles at once, or none when the count is
		/// 0.
		/// </summary>
		protected void OnBurst(Fader a)
		{
			uint num = 0u;
			while (num < EmitCount)
			{
				EmitParticle();
				num += 1u;
			}
		}

		protected void OnPeriodic(Fader a)
		{
			// The cycle ends here: when the director is not playing or the emitter is not
			// emitting, the timer is not replayed.
			if (Director.IsPlay && isEmitting)
			{
				// Catches up on the time the timer ran past its end. Example: duration 0.1 and
				// overflow 0.25 give 2 particles and a leftover of 0.05, and the timer replays
				// from that leftover.
				int num = (int)(a.GetOverflow() / a.GetDuration());
				for (int i = 0; i < num; i++)
				{
					EmitParticle();
				}
				float d = a.GetOverflow() - a.GetDuration() * (float)num;
				a.PlayFrom(Rate * EmitCount, d);
			}
		}

		void IEmitterHost.HandleParticleEvent(Projectile a, EmitterEvent b)
		{
			switch (b)
			{
			case EmitterEvent.Spawned:
				// Spawned particles join the end of the list, so draw order follows spawn order.
				// Expired ones leave the list and go back to NodePool.
				particles.AddLast(a);
				break;
			case EmitterEvent.Expired:
				particles.Remove(a);
				NodePool.Instance.Release(a);
				break;
			}
		}

		protected void ApplyTexture()
		{
			// 258 = 256 + 2, so a name change or bit 2 triggers a reload. Without a
			// ResourceManager the current texture stays.
			if (!IsDirty(258u))
			{
				return;
			}
			ResourceManager manager = ResourceManager.Instance;
			if (manager != null)
			{
				SetTexture(manager.LoadImage(TextureName));
			}
		}

		protected bool EmitParticle()
		{
			Vector22 a = (Vector22)Point.Zero;
			Vector22 b = Vector22.Zero;
			// A subclass that returns false cancels the spawn before any pooled particle is taken.
			if (!ComputeEmission(ref a, ref b))
			{
				return false;
			}
			float num = 0f;
			if (InheritVelocity)
			{
				// With InheritVelocity, the angle of the direction is added to Gravity as the base
				// spin.
				num = Vector22.Angle(b);
			}
			// Each pooled particle is linked back to this emitter and filled with fresh values.
			// Reset comes last, after every value is set.
			Projectile particle = NodePool.Instance.Acquire();
			particle.Emitter = this;
			particle.SetBaseOrientation(a);
			particle.SetDrag(RandomUtil.NextFloatSpread(MinLife, MaxLife));
			particle.SetSpinRate(b);
			particle.SetWeight(RandomUtil.NextFloatSpread(MinScale, MaxScale));
			particle.SetBaseSpin(Gravity + (InheritVelocity ? num : 0f));
			particle.SetGravity(RandomUtil.NextFloatSpread(MinSpin, MaxSpin));
			particle.SetBaseScale(RandomUtil.NextFloatSpread(MinAlpha, MaxAlpha));
			particle.SetTrack(Texture);
			particle.SetClip(Properties);
			particle.Reset();
			return true;
		}

		private void StartTimer()
		{
			Timer.Play(Rate * EmitCount);
		}

		static ParticleEmitter()
		{
			attributeNames = new AttributeNameTable(new string[]
			{
				StringTable.pae(34790),
				StringTable.pae(34808),
				StringTable.pae(34826),
				StringTable.pae(34850)
			});
		}
	}
}
