/*
 * Base type for named resources. It holds a key (the ShortName attribute), a group string exposed
 * as File, a sorted tag list, an optional owning ResourceGroup and a dictionary for attributes
 * without a dedicated field. Indexed attributes 0 to 2 map to key, group and tags, unknown
 * attribute names fall back to the dictionary, and Movie appends its indices from 3. Load,
 * IsLoaded, Unload and GetAsset do nothing here, and LoadByTags, UnloadByTags and Dispose drive
 * them. Code here sorts tags after filling them, which HasTag and IsTagIntersection need for
 * binary search.
 */
using Components;
using Serialization;
using Data2;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Resources
{
    /// <summary>
    /// 基础资源类
    /// </summary>
    public class Resource : TypedObject, IAttributed, ICopyable, IKeyed< string >, IComparable< Resource >, IChildNode, IDisposable
    {
        /// <summary>
        /// 名称常量
        /// </summary>
        public const string ResourceTag = "resource";

        /// <summary>
        /// 类型实例
        /// </summary>
        protected ResourceKind resourceType;

        /// <summary>
        /// 资源简称实例
        /// </summary>
        protected string key;

        /// <summary>
        /// 资源资料实例
        /// </summary>
        protected string group;

        /// <summary>
        /// 资源标签列表实例
        /// </summary>
        protected List< string > tags;

        /// <summary>
        /// 父属性集合
        /// </summary>
        protected ResourceGroup parentCollection;

        /// <summary>
        /// 属性列表
        /// </summary>
        protected Dictionary< string, string > extraAttributes;

        /// <summary>
        /// 属性名称数组
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable( new string[]
        {
			"ShortName",
			"File",
			"Tags"
		} );

        /// <summary>
        /// 构造函数
        /// </summary>
        public Resource()
        {
            key = string.Empty;
            group = string.Empty;
            tags = new List< string >( );
            extraAttributes = new Dictionary< string, string >( );
        }

        /// <summary>
        /// 获取或设置父化远程资源
        /// </summary>
        ICopyable IChildNode.Parent
        {
            get
            {
                return parentCollection;
            }
            set
            {
                // Anything that is not a ResourceGroup, including null, leaves the resource
                // without a parent.
                parentCollection = value as ResourceGroup;
            }
        }

        /// <summary>
        /// 获取或设置键值
        /// </summary>
        string IKeyed<string>.Key
        {
            get
            {
                return key;
            }
            set
            {
                SetKey( value );
            }
        }

        /// <summary>
        /// 获取键在对象中的索引值
        /// </summary>
        int IKeyed<string>.KeyIndex
        {
            get
            {
                // Tells keyed collections that the key is stored in the ShortName attribute slot.
                return (int)ResourceAttribute.ShortName;
            }
        }

        /// <summary>
        /// 获取类型
        /// </summary>
        public ResourceKind GetResourceType()
        {
            return this.resourceType;
        }

        /// <summary>
        /// 获取简称
        /// </summary>
        public string GetKey()
        {
            return this.key;
        }

        /// <summary>
        /// 设置简称
        /// </summary>
        public void SetKey( string value )
        {
            // An unchanged key does nothing. Under a parent, the rename applies only when the new
            // key is unused there and the parent accepts it, and otherwise the old key stays with
            // no signal. The old entry is removed while key still holds the old value, and the
            // resource is added back afterwards so the parent indexes it under the new key.
            if ( this.key != value )
            {
                if ( this.parentCollection != null )
                {
                    if ( this.parentCollection.ContainsKey( value ) == false && this.parentCollection.IsValidKey( value ) )
                    {
                        ResourceGroup parent = this.parentCollection;
                        parent.RemoveKey( this.key );
                        this.key = value;
                        parent.Add( this );
                    }
                    return;
                }
                // Without a parent there is nothing to re-index, so any value, including null or
                // empty, is stored as given.
                this.key = value;
            }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        public string GetGroup()
        {
            return this.group;
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        public void SetGroup( string value )
        {
            this.group = value;
        }

        /// <summary>
        /// 获取标签文本
        /// </summary>
        public string GetTagString()
        {
            return Separators.ToText( this.tags, CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// 设置标签文本
        /// </summary>
        public void SetTagString( string value )
        {
            // Sorting after a successful parse keeps the order that the binary searches in HasTag
            // and IsTagIntersection expect.
            if ( Separators.ParseList( value, CultureInfo.InvariantCulture, this.tags ) )
            {
                this.tags.Sort( );
            }
        }

        /// <summary>
        /// 获取标签列表
        /// </summary>
        public List< string > GetTags()
        {
            // Returns the live list. Anything added through it must keep sorted order, or HasTag
            // and IsTagIntersection can miss tags.
            return this.tags;
        }

        /// <summary>
        /// 获取属性列表
        /// </summary>
        public Dictionary< string, string > GetExtraAttributes()
        {
            return this.extraAttributes;
        }

        /// <summary>
        /// 获取字符串形式
        /// </summary>
        public override string ToString()
        {
            return this.key;
        }

        /// <summary>
        /// 获取父属性集合
        /// </summary>
        public ResourceGroup GetParentCollection()
        {
            return this.parentCollection;
        }

        /// <summary>
        /// 装载
        /// </summary>
        public virtual bool Load()
        {
            return false;
        }

        /// <summary>
        /// 测试装载
        /// </summary>
        public virtual bool IsLoaded()
        {
            return false;
        }

        /// <summary>
        /// 卸载
        /// </summary>
        public virtual bool Unload()
        {
            return false;
        }

        /// <summary>
        /// 按照指定标签列表装载
        /// </summary>
        public virtual bool LoadByTags( params string[] theTags )
        {
            // The evaluation order matters. An already loaded resource returns false without
            // checking tags, and Load runs only when a tag matches. Example: with tags [level1]
            // and nothing loaded, LoadByTags("level1") calls Load and returns its result.
            return this.IsLoaded( ) == false && this.IsTagIntersection( theTags ) && this.Load( );
        }

        /// <summary>
        /// 按照指定标签列表卸载
        /// </summary>
        public virtual bool UnloadByTags( params string[] theTags )
        {
            // Mirror of LoadByTags: only a loaded resource with a matching tag is unloaded.
            return this.IsLoaded( ) && this.IsTagIntersection( theTags ) && this.Unload( );
        }

        /// <summary>
        /// 获取资源
        /// </summary>
        public virtual object GetAsset()
        {
            return null;
        }

        /// <summary>
        /// 获取类型名称
        /// </summary>
        public override string GetTypeName()
        {
            return "Resource";
        }

        /// <summary>
        /// 回收资源
        /// </summary>
        public override void Dispose()
        {
            // Unload is virtual, so a subclass releases its loaded data here. The key, group and
            // tags remain.
            this.Unload( );
            this.extraAttributes.Clear( );
        }

        /// <summary>
        /// 赋值
        /// </summary>
        public override ICopyable Copy( ICopyable theSource )
        {
            Resource source = theSource as Resource;
            if ( source != null )
            {
                // While a parent owns this resource the key is left alone, because a direct change
                // would skip the re-indexing that SetKey performs.
                if ( this.parentCollection == null )
                {
                    this.key = source.key;
                }
                this.group = source.group;
                // Tags are replaced, not merged, and then sorted again, and the dictionary is
                // rebuilt entry by entry. A source that is not a Resource skips all of this and
                // only reaches base.Copy.
                this.tags.Clear( );
                this.tags.AddRange( source.tags );
                this.tags.Sort( );
                this.extraAttributes.Clear( );
                foreach ( KeyValuePair< string, string > current in source.extraAttributes )
                {
                    this.extraAttributes.Add( current.Key, current.Value );
                }
            }
            return base.Copy( theSource );
        }

        /// <summary>
        /// 获取复制结果
        /// </summary>
        public override ICopyable Clone()
        {
            return new Resource( ).Copy( this );
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        public override bool SetAttribute( string theName, AttributeReader theValue )
        {
            // Names the base does not handle are stored as text in the dictionary, overwriting any
            // earlier value for that name. The method still reports true when the value cannot be
            // read as a string, and in that case nothing is stored.
            bool result = base.SetAttribute( theName, theValue );
            if ( result )
            {
                return true;
            }
            string value;
            if ( theValue.Read( out value ) )
            {
                this.extraAttributes[ theName ] = value;
            }
            return true;
        }

        /// <summary>
        /// 提取属性
        /// </summary>
        public override bool GetAttribute( string theName, AttributeWriter theValue )
        {
            bool flag = base.GetAttribute( theName, theValue );
            string value;
            // The dictionary is consulted only when the base did not handle the name. False means
            // neither source knew it.
            if ( flag == false && this.extraAttributes.TryGetValue( theName, out value ) )
            {
                theValue.Write( value );
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 获取指定名称属性的编号
        /// </summary>
        public override int GetAttributeIndex( string theName )
        {
            // Positions in the name table are the indices themselves: ShortName 0, File 1, Tags 2.
            int num = Resource.attributeNames.IndexOf( theName );
            if ( num >= 0 )
            {
                return num;
            }
            return base.GetAttributeIndex( theName );
        }

        /// <summary>
        /// 获取指定编号属性的名称
        /// </summary>
        public override string GetAttributeName( int theIndex )
        {
            if ( theIndex >= 0 && theIndex < 3 )
            {
                return Resource.attributeNames.GetName( theIndex );
            }
            return base.GetAttributeName( theIndex );
        }

        /// <summary>
        /// 获取属性数量
        /// </summary>
        public override int GetAttributeCount()
        {
            return 3;
        }

        /// <summary>
        /// 设置指定编号的属性
        /// </summary>
        public override bool SetAttribute( int theIndex, AttributeReader theValue )
        {
            switch ( (ResourceAttribute)theIndex )
            {
            case ResourceAttribute.ShortName:
                // Writes key directly, so unlike SetKey no parent re-indexing takes place.
                this.key = ReaderExtensions.ReadString( theValue );
                return true;
            case ResourceAttribute.File:
                this.group = ReaderExtensions.ReadString( theValue );
                return true;
            case ResourceAttribute.Tags:
                // Sorted right after reading so that the binary-search lookups stay valid.
                ReaderExtensions.ReadCollection( theValue, this.tags );
                this.tags.Sort( );
                return true;
            default:
                return base.SetAttribute( theIndex, theValue );
            }
        }

        /// <summary>
        /// 提取指定编号的属性
        /// </summary>
        public override bool GetAttribute( int theIndex, AttributeWriter theValue )
        {
            switch ( (ResourceAttribute)theIndex )
            {
            case ResourceAttribute.ShortName:
                theValue.Write( this.key );
                return true;
            case ResourceAttribute.File:
                theValue.Write( this.group );
                return true;
            case ResourceAttribute.Tags:
                WriterExtensions.WriteCollection( theValue, this.tags );
                return true;
            default:
                return base.GetAttribute( theIndex, theValue );
            }
        }

        /// <summary>
        /// 指定编号的属性是否取默认值
        /// </summary>
        public override bool IsDefaultAttribute( int theIndex )
        {
            switch ( (ResourceAttribute)theIndex )
            {
            case ResourceAttribute.ShortName:
                // ShortName and File are never reported as default. Tags counts as default only
                // when the list is empty.
                return false;
            case ResourceAttribute.File:
                return false;
            case ResourceAttribute.Tags:
                return this.tags.Count == 0;
            default:
                return base.IsDefaultAttribute( theIndex );
            }
        }

        /// <summary>
        /// 比较
        /// </summary>
        public int CompareTo( Resource obj )
        {
            // A null argument sorts before this resource. Keys compare ordinally, so "Zeta" comes
            // before "alpha" because 'Z' (90) is below 'a' (97).
            if ( obj == null )
            {
                return 1;
            }
            return string.Compare( this.key, obj.key, StringComparison.Ordinal );
        }

        /// <summary>
        /// 检测指定标签是否存在
        /// </summary>
        public bool HasTag( string tag )
        {
            // A non-negative result means the tag is in the sorted list. List.Sort and
            // BinarySearch use the same default string comparer, so they agree on order.
            return this.tags.BinarySearch( tag ) >= 0;
        }

        /// <summary>
        /// 检测指定标签列表是否有交集
        /// </summary>
        public virtual bool IsTagIntersection( params string[] theTags )
        {
            // A null or empty query, or a resource with no tags, never intersects. Otherwise the
            // first query tag found ends the search: with tags [hud, level1], the query (menu,
            // level1) misses on menu and returns true on level1.
            if ( theTags == null || theTags.Length == 0 || this.tags.Count == 0 )
            {
                return false;
            }
            string[] array = theTags;
            bool result;
            for ( int i = 0; i < array.Length; i++ )
            {
                string value = array[ i ];
                if ( this.tags.BinarySearch( value ) >= 0 )
                {
                    result = true;
                    return result;
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// 转换为类型名称
        /// </summary>
        public static string GetResourceTypeName( ResourceKind kind )
        {
            switch ( kind )
            {
            case ResourceKind.Image: return "Image";
            case ResourceKind.Sound: return "Sound";
            case ResourceKind.Effect: return "Effect";
            case ResourceKind.Model: return "Model";
            case ResourceKind.Terrain: return "Terrain";
            case ResourceKind.Movie: return "Movie";
            // Kinds without a case map to an empty string.
            default: return string.Empty;
            }
        }
    }
}
