/*
 * Holds a graph of vertices, each with a connection list, and keeps a world-space copy of them. It
 * also exposes two handler calls that run named scripts with a pair of vertex indices. Vertex
 * edits set dirty bit 256 and activation-script renames set bit 512. RefreshScripts, run from
 * OnStateUpdate, turns those bits into a transformed Links polyline, new bounds and a resolved
 * CellGrid2. ActivateAt then restyles that grid's cells near a point. Attributes are read and
 * written by index through a name table offset past the base class's indices, and the wire drawing
 * labels each vertex with its index.
 */
using Alignment = Core2.Alignment;
using ResourceManager = Resources.ResourceManager;
#region Using Directives

using System;

using App.Drawing;
using App.Geometry;
using Core2;
using Data2;
using db;
using Enumerators;
using Execution;
using Geometry;
using Maze.Graph;
using Model;
using Resources;
using Serialization;

#endregion

namespace Beams
{
  public class MazeNetwork : SchematicElement, IScriptable, ICornerPoints
  {
    public const string MazeTag = "maze";

    /// <summary>
    /// Script container added as a child in Expose; both handler calls run their named scripts
    /// through it.
    /// </summary>
    protected ScriptContainer Scripts = new ScriptContainer();
    /// <summary>
    /// Vertex positions in local space plus each vertex's connection list; SetVertices copies into
    /// this instance rather than replacing it.
    /// </summary>
    protected Polyline Vertices = new Polyline();
    /// <summary>
    /// World-space copy of Vertices, rebuilt by RefreshScripts with WorldMatrix; drawing reads
    /// positions from here but connections from Vertices.
    /// </summary>
    protected Polyline Links;
    /// <summary>
    /// Reach passed to ForEachWithin in ActivateAt; the constructor sets 50, the value
    /// IsDefaultAttribute treats as default.
    /// </summary>
    protected float Speed;

    protected string FirstHandlerName;
    protected string SecondHandlerName;
    protected string ActivationScriptName;
    /// <summary>
    /// Grid found by ActivationScriptName under the parent; it stays null until resolved or when
    /// nothing matches, and then ActivateAt does nothing.
    /// </summary>
    protected CellGrid2 ActivationScriptRef;

    private static readonly AttributeNameTable AttributeNames;

    public ScriptContainer ScriptModule { get { return this.Scripts; } }

    public string GetFirstHandlerName()
    {
      return this.FirstHandlerName;
    }

    public void SetFirstHandlerName(string a)
    {
      this.FirstHandlerName = a;
    }

    public string GetSecondHandlerName()
    {
      return this.SecondHandlerName;
    }

    public void SetSecondHandlerName(string a)
    {
      this.SecondHandlerName = a;
    }

    public Polyline GetVertices()
    {
      return this.Vertices;
    }

    /// <summary>
    /// Copies into the existing polyline so the instance added as a child in Expose stays the same
    /// object; passing that same instance skips the copy. A copy sets bit 256 for RefreshScripts.
    /// </summary>
    public void SetVertices(Polyline a)
    {
      if (this.Vertices != a) {
        this.Vertices.Copy((ICopyable) a);
        this.MarkDirty(256U);
      }
    }

    public string GetActivationScriptName()
    {
      return this.ActivationScriptName;
    }

    /// <summary>
    /// Only a real change sets bit 512, so the grid lookup in RefreshScripts reruns only after a
    /// rename.
    /// </summary>
    public void SetActivationScriptName(string a)
    {
      if (this.ActivationScriptName != a) {
        this.ActivationScriptName = a;
        this.MarkDirty(512U);
      }
    }

    public float GetSpeed()
    {
      return this.Speed;
    }

    public void SetSpeed(float a)
    {
      this.Speed = a;
    }

    public override string GetTypeName()
    {
      return StringTable.pae(75504);
    }

    public override void Dispose()
    {
      base.Dispose();
    }

    /// <summary>
    /// Adds the script container and vertex polyline before the base call, then clears the three
    /// names; clearing the activation name sets bit 512 only if it was not already empty.
    /// </summary>
    public override void Expose()
    {
      this.Add((ICopyable) this.Scripts);
      this.Add((ICopyable) this.Vertices);
      base.Expose();
      this.SetActivationScriptName(string.Empty);
      this.SetFirstHandlerName(string.Empty);
      this.SetSecondHandlerName(string.Empty);
    }

