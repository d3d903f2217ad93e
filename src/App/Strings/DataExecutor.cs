/*
 * Script functions for splitting, formatting and joining strings, writing to the default log, and
 * reading or writing user attributes on objects, followed by ExpressionNode, the base class that
 * ExecuteRefNode derives from. Each function reads its arguments from the ScriptContext, pushes
 * any results with PushResult, and signals failure by returning false. Split and GetString can
 * push several results, one per piece or per name, while Format and Sum each push one string.
 * ExpressionNode stores a parent reference and has a single attribute that carries no data.
 */
using System;
using System.Text;

namespace App.Strings
{
    #region 数据类执行器

    /// <summary>
    /// 分隔字符。
    /// [输入] 字符串，分隔字符; [输出] 字符串列表;
    /// </summary>
    public class SplitCommand : Execution.Function
    {
        public const string SplitName = "Split";

        public SplitCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x000043a0), Execution.ValueType.String);

            AddArgument(db.StringTable.SearchString(0x000043b6), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.String);
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x000043d4);
        }

        //! execute this executor with given runtime environment
        //! each executor defines how to use the runtime environment
        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            string source = runtime.GetArgument(0).ToString();

            string split = runtime.GetArgument(1).ToString();
            // Each character of the second argument is a separator on its own; the string is not
            // used as one separator. For example, source "a,b;c" with separators ",;" gives a, b
            // and c.
            char[] splitChs = new char[split.Length];

            int i;
            for (i = 0; i < splitChs.Length; ++i)
            {
                splitChs[i] = split[i];
            }

            // RemoveEmptyEntries drops the empty pieces that edge or adjacent separators would
            // produce, so ",a,,b," split on ',' pushes just a and b, in order. An empty separator
            // argument yields an empty array, which string.Split treats as splitting on white
            // space.
            string[] results = source.Split(splitChs, StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in results)
            {
                runtime.PushResult().SetString(part);
            }

            return true;
        }
    };

    /// <summary>
    /// 格式化。
    /// [输入] 模板，参数...; [输出] 字符串;
    /// </summary>
    public class FormatCommand : Execution.Function
    {
        public const string FormatName = "Format";

        public FormatCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x000043f2), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.String);

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004408);
        }

        //! execute this executor with given runtime environment
        //! each executor defines how to use the runtime environment
        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            string template = runtime.GetArgument(0).ToString();

            int paramCount = runtime.GetArgumentCount();

            // The array holds arguments 1 onward, so placeholder {0} in the template takes
            // argument 1. For example, template "{0}-{1}" with 3 and "x" gives "3-x".
            object[] paramObj = new object[paramCount - 1];
            int i;
            for (i = 1; i < paramCount; ++i)
            {
                // Each argument is unwrapped to a plain value according to its kind, so
                // string.Format applies its own formatting to ints, floats and bools. A kind not
                // listed leaves its slot null, which string.Format renders as an empty string.
                switch (runtime.GetArgument(i).GetKind())
                {
                    case Components.ValueKind.WVT_BOOLEAN:
                        paramObj[i - 1] = runtime.GetArgument(i).AsBool();
                        break;
                    case Components.ValueKind.WVT_INT:
                        paramObj[i - 1] = runtime.GetArgument(i).AsInt();
                        break;
                    case Components.ValueKind.WVT_FLOAT:
                        paramObj[i - 1] = runtime.GetArgument(i).AsFloat();
                        break;
                    case Components.ValueKind.WVT_STRING:
                        paramObj[i - 1] = runtime.GetArgument(i).ToString();
                        break;
                    case Components.ValueKind.WVT_OBJECT:
                        paramObj[i - 1] = runtime.GetArgument(i).AsObject();
                        break;
                    default:
                        break;
                }
            }

            // A template that refers to a placeholder index beyond the supplied arguments makes
            // string.Format throw a FormatException.
            runtime.PushResult().SetString(string.Format(template, paramObj));

            paramCount = paramObj.Length;

            for (i = 0; i < paramCount; ++i)
            {
                paramObj[i] = null;
            }

            return true;
        }
    };

    /// <summary>
    /// 数据求和.
    /// [输入] 数据1，数据2...; [输出] 字符串;
    /// </summary>
    public class SumCommand : Execution.Function
    {
        public const string SumName = "Sum";

        public SumCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00004418), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.String);

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004432);
        }

        //! execute this executor with given runtime environment
        //! each executor defines how to use the runtime environment
        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            // The arguments are joined as text in order with no separator, so 1, 2 and 3 yield the
            // string "123". With no arguments, the result is an empty string.
            StringBuilder result = new StringBuilder();

            int paramCount = runtime.GetArgumentCount();
            int i;
            for (i = 0; i < paramCount; ++i)
            {
                result.Append(runtime.GetArgument(i).ToString());
            }

            runtime.PushResult().SetString(result.ToString());

            return true;
        }
    };

    #endregion
}

