/*
 * Base node of the effect scene tree: holds local transform, tint and visibility, derives world
 * values from its parent, and runs a keyframe timeline. Setters mark dirty bits (4 tint, 8
 * visibility, 16 transform). RefreshTransform, run from OnStateUpdate, rebuilds the world values
 * and marks children with 4, 8 or 32 when a result changes. Timeline events are routed to virtual
 * handlers, and a key change reads the current keyframe into the node through ReadState. Playback
 * and seek methods recurse over the children before pointing the timeline at Slots and acting on
 * it.
 */
using Animation;
using Components;
using Core2;
using Data2;
using Geometry;
using Pools;
using Serialization;

namespace Effects2
{
	/// <summary>
	/// Dummy takes index 3, the only attribute this class adds; Count, 4, is where derived enums
	/// such as EmitterAttribute begin.
	/// </summary>
	public enum SceneNodeAttribute
	{
		Dummy = 3,

		Count
	}

	public class SceneNode : Elements.SceneNode
	{
		public const string DummyValue = "dummy";

		/// <summary>
		/// Keyframe track made by the virtual CreateSlotContainer during construction; every
		/// playback call points Timeline at it first.
		/// </summary>
		protected AnimationTrack Slots;

		protected SequencePlayer Timeline;

		protected Color2 Tint;

		protected bool IsVisible;

		protected Vector22 Position;

		protected Vector22 Pivot;

		protected Vector22 Scale;

		protected float Rotation;

		/// <summary>
		/// World values are derived by RefreshTransform from the local values and the parent's
		/// world values.
		/// </summary>
		protected Matrix3x3 LocalMatrix;

		protected Matrix3x3 WorldMatrix;

		protected Color2 WorldTint;

		protected bool IsWorldVisible;

		protected Bounds Shape;

		protected StateHandler PlayedHandler;

		protected StateHandler StoppedHandler;

		protected StateHandler CompletedHandler;

		protected StateHandler ResetHandler;

		/// <summary>
		/// A change marks dirty bit 8 so that RefreshTransform recomputes IsWorldVisible for this
		/// node and its children.
		/// </summary>
		public override bool Visible
		{
			get
			{
				return IsVisible;
			}
			set
			{
				if (IsVisible != value)
				{
					IsVisible = value;
					MarkDirty(8u);
				}
			}
		}

		public override bool WorldVisible
		{
			get
			{
				return IsWorldVisible;
			}
		}

		public Color2 GetTint()
		{
			return Tint;
		}

		public void SetTint(Color2 tint)
		{
			if (Tint != tint)
			{
				Tint = tint;

				MarkDirty(4u);
			}
		}

		public Vector22 GetPosition()
		{
			return Position;
		}

		/// <summary>
		/// Position, pivot, scale and rotation all mark bit 16, which rebuilds LocalMatrix; an
		/// unchanged value marks nothing.
		/// </summary>
		public void SetPosition(Vector22 position)
		{
			if (Position != position)
			{
				Position = position;

				MarkDirty(16u);
			}
		}

		public Vector22 GetPivot()
		{
			return Pivot;
		}

		public void SetPivot(Vector22 pivot)
		{
			if (Pivot != pivot)
			{
				Pivot = pivot;

				MarkDirty(16u);
			}
		}

		public Vector22 GetScale()
		{
			return Scale;
		}

		public void SetScale(Vector22 scale)
		{
			if (Scale != scale)
			{
				Scale = scale;

				MarkDirty(16u);
			}
		}

		public float GetRotation()
		{
			return Rotation;
		}

		/// <summary>
		/// Equals is used so NaN compares equal to NaN, and setting NaN again does not keep marking
		/// the node.
		/// </summary>
		public void SetRotation(float rotation)
		{
			if (!(Rotation.Equals(rotation)))
			{
				Rotation = rotation;

				MarkDirty(16u);
			}
		}

		public AnimationTrack GetSlots()
		{
			return Slots;
		}

		public SequencePlayer GetTimeline()
		{
			return Timeline;
		}

		public Matrix3x3 GetWorldMatrix()
		{
			return WorldMatrix;
		}

		public Color2 GetWorldTint()
		{
			return WorldTint;
		}

		/// <summary>
		/// Translation column of the world matrix, the node's origin in world space.
		/// </summary>
		public Vector22 GetWorldPosition()
		{
			return new Vector22(WorldMatrix.M13, WorldMatrix.M23);
		}

