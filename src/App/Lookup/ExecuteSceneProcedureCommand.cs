/*
 * Runs a named procedure from the scene's script module and forwards any extra call arguments to
 * it. The scene comes from SceneHelper.FindScene using the call context, not from an argument, so
 * the procedure name sits at index 0 and forwarded values start at index 1. The steps match
 * EntityExecuteProcedure: look the procedure up, log and return false if it is missing, push the
 * trailing values into a new scope, then call the host with the scene as frame object. Afterwards
 * the frame object is restored and the scope is ended.
 */
using App.Drawing;
using App.Logging2;
using Execution;
using db;
using Model;
namespace App.Lookup
{
    public class ExecuteSceneProcedureCommand : Function
    {
        public const string ExecuteSceneProcedureName = "ExecuteSceneProcedure";
        public ExecuteSceneProcedureCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(13234), ValueType.String);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(13270);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            Sequence scene = SceneHelper.FindScene(argumentList);
            if (scene == null)
            {
                return false;
            }
            string procedureName = argumentList.GetArgument(0).ToString();
            // A null or empty name returns false before any lookup.
            if (string.IsNullOrEmpty(procedureName))
            {
                return false;
            }
            Procedure procedure = scene.ScriptModule.FindScript(procedureName);
            if (procedure == null)
            {
                // Only the procedure name is logged, because there is no entity key here.
                LogSinkRegistry.WriteFormatToDefault(StringTable.GetString(13316), new object[]
                {
                    procedureName
                });
                return false;
            }
            int count = argumentList.GetArgumentCount();
            int frameBase = argumentList.GetFrameBase() + 1;
            argumentList.BeginScope();
            int i;
            // With three arguments the loop runs for i = 1 and 2 and pushes the slots at frameBase
            // + 1 and frameBase + 2, in call order.
            for (i = 1; i < count; ++i)
            {
                argumentList.PushValue(argumentList.GetValueAt(frameBase + i));
            }
            // The caller's frame object is saved so the procedure runs against the scene, and the
            // caller gets its own back afterwards.
            object previous = argumentList.GetFrameObject();
            argumentList.SetFrameObject(scene);
            bool result = argumentList.GetHost().CallMethod(argumentList, procedure);
            argumentList.SetFrameObject(previous);
            argumentList.EndScope();
            return result;
        }
    }
}
