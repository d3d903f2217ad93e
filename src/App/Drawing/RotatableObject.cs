/*
 * Lets the user turn the widget around its facing point by dragging. OnEngaged stores the inverted
 * parent matrix in Transform, the vector from the pivot to the touch in DragOffset, and the
 * current angle in StartAngle. OnRedirected measures the angle between that vector and the current
 * one, adds it to StartAngle, wraps it, applies Smoothing and sets the angle. OnDisengaged ends
 * the drag, can snap to the closest PivotRotation child within SnapAngle, and runs the release
 * script. Touches are accepted only on opaque texture pixels. Five settings are read and written
 * as attributes in the range 16 to 21.
 */
using System;
using System.Collections.Generic;
using db;
using Input;
using Geometry;
using Components;
using Serialization;
using Data2;
using Core2;

namespace App.Drawing
{
    /// <summary>
    /// 能跟随转动物体
    /// </summary>
    public class RotatableObject : ScriptedWidget
    {
        public const string RotatableKind = "rotatable";

        /// <summary>
        /// 转动的自动跟踪
        /// </summary>
        protected bool SnapEnabled;

        /// <summary>
        /// 自动吸附的角度范围
        /// </summary>
        protected float SnapAngle;

        /// <summary>
        /// 是否正在被拖拽
        /// </summary>
        protected bool IsDragging;
        /// <summary>
        /// 开始拖拽时的角度
        /// </summary>
        protected float StartAngle;
        /// <summary>
        /// 父级的逆变换矩阵
        /// </summary>
        protected Matrix3x3 Transform;
        protected Vector22 DragOffset;
        /// <summary>
        /// 旋转比例（拖拽时的阻尼）
        /// </summary>
        protected float Smoothing;
        /// <summary>
        /// 触碰事件
        /// </summary>
        protected string GrabCallback;
        /// <summary>
        /// 触碰结束事件
        /// </summary>
        protected string ReleaseCallback;