		public bool IsPlay
		{
			get
			{
				return Timeline.IsPlay;
			}
		}

		public bool IsTimelinePlaying()
		{
			return Timeline.IsReversed();
		}

		public Matrix2 GetLocalMatrix()
		{
			return LocalMatrix;
		}

		/// <summary>
		/// Pivot plus Position, taken through the parent's world matrix when there is a parent.
		/// Position (10, 0) and Pivot (2, 3) give (12, 3) before the parent transform.
		/// </summary>
		public Vector22 GetAbsolutePosition()
		{
			var parent = GetParent() as SceneNode; var position = Pivot + Position;

			if (parent != null)
			{
				Vector22.Transform(out position, parent.GetWorldMatrix(), position);
			}

			return position;
		}

		/// <summary>
		/// Removing before adding keeps a handler from being attached twice, so subscribing the
		/// same delegate repeatedly has one effect; the other three events work the same way.
		/// </summary>
		public event StateHandler Played
		{
			add
			{
				PlayedHandler -= value; PlayedHandler += value;
			}
			remove
			{
				PlayedHandler -= value;
			}
		}

		public event StateHandler Stopped
		{
			add
			{
				StoppedHandler -= value; StoppedHandler += value;
			}
			remove
			{
				StoppedHandler -= value;
			}
		}

		public event StateHandler Completed
		{
			add
			{
				CompletedHandler -= value; CompletedHandler += value;
			}
			remove
			{
				CompletedHandler -= value;
			}
		}

		public event StateHandler Reset3
		{
			add
			{
				ResetHandler -= value; ResetHandler += value;
			}
			remove
			{
				ResetHandler -= value;
			}
		}

		/// <summary>
		/// Creating children and checking allowed child types are delegated to NodePool by type
		/// name.
		/// </summary>
		public override ICopyable AllocateChild(string typeName)
		{
			return NodePool.Instance.Allocate(typeName);
		}

		public override string[] GetChildrenTypeNames()
		{
			return NodePool.Instance.GetTypeNames();
		}

		public override bool CanContainChildren(string typeName)
		{
			return NodePool.Instance.Contains(typeName);
		}

		public override string GetTypeName()
		{
			return db.StringTable.Get(32566);
		}

		/// <summary>
		/// Timeline state and all handlers are cleared before the base disposes.
		/// </summary>
		public override void Dispose()
		{
			Timeline.ClearState();

			PlayedHandler = null;

			StoppedHandler = null;

			CompletedHandler = null;

			ResetHandler = null;

			base.Dispose();
		}

		/// <summary>
		/// Slots comes from the virtual CreateSlotContainer, and Expose is then called; both happen
		/// before any derived constructor body runs, so overrides see the derived class's field
		/// initializers but not its constructor's assignments.
		/// </summary>
		public SceneNode()
		{
			Timeline = new SequencePlayer(); Tint = Color2.White;

			IsVisible = true;

			Position = Vector22.Zero;

			Pivot = Vector22.Zero;

			Scale = Vector22.One;

			LocalMatrix = new Matrix3x3(true);

			WorldMatrix = new Matrix3x3(true);

			WorldTint = Color2.White;

			IsWorldVisible = true;

			Shape = Bounds.Empty;

			Slots = CreateSlotContainer();

			Expose();
		}

		/// <summary>
		/// Adds Slots, wires every timeline event to its virtual handler, resets the node to its
		/// defaults through the setters, and rewinds the whole subtree.
		/// </summary>
		public override void Expose()
		{
			Add(Slots);

			base.Expose();

			Timeline.Initialize();

			Timeline.Started += OnPlayed;
			Timeline.Stopped += OnStopped;
			Timeline.Began += OnBegan;
			Timeline.Ended += OnEnded;
			Timeline.Changed += OnKeyChanged;
			Timeline.Looped += OnReset;
			Timeline.Finished += OnFinished;
			Timeline.Paused += OnPaused;
			Timeline.Resumed += OnResumed;

			SetTint(Color2.White);

			Visible = true;

			SetPosition(Vector22.Zero);

			SetPivot(Vector22.Zero);

			SetScale(Vector22.One);

			SetRotation(0.0f);

			Slots.Reset();

			LocalMatrix.SetIdentity();

			WorldMatrix.SetIdentity();

			WorldTint = Color2.White;

			IsWorldVisible = true;

			Rewind();
		}

