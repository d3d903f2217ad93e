/*
 * Keeps one shared pool of Projectile objects, created by the static constructor, and registers a
 * NodeFactory module when it is built. Acquire reuses the most recently released projectile if the
 * stack has one and otherwise creates a new one. Release tears a projectile down and pushes it
 * back.
 */
using Components2;
using Effects2;
using System.Collections.Generic;

namespace Pools
{
    /// <summary>
    /// 粒子属性列表
    /// </summary>
    public class NodePool : ModuleRegistry< SceneNode >
    {
        /// <summary>
        /// 缓存表
        /// </summary>
        protected Stack< Projectile > freeItems;

        /// <summary>
        /// 单件
        /// </summary>
        public static NodePool Instance;

        /// <summary>
        /// 构造函数
        /// </summary>
        protected NodePool()
        {
            freeItems = new Stack< Projectile >( );
            this.AddModule( new NodeFactory( ) );
        }

        /// <summary>
        /// 获取缓存中或新建的指定的粒子属性
        /// </summary>
        public Projectile Acquire()
        {
            // Only recycled projectiles go through Restart. A newly constructed one is returned as
            // its constructor left it.
            if ( this.freeItems.Count == 0 )
            {
                return new Projectile( );
            }
            Projectile projectile = this.freeItems.Pop( );
            projectile.Restart( );
            return projectile;
        }

        /// <summary>
        /// 将指定的粒子属性回收到缓存
        /// </summary>
        public void Release( Projectile theParticleData )
        {
            theParticleData.Teardown( );
            this.freeItems.Push( theParticleData );
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static NodePool()
        {
            Instance = new NodePool( );
        }
    }
}
