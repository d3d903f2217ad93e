/*
 * Pairs a path string with the asset loaded for it through ResourceManager.Instance, and loads
 * again whenever the path changes. Text parsing goes through SetPath, Dispose drops only the
 * asset, and Reset drops both. In between, the path and the loaded asset can fall out of step.
 */
using Components;
using System;

namespace Resources
{
    /// <summary>
    /// 自动资源类
    /// </summary>
    /// <typeparam name="TAsset">资源类型</typeparam>
    public class AutoAsset< TAsset > : IResettable, ITextParsable, IDisposable
        where TAsset : class
    {
        /// <summary>
        /// 资源实例
        /// </summary>
        protected TAsset loadedAsset;

        /// <summary>
        /// 资源名称实例
        /// </summary>
        protected string assetPath;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AutoAsset()
        {
            loadedAsset = default( TAsset );
            assetPath = string.Empty;
        }

        /// <summary>
        /// 获取资源实例
        /// </summary>
        public TAsset GetLoadedAsset()
        {
            return this.loadedAsset;
        }

        /// <summary>
        /// 获取资源名称实例
        /// </summary>
        public string GetPath()
        {
            return this.assetPath;
        }

        /// <summary>
        /// 设置资源名称实例
        /// </summary>
        public void SetPath( string value )
        {
            // The early return compares only the path. After Dispose clears the asset, SetPath
            // with the same path does not reload it. Reset also empties the path, so a later
            // SetPath loads again.
            if ( this.assetPath == value )
            {
                return;
            }
            this.assetPath = value;
            // Whatever LoadAsset returns, including null, replaces the previous asset.
            this.loadedAsset = ResourceManager.Instance.LoadAsset< TAsset >( this.assetPath );
        }

        /// <summary>
        /// 获取一个值，指示是否有资源实例
        /// </summary>
        public bool HasAsset()
        {
            return ( this.loadedAsset == null ) == false;
        }

        /// <summary>
        /// 获取字符串形式
        /// </summary>
        public override string ToString()
        {
            return this.assetPath;
        }

        /// <summary>
        /// 回收资源
        /// </summary>
        public void Dispose()
        {
            this.loadedAsset = default( TAsset );
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            this.Dispose();
            this.assetPath = string.Empty;
        }

        #region 接口 ITextParsable 的实现

        /// <summary>
        /// 获取字符串形式
        /// </summary>
        string ITextParsable.ToString( IFormatProvider provider )
        {
            return this.assetPath;
        }

        /// <summary>
        /// 尝试从字符串形式转换
        /// </summary>
        bool ITextParsable.TryParse( string s, IFormatProvider provider )
        {
            // Returns true whatever LoadAsset produced, so a path that loads nothing still parses.
            // HasAsset shows the real outcome.
            this.SetPath( s );
            return true;
        }

        #endregion

        /// <summary>
        /// 隐式转换为资源
        /// </summary>
        public static implicit operator TAsset( AutoAsset< TAsset > theAutoAsset )
        {
            // A null wrapper converts to null instead of throwing.
            if ( theAutoAsset == null )
            {
                return default( TAsset );
            }
            return theAutoAsset.GetLoadedAsset( );
        }
    }
}
