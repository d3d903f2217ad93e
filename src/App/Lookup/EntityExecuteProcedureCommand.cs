/*
 * Runs a named script procedure from an entity's own script module and forwards any extra call
 * arguments to it. OnExecute resolves the entity and its module, then looks the procedure up by
 * name. If the procedure is missing it logs and returns false. Otherwise it copies the trailing
 * arguments into a new scope and calls the host with the entity installed as frame object. The
 * caller's frame object and the scope are restored afterwards, and the host call's result becomes
 * this call's result.
 */
using App.Drawing;
using App.Logging2;
using Execution;
using db;
using Model;
namespace App.Lookup
{
    public class EntityExecuteProcedureCommand : Function
    {
        public const string EntityExecuteProcedureName = "EntityExecuteProcedure";
        public EntityExecuteProcedureCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            // Index 0 is the entity and index 1 the procedure name; Variadic allows more values
            // after these, and they are forwarded to the procedure.
            this.AddArgument(StringTable.GetString(15004), ValueType.Object);
            this.AddArgument(StringTable.GetString(15026), ValueType.String);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(15062);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = argumentList.GetArgument(0).AsObject() as SceneObject;
            IScriptable scriptable = entity as IScriptable;
            // A null argument, an object that is not IScriptable, and a scriptable entity without
            // a module all return false before any lookup.
            if (scriptable == null || scriptable.ScriptModule == null)
            {
                return false;
            }
            string procedureName = argumentList.GetArgument(1).ToString();
            if (string.IsNullOrEmpty(procedureName))
            {
                return false;
            }
            Procedure procedure = scriptable.ScriptModule.FindScript(procedureName);
            if (procedure == null)
            {
                // The log entry carries both the procedure name and the entity's key, so a failed
                // lookup can be traced to the entity.
                LogSinkRegistry.WriteFormatToDefault(StringTable.GetString(15110), new object[]
                {
                    procedureName,
                    entity.GetKey()
                });
                return false;
            }
            int count = argumentList.GetArgumentCount();
            // Trailing values are read from the frame by slot; with four arguments the loop runs
            // for i = 2 and 3 and pushes the slots at frameBase + 2 and frameBase + 3, in call
            // order.
            int frameBase = argumentList.GetFrameBase() + 1;
            argumentList.BeginScope();
            int i;
            for (i = 2; i < count; ++i)
            {
                argumentList.PushValue(argumentList.GetValueAt(frameBase + i));
            }
            // The caller's frame object is saved so the procedure runs with the entity as frame
            // object, and the caller gets its own back after the call.
            object previous = argumentList.GetFrameObject();
            argumentList.SetFrameObject(entity);
            bool result = argumentList.GetHost().CallMethod(argumentList, procedure);
            argumentList.SetFrameObject(previous);
            argumentList.EndScope();
            return result;
        }
    }
}
