/*
 * Provides an image widget that serves as a selectable menu item. A point counts as a hit only
 * where the base widget accepts it and the image, sampled through an affine transform, is opaque
 * enough. Engaging an enabled item hides it, raises Activated and runs the procedure named by
 * functionName from its ScriptContainer. Three serialized attributes sit at indices 10 to 12 above
 * the base widget's, defaulting to an all-ones uint and empty strings, and attributes 4 and 5 get
 * their own default rule. Copy and Clone carry these three fields and then defer to the base copy.
 */
using App.Drawing;
using Input;
using Geometry;
using Model;
using Serialization;
using Execution;
using Data2;
using Core2;

namespace Game.Switches
{
    /// <summary>
    /// メニューで選択するアイテム
    /// </summary>
    public class ScriptObject : ImageWidget, IScriptable
    {
        /// <summary>
        /// XML要素名
        /// </summary>
        public const string ItemKind = "item";

        //--------
        // 要素
        //--------

        /// <summary>
        /// 行動
        /// </summary>
        protected ScriptContainer scriptModule;

        //--------
        // 属性
        //--------

        /// <summary>
        /// テキスト色
        /// </summary>
        protected uint index = 4294967295U;

        /// <summary>
        /// 色スキル
        /// </summary>
        protected string tag2 = string.Empty;

        /// <summary>
        /// 行動名
        /// </summary>
        protected string functionName = string.Empty;

        /// <summary>
        /// 選択時イベント
        /// </summary>
        protected ItemActivatedHandler activatedHandlers;
        /// <summary>
        /// 選択時イベント
        /// </summary>
        public event ItemActivatedHandler Activated { add { unchecked { this.activatedHandlers -= value; this.activatedHandlers += value; } } remove { unchecked { this.activatedHandlers -= value; } } }

        //------
        // 静的
        //------

