/*
 * Lets the user drag the widget within its parent. OnEngaged records the grab offset and the start
 * position in the parent's space. OnRedirected moves the origin to follow the pointer, damped by
 * Smoothing and clamped to Bounds2. OnDisengaged ends the drag, can snap to the nearest
 * PivotRotation child, and runs the release script. Transform, DragOffset and DragStart are
 * written on engage and read on every move; a move before any engage does nothing because
 * IsDragging is still false. Hit tests accept a point only where the texture is visibly opaque.
 * The six settings are serialized as attributes 16 to 21.
 */
using System;
using System.Collections.Generic;
using db;
using Input;
using Geometry;
using Serialization;
using Data2;
using Core2;

namespace App.Drawing
{
    /// <summary>
    /// 可移动物体
    /// </summary>
    public class MovableObject : ScriptedWidget
    {
        public const string MovableKind = "movable";

        /// <summary>
        /// 移动范围
        /// </summary>
        protected Bounds Bounds2;
        /// <summary>
        /// 接近目标位置时自动移动
        /// </summary>
        protected bool SnapToFrame;
        /// <summary>
        /// 自动吸附的半径
        /// </summary>
        protected float SnapRadius;


        /// <summary>
        /// 是否正在被拖拽
        /// </summary>
        protected bool IsDragging;
        /// <summary>
        /// 触式所属的位置点和当前位置点的偏差
        /// </summary>
        protected Vector22 DragOffset;
        /// <summary>
        /// 父级的逆变换矩阵
        /// </summary>
        protected Matrix3x3 Transform;
        /// <summary>
        /// 开始触摸时的位置
        /// </summary>
        protected Vector22 DragStart;
        /// <summary>
        /// 移动比例（拖拽时的阻尼）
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
        /// Six attribute names. Table index i becomes attribute index i + 16, and the order must
        /// line up with the MovableAttribute values used in the switches.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(37082),
            StringTable.pae(37094),
            StringTable.pae(37106),
            StringTable.pae(37132),
            StringTable.pae(37148),
            StringTable.pae(37184)
        });

        //------------------------------------------------------------
        //构造函数
        //------------------------------------------------------------

        public MovableObject()
        {
            DragOffset = default(Vector22);
            Transform = new Matrix3x3();
            // A factor of 1 moves the object the full distance to the pointer on each move; see
            // OnRedirected.
            Smoothing = 1.0f;
            GrabCallback = string.Empty;
            ReleaseCallback = string.Empty;
        }

        //------------------------------------------------------------
        //Property
        //------------------------------------------------------------
        public Bounds GetBounds2()
        {
            return Bounds2;
        }
        public void SetBounds(Bounds value)
        {
            Bounds2 = value;
        }
        public bool GetSnapToFrame()
        {
            return SnapToFrame;
        }
        public void SetSnapToFrame(bool value)
        {
            SnapToFrame = value;
        }
        public float GetSnapRadius()
        {
            return SnapRadius;
        }
        public void SetSnapRadius(float value)
        {
            SnapRadius = value;
        }
        /// <summary>
        /// 移动比例（拖拽时的阻尼）
        /// </summary>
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

        //------------------------------------------------------------
        //基本方法
        //------------------------------------------------------------

        #region "XmlSerialize"

        /// <summary>
        /// 序列化时的Type名称
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.pae(37064);
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public override void Expose()
        {
            // After the base class runs, the lock and select flags and all six settings are reset
            // to the values IsDefaultAttribute treats as default: empty bounds, no snapping,
            // radius 10, smoothing 1 and empty callbacks. Changing one default means changing it
            // in both places.
            base.Expose();

            LockedFlag.Base = false;
            SelectableFlag.Base = false;

            SetBounds(Bounds.Empty);
            SetSnapToFrame(false);
            SetSnapRadius(10.0f);
            SetSmoothing(1.0f);

            SetGrabCallback(string.Empty);
            SetReleaseCallback(string.Empty);
        }

        /// <summary>
        ///拷贝数据
        /// </summary>
        public override ICopyable Copy(ICopyable src)
        {
            MovableObject rawObj = src as MovableObject;
            if (rawObj != null)
            {
                // Copies the six settings only; drag state such as IsDragging, DragOffset and
                // Transform is not copied.
                SetBounds(rawObj.GetBounds2());
                SetSnapToFrame(rawObj.GetSnapToFrame());
                SetSnapRadius(rawObj.GetSnapRadius());
                SetSmoothing(rawObj.GetSmoothing());
                SetGrabCallback(rawObj.GrabCallback);
                SetReleaseCallback(rawObj.ReleaseCallback);
            }
            return base.Copy(src);
        }

        //copy from this
        public override ICopyable Clone()
        {
            return (new MovableObject()).Copy(this);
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
                // Example: the fourth name, table index 3, becomes attribute 19.
                return fieldIdx + 16;
            }
            return base.GetAttributeIndex(attribName);
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public override string GetAttributeName(int attribIndex)
        {
            // Own attributes occupy indices 16 through 21, which is why the count below is 22.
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
            return 22;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        public override bool SetAttribute(int attribIndex, AttributeReader reader)
        {
            switch ((MovableAttribute)attribIndex)
            {
                // Each own index reads one typed value and returns true; bounds go through their
                // own Read helper.
                case MovableAttribute.Bounds: SetBounds(Bounds.Read(reader)); return true;
                case MovableAttribute.SnapToFrame: SetSnapToFrame(ReaderExtensions.ReadBool(reader)); return true;
                case MovableAttribute.SnapRadius: SetSnapRadius(ReaderExtensions.ReadSingle(reader)); return true;
                case MovableAttribute.Smoothing: SetSmoothing(ReaderExtensions.ReadSingle(reader)); return true;
                case MovableAttribute.GrabCallback: SetGrabCallback(ReaderExtensions.ReadString(reader)); return true;
                case MovableAttribute.ReleaseCallback: SetReleaseCallback(ReaderExtensions.ReadString(reader)); return true;
            }
            return base.SetAttribute(attribIndex, reader);
        }

        /// <summary>
        ///取属性值
        /// </summary>
        public override bool GetAttribute(int attribIndex, AttributeWriter writer)
        {
            switch ((MovableAttribute)attribIndex)
            {
                case MovableAttribute.Bounds: Bounds.Write(writer, Bounds2); return true;
                case MovableAttribute.SnapToFrame: writer.Write(SnapToFrame); return true;
                case MovableAttribute.SnapRadius: writer.Write(SnapRadius); return true;
                case MovableAttribute.Smoothing: writer.Write(Smoothing); return true;
                case MovableAttribute.GrabCallback: writer.Write(GrabCallback); return true;
                case MovableAttribute.ReleaseCallback: writer.Write(ReleaseCallback); return true;
            }
            return base.GetAttribute(attribIndex, writer);
        }

        /// <summary>
        /// 属性是否为默认值
        /// </summary>
        public override bool IsDefaultAttribute(int attribIndex)
        {
            switch ((MovableAttribute)attribIndex)
            {
                case MovableAttribute.Bounds: return Bounds2 == Bounds.Empty;
                case MovableAttribute.SnapToFrame: return !SnapToFrame;
                // This is an exact float comparison, so a radius of 10.0001 is not default and
                // gets written.
                case MovableAttribute.SnapRadius: return SnapRadius.Equals(10.0f);
                case MovableAttribute.Smoothing: return Smoothing.Equals(1.0f);
                case MovableAttribute.GrabCallback: return string.IsNullOrEmpty(GrabCallback);
                case MovableAttribute.ReleaseCallback: return string.IsNullOrEmpty(ReleaseCallback);
            }
            // Indices not owned here are first checked against two base attribute kinds. Their
            // defaults depend on the flags Expose clears: FixRotate is default while
            // LockedFlag.Base is false, and FixScale is default while SelectableFlag.Base is
            // false.
            switch ((AttributeKind)attribIndex)
            {
                case AttributeKind.FixRotate: return !LockedFlag.Base;
                case AttributeKind.FixScale: return !SelectableFlag.Base;
            }
            return base.IsDefaultAttribute(attribIndex);
        }
        #endregion

        /// <summary>
        /// 添加渲染线框
        /// </summary>
        protected override void OnDrawWire(ShapeRenderer wireFrame, Color2 color)
        {
            base.OnDrawWire(wireFrame, color);

            SceneObject parent = GetParent() as SceneObject;
            if (parent != null)
            {
                // The bounds rectangle is held in parent space, so it is mapped by the parent's
                // world matrix before drawing. Without a SceneObject parent, no outline is added.
                wireFrame.DrawQuadOutline(parent.GetWorldPosition() * Bounds2, color);
            }
        }

        public override void OnEngaged(PointerEvent touchInfo, Vector22 absPos)
        {
            base.OnEngaged(touchInfo, absPos);
            SceneObject parent = GetParent() as SceneObject;
            if (parent != null)
            {
                // Inverts the parent's world matrix into Transform so that later pointer positions
                // can be taken into parent space. Without a SceneObject parent, the identity is
                // used instead.
                parent.GetWorldPosition().TryInvert(Transform);
            }
            else
            {
                Transform.SetIdentity();
            }

            // The offset from the object's origin to the touch point, in parent space, stops the
            // object from jumping to put its origin under the pointer. Example: origin (50,50) and
            // a touch at (58,47) give an offset of (8,-3).
            DragOffset = (Matrix2)Transform * absPos - GetOrigin();
            DragStart = GetOrigin();
            IsDragging = true;
            // The grab script runs with no arguments, after the drag state has been set.
            Scripting.RunScript(this, GrabCallback, new object[0]);

        }
        public override void OnRedirected(Vector22 absPos)
        {
            base.OnRedirected(absPos);
            if (IsDragging)
            {
                // The target origin keeps the grab offset: a touch at (70,40) with offset (8,-3)
                // gives (62,43).
                Vector22 diff = (Matrix2)Transform * absPos - DragOffset;
                // Smoothing blends from the drag's start position, not from the last position.
                // Example: start (50,50), target (62,43) and Smoothing 0.5 give (56,46.5).
                diff = Vector22.Lerp(DragStart, diff, Smoothing);
                //范围裁剪
                if (!Bounds2.IsDegenerate() && !Bounds2.Contains(diff))
                {
                    // Each axis is clamped on its own. Example: bounds min (0,0) and max (100,50)
                    // turn a target of (120,-5) into (100,0). A degenerate Bounds2 turns clamping
                    // off.
                    if (diff.X > Bounds2.Max.X)
                    {
                        diff.X = Bounds2.Max.X;
                    }
                    else if (diff.X < Bounds2.Min.X)
                    {
                        diff.X = Bounds2.Min.X;
                    }
                    if (diff.Y > Bounds2.Max.Y)
                    {
                        diff.Y = Bounds2.Max.Y;
                    }
                    else if (diff.Y < Bounds2.Min.Y)
                    {
                        diff.Y = Bounds2.Min.Y;
                    }
                }
                // The origin is set once per move, with the blended and clamped value.
                SetOrigin(diff);
            }
        }
        /// <summary>
        /// 触摸结束事件
        /// </summary>
        public override void OnDisengaged(PointerEvent touchInfo, Vector22 absPos)
        {
            // Release only acts when this widget started the drag. The base handler is still
            // called in every case, after the snap and the script.
            if (IsDragging)
            {
                IsDragging = false;
                if (SnapToFrame)
                {
                    // Snapping happens before the release script, so the script runs after any
                    // snap has been applied.
                    SnapToNearestFrame();
                }
                Scripting.RunScript(this, ReleaseCallback, new object[0]);
            }
            base.OnDisengaged(touchInfo, absPos);
        }

        /// <summary>
        /// 触摸点测试
        /// </summary>
        public override bool AcceptsPoint(Vector22 absPos)
        {
            // Base hit testing must pass first; only then is the texture's opacity at the point
            // checked.
            if (!base.AcceptsPoint(absPos))
            {
                return false;
            }

            return IsPlacementValid(absPos);
        }

        //是否可以拖拽
        public bool IsPlacementValid(Vector22 absPos)
        {
            // With no texture, every point passes.
            if (ImageTexture == null)
            {
                return true;
            }
            // The rented matrix is handed back on both the success path and the failure path
            // below.
            Matrix3x3 matrixInv = AffineSolver.RentMatrix();

            // Pairs the unit points (origin, unit Y, unit X) with the extents of renderer vertices
            // 0, 3 and 1. The solved matrix maps the touch point into the space that HasSolidAt
            // samples.
            Vector22[] vecTmpA = new Vector22[]
            {
                Beams.AxisVectors.Origin,
                Beams.AxisVectors.UnitY,
                Beams.AxisVectors.UnitX
            };
            Vector22[] vecTmpB = new Vector22[]
            {
                Renderer.GetVertex0().GetExtent(),
                Renderer.GetVertex3().GetExtent(),
                Renderer.GetVertex1().GetExtent()
            };

            bool bRet = false;
            // If no affine matrix can be solved, the point is rejected.
            if (AffineSolver.ComputeAffine(matrixInv, vecTmpA, vecTmpB))
            {
                bRet = HasSolidAt((Matrix2)matrixInv * absPos);
            }
            AffineSolver.ReturnMatrix(matrixInv);
            return bRet;
        }

        public bool HasSolidAt(Vector22 vecPos)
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
            // A point counts as solid only when its alpha is above 0.05, so an alpha of exactly
            // 0.05 is rejected. Images that are not an Interpolator are never solid.
            return (image.ComputeFromPoint(vecPos).AlphaFraction() > 0.05f);
        }

        /// <summary>
        /// 靠近目标点
        /// </summary>
        public bool SnapToNearestFrame()
        {
            float distMin = float.MaxValue;
            PivotRotation frmToGo = null;
            // Squared distances are compared, so no square root is needed. A radius of 10 gives
            // 100, so a child 6 away (36) qualifies and one 12 away (144) does not.
            float radius2 = SnapRadius * SnapRadius;

            System.Collections.IEnumerator iter = ChildSet.GetEnumerator();
            // Children that are not PivotRotation are skipped. Among the rest, the nearest one
            // strictly inside the radius wins, and on a tie the first one found is kept.
            while (iter.MoveNext())
            {
                PivotRotation frme = iter.Current as PivotRotation;
                if (frme == null)
                {
                    continue;
                }
                float dist = (Origin - frme.GetOrigin()).LengthSquared();
                if (radius2 > dist && dist < distMin)
                {
                    distMin = dist;
                    frmToGo = frme;
                }
            }
            if (frmToGo != null)
            {
                PlayForward(frmToGo.Frame);
                Halt();
            }
            // UpdateState runs whether or not a frame was found; the return value tells the caller
            // whether a snap happened.
            UpdateState();
            return (frmToGo != null);
        }

    }
}
