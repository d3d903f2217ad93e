/*
 * Moves a handle along one edge of a parent MazeNetwork, with Position as the fraction from the
 * Range start vertex to the end vertex. Pointer input in OnRedirected sets a TargetPosition, and
 * OnFixedUpdate steps Position toward it. Along the way it fires the network's second handler when
 * the handle leaves a vertex and the first when it reaches an end or stops while holding a vertex.
 * At an end vertex SnapToNearest can switch Range to the neighbouring edge closest to the drag
 * point, so the handle travels through the graph. Each position change sets bit 4096, which
 * ApplyPosition turns into a new origin and an ActivateAt call on the network.
 */
#region Using Directives

using System;

using App.Drawing;
using Data2;
using db;
using Ranges;
using Enumerators;
using Geometry;
using Input;
using Maze.Graph;
using Serialization;

#endregion

namespace Beams
{
  public class MazeSlider : ButtonWidget
  {
    public const string SliderTag = "maze.slider";
    /// <summary>
    /// Indices of the edge's start and end vertices in the parent's Vertices; Position 0 sits at
    /// Start and 1 at End.
    /// </summary>
    protected IndexPair Range;
    protected float Position;

    /// <summary>
    /// Fraction that OnFixedUpdate moves Position toward; it is only ever set from ComputeRatio, so
    /// it stays within 0 to 1.
    /// </summary>
    protected float TargetPosition;
    protected bool IsMoving;
    /// <summary>
    /// Inverse of the parent's world matrix, captured on engage and used to map pointer points into
    /// the parent's space.
    /// </summary>
    protected Matrix3x3 SliderTransform;
    protected Vector22 DragOffset;
    /// <summary>
    /// Last pointer point in that space; SnapToNearest measures candidate edges against it.
    /// </summary>
    protected Vector22 DragPoint;
    /// <summary>
    /// Fraction moved per fixed update; SetRange makes it 10 divided by the edge length.
    /// </summary>
    protected float Step;
    /// <summary>
    /// Vertex the handle last reached, or int.MinValue for none; the negative checks treat that
    /// sentinel as unset.
    /// </summary>
    protected int ActiveIndex;

    private static readonly AttributeNameTable AttributeNames;

    public IndexPair GetRange()
    {
      return this.Range;
    }

    /// <summary>
    /// Changing the edge sets bit 4096 and, under a MazeNetwork, rescales Step so each tick covers
    /// 10 units. For example, an edge 200 long gives 0.05, or 20 ticks end to end. The endpoints
    /// are looked up in Vertices, so both indices must exist there.
    /// </summary>
    public void SetRange(IndexPair a)
    {
      if (this.Range != a) {
        this.Range = a;
        this.MarkDirty(4096U);
        if (this.GetParent() is MazeNetwork) {
          MazeNetwork neuronetMazeGraph = this.GetParent() as MazeNetwork;
          Vertex neuronetMazeVertex1 = neuronetMazeGraph.GetVertices().GetPoint(this.Range.Start);
          Vertex neuronetMazeVertex2 = neuronetMazeGraph.GetVertices().GetPoint(this.Range.End);
          this.Step = 10f / Vector22.Distance(neuronetMazeVertex1.GetPosition(), neuronetMazeVertex2.GetPosition());
        }
      }
    }

    public float GetPosition()
    {
      return this.Position;
    }

    /// <summary>
    /// Exact float comparison; only a different value sets bit 4096 for ApplyPosition.
    /// </summary>
    public void SetPosition(float a)
    {
      if (this.Position.Equals(a))
        return;
      this.Position = a;
      this.MarkDirty(4096U);
    }

    public override string GetTypeName()
    {
      return StringTable.pae(75678);
    }

    public override void Dispose()
    {
      base.Dispose();
    }

    /// <summary>
    /// Resets through the setters, so any actual change of range or position sets bit 4096.
    /// </summary>
    public override void Expose()
    {
      base.Expose();
      this.SetRange(IndexPair.Empty);
      this.SetPosition(0.0f);
    }