namespace App.Logging
{
    #region 日志类事件执行器
    
    public class LogFormatCommand : Execution.Function
    {
        public const string LogFormatName = "LogFormat";

        public LogFormatCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x0000443c), Execution.ValueType.String);

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004452);
        }

        //! execute this executor with given runtime environment
        //! each executor defines how to use the runtime environment
        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            int paramCount = runtime.GetArgumentCount();
            // A lone argument goes to WriteToDefault without format arguments. With more
            // arguments, argument 0 becomes the format and the rest fill it.
            if (paramCount == 1)
                App.Logging2.LogSinkRegistry.WriteToDefault(runtime.GetArgument(0).ToString());
            else
            {
                object[] paramObj = null;
                // paramCount is decremented in place, so from here on it counts only the format
                // arguments. For example, three arguments give an array of two, filled from
                // arguments 1 and 2.
                paramObj = new object[paramCount -= 1];
                int i;
                for (i = 0; i < paramCount; ++i)
                {
                    // Every format argument is passed as its string form whatever its kind, unlike
                    // Format above, which unwraps each argument by its kind.
                    paramObj[i] = runtime.GetArgument(i + 1).ToString();
                }

                App.Logging2.LogSinkRegistry.WriteFormatToDefault(runtime.GetArgument(0).ToString(), paramObj);
                for (i = 0; i < paramCount; ++i)
                {
                    paramObj[i] = null;
                }
            }

            return true;
        }
    }

    #endregion
}

namespace App.Attributes
{
    #region 数据读取类执行器

    /// <summary>
    /// 获得指定对象的相应属性。
    /// [输入] 对象, 属性名称; [输出] 属性的值;
    /// </summary>
    public class GetStringCommand : Execution.Function
    {
        public const string GetStringName = "GetString";

        public GetStringCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00004468), Execution.ValueType.Object);

            AddArgument(db.StringTable.SearchString(0x00004486), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.String);

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004498);
        }

        //! execute this executor with given runtime environment
        //! each executor defines how to use the runtime environment
        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            int paramCount = runtime.GetArgumentCount();
            // The call needs the object plus at least one attribute name; with fewer arguments it
            // fails without logging. If argument 0 is not an attribute holder, it is logged before
            // the call fails.
            if (paramCount > 1)
            {
                Data2.IUserAttributeHolder obj = runtime.GetArgument(0).AsObject() as Data2.IUserAttributeHolder;
                if (obj != null)
                {
                    string queryResult = string.Empty;
                    int i;
                    for (i = 1; i < paramCount; ++i)
                    {
                        // One result is pushed per name, in order. A missing attribute pushes a
                        // result that is left unset, so positions still line up with the names.
                        // For example, names a, b and c with b missing give a value, an unset
                        // slot, and a value.
                        if (obj.TryGetUserAttribute(runtime.GetArgument(i).ToString(), out queryResult))
                        {
                            runtime.PushResult().SetString(queryResult);
                        }
                        else
                        {
                            runtime.PushResult();
                        }
                    }

                    return true;
                }
                else
                    App.Logging2.LogSinkRegistry.WriteFormatToDefault(db.StringTable.SearchString(0x000044ae), new object[] { runtime.GetArgument(0).ToString() });
            }

            return false;
        }
    };

    #endregion

    #region 数据设置类执行器

    /// <summary>
    /// 设置指定对象的相应属性。
    /// [输入] 对象, 属性名称, 属性的值; [输出] 无;
    /// </summary>
    public class SetStringCommand : Execution.Function
    {
        public const string SetStringName = "SetString";

        public SetStringCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x0000451a), Execution.ValueType.Object);

            AddArgument(db.StringTable.SearchString(0x00004538), Execution.ValueType.String);

            AddArgument(db.StringTable.SearchString(0x0000454a), Execution.ValueType.String);
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x0000455e);
        }

        //! execute this executor with given runtime environment
        //! each executor defines how to use the runtime environment
        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            // While the application is paused, the write is skipped but the call still reports
            // success.
            if (Core.ApplicationManager.Instance.IsPaused())
                return true;

            // Argument 1 is the attribute name and argument 2 its value, and both are taken in
            // their string form.
            Data2.IUserAttributeHolder obj = runtime.GetArgument(0).AsObject() as Data2.IUserAttributeHolder;

            if (obj != null)
                obj.SetUserAttribute(runtime.GetArgument(1).ToString(), runtime.GetArgument(2).ToString());
            else
                return false;

            return true;
        }
    };

    #endregion
}

