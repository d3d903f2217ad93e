/*
 * Wraps a MovieClip as a Resource of kind Movie. Load fetches the clip from Core2.ResourceManager
 * by the inherited group string, keeps it and stamps it with the resource key as user data, and
 * Unload disposes it. Attribute indices extend Resource's three with one more, ExtendFrame, at
 * index 3. That attribute is accepted, reported and treated as default without storing anything.
 */
using Core2;
using Serialization;

namespace Resources
{
    /// <summary>
    /// 影片资源类
    /// </summary>
    public class Movie : Resource
    {
        /// <summary>
        /// 名称常量
        /// </summary>
        public const string MovieTag = "movie";

        /// <summary>
        /// 标记常量
        /// </summary>
        public const string DefaultMovieKey = "MOVIE_DEFAULT";

        /// <summary>
        /// 影片实体实例
        /// </summary>
        protected MovieClip movieData;

        /// <summary>
        /// 属性名称数组
        /// </summary>
        private static readonly Data2.AttributeNameTable attributeNames = new Data2.AttributeNameTable( new string[]
        {
			"ExtendFrame"
		} );

        /// <summary>
        /// 构造函数
        /// </summary>
        public Movie()
        {
            // The base constructor has already run and set the key, group, tags and attribute
            // dictionary, so only the kind is set here.
            this.resourceType = ResourceKind.Movie;
        }

        /// <summary>
        /// 获取影片资源
        /// </summary>
        public MovieClip GetMovieData()
        {
            return this.movieData;
        }

        /// <summary>
        /// 获取帧的数量
        /// </summary>
        public int GetWidth()
        {
            // Width, height and duration all return 0 until Load has stored a clip.
            if ( this.movieData == null )
            {
                return 0;
            }
            return this.movieData.Width( );
        }

        /// <summary>
        /// 获取每秒帧数
        /// </summary>
        public int GetHeight()
        {
            if ( this.movieData == null )
            {
                return 0;
            }
            return this.movieData.Height( );
        }

        /// <summary>
        /// 获取时长
        /// </summary>
        public float GetDuration()
        {
            if ( this.movieData == null )
            {
                return 0f;
            }
            return this.movieData.Duration( );
        }

        /// <summary>
        /// 装载
        /// </summary>
        public override bool Load()
        {
            // A loaded resource returns success without fetching again, so repeated Load calls
            // keep the first clip.
            if ( this.IsLoaded( ) )
            {
                return true;
            }
            MovieClip clip = Core2.ResourceManager.Instance.GetResource( this.group );
            // A missing clip leaves movieData null, so IsLoaded stays false and a later Load or
            // LoadByTags can try again.
            if ( clip == null )
            {
                return false;
            }
            this.movieData = clip;
            this.movieData.SetUserData( this.key );
            return true;
        }

        /// <summary>
        /// 测试装载
        /// </summary>
        public override bool IsLoaded()
        {
            return ( this.movieData == null ) == false;
        }

        /// <summary>
        /// 卸载
        /// </summary>
        public override bool Unload()
        {
            // Reports success even when nothing was loaded. Resource.Dispose reaches this through
            // the virtual Unload.
            if ( this.movieData != null )
            {
                this.movieData.Dispose( );
                this.movieData = null;
            }
            return true;
        }

        /// <summary>
        /// 获取资源
        /// </summary>
        public override object GetAsset()
        {
            return this.movieData;
        }

        /// <summary>
        /// 获取类型名称
        /// </summary>
        public override string GetTypeName()
        {
            return "MovieResource";
        }

        /// <summary>
        /// 获取指定名称属性的编号
        /// </summary>
        public override int GetAttributeIndex( string theName )
        {
            // Name lookups are offset past the base attributes. ExtendFrame is position 0 in this
            // table and becomes index 3, and any other name goes to Resource, which covers
            // ShortName, File and Tags as 0 to 2.
            int num = Movie.attributeNames.IndexOf( theName );
            if ( num >= 0 )
            {
                return num + 3;
            }
            return base.GetAttributeIndex( theName );
        }

        /// <summary>
        /// 获取指定编号属性的名称
        /// </summary>
        public override string GetAttributeName( int theIndex )
        {
            // Only index 3 belongs to this class, and 3 - 3 = 0 selects ExtendFrame. Every other
            // index is resolved by the base.
            if ( theIndex >= 3 && theIndex < 4 )
            {
                return Movie.attributeNames.GetName( theIndex - 3 );
            }
            return base.GetAttributeName( theIndex );
        }

        /// <summary>
        /// 获取属性数量
        /// </summary>
        public override int GetAttributeCount()
        {
            // Resource's three attributes plus ExtendFrame.
            return 4;
        }

        /// <summary>
        /// 设置指定编号的属性
        /// </summary>
        public override bool SetAttribute( int theIndex, AttributeReader theValue )
        {
            // ExtendFrame is reported as set without reading theValue, and every other index falls
            // through to Resource.
            MovieAttribute attribute = (MovieAttribute)theIndex;
            if ( attribute == MovieAttribute.ExtendFrame )
            {
                return true;
            }
            return base.SetAttribute( theIndex, theValue );
        }

        /// <summary>
        /// 提取指定编号的属性
        /// </summary>
        public override bool GetAttribute( int theIndex, AttributeWriter theValue )
        {
            MovieAttribute attribute = (MovieAttribute)theIndex;
            if ( attribute == MovieAttribute.ExtendFrame )
            {
                // Nothing is written for ExtendFrame, yet the call still reports that it was
                // handled.
                return true;
            }
            return base.GetAttribute( theIndex, theValue );
        }

        /// <summary>
        /// 指定编号的属性是否取默认值
        /// </summary>
        public override bool IsDefaultAttribute( int theIndex )
        {
            MovieAttribute attribute = (MovieAttribute)theIndex;
            if ( attribute == MovieAttribute.ExtendFrame )
            {
                // Always default, since no value is ever stored for it.
                return true;
            }
            return base.IsDefaultAttribute( theIndex );
        }
    }
}