    /// <summary>
    /// Goes through the setters so changes set bit 4096 and Step is recomputed for the copied edge.
    /// </summary>
    public override ICopyable Copy(ICopyable a)
    {
      MazeSlider other = a as MazeSlider;
      if (other != null) {
        this.SetRange(other.Range);
        this.SetPosition(other.Position);
      }
      return base.Copy(a);
    }

    public override ICopyable Clone()
    {
      return (ICopyable) new MazeSlider().Copy((ICopyable) this);
    }

    /// <summary>
    /// Once Position equals TargetPosition the move stops. At 1 the end vertex becomes ActiveIndex
    /// and the first handler gets (End, Start); at 0 it gets (Start, End); both cases then try
    /// SnapToNearest. Stopping mid-edge calls the first handler only if a vertex is still held,
    /// then releases it.
    /// </summary>
    protected override void OnFixedUpdate(float a)
    {
      base.OnFixedUpdate(a);
      if (!this.IsMoving)
        return;
      MazeNetwork neuronetMazeGraph = this.GetParent() as MazeNetwork;
      if (this.Position.Equals(this.TargetPosition)) {
        this.IsMoving = false;
        if (this.Position.Equals(1f)) {
          this.ActiveIndex = this.Range.End;
          if (neuronetMazeGraph != null)
            neuronetMazeGraph.CallFirstHandler(this.ActiveIndex, this.Range.Start);
          this.SnapToNearest();
        } else if (this.Position.Equals(0f)) {
          this.ActiveIndex = this.Range.Start;
          if (neuronetMazeGraph != null)
            neuronetMazeGraph.CallFirstHandler(this.ActiveIndex, this.Range.End);
          this.SnapToNearest();
        } else {
          if (this.ActiveIndex < 0)
            return;
          if (neuronetMazeGraph != null)
            neuronetMazeGraph.CallFirstHandler(this.ActiveIndex, this.Range.End);
          this.ActiveIndex = int.MinValue;
        }
      } else {
        // Steps toward the target without overshooting: Position 0.3, target 0.5 and Step 0.25
        // give 0.55, which is clamped to 0.5.
        float next = this.Position;
        if ((double) this.TargetPosition > (double) next) {
          next += this.Step;
          if ((double) next >= (double) this.TargetPosition)
            next = this.TargetPosition;
        } else if ((double) this.TargetPosition < (double) next) {
          next -= this.Step;
          if ((double) next <= (double) this.TargetPosition)
            next = this.TargetPosition;
        }
        this.SetPosition(next);
        // The second handler fires once when the handle leaves its held vertex for the edge
        // interior, getting that vertex and the opposite end. The vertex is then released so later
        // steps do not repeat the call.
        if (this.ActiveIndex < 0 || this.Position.Equals(1f) || this.Position.Equals(0f))
          return;
        if (neuronetMazeGraph != null)
          neuronetMazeGraph.CallSecondHandler(this.ActiveIndex, this.ActiveIndex == this.Range.Start ? this.Range.End : this.Range.Start);
        this.ActiveIndex = int.MinValue;
      }
    }

    /// <summary>
    /// Moves the handle to its new origin before the base update runs.
    /// </summary>
    protected override void OnStateUpdate()
    {
      this.ApplyPosition();
      base.OnStateUpdate();
    }

    /// <summary>
    /// Captures the inverse of the parent's world matrix, or identity when the parent is not a
    /// SceneObject, then records where the grab landed relative to the handle's origin.
    /// </summary>
    public override void OnEngaged(PointerEvent a, Vector22 b)
    {
      base.OnEngaged(a, b);
      if (this.GetParent() is SceneObject) {
        (this.GetParent() as SceneObject).GetWorldPosition().TryInvert(this.SliderTransform);
      } else {
        this.SliderTransform.SetIdentity();
      }

      Vector22 point = (Matrix2) this.SliderTransform * b;
      this.DragOffset = point - this.GetOrigin();
    }

