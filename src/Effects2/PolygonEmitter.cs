/*
 * Emits particles inside a polygon given in local space, or along its edges. Points holds the
 * editable local outline. UpdateGeometry runs from OnStateUpdate when the dirty mask matches; it
 * transforms Points by WorldMatrix into Border and sets Shape to Border's bounds. ComputeSpawn,
 * OnDrawWire and the edge directions all read Border, so they use the outline as of the last
 * update. Edits through SetPoints and the corner setter raise dirty flag 128 to schedule that
 * rebuild, and Dispose empties both lists.
 */
namespace Effects2
{
	using Components;

	public class PolygonEmitter : Effects2.ParticleEmitter, Geometry.ICornerPoints
	{
		public const string PolygonEmitterName = "polygon_emitter";

		/// <summary>
		/// Local-space outline owned by the emitter; edits copy into it rather than replacing the
		/// list.
		/// </summary>
		protected Geometry.PointList Points = new Geometry.PointList();

		protected Effects2.EmitterMode EmitMode;

		/// <summary>
		/// World-space version of Points, rebuilt by UpdateGeometry; GetBorder hands out this same
		/// list.
		/// </summary>
		protected Geometry.PointList Border = new Geometry.PointList();

		private static readonly Data2.AttributeNameTable AttributeNames;

		static PolygonEmitter()
		{
			AttributeNames = new Data2.AttributeNameTable(new string[]
			{
				db.StringTable.pae(32852),
				db.StringTable.pae(32866),
			});
		}