    /// <summary>
    /// Copies names and speed through the setters, so a changed activation name is looked up again
    /// on the next refresh, then lets the base copy the rest.
    /// </summary>
    public override ICopyable Copy(ICopyable a)
    {
      MazeNetwork other = a as MazeNetwork;
      if (other != null) {
        this.SetActivationScriptName(other.ActivationScriptName);
        this.SetFirstHandlerName(other.FirstHandlerName);
        this.SetSecondHandlerName(other.SecondHandlerName);
        this.SetSpeed(other.Speed);
      }
      return base.Copy(a);
    }

    public override ICopyable Clone()
    {
      return (ICopyable) new MazeNetwork().Copy((ICopyable) this);
    }

    /// <summary>
    /// For each vertex, draws a segment from its world position halfway toward each connected
    /// vertex, so a connection listed on both ends shows as one full line. Count is the smaller of
    /// the two polyline sizes so neither is read past its end, and connections whose Links point is
    /// null are skipped. Each vertex is then labelled with its index in a 32 by 32 box at its
    /// position.
    /// </summary>
    protected override void OnDrawWire(ShapeRenderer a, Color2 b)
    {
      int count = Math.Min(this.Vertices.Count, this.Links.Count);
      for (int i = 0; i < count; ++i) {
        Vertex start = this.Links.GetItemAt(i);
        ResizableArray<int> connections = this.Vertices.GetItemAt(i).GetConnections();
        using (ArrayEnumerator<int> enumerator = connections.GetFastEnumerator()) {
          while (enumerator.MoveNext()) {
            int current = enumerator.Current;
            Vertex end = this.Links.GetPoint(current);
            if (!(end == (Vertex) null))
              a.DrawSegment((Vector22) start, Vector22.Lerp((Vector22) start, (Vector22) end, 0.5f), b);
          }
        }
      }
      FontAsset font = ResourceManager.Instance.LoadSprite(StringTable.pae(75516));
      for (int index = 0; index < count; ++index) {
        Vertex label = this.Links.GetItemAt(index);
        a.DrawText(new Bounds((Vector22) label, new Size2(32f, 32f)), index.ToString(), font, b, (Alignment)(-1), (VerticalAlignment)(-1), false);
      }
    }

    /// <summary>
    /// Runs the base update first, then rebuilds world geometry and the grid reference when their
    /// dirty bits are set.
    /// </summary>
    protected override void OnStateUpdate()
    {
      base.OnStateUpdate();
      this.RefreshScripts();
    }

    /// <summary>
    /// Own names map to indices 10 and up: the name at table position 2 gives 12. Unknown names
    /// fall through to the base class.
    /// </summary>
    public override int GetAttributeIndex(string a)
    {
      int index = MazeNetwork.AttributeNames.IndexOf(a);
      if (index >= 0)
        return index + 10;
      return base.GetAttributeIndex(a);
    }

    /// <summary>
    /// Indices 10 to 13 belong to this class's four names; anything else is answered by the base.
    /// </summary>
    public override string GetAttributeName(int a)
    {
      if (a >= 10 && a < 14)
        return MazeNetwork.AttributeNames.GetName(a - 10);
      return base.GetAttributeName(a);
    }

    public override int GetAttributeCount()
    {
      return 14;
    }

    /// <summary>
    /// Handler names are assigned straight to their fields, while the activation name goes through
    /// its setter so a change sets bit 512.
    /// </summary>
    public override bool SetAttribute(int a, AttributeReader b)
    {
      switch ((MazeAttribute) a) {
        case MazeAttribute.ActivationScript:
          this.SetActivationScriptName(ReaderExtensions.ReadString(b));
          return true;
        case MazeAttribute.Speed:
          this.SetSpeed(ReaderExtensions.ReadSingle(b));
          return true;
        case MazeAttribute.FirstHandler:
          this.FirstHandlerName = ReaderExtensions.ReadString(b);
          return true;
        case MazeAttribute.SecondHandler:
          this.SecondHandlerName = ReaderExtensions.ReadString(b);
          return true;
        default:
          return base.SetAttribute(a, b);
      }
    }