    /// <summary>
    /// Projects the pointer onto the current edge, and a new ratio starts a move toward it. With
    /// the ratio unchanged, a handle resting at either end tries SnapToNearest, so dragging past a
    /// vertex can turn onto another edge. A parent that is not a MazeNetwork, or a missing
    /// endpoint, stops it after the base call.
    /// </summary>
    public override void OnRedirected(Vector22 a)
    {
      base.OnRedirected(a);
      if (!(this.GetParent() is MazeNetwork))
        return;

      MazeNetwork neuronetMazeGraph = this.GetParent() as MazeNetwork;
      Vertex neuronetMazeVertex1 = neuronetMazeGraph.GetVertices().GetPoint(this.Range.Start);
      Vertex neuronetMazeVertex2 = neuronetMazeGraph.GetVertices().GetPoint(this.Range.End);
      if (neuronetMazeVertex1 == (Vertex) null || neuronetMazeVertex2 == (Vertex) null)
        return;

      this.DragPoint = (Matrix2) this.SliderTransform * a;

      float ratio = this.ComputeRatio(neuronetMazeVertex1, neuronetMazeVertex2, this.DragPoint);
      if (!ratio.Equals(this.TargetPosition)) {
        this.TargetPosition = ratio;
        this.IsMoving = true;
      } else {
        if (!this.Position.Equals(0f) && !this.Position.Equals(1f))
          return;
        this.SnapToNearest();
      }
    }

    /// <summary>
    /// Own names map to indices 17 and 18; the rest go to the base class.
    /// </summary>
    public override int GetAttributeIndex(string a)
    {
      int index = MazeSlider.AttributeNames.IndexOf(a);
      if (index >= 0)
        return index + 17;
      return base.GetAttributeIndex(a);
    }

    public override string GetAttributeName(int a)
    {
      if (a >= 17 && a < 19)
        return MazeSlider.AttributeNames.GetName(a - 17);
      return base.GetAttributeName(a);
    }

    public override int GetAttributeCount()
    {
      return 19;
    }

    public override bool SetAttribute(int a, AttributeReader b)
    {
      switch ((MazeSliderAttribute) a) {
        case MazeSliderAttribute.Range:
          this.SetRange(IndexPair.ReadRange(b));
          return true;
        case MazeSliderAttribute.Position:
          this.SetPosition(ReaderExtensions.ReadSingle(b));
          return true;
        default:
          return base.SetAttribute(a, b);
      }
    }

    public override bool GetAttribute(int a, AttributeWriter b)
    {
      switch ((MazeSliderAttribute) a) {
        case MazeSliderAttribute.Range:
          IndexPair.WriteRange(b, this.Range);
          return true;
        case MazeSliderAttribute.Position:
          b.Write(this.Position);
          return true;
        default:
          return base.GetAttribute(a, b);
      }
    }

    /// <summary>
    /// Default means an empty range and a position of exactly 0, matching the reset in Expose.
    /// </summary>
    public override bool IsDefaultAttribute(int a)
    {
      switch ((MazeSliderAttribute) a) {
        case MazeSliderAttribute.Range:
          return this.Range == IndexPair.Empty;
        case MazeSliderAttribute.Position:
          return this.Position.Equals(0f);
        default:
          return base.IsDefaultAttribute(a);
      }
    }

    /// <summary>
    /// Projection ratio of the point onto the segment from a to b, clamped so that -0.2 becomes 0
    /// and 1.4 becomes 1.
    /// </summary>
    protected float ComputeRatio(Vertex a, Vertex b, Vector22 point)
    {
      LineSegment neuronetLink = new LineSegment((Vector22) a, (Vector22) b);
      return Math.Max(0.0f, Math.Min(1f, neuronetLink.ProjectionRatio(point)));
    }

