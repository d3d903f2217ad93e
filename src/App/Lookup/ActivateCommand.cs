/*
 * Script functions that act on scene objects reached from a ScriptContext. Two addressing styles
 * recur. The name-based functions resolve each argument with FindChild<SceneObject> under the
 * entity that SceneHelper.FindEntity returns for the context. The Entity-prefixed ones expect the
 * arguments themselves to hold SceneObject values. Each constructor declares its parameters with
 * AddArgument and any boolean or int return with ReturnTypes, and most set Variadic so extra
 * arguments are accepted. The query functions push one result per argument, in argument order, and
 * return false at the first argument they cannot resolve.
 */
using System.Globalization;

using App.Drawing;
using App.Logging2;
using Components;
using Core;
using db;
using Execution;

namespace App.Lookup
{
    #region 激活实体 - Activate
    /// <summary>
    /// 激活实体并开始播放动画
    /// </summary>
    public class ActivateCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string ActivateName = "Activate";

        /// <summary>
        /// 构造函数
        /// </summary>
        public ActivateCommand()
        {
            // Only one name parameter is declared; with Variadic set, OnExecute treats every
            // further argument as a child name too.
            this.AddArgument(StringTable.Get(21418), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            // The script-visible name comes from StringTable, not from the ActivateName constant.
            return StringTable.Get(21448);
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
            bool result = true;
            int inputParamCount = stack.GetArgumentCount();
            // Zero arguments fails before the context entity is looked up. With one or more
            // arguments, names that match no child are skipped and the call still returns true.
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
                            // Makes the child selectable and visible before it is played forward,
                            // then redraws it.
                            entity2.SetSelectableOverride(true);
                            entity2.SetSelfVisible(true);
                            entity2.PlayForward();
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

    #region 继续播放动画 - Continue
    /// <summary>
    /// 从当前帧继续播放动画
    /// </summary>
    public class ContinueCommand2 : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string ContinueName = "Continue";

        /// <summary>
        /// 构造函数
        /// </summary>
        public ContinueCommand2()
        {
            this.AddArgument(StringTable.Get(21468), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21498);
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
            bool result = true;
            int inputParamCount = stack.GetArgumentCount();
            // Same guard as Activate: no arguments or no context entity returns false, and
            // unmatched names are skipped.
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
                            // Plays forward again from the child's current playback frame, so
                            // playback resumes from that frame rather than restarting.
                            uint frame = entity2.GetPlayback().Frame;
                            entity2.PlayForward(frame);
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

    #region 格式化文本 - FormatText
    /// <summary>
    /// 格式化文本
    /// </summary>
    public class FormatTextCommand : Function
    {

        /// <summary>
        /// 函数名
        /// </summary>
        public const string FormatTextName = "FormatText";

        /// <summary>
        /// 构造函数
        /// </summary>
        public FormatTextCommand()
        {
            this.AddArgument(StringTable.Get(21518), ValueType.String);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21536);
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
            // Argument 0 names a TextElement child of the context entity. If either the entity or
            // that child cannot be found, the call returns false before anything is formatted.
            SceneObject entity = SceneHelper.FindEntity(stack);
            if (entity == null)
            {
                return false;
            }
            TextElement textElement = entity.FindChild<TextElement>(stack.GetArgument(0).ToString());
            if (textElement == null)
            {
                return false;
            }
            int inputParamCount = stack.GetArgumentCount();
            // With only the name argument, nothing is formatted and the call still returns true.
            if (inputParamCount > 1)
            {
                // The pre-decrement sizes the array to the argument count minus the name. Example:
                // 3 arguments give a 2-slot array holding arguments 1 and 2, passed as DataValue
                // objects rather than converted values.
                object[] array = new object[--inputParamCount];
                for (int i = 0; i < inputParamCount; i++)
                {
                    array[i] = stack.GetArgument(i + 1);
                }
                textElement.FormatText(array);
                // Redraws the text element after its content has been reformatted.
                textElement.UpdateState(false);
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体获取可见状态 - EntityGetVisible
    /// <summary>
    /// 实体获取可见状态
    /// </summary>
    public class EntityGetVisibleCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntityGetVisibleName = "EntityGetVisible";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityGetVisibleCommand()
        {
            this.AddArgument(StringTable.Get(21560), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Boolean);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21582);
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
            // Unlike the name-based getters, zero arguments is a failure here.
            int inputParamCount = stack.GetArgumentCount();
            if (inputParamCount <= 0)
            {
                return false;
            }
            for (int i = 0; i < inputParamCount; i++)
            {
                // Each argument must itself hold a SceneObject. The first one that does not ends
                // the call with false, and results already pushed for earlier arguments stay on
                // the context; e.g. with 3 arguments and a bad second one, one result is pushed
                // and then false is returned.
                SceneObject entity = stack.GetArgument(i).AsObject() as SceneObject;
                if (entity == null)
                {
                    return false;
                }
                // Pushes the object's own visibility flag, one boolean per argument in order.
                stack.PushResult().SetBool(entity.GetSelfVisible());
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体获取从体状态 - EntityGetSlave
    /// <summary>
    /// 实体获取从体状态
    /// </summary>
    public class EntityGetSlaveCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntityGetSlaveName = "EntityGetSlave";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityGetSlaveCommand()
        {
            this.AddArgument(StringTable.Get(21618), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Boolean);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21640);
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
                // Reports GetSelectableOverride, the same flag that Activate and SetSlave write.
                SceneObject entity = stack.GetArgument(i).AsObject() as SceneObject;
                if (entity == null)
                {
                    return false;
                }
                stack.PushResult().SetBool(entity.GetSelectableOverride());
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体获取锁定状态 - EntityGetFrigid
    /// <summary>
    /// 实体获取锁定状态
    /// </summary>
    public class EntityGetFrigidCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntityGetFrigidName = "EntityGetFrigid";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityGetFrigidCommand()
        {
            this.AddArgument(StringTable.Get(21672), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Boolean);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21694);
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
                // Reports GetLockedOverride, the flag SetFrigid writes.
                SceneObject entity = stack.GetArgument(i).AsObject() as SceneObject;
                if (entity == null)
                {
                    return false;
                }
                stack.PushResult().SetBool(entity.GetLockedOverride());
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体获取链接启用状态 - EntityGetEnable
    /// <summary>
    /// 实体获取链接启用状态
    /// </summary>
    public class EntityGetEnableCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntityGetEnableName = "EntityGetEnable";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityGetEnableCommand()
        {
            this.AddArgument(StringTable.Get(21728), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Boolean);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21750);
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
                // Reports GetEnabledOverride, the flag SetEnable writes.
                stack.PushResult().SetBool(entity.GetEnabledOverride());
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 获取子实体可见状态 - GetVisible
    /// <summary>
    /// 获取子实体可见状态
    /// </summary>
    public class GetVisibleCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string GetVisibleName = "GetVisible";

        /// <summary>
        /// 构造函数
        /// </summary>
        public GetVisibleCommand()
        {
            this.AddArgument(StringTable.Get(21784), ValueType.String);
            this.ReturnTypes.Add(ValueType.Boolean);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21814);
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
            // Names are resolved under the context entity. With zero arguments the loop does not
            // run, and true is returned with no results pushed.
            SceneObject entity = SceneHelper.FindEntity(stack);
            if (entity == null)
            {
                return false;
            }
            int inputParamCount = stack.GetArgumentCount();
            for (int i = 0; i < inputParamCount; i++)
            {
                // The first name with no matching child returns false, after results for the
                // earlier names have already been pushed.
                SceneObject entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 == null)
                {
                    return false;
                }
                stack.PushResult().SetBool(entity2.GetSelfVisible());
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 获取子实体从体状态 - GetSlave
    /// <summary>
    /// 获取子实体从体状态
    /// </summary>
    public class GetSlaveCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string GetSlaveName = "GetSlave";

        /// <summary>
        /// 构造函数
        /// </summary>
        public GetSlaveCommand()
        {
            this.AddArgument(StringTable.Get(21838), ValueType.String);
            this.ReturnTypes.Add(ValueType.Boolean);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21868);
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
            for (int i = 0; i < inputParamCount; i++)
            {
                SceneObject entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 == null)
                {
                    return false;
                }
                // Same lookup and failure rules as GetVisible, but reporting the selectable
                // override.
                stack.PushResult().SetBool(entity2.GetSelectableOverride());
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 获取子实体锁定状态 - GetFrigid
    /// <summary>
    /// 获取子实体锁定状态
    /// </summary>
    public class GetFrigidCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string GetFrigidName = "GetFrigid";

        /// <summary>
        /// 构造函数
        /// </summary>
        public GetFrigidCommand()
        {
            this.AddArgument(StringTable.Get(21888), ValueType.String);
            this.ReturnTypes.Add(ValueType.Boolean);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21918);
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
            for (int i = 0; i < inputParamCount; i++)
            {
                SceneObject entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 == null)
                {
                    return false;
                }
                // Same lookup and failure rules as GetVisible, but reporting the locked override.
                stack.PushResult().SetBool(entity2.GetLockedOverride());
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 获取子实体链接启用状态 - GetEnable
    /// <summary>
    /// 获取子实体链接启用状态
    /// </summary>
    public class GetEnableCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string GetEnableName = "GetEnable";

        /// <summary>
        /// 构造函数
        /// </summary>
        public GetEnableCommand()
        {
            this.AddArgument(StringTable.Get(21940), ValueType.String);
            this.ReturnTypes.Add(ValueType.Boolean);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(21970);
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
            for (int i = 0; i < inputParamCount; i++)
            {
                SceneObject entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 == null)
                {
                    return false;
                }
                // Same lookup and failure rules as GetVisible, but reporting the enabled override.
                stack.PushResult().SetBool(entity2.GetEnabledOverride());
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 获取子实体动画帧 - GetFrame
    /// <summary>
    /// 获取子实体当前帧
    /// </summary>
    public class GetFrameCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string GetFrameName = "GetFrame";

        /// <summary>
        /// 构造函数
        /// </summary>
        public GetFrameCommand()
        {
            this.AddArgument(StringTable.Get(21992), ValueType.String);
            this.ReturnTypes.Add(ValueType.Int);
            base.Variadic = true;
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22022);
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
            for (int i = 0; i < inputParamCount; i++)
            {
                SceneObject entity2 = entity.FindChild<SceneObject>(stack.GetArgument(i).ToString());
                if (entity2 == null)
                {
                    return false;
                }
                // Frame is a uint and is cast to int for SetInt; values up to int.MaxValue pass
                // through unchanged.
                stack.PushResult().SetInt((int)entity2.GetPlayback().Frame);
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region 实体加属性 - EntityIncUserAttr
    /// <summary>
    /// 实体加属性
    /// </summary>
    public class EntityIncUserAttrCommand : Function
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public const string EntityIncUserAttrName = "EntityIncUserAttr";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityIncUserAttrCommand()
        {
            this.AddArgument(StringTable.Get(22042), ValueType.Object);
            this.AddArgument(StringTable.Get(22064), ValueType.String);
            this.AddArgument(StringTable.Get(22082), ValueType.Int);
            // Three fixed parameters: the object, the attribute name and the int increment.
            // Variadic is not set for this function.
            this.ReturnTypes.Add(ValueType.Int);
        }

        #region 方法 - GetName
        public override string GetName()
        {
            return StringTable.Get(22102);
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
            // While the application is paused, the call succeeds without touching the attribute or
            // pushing a result.
            if (ApplicationManager.Instance.IsPaused())
            {
                return true;
            }
            int inputParamCount = stack.GetArgumentCount();
            // Fewer than three arguments skips straight to the final return false, without
            // logging.
            if (inputParamCount > 2)
            {
                SceneObject entityByName = stack.GetArgument(0).AsObject() as SceneObject;
                if (entityByName != null)
                {
                    // The result slot is pushed before the attribute is read. One result therefore
                    // exists even when the attribute is missing or not numeric, and it is set to
                    // the new value only on success.
                    DataValue outputParam = stack.PushResult();
                    DataValue inputParam = stack.GetArgument(1);
                    string theName = inputParam.ToString();
                    string theValue;
                    if (entityByName.TryGetUserAttribute(theName, out theValue))
                    {
                        int num = 0;
                        // The stored text is parsed with invariant culture. Example: "5" with
                        // increment 3 becomes 8, is stored back as "8" and is pushed. A value such
                        // as "5.0" fails the integer parse and leaves the attribute unchanged.
                        if (int.TryParse(theValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out num))
                        {
                            DataValue increment = stack.GetArgument(2);
                            num += increment.AsInt();
                            theValue = num.ToString(CultureInfo.InvariantCulture);
                            entityByName.SetUserAttribute(theName, theValue);
                            outputParam.SetInt(num);
                        }
                    }
                    // Returns true once the object is found, whether or not the increment was
                    // applied.
                    return true;
                }
                // Reached only when argument 0 is not a SceneObject; the log shows that argument's
                // text and the call returns false.
                LogSinkRegistry.WriteFormatToDefault("没有找到指定名的实体 {0}", new object[]
                    {
                        stack.GetArgument(0).ToString()
                    });
            }
            return false;
        }
        #endregion

    }
    #endregion
}