		/// <summary>
		/// Properties go through the setters, so only the changed ones mark dirty bits. The node is
		/// rewound after the base copy and returns itself.
		/// </summary>
		public override ICopyable Copy(ICopyable source)
		{
			var other = source as SceneNode;

			if (other != null)
			{
				SetTint(other.Tint);

				Visible = other.IsVisible;

				Slots.Copy(other.GetSlots());

				SetPosition(other.Position);

				SetPivot(other.Pivot);

				SetScale(other.Scale);

				SetRotation(other.Rotation);
			}

			base.Copy(source);

			Rewind();

			return this;
		}

		public override ICopyable Clone()
		{
			return new SceneNode().Copy(this);
		}

		/// <summary>
		/// Default hit-test hooks: no outline, and ContainsPoint below returns false, so a plain
		/// SceneNode is never returned by FindChildAt.
		/// </summary>
		public virtual Vector22[] GetOutlinePoints()
		{
			return null;
		}

		public virtual bool ContainsOutline(Vector22[] points)
		{
			return false;
		}

		public virtual AnimationTrack CreateSlotContainer()
		{
			return new TypedAnimationTrack<EmitterPlacement>();
		}

		/// <summary>
		/// Applies an EmitterPlacement key to the node through the setters; any other key type is
		/// ignored here, and WriteState performs the reverse pairing.
		/// </summary>
		public virtual void ReadState(Keyframe key)
		{
			var placement = key as EmitterPlacement;

			if (placement != null)
			{
				SetPosition(placement.GetOrigin());

				SetPivot(placement.GetOffset());

				SetScale(placement.GetDirection());

				SetRotation(placement.GetAngleRadians());

				SetTint(placement.GetColor());
			}
		}

		public virtual void WriteState(Keyframe key)
		{
			var placement = key as EmitterPlacement;

			if (placement != null)
			{
				placement.SetOrigin(Position);

				placement.SetOffset(Pivot);

				placement.SetDirection(Scale);

				placement.SetAngleRadians(Rotation);

				placement.SetColor(Tint);
			}
		}

		/// <summary>
		/// Wire view: a 32 by 32 quad transformed by the world matrix.
		/// </summary>
		protected override void OnDrawWire(ShapeRenderer renderer, Color2 color)
		{
			renderer.DrawQuadOutline(GetWorldMatrix() * new Quad(32, 32), color);
		}

		/// <summary>
		/// Only the timeline is advanced here; derived nodes add their own per-frame work.
		/// </summary>
		protected override void OnUpdate(float deltaTime)
		{
			Timeline.Advance(deltaTime);
		}

		protected override void OnStateUpdate()
		{
			RefreshTransform();
		}

		public virtual bool ContainsPoint(Vector22 point)
		{
			return false;
		}

		protected virtual void OnPlayed(SequencePlayer player)
		{
			if (PlayedHandler != null)
			{
				PlayedHandler(this);
			}
		}

		protected virtual void OnStopped(SequencePlayer player)
		{
			if (StoppedHandler != null)
			{
				StoppedHandler(this);
			}
		}

		protected virtual void OnBegan(SequencePlayer player)
		{
		}

		protected virtual void OnEnded(SequencePlayer player)
		{
		}

		/// <summary>
		/// Completed is raised before the new key is read, so a handler still sees the node's
		/// previous state.
		/// </summary>
		protected virtual void OnKeyChanged(SequencePlayer player)
		{
			if (CompletedHandler != null)
			{
				CompletedHandler(this);
			}

			ReadState(Timeline.CurrentKey());
		}

		protected virtual void OnReset(SequencePlayer player)
		{
			if (ResetHandler != null)
			{
				ResetHandler(this);
			}
		}

		protected virtual void OnFinished(SequencePlayer player)
		{
		}

		protected virtual void OnPaused(SequencePlayer player)
		{
		}

		protected virtual void OnResumed(SequencePlayer player)
		{
		}

		/// <summary>
		/// A single name for index 3; the table position plus 3 gives the index.
		/// </summary>
		static readonly AttributeNameTable AttributeNames = new AttributeNameTable(db.StringTable.Get(32580));

		public override int GetAttributeIndex(string name)
		{
			int index = AttributeNames.IndexOf(name);

			if (index >= 0)
			{
				return index + 3;
			}

			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			// Only index 3 belongs to this class; all others go to the base.
			if (index >= 3 && index < 4)
			{
				return AttributeNames.GetName(index - 3);
			}

			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			// Returns 4, the same value as SceneNodeAttribute.Count.
			return 4;
		}