		public PolygonEmitter()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Geometry.PointList GetPoints()
		{
			// The owned list itself is returned, so changes made through it raise no dirty flag on
			// their own.
			return Points;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPoints(Geometry.PointList a)
		{
			// This copies the contents into the owned list instead of keeping the caller's list.
			// Flag 128 makes the next UpdateGeometry rebuild Border and Shape.
			Points.CopyFrom(a);
			MarkDirty(128u);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Effects2.EmitterMode GetEmitMode()
		{
			return EmitMode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetEmitMode(Effects2.EmitterMode a)
		{
			// No dirty flag is raised, since Border and Shape do not depend on the mode.
			EmitMode = a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Geometry.PointList GetBorder()
		{
			return Border;
		}

		public override string GetTypeName()
		{
			return db.StringTable.pae(32818);
		}

		public override void Dispose()
		{
			base.Dispose();
			Points.Clear();
			Border.Clear();
		}

		public override void Expose()
		{
			base.Expose();
			// The default outline is a 32 by 32 square centered on the local origin.
			Points.Resize(4);
			Points[0] = new Geometry.Vector22(-16f, -16f);
			Points[1] = new Geometry.Vector22(16f, -16f);
			Points[2] = new Geometry.Vector22(16f, 16f);
			Points[3] = new Geometry.Vector22(-16f, 16f);
			EmitMode = Effects2.EmitterMode.Default;
		}

		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			Effects2.PolygonEmitter other = a as Effects2.PolygonEmitter;
			if (other != null)
			{
				// Takes the source's outline through CopyFrom and its mode, then lets base.Copy
				// handle the rest.
				Points.CopyFrom(other.GetPoints());
				EmitMode = other.EmitMode;
			}
			return base.Copy(a);
		}

		public override Data2.ICopyable Clone()
		{
			return new Effects2.PolygonEmitter().Copy(this);
		}

		public override Geometry.Vector22[] GetOutlinePoints()
		{
			// The local outline is handed out as an array, and ContainsOutline writes one back
			// into Points.
			return Points.ToArray();
		}

		public override bool ContainsOutline(Geometry.Vector22[] a)
		{
			Points.CopyFrom(a);
			return true;
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			UpdateGeometry();
		}

		protected override void OnDrawWire(Core2.ShapeRenderer a, Core2.Color2 b)
		{
			// Draws the world-space Border from the last UpdateGeometry.
			a.DrawPolygon(Border, b);
		}

		public override bool ComputeSpawn(ref Geometry.Vector22 a, ref Geometry.Vector22 b)
		{
			switch (EmitMode)
			{
			case Effects2.EmitterMode.Default:
			{
				// Rejection sampling: random points in the bounding box are retried until one
				// lands inside Border. An outline of fewer than 3 points (none before the first
				// geometry update or after Dispose), flat bounds, or points that all lie on one
				// slanted line (every triangle from the first point is flat, tested on Points,
				// where placing the emitter adds no rounding) have no area to emit into, so no
				// particle is made. Thin polygons need many tries.
				if (Border.Count < 3 || Shape.IsDegenerate() || Points.IsFlat())
				{
					return false;
				}
				do
				{
					a.X = Components.EasingMath.Lerp(Shape.Min.X, Shape.Max.X, RandomUtil.NextFloatBetween(0f, 1f));
					a.Y = Components.EasingMath.Lerp(Shape.Min.Y, Shape.Max.Y, RandomUtil.NextFloatBetween(0f, 1f));
				}
				while (!Border.Contains(a));
				base.ComputeEmitVelocity(ref b);
				return true;
			}
			case Effects2.EmitterMode.Inward:
			{
				// The edge is chosen by its start index, and the modulo closes the outline: with 4
				// points, index 3 pairs Border[3] with Border[0]. The spawn point then lies a
				// random fraction of the way along that edge.
				int index = RandomUtil.NextIntBetween(0, Border.Count - 1);
				Geometry.Vector22 start = Border[index];
				Geometry.Vector22 end = Border[(index + 1) % Border.Count];
				Geometry.Vector22.Lerp(out a, ref start, ref end, RandomUtil.NextFloatBetween(0f, 1f));
				SetEdgeDirection(start, end, ref b);
				break;
			}
			case Effects2.EmitterMode.Outward:
			{
				int index = RandomUtil.NextIntBetween(0, Border.Count - 1);
				Geometry.Vector22 start = Border[index];
				Geometry.Vector22 end = Border[(index + 1) % Border.Count];
				Geometry.Vector22.Lerp(out a, ref start, ref end, RandomUtil.NextFloatBetween(0f, 1f));
				// Swapping the ends flips the edge vector, so the perpendicular points to the
				// opposite side from Inward.
				SetEdgeDirection(end, start, ref b);
				break;
			}
			case Effects2.EmitterMode.Both:
			{
				int index = RandomUtil.NextIntBetween(0, Border.Count - 1);
				Geometry.Vector22 start = Border[index];
				Geometry.Vector22 end = Border[(index + 1) % Border.Count];
				Geometry.Vector22.Lerp(out a, ref start, ref end, RandomUtil.NextFloatBetween(0f, 1f));
				// Each particle takes one of the two sides at random.
				if (RandomUtil.NextIntBetween(0, 1) == 0)
				{
					SetEdgeDirection(start, end, ref b);
				}
				else
				{
					SetEdgeDirection(end, start, ref b);
				}
				break;
			}
			default:
			{
				// An unknown mode produces no particle.
				return false;
			}
			}
			// The edge modes arrive here with b already set and spread by SetEdgeDirection.
			return true;
		}

		public override int GetAttributeIndex(string a)
		{
			// A name in the table maps to index 9 or 10, and any other name resolves in the base
			// class.
			int index = Effects2.PolygonEmitter.AttributeNames.IndexOf(a);
			if (index >= 0)
			{
				return index + 9;
			}
			else
			{
				return base.GetAttributeIndex(a);
			}
		}

		public override string GetAttributeName(int a)
		{
			if (a >= 9 && a < 11)
			{
				// Only 9 and 10 are looked up here, which matches the count of 11.
				return Effects2.PolygonEmitter.AttributeNames.GetName(a - 9);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 11;
		}

		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			Effects2.PolygonEmitterAttribute attribute = (Effects2.PolygonEmitterAttribute)a;
			switch (attribute)
			{
			case Effects2.PolygonEmitterAttribute.Points:
			{
				// The points are read straight into the owned list, and no dirty flag is raised
				// here.
				Geometry.PointList.ReadInto(b, Points);
				return true;
			}
			case Effects2.PolygonEmitterAttribute.EmitMode:
			{
				EmitMode = (Effects2.EmitterMode)Serialization.ReaderExtensions.ReadInt32(b);
				return true;
			}
			default:
			{
				return base.SetAttribute(a, b);
			}
			}
		}

		public override bool GetAttribute(int a, Serialization.AttributeWriter b)
		{
			Effects2.PolygonEmitterAttribute attribute = (Effects2.PolygonEmitterAttribute)a;
			switch (attribute)
			{
			case Effects2.PolygonEmitterAttribute.Points:
			{
				Geometry.PointList.WriteTo(b, Points);
				return true;
			}
			case Effects2.PolygonEmitterAttribute.EmitMode:
			{
				b.Write((int)EmitMode);
				return true;
			}
			default:
			{
				return base.GetAttribute(a, b);
			}
			}
		}

		public override bool IsDefaultAttribute(int a)
		{
			Effects2.PolygonEmitterAttribute attribute = (Effects2.PolygonEmitterAttribute)a;
			switch (attribute)
			{
			case Effects2.PolygonEmitterAttribute.Points:
			{
				// Only an empty outline counts as default, so the square set by Expose reports
				// non-default.
				return Points.Count == 0;
			}
			case Effects2.PolygonEmitterAttribute.EmitMode:
			{
				return EmitMode == Effects2.EmitterMode.Default;
			}
			default:
			{
				return base.IsDefaultAttribute(a);
			}
			}
		}

		Geometry.Vector22 Geometry.ICornerPoints.GetElementAt(int a)
		{
			// Corners are the local Points by index, not the world Border.
			return Points[a];
		}

		void Geometry.ICornerPoints.SetElementAt(int a, Geometry.Vector22 b)
		{
			// An unchanged corner raises no flag. A moved corner raises flag 128, so Border and
			// Shape follow at the next update.
			if (Points[a] != b)
			{
				Points[a] = b;
				MarkDirty(128u);
			}
		}

		int Geometry.ICornerPoints.GetCount()
		{
			return Points.Count;
		}

		protected void UpdateGeometry()
		{
			if (IsDirty(177u))
			{
				// Mask 177 includes bit 128 from the setters. Border is rebuilt from Points
				// through WorldMatrix, and Shape becomes its bounding box, which the Default mode
				// samples from.
				Geometry.PointList.TransformInto(Border, WorldMatrix, Points);
				Shape = Border.Bounds();
			}
		}

		private void SetEdgeDirection(Geometry.Vector22 a, Geometry.Vector22 b, ref Geometry.Vector22 g)
		{
			// The edge vector is passed through Perpendicular and then Normalized. The result is read back as a
			// unit vector by the Acos below, so its x must stay within -1..1.
			g = Geometry.Vector22.Normalized(Geometry.Vector22.Perpendicular(b - a));
			// Acos gives 0..π, and a positive Y maps the angle to 2π minus it, so Cos(-angle) and
			// Sin(-angle) return the original vector until SpreadMin and NextFloatSpread shift it.
			// For g = (1, 0) the angle stays 0, and the rebuild gives (1, 0).
			float angle = (float)System.Math.Acos((double)g.X);
			if (g.Y > 0f)
			{
				angle = 6.2831855f - angle;
			}
			float rotation = RandomUtil.NextFloatSpread(RotationMin, RotationMax);
			angle = RandomUtil.NextFloatSpread(angle + SpreadMin, rotation * 0.5f);
			g.X = Components.MathUtil.Cos(-angle);
			g.Y = Components.MathUtil.Sin(-angle);
		}
	}
}
