/*
 * Acts as a drop target that answers a drag by matching the dragged object against its list of
 * condition cases. OnDragEnter and OnDragLeave toggle the Held flag that IsDragOver reports. While
 * an object hovers, OnDragOver marks the view state ready when a case matches the dragged owner's
 * key, or failing that its target name. On drop, OnDragDropped finds the case the same way and
 * runs its callback name as a script, with the key as the only argument. Both handlers act only
 * while WorldEnabled is set and the current page has the expected type name.
 */
using db;
using Serialization;
using Data2;
using Presentation;
using App.Cases;

namespace App.Drawing
{
    /// <summary>
    /// 基础拖拽动作
    /// </summary>
    public class DragSwitch : SensorObject, DropTarget
    {
        public const string DragSwitchKind = "drag_switch";

        #region 属性

        /// <summary>
        /// 响应事件集
        /// </summary>
        protected CaseList CaseTable = new CaseList();

        /// <summary>
        /// 是否正在拖拽
        /// </summary>
        protected bool Held;

        /// <summary>
        /// Holds one name, which maps to attribute index 17, directly after the base class's
        /// indices.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(37666)
        });

        #endregion

        #region "Method"

        public DragSwitch()
        {
        }

        /// <summary>
        /// 响应事件序列
        /// </summary>
        /// <returns></returns>
        public CaseList GetCaseTable()
        {
            return CaseTable;
        }
       

        #region "XmlSerialize"

        /// <summary>
        /// 序列化时的Type名称
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.pae(37608);
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public override void Expose()
        {
            // Registers the case list through Add before the base class exposes its own members;
            // the list is not carried through the attribute indices below.
            Add(CaseTable);
            base.Expose();
        }

        /// <summary>
        ///拷贝数据
        /// </summary>
        public override ICopyable Copy(ICopyable src)
        {
            // This override copies no field of its own; CaseTable is not copied here.
            return base.Copy(src);
        }

        //copy from this
        public override ICopyable Clone()
        {
            return (new DragSwitch()).Copy(this);
        }

        #endregion

        #region "AttributeIndexer"

        /// <summary>
        /// 属性索引
        /// </summary>
        public override int GetAttributeIndex(string attribName)
        {
            int fieldIdx = AttributeNames.IndexOf(attribName);
            if (fieldIdx >= 0)
            {
                // Example: the only name has table index 0 and becomes attribute 17.
                return fieldIdx + 17;
            }
            return base.GetAttributeIndex(attribName);
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public override string GetAttributeName(int attribIndex)
        {
            // The range 17 up to but not including 18 covers exactly the one own name.
            if (attribIndex >= 17 && attribIndex < 18)
            {
                return AttributeNames.GetName(attribIndex - 17);
            }
            return base.GetAttributeName(attribIndex);
        }

        /// <summary>
        /// 属性数量
        /// </summary>
        public override int GetAttributeCount()
        {
            // Highest own index 17 plus one.
            return 18;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        public override bool SetAttribute(int attribIndex, AttributeReader reader)
        {
            DragSwitchAttribute attrib = (DragSwitchAttribute)attribIndex;
            switch (attrib)
            {
                // Claims the index by returning true, so the base class never handles it; nothing
                // is read from the reader.
                case DragSwitchAttribute.HandlerArray:
                    return true;
            }
            return base.SetAttribute(attribIndex, reader);
        }

        /// <summary>
        ///取属性值
        /// </summary>
        public override bool GetAttribute(int attribIndex, AttributeWriter writer)
        {
            DragSwitchAttribute attrib = (DragSwitchAttribute)attribIndex;
            switch (attrib)
            {
                // Reports the index as handled without writing any value.
                case DragSwitchAttribute.HandlerArray:
                    return true;
            }
            return base.GetAttribute(attribIndex, writer);
        }

        /// <summary>
        /// 属性是否为默认值
        /// </summary>
        public override bool IsDefaultAttribute(int attribIndex)
        {
            DragSwitchAttribute attrib = (DragSwitchAttribute)attribIndex;
            switch (attrib)
            {
                // This attribute always reports default.
                case DragSwitchAttribute.HandlerArray:
                    return true;
            }
            return base.IsDefaultAttribute(attribIndex);
        }
        #endregion


        public virtual void OnDragEnter(ViewState kEventArg)
        {
            Held = true;
        }

        public virtual void OnDragLeave(ViewState kEventArg)
        {
            Held = false;
        }

        /// <summary>
        /// 拖拽处理事件
        /// </summary>
        public virtual void OnDragOver(ViewState kEventArg)
        {
            // Both checks must pass: the switch is enabled in the world and the current page has
            // the expected type name. Otherwise the hover is ignored and the ready flag is left as
            // it was.
            if (WorldEnabled && kEventArg.GetCurrentPage().GetTypeName() == StringTable.pae(37634))
            {
                // The page is also cast, so a page with the right type name but another class does
                // nothing.
                DragTargetAdapter dragged = kEventArg.GetCurrentPage() as DragTargetAdapter;
                if (dragged != null)
                {
                    // Lookup by key comes first, with the target name as the fallback. A case matching the
                    // key wins over one matching the other value.
                    ConditionCase kSwitchCase = CaseTable.FindCase(dragged.GetOwner().GetKey()) ?? CaseTable.FindCase(dragged.GetOwner().GetTargetName());
                    if (kSwitchCase != null)
                    {
                        // Only sets ready to true; this method never clears it when no case
                        // matches.
                        kEventArg.SetIsReady(true);
                    }
                }
            }
        }

        /// <summary>
        /// 触摸结束事件
        /// </summary>
        public virtual void OnDragDropped(ViewState kEventArg)
        {
            // The drop path compares the page against a different string-table entry than
            // OnDragOver does, so the two type checks are separate.
            if (WorldEnabled && kEventArg.GetCurrentPage().GetTypeName() == StringTable.pae(37650))
            {
                DragTargetAdapter dragged = kEventArg.GetCurrentPage() as DragTargetAdapter;
                if (dragged != null)
                {
                    // Same lookup as in OnDragOver: a match on the key is preferred over a match
                    // on the target name.
                    ConditionCase kSwitchCase = CaseTable.FindCase(dragged.GetOwner().GetKey()) ?? CaseTable.FindCase(dragged.GetOwner().GetTargetName());
                    if (kSwitchCase != null)
                    {
                        // Runs the matched case's callback with this switch and the dragged
                        // owner's key as its single argument. When no case matches, no script
                        // runs.
                        ScriptModule.RunScript(this, kSwitchCase.GetCallbackName(), new object[] { dragged.GetOwner().GetKey() });
                    }
                }
            }
        }

        bool DropTarget.IsDragOver()
        {
            // True between OnDragEnter and OnDragLeave.
            return Held;
        }

        #endregion
    }
}
