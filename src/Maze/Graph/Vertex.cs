/*
 * Vertex is a maze point that stores a position, an active flag and a list of connection indices,
 * and belongs to a Polyline through IChildNode.Parent. It is saved and loaded as three numbered
 * attributes whose names come from a static table; any other index or name is passed on to
 * TypedObject. Defaults are reported through IsDefaultAttribute so they can be left out when
 * writing. Polyline equality calls the Vertex operators, and Polyline's transform methods call
 * Vertex.Transform to overwrite each vertex position.
 */
#region Using Directives

using Data2;
using db;
using Enumerators;
using Geometry;
using Serialization;

#endregion

namespace Maze.Graph
{
  /// <summary>
  /// A maze point: a position, an active flag and the indices of the points it connects to in its
  /// owning polyline.
  /// </summary>
  public class Vertex : TypedObject, IChildNode
  {
    public const string VertexTag = "vertex";
    public const uint MaxIndex = 4294967295U; // 0xFFFFFFFF

    /// <summary>
    /// The constructor sets Position to zero and IsActive to true. Connections is created once
    /// there and never replaced, since SetConnections, Copy and SetAttribute fill the existing
    /// list.
    /// </summary>
    protected Vector22 Position;
    protected bool IsActive;
    protected ResizableArray<int> Connections;
    /// <summary>
    /// Set through IChildNode.Parent; a parent that is not a Polyline is stored as null by the as
    /// cast.
    /// </summary>
    protected Polyline Owner;
    /// <summary>
    /// Built by the static constructor. Its positions 0 to 2 are expected to match the
    /// VertexAttribute values used in the switches below.
    /// </summary>
    private static readonly AttributeNameTable AttributeNames;

    ICopyable IChildNode.Parent
    {
      get { return (ICopyable) this.Owner; }
      set { this.Owner = value as Polyline; }
    }

    public Vector22 GetPosition()
    {
      return this.Position;
    }

    public void SetPosition(Vector22 a)
    {
      this.Position = a;
    }

    public bool GetIsActive()
    {
      return this.IsActive;
    }

