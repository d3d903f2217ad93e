/*
 * Runs a script tree by walking its statement and expression nodes against a shared ScriptContext.
 * Each node's type name selects a handler. Most handlers open a scope, evaluate their
 * sub-expressions with RunAll so each pushes results, and call MoveResults so those results can be
 * read by index with GetArgument. They then push their own results or run nested bodies, and close
 * the scope on every path. Functions come from libraries registered by name, and Validate runs
 * them. Procedures come from context.Module and run through CallMethod, which pushes a frame.
 * StandardEvaluator registers a fixed set of libraries on one static instance, and TypedName,
 * InvokeNode and ConstantNode are the data types that the evaluator reads.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Execution
{
	public class EvaluatorBase
	{
		public const string ThisKeyword = "this";

		/// <summary>
		/// Registered libraries keyed by each library's own name; FindFunction resolves a module
		/// name through this table.
		/// </summary>
		protected Dictionary<string, FunctionLibrary> Modules;

		/// <summary>
		/// Scratch values borrowed by RunArithmetic, RunLogical and RunConcatenation and returned
		/// to the pool before each of them returns.
		/// </summary>
		protected Enumerators.ObjectPool<Components.DataValue> Values;
		protected Enumerators.ObjectPool<ExecutionContext> Frames;
		/// <summary>
		/// Contexts borrowed by the host-facing CallMethod overload and returned once the call
		/// finishes.
		/// </summary>
		protected Enumerators.ObjectPool<ScriptContext> Contexts;
		protected Enumerators.ObjectPool<ItemCollection> Arrays;

		/// <summary>
		/// Static, so every evaluator instance shares one table; it is built on the first
		/// RunStatement call and maps a statement type name to a switch index.
		/// </summary>
		private static Dictionary<string, int> StatementTypes;
		/// <summary>
		/// Same scheme as StatementTypes, for expression nodes, built on the first RunExpression
		/// call.
		/// </summary>
		private static Dictionary<string, int> ExpressionTypes;

		protected EvaluatorBase()
		{
			Modules = new Dictionary<string, FunctionLibrary>();
			Values = new Enumerators.ObjectPool<Components.DataValue>(8);
			Frames = new Enumerators.ObjectPool<ExecutionContext>(4);
			Contexts = new Enumerators.ObjectPool<ScriptContext>(4);
			Arrays = new Enumerators.ObjectPool<ItemCollection>(4);
		}

		public Dictionary<string, FunctionLibrary> GetModules()
		{
			return Modules;
		}

		public Enumerators.ObjectPool<Components.DataValue> GetValues()
		{
			return Values;
		}

		public Enumerators.ObjectPool<ExecutionContext> GetFrames()
		{
			return Frames;
		}

		public Enumerators.ObjectPool<ItemCollection> GetArrays()
		{
			return Arrays;
		}

		/// <summary>
		/// The first library registered under a name wins: a second library with the same name is
		/// refused with false and the first stays in place.
		/// </summary>
		public bool AddModule(FunctionLibrary library)
		{
			if (Modules.ContainsKey(library.GetLibraryName()))
			{
				return false;
			}

			Modules.Add(library.GetLibraryName(), library);

			return true;
		}

		/// <summary>
		/// Returns false when no library is registered under the name, so callers can tell a
		/// removal from a no-op.
		/// </summary>
		public bool RemoveModule(string name)
		{
			if (!Modules.ContainsKey(name))
			{
				return false;
			}

			Modules.Remove(name);

			return true;
		}

		/// <summary>
		/// Returns null for an unknown name; a null name makes the Dictionary lookup throw
		/// ArgumentNullException.
		/// </summary>
		public FunctionLibrary FindModule(string name)
		{
			FunctionLibrary library = null;

			Modules.TryGetValue(name, out library);

			return library;
		}

		/// <summary>
		/// Two-level lookup, first the module and then the function inside it; either miss gives
		/// null, and every caller turns that null into a reported error.
		/// </summary>
		public Function FindFunction(string moduleName, string functionName)
		{
			var library = FindModule(moduleName);

			if (library == null)
			{
				return null;
			}

			var function = library.FindFunction(functionName);

			if (function == null)
			{
				return null;
			}

			return function;
		}

		/// <summary>
		/// Entry point from host code. It borrows a pooled context, binds it to this evaluator,
		/// pushes a frame for the procedure whose value is the target object, and opens a scope
		/// holding the raw arguments so DeclareParameters can bind them. Teardown runs in the
		/// reverse order of setup before the context goes back to the pool.
		/// </summary>
		public bool CallMethod(object target, Model.Procedure procedure, params object[] theArguments)
		{
			var context = Contexts.Take();
			context.Attach(this);
			var frame = context.PushFrame(procedure);
			frame.SetValue(target);
			context.BeginScope();

			if (theArguments != null)
			{
				context.PushValues(theArguments);
			}

			bool result = false;

			// Parameters are bound before local variables are declared; a failed parameter binding
			// reports an error, while a failed variable declaration only yields false.
			if (frame.DeclareParameters(procedure))
			{
				if (frame.DeclareVariables(procedure))
				{
					result = RunBody(context, procedure.GetCode());
				}
			}
			else
			{
				context.ReportError(db.StringTable.Get(26778), new object[] { procedure });
			}

			context.EndScope();
			context.PopFrame();

			Contexts.Return(context);

			return result;
		}

		/// <summary>
		/// Overload for calls made from inside a script. It reuses the caller's context and opens
		/// no scope of its own, so the caller must already have evaluated the arguments and called
		/// MoveResults, as every caller shown here does.
		/// </summary>
		public bool CallMethod(ScriptContext context, Model.Procedure procedure)
		{
			bool result = false;

			var frame = context.PushFrame(procedure);
	
			if (frame.DeclareParameters(procedure))
			{
				if (frame.DeclareVariables(procedure))
				{
					result = RunBody(context, procedure.GetCode());
				}
			}
			else
			{
				context.ReportError(db.StringTable.Get(26854), new object[] { procedure });
			}

			context.PopFrame();

			return result;
		}

		/// <summary>
		/// Runs statements in order. The first failing statement ends the body with false. If the
		/// current frame is locked or frozen after a statement (RunBreak sets frozen), the
		/// remaining statements are skipped but the body still returns true.
		/// </summary>
		public bool RunBody(ScriptContext context, Model.Block block)
		{
			for (int count = block.Count, i = 0; i < count; i++)
			{
				if (!RunStatement(context, block.GetItem(i)))
				{
					return false;
				}

				if (context.GetCurrentFrame().IsLocked() || context.GetCurrentFrame().IsFrozen())
				{
					break;
				}
			}

			return true;
		}

		public bool RunStatement(ScriptContext context, Calls.StatementNode statement)
		{
			string typeName;
			// A node with a null or unrecognised type name is skipped and counts as success
			// through the final return true.
			if ((typeName = statement.GetTypeName()) != null)
			{
				if (StatementTypes == null)
				{
					// The capacity of 11 matches the eleven type names added below.
					var types = new Dictionary<string, int>(11);
					types.Add(db.StringTable.Get(26930), 0);
					types.Add(db.StringTable.Get(26954), 1);
					types.Add(db.StringTable.Get(26970), 2);
					types.Add(db.StringTable.Get(26982), 3);
					types.Add(db.StringTable.Get(27008), 4);
					types.Add(db.StringTable.Get(27016), 5);
					types.Add(db.StringTable.Get(27032), 6);
					types.Add(db.StringTable.Get(27046), 7);
					types.Add(db.StringTable.Get(27056), 8);
					types.Add(db.StringTable.Get(27074), 9);
					types.Add(db.StringTable.Get(27088), 10);
					StatementTypes = types;
				}
	int index;
	if (StatementTypes.TryGetValue(typeName, out index))
	{
		// Each case number must match the index given to the same type name in the table above, so
		// the two lists have to change together.
		switch (index)
		{
			case 0:
				return RunDeclaration(context, (Calls.AssignmentStatement)statement);
			case 1:
				return RunFunctionStatement(context, (Calls.MethodCall)statement);
			case 2:
				return RunModuleStatement(context, (Calls.CallStatement)statement);
			case 3:
				return RunAssignment(context, (Calls.ExecuteStatement)statement);
			case 4:
				return RunConditional(context, (Calls.IfStatement)statement);
			case 5:
				return RunSwitch(context, (Calls.SwitchStatement)statement);
			case 6:
				return RunLoop(context, (Calls.WhileStatement)statement);
			case 7:
				return RunForLoop(context, (Calls.ForStatement)statement);
			case 8:
				return RunForEach(context, (Calls.ForeachStatement)statement);
			case 9:
				return RunBreak(context, (Calls.BreakStatement)statement);
			case 10:
				return RunReturn(context, (Calls.ReturnStatement)statement);
			default:
break;
		}
	}}

			return true;
		}

		/// <summary>
		/// Evaluates one expression and leaves its results pushed on the context. Constants and
		/// named references are handled inline. Any other known type goes to its handler, whose
		/// return value is passed straight back.
		/// </summary>
		public bool RunExpression(ScriptContext context, App.Logic.ExpressionNode expression)
		{
			App.Logic.ConstantNode constant;
			App.Logic.ReferenceNode reference;
			Components.DataValue value;
			string typeName;
			if ((typeName = expression.GetTypeName()) != null)
			{
				if (ExpressionTypes == null)
				{
					var types = new Dictionary<string, int>(12);
					types.Add(db.StringTable.Get(27104), 0);
					types.Add(db.StringTable.Get(27118), 1);
					types.Add(db.StringTable.Get(27140), 2);
					types.Add(db.StringTable.Get(27168), 3);
					types.Add(db.StringTable.Get(27198), 4);
					types.Add(db.StringTable.Get(27212), 5);
					types.Add(db.StringTable.Get(27228), 6);
					types.Add(db.StringTable.Get(27240), 7);
					types.Add(db.StringTable.Get(27266), 8);
					types.Add(db.StringTable.Get(27284), 9);
					types.Add(db.StringTable.Get(27298), 10);
					types.Add(db.StringTable.Get(27322), 11);
					ExpressionTypes = types;
				}
	int index;
	if (ExpressionTypes.TryGetValue(typeName, out index))
	{
		switch (index)
		{
			case 0:
				constant = expression as App.Logic.ConstantNode;

				// The type test uses as, so a node whose type name claims a constant but which is
				// not a ConstantNode falls through to the generic error below.
				if (constant != null)
				{
					context.PushResult(constant.GetValue());
					return true;
				}

				break;
			case 1:
				reference = expression as App.Logic.ReferenceNode;

				if (reference != null)
				{
					// An unknown name also falls through, so it gets the generic expression error
					// rather than a specific one.
					value = context.FindValueByName(reference.GetName());

					if (value != null)
					{
						context.PushResult(value);
						return true;
					}
				}

				break;
			case 2:
				return PushMethodReference(context, (App.Logic.FunctionRefExpression)expression);
			case 3:
				return PushModuleReference(context, (App.Logic.ProcedureRefExpression)expression);
			case 4:
				return RunArrayLiteral(context, (App.Logic.ArrayExpression)expression);
			case 5:
				return RunInvoke(context, (App.Logic.InvokeNode)expression);
			case 6:
				return RunModuleInvoke(context, (App.Logic.CallNode)expression);
			case 7:
				return RunMemberAccess(context, (App.Logic.ExecuteRefNode)expression);
			case 8:
				return RunComparison(context, (App.Logic.CompareCondition)expression);
			case 9:
				return RunLogical(context, (App.Logic.LogicNode)expression);
			case 10:
				return RunArithmetic(context, (App.Logic.ArithmeticExpression)expression);
			case 11:
				return RunConcatenation(context, (App.Logic.CastExpression)expression);
			default:
break;
		}
	}}

			// Reached for unknown type names and for the constant or reference cases that could
			// not produce a value.
			context.ReportError(db.StringTable.Get(27334), new object[] { expression });

			return false;
		}

		/// <summary>
		/// Evaluates each expression in order, and each one pushes its own results; an empty list
		/// returns true having pushed nothing, and the first failure stops the loop.
		/// </summary>
		public bool RunAll(ScriptContext context, Model.ArgumentList arguments)
		{
			bool result = true;

			for (int count = arguments.Count, i = 0; i < count; i++)
			{
				result = RunExpression(context, arguments.GetItem(i));

				if (!result)
				{
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// The statement form of a library call: arguments are evaluated in a fresh scope, moved
		/// into argument position, and handed to the function through Validate; EndScope runs
		/// whether or not the call succeeds.
		/// </summary>
		public bool RunFunctionStatement(ScriptContext context, Calls.MethodCall call)
		{
			Function function = FindFunction(call.Target, call.MethodName);

			if (function == null)
			{
				context.ReportError(db.StringTable.Get(27400), new object[] { call });
				return false;
			}

			context.BeginScope();

			bool result = RunAll(context, call.Arguments);

			if (result)
			{
				context.MoveResults();

				if (!function.Validate(context))
				{
					context.ReportError(db.StringTable.Get(27500), new object[] { call });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Looks the name up among the scripts of context.Module, not in the registered libraries,
		/// and runs it through the in-script CallMethod overload.
		/// </summary>
		public bool RunModuleStatement(ScriptContext context, Calls.CallStatement call)
		{
			Model.Procedure procedure = context.Module.FindScript(call.GetFunctionName());

			if (procedure == null)
			{
				context.ReportError(db.StringTable.Get(27604), new object[] { call });
				return false;
			}

			context.BeginScope();

			bool result = RunAll(context, call.GetArguments());

			if (result)
			{
				context.MoveResults();

				if (!CallMethod(context, procedure))
				{
					context.ReportError(db.StringTable.Get(27706), new object[] { call });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Calls whatever the named variable holds. This is a Function (as pushed by
		/// PushMethodReference) or a Procedure (as pushed by PushModuleReference); Function is
		/// tested first, and any other content is an error.
		/// </summary>
		public bool RunAssignment(ScriptContext context, Calls.ExecuteStatement statement)
		{
			Components.DataValue value = context.FindValueByName(statement.GetProcedureName());

			if (value == null)
			{
				context.ReportError(db.StringTable.Get(27808), new object[] { statement });
				return false;
			}

			var function = value.AsObject() as Function;

			if (function != null)
			{
				return RunExecuteFunction(context, statement, function);
			}

			var procedure = value.AsObject() as Model.Procedure;

			if (procedure != null)
			{
				return RunExecuteProcedure(context, statement, procedure);
			}

			context.ReportError(db.StringTable.Get(27918), new object[] { statement });

			return false;
		}

		private bool RunExecuteFunction(ScriptContext context, Calls.ExecuteStatement statement, Function function)
		{
			context.BeginScope();

			bool result = RunAll(context, statement.GetArguments());

			if (result)
			{
				context.MoveResults();

				if (!function.Validate(context))
				{
					context.ReportError(db.StringTable.Get(28032), new object[] { statement });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		private bool RunExecuteProcedure(ScriptContext context, Calls.ExecuteStatement statement, Model.Procedure procedure)
		{
			context.BeginScope();

			bool result = RunAll(context, statement.GetArguments());

			if (result)
			{
				context.MoveResults();

				if (!CallMethod(context, procedure))
				{
					context.ReportError(db.StringTable.Get(28146), new object[] { statement });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// An empty condition list returns false without reporting anything.
		/// </summary>
		public bool RunConditional(ScriptContext context, Calls.IfStatement statement)
		{
			if (statement.GetCondition().Count == 0)
			{
				return false;
			}

			context.BeginScope();

			bool result = RunAll(context, statement.GetCondition());

			if (result)
			{
				context.MoveResults();
				int count = context.GetArgumentCount();

				if (count >= 1)
				{
					Components.DataValue condition = context.GetArgument(0);

					// Only the first condition value decides and extra values are ignored; the
					// chosen branch runs inside the condition's scope.
					if (condition.AsBool())
					{
						result = RunBody(context, statement.GetThenBranch());
					}
					else
					{
						result = RunBody(context, statement.GetElseBranch());
					}
				}
				else
				{
					context.ReportError(db.StringTable.Get(28262), new object[] { statement });
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Every case whose CaseValue equals the first evaluated value runs, in declaration order,
		/// not just the first. For example, with cases 1, 2, 1 and a value of 1, both bodies for 1
		/// run unless one fails, TryResumeFrame returns true, or the frame becomes locked. Body()
		/// runs only when no case matched.
		/// </summary>
		public bool RunSwitch(ScriptContext context, Calls.SwitchStatement statement)
		{
			if (statement.Expressions().Count == 0)
			{
				return false;
			}

			bool matched = false;
			context.BeginScope();

			bool result = RunAll(context, statement.Expressions());

			if (result)
			{
				context.MoveResults();
				int count = context.GetArgumentCount();

				if (count >= 1)
				{
					Components.DataValue value = context.GetArgument(0);

					foreach (Calls.CaseNode caseNode in statement.Cases())
					{
						if (Components.DataValue.IsEqual(caseNode.CaseValue(), value))
						{
							result = RunBody(context, caseNode);

							if (!result)
							{
								break;
							}

							matched = true;

							if (context.TryResumeFrame() || context.GetCurrentFrame().IsLocked())
							{
								break;
							}
						}
					}

					if (result && !matched && !context.GetCurrentFrame().IsLocked())
					{
						result = RunBody(context, statement.Body());
					}
				}
				else
				{
					context.ReportError(db.StringTable.Get(28356), new object[] { statement });
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// An outer scope spans the whole loop. Each test evaluates the conditions in its own inner
		/// scope and closes that scope before the body runs, so every iteration tests from a fresh
		/// scope. The loop repeats while the body succeeds, TryResumeFrame returns false and the
		/// frame is not locked.
		/// </summary>
		public bool RunLoop(ScriptContext context, Calls.WhileStatement loop)
		{
			if (loop.Conditions().Count == 0)
			{
				return false;
			}

			context.BeginScope();

			bool result = true;

			do
			{
				context.BeginScope();
				result = RunAll(context, loop.Conditions());

				if (!result)
				{
					// The early exits skip the EndScope after the test, so each one closes the
					// inner scope itself to keep BeginScope and EndScope paired.
					context.EndScope();
					break;
				}

				context.MoveResults();
				int count = context.GetArgumentCount();

				if (count < 1)
				{
					context.ReportError(db.StringTable.Get(28460), new object[] { loop });
					context.EndScope();
					result = false;
					break;
				}

				Components.DataValue condition = context.GetArgument(0);
				context.EndScope();

				if (!condition.AsBool())
				{
					break;
				}

				result = RunBody(context, loop.Body());
			}
			while (result && (!context.TryResumeFrame() && !context.GetCurrentFrame().IsLocked()));

			context.EndScope();

			return result;
		}

		/// <summary>
		/// The loop variable must already exist, because it is looked up before any scope opens.
		/// The first three values are start, limit and step, and any further values are ignored.
		/// For example, with 0, 3 and 1 and a mode that holds while current is below limit, the
		/// variable takes 0, 1 and 2.
		/// </summary>
		public bool RunForLoop(ScriptContext context, Calls.ForStatement loop)
		{
			if (loop.Children().Count == 0)
			{
				return false;
			}

			Components.DataValue variable = context.FindValueByName(loop.VariableName());

			if (variable == null)
			{
				context.ReportError(db.StringTable.Get(28562), new object[] { loop });
				return false;
			}

			context.BeginScope();

			bool result = RunAll(context, loop.Children());

			if (result)
			{
				context.MoveResults();
				int count = context.GetArgumentCount();

				if (count >= 3)
				{
					Components.DataValue current = context.GetArgument(0);
					Components.DataValue limit = context.GetArgument(1);
					Components.DataValue step = context.GetArgument(2);

					while (Components.DataValue.EvaluateComparison(current, limit, loop.Mode()))
					{
						variable.TryAssignValue(current);
						result = RunBody(context, loop.Body());

						if (!result || context.TryResumeFrame() || context.GetCurrentFrame().IsLocked())
						{
							break;
						}

						// The step is added to current, the evaluated start value, not to the loop
						// variable, so the comparison above always tests current.
						Components.DataValue.AddInPlace(current, step);
					}
				}
				else
				{
					context.ReportError(db.StringTable.Get(28640), new object[] { loop });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Runs in one of two modes. A single Object-kind value that is IEnumerable is walked
		/// element by element; otherwise each evaluated value is assigned to the variable in turn.
		/// A result of false with an error comes from zero values; an empty collection gives true
		/// with no iterations.
		/// </summary>
		public bool RunForEach(ScriptContext context, Calls.ForeachStatement loop)
		{
			if (loop.GetItems().Count < 1)
			{
				return false;
			}

			bool result = false;

			Components.DataValue variable = context.FindValueByName(loop.GetVariableName());

			if (variable == null)
			{
				context.ReportError(db.StringTable.Get(28738), new object[] { loop });
				return false;
			}

			context.BeginScope();

			if (RunAll(context, loop.GetItems()))
			{
				context.MoveResults();
				int count = context.GetArgumentCount();

				if (count >= 1)
				{
					Components.DataValue first = context.GetArgument(0);
					var items = first.AsObject() as System.Collections.IEnumerable;

					// Because count must be exactly 1, two collection values take the else branch
					// and are each assigned whole.
					if (items != null && first.GetKind() == Components.ValueKind.Object && count == 1)
					{
						result = true;

						foreach (var item in items)
						{
							variable.TryAssignObject(item);
							result = RunBody(context, loop.GetSource());

							if (!result || context.TryResumeFrame() || context.GetCurrentFrame().IsLocked())
							{
								break;
							}
						}
					}
					else
					{
						for (int i = 0; i < count; i++)
						{
							variable.TryAssignValue(context.GetArgument(i));
							result = RunBody(context, loop.GetSource());

							if (!result || context.TryResumeFrame() || context.GetCurrentFrame().IsLocked())
							{
								break;
							}
						}
					}
				}
				else
				{
					context.ReportError(db.StringTable.Get(28824), new object[] { loop });
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Only sets the current frame's frozen flag, which RunBody checks after every statement to
		/// stop the enclosing body; this always succeeds.
		/// </summary>
		public bool RunBreak(ScriptContext context, Calls.BreakStatement statement)
		{
			var result = true;
			context.GetCurrentFrame().SetFrozen(result);

			return result;
		}

		/// <summary>
		/// An empty value list returns false. Otherwise each returned value is evaluated, moved
		/// into argument position, and pushed again as a result inside this statement's scope.
		/// </summary>
		public bool RunReturn(ScriptContext context, Calls.ReturnStatement statement)
		{
			if (statement.GetValue().Count == 0)
			{
				return false;
			}

			context.BeginScope();

			bool result = RunAll(context, statement.GetValue());

			if (result)
			{
				context.MoveResults();
				int count = context.GetArgumentCount();

				for (int i = 0; i < count; i++)
				{
					context.PushResult(context.GetArgument(i));
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Assigns the i-th evaluated value to the variable named by the i-th entry of GetValues.
		/// There must be at least as many values as entries, and extra values are ignored. An entry
		/// with an empty name keeps its position but assigns nothing, so names (a, empty, b) with
		/// values 1, 2, 3 give a = 1 and b = 3.
		/// </summary>
		public bool RunDeclaration(ScriptContext context, Calls.AssignmentStatement statement)
		{
			if (statement.GetTarget().Count < 1)
			{
				return false;
			}

			context.BeginScope();

			bool result = RunAll(context, statement.GetTarget());

			if (result)
			{
				context.MoveResults();

				if (context.GetArgumentCount() >= statement.GetValues().Count)
				{
					for (int count = statement.GetValues().Count, i = 0; i < count; i++)
					{
						var param = statement.GetValues().GetItem(i);

						if (param == null)
						{
							result = false;
							context.ReportError(db.StringTable.Get(28930), new object[] { statement });
							break;
						}

						if (!string.IsNullOrEmpty(param.GetName()))
						{
							Components.DataValue variable = context.FindValueByName(param.GetName());

							if (variable == null)
							{
								result = false;
								context.ReportError(db.StringTable.Get(29026), new object[] { param.GetName(), statement });
								break;
							}

							Components.DataValue value = context.GetArgument(i);

							ValueType type = context.GetFrameVariableType(param.GetName());

							// A Dynamic variable takes the value wholesale through CopyFrom, while
							// any other type goes through TryAssignValue so the variable keeps its
							// declared type.
							if (type == ValueType.Dynamic)
							{
								variable.CopyFrom(value);
							}
							else
							{
								variable.TryAssignValue(value);
							}
						}
					}
				}
				else
				{
					context.ReportError(db.StringTable.Get(29124), new object[] { statement });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Pushes the resolved Function itself as an object value, so a script can store it in a
		/// variable and later call it through RunAssignment or RunMemberAccess.
		/// </summary>
		public bool PushMethodReference(ScriptContext context, App.Logic.FunctionRefExpression reference)
		{
			Function function = FindFunction(reference.GetModuleName(), reference.GetFunctionName());

			if (function == null)
			{
				context.ReportError(db.StringTable.Get(29218), new object[] { reference });
				return false;
			}

			context.PushResult().SetObject(function);

			return true;
		}

		/// <summary>
		/// Same as PushMethodReference, but the procedure is resolved among context.Module's
		/// scripts.
		/// </summary>
		public bool PushModuleReference(ScriptContext context, App.Logic.ProcedureRefExpression reference)
		{
			Model.Procedure procedure = context.Module.FindScript(reference.GetProcedureName());

			if (procedure == null)
			{
				context.ReportError(db.StringTable.Get(29324), new object[] { reference });
				return false;
			}

			context.PushResult().SetObject(procedure);

			return true;
		}

		/// <summary>
		/// Expression counterpart of RunFunctionStatement, taking the same steps: resolve the
		/// function, evaluate the arguments in a scope, then Validate.
		/// </summary>
		public bool RunInvoke(ScriptContext context, App.Logic.InvokeNode invoke)
		{
			Function function = FindFunction(invoke.GetTargetName(), invoke.GetMethodName());

			if (function == null)
			{
				context.ReportError(db.StringTable.Get(29430), new object[] { invoke });
				return false;
			}

			context.BeginScope();

			bool result = RunAll(context, invoke.GetArguments());

			if (result)
			{
				context.MoveResults();

				if (!function.Validate(context))
				{
					context.ReportError(db.StringTable.Get(29532), new object[] { invoke });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Expression counterpart of RunModuleStatement.
		/// </summary>
		public bool RunModuleInvoke(ScriptContext context, App.Logic.CallNode call)
		{
			Model.Procedure procedure = context.Module.FindScript(call.GetFunctionName());

			if (procedure == null)
			{
				context.ReportError(db.StringTable.Get(29636), new object[] { call });
				return false;
			}

			context.BeginScope();

			bool result = RunAll(context, call.GetArguments());

			if (result)
			{
				context.MoveResults();

				if (!CallMethod(context, procedure))
				{
					context.ReportError(db.StringTable.Get(29736), new object[] { call });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Expression counterpart of RunAssignment: the named variable must hold a Function or a
		/// Procedure, and GetTargets supplies the arguments.
		/// </summary>
		public bool RunMemberAccess(ScriptContext context, App.Logic.ExecuteRefNode node)
		{
			Components.DataValue value = context.FindValueByName(node.GetExecuteRef());

			if (value == null)
			{
				context.ReportError(db.StringTable.Get(29838), new object[] { node });
				return false;
			}

			var function = value.AsObject() as Function;

			if (function != null)
			{
				return CallReferencedFunction(context, node, function);
			}

			var procedure = value.AsObject() as Model.Procedure;

			if (procedure != null)
			{
				return CallReferencedProcedure(context, node, procedure);
			}

			context.ReportError(db.StringTable.Get(29950), new object[] { node });

			return false;
		}

		private bool CallReferencedFunction(ScriptContext context, App.Logic.ExecuteRefNode node, Function function)
		{
			context.BeginScope();

			bool result = RunAll(context, node.GetTargets());

			if (result)
			{
				context.MoveResults();

				if (!function.Validate(context))
				{
					context.ReportError(db.StringTable.Get(30066), new object[] { node });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		private bool CallReferencedProcedure(ScriptContext context, App.Logic.ExecuteRefNode node, Model.Procedure procedure)
		{
			context.BeginScope();

			bool result = RunAll(context, node.GetTargets());

			if (result)
			{
				context.MoveResults();

				if (!CallMethod(context, procedure))
				{
					context.ReportError(db.StringTable.Get(30180), new object[] { node });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Compares values in pairs, (0,1), (2,3) and so on, pushing one bool per pair. Four values
		/// a, b, c, d push (a op b) and (c op d); with three values the last one is unpaired and
		/// ignored.
		/// </summary>
		public bool RunComparison(ScriptContext context, App.Logic.CompareCondition condition)
		{
			if (condition.GetOperands().Count < 2)
			{
				return false;
			}

			context.BeginScope();

			bool result = RunAll(context, condition.GetOperands());

			if (result)
			{
				context.MoveResults();
				int count = context.GetArgumentCount();

				if (count >= 2)
				{
					for (int i = 1; i < count; i += 2)
					{
						Components.DataValue left = context.GetArgument(i - 1);
						Components.DataValue right = context.GetArgument(i);
						bool outcome = Components.DataValue.EvaluateComparison(left, right, condition.GetComparison());
						context.PushResult().SetBool(outcome);
					}
				}
				else
				{
					context.ReportError(db.StringTable.Get(30296), new object[] { condition });
					result = false;
				}
			}

			context.EndScope();

			return result;
		}

		/// <summary>
		/// Negate pushes one negated result per value. Every other operation folds left into the
		/// scratch value: Subtract on 10, 3, 2 computes (10 - 3) - 2 = 5 and needs at least two
		/// values.
		/// </summary>
		public bool RunArithmetic(ScriptContext context, App.Logic.ArithmeticExpression expression)
		{
			if (expression.GetOperands().Count < 1)
			{
				return false;
			}

			Components.DataValue value = Values.Take();

			context.BeginScope();

			bool result = RunAll(context, expression.GetOperands());

			if (result)
			{
				context.MoveResults();
				int count = context.GetArgumentCount();

				if (count >= 1)
				{
					if (expression.GetOperation() == Components.ArithmeticOp.Negate)
					{
						for (int i = 0; i < count; i++)
						{
							Components.DataValue.NegateInto(value, context.GetArgument(i));
							context.PushResult(value);
						}
					}
					else
					{
						if (count >= 2)
						{
							value.CopyFrom(context.GetArgument(0));

							for (int j = 1; j < count; j++)
							{
								Components.DataValue.ApplyArithmetic(value, value, context.GetArgument(j), expression.GetOperation());
							}

							context.PushResult(value);
						}
						else
						{
							context.ReportError(db.StringTable.Get(30404), new object[] { expression });
							result = false;
						}
					}
				}
				else
				{
					context.ReportError(db.StringTable.Get(30518), new object[] { expression });
					result = false;
				}
			}

			context.EndScope();

			Values.Return(value);

			return result;
		}

		/// <summary>
		/// Not pushes the inverse of each value. And and Or fold into a single bool, so And over
		/// true, false, true gives false. Any other mode pushes the first value's truth unchanged,
		/// and at least two values are required.
		/// </summary>
		public bool RunLogical(ScriptContext context, App.Logic.LogicNode node)
		{
			if (node.GetInputs().Count < 1)
			{
				return false;
			}

			Components.DataValue value = Values.Take();

			context.BeginScope();

			bool result = RunAll(context, node.GetInputs());

			if (result)
			{
				// MoveResults returns the number of moved values here, which stands in for
				// GetArgumentCount.
				int count = context.MoveResults();

				if (count >= 1)
				{
					if (node.GetMode() == App.Logic.LogicMode.Not)
					{
						for (int i = 0; i < count; i++)
						{
							value.SetBool(!context.GetArgument(i).AsBool());
							context.PushResult(value);
						}
					}
					else
					{
						if (count >= 2)
						{
							bool outcome = context.GetArgument(0).AsBool();

							for (int j = 1; j < count; j++)
							{
								switch (node.GetMode())
								{
									case App.Logic.LogicMode.And:
										outcome = outcome && context.GetArgument(j).AsBool();
										break;
									case App.Logic.LogicMode.Or:
										outcome = outcome || context.GetArgument(j).AsBool();
										break;
									default:
										break;
								}
							}

							context.PushResult().SetBool(outcome);
						}
						else
						{
							context.ReportError(db.StringTable.Get(30632), new object[] { node });
							result = false;
						}
					}
				}
				else
				{
					// An empty result goes to the default log sink rather than through
					// context.ReportError.
					App.Logging2.LogSinkRegistry.WriteFormatToDefault(db.StringTable.Get(30736), new object[] { node });
					result = false;
				}
			}

			context.EndScope();

			Values.Return(value);

			return result;
		}

		/// <summary>
		/// Converts each value to GetCastKind in order and pushes each converted copy. The first
		/// failed conversion reports the value, the kind and the node, and stops; results pushed
		/// before it stay inside the scope that EndScope then closes.
		/// </summary>
		public bool RunConcatenation(ScriptContext context, App.Logic.CastExpression expression)
		{
			if (expression.GetOperands().Count < 1)
			{
				return false;
			}

			Components.DataValue value = Values.Take();

			context.BeginScope();

			bool result = RunAll(context, expression.GetOperands());

			if (result)
			{
				int count = context.MoveResults();

				for (int i = 0; i < count; i++)
				{
					value.CopyFrom(context.GetArgument(i));

					if (value.TryChangeKind(expression.GetCastKind()))
					{
						context.PushResult(value);
					}
					else
					{
						context.ReportError(db.StringTable.Get(30840), new object[] { value, expression.GetCastKind(), expression });
						result = false;
						break;
					}
				}
			}

			context.EndScope();

			Values.Return(value);

			return result;
		}

		/// <summary>
		/// PushStatement supplies the collection that receives the elements, and it is sized to the
		/// moved count before filling. An empty element list still produces an empty collection and
		/// returns true.
		/// </summary>
		public bool RunArrayLiteral(ScriptContext context, App.Logic.ArrayExpression expression)
		{
			context.BeginScope();

			bool result = RunAll(context, expression.GetElements());

			if (result)
			{
				var array = context.PushStatement();
				int count = context.MoveResults();
				array.SetCapacity(count);

				for (int i = 0; i < count; i++)
				{
					array.Add(context.GetArgument(i));
				}

				context.PushResult().SetObject(array);
			}

			context.EndScope();

			return result;
		}
	}

	/// <summary>
	/// A single shared instance is built by the static constructor and exposed as Instance. The
	/// libraries are registered in the order listed; because AddModule ignores duplicate names, a
	/// later library whose name matches an earlier one is not registered.
	/// </summary>
	public class StandardEvaluator : EvaluatorBase
	{
		public readonly static StandardEvaluator Instance;

		protected StandardEvaluator()
		{
			AddModule(new App.Logging.LogLibrary());
			AddModule(new App.Strings.StringLibrary());
			AddModule(new ArrayFunctions.ArrayLibrary());
			AddModule(new MathFunctions.MathLibrary());
			AddModule(new Audio.AudioLibrary());
			AddModule(new SceneGraph.NodeLibrary());
			AddModule(new App.Lookup.SceneHelper());
			AddModule(new Forms2.GuiLibrary());
			AddModule(new App.Attributes.AttributeLibrary());
		}

		static StandardEvaluator()
		{
			Instance = new StandardEvaluator();
		}
	}
}

namespace Execution
{
	/// <summary>
	/// Pairs a name with a ValueType. The parameterless constructor leaves the name empty and the
	/// kind at the enum default, and ToString formats the kind before the name.
	/// </summary>
	public class TypedName
	{
		protected string name;
		protected ValueType kind;

		public TypedName()
		{
			name = string.Empty;
		}

		public TypedName(string newName, ValueType newKind)
		{
			name = string.Empty;
			name = newName;
			kind = newKind;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string newName)
		{
			name = newName;
		}

		public ValueType GetKind()
		{
			return kind;
		}

		public void SetKind(ValueType newKind)
		{
			kind = newKind;
		}

		public override string ToString()
		{
			return string.Format(db.StringTable.Get(30962), kind.ToString(), name);
		}
	}
}

namespace App.Logic
{
	/// <summary>
	/// Expression node naming a module (TargetName) and a function in it (MethodName), with a child
	/// ArgumentList; RunInvoke resolves the pair through FindFunction and evaluates the arguments.
	/// </summary>
	public class InvokeNode : ExpressionNode, Model.ICallTarget, Model.ICallSource
	{
		public const string InvokeName = "invoke";

		protected string TargetName;
		protected string MethodName;
		protected Model.ArgumentList Arguments;

		/// <summary>
		/// The argument list is added as a child in the constructor, so it exists for the node's
		/// whole lifetime, and GetArguments never returns null for a node built this way.
		/// </summary>
		public InvokeNode() : base(InvokeName)
		{
			Arguments = new Model.ArgumentList();
			Add(Arguments);
		}

		private readonly static Data2.AttributeNameTable AttributeNames;

		public string GetTargetName()
		{
			return TargetName;
		}

		public void SetTargetName(string name)
		{
			TargetName = name;
		}

		public string GetMethodName()
		{
			return MethodName;
		}

		public void SetMethodName(string name)
		{
			MethodName = name;
		}

		public Model.ArgumentList GetArguments()
		{
			return Arguments;
		}

		/// <summary>
		/// Writes the target and method header, then the arguments with a separator placed only
		/// between items, then the closing text.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder(128);

			var separate = false;
			builder.AppendFormat(db.StringTable.Get(30996), TargetName, MethodName);

			foreach (ExpressionNode param in Arguments)
			{
				if (separate)
				{
					builder.Append(db.StringTable.Get(31018));
				}

				builder.Append(param.ToString());
				separate = true;
			}

			builder.Append(db.StringTable.Get(31026));

			return builder.ToString();
		}

		public override string GetTypeName()
		{
			return db.StringTable.Get(31032);
		}

		/// <summary>
		/// Copies the two names here and leaves everything else to base.Copy; Clone builds an empty
		/// node and copies this one into it.
		/// </summary>
		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
			var other = source as InvokeNode;

			if (other != null)
			{
				TargetName = other.TargetName;
				MethodName = other.MethodName;
			}

			return base.Copy(source);
		}

		public override Data2.ICopyable Clone()
		{
			return new InvokeNode().Copy(this);
		}

		/// <summary>
		/// Attribute indices 1 and 2 map to table entries 0 and 1; any other index gives an empty
		/// string.
		/// </summary>
		public override string GetAttributeName(int index)
		{
			if (index >= 1 && index < 3)
			{
				return AttributeNames.GetName(index - 1);
			}

			return string.Empty;
		}

		/// <summary>
		/// Inverse of GetAttributeName: a table position p becomes index p + 1, and an unknown name
		/// gives -1.
		/// </summary>
		public override int GetAttributeIndex(string name)
		{
			int index = AttributeNames.IndexOf(name);

			if (index >= 0)
			{
				return (index + 1);
			}

			return -1;
		}

		public override bool SetAttribute(int index, Serialization.AttributeReader reader)
		{
			var attribute = (InvokeAttribute)index;

			switch (attribute)
			{
				case InvokeAttribute.Target:
				{
					TargetName = Serialization.ReaderExtensions.ReadString(reader);

					return true;
				}
				case InvokeAttribute.Method:
				{
					MethodName = Serialization.ReaderExtensions.ReadString(reader);

					return true;
				}
				default:
				{
					return false;
				}
			}
		}

		public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
		{
			var attribute = (InvokeAttribute)index;

			switch (attribute)
			{
				case InvokeAttribute.Target:
				{
					writer.Write(TargetName);

					return true;
				}
				case InvokeAttribute.Method:
				{
					writer.Write(MethodName);

					return true;
				}
				default:
				{
					return false;
				}
			}
		}

		/// <summary>
		/// A null or empty name counts as default, and attributes not handled here never do.
		/// </summary>
		public override bool IsDefaultAttribute(int index)
		{
			var attribute = (InvokeAttribute)index;

			switch (attribute)
			{
				case InvokeAttribute.Target:
				{
					return string.IsNullOrEmpty(TargetName);
				}
				case InvokeAttribute.Method:
				{
					return string.IsNullOrEmpty(MethodName);
				}
				default:
				{
					return false;
				}
			}
		}

		public override int GetAttributeCount()
		{
			return 3;
		}

		static InvokeNode()
		{
			AttributeNames = new Data2.AttributeNameTable(new[] { db.StringTable.Get(31048), db.StringTable.Get(31066) });
		}
	}
}

namespace App.Logic
{
	/// <summary>
	/// Holds one DataValue that RunExpression pushes directly, because GetValue hands out the
	/// node's own instance rather than a copy. The text and kind setters act on that instance, and
	/// ToString picks a format by kind, giving an empty string for any unlisted kind.
	/// </summary>
	public class ConstantNode : ExpressionNode
	{
		public const string ConstKeyword = "const";

		protected Components.DataValue Value;

		public ConstantNode() : base(ConstKeyword)
		{
			Value = new Components.DataValue();
		}

		private readonly static Data2.AttributeNameTable AttributeNames;

		public Components.DataValue GetValue()
		{
			return Value;
		}

		public string GetValueText()
		{
			return Value.ToString();
		}

		public void SetValueText(string text)
		{
			Value.TryAssignString(text);
		}

		public Components.ValueKind GetValueType()
		{
			return Value.GetKind();
		}

		public void SetValueType(Components.ValueKind kind)
		{
			Value.SetKind(kind);
		}

		public override string ToString()
		{
			switch (Value.GetKind())
			{
				case Components.ValueKind.None:
				{
					return db.StringTable.Get(31100);
				}
				case Components.ValueKind.Bool:
				{
					return Value.AsBool() ? db.StringTable.Get(31126) : db.StringTable.Get(31112);
				}
				case Components.ValueKind.Int:
				{
					return string.Format(db.StringTable.Get(31138), Value.ToString());
				}
				case Components.ValueKind.Float:
				{
					return string.Format(db.StringTable.Get(31150), Value.ToString());
				}
				case Components.ValueKind.String:
				{
					return string.Format(db.StringTable.Get(31162), Value.ToString());
				}
				case Components.ValueKind.Object:
				{
					return string.Format(db.StringTable.Get(31176), Value.ToString());
				}
				default:
				{
					return string.Empty;
				}
			}
		}

		public override string GetTypeName()
		{
			return db.StringTable.Get(31186);
		}

		/// <summary>
		/// The held value is reset after the base disposal, so a disposed node reports an empty
		/// value.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			Value.Reset();
		}

		/// <summary>
		/// Copies the other node's value into this node's existing instance, then lets base.Copy
		/// handle the rest.
		/// </summary>
		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
			var other = source as ConstantNode;

			if (other != null)
			{
				Value.CopyFrom(other.Value);
			}

			return base.Copy(source);
		}

		public override Data2.ICopyable Clone()
		{
			return new ConstantNode().Copy(this);
		}

		/// <summary>
		/// Only attribute index 1, the value, has a name; other indices give an empty string.
		/// </summary>
		public override string GetAttributeName(int index)
		{
			if (index >= 1 && index < 2)
			{
				return AttributeNames.GetName(index - 1);
			}

			return string.Empty;
		}

		public override int GetAttributeIndex(string name)
		{
			int index = AttributeNames.IndexOf(name);

			if (index >= 0)
			{
				return (index + 1);
			}

			return -1;
		}

		public override bool SetAttribute(int index, Serialization.AttributeReader reader)
		{
			var attribute = (ConstantAttribute)index;

			switch (attribute)
			{
				case ConstantAttribute.Value:
				{
					Components.DataValue.ReadValue(reader, Value);

					return true;
				}
				default:
				{
					return false;
				}
			}
		}

		public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
		{
			var attribute = (ConstantAttribute)index;

			switch (attribute)
			{
				case ConstantAttribute.Value:
				{
					Components.DataValue.WriteValue(writer, Value);

					return true;
				}
				default:
				{
					return false;
				}
			}
		}

		/// <summary>
		/// The value counts as default when IsEmpty reports it empty.
		/// </summary>
		public override bool IsDefaultAttribute(int index)
		{
			var attribute = (ConstantAttribute)index;

			switch (attribute)
			{
				case ConstantAttribute.Value:
				{
					return Value.IsEmpty();
				}
				default:
				{
					return false;
				}
			}
		}

		public override int GetAttributeCount()
		{
			return 2;
		}

		static ConstantNode()
		{
			AttributeNames = new Data2.AttributeNameTable(new[] { db.StringTable.Get(31200) });
		}
	}
}