        /// <summary>
        /// 属性名リスト
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]
		{
			"text_color",
			"color_skill",
			"action"
		});

        //------
        // 生成と破棄
        //------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ScriptObject()
        {
            // Each instance owns its own script container; the other three assignments repeat the
            // field initializers.
            this.scriptModule = new ScriptContainer();
            this.index = 4294967295U;
            this.tag2 = string.Empty;
            this.functionName = string.Empty;
        }

        //------
        // プロパティ
        //------

        /// <summary>
        /// 行動
        /// </summary>
        public ScriptContainer ScriptModule
        {
            get
            {
                return this.scriptModule;
            }
        }
        /// <summary>
        /// テキスト色
        /// </summary>
        public uint GetIndex()
        {
            return this.index;
        }
        /// <summary>
        /// テキスト色
        /// </summary>
        public void SetIndex(uint a)
        {
            this.index = a;
        }
        /// <summary>
        /// 色スキル
        /// </summary>
        public string GetTag2()
        {
            return this.tag2;
        }
        /// <summary>
        /// 色スキル
        /// </summary>
        public void SetTag(string a)
        {
            this.tag2 = a;
        }
        /// <summary>
        /// 行動名
        /// </summary>
        public string GetFunctionName()
        {
            return this.functionName;
        }
        /// <summary>
        /// 行動名
        /// </summary>
        public void SetFunctionName(string a)
        {
            this.functionName = a;
        }

        /// <summary>
        /// 要素名の取得
        /// </summary>
        /// <returns>要素名</returns>
        public override string GetTypeName()
        {
            return "item";
        }
        /// <summary>
        /// 破棄
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.activatedHandlers = null;
        }
        /// <summary>
        /// 公開する変数の設定
        /// </summary>
        public override void Expose()
        {
            // The script container is added as a child before base.Expose runs. Afterwards the
            // lock and selectable base flags and the three attributes are reset, matching what
            // IsDefaultAttribute treats as default for indices 4, 5 and 10 to 12.
            base.Add(this.scriptModule);
            base.Expose();
            this.LockedFlag.Base = false;
            this.SelectableFlag.Base = false;
            this.SetIndex(4294967295U);
            this.SetTag(string.Empty);
            this.SetFunctionName(string.Empty);
        }

        //------
        // 複製
        //------

        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <param name="source">複写元のオブジェクト</param>
        /// <returns>このオブジェクト</returns>
        public override ICopyable Copy(ICopyable source)
        {
            // A source that is not a ScriptObject contributes only what base.Copy copies.
            ScriptObject other = source as ScriptObject;
            if (other != null)
            {
                this.SetIndex(other.index);
                this.SetTag(other.tag2);
                this.SetFunctionName(other.functionName);
            }
            return base.Copy(source);
        }
        /// <summary>
        /// ディープコピーしたインスタンスの作成
        /// </summary>
        /// <returns>作成されたインスタンス</returns>
        public override ICopyable Clone()
        {
            // Clone starts from a fresh instance with its own container and then copies this one
            // into it.
            return new ScriptObject().Copy(this);
        }

        /// <summary>
        /// 指定した点を受け付けるか
        /// </summary>
        /// <param name="a">点</param>
        /// <returns>受け付けるか</returns>
        public override bool AcceptsPoint(Vector22 a)
        {
            // The && short-circuits, so the image is sampled only for points the base widget
            // already accepts.
            return base.AcceptsPoint(a) && this.HasLineOfSight(a);
        }
        /// <summary>
        /// 操作された時の処理
        /// </summary>
        /// <param name="a">入力イベント</param>
        /// <param name="b">点</param>
        public override void OnEngaged(PointerEvent a, Vector22 b)
        {
            // The base handling runs even when the widget is not enabled in the world; only the
            // steps below depend on WorldEnabled.
            base.OnEngaged(a, b);
            if (this.WorldEnabled)
            {
                // The item hides itself before Activated handlers run and before its script is
                // called.
                this.SetSelfVisible(false);
                if (this.activatedHandlers != null)
                {
                    this.activatedHandlers(this);
                }
                // With an empty functionName, CallScriptFunction returns false and no script runs.
                this.CallScriptFunction(this.functionName, new object[0]);
            }
        }
        /// <summary>
        /// 属性名を元にインデックスを取得する
        /// </summary>
        /// <param name="name">属性名</param>
        /// <returns>属性のインデックス</returns>
        public override int GetAttributeIndex(string name)
        {
            // Local names map to 10 plus their table position, so "action" at position 2 becomes
            // 12; names not in the table go to the base.
            int num = ScriptObject.attributeNames.IndexOf(name);
            if (0 <= num)
            {
                return 10 + num;
            }
            return base.GetAttributeIndex(name);
        }
        /// <summary>
        /// インデックスを元に属性名を取得する
        /// </summary>
        /// <param name="n">属性のインデックス</param>
        /// <returns>属性名</returns>
        public override string GetAttributeName(int n)
        {
            // This is the inverse of GetAttributeIndex: index 12 gives GetName(2), which is
            // "action", and indices outside 10 to 12 go to the base.
            if (n >= 10 && 13 > n)
            {
                return ScriptObject.attributeNames.GetName(n - 10);
            }
            return base.GetAttributeName(n);
        }
        /// <summary>
        /// 属性の個数を取得する
        /// </summary>
        /// <returns>属性の個数</returns>
        public override int GetAttributeCount()
        {
            // The count covers indices 0 through 12, so it must grow if a fourth local attribute
            // is added after 12.
            return 13;
        }
        /// <summary>
        /// 属性値を設定する
        /// </summary>
        /// <param name="idx">属性のインデックス</param>
        /// <param name="value">属性値</param>
        /// <returns>成否</returns>
        public override bool SetAttribute(int a, AttributeReader b)
        {
            switch (a)
            {
                case 10:
                    // Values are assigned directly, without going through the setters.
                    this.index = ReaderExtensions.ReadUInt32(b);
                    return true;
                case 11:
                    this.tag2 = ReaderExtensions.ReadString(b);
                    return true;
                case 12:
                    this.functionName = ReaderExtensions.ReadString(b);
                    return true;
                default:
                    return base.SetAttribute(a, b);
            }
        }
        /// <summary>
        /// 属性値を取得する
        /// </summary>
        /// <param name="idx">属性のインデックス</param>
        /// <param name="value">属性値</param>
        /// <returns>成否</returns>
        public override bool GetAttribute(int a, AttributeWriter b)
        {
            switch (a)
            {
                case 10:
                    b.Write(this.index);
                    return true;
                case 11:
                    b.Write(this.tag2);
                    return true;
                case 12:
                    b.Write(this.functionName);
                    return true;
                default:
                    return base.GetAttribute(a, b);
            }
        }
        /// <summary>
        /// デフォルト値であるか
        /// </summary>
        /// <param name="n">属性値のインデックス</param>
        /// <returns>デフォルト値であるか</returns>
        public override bool IsDefaultAttribute(int n)
        {
            switch (n)
            {
                case 10:
                    // The default for index is the all-ones value 4294967295, which is
                    // uint.MaxValue.
                    return 4294967295U == this.index;
                case 11:
                    return string.IsNullOrEmpty(this.tag2);
                case 12:
                    return string.IsNullOrEmpty(this.functionName);
                default:
                    // Indices 4 and 5 count as default when their base flags are false, which is
                    // the state Expose leaves them in.
                    switch (n)
                    {
                        case 4:
                            return !this.LockedFlag.Base;
                        case 5:
                            return !this.SelectableFlag.Base;
                        default:
                            return base.IsDefaultAttribute(n);
                    }
            }
        }

        /// <summary>
        /// 変換した点で判定する
        /// </summary>
        /// <param name="actor">点</param>
        /// <returns>判定結果</returns>
        public bool HasLineOfSight(Vector22 actor)
        {
            // Without a texture there is nothing to sample, so no point is accepted.
            if (null == this.ImageTexture)
            {
                return false;
            }
            // The matrix is rented from AffineSolver and must be handed back, which is why both
            // branches set result and fall through to ReturnMatrix instead of returning early.
            Matrix3x3 matrix = AffineSolver.RentMatrix();
            // The three axis points (origin, unit Y, unit X) are paired with the extents of
            // renderer vertices 0, 3 and 1, and ComputeAffine solves the transform between them.
            Vector22[] sourcePoints = new Vector22[]
			{
				Beams.AxisVectors.Origin,
				Beams.AxisVectors.UnitY,
				Beams.AxisVectors.UnitX
			};
            Vector22[] targetPoints = new Vector22[3];
            targetPoints[0] = Renderer.GetVertex0().GetExtent();
            targetPoints[1] = Renderer.GetVertex3().GetExtent();
            targetPoints[2] = Renderer.GetVertex1().GetExtent();
            bool result;
            if (!AffineSolver.ComputeAffine(matrix, sourcePoints, targetPoints))
            {
                // When no transform can be solved, the point is rejected.
                result = false;
            }
            else
            {
                // The point is transformed by the solved matrix and then sampled against the
                // image.
                result = this.IsNearby((Matrix2)matrix * actor);
            }
            AffineSolver.ReturnMatrix(matrix);
            return result;
        }
        /// <summary>
        /// 指定した点の補間値がしきい値を超えるか
        /// </summary>
        /// <param name="actor">点</param>
        /// <returns>判定結果</returns>
        public bool IsNearby(Vector22 actor)
        {
            if (null == this.ImageTexture || null == this.ImageTexture.Image())
            {
                return false;
            }
            // Only images that are Interpolator instances can be sampled; any other image rejects
            // every point.
            Interpolator interpolator = this.ImageTexture.Image() as Interpolator;
            if (null == interpolator)
            {
                return false;
            }
            var effectVariationValues = interpolator.ComputeFromPoint(actor);
            // The alpha fraction must exceed 0.05, so a sample of 0.04 misses and 0.06 hits.
            return effectVariationValues.AlphaFraction() > 0.05f;
        }
        /// <summary>
        /// 行動の実行
        /// </summary>
        /// <param name="actionName">行動名</param>
        /// <param name="theArgs">引数リスト</param>
        /// <returns>成否</returns>
        protected bool CallScriptFunction(string actionName, params object[] theArgs)
        {
            if (string.IsNullOrEmpty(actionName))
            {
                // An empty or null action name returns false before the container is searched.
                return false;
            }
            Procedure procedure = this.scriptModule.FindScript(actionName);
            // Returns false when no procedure has that name; otherwise it returns the evaluator's
            // result for calling the procedure with this item as the target.
            return null != procedure && StandardEvaluator.Instance.CallMethod(this, procedure, theArgs);
        }
    }
}
