/*
 * A form widget that moves itself by pointer drags. OnDragStarted records the point where the drag
 * began, and each OnSizeChanged call shifts the widget's position by the distance from that point,
 * refreshes its state and flags the owning module. It also adds one attribute name, "Status",
 * numbered from MoveAttribute.Status. The attribute methods accept it and report it as default
 * without reading or writing any value.
 */
using System;

namespace App.Widgets
{
    using Geometry = global::Geometry;
    using Input = global::Input;
    public class MoveWindow : FormWidget
    {
        public const string MoveFormName = "MoveForm";
        protected Geometry.Point LastPosition;

        private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(
            new string[] { "Status" }
            );

        public MoveWindow()
            : base()
        {
            LastPosition = Geometry.Point.Zero;
        }

        public override string GetFormSubtype()
        {
            return "TransitFormArg";
        }

        public override Data2.ICopyable Copy(
            Data2.ICopyable source
            )
        {
            MoveWindow other = source as MoveWindow;
            return base.Copy(source);
        }

        public override void Expose()
        {
            base.Expose();
            // Resets the drag origin to zero, the same value a new instance starts with.
            LastPosition = Geometry.Point.Zero;
        }

        public override Data2.ICopyable Clone()
        {
            // A fresh instance is filled by Copy, which passes straight to the base class.
            return new MoveWindow().Copy(this);
        }

        public override void OnDragStarted(
            Input.PointerEvent pointerEvent,
            Geometry.Point point
            )
        {
            base.OnDragStarted(pointerEvent, point);
            LastPosition = point;
        }

        public override void OnSizeChanged(
            Geometry.Point point
            )
        {
            base.OnSizeChanged(point);
            // Example: a drag started at (10, 10) with the point now at (15, 12) moves the widget
            // by (5, 2). LastPosition is not updated here, so every offset is measured from the
            // drag's start point.
            SetPosition(Position() + point - LastPosition);
            UpdateState();
            Elements.Element module = Module;
            if (module != null)
            {
                // Flag 4 goes to the module only when the widget has one.
                module.AddPendingFlags(4u);
            }
        }

        public override int GetAttributeIndex(
            string name
            )
        {
            // Index 0 in the name table ("Status") becomes MoveAttribute.Status; names not in the
            // table go to the base class.
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
            {
                return index + (int)MoveAttribute.Status;
            }
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(
            int index
            )
        {
            // Only indices in the range [Status, Count) map back into the local table; all others
            // are resolved by the base class.
            if (index >= (int)MoveAttribute.Status && index < (int)MoveAttribute.Count)
            {
                return AttributeNames.GetName(index - (int)MoveAttribute.Status);
            }
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return (int)MoveAttribute.Count;
        }

        public override bool SetAttribute(
            int index,
            Serialization.AttributeReader reader
            )
        {
            MoveAttribute attribute = (MoveAttribute)index;
            // Status is reported as handled without taking anything from the reader.
            if (attribute == MoveAttribute.Status)
            {
                return true;
            }
            return base.SetAttribute(index, reader);
        }

        public override bool GetAttribute(
            int index,
            Serialization.AttributeWriter writer
            )
        {
            MoveAttribute attribute = (MoveAttribute)index;
            if (attribute == MoveAttribute.Status)
            {
                return true;
            }
            return base.GetAttribute(index, writer);
        }

        public override bool IsDefaultAttribute(
            int index
            )
        {
            MoveAttribute attribute = (MoveAttribute)index;
            if (attribute == MoveAttribute.Status)
            {
                return true;
            }
            return base.IsDefaultAttribute(index);
        }
    }
}
