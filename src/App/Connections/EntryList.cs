/*
 * Holds CaseBranch items under the "constrains" key and ties them to the enclosing LinkGroup. The
 * Parent assigned through IChildNode feeds FindOwnerEntity, which climbs the parent chain to the
 * first LinkGroup. Add and Remove use that group to call MarkDirty(128u) before the base
 * collection changes. When the parent chain never reaches a LinkGroup, changes still go through
 * but no group is marked.
 */
using App.Drawing;
using Containers;
using Data2;

namespace App.Connections
{
    /// <summary>
    /// 约束集合
    /// </summary>
    public class EntryList : TypedItemCollection<CaseBranch>, IChildNode
    {
        /// <summary>
        /// 标签名
        /// </summary>
        public const string ConstraintsKey = "constrains";

        public EntryList() : base(ConstraintsKey)
        {
        }

        #region 域 - ParentItem
        /// <summary>
        /// Assigned only through the explicit IChildNode.Parent implementation. It stays null until
        /// then, and while it is null FindOwnerEntity returns null.
        /// </summary>
        protected ICopyable ParentItem;
        #endregion

        #region 属性 - Parent
        /// <summary>
        /// 父结点
        /// </summary>
        ICopyable IChildNode.Parent
        {
            get
            {
                return this.ParentItem;
            }
            set
            {
                this.ParentItem = value;
            }
        }
        #endregion

        #region 方法 - Clone 克隆
        /// <summary>
        /// 克隆自身
        /// </summary>
        /// <returns>自身克隆对象的引用</returns>
        public override ICopyable Clone()
        {
            return new EntryList().Copy(this);
        }
        #endregion

        #region 方法 - Add 添加子元素
        /// <summary>
        /// 添加子元素
        /// </summary>
        /// <param name="child">子元素</param>
        /// <returns>已经添加返回false, 否则返回true</returns>
        public override bool Add(ICopyable child)
        {
            // The group is marked dirty before base.Add runs, so it is marked even when the base
            // then rejects the child as already present.
            LinkGroup linkGroup = this.FindOwnerEntity();
            if (linkGroup != null)
            {
                this.FindOwnerEntity().MarkDirty(128u);
            }
            return base.Add(child);
        }
        #endregion
        #region 方法 - Remove 移除子元素
        /// <summary>
        /// 移除子元素
        /// </summary>
        /// <param name="child">子元素</param>
        /// <returns>移除成功返回真, 否则返回假</returns>
        public override bool Remove(ICopyable child)
        {
            LinkGroup linkGroup = this.FindOwnerEntity();
            if (linkGroup != null)
            {
                this.FindOwnerEntity().MarkDirty(128u);
            }
            return base.Remove(child);
        }
        #endregion

        #region 方法 - FindOwnerEntity 获取所属实体
        /// <summary>
        /// 获取所属实体
        /// </summary>
        /// <returns>所属实体的引用</returns>
        public LinkGroup FindOwnerEntity()
        {
            ICopyable current = this.ParentItem;
            // Example: list → some IChildNode node → LinkGroup returns that group. A parent that
            // is neither a LinkGroup nor an IChildNode ends the walk with null.
            while (current != null)
            {
                if (current is LinkGroup)
                {
                    return current as LinkGroup;
                }
                IChildNode node = current as IChildNode;
                if (node == null)
                {
                    break;
                }
                current = node.Parent;
            }
            return null;
        }
        #endregion
    }
}