    public override bool GetAttribute(int a, AttributeWriter b)
    {
      switch ((MazeAttribute) a) {
        case MazeAttribute.ActivationScript:
          b.Write(this.ActivationScriptName);
          return true;
        case MazeAttribute.Speed:
          b.Write(this.Speed);
          return true;
        case MazeAttribute.FirstHandler:
          b.Write(this.FirstHandlerName);
          return true;
        case MazeAttribute.SecondHandler:
          b.Write(this.SecondHandlerName);
          return true;
        default:
          return base.GetAttribute(a, b);
      }
    }

    /// <summary>
    /// Speed counts as default only at exactly 50, the constructor's value; names are default when
    /// null or empty.
    /// </summary>
    public override bool IsDefaultAttribute(int a)
    {
      switch ((MazeAttribute) a) {
        case MazeAttribute.ActivationScript:
          return string.IsNullOrEmpty(this.ActivationScriptName);
        case MazeAttribute.Speed:
          return this.Speed.Equals(50f);
        case MazeAttribute.FirstHandler:
          return string.IsNullOrEmpty(this.FirstHandlerName);
        case MazeAttribute.SecondHandler:
          return string.IsNullOrEmpty(this.SecondHandlerName);
        default:
          return base.IsDefaultAttribute(a);
      }
    }

    Vector22 ICornerPoints.GetElementAt(int a)
    {
      return (Vector22) this.Vertices.GetItemAt(a);
    }

    /// <summary>
    /// Leaves the dirty bit unset when the point does not move, so an unchanged drag does not force
    /// a world-space rebuild.
    /// </summary>
    void ICornerPoints.SetElementAt(int a, Vector22 b)
    {
      if (this.Vertices.GetItemAt(a).GetPosition() == b)
        return;
      this.Vertices.GetItemAt(a).SetPosition(b);
      this.MarkDirty(256U);
    }

    int ICornerPoints.GetCount()
    {
      return this.GetVertices().Count;
    }

    /// <summary>
    /// The 449 mask includes bit 256, so any vertex edit rebuilds Links from Vertices and
    /// WorldMatrix and resets Bounds from it. Bit 512 reruns the name lookup under the parent, and
    /// no match leaves the reference null.
    /// </summary>
    protected void RefreshScripts()
    {
      if (this.IsDirty(449U)) {
        Polyline.TransformInto(this.Links, this.WorldMatrix, this.Vertices);
        this.Bounds = this.Links.ToPathVector();
      }
      if (!this.IsDirty(512U))
        return;
      this.ActivationScriptRef = this.GetParent().FindDescendantByName<CellGrid2>(this.ActivationScriptName);
    }

    /// <summary>
    /// Runs the first handler script with this element and two vertex indices; MazeSlider passes
    /// the vertex it reached or held and the other end of its edge.
    /// </summary>
    public void CallFirstHandler(int a, int b)
    {
      this.Scripts.RunScript((ICopyable) this, this.FirstHandlerName, new object[2] { (object) a, (object) b });
    }

    public void CallSecondHandler(int a, int b)
    {
      this.Scripts.RunScript((ICopyable) this, this.SecondHandlerName, new object[2] { (object) a, (object) b });
    }

    /// <summary>
    /// Gives each cell that ForEachWithin finds for the point and Speed a transparent style, then
    /// visits the grid's children and marks the grid with bit 256 so it updates.
    /// </summary>
    public void ActivateAt(Vector22 a)
    {
      if (this.ActivationScriptRef == null)
        return;
      CellGrid2 grid = this.ActivationScriptRef;
      VertexGrid<Vector2Tagged> cells = grid.GetCells();
      Vector22 position = a;
      float speed = this.Speed;
      cells.ForEachWithin(position, speed, cell => cell.SetStyle(Color2.Transparent));
      grid.ForEachChild();
      grid.MarkDirty(256U);
    }

    public MazeNetwork()
    {
      // Runs before the remaining fields are set up, in both the instance and the static constructor.
      bq.Bootstrap.pbr();
      this.Links = new Polyline();
      this.Speed = 50f;
      this.FirstHandlerName = string.Empty;
      this.SecondHandlerName = string.Empty;
      this.ActivationScriptName = string.Empty;
    }

    /// <summary>
    /// Builds the four-name table used by the attribute methods; its order fixes which name maps to
    /// each index from 10 to 13.
    /// </summary>
    static MazeNetwork()
    {
      bq.Bootstrap.pbr();
      MazeNetwork.AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(75544), StringTable.pae(75554), StringTable.pae(75582), StringTable.pae(75628) });
    }
  }
}
