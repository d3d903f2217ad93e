/*
 * Attaches a Direction-valued style to a link entity that refers to a NeuronLink, invalidating the
 * owner when the style changes. The style is carried through copies and stored as this class's
 * only attribute, at index 1 as a 16-bit value.
 */
#region Using Directives

using Beams;
using Data2;
using db;
using Links;
using Serialization;

#endregion

namespace Maze.Views
{
  public class NeuronLinkView : EntityLink<NeuronLink>
  {
    /// <summary>
    /// Direction value; changes made through SetStyle invalidate the owner.
    /// </summary>
    protected Direction Style;
    private static readonly AttributeNameTable AttributeNames;

    public Direction GetStyle()
    {
      return this.Style;
    }

    /// <summary>
    /// Only a real change invalidates the owner; with no owner the value is just stored.
    /// </summary>
    public void SetStyle(Direction a)
    {
      if (this.Style != a) {
        this.Style = a;
        if (this.owner != null)
          this.owner.Invalidate();
      }
    }

    public override ICopyable Copy(ICopyable a)
    {
      NeuronLinkView other = a as NeuronLinkView;
      if (other != null) {
        this.SetStyle(other.GetStyle());
      }
      return base.Copy(a);
    }

    public override ICopyable Clone()
    {
      return (ICopyable) new NeuronLinkView().Copy((ICopyable) this);
    }

    /// <summary>
    /// The single name maps to index 1; other names go to the base.
    /// </summary>
    public override int GetAttributeIndex(string a)
    {
      int index = NeuronLinkView.AttributeNames.IndexOf(a);
      if (index >= 0)
        return index + 1;
      return base.GetAttributeIndex(a);
    }

    public override string GetAttributeName(int a)
    {
      if (a >= 1 && a < 2)
        return NeuronLinkView.AttributeNames.GetName(a - 1);
      return base.GetAttributeName(a);
    }

    public override int GetAttributeCount()
    {
      return 2;
    }

    /// <summary>
    /// Reads the 16-bit value through SetStyle, so a loaded change also invalidates the owner.
    /// </summary>
    public override bool SetAttribute(int a, AttributeReader b)
    {
      NeuronLinkViewAttribute attribute = (NeuronLinkViewAttribute) a;
      if (attribute == NeuronLinkViewAttribute.Style) {
        this.SetStyle((Direction) ReaderExtensions.ReadInt16(b));
        return true;
      }
      return base.SetAttribute(a, b);
    }

    public override bool GetAttribute(int a, AttributeWriter b)
    {
      NeuronLinkViewAttribute attribute = (NeuronLinkViewAttribute) a;
      if (attribute == NeuronLinkViewAttribute.Style) {
        b.Write((short) this.GetStyle());
        return true;
      }
      return base.GetAttribute(a, b);
    }

    public override bool IsDefaultAttribute(int a)
    {
      NeuronLinkViewAttribute attribute = (NeuronLinkViewAttribute) a;
      // Style is never reported as default, whatever its value.
      if (attribute == NeuronLinkViewAttribute.Style)
        return false;
      return base.IsDefaultAttribute(a);
    }

    public NeuronLinkView()
    {
      bq.Bootstrap.pbr();
    }

    static NeuronLinkView()
    {
      bq.Bootstrap.pbr();
      // One-name table backing index 1.
      NeuronLinkView.AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(75848) });
    }
  }
}
