/*
 * Script functions that change state on scene objects: visibility, the selectable, locked and
 * enabled overrides, animation frame and playback, and user attributes. The name-based ones
 * resolve children of the context entity given by SceneHelper.FindEntity and skip names that match
 * nothing. Setters that take a leading bool or int read it from argument 0 and treat arguments 1
 * onward as names. The Entity-prefixed ones take SceneObject values directly and stop at the first
 * argument that is not one. SetVisible, SetFrame, SetEnable, Deactivate, EntityActivate and
 * EntityDeactivate call UpdateState(false) after the change; Stop, SetSlave, SetFrigid and Play do
 * not.
 */
using App.Drawing;
using App.Logging2;
using Core;
using db;
using Execution;

namespace App.Lookup
{
    #region 设置实体可见 - SetVisible
    /// <summary>
    /// 设置实体可见
    /// </summary>
    public class SetVisibleCommand2 : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string SetVisibleName = "SetVisible";

        /// <summary>
        /// 构造函数
        /// </summary>
        public SetVisibleCommand2()
        {
            // Argument 0 is the flag and every later argument is a child name, so one call can
            // update several children.
            this.AddArgument(StringTable.Get(22226), ValueType.Boolean);
            this.AddArgument(StringTable.Get(22246), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22276);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            SceneObject entity = SceneHelper.FindEntity(stack);
            if (entity == null)
            {
                return false;
            }
            // The flag is read once and applies to every listed child; e.g. (false, "a", "b")
            // hides both a and b.
            bool flag = stack.GetArgument(0).AsBool();
            int inputParamCount = stack.GetArgumentCount();
            SceneObject entity2 = null;
            // The loop starts at 1 because argument 0 is the flag. A call with only the flag
            // changes nothing and still returns true.
            for (int i = 1; i < inputParamCount; i++)
            {
                entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 != null)
                {
                    entity2.SetSelfVisible(flag);
                    entity2.UpdateState(false);
                }
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体停止动画 - Stop
    /// <summary>
    /// 实体停止动画
    /// </summary>
    public class StopCommand2 : Function
    {

        /// <summary>
        /// 函数名
        /// </summary>
        public const string StopName = "Stop";

        /// <summary>
        /// 构造函数
        /// </summary>
        public StopCommand2()
        {
            this.AddArgument(StringTable.Get(22300), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22330);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            SceneObject entity = SceneHelper.FindEntity(stack);
            if (entity == null)
            {
                return false;
            }
            int inputParamCount = stack.GetArgumentCount();
            SceneObject entity2 = null;
            for (int i = 0; i < inputParamCount; i++)
            {
                entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 != null)
                {
                    // Each named child is halted. Missing names are skipped, and the call
                    // succeeds whenever the context entity exists, even with no arguments.
                    entity2.Halt();
                }
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体设置从体 - SetSlave
    /// <summary>
    /// 实体设置从体
    /// </summary>
    public class SetSlaveCommand2 : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string SetSlaveName = "SetSlave";

        /// <summary>
        /// 构造函数
        /// </summary>
        public SetSlaveCommand2()
        {
            this.AddArgument(StringTable.Get(22342), ValueType.Boolean);
            this.AddArgument(StringTable.Get(22362), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22392);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            SceneObject entity = SceneHelper.FindEntity(stack);
            if (entity == null)
            {
                return false;
            }
            // Only the selectable override changes; no UpdateState call follows for the matched
            // children.
            bool flag = stack.GetArgument(0).AsBool();
            int inputParamCount = stack.GetArgumentCount();
            SceneObject entity2 = null;
            for (int i = 1; i < inputParamCount; i++)
            {
                entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 != null)
                {
                    entity2.SetSelectableOverride(flag);
                }
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体锁定 - SetFrigid
    /// <summary>
    /// 实体锁定
    /// </summary>
    public class SetFrigidCommand2 : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string SetFrigidName = "SetFrigid";

        /// <summary>
        /// 构造函数
        /// </summary>
        public SetFrigidCommand2()
        {
            this.AddArgument(StringTable.Get(22412), ValueType.Boolean);
            this.AddArgument(StringTable.Get(22432), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22462);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            SceneObject entity = SceneHelper.FindEntity(stack);
            if (entity == null)
            {
                return false;
            }
            // Same argument layout as SetSlave, but writing the locked override instead.
            bool flag = stack.GetArgument(0).AsBool();
            int inputParamCount = stack.GetArgumentCount();
            SceneObject entity2 = null;
            for (int i = 1; i < inputParamCount; i++)
            {
                entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 != null)
                {
                    entity2.SetLockedOverride(flag);
                }
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体设置动画帧 - SetFrame
    /// <summary>
    /// 实体设置动画当前帧
    /// </summary>
    public class SetFrameCommand2 : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string SetFrameName = "SetFrame";

        /// <summary>
        /// 构造函数
        /// </summary>
        public SetFrameCommand2()
        {
            this.AddArgument(StringTable.Get(22484), ValueType.Int);
            this.AddArgument(StringTable.Get(22504), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22534);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            // Negative frames are clamped to 0 before the uint cast; e.g. -5 gives 0 and 12 stays
            // 12. The frame is read before the context entity lookup.
            uint num = (uint)System.Math.Max(stack.GetArgument(0).AsInt(), 0);
            SceneObject entity = SceneHelper.FindEntity(stack);
            if (entity == null)
            {
                return false;
            }
            int inputParamCount = stack.GetArgumentCount();
            SceneObject entity2 = null;
            for (int i = 1; i < inputParamCount; i++)
            {
                entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 != null)
                {
                    // GoToFrame receives the clamped frame, and then the child is redrawn.
                    entity2.GoToFrame(num);
                    entity2.UpdateState(false);
                }
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体设置链接启用状态 - SetEnable
    /// <summary>
    /// 实体设置链接启用状态
    /// </summary>
    public class SetEnableCommand2 : Function
    {

        /// <summary>
        /// 函数名
        /// </summary>
        public const string SetEnableName = "SetEnable";

        /// <summary>
        /// 构造函数
        /// </summary>
        public SetEnableCommand2()
        {
            this.AddArgument(StringTable.Get(22554), ValueType.Boolean);
            this.AddArgument(StringTable.Get(22574), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22604);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            SceneObject entity = SceneHelper.FindEntity(stack);
            if (entity == null)
            {
                return false;
            }
            // Writes the enabled override and then redraws each matched child.
            bool flag = stack.GetArgument(0).AsBool();
            int inputParamCount = stack.GetArgumentCount();
            SceneObject entity2 = null;
            for (int i = 1; i < inputParamCount; i++)
            {
                entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 != null)
                {
                    entity2.SetEnabledOverride(flag);
                    entity2.UpdateState(false);
                }
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 播放动画 - Play
    /// <summary>
    /// 播放动画
    /// </summary>
    public class PlayCommand2 : Function
    {

        /// <summary>
        /// 函数名
        /// </summary>
        public const string PlayName = "Play";

        /// <summary>
        /// 构造函数
        /// </summary>
        public PlayCommand2()
        {
            this.AddArgument(StringTable.Get(22626), ValueType.Int);
            this.AddArgument(StringTable.Get(22646), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22676);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            SceneObject entity = SceneHelper.FindEntity(stack);
            if (entity == null)
            {
                return false;
            }
            // Unlike SetFrame, the int is cast without clamping, so -1 arrives as 4294967295.
            uint frame = (uint)stack.GetArgument(0).AsInt();
            int inputParamCount = stack.GetArgumentCount();
            SceneObject entity2 = null;
            for (int i = 1; i < inputParamCount; i++)
            {
                entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 != null)
                {
                    // Starts forward playback from the given frame for each matched child. Unlike
                    // Activate, it makes no visibility or selectable change.
                    entity2.PlayForward(frame);
                }
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体停止动画 - Deactivate
    /// <summary>
    /// 停用实体并停止动画
    /// </summary>
    public class DeactivateCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string DeactivateName = "Deactivate";

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeactivateCommand()
        {
            this.AddArgument(StringTable.Get(22688), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22718);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            // Mirrors Activate: zero arguments or no context entity returns false; otherwise the
            // result is true even when no names match.
            bool result = true;
            int inputParamCount = stack.GetArgumentCount();
            if (inputParamCount >= 1)
            {
                SceneObject entity = SceneHelper.FindEntity(stack);
                if (entity != null)
                {
                    SceneObject entity2 = null;
                    for (int i = 0; i < inputParamCount; i++)
                    {
                        entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                        if (entity2 != null)
                        {
                            // The child is halted before it is made unselectable and
                            // hidden, and the child is then redrawn once.
                            entity2.Halt();
                            entity2.SetSelectableOverride(false);
                            entity2.SetSelfVisible(false);
                            entity2.UpdateState(false);
                        }
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
        #endregion
    }
    #endregion

    #region 实体激活 - EntityActivate
    /// <summary>
    /// 实体激活
    /// </summary>
    public class EntityActivateCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntityActivateName = "EntityActivate";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityActivateCommand()
        {
            this.AddArgument(StringTable.Get(22742), ValueType.Object);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22764);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            int inputParamCount = stack.GetArgumentCount();
            // Returns true in every case, including zero arguments and a first argument that is
            // not a SceneObject.
            if (inputParamCount >= 1)
            {
                for (int i = 0; i < inputParamCount; i++)
                {
                    SceneObject entity = stack.GetArgument(i).AsObject() as SceneObject;
                    if (entity == null)
                    {
                        // This is a break, not a return. Objects before the first non-SceneObject
                        // are activated and later arguments are ignored; e.g. (objA, 7, objB)
                        // activates only objA.
                        break;
                    }
                    // Same steps as Activate, applied to the object itself instead of to a named
                    // child.
                    entity.SetSelectableOverride(true);
                    entity.SetSelfVisible(true);
                    entity.PlayForward();
                    entity.UpdateState(false);
                }
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体停止动画 - EntityDeactivate
    /// <summary>
    /// 实体停用并停止动画
    /// </summary>
    public class EntityDeactivateCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntityDeactivateName = "EntityDeactivate";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityDeactivateCommand()
        {
            this.AddArgument(StringTable.Get(22796), ValueType.Object);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22818);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            int inputParamCount = stack.GetArgumentCount();
            // Zero arguments returns false. Otherwise the result is true, even if the loop stops
            // early at a non-SceneObject.
            if (inputParamCount < 1)
            {
                return false;
            }
            for (int i = 0; i < inputParamCount; i++)
            {
                SceneObject entity = stack.GetArgument(i).AsObject() as SceneObject;
                if (entity == null)
                {
                    break;
                }
                // Halts first, then clears the selectable override and visibility, then redraws
                // once, as Deactivate does for named children.
                entity.Halt();
                entity.SetSelectableOverride(false);
                entity.SetSelfVisible(false);
                entity.UpdateState(false);
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 设置用户属性 - EntitySetUserAttr
    /// <summary>
    /// 设置用户属性
    /// </summary>
    public class EntitySetUserAttrCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntitySetUserAttrName = "EntitySetUserAttr";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntitySetUserAttrCommand()
        {
            // Three fixed parameters (object, name, value), with no Variadic flag and no return
            // type.
            this.AddArgument(StringTable.Get(22854), ValueType.Object);
            this.AddArgument(StringTable.Get(22876), ValueType.String);
            this.AddArgument(StringTable.Get(22894), ValueType.String);
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22914);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            // While the application is paused, the call succeeds without writing the attribute.
            if (ApplicationManager.Instance.IsPaused())
            {
                return true;
            }
            SceneObject entity = stack.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            // Both name and value are taken through ToString, so a non-string argument is stored
            // as whatever text ToString yields.
            entity.SetUserAttribute(stack.GetArgument(1).ToString(), stack.GetArgument(2).ToString());
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体获取用户属性 - EntityGetUserAttr
    /// <summary>
    /// 实体获取用户属性
    /// </summary>
    public class EntityGetUserAttrCommand : Function
    {

        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntityGetUserAttrName = "EntityGetUserAttr";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityGetUserAttrCommand()
        {
            this.AddArgument(StringTable.Get(22952), ValueType.Object);
            this.AddArgument(StringTable.Get(22974), ValueType.String);
            this.ReturnTypes.Add(ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22992);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            int inputParamCount = stack.GetArgumentCount();
            // Needs the object plus at least one attribute name.
            if (inputParamCount <= 1)
            {
                return false;
            }
            SceneObject entityByName = stack.GetArgument(0).AsObject() as SceneObject;
            if (entityByName == null)
            {
                // Logs argument 0's text when it does not hold a SceneObject, then returns false
                // with nothing pushed.
                LogSinkRegistry.WriteFormatToDefault("没有找到指定名的实体 {0}", new object[]
                {
                        stack.GetArgument(0).ToString()
                    });
                return false;
            }
            for (int i = 1; i < inputParamCount; i++)
            {
                string value = string.Empty;
                if (entityByName.TryGetUserAttribute(stack.GetArgument(i).ToString(), out value))
                {
                    stack.PushResult().SetString(value);
                }
                else
                {
                    // A missing attribute still pushes an unset result, which keeps one result per
                    // requested name so positions line up. Example: names ("hp", "x") with only hp
                    // set yield [hp value, unset].
                    stack.PushResult();
                }
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体获取动画帧 - EntityGetFrame
    /// <summary>
    /// 实体获取动画当前帧
    /// </summary>
    public class EntityGetFrameCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntityGetFrameName = "EntityGetFrame";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityGetFrameCommand()
        {
            this.AddArgument(StringTable.Get(23116), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Int);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(23138);
        }
        #endregion
        #region 方法 - OnExecute
        /// <summary>
        /// 运行时
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        protected override bool OnExecute(ScriptContext stack)
        {
            int inputParamCount = stack.GetArgumentCount();
            if (inputParamCount <= 0)
            {
                return false;
            }
            for (int i = 0; i < inputParamCount; i++)
            {
                SceneObject entity = stack.GetArgument(i).AsObject() as SceneObject;
                if (entity == null)
                {
                    return false;
                }
                // Frame is cast from uint to int. The first argument that is not a SceneObject
                // stops the loop with false, after earlier frames have been pushed.
                stack.PushResult().SetInt((int)entity.GetPlayback().Frame);
            }
            return true;
        }
        #endregion

    }
    #endregion
}