    /// <summary>
    /// Scans edges leaving the held vertex, skipping the current edge's two ends and any missing or
    /// inactive neighbour. It picks the edge whose squared distance to DragPoint is strictly below
    /// the current edge's, and ties keep the earlier choice. Returns false with no held vertex, no
    /// MazeNetwork parent or a missing endpoint, and true otherwise even when no edge wins.
    /// </summary>
    protected bool SnapToNearest()
    {
      if (this.ActiveIndex == int.MinValue)
        return false;

      MazeNetwork neuronetMazeGraph = this.GetParent() as MazeNetwork;
      if (neuronetMazeGraph == null)
        return false;

      Vertex neuronetMazeVertex1 = neuronetMazeGraph.GetVertices().GetPoint(this.Range.Start);
      Vertex neuronetMazeVertex2 = neuronetMazeGraph.GetVertices().GetPoint(this.Range.End);
      if (neuronetMazeVertex1 == (Vertex) null || neuronetMazeVertex2 == (Vertex) null)
        return false;

      // The held vertex is the pivot: Start if ActiveIndex matches it, otherwise End.
      Vertex neuronetMazeVertex3 = this.ActiveIndex == this.Range.Start ? neuronetMazeVertex1 : neuronetMazeVertex2;
      LineSegment neuronetLink = new LineSegment((Vector22) neuronetMazeVertex1, (Vector22) neuronetMazeVertex2);
      float bestDistance = neuronetLink.ClosestSquaredDistance(this.DragPoint);
      Vertex nearest = (Vertex) null;
      int nearestIndex = 0;
      using (ArrayEnumerator<int> enumerator =
        neuronetMazeVertex3.GetConnections().GetFastEnumerator()) {
        while (enumerator.MoveNext()) {
          int current = enumerator.Current;
          if (this.Range.Start != current && this.Range.End != current) {
            Vertex neuronetMazeVertex4 =
              neuronetMazeGraph.GetVertices().GetPoint(current);
            if (!(neuronetMazeVertex4 == (Vertex) null) &&
                neuronetMazeVertex4.GetIsActive()) {
              neuronetLink =
                new LineSegment(neuronetMazeVertex3.GetPosition(),
                  (Vector22) neuronetMazeVertex4);
              float distance = neuronetLink.ClosestSquaredDistance(this.DragPoint);
              if ((double) bestDistance > (double) distance) {
                nearest = neuronetMazeVertex4;
                bestDistance = distance;
                nearestIndex = current;
              }
            }
          }
        }
      }
      // The new range starts at the pivot, so Position is set straight to 0 and the target is the
      // drag point's ratio along the new edge. The new range always differs from the old one, so
      // SetRange sets bit 4096 and recomputes Step. Movement resumes only if the ratio is above 0.
      if (nearest != (Vertex) null) {
        this.SetRange(new IndexPair(this.ActiveIndex, nearestIndex));
        this.TargetPosition = this.ComputeRatio(neuronetMazeVertex3, nearest, this.DragPoint);
        this.Position = 0.0f;
        this.IsMoving = !this.TargetPosition.Equals(this.Position);
      }
      return true;
    }

    /// <summary>
    /// Acts only after bit 4096 and places the origin at the Position fraction between the
    /// endpoints; Start (0,0), End (100,0) and Position 0.25 give (25,0). An unchanged origin ends
    /// there; otherwise children are visited and the network restyles cells around the new origin
    /// through ActivateAt.
    /// </summary>
    protected void ApplyPosition()
    {
      if (!this.IsDirty(4096U))
        return;

      MazeNetwork neuronetMazeGraph = this.GetParent() as MazeNetwork;
      if (neuronetMazeGraph == null)
        return;

      Vertex neuronetMazeVertex1 = neuronetMazeGraph.GetVertices().GetPoint(this.Range.Start);
      Vertex neuronetMazeVertex2 = neuronetMazeGraph.GetVertices().GetPoint(this.Range.End);
      if (neuronetMazeVertex1 == (Vertex) null ||
          neuronetMazeVertex2 == (Vertex) null)
        return;

      Vector22 origin =
        Vector22.Lerp((Vector22) neuronetMazeVertex1, (Vector22) neuronetMazeVertex2,
          this.Position);
      if (this.Origin == origin)
        return;
      this.SetOrigin(origin);
      this.ForEachChild();
      neuronetMazeGraph.ActivateAt(this.Origin);
    }

    public MazeSlider()
    {
      bq.Bootstrap.pbr();
      this.Range = IndexPair.Empty;
      this.SliderTransform = new Matrix3x3(true);
      this.DragOffset = Vector22.Zero;
      this.DragPoint = Vector22.Zero;
      this.Step = 0.1f;
      // int.MinValue marks that no vertex is held yet.
      this.ActiveIndex = int.MinValue;
    }

    static MazeSlider()
    {
      bq.Bootstrap.pbr();
      // Two-name table; its order fixes which name maps to 17 and which to 18.
      MazeSlider.AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(75704), StringTable.pae(75722) });
    }
  }
}