namespace App.Logic
{
    #region 操作数实现

    public partial class ExpressionNode : Containers.EntityGroup, Data2.IChildNode
    {
        public const string ExpressionName = "expression";

        /// <summary>
        /// Set and read only through the Parent property. Nothing else in this class assigns it.
        /// </summary>
        protected Data2.ICopyable parentNode;

        private static readonly Data2.AttributeNameTable attributeNames;

        public ExpressionNode()
            : this(ExpressionName)
        {
        }

        /// <summary>
        /// Subclasses pass their own node name through here, as ExecuteRefNode does with its name
        /// constant.
        /// </summary>
        public ExpressionNode(string parentFileName)
            : base(parentFileName)
        {
        }

        public Data2.ICopyable Parent
        {
            get
            {
                return parentNode;
            }
            set
            {
                parentNode = value;
            }
        }

        public override string ToString()
        {
            return db.StringTable.SearchString(0x0000458c); 
        }

        public override string GetTypeName()
        {
            return db.StringTable.SearchString(0x000045a4);
        }

        //! create a new instance
        public override Data2.ICopyable Clone()
        {
            return new ExpressionNode().Copy(this);
        }

        public override string GetAttributeName(int attrIdx)
        {
            // Only index 0 has a name. ExecuteRefNode reports a count one higher and maps its own
            // attribute to index 1.
            if (attrIdx >= 0 && attrIdx < 1)
            {
                return attributeNames.GetName(attrIdx);
            }
            else
            {
                return string.Empty;
            }
        }

        public override int GetAttributeIndex(string attrName)
        {
            int idx = attributeNames.IndexOf(attrName);
            if (idx >= 0)
                return idx;

            return -1;
        }

        public override bool SetAttribute(int attrIdx, Serialization.AttributeReader value)
        {
            ExpressionAttribute attr = (ExpressionAttribute)attrIdx;
            // The attribute is accepted, but nothing is read or stored for it.
            if (attr == ExpressionAttribute.Expression)
            {
                return true;
            }
            else
                return false;
        }

        public override bool GetAttribute(int attrIdx, Serialization.AttributeWriter value)
        {
            ExpressionAttribute attr = (ExpressionAttribute)attrIdx;
            // Nothing is written for this attribute; the method only confirms the index.
            if (attr == ExpressionAttribute.Expression)
            {
                return true;
            }
            else
                return false;
        }

        public override bool IsDefaultAttribute(int attrIdx)
        {
            ExpressionAttribute attr = (ExpressionAttribute)attrIdx;
            // This attribute is always reported as default, since it never holds a value.
            if (attr == ExpressionAttribute.Expression)
            {
                return true;
            }
            else
                return false;
        }

        public override int GetAttributeCount()
        {
            return 1;
        }

        static ExpressionNode()
        {
            attributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.SearchString(0x000045bc) });
        }
    }

    #endregion
}