		/// <summary>
		/// Dummy consumes nothing from the reader and still reports success.
		/// </summary>
		public override bool SetAttribute(int index, AttributeReader reader)
		{
			switch ((SceneNodeAttribute)index)
			{
				case SceneNodeAttribute.Dummy:
					{
						return true;
					}

				default:
					{
						break;
					}
			}

			return base.SetAttribute(index, reader);
		}

		/// <summary>
		/// Dummy writes nothing and reports success, and IsDefaultAttribute always treats it as
		/// default.
		/// </summary>
		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			switch ((SceneNodeAttribute)index)
			{
				case SceneNodeAttribute.Dummy:
					{
						return true;
					}

				default:
					{
						break;
					}
			}

			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			switch ((SceneNodeAttribute)index)
			{
				case SceneNodeAttribute.Dummy:
					{
						return true;
					}

				default:
					{
						break;
					}
			}

			return base.IsDefaultAttribute(index);
		}

		/// <summary>
		/// Bit 1 is part of every mask (61 = 32+16+8+4+1, 9 = 8+1, 5 = 4+1, 49 = 32+16+1), so when
		/// it is set all world values are rebuilt. Parent world values are read as they stand, so a
		/// parent must be refreshed before its children for the children to see current values.
		/// </summary>
		protected void RefreshTransform()
		{
			if (IsDirty(61u))
			{
				var parent = GetParent() as SceneNode;

				if (IsDirty(9u))
				{
					var wasVisible = IsWorldVisible;

					IsWorldVisible = IsVisible;

					if (parent != null)
					{
						IsWorldVisible = IsWorldVisible && parent.WorldVisible;
					}

					// Children are marked only when the result changes, which keeps an update from
					// spreading through the tree when nothing differs.
					if (IsWorldVisible != wasVisible)
					{
						MarkChildrenDirty(8u);
					}
				}

				if (IsDirty(5u))
				{
					var previousTint = WorldTint;

					WorldTint = Tint;

					if (parent != null)
					{
						WorldTint *= parent.GetWorldTint();
					}

					if (WorldTint != previousTint)
					{
						MarkChildrenDirty(4u);
					}
				}

				// LocalMatrix is rebuilt from identity, and each step is skipped when its value
				// would leave the matrix unchanged. The steps run as scale, move by -Pivot,
				// rotate, then move by Position + Pivot; with a zero pivot and no rotation this
				// reduces to scale and then a move by Position.
				if (IsDirty(16u))
				{
					LocalMatrix.SetIdentity();

					if (Scale != Vector22.One)
					{
						LocalMatrix.Scale(Scale.X, Scale.Y);
					}

					if (Pivot != Vector22.Zero)
					{
						LocalMatrix.Translate(-Pivot);
					}

					if (!Rotation.Equals(0.0f))
					{
						LocalMatrix.Rotate(Rotation);
					}

					if (Position != Vector22.Zero || Pivot != Vector22.Zero)
					{
						LocalMatrix.Translate(Position + Pivot);
					}
				}

				// Bit 32 comes from a parent whose world matrix changed, bit 16 from local
				// changes. Either one rebuilds WorldMatrix as the parent's world matrix times the
				// local one, or as a copy of the local matrix at the root.
				if (IsDirty(49u))
				{
					// The rented matrix holds the old value for the comparison below and must be
					// returned afterwards.
					var previousMatrix = AffineSolver.RentMatrix().CopyFrom(WorldMatrix);

					if (parent != null)
					{
						Matrix3x3.Multiply(WorldMatrix, parent.GetWorldMatrix(), LocalMatrix);
					}
					else
					{
						WorldMatrix.CopyFrom(LocalMatrix);
					}

					// Shape is reset to the world position, and FindChildAt tests points against
					// it.
					Shape.Assign(GetWorldPosition(), (Size2)GetWorldPosition());

					if (previousMatrix != WorldMatrix)
					{
						MarkChildrenDirty(32u);
					}

					AffineSolver.ReturnMatrix(previousMatrix);
				}
			}
		}

