/*
 * Draws a progress-bar strip between two Neuron elements, stretched and turned to join their
 * origins. Its texture cells are chosen by the link's kind, its flip flag and whether the world is
 * enabled. SetNeuron sets bit 32768, and the Kind and Flipped properties set bit 16384.
 * OnStateUpdate runs a fixed sequence of steps in which UpdateLinkPosition and UpdateNeuronPoints
 * act only when their bits are set.
 */
#region Using Directives

using System.ComponentModel;

using App.Drawing;
using Core2;
using Data2;
using db;
using Geometry;
using Serialization;

#endregion

namespace Beams
{
  public class NeuronLink : ProgressBar
  {
    public const string LinkTag = "neuronet.link";
    protected NeuronKind KindValue = NeuronKind.Neutral;
    /// <summary>
    /// Selects the second texture cell for excitatory and inhibitory links: true gives 1 and false
    /// gives 2.
    /// </summary>
    protected bool FlippedValue = true;
    protected int Index;
    /// <summary>
    /// The two linked neurons; the link runs from the first to the second and is placed only once
    /// both are set.
    /// </summary>
    protected Neuron[] Neurons = new Neuron[2];
    private static readonly AttributeNameTable AttributeNames;

    public Neuron GetNeuron(int a)
    {
      return this.Neurons[a];
    }

    /// <summary>
    /// Reference comparison, so only assigning a different object sets bit 32768 and moves the
    /// link.
    /// </summary>
    public void SetNeuron(int a, Neuron b)
    {
      if (ReferenceEquals((object) this.Neurons[a], (object) b))
        return;
      this.Neurons[a] = b;
      this.MarkDirty(32768U);
    }

    [Category("5.Neuron")]
    public NeuronKind Kind
    {
      get { return this.KindValue; }
      set
      {
        if (this.KindValue == value)
          return;
        this.KindValue = value;
        this.MarkDirty(16384U);
      }
    }

    [Category("5.Neuron")]
    public bool Flipped
    {
      get { return this.FlippedValue; }
      set
      {
        if (this.FlippedValue == value)
          return;
        this.FlippedValue = value;
        this.MarkDirty(16384U);
      }
    }

    public int GetIndex()
    {
      return this.Index;
    }

    public void SetIndex(int a)
    {
      this.Index = a;
    }

    public override string GetTypeName()
    {
      return StringTable.pae(75868);
    }

    /// <summary>
    /// Resets fields directly, so no dirty bits are set here.
    /// </summary>
    public override void Expose()
    {
      base.Expose();
      this.KindValue = NeuronKind.Neutral;
      this.FlippedValue = true;
      for (int index = 0; index < this.Neurons.Length; ++index)
        this.Neurons[index] = (Neuron) null;
      this.Index = 0;
    }

    /// <summary>
    /// Kind and Flipped go through the properties so a change sets bit 16384; the neurons and the
    /// index are not copied.
    /// </summary>
    public override ICopyable Copy(ICopyable a)
    {
      NeuronLink other = a as NeuronLink;
      if (other != null) {
        this.Kind = other.KindValue;
        this.Flipped = other.FlippedValue;
      }
      return base.Copy(a);
    }

    public override ICopyable Clone()
    {
      return (ICopyable) new NeuronLink().Copy((ICopyable) this);
    }

    /// <summary>
    /// Placement runs before the later geometry steps and the texture-cell choice in the same pass;
    /// each guarded step returns early when its bits are clear.
    /// </summary>
    protected override void OnStateUpdate()
    {
      this.UpdateWorldState();
      this.UpdateLinkPosition();
      this.RefreshGeometry();
      this.UpdateTransformedShape();
      this.UpdateNeuronPoints();
      this.RebuildVertices();
    }

    protected override void OnDraw(ShapeRenderer a)
    {
      base.OnDraw(a);
    }

    public override int GetAttributeIndex(string a)
    {
      int index = NeuronLink.AttributeNames.IndexOf(a);
      if (index >= 0)
        return index + 17;
      return base.GetAttributeIndex(a);
    }

    public override string GetAttributeName(int a)
    {
      if (a >= 17 && a < 19)
        return NeuronLink.AttributeNames.GetName(a - 17);
      return base.GetAttributeName(a);
    }

    public override int GetAttributeCount()
    {
      return 19;
    }

