/*
 * Base class for script commands. Each subclass declares its typed arguments and return kinds in
 * its constructor, names itself through GetName, and does its work in OnExecute by reading
 * arguments from a ScriptContext and pushing results. Validate wraps OnExecute: it checks the
 * argument count, tries to change each declared argument to its kind, runs OnExecute, then checks
 * and changes each declared result. Dynamic arguments and results skip conversion. Enumerating a
 * Function yields its declared arguments, and ToString renders them as a signature for log
 * messages.
 */
using System.Collections.Generic;
using System.Text;
using App.Logging2;
using Components;

namespace Execution
{
    public class Function : IEnumerable<TypedName>
    {
        public const string KindName = "Function";

        // Argument names shared by the commands, shown in the signature and in error reports.
        protected const string kFuncParamObject = "object";
        protected const string kFuncParamKey = "key";
        protected const string kFuncParamValue = "value";
        protected const string kFuncParamName = "name";
        protected const string kFuncParamTypeName = "type";
        protected const string kFuncParamNode = "node";
        protected const string kFuncParamPosition = "position";
        protected const string kFuncParamSize = "size";
        protected const string kFuncParamX = "x";
        protected const string kFuncParamY = "y";
        protected const string kFuncParamFps = "fps";
        /// <summary>
        /// Declared arguments in call order. Validate checks only this many leading arguments, so
        /// the extra arguments of a variadic call pass through unconverted.
        /// </summary>
        protected List<TypedName> Arguments;
        /// <summary>
        /// Declared result kinds; after OnExecute succeeds, at least this many results must have
        /// been pushed.
        /// </summary>
        protected List<ValueType> ReturnTypes;
        /// <summary>
        /// Read only through IsVariadic; Validate accepts extra arguments whether or not this is
        /// set.
        /// </summary>
        protected bool Variadic;

        public Function()
        {
            Arguments = new List<TypedName>();
            ReturnTypes = new List<ValueType>();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetArgumentCount()
        {
            return Arguments.Count;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public List<ValueType> GetReturnTypes()
        {
            return ReturnTypes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsVariadic()
        {
            return Variadic;
        }

        /// <summary>
        /// Builds Name(arg,arg) from each argument's own ToString, separated by commas without
        /// spaces; a function with no arguments renders as Name().
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(64);
            bool separate = false;
            builder.Append(GetName());
            builder.Append("(");
            foreach (TypedName argument in Arguments)
            {
                if (separate)
                {
                    builder.Append(",");
                }
                builder.Append(argument.ToString());
                separate = true;
            }
            builder.Append(")");

            return builder.ToString();
        }

        /// <summary>
        /// The base name is empty. FunctionLibrary keys functions by this name, and each subclass
        /// shown overrides it.
        /// </summary>
        public virtual string GetName()
        {
            return "";
        }

        /// <summary>
        /// The base returns false, so a subclass that does not override this always fails in
        /// Validate.
        /// </summary>
        protected virtual bool OnExecute(ScriptContext context)
        {
            return false;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Arguments.GetEnumerator();
        }

        public IEnumerator<TypedName> GetEnumerator()
        {
            return Arguments.GetEnumerator();
        }

        /// <summary>
        /// Returns false when there are too few arguments, when an argument conversion fails, when
        /// OnExecute returns false, when too few results are pushed, or when a result conversion
        /// fails. OnExecute is not run in the first two cases.
        /// </summary>
        public bool Validate(ScriptContext context)
        {
            bool result = true;

            int count = context.GetArgumentCount();
            // Only a minimum is enforced. With two declared arguments, a call with one fails here,
            // while a call with five passes.
            if (count < Arguments.Count)
            {
                LogSinkRegistry.WriteFormatToDefault("Miss Call Function Param, {0}", new object[] { this });
                result = false;
                return result;
            }

            //检查是否存在参数
            for (int index = 0; index < Arguments.Count; index++)
            {
                // 获取参数
                DataValue value = context.GetArgument(index);
                TypedName argument = GetArgument(index);
                // Each non-Dynamic argument must convert to its declared kind through
                // TryChangeKind; the first one that cannot is logged and ends the check.
                if (argument.GetKind() != ValueType.Dynamic && value.TryChangeKind((ValueKind)argument.GetKind()) == false)
                {
                    LogSinkRegistry.WriteFormatToDefault("Function Param(name={0}) invalid for the Function: {1}", new object[] { argument.GetName(), this });
                    result = false;
                    break;
                }
            }

            if (result)
            {
                // 执行Function
                result = OnExecute(context);

                if (result)
                {
                    // 检查参数是否正确
                    int resultCount = context.GetResultArgumentCount();
                    // Extra results are allowed, but fewer fail; for example, a function that
                    // declares two Floats and pushes one fails here.
                    if (ReturnTypes.Count > resultCount)
                    {
                        LogSinkRegistry.WriteFormatToDefault("Function's Result Params is invalid, {0}", new object[] { this });
                        result = false;
                    }
                    else
                    {
                        for (int index = 0; index < ReturnTypes.Count; index++)
                        {
                            // 获取参数
                            DataValue value = context.GetResult(index);
                            ValueType type = ReturnTypes[index];
                            // Result 0 is checked against ReturnTypes[0], and so on; this is how
                            // the string pushed by GetFloat is checked against Float.
                            if (type != ValueType.Dynamic && value.TryChangeKind((ValueKind)type) == false)
                            {
                                LogSinkRegistry.WriteFormatToDefault("Resolt Param index={0} invalid for the Function: {1}", new object[] { index, this });
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }


        public void AddArgument(string name, ValueType type)
        {
            Arguments.Add(new TypedName(name, type));
        }


        /// <summary>
        /// Returns null instead of throwing for an index outside the declared arguments.
        /// </summary>
        public TypedName GetArgument(int index)
        {
            if (index < 0 || index >= Arguments.Count)
            {
                return null;
            }

            return Arguments[index];
        }
    }
}
