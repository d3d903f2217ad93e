/*
 * A sensor object that calls its Triggered handler with PortalEvent.Default in two cases: when
 * OnHostEnded reports that a sequence player has finished, and when the portal is touched while
 * the director is not running in reverse. It holds a destination scene name and a spawn-point
 * name, both serialized as string attributes 17 and 18 and copied by Copy, but it does not use
 * them itself. The handler receives the portal, so it can read them. The handler is set from code,
 * is not serialized here, and is dropped on Dispose.
 */
using db;
using Input;
using Geometry;
using Serialization;
using Data2;
using Animation;

namespace App.Drawing
{
    /// <summary>
    /// 能量门
    /// </summary>
    public class Portal : SensorObject
    {
        public const string PortalKind = "portal";

        /// <summary>
        /// 目标场景
        /// </summary>
        protected string mDesSceneName;

        /// <summary>
        /// 目标出生点名称
        /// </summary>
        protected string SpawnPointName;

        /// <summary>
        /// 触发事件
        /// </summary>
        protected TriggerHandler Triggered;

        /// <summary>
        /// Table index i becomes attribute i + 17, so the scene name is 17 and the spawn point is
        /// 18.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(37304),
            StringTable.pae(37328)
        });
        //------------------------------------------------------------
        //Property
        //------------------------------------------------------------

        /// <summary>
        /// 目标场景
        /// </summary>
        public string SceneName
        {
            get { return mDesSceneName; }
            set { mDesSceneName = value; }
        }

        /// <summary>
        /// 目标出生点名称
        /// </summary>
        public string GetSpawnPointName()
        {
            return SpawnPointName;
        }

        public void SetSpawnPointName(string value)
        {
            SpawnPointName = value;
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        public TriggerHandler GetTriggered()
        {
            return Triggered;
        }

        public void SetTriggered(TriggerHandler value)
        {
            Triggered = value;
        }

        //------------------------------------------------------------
        //构造函数
        //------------------------------------------------------------

        public Portal()
        {
            // Both names start empty, which is the value IsDefaultAttribute checks for.
            mDesSceneName = string.Empty;
            SpawnPointName = string.Empty;
        }

        //------------------------------------------------------------
        //基本方法
        //------------------------------------------------------------
        //析构函数
        public override void Dispose()
        {
            base.Dispose();
            // Clearing the handler after the base disposal means the portal no longer holds the
            // subscriber, and later end or touch events skip the call.
            Triggered = null;
        }

        #region "XmlSerialize"

        /// <summary>
        /// 序列化时的Type名称
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.pae(37288);
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            // Resets both names to empty after the base class runs, to match their defaults.
            SceneName = string.Empty;
            SetSpawnPointName(string.Empty);
        }

        /// <summary>
        ///拷贝数据
        /// </summary>
        public override ICopyable Copy(ICopyable src)
        {
            Portal rawObj = src as Portal;
            if (rawObj != null)
            {
                // Only the two names are copied; the Triggered handler is not copied by this
                // override.
                SceneName = rawObj.SceneName;
                SetSpawnPointName(rawObj.GetSpawnPointName());
            }
            return base.Copy(src);
        }

        //copy from this
        public override ICopyable Clone()
        {
            return (new Portal()).Copy(this);
        }

        #endregion

        protected override void OnHostEnded(SequencePlayer player)
        {
            base.OnHostEnded(player);
            // The null check lets a portal with no handler end without any effect.
            if (Triggered != null)
            {
                // Reaching the track's end also fires the trigger, not only touching the portal.
                Triggered.Invoke(this, PortalEvent.Default);
            }
        }

        public override void OnEngaged(PointerEvent touchInfo, Vector22 absPos)
        {
            // The base handling runs first, whether or not the trigger fires.
            base.OnEngaged(touchInfo, absPos);
            // A touch fires the trigger only while the player is not running in reverse.
            if (!Director.IsReversed() && Triggered != null)
            {
                Triggered.Invoke(this, PortalEvent.Default);
            }
        }

        #region "AttributeIndexer"

        /// <summary>
        /// 属性索引
        /// </summary>
        public override int GetAttributeIndex(string attribName)
        {
            int fieldIdx = AttributeNames.IndexOf(attribName);
            if (fieldIdx >= 0)
            {
                return fieldIdx + 17;
            }
            return base.GetAttributeIndex(attribName);
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public override string GetAttributeName(int attribIndex)
        {
            if (attribIndex >= 17 && attribIndex < 19)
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
            // Highest own index 18 plus one.
            return 19;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        public override bool SetAttribute(int attribIndex, AttributeReader reader)
        {
            switch ((PortalAttribute)attribIndex)
            {
                case PortalAttribute.SceneName: SceneName = ReaderExtensions.ReadString(reader); return true;
                case PortalAttribute.SpawnPointName: SetSpawnPointName(ReaderExtensions.ReadString(reader)); return true;
            }
            return base.SetAttribute(attribIndex, reader);
        }

        /// <summary>
        ///取属性值
        /// </summary>
        public override bool GetAttribute(int attribIndex, AttributeWriter writer)
        {
            switch ((PortalAttribute)attribIndex)
            {
                // Writes the backing field directly; it holds the same value the SceneName
                // property returns.
                case PortalAttribute.SceneName: writer.Write(mDesSceneName); return true;
                case PortalAttribute.SpawnPointName: writer.Write(SpawnPointName); return true;
            }
            return base.GetAttribute(attribIndex, writer);
        }

        /// <summary>
        /// 属性是否为默认值
        /// </summary>
        public override bool IsDefaultAttribute(int attribIndex)
        {
            switch ((PortalAttribute)attribIndex)
            {
                // Uses plain equality with the empty string, so a null name does not count as
                // default, unlike the IsNullOrEmpty checks in the other classes.
                case PortalAttribute.SceneName: return mDesSceneName == string.Empty;
                case PortalAttribute.SpawnPointName: return SpawnPointName == string.Empty;
            }
            return base.IsDefaultAttribute(attribIndex);
        }
        #endregion
    }
}
