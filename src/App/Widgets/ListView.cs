/*
 * A flow-layout container that tracks one selected ListViewItem among its children and reports
 * pointer activity on those items through one SelectionChanged event, tagged with a
 * ListViewEventKind. Each ListViewItem added as a child has its StateChanged hooked to
 * HandleChildEvent. That handler turns enter, leave, down, up, click and double-click into events,
 * and on click it selects the item. SelectWidget is the single place where SelectedItem changes:
 * the SetSelectedItem setter, SelectByName, RemoveWidget and clicks all go through it, and it
 * flips the items' Selected flags and raises the change. Selectable2 gates every selection change
 * and is the one attribute this class adds to the table.
 */
using Elements;
using Alignment = Core2.Alignment;
using App.Widgets;
using Core2;
using Components;
using Serialization;
using Data2;
using Resources;
using Catalogs;
using Geometry;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace App.Widgets
{
public class ListView : FlowLayout
{
    public        const    string                                               ListViewKey     ="list_view";
    
    /// <summary>
    /// Changed only by SelectWidget, and cleared in Dispose.
    /// </summary>
    protected             ListViewItem                                         SelectedItem;
    /// <summary>
    /// When false, SelectWidget leaves the current selection as it is and raises nothing.
    /// </summary>
    protected             bool                                                 Selectable2;
    protected             ListViewEventHandler                                 SelectionChangedDelegate;
    
    private   static      AttributeNameTable                                   attributeNames;
    
    public ListView()
    {
        Selectable2 = true;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ListViewItem GetSelectedItem()
    {
        return (SelectedItem);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void SetSelectedItem(ListViewItem a)
    {
        SelectWidget(a);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public bool GetSelectable()
    {
        return (Selectable2);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void SetSelectable(bool a)
    {
        Selectable2 = (a);
    }
    
    public   event                            ListViewEventHandler               SelectionChanged
    {
        add
        {
            // Removing before combining stops a handler from being registered twice: adding the
            // same handler again still leaves one copy in the invocation list.
            SelectionChangedDelegate = (ListViewEventHandler)System.Delegate.Remove(SelectionChangedDelegate, value);
            SelectionChangedDelegate = (ListViewEventHandler)System.Delegate.Combine(SelectionChangedDelegate, value);
        }
        remove
        {
            SelectionChangedDelegate = (ListViewEventHandler)System.Delegate.Remove(SelectionChangedDelegate, value);
        }
    }

    public    override     string                                               GetTypeName()
    {
        return (db.StringTable.Get(40276));
    }
    
    public    override     void                                                 Dispose()
    {
        base.Dispose();
        // Dropping the selection and every handler after the base dispose releases this list's
        // references to items and listeners.
        SelectedItem = null;
        SelectionChangedDelegate = null;
    }
    
    /// <summary>
    /// These values must stay in step with IsDefaultAttribute, which reports solid, not click-through,
    /// center-aligned and selectable as the defaults.
    /// </summary>
    public    override     void                                                 Expose()
    {
        base.Expose();
        solid = true;
        clickThrough = false;
        HorizontalAlign = Alignment.Center;
        Selectable2 = true;
    }
    
    public    override     ICopyable                                            Copy(ICopyable a)
    {
        // The base copy runs first. After that, only Selectable2 is taken from a ListView source;
        // the selected item is not copied. Returning this lets Clone chain the call.
        base.Copy(a);
        ListView b=a as ListView;
        if(b != null)
        {
            Selectable2 = (b.GetSelectable());
        }
        return this;
    }
    
    public    override     ICopyable                                            Clone()
    {
        return (new ListView().Copy(this));
    }

    public    override     void                                                 OnChildAdded(SceneNode a)
    {
        base.OnChildAdded(a);
        ListViewItem b=a as ListViewItem;
        if(b != null)
        {
            // Each ListViewItem child sends its pointer state changes to HandleChildEvent. Other
            // child types are laid out but not tracked.
            b.StateChanged+=new PointerEventHandler(HandleChildEvent);
        }
    }
    
    public    override     void                                                 OnChildRemoved(SceneNode a)
    {
        base.OnChildRemoved(a);
        ListViewItem b=a as ListViewItem;
        if(b != null)
        {
            // A new delegate for the same target and method compares equal to the one added in
            // OnChildAdded, so this removes it.
            b.StateChanged-=new PointerEventHandler(HandleChildEvent);
        }
    }
    
    protected override     void                                                 OnUpdate(float a)
    {
        base.OnUpdate(a);
    }

    public    override     int                                                  GetAttributeIndex(string a)
    {
        // Names in this class's table map to indexes that start at 23. GetAttributeCount returns
        // 24 and GetAttributeName accepts only 23, so just the table's first name is exposed.
        // Unknown names fall through to the base.
        int b=attributeNames.IndexOf(a);
        if(b >= 0)
        {
            return (b + 23);
        }
        return (base.GetAttributeIndex(a));
    }
    
    public    override     string                                               GetAttributeName(int a)
    {
        if(a >= 23 && a < 24)
        {
            return (attributeNames.GetName(a - 23));
        }
        return (base.GetAttributeName(a));
    }
    
    public    override     int                                                  GetAttributeCount()
    {
        return (24);
    }
    
    public    override     bool                                                 SetAttribute(int a, AttributeReader b)
    {
        // The index is cast to ListViewAttribute. Any value other than Selectable is handed to the
        // base.
        switch((ListViewAttribute)a)
        {
        case ListViewAttribute.Selectable:
            Selectable2 = b.ReadBool();
            return (true);
        default:
            return (base.SetAttribute(a, b));
        }
    }

    public    override     bool                                                 GetAttribute(int a, AttributeWriter b)
    {
        switch((ListViewAttribute)a)
        {
        case ListViewAttribute.Selectable:
        {
            b.Write((bool)(Selectable2));
            return (true);
        }
        default:
            return (base.GetAttribute(a, b));
        }
    }
    
    /// <summary>
    /// The Selectable case, and the click-through, solid and horizontal-align checks, must match the
    /// values Expose sets; a value that differs from them is treated as not default.
    /// </summary>
    public    override     bool                                                 IsDefaultAttribute(int a)
    {
        // The same index is tried in turn as a ListViewAttribute, a CommonAttribute and a
        // FlowLayoutAttribute. An index that matches none of the listed cases falls through to the
        // base.
        switch((ListViewAttribute)a)
        {
        case ListViewAttribute.Selectable:
        {
            return ((bool)(Selectable2));
        }
        default:
        {
            switch((CommonAttribute)a)
            {
            case CommonAttribute.ClickThrough:
                return (!clickThrough);
            case CommonAttribute.Solid:
                return (solid);
            default:
                {
                    switch((FlowLayoutAttribute)a)
                    {
                    case FlowLayoutAttribute.HorizontalAlign:
                        return (HorizontalAlign==Alignment.Center);
                    }
                    break;
                }
            }
            break;
        }
        }
        return (base.IsDefaultAttribute(a));
    }

    public    virtual      void                                                 HandleChildEvent(Widget a, PointerEventKind b, ShapeState g)
    {
        // o is null when the sender is not a ListViewItem, and it is still passed to handlers.
        // Pointer kinds that are not listed are ignored.
        ListViewItem o=a as ListViewItem;
        switch(b)
        {
        case PointerEventKind.Enter:
        {
            if(SelectionChangedDelegate != null)
            {
                SelectionChangedDelegate(this, ListViewEventKind.ItemEnter, o);
            }
        }
        break;
        case PointerEventKind.Leave:
        {
            if(SelectionChangedDelegate != null)
            {
                SelectionChangedDelegate(this, ListViewEventKind.ItemLeave, o);
            }
        }
        break;
        case PointerEventKind.Down:
        {
            if(SelectionChangedDelegate != null)
            {
                SelectionChangedDelegate(this, ListViewEventKind.ItemDown, o);
            }
        }
        break;
        case PointerEventKind.Up:
        {
            if(SelectionChangedDelegate != null)
            {
                SelectionChangedDelegate(this, ListViewEventKind.ItemUp, o);
            }
        }
        break;
        case PointerEventKind.Click:
        {
            // A click selects only while the list is effectively enabled, but ItemClick is raised
            // either way. When the selection does change, SelectionChanged fires first and
            // ItemClick follows.
            if(effectiveEnabled)
            {
                SelectWidget(o);
            }
            if(SelectionChangedDelegate != null)
            {
                SelectionChangedDelegate(this, ListViewEventKind.ItemClick, o);
            }
        }
        break;
        case PointerEventKind.DoubleClick:
        {
            if(SelectionChangedDelegate != null)
            {
                SelectionChangedDelegate(this, ListViewEventKind.ItemDoubleClick, o);
            }
        }
        break;
        }
        return;
    }
    
    public            int                                                  CountWidgets()
    {
        int aCount=0;
        // Counts the children that ForEachChild visits as ListViewItem.
        ForEachChild<ListViewItem>((ListViewItem theWidget)=>
        {
            aCount++;
        }
        );
        return (aCount);
    }
    
    public            ListViewItem                                         AddWidget(string a, string b, bool g)
    {
        // The item is allocated by name from the texture catalog. Null is returned when nothing is
        // allocated or the result is not a ListViewItem. b becomes the key that FindWidget later
        // matches.
        ListViewItem o=Catalogs.TextureCatalog.Instance.Allocate(a) as ListViewItem;
        if(o == null)
        {
            return (null);
        }
        o.SetKey(b);
        return (AddWidget(o, g));
    }
    
    public            ListViewItem                                         AddWidget(ListViewItem a, bool b)
    {
        // An item that already has a parent is refused, so an item cannot be added twice or taken
        // from another container. Passing true for b runs UpdateState right away.
        if(a == null || a.GetParent() != null)
        {
            return (null);
        }
        AddChild(a);
        if(b)
        {
            UpdateState();
        }
        return (a);
    }
    
    public            bool                                                 RemoveWidget(string a)
    {
        ListViewItem b=FindWidget(a);
        if(b == null)
        {
            return (false);
        }
        return (RemoveWidget(b));
    }
    
    public            bool                                                 RemoveWidget(ListViewItem a)
    {
        if(a == null)
        {
            return (false);
        }
        // This is a reference comparison. Removing the selected item first deselects it through
        // SelectWidget, which, while Selectable2 is true, raises SelectionChanged with null before
        // the child is removed.
        if((object)a == (object)SelectedItem)
        {
            SelectWidget(null);
        }
        RemoveChild(a);
        return (true);
    }
    
    public            ListViewItem                                         FindWidget(string a)
    {
        // Keys are compared by string value with ==.
        return (FindChild<ListViewItem>((ListViewItem theWidget)=>
        {
            return (theWidget.GetKey() == a);
        }
        ));
    }
    
    public            bool                                                 SelectByName(string a)
    {
        // An unknown name makes FindWidget return null, which clears the selection. The result is
        // still true, because SelectWidget returns true in every case.
        return (SelectWidget(FindWidget(a)));
    }
    
    public            bool                                                 SelectWidget(ListViewItem a)
    {
        // An item that is not a child is treated as null, so passing a stranger clears the
        // selection instead of selecting it.
        if(FindChildNode(a) == null)
        {
            a = null;
        }
        // Nothing happens when the item is already selected or the list is not selectable.
        // Otherwise the old item's Selected flag is cleared, the new item is flagged and passed to
        // NudgeToFit, and handlers receive the new item, which may be null.
        if((object)SelectedItem != (object)a)
        {
            if(Selectable2)
            {
                if(SelectedItem != null)
                {
                    SelectedItem.Selected = false;
                }
                SelectedItem = a;
                if(SelectedItem != null)
                {
                    SelectedItem.Selected = true;
                    NudgeToFit(a);
                }
                if(SelectionChangedDelegate != null)
                {
                    SelectionChangedDelegate(this, ListViewEventKind.SelectionChanged, a);
                }
            }
        }
        // The return value carries no information: it is true whether or not anything changed.
        return (true);
    }
    
    public            void                                                 ResizeToMaxWidth()
    {
        if(children2.Count == 0)
        {
            return;
        }
        // Starting from the list's own width means no item is set narrower than the list. Example:
        // in a list 100 wide, items 80 and 120 both become 120, and items 40 and 60 both become
        // 100.
        int aMaxWidth=Width();
        ForEachChild<Widget>((Widget theWidget)=>
        {
            if(aMaxWidth < theWidget.Width())
            {
                aMaxWidth = theWidget.Width();
            }
        }
        );
        ForEachChild<Widget>((Widget theWidget)=>
        {
            theWidget.SetWidth(aMaxWidth);
        }
        );
    }
    
    public            void                                                 ApplyItemSize(Size a)
    {
        if(children2.Count == 0)
        {
            return;
        }
        // Every child visited as a Widget, not only ListViewItem children, gets the same extent.
        // An empty list returns early.
        ForEachChild<Widget>((Widget theWidget)=>
        {
            theWidget.SetExtent(a);
        }
        );
    }
    
    static ListView()
    {
        // The table is built from one string-table entry, which gives the single name that
        // GetAttributeIndex offsets to 23.
        attributeNames = new AttributeNameTable(db.StringTable.Get(40298));
    }
}
}