		/// <summary>
		/// Children are searched from last to first, each recursively, and the first hit wins. Only
		/// then is the node itself tested, which needs world visibility, a Shape containing the
		/// point and a true ContainsPoint.
		/// </summary>
		public SceneNode FindChildAt(Vector22 point)
		{
			for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
			{
				var child = node.Value as SceneNode;

				if (child != null)
				{
					child = child.FindChildAt(point);

					if (child != null)
					{
						return child;
					}
				}
			}

			if (IsWorldVisible && Shape.Contains(point) && ContainsPoint(point))
			{
				return this;
			}

			return null;
		}

		/// <summary>
		/// Writes the node's current state into the key at that frame; a frame with no key is
		/// skipped.
		/// </summary>
		public void WriteState(uint frame)
		{
			Keyframe key = Slots.GetKeyAtFrame(frame);

			if (null != key)
			{
				WriteState(key);
			}
		}

		/// <summary>
		/// Each playback method visits the children last to first before acting on its own
		/// timeline, and calls Track(Slots) first so the timeline works on this node's keyframes.
		/// </summary>
		public void Advance()
		{
			for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
			{
				var child = node.Value as SceneNode;

				if (child != null)
				{
					child.Advance();
				}
			}

			Timeline.Track(Slots);

			Timeline.PlayForward();
		}

		public void Advance(Distance time)
		{
			for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
			{
				var child = node.Value as SceneNode;

				if (child != null)
				{
					child.Advance(time);
				}
			}

			Timeline.Track(Slots);

			Timeline.SeekTo(time);
		}

		/// <summary>
		/// Frames become time through the node's frame duration: 3 frames of duration d seek to
		/// 3·d.
		/// </summary>
		public void Advance(uint frames)
		{
			Advance(GetSlots().GetFrameDuration() * (int)frames);
		}

		public void Pause()
		{
			for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
			{
				var child = node.Value as SceneNode;

				if (child != null)
				{
					child.Pause();
				}
			}

			Timeline.Track(Slots);

			Timeline.Pause();
		}

		public void Stop()
		{
			for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
			{
				var child = node.Value as SceneNode;

				if (child != null)
				{
					child.Stop();
				}
			}

			Timeline.Track(Slots);

			Timeline.Halt();
		}

		/// <summary>
		/// The children are started with Advance, while this node's own timeline is resumed.
		/// </summary>
		public void Restart()
		{
			for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
			{
				var child = node.Value as SceneNode;

				if (child != null)
				{
					child.Advance();
				}
			}

			Timeline.Track(Slots);

			Timeline.Resume();
		}

		public void Rewind()
		{
			Rewind(true);
		}

		public void Rewind(bool recursive)
		{
			if (recursive)
			{
				for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
				{
					var child = node.Value as SceneNode;

					if (child != null)
					{
						child.Rewind(true);
					}
				}
			}

			Timeline.Track(Slots);

			Timeline.GoToStart();
		}

		public void Finish()
		{
			Finish(true);
		}

		public void Finish(bool recursive)
		{
			if (recursive)
			{
				for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
				{
					var child = node.Value as SceneNode;

					if (child != null)
					{
						child.Finish(true);
					}
				}
			}

			Timeline.Track(Slots);

			Timeline.GoToEnd();
		}

		/// <summary>
		/// Children are moved by time, frame × this node's frame duration, so they line up in time
		/// even if their own frame durations differ; this node then seeks by frame.
		/// </summary>
		public void SeekFrame(uint frame, bool recursive)
		{
			if (recursive)
			{
				Distance time = (int)frame * Slots.GetFrameDuration();

				for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
				{
					var child = node.Value as SceneNode;

					if (child != null)
					{
						child.SeekTime(time, true);
					}
				}
			}

			Timeline.Track(Slots);

			Timeline.SetFrame(frame);
		}

		public void SeekFrame(uint frame)
		{
			SeekFrame(frame, true);
		}

		public void SeekTime(Distance time, bool recursive)
		{
			if (recursive)
			{
				for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = children2.GetLastNode(); node != null; node = node.Previous)
				{
					var child = node.Value as SceneNode;

					if (child != null)
					{
						child.SeekTime(time, true);
					}
				}
			}

			GetTimeline().Track(Slots);

			GetTimeline().SetTime(time);
		}

		/// <summary>
		/// The int time is widened to float, converted to Distance, and the seek recurses into the
		/// children.
		/// </summary>
		public void SeekTime(int time)
		{
			SeekTime((float)time, true);
		}

		public void SeekTime(float time, bool recursive)
		{
			SeekTime((Distance)time, recursive);
		}

		public void SeekTime(float time)
		{
			SeekTime((Distance)time, true);
		}
	}
}
