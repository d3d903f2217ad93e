/*
 * Script commands that read and write named user attributes on any object implementing
 * IUserAttributeHolder; the Float and Int pairs have the same bodies. The getters take an object
 * and then one or more keys, and push one result per key, or an empty result when a key is absent.
 * Values are read and written as strings, so any numeric conversion happens afterwards in
 * Function.Validate against the declared kinds. The setters skip the write and still report
 * success while ApplicationManager reports the app as paused.
 */
using App.Logging2;
using Core;
using Data2;
using Execution;

namespace App.Attributes
{
    public partial class GetFloatFunction : Function
    {
        public const string GetFloatKey = "GetFloat";
        public GetFloatFunction()
        {
            AddArgument(kFuncParamObject, ValueType.Object);
            AddArgument(kFuncParamKey, ValueType.String);
            ReturnTypes.Add(ValueType.Float);
            // Variadic lets a script pass several keys, and each extra key adds one pushed result.
            Variadic = true;
        }

        public override string GetName()
        {
            return GetFloatKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();

            // An object and at least one key are needed; with only the object, the call fails
            // without logging.
            if (count > 1)
            {
                IUserAttributeHolder holder = context.GetArgument(0).AsObject() as IUserAttributeHolder;
                if (holder != null)
                {
                    // Keys start at argument 1, so GetFloat(obj, "a", "b") pushes two results in
                    // key order, and result i belongs to argument i + 1.
                    for (int index = 1; index < count; index++)
                    {
                        string value;
                        if (holder.TryGetUserAttribute(context.GetArgument(index).ToString(), out value))
                        {
                            // The stored string is pushed as is; Validate then tries to change the
                            // first result to Float and fails the call if it cannot.
                            context.PushResult().SetString(value);
                        }
                        else
                        {
                            // An absent key still pushes an empty result, so the results after it
                            // keep their positions.
                            context.PushResult();
                        }
                    }

                    return true;
                }
                else
                {
                    // Argument 0 is not an attribute holder, so its text is logged and the call
                    // fails.
                    LogSinkRegistry.WriteFormatToDefault("Invalid entity, nodeid={0}", new object[] { context.GetArgument(0).ToString() });
                    return false;
                }
            }

            return false;
        }
    }

    public partial class SetFloatFunction : Function
    {
        public const string SetFloatKey = "SetFloat";

        public SetFloatFunction()
        {
            AddArgument(kFuncParamObject, ValueType.Object);
            AddArgument(kFuncParamKey, ValueType.String);
            AddArgument(kFuncParamValue, ValueType.Float);
        }

        public override string GetName()
        {
            return SetFloatKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // While paused, the write is skipped but true is returned, so the script goes on
            // without an error.
            if (ApplicationManager.Instance.IsPaused())
            {
                return true;
            }

            IUserAttributeHolder holder = context.GetArgument(0).AsObject() as IUserAttributeHolder;
            if (holder == null)
            {
                return false;
            }

            // The value is stored in string form, after Validate has already tried to change
            // argument 2 to Float.
            holder.SetUserAttribute(context.GetArgument(1).ToString(), context.GetArgument(2).ToString());
            return true;
        }

    }

    public partial class GetIntFunction : Function
    {
        public const string GetIntKey = "GetInt";
        public GetIntFunction()
        {
            AddArgument(kFuncParamObject, ValueType.Object);
            AddArgument(kFuncParamKey, ValueType.String);
            ReturnTypes.Add(ValueType.Int);
            // As with GetFloat, each extra key adds one result; only the first result is checked
            // against Int.
            Variadic = true;
        }

        public override string GetName()
        {
            return GetIntKey;
        }


        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();

            // With fewer than two arguments the call fails without logging.
            if (count > 1)
            {
                IUserAttributeHolder holder = context.GetArgument(0).AsObject() as IUserAttributeHolder;
                if (holder != null)
                {
                    for (int index = 1; index < count; index++)
                    {
                        string value;
                        if (holder.TryGetUserAttribute(context.GetArgument(index).ToString(), out value))
                        {
                            // The text is pushed unchanged, and Validate attempts the Int
                            // conversion on the first result.
                            context.PushResult().SetString(value);
                        }
                        else
                        {
                            // An empty result keeps later keys aligned with their results.
                            context.PushResult();
                        }
                    }

                    return true;
                }
                else
                {
                    LogSinkRegistry.WriteFormatToDefault("Invalid entity, nodeid={0}", new object[] { context.GetArgument(0).ToString() });
                    return false;
                }
            }

            return false;
        }
    }

    public partial class SetIntFunction : Function
    {
        public const string SetIntKey = "SetInt";
        public SetIntFunction()
        {
            AddArgument(kFuncParamObject, ValueType.Object);
            AddArgument(kFuncParamKey, ValueType.String);
            AddArgument(kFuncParamValue, ValueType.Int);
        }

        public override string GetName()
        {
            return SetIntKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            //是否编辑状态
            if (ApplicationManager.Instance.IsPaused())
            {
                return true;
            }

            IUserAttributeHolder holder = context.GetArgument(0).AsObject() as IUserAttributeHolder;
            if (holder == null)
            {
                return false;
            }
            // Argument 2 was checked against Int by Validate, but it is stored in string form.
            holder.SetUserAttribute(context.GetArgument(1).ToString(), context.GetArgument(2).ToString());
            return true;
        }
    }
}
