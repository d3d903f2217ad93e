/*
 * Emits particles from a polygon given in local coordinates. On each state update, when the dirty
 * mask is set, the polygon is mapped by WorldMatrix into WorldPolygon, and its bounds replace
 * Bounds. ComputeEmission then places a particle inside the world polygon or on one of its edges,
 * as Mode selects. In the edge modes, the velocity direction is rebuilt from the edge's normal; in
 * the inside mode, the base class sets it. Points are edited through ICornerPoints, and the
 * polygon and mode are serialized as attributes 13 and 14.
 */
using System;
using db;
using Geometry;
using Components;
using Serialization;
using Data2;
using Core2;
using Effects2;

namespace App.Drawing
{
    /// <summary>
    /// 多边形粒子发射器
    /// </summary>
    public class PolygonEmitter : ParticleEmitter, ICornerPoints
    {
        public const string PolygonKind = "polygon_emitter";

        /// <summary>
        /// 多边形
        /// </summary>
        protected PointList Polygon = new PointList();
        // 0 : all over the poly area
        // 1 : all over the poly perimeter
        // 2 : all over the poly perimeter, reversed direction
        // 3 : all over the poly perimeter, random direction
        protected EmitterMode Mode;
        /// <summary>
        /// 世界坐标系下的多边形
        /// </summary>
        protected PointList WorldPolygon = new PointList();

