/*
 * Ordered list of TLink links, kept in Items alongside the NodeContainer base and tied to the
 * scene object that owns it. The Parent assigned through IChildNode lets FindOwnerEntity climb to
 * the nearest SceneObject. Invalidate marks that object dirty with the OwnerTag given at
 * construction, after Add, Remove and Clear. Name-based helpers find links by TargetName, and
 * AddNamedItem refuses a name already present. The static constructor builds one TLink to learn
 * ItemTypeName, which Allocate, CanContain and GetItemTypeNames use.
 */
using App.Drawing;
using Containers;
using Data2;
using db;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Links
{
    /// <summary>
    /// 链接列表
    /// </summary>
    public class ChildList<TEntity, TLink> : NodeContainer, IEnumerable<TLink>, IIndexedNodes, IChildNode, Document
        where TEntity : SceneObject
        where TLink : EntityLink<TEntity>, new()
    {
        /// <summary>
        /// 标签名
        /// </summary>
        public const string LinksKey = "links";

        /// <summary>
        /// Each change made through Add, Remove or Clear passes this tag to the owning entity's
        /// MarkDirty. Clone carries the same tag over to the copy.
        /// </summary>
        public ChildList(uint flag)
        {
            this.Items = new List<TLink>();
            this.OwnerTag = flag;
        }

        #region 属性 - Count
        /// <summary>
        /// 元素个数
        /// </summary>
        public override int Count
        {
            get
            {
                return this.Items.Count;
            }
        }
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
        #region 属性 - IIndexedNodes.this
        /// <summary>
        /// 访问列表中的指定项
        /// </summary>
        /// <param name="index">对象在列表中的索引</param>
        /// <returns>列表中指定位置的元素</returns>
        ICopyable IIndexedNodes.this[int index]
        {
            get
            {
                // Indexes Items directly, so an out-of-range index throws
                // ArgumentOutOfRangeException, as List<T> does.
                return this.Items[index];
            }
        }
        #endregion
        #region 方法 - ItemAt
        /// <summary>
        /// 通过下标访问Link
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public TLink ItemAt(int index)
        {
            return this.Items[index];
        }
        #endregion

        #region 方法 - ToString
        public override string ToString()
        {
            return StringTable.Get(21286);
        }
        #endregion
        #region 方法 - GetTypeName 取得类型名
        /// <summary>
        /// 取得类型名
        /// </summary>
        /// <returns>类型名</returns>
        public override string GetTypeName()
        {
            return StringTable.Get(21300);
        }
        #endregion
        #region 方法 - Dispose 释放
        /// <summary>
        /// 释放
        /// </summary>
        public override void Dispose()
        {
            // Base disposal runs first, then the link list is emptied; the links themselves are
            // not disposed by this method.
            base.Dispose();
            this.Items.Clear();
        }
        #endregion
        #region 方法 - Copy 拷贝
        /// <summary>
        /// 拷贝
        /// </summary>
        /// <param name="source">源对象</param>
        /// <returns>源对象</returns>
        public override ICopyable Copy(ICopyable source)
        {
            return base.Copy(source);
        }
        #endregion
        #region 方法 - Clone 克隆
        /// <summary>
        /// 克隆自身
        /// </summary>
        /// <returns>自身克隆对象的引用</returns>
        public override ICopyable Clone()
        {
            // The copy is built with the same OwnerTag, then filled through Copy.
            return new ChildList<TEntity, TLink>(this.OwnerTag).Copy(this);
        }
        #endregion

        #region 方法 - Allocate 从类型名创建对象
        /// <summary>
        /// 从类型名创建对象
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public override ICopyable Allocate(string name)
        {
            // A null or empty name also yields a new TLink; any other name that does not match
            // returns null.
            if (name == ChildList<TEntity, TLink>.ItemTypeName || string.IsNullOrEmpty(name))
            {
                return Activator.CreateInstance<TLink>();
            }
            return null;
        }
        #endregion
        #region 方法 - GetItemTypeNames 获得元素类型名
        /// <summary>
        /// 获得元素类型名
        /// </summary>
        /// <returns>元素类型名数组</returns>
        public override string[] GetItemTypeNames()
        {
            return new string[]
            {
                ChildList<TEntity, TLink>.ItemTypeName
            };
        }
        #endregion

        #region 方法 - Contains 检查子对象是否存在
        /// <summary>
        /// 检查子对象是否存在
        /// </summary>
        /// <param name="theValue">子元素</param>
        /// <returns>value 在链表中为 true；否则，为 false</returns>
        public override bool Contains(ICopyable theValue)
        {
            // A value that is not a TLink returns false before the base container is consulted.
            TLink tLink = theValue as TLink;
            if (tLink == null)
            {
                return false;
            }
            return base.Contains(tLink);
        }
        #endregion
        #region 方法 - CanContain 检查是否可容纳类型
        /// <summary>
        /// 是否可容纳指定类型
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public override bool CanContain(string typeName)
        {
            // Exact string comparison; a null typeName throws NullReferenceException.
            return typeName.Equals(ChildList<TEntity, TLink>.ItemTypeName);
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
            // A value that is not a TLink is rejected with no side effects. Otherwise the base
            // container must accept the link before it is appended to Items and the owner invalidated.
            TLink tLink = child as TLink;
            if (tLink == null)
            {
                return false;
            }
            if (!base.Add(child))
            {
                return false;
            }
            this.Items.Add(tLink);
            this.Invalidate();
            return true;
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
            TLink tLink = child as TLink;
            if (tLink == null)
            {
                return false;
            }
            // Items is checked first, so a link not in this list returns false without touching
            // the base container or marking the owner. The owner is marked dirty before the base
            // removal runs.
            if (!this.Items.Remove(tLink))
            {
                return false;
            }
            this.Invalidate();
            return base.Remove(child);
        }
        #endregion
        #region 方法 - GetEnumerator 取得枚举器
        /// <summary>
        /// 取得枚举器
        /// </summary>
        /// <returns></returns>
        public override IEnumerator GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }
        #endregion
        #region 方法 - Clear 移除所有子元素
        /// <summary>
        /// 移除所有子元素
        /// </summary>
        public override void Clear()
        {
            // The base contents are cleared, then Items, then the owner is marked once.
            base.Clear();
            this.Items.Clear();
            this.Invalidate();
        }
        #endregion
        #region 方法 - Insert 插入元素
        /// <summary>
        /// 插入元素
        /// </summary>
        /// <param name="index"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        public virtual bool Insert(int index, ICopyable child)
        {
            TLink tLink = child as TLink;
            if (tLink == null)
            {
                return false;
            }
            // Goes through base.Add as Add does, but places the link at index in Items and does
            // not call Invalidate.
            if (!base.Add(child))
            {
                return false;
            }
            // Index follows List<T>.Insert rules: 0 to Count inclusive.
            this.Items.Insert(index, tLink);
            return true;
        }
        #endregion
        #region 方法 - IndexOf 获得子元素的下标
        /// <summary>
        /// 返回子元素的下标
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public virtual int IndexOf(ICopyable child)
        {
            TLink tLink = child as TLink;
            if (tLink == null)
            {
                return -1;
            }
            // Returns -1 both for a non-TLink and for a link that is not in the list.
            return this.Items.IndexOf(tLink);
        }
        #endregion
        #region 方法 -GetEnumerator
        /// <summary>
        /// IEnumerable&lt;TLink&gt;.GetEnumerator
        /// </summary>
        /// <returns></returns>
        IEnumerator<TLink> IEnumerable<TLink>.GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }
        #endregion
        #region 方法 - RemoveAt 移除指定下标的元素
        /// <summary>
        /// 移除指定下标的元素
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool RemoveAt(int index)
        {
            // A bad index throws from the list indexer. A successful Remove is followed by
            // disposing the removed link, which Remove on its own does not do.
            TLink tLink = this.Items[index];
            if (tLink == null)
            {
                return false;
            }
            if (!this.Remove(tLink))
            {
                return false;
            }
            tLink.Dispose();
            return true;
        }
        #endregion
        #region 方法 - ContainsItem
        /// <summary>
        /// 确定某元素是否在 System.Collections.Generic.List<T> 中。
        /// </summary>
        /// <param name="theItem"></param>
        /// <returns>如果 theItem 位于 System.Collections.Generic.List<T> 中，则为 true；否则为 false。</returns>
        public bool ContainsItem(TLink theItem)
        {
            return this.Items.Contains(theItem);
        }
        #endregion
        #region 方法 - FindItem
        /// <summary>
        /// 搜索与指定谓词所定义的条件相匹配的元素，并返回整个 System.Collections.Generic.List<T> 中的第一个匹配元素。
        /// </summary>
        /// <param name="thePredicate">条件</param>
        /// <returns>条件匹配返回链接对象, 否则返回空</returns>
        public TLink FindItem(Predicate<TLink> thePredicate)
        {
            return this.Items.Find(thePredicate);
        }
        #endregion
        #region 方法 - ForEachItem 遍历元素
        /// <summary>
        /// 对每个元素执行操作
        /// </summary>
        /// <param name="theAction">action 方法</param>
        public void ForEachItem(Action<TLink> theAction)
        {
            if (theAction == null)
            {
                // A null action throws before any link is visited.
                throw new ArgumentNullException();
            }
            foreach (TLink current in this.Items)
            {
                theAction(current);
            }
        }
        #endregion
        #region 方法 - FindOwnerEntity
        public SceneObject FindOwnerEntity()
        {
            ICopyable current = this.ParentItem;
            // Example: list → IChildNode node → SceneObject returns that object. A parent that is
            // neither a SceneObject nor an IChildNode ends the walk with null.
            while (current != null)
            {
                if (current is SceneObject)
                {
                    return current as SceneObject;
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
        #region 方法 - Invalidate
        /// <summary>
        /// 置失效
        /// </summary>
        public void Invalidate()
        {
            SceneObject entity = this.FindOwnerEntity();
            if (entity != null)
            {
                // Nothing is marked when no SceneObject is found above this list.
                entity.MarkDirty(this.OwnerTag);
            }
        }
        #endregion
        #region 方法 - FindItemByName
        /// <summary>
        /// 查找链接
        /// </summary>
        /// <param name="theName">链接名</param>
        /// <returns></returns>
        public TLink FindItemByName(string theName)
        {
            // Returns the first link whose TargetName() equals theName under string ==, or null
            // when none does.
            return this.FindItem(theLink => theName == theLink.TargetName());
        }
        #endregion
        #region 方法 - HasNamedItem
        /// <summary>
        /// 检查是否存在指定名的链接
        /// </summary>
        /// <param name="theName">链接名</param>
        /// <returns></returns>
        public bool HasNamedItem(string theName)
        {
            return this.FindItem(theLink => theName == theLink.TargetName()) != null;
        }
        #endregion
        #region 方法 - AddNamedItem
        /// <summary>
        /// 添加指定名的链接
        /// </summary>
        /// <param name="name">链接名</param>
        public void AddNamedItem(string name)
        {
            // Duplicate names are ignored: a second AddNamedItem("a") creates nothing.
            if (!this.HasNamedItem(name))
            {
                TLink tLink = Activator.CreateInstance<TLink>();
                tLink.TargetName(name);
                this.Add(tLink);
            }
        }
        #endregion
        #region 方法 - RemoveNamedItem
        /// <summary>
        /// 移除指定的链接
        /// </summary>
        /// <param name="name">链接名</param>
        public void RemoveNamedItem(string name)
        {
            TLink tLink = this.FindItemByName(name);
            if (tLink != null)
            {
                // Only the first link with that name is removed.
                this.Remove(tLink);
            }
        }
        #endregion

        #region 方法 - SetOwnerOnItems
        public void SetOwnerOnItems(SceneObject owner)
        {
            // Passes owner to Resolve on each link, in list order.
            foreach (var link in this.Items)
            {
                link.Resolve(owner);
            }
        }
        #endregion

        #region 静态构造函数
        static ChildList()
        {
            // Runs once per TEntity/TLink combination. The instance is created only to read its
            // type name.
            TLink tLink = Activator.CreateInstance<TLink>();
            ChildList<TEntity, TLink>.ItemTypeName = tLink.GetTypeName();
        }
        #endregion

        #region 域 - ItemTypeName
        public static readonly string ItemTypeName;
        #endregion
        #region 域 - Items
        protected List<TLink> Items;
        #endregion
        #region 域 - ParentItem
        protected ICopyable ParentItem;
        #endregion
        #region 域 - OwnerTag
        protected uint OwnerTag;
        #endregion
    }
}