    /// <summary>
    /// Reads assign the fields directly and set no dirty bit.
    /// </summary>
    public override bool SetAttribute(int a, AttributeReader b)
    {
      switch ((NeuronLinkAttribute) a) {
        case NeuronLinkAttribute.Kind:
          this.KindValue = (NeuronKind) ReaderExtensions.ReadInt16(b);
          return true;
        case NeuronLinkAttribute.Flipped:
          this.FlippedValue = ReaderExtensions.ReadBool(b);
          return true;
        default:
          return base.SetAttribute(a, b);
      }
    }

    public override bool GetAttribute(int a, AttributeWriter b)
    {
      switch ((NeuronLinkAttribute) a) {
        case NeuronLinkAttribute.Kind:
          b.Write((short) this.KindValue);
          return true;
        case NeuronLinkAttribute.Flipped:
          b.Write(this.FlippedValue);
          return true;
        default:
          return base.GetAttribute(a, b);
      }
    }

    /// <summary>
    /// Flipped counts as default when true, the field's initial value.
    /// </summary>
    public override bool IsDefaultAttribute(int a)
    {
      switch ((NeuronLinkAttribute) a) {
        case NeuronLinkAttribute.Kind:
          return this.KindValue == NeuronKind.Neutral;
        case NeuronLinkAttribute.Flipped:
          return this.FlippedValue;
        default:
          return base.IsDefaultAttribute(a);
      }
    }

    /// <summary>
    /// Needs bit 32768 and both neurons. Centres the link between them, turns it along the
    /// direction from the first to the second, and stretches x so the texture cell spans the
    /// distance: neurons 120 apart with a cell width of 40 give scale 3. PivotRotation children
    /// copy the origin and angle and take the scale as their pivot.
    /// </summary>
    protected void UpdateLinkPosition()
    {
      if ((this.dirtyFlags & 32768U) == 0U || this.Neurons[0] == null ||
          this.Neurons[1] == null)
        return;

      this.SetOrigin(Vector22.Lerp(this.Neurons[0].GetOrigin(), this.Neurons[1].GetOrigin(), 0.5f));
      Vector22 delta = this.Neurons[1].GetOrigin() - this.Neurons[0].GetOrigin();
      this.SetAngle(Vector22.Angle(delta));
      if (this.texture != null) {
        this.SetScale(new Vector22(delta.Length() / this.texture.CellWidth(), 1f));
      }
      this.ChildSet.ForEachKey<PivotRotation>((System.Action<PivotRotation>) (rotation =>
      {
        rotation.SetOrigin(this.GetOrigin());
        rotation.SetAngle(this.GetAngle());
        rotation.SetPivot(this.GetScale());
      }));
    }

    /// <summary>
    /// Runs when the mask, which includes bit 16384, matches and a texture exists. The first
    /// ToIndex argument is 0, 1 or 2 for neutral, excitatory and inhibitory, or 3 when the world is
    /// disabled. The from cell uses 0 as the second argument and the to cell uses 1, or 2 for an
    /// unflipped excitatory or inhibitory link; any other kind while enabled keeps raw indices 0
    /// and 1.
    /// </summary>
    protected void UpdateNeuronPoints()
    {
      if ((this.dirtyFlags & 16400U) == 0U || this.texture == null)
        return;
      uint fromIndex = 0U;
      uint toIndex = 1U;
      if (this.IsWorldEnabled()) {
        if (this.KindValue == NeuronKind.Neutral) {
          fromIndex = this.texture.ToIndex(0U, 0U);
          toIndex = this.texture.ToIndex(0U, 1U);
        } else if (this.KindValue == NeuronKind.Excitatory) {
          fromIndex = this.texture.ToIndex(1U, 0U);
          toIndex = this.texture.ToIndex(1U, this.FlippedValue ? 1U : 2U);
        } else if (this.KindValue == NeuronKind.Inhibitory) {
          fromIndex = this.texture.ToIndex(2U, 0U);
          toIndex = this.texture.ToIndex(2U, this.FlippedValue ? 1U : 2U);
        }
      } else {
        fromIndex = this.texture.ToIndex(3U, 0U);
        toIndex = this.texture.ToIndex(3U, 1U);
      }
      this.SetFromIndex(fromIndex);
      this.SetToIndex(toIndex);
    }

    public NeuronLink()
    {
      bq.Bootstrap.pbr();
    }

    static NeuronLink()
    {
      bq.Bootstrap.pbr();
      // Table order fixes which name maps to 17 and which to 18.
      NeuronLink.AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(75898), StringTable.pae(75920) });
    }
  }
}