        /// <summary>
        /// Table index i becomes attribute i + 13; the order must match the PolygonEmitterAttribute
        /// values.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(37252),
            StringTable.pae(37266)
        });


        //------------------------------------------------------------
        //构造函数
        //------------------------------------------------------------

        public PolygonEmitter()
        {
        }

        //------------------------------------------------------------
        //Property
        //------------------------------------------------------------
        /// <summary>
        /// 多边形
        /// </summary>
        public PointList GetPolygon()
        {
            return Polygon;
        }

        public void SetPolygon(PointList value)
        {
            // The argument's points are copied into the held list rather than the argument being
            // kept. The dirty mark is set only when a different list is passed in.
            if (Polygon != value)
            {
                Polygon.CopyFrom(value);
                MarkDirty(512u);
            }
        }

        public EmitterMode GetMode()
        {
            return Mode;
        }

        public void SetMode(EmitterMode value)
        {
            Mode = value;
        }

        public PointList GetWorldPolygon()
        {
            return WorldPolygon;
        }

        //------------------------------------------------------------
        //基本方法
        //------------------------------------------------------------

        #region "XmlSerialize"

        /// <summary>
        /// 序列化时的Type名称
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.pae(37218);
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public override void Dispose()
        {
            // Clears the points after the base class has released its own resources.
            base.Dispose();
            Polygon.Clear();
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public override void Expose()
        {
            base.Expose();

           // The default shape is a 32 by 32 square centred on the local origin, with corners in
           // the order (-16,-16), (16,-16), (16,16), (-16,16).
           Polygon.Resize(4);
           Polygon[0] = new Vector22( -16f, -16f );
           Polygon[1] = new Vector22( 16f, -16f );
           Polygon[2] = new Vector22( 16f, 16f );
           Polygon[3] = new Vector22( -16f, 16f );
           SetMode(EmitterMode.INSIDE);
        }
        
        /// <summary>
        ///拷贝数据
        /// </summary>
        public override ICopyable Copy(ICopyable src)
        {
            PolygonEmitter rawObj = src as PolygonEmitter;
            if (rawObj != null)
            {
                // The points are copied into this emitter's own list; WorldPolygon is not copied
                // here.
                Polygon.CopyFrom(rawObj.GetPolygon());
                SetMode(rawObj.Mode);
            }
            return base.Copy(src);
        }

        //copy from this
        public override ICopyable Clone()
        {
            return (new PolygonEmitter()).Copy(this);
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
                // Example: table index 1, the mode, becomes attribute 14.
                return fieldIdx + 13;
            }
            return base.GetAttributeIndex(attribName);
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public override string GetAttributeName(int attribIndex)
        {
            if (attribIndex >= 13 && attribIndex < 15)
            {
                return AttributeNames.GetName(attribIndex - 13);
            }
            return base.GetAttributeName(attribIndex);
        }

        /// <summary>
        /// 属性数量
        /// </summary>
        public override int GetAttributeCount()
        {
            return 15;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        public override bool SetAttribute(int attribIndex, AttributeReader reader)
        {
            switch ((PolygonEmitterAttribute)attribIndex)
            {
                case PolygonEmitterAttribute.Polygon: PointList.ReadInto(reader, Polygon); return true;
                // The mode is stored as a 32-bit integer and cast back with no range check. An
                // unknown number reaches ComputeEmission, whose default case emits nothing.
                case PolygonEmitterAttribute.Mode: Mode = (EmitterMode)ReaderExtensions.ReadInt32(reader); return true;
            }
            return base.SetAttribute(attribIndex, reader);
        }

        /// <summary>
        ///取属性值
        /// </summary>
        public override bool GetAttribute(int attribIndex, AttributeWriter writer)
        {
            switch ((PolygonEmitterAttribute)attribIndex)
            {
                case PolygonEmitterAttribute.Polygon: PointList.WriteTo(writer, Polygon); return true;
                case PolygonEmitterAttribute.Mode: writer.Write((int)Mode); return true;
            }
            return base.GetAttribute(attribIndex, writer);
        }

        /// <summary>
        /// 属性是否为默认值
        /// </summary>
        public override bool IsDefaultAttribute(int attribIndex)
        {
            switch ((PolygonEmitterAttribute)attribIndex)
            {
                // Only an empty polygon is default, so the four-point square set by Expose is
                // still written.
                case PolygonEmitterAttribute.Polygon: return Polygon.Count == 0;
                case PolygonEmitterAttribute.Mode: return Mode == EmitterMode.INSIDE;
            }
            return base.IsDefaultAttribute(attribIndex);
        }
        #endregion

        /// <summary>
        /// 多边形
        /// </summary>
        Vector22 ICornerPoints.GetElementAt(int index)
        {
            return Polygon[index];
        }

        /// <summary>
        /// 多边形
        /// </summary>
        void ICornerPoints.SetElementAt(int index, Vector22 control)
        {
            // An unchanged point is not written and sets no dirty mark.
            if (Polygon[index] != control)
            {
                Polygon[index] = control;
                MarkDirty(256u);
            }
        }

        /// <summary>
        /// 多边形
        /// </summary>
        int ICornerPoints.GetCount()
        {
            return Polygon.Count;
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            // Runs after the base update on every state update; UpdateWorldPolygon skips the work
            // when its dirty mask is clear.
            UpdateWorldPolygon();
        }

        /// <summary>
        /// 计算世界坐标系下的多边形
        /// </summary>
        protected void UpdateWorldPolygon()
        {
            if (IsDirty(705u))
            {
                // Maps each local point by WorldMatrix and then takes the bounds of the result, so
                // Bounds follows the world polygon that ComputeEmission samples.
                PointList.TransformInto(WorldPolygon, WorldMatrix, Polygon);
                Bounds = WorldPolygon.Bounds();
            }
        }

        protected override void OnDrawWire(ShapeRenderer wireFrame, Color2 color)
        {
            // Draws only the world-space polygon; this override does not call the base outline.
            wireFrame.DrawPolygon(WorldPolygon, color);
        }

        public override bool ComputeEmission(ref Vector22 l, ref Vector22 v)
        {
            // A degenerate box stops emission in every mode, before Mode is read.
            if (Bounds.IsDegenerate())
            {
                return false;
            }
            switch (Mode)
            {
            //EMMISION_INSIDE
            case EmitterMode.INSIDE:
                    // Points that all lie on one line, slanted or not, have no inner area either:
                    // every triangle from the first point is flat, so no particle is made. The
                    // outline is tested as written, where placing the emitter adds no rounding.
                    if (Polygon.IsFlat())
                    {
                        return false;
                    }
                    // Rejection sampling: random points are drawn in the bounding box until one
                    // falls inside the polygon. An outline folded back on itself, with no inner
                    // area but not flat, still never ends this loop.
                    do
                    {
                        // Each coordinate is a uniform blend between the box's minimum and
                        // maximum. With x from -16 to 16 and a random value of 0.25, x is -8.
                        l.X = EasingMath.Lerp(Bounds.Min.X, Bounds.Max.X, RandomUtil.NextFloatBetween(0f, 1f));
                        l.Y = EasingMath.Lerp(Bounds.Min.Y, Bounds.Max.Y, RandomUtil.NextFloatBetween(0f, 1f));
                    } while (!WorldPolygon.Contains(l));
                    // The velocity comes from the base class only in this mode.
                    base.ComputeVelocity(ref v);
                    return true;
            //EMMISION_PERIMETER
            case EmitterMode.PERIMETER:
                    // Picks a starting corner. The modulo wraps the last corner to the first, so
                    // with four corners index 3 pairs with index 0 and the closing edge can be
                    // used.
                    int pointIndex = RandomUtil.NextIntBetween(0, WorldPolygon.Count - 1);
                    Vector22 point0 = WorldPolygon[pointIndex];
                    Vector22 point1 = WorldPolygon[(pointIndex + 1) % WorldPolygon.Count];
                    // The particle lies at a random fraction along the edge from point0 to point1.
                    Vector22.Lerp(out l, ref point0, ref point1, RandomUtil.NextFloatBetween(0f, 1f));
                    CorrectSpeed(point0, point1, ref v);
                    break;

            //EMMISION_PERIMETER2
            case EmitterMode.PERIMETER2:
                    int iPointIndex = RandomUtil.NextIntBetween(0, WorldPolygon.Count - 1);
                    Vector22 iPoint0 = WorldPolygon[iPointIndex];
                    Vector22 iPoint1 = WorldPolygon[(iPointIndex + 1) % WorldPolygon.Count];
                    Vector22.Lerp(out l, ref iPoint0, ref iPoint1, RandomUtil.NextFloatBetween(0f, 1f));
                    // Same edge choice as PERIMETER, but the two ends are swapped when the
                    // velocity is built, so the normal points the other way.
                    CorrectSpeed(iPoint1, iPoint0, ref v);
                    break;

            //EMMISION_CORNERS
            case EmitterMode.CORNERS:
                    int cPointIndex = RandomUtil.NextIntBetween(0, WorldPolygon.Count - 1);
                    Vector22 cPoint0 = WorldPolygon[cPointIndex];
                    Vector22 cPoint1 = WorldPolygon[(cPointIndex + 1) % WorldPolygon.Count];
                    Vector22.Lerp(out l, ref cPoint0, ref cPoint1, RandomUtil.NextFloatBetween(0f, 1f));
                    // Each particle takes one of the two normal directions, chosen by whether the
                    // draw returns 0.
                    if (RandomUtil.NextIntBetween(0, 1) == 0)
                    {
                        CorrectSpeed(cPoint0, cPoint1, ref v);
                    }
                    else
                    {
                        CorrectSpeed(cPoint1, cPoint0, ref v);
                    }
                    break;

            default:
                    // An unknown mode reports no particle.
                    return false;
            }
            // The edge modes end here with both position and velocity set.
            return true;
        }

        /// <summary>
        /// 修正速度向量
        /// </summary>
        private void CorrectSpeed(Vector22 vPoint0, Vector22 vPoint1, ref Vector22 v)
        {
            // Unit normal of the edge. Which side it faces depends on the order of the two points,
            // and that is the only difference between PERIMETER and PERIMETER2.
            v = Vector22.Normalized(Vector22.Perpendicular(vPoint1 - vPoint0));

            // Recovers the normal's angle from its cosine. Acos gives 0 to pi, and a positive Y
            // maps that to 2*pi minus the angle, so that cos and sin of the negated angle below
            // give the normal back. Example: normal (0,1) gives pi/2, then 3*pi/2, and
            // cos(-3pi/2), sin(-3pi/2) is (0,1).
            float dot = (float)Math.Acos(v.X);
            if (v.Y > 0f)
            {
                dot = 6.2831855f - dot;
            }

            // The angle is then offset by AngleSpread and randomized by half of a value drawn from
            // MinRadius and MaxRadius, so the direction scatters around the normal.
            float rnd = RandomUtil.NextFloatSpread(MinRadius, MaxRadius);
            dot = RandomUtil.NextFloatSpread(dot + AngleSpread, rnd * 0.5f);

            // The result is a unit direction; no speed magnitude is applied here.
            v.X = MathUtil.Cos(-dot);
            v.Y = MathUtil.Sin(-dot);
        }
    }
}