    public void SetIsActive(bool a)
    {
      this.IsActive = a;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so edits through it change this vertex.
    /// </summary>
    public ResizableArray<int> GetConnections()
    {
      return this.Connections;
    }

    public void SetConnections(ResizableArray<int> value)
    {
      this.Connections.CopyFrom(value);
    }

    /// <summary>
    /// The vertex's index in its owning polyline is formatted, or -1 when it has no owner.
    /// </summary>
    public override string ToString()
    {
      return string.Format(StringTable.pae(75736),
        (object) (this.Owner != (Polyline) null ? this.Owner.IndexOfItem(this) : -1),
        (object) this.Connections.ToString());
    }

    public override bool Equals(object a)
    {
      Vertex other = a as Vertex;
      // Uses the == operator below, so two vertices with equal position and equal link count
      // compare equal even when they are different objects.
      return other != (Vertex) null && other == this;
    }

    public override int GetHashCode()
    {
      // Hashes on position alone. This fits with equality, because equal vertices always share a
      // position.
      return this.Position.GetHashCode();
    }

    public override string GetTypeName()
    {
      return StringTable.pae(75790);
    }

    public override ICopyable Clone()
    {
      return (ICopyable) new Vertex().Copy((ICopyable) this);
    }

    /// <summary>
    /// Fields are copied only when the source is a Vertex, but base.Copy runs in every case. Owner
    /// is not copied here.
    /// </summary>
    public override ICopyable Copy(ICopyable a)
    {
      Vertex other = a as Vertex;
      if (other != (Vertex) null) {
        this.SetPosition(other.Position);
        this.SetIsActive(other.IsActive);
        this.Connections.CopyFrom(other.Connections);
      }
      return base.Copy(a);
    }

    /// <summary>
    /// The vertex's own names are checked first, so a name found in both tables resolves to the
    /// vertex index.
    /// </summary>
    public override int GetAttributeIndex(string a)
    {
      int index = Vertex.AttributeNames.IndexOf(a);
      if (index >= 0)
        return index;
      return base.GetAttributeIndex(a);
    }

    public override string GetAttributeName(int a)
    {
      if (a >= 0 && a < 3)
        return Vertex.AttributeNames.GetName(a);
      return base.GetAttributeName(a);
    }

    public override int GetAttributeCount()
    {
      return 3;
    }

    /// <summary>
    /// Connections are read into the existing list instead of a new one.
    /// </summary>
    public override bool SetAttribute(int a, AttributeReader b)
    {
      switch ((VertexAttribute) a) {
        case VertexAttribute.Position:
          this.Position = Vector22.Read(b);
          return true;
        case VertexAttribute.IsActive:
          this.IsActive = ReaderExtensions.ReadBool(b);
          return true;
        case VertexAttribute.Connections:
          ResizableArray<int>.DeserializeItems(b, this.Connections);
          return true;
        default:
          return base.SetAttribute(a, b);
      }
    }

    public override bool GetAttribute(int a, AttributeWriter b)
    {
      switch ((VertexAttribute) a) {
        case VertexAttribute.Position:
          Vector22.Write(b, this.Position);
          return true;
        case VertexAttribute.IsActive:
          b.Write(this.IsActive);
          return true;
        case VertexAttribute.Connections:
          ResizableArray<int>.SerializeItems(b, this.Connections);
          return true;
        default:
          return base.GetAttribute(a, b);
      }
    }

    /// <summary>
    /// Zero position and an empty connection list match what the constructor sets, so skipping them
    /// on write still restores the same values.
    /// </summary>
    public override bool IsDefaultAttribute(int a)
    {
      switch ((VertexAttribute) a) {
        case VertexAttribute.Position:
          return this.Position == Vector22.Zero;
        case VertexAttribute.IsActive:
          // The default is true, so a true value is not saved; only inactive vertices write this
          // attribute.
          return this.IsActive;
        case VertexAttribute.Connections:
          return this.Connections.Count == 0;
        default:
          return base.IsDefaultAttribute(a);
      }
    }

    /// <summary>
    /// Dereferences the vertex, so converting a null Vertex throws a NullReferenceException.
    /// </summary>
    public static implicit operator Vector22(Vertex a)
    {
      return a.Position;
    }

    public static bool operator ==(Vertex a, Vertex b)
    {
      if (ReferenceEquals((object) a, (object) b))
        return true;
      if (ReferenceEquals((object) a, (object) null) ||
          ReferenceEquals((object) b, (object) null))
        return false;
      if (!(a.Position == b.Position))
        return false;
      // Only the number of connections is compared, not which indices they are.
      return a.Connections.Count == b.Connections.Count;
    }

    public static bool operator !=(Vertex a, Vertex b)
    {
      if (ReferenceEquals((object) a, (object) b))
        return false;
      if (ReferenceEquals((object) a, (object) null) ||
          ReferenceEquals((object) b, (object) null))
        return true;
      // Mirrors == exactly, and must stay its negation.
      if (a.Position == b.Position)
        return !(a.Connections.Count == b.Connections.Count);
      return true;
    }

    /// <summary>
    /// The new position comes from the point argument, not from the vertex's current position; this
    /// lets Polyline write a transformed source point into a different target vertex. The matrix is
    /// cast to Matrix2 before use.
    /// </summary>
    public static Vertex Transform(Vertex a, Matrix3x3 b, Vector22 point)
    {
      // Overwrites the position of the given vertex in place and returns that same object, not a
      // copy.
      Vector22.Transform(out a.Position, (Matrix2) b, ref point);
      return a;
    }

    /// <summary>
    /// Same as the overload above, except the source point is passed by reference.
    /// </summary>
    public static Vertex Transform(Vertex a, Matrix3x3 b, ref Vector22 point)
    {
      Vector22.Transform(out a.Position, (Matrix2) b, ref point);
      return a;
    }

    /// <summary>
    /// These are the same defaults that IsDefaultAttribute checks for.
    /// </summary>
    public Vertex()
    {
      bq.Bootstrap.pbr();
      this.Position = Vector22.Zero;
      this.IsActive = true;
      this.Connections = new ResizableArray<int>();
    }

    static Vertex()
    {
      bq.Bootstrap.pbr();
      Vertex.AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(75806), StringTable.pae(75816), StringTable.pae(75834) });
    }
  }
}