        /// <summary>
        /// Table index i becomes attribute i + 16; the order must line up with the
        /// RotatableAttribute values.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(37374),
            StringTable.pae(37386),
            StringTable.pae(37398),
            StringTable.pae(37422),
            StringTable.pae(37438),
            StringTable.pae(37478)
        });

        //------------------------------------------------------------
        //构造函数
        //------------------------------------------------------------

        public RotatableObject()
        {
            Transform = new Matrix3x3();
            // A factor of 1 turns the object by the full dragged angle; lower values turn it by
            // only part of that angle.
            Smoothing = 1f;
            GrabCallback = string.Empty;
            ReleaseCallback = string.Empty;
        }

        //------------------------------------------------------------
        //基本方法
        //------------------------------------------------------------

        public bool GetSnapEnabled()
        {
            return SnapEnabled;
        }

        public void SetSnapEnabled(bool value)
        {
            this.SnapEnabled = value;
        }

        public float GetSnapAngle()
        {
            // SnapAngle is held in radians; the degree accessors convert on the way in and on the
            // way out.
            return SnapAngle;
        }

        public void SetSnapAngle(float value)
        {
            this.SnapAngle = value;
        }

        public float GetSnapAngleDegrees()
        {
            return MathUtil.RadiansToDegrees(SnapAngle);
        }

        public void SetSnapAngleDegrees(float value)
        {
            // Example: 15 degrees is stored as about 0.2618 radians.
            this.SnapAngle = MathUtil.DegreesToRadians(value);
        }

        public float GetSmoothing()
        {
            return Smoothing;
        }

        public void SetSmoothing(float value)
        {
            Smoothing = value;
        }

        public string GetGrabCallback()
        {
            return GrabCallback;
        }

        public void SetGrabCallback(string value)
        {
            GrabCallback = value;
        }

        public string GetReleaseCallback()
        {
            return ReleaseCallback;
        }

        public void SetReleaseCallback(string value)
        {
            ReleaseCallback = value;
        }

        #region "XmlSerialize"

        /// <summary>
        /// 序列化时的Type名称
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.pae(37352);
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public override void Expose()
        {
            // After the base class, the lock and select flags and the five settings are reset to
            // the values IsDefaultAttribute treats as default, so the two places must change
            // together.
            base.Expose();
            LockedFlag.Base = false;
            SelectableFlag.Base = false;

            SetSnapEnabled(false);
            SetSnapAngle(0.0f);
            SetSmoothing(1.0f);
            SetGrabCallback(string.Empty);
            SetReleaseCallback(string.Empty);
        }

        /// <summary>
        ///拷贝数据
        /// </summary>
        public override ICopyable Copy(ICopyable src)
        {
            RotatableObject rawObj = src as RotatableObject;
            if (rawObj != null)
            {
                // Copies the five settings only; drag state is not copied.
                SetSnapEnabled(rawObj.SnapEnabled);
                SetSnapAngle(rawObj.SnapAngle);
                SetSmoothing(rawObj.Smoothing);
                SetGrabCallback(rawObj.GrabCallback);
                SetReleaseCallback(rawObj.ReleaseCallback);
            }
            return base.Copy(src);
        }

        //copy from this
        public override ICopyable Clone()
        {
            return (new RotatableObject()).Copy(this);
        }

        #endregion

        public override void OnEngaged(PointerEvent a, Vector22 b)
        {
            base.OnEngaged(a, b);

            SceneObject parent = GetParent() as SceneObject;
            if (parent != null)
            {
                // The parent's world matrix is inverted into Transform so that later touch points
                // are taken into parent space. Without a SceneObject parent, the identity is used.
                parent.GetWorldPosition().TryInvert(Transform);
            }
            else
            {
                Transform.SetIdentity();
            }
            // The touch point and the pivot are passed through Transform, so both are measured in
            // the parent's space.
            DragOffset = (Matrix2)Transform * b - (Matrix2)Transform * GetLocalFacing();

            // This is the angle at grab time; every later move adds to this value rather than to
            // the last one.
            StartAngle = Angle;
            IsDragging = true;
            Scripting.RunScript(this, GrabCallback, new object[0]);

        }

        public override void OnRedirected(Vector22 a)
        {
            base.OnRedirected(a);

            // Moves without a prior engage are ignored.
            if (IsDragging)
            {
                Vector22 absTouchPos = (Matrix2)Transform * a - (Matrix2)Transform * GetLocalFacing();
                float length0 = absTouchPos.Length();
                float length1 = DragOffset.Length();
                // A touch exactly on the pivot, or a grab that started there, has no direction, so
                // the angle is left unchanged for that move.
                if (length0.Equals(0.0f) || length1.Equals(0.0f))
                {
                    return;
                }
                // Example with Smoothing 1: StartAngle 6.0 and an angle of 0.5 between the grab
                // vector and the current one give 6.5, which the loops below wrap to about 0.2168.
                float fDotRet = Vector22.Angle(DragOffset, absTouchPos);
                fDotRet = StartAngle + fDotRet;

                // Wraps into the range 0 to 2*pi. Exactly 2*pi is kept as is, because the test is
                // strict.
                while (fDotRet > 6.2831855f)
                {
                    fDotRet -= 6.2831855f;
                }
                while (fDotRet < 0)
                {
                    fDotRet += 6.2831855f;
                }

                // Smoothing blends from the start angle toward the new one: 0.5 moves half way,
                // and 1 sets the new angle.
                fDotRet = EasingMath.Lerp(StartAngle, fDotRet, Smoothing);

                SetAngle(fDotRet);
            }

        }


        public override void OnDisengaged(PointerEvent a, Vector22 b)
        {
            // Release only acts when this widget started the drag; the base handler runs
            // afterwards in every case.
            if (IsDragging)
            {
                IsDragging = false;
                if (SnapEnabled)
                {
                    // Snapping happens before the release script runs.
                    SnapToNearestFrame();
                }
                Scripting.RunScript(this, ReleaseCallback, new object[0]);
            }
            base.OnDisengaged(a, b);
        }

        public override bool AcceptsPoint(Vector22 a)
        {
            if (!base.AcceptsPoint(a))
            {
                return false;
            }
            // Base hit testing comes first; then the texture must be opaque at the point.
            bool bContains = IsPlacementValid(a);
            return bContains;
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
                // Example: the third name, table index 2, becomes attribute 18.
                return fieldIdx + 16;
            }
            return base.GetAttributeIndex(attribName);
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public override string GetAttributeName(int attribIndex)
        {
            // The six names take indices 16 to 21; the first has no field of its own here.
            if (attribIndex >= 16 && attribIndex < 22)
            {
                return AttributeNames.GetName(attribIndex - 16);
            }
            return base.GetAttributeName(attribIndex);
        }

        /// <summary>
        /// 属性数量
        /// </summary>
        public override int GetAttributeCount()
        {
            // Highest own index 21 plus one.
            return 22;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        public override bool SetAttribute(int attribIndex, AttributeReader reader)
        {
            switch ((RotatableAttribute)attribIndex)
            {
                case RotatableAttribute.SnapEnabled: SetSnapEnabled(ReaderExtensions.ReadBool(reader)); return true;
                case RotatableAttribute.SnapAngle: SetSnapAngle(ReaderExtensions.ReadSingle(reader)); return true;
                case RotatableAttribute.Smoothing: SetSmoothing(ReaderExtensions.ReadSingle(reader)); return true;
                case RotatableAttribute.GrabCallback: SetGrabCallback(ReaderExtensions.ReadString(reader)); return true;
                case RotatableAttribute.ReleaseCallback: SetReleaseCallback(ReaderExtensions.ReadString(reader)); return true;
            }
            return base.SetAttribute(attribIndex, reader);
        }

        /// <summary>
        ///取属性值
        /// </summary>
        public override bool GetAttribute(int attribIndex, AttributeWriter writer)
        {
            switch ((RotatableAttribute)attribIndex)
            {
                case RotatableAttribute.SnapEnabled: writer.Write(SnapEnabled); return true;
                case RotatableAttribute.SnapAngle: writer.Write(SnapAngle); return true;
                case RotatableAttribute.Smoothing: writer.Write(Smoothing); return true;
                case RotatableAttribute.GrabCallback: writer.Write(GrabCallback); return true;
                case RotatableAttribute.ReleaseCallback: writer.Write(ReleaseCallback); return true;
            }
            return base.GetAttribute(attribIndex, writer);
        }

        /// <summary>
        /// 属性是否为默认值
        /// </summary>
        public override bool IsDefaultAttribute(int attribIndex)
        {
            switch ((RotatableAttribute)attribIndex)
            {
                case RotatableAttribute.SnapEnabled: return !SnapEnabled;
                // Exact comparison with 0. With the default SnapAngle of 0 no frame can ever be in
                // range, because the test in SnapToNearestFrame requires SnapAngle to be strictly
                // greater than the distance.
                case RotatableAttribute.SnapAngle: return SnapAngle.Equals(0.0f);
                case RotatableAttribute.Smoothing: return Smoothing.Equals(1.0f);
                case RotatableAttribute.GrabCallback: return string.IsNullOrEmpty(GrabCallback);
                case RotatableAttribute.ReleaseCallback: return string.IsNullOrEmpty(ReleaseCallback);
            }
            // Two base attribute kinds take their defaults from the flags Expose clears: FixRotate
            // is default while LockedFlag.Base is false, and FixScale while SelectableFlag.Base is
            // false.
            switch ((AttributeKind)attribIndex)
            {
                case AttributeKind.FixRotate: return !LockedFlag.Base;
                case AttributeKind.FixScale: return !SelectableFlag.Base;
            }
            return base.IsDefaultAttribute(attribIndex);
        }
        #endregion


        protected bool IsPlacementValid(Vector22 vecPos)
        {
            // With no texture, every point is accepted.
            if (ImageTexture == null)
            {
                return true;
            }
            // The rented matrix is returned on both paths below.
            Matrix3x3 matrixInv = AffineSolver.RentMatrix();

            //得到逆矩阵
            Vector22[] vecTmpA = new Vector22[]
            {
                Beams.AxisVectors.Origin,
                Beams.AxisVectors.UnitY,
                Beams.AxisVectors.UnitX
            };
            // Pairs the unit points origin, unit Y and unit X with the extents of renderer
            // vertices 0, 3 and 1. The solved matrix takes the point into the space that
            // HasSolidAt samples.
            Vector22[] vecTmpB = new Vector22[]
            {
                Renderer.GetVertex0().GetExtent(),
                Renderer.GetVertex3().GetExtent(),
                Renderer.GetVertex1().GetExtent()
            };

            bool bRet = false;
            // If solving fails, bRet stays false and the point is rejected.
            if (AffineSolver.ComputeAffine(matrixInv, vecTmpA, vecTmpB))	//may fail
            {
                bRet = HasSolidAt((Matrix2)matrixInv * vecPos);
            }
            AffineSolver.ReturnMatrix(matrixInv);
            return bRet;
        }
        protected bool HasSolidAt(Vector22 vecPos)
        {
            if (ImageTexture == null || ImageTexture.Image() == null)
            {
                return false;
            }
            Interpolator image = ImageTexture.Image() as Interpolator;
            if (image == null)
            {
                return false;
            }
            // A point is solid only when its alpha is above 0.05; images that are not an
            // Interpolator are never solid.
            return (image.ComputeFromPoint(vecPos).AlphaFraction() > 0.05f);
        }
        /// <summary>
        /// 靠近目标点
        /// </summary>
        public bool SnapToNearestFrame()
        {
            float fDistMin = float.MaxValue;
            PivotRotation vFrmToGo = null;

            System.Collections.IEnumerator vIter = ChildSet.GetEnumerator();
            while (vIter.MoveNext())
            {
                //很多不知名的对象，不是Frame类型
                PivotRotation vFrme = vIter.Current as PivotRotation;
                if (vFrme == null)
                {
                    continue;
                }

                // Angular distance the shortest way round: of the plain difference and the
                // differences shifted by plus or minus 2*pi, the smallest absolute value is kept.
                // Example: Angle 0.1 and a frame at 6.2 give 6.1, 12.38 and 0.183, so the result
                // is 0.183.
                float fDist = (float)Math.Min(Math.Min(Math.Abs(Angle - vFrme.GetAngle()), Math.Abs(Angle - vFrme.GetAngle() - 6.2831855f)), Math.Abs(Angle - vFrme.GetAngle() + 6.2831855f));
                // A frame must lie strictly inside SnapAngle and be strictly nearer than the best
                // so far, so on a tie the first child found wins.
                if (SnapAngle > fDist && fDist < fDistMin)
                {
                    fDistMin = fDist;
                    vFrmToGo = vFrme;
                }
            }

            if (vFrmToGo != null)
            {
                PlayForward(vFrmToGo.Frame);
                Halt();
            }
            // UpdateState runs whether or not a frame was chosen; the return value tells whether a
            // snap happened.
            UpdateState();

            return (vFrmToGo != null);
        }



    }
}
