/*
 * Script-callable functions that read or change the scale, origin, angle, tint and playback state
 * of elements found by name under a scene entity, plus a few that take the element object itself
 * as an argument. Each constructor registers argument names and types, and most mark the function
 * variadic so that more name arguments may follow. In OnExecute, most functions first resolve a
 * root entity with SceneHelper.FindEntity, then look up each name argument with
 * FindDescendantByName. Setters apply leading value arguments to every name that resolves, skip
 * names that do not, and still return true. Getters push one result per name and stop with false
 * at the first name that does not resolve. The transform and tint setters call ForEachChild and
 * then UpdateState on each element they change.
 */
namespace App.Lookup
{
    using Geometry = global::Geometry;
    #region SetScaleX实现

    //! set the horizontal scale of the UI
    public class SetScaleXCommand : Execution.Function
    {
        public const string SetScaleXName = "SetScaleX";

        public SetScaleXCommand()
            : base()
        {
            // Argument 0 is the new X scale. The string argument declared after it is the first
            // element name, and Variadic lets further names follow.
            AddArgument(db.StringTable.SearchString(0x00003daa), Execution.ValueType.Float);

            AddArgument(db.StringTable.SearchString(0x00003db8), Execution.ValueType.String); // entity name

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00003dd6);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            // The root entity for all name lookups comes from the runtime. Without it, the call
            // fails before any argument is read.
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            // size.X is fixed for the whole call, while size.Y is refilled for each element from
            // that element's current scale, so only X changes. For example, an element at scale
            // (2, 3) given 0.5 ends at (0.5, 3).
            Geometry.Vector22 size;
            size.X = runtime.GetArgument(0).AsFloat();

            int paramCount = runtime.GetArgumentCount();
            App.Drawing.SchematicElement widget = null;
            int i;

            // Names start at argument 1. A name with no matching SchematicElement is skipped, and
            // the call still returns true.
            for (i = 1; i < paramCount; ++i)
            {
                widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget != null)
                {
                    size.Y = widget.GetScale().Y;
                    widget.SetScale(size);
                    // ForEachChild runs before UpdateState, the same order the other transform
                    // setters in this file use.
                    widget.ForEachChild();
                    widget.UpdateState();
                }
            }

            return true;
        }
    };

    #endregion

    #region SetPositionY实现
    public class SetPositionYCommand : Execution.Function
    {
        public const string SetPositionYName = "SetPositionY";

        public SetPositionYCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00003dec), Execution.ValueType.Float);

            AddArgument(db.StringTable.SearchString(0x00003df8), Execution.ValueType.String); // entity name

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00003e16);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            // Only Y comes from the argument; X is copied from each element's current origin. For
            // example, an element at (10, 20) given 5 moves to (10, 5).
            Geometry.Vector22 position;
            position.Y = runtime.GetArgument(0).AsFloat();

            int paramCount = runtime.GetArgumentCount();
            App.Drawing.SchematicElement widget = null;
            int i;

            // Names start at argument 1, and names that do not resolve are skipped.
            for (i = 1; i < paramCount; ++i)
            {
                widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget != null)
                {
                    position.X = widget.GetOrigin().X;
                    widget.SetOrigin(position);
                    widget.ForEachChild();
                    widget.UpdateState();
                }
            }

            return true;
        }
    };

    #endregion

    #region SetPositionX实现
    public class SetPositionXCommand : Execution.Function
    {
        public const string SetPositionXName = "SetPositionX";

        public SetPositionXCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00003e32), Execution.ValueType.Float);

            AddArgument(db.StringTable.SearchString(0x00003e3e), Execution.ValueType.String); // entity name

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00003e5c);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            // Only X comes from the argument; Y is copied from each element's current origin. For
            // example, an element at (10, 20) given 5 moves to (5, 20).
            Geometry.Vector22 position;
            position.X = runtime.GetArgument(0).AsFloat();

            int paramCount = runtime.GetArgumentCount();
            App.Drawing.SchematicElement widget = null;
            int i;

            // Names start at argument 1, and names that do not resolve are skipped.
            for (i = 1; i < paramCount; ++i)
            {
                widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget != null)
                {
                    position.Y = widget.GetOrigin().Y;
                    widget.SetOrigin(position);
                    widget.ForEachChild();
                    widget.UpdateState();
                }
            }

            return true;
        }
    };
    #endregion

    #region GetScaleX实现
    public class GetScaleXCommand : Execution.Function
    {
        public const string GetScaleXName = "GetScaleX";

        public GetScaleXCommand()
            : base()
        {
            // Only a name argument is declared, so every argument, from index 0 on, is an element
            // name.
            AddArgument(db.StringTable.SearchString(0x00003e78), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.Float);

            Variadic = true;
        }

        public override string GetName()
        {
            return db.StringTable.SearchString(0x00003e96);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            int paramCount = runtime.GetArgumentCount();

            // Pushes one float per name, in argument order. The first name that resolves to
            // nothing ends the call with false, and results already pushed for earlier names are
            // not removed here. For example, with names a, b and c where b is missing, a's X scale
            // is pushed and then false is returned.
            for (int i = 0; i < paramCount; ++i)
            {
                App.Drawing.SchematicElement widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget == null)
                    return false;

                runtime.PushResult().SetFloat(widget.GetScale().X);
            }

            return true;
        }
    };
    public class GetScaleYCommand : Execution.Function
    {
        public const string GetScaleYName = "GetScaleY";

        public GetScaleYCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00003eac), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.Float);

            Variadic = true;
        }

        public override string GetName()
        {
            return db.StringTable.SearchString(0x00003eca);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            int paramCount = runtime.GetArgumentCount();

            // Works the same way as GetScaleX: one Y scale per name in argument order, stopping
            // with false at the first unresolved name.
            for (int i = 0; i < paramCount; ++i)
            {
                App.Drawing.SchematicElement widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget == null)
                    return false;

                runtime.PushResult().SetFloat(widget.GetScale().Y);
            }

            return true;
        }
    };
    #endregion

    #region GetPositionY实现
    public class GetPositionYCommand : Execution.Function
    {
        public const string GetPositionYName = "GetPositionY";

        public GetPositionYCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00003ee0), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.Float);

            Variadic = true;
        }

        public override string GetName()
        {
            return db.StringTable.SearchString(0x00003efe);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            int paramCount = runtime.GetArgumentCount();

            // Pushes each element's origin Y in argument order, returning false at the first name
            // that does not resolve.
            for (int i = 0; i < paramCount; ++i)
            {
                App.Drawing.SchematicElement widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget == null)
                    return false;

                runtime.PushResult().SetFloat(widget.GetOrigin().Y);
            }

            return true;
        }
    };
    #endregion

    #region GetPositionX实现
    public class GetPositionXCommand : Execution.Function
    {
        public const string GetPositionXName = "GetPositionX";

        public GetPositionXCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00003f1a), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.Float);

            Variadic = true;
        }

        public override string GetName()
        {
            return db.StringTable.SearchString(0x00003f38);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            int paramCount = runtime.GetArgumentCount();

            // Pushes each element's origin X in argument order, returning false at the first name
            // that does not resolve.
            for (int i = 0; i < paramCount; ++i)
            {
                App.Drawing.SchematicElement widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget == null)
                    return false;

                runtime.PushResult().SetFloat(widget.GetOrigin().X);
            }

            return true;
        }
    };
    #endregion

    #region GetAngle实现
    public class GetAngleCommand : Execution.Function
    {
        public const string GetAngleName = "GetAngle";

        public GetAngleCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00003f54), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.Float);

            Variadic = true;
        }

        public override string GetName()
        {
            return db.StringTable.SearchString(0x00003f72);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            int paramCount = runtime.GetArgumentCount();

            // Pushes each element's angle in argument order, returning false at the first name
            // that does not resolve.
            for (int i = 0; i < paramCount; ++i)
            {
                App.Drawing.SchematicElement widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget == null)
                    return false;

                runtime.PushResult().SetFloat(widget.GetAngle());
            }

            return true;
        }
    };
    #endregion

    #region SetColor实现
    //! set the tint color of the UI

    public class SetColorCommand : Execution.Function
    {
        public const string SetColorName = "SetColor";

        public SetColorCommand()
            : base()
        {
            // Arguments 0 to 3 are the red, green, blue and alpha values, and the element names
            // follow from argument 4.
            AddArgument(db.StringTable.SearchString(0x00003f86), Execution.ValueType.Float);
            AddArgument(db.StringTable.SearchString(0x00003f96), Execution.ValueType.Float);
            AddArgument(db.StringTable.SearchString(0x00003faa), Execution.ValueType.Float);
            AddArgument(db.StringTable.SearchString(0x00003fbc), Execution.ValueType.Float);
            AddArgument(db.StringTable.SearchString(0x00003fd0), Execution.ValueType.String); // entity name

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00003fee); 
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            Core2.Color2 color = Core2.Color2.White;
            // Each channel value is clamped into the range 0 to 1 before it is set. For example,
            // 1.4 becomes 1, -0.2 becomes 0, and 0.25 stays 0.25.
            color.RedFraction(System.Math.Max(System.Math.Min(runtime.GetArgument(0).AsFloat(), 1.0f), 0.0f));
            color.GreenFraction(System.Math.Max(System.Math.Min(runtime.GetArgument(1).AsFloat(), 1.0f), 0.0f));
            color.BlueFraction(System.Math.Max(System.Math.Min(runtime.GetArgument(2).AsFloat(), 1.0f), 0.0f));
            color.AlphaFraction(System.Math.Max(System.Math.Min(runtime.GetArgument(3).AsFloat(), 1.0f), 0.0f));

            int paramCount = runtime.GetArgumentCount();
            App.Drawing.SceneObject image = null;
            int i;

            // Names start at argument 4, after the four channel values. The lookup asks for
            // SceneObject rather than the SchematicElement type the transform setters ask for.
            for (i = 4; i < paramCount; ++i)
            {
                image = entity.FindDescendantByName<App.Drawing.SceneObject>(runtime.GetArgument(i).ToString());
                if (image != null)
                {
                    // The same color value is applied to every element that resolves. Names that
                    // do not resolve are skipped.
                    image.SetTint(color);
                    image.ForEachChild();
                    image.UpdateState();
                }
            }

            return true;
        }
    };
    #endregion

    #region SetAngle实现
    //! set the angle of the UI
    public class SetAngleCommand : Execution.Function
    {
        public const string SetAngleName = "SetAngle";

        public SetAngleCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00004002), Execution.ValueType.Float);

            AddArgument(db.StringTable.SearchString(0x00004016), Execution.ValueType.String); // entity name

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004034);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);

            if (entity == null)
                return false;

            // A single angle from argument 0 is applied to every named element, and the names
            // follow from argument 1.
            float angle = runtime.GetArgument(0).AsFloat();

            int paramCount = runtime.GetArgumentCount();
            App.Drawing.SchematicElement widget = null;
            int i;

            for (i = 1; i < paramCount; ++i)
            {
                widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget != null)
                {
                    widget.SetAngle(angle);
                    widget.ForEachChild();
                    widget.UpdateState();
                }
            }

            return true;
        }
    };

    #endregion

    #region SetScale实现
    public class SetScaleCommand : Execution.Function
    {
        public const string SetScaleName = "SetScale";

        public SetScaleCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00004048), Execution.ValueType.Float);

            AddArgument(db.StringTable.SearchString(0x00004056), Execution.ValueType.Float);

            AddArgument(db.StringTable.SearchString(0x00004064), Execution.ValueType.String); // entity name

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004082);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            // Both axes come from arguments 0 and 1 and replace the whole scale, unlike SetScaleX,
            // which keeps each element's Y. Names start at argument 2.
            Geometry.Vector22 size;
            size.X = runtime.GetArgument(0).AsFloat();
            size.Y = runtime.GetArgument(1).AsFloat();

            int paramCount = runtime.GetArgumentCount();
            App.Drawing.SchematicElement widget = null;
            int i;

            for (i = 2; i < paramCount; ++i)
            {
                widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget != null)
                {
                    widget.SetScale(size);
                    widget.ForEachChild();
                    widget.UpdateState();
                }
            }

            return true;
        }
    };

    #endregion

    #region SetPosition实现
    public class SetPositionCommand : Execution.Function
    {
        public const string SetPositionName = "SetPosition";

        public SetPositionCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00004096), Execution.ValueType.Float);

            AddArgument(db.StringTable.SearchString(0x000040a2), Execution.ValueType.Float);

            AddArgument(db.StringTable.SearchString(0x000040ae), Execution.ValueType.String); // entity name

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x000040cc);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            // Both coordinates come from arguments 0 and 1 and replace the whole origin. Names
            // start at argument 2.
            Geometry.Vector22 position;
            position.X = runtime.GetArgument(0).AsFloat();
            position.Y = runtime.GetArgument(1).AsFloat();

            int paramCount = runtime.GetArgumentCount();
            App.Drawing.SchematicElement widget = null;
            int i;

            for (i = 2; i < paramCount; ++i)
            {
                widget = entity.FindDescendantByName<App.Drawing.SchematicElement>(runtime.GetArgument(i).ToString());
                if (widget != null)
                {
                    widget.SetOrigin(position);
                    widget.ForEachChild();
                    widget.UpdateState();
                }
            }

            return true;
        }
    };
    #endregion

    #region EntityIsPlay实现

    public class EntityIsPlayCommand : Execution.Function
    {
        public const string EntityIsPlayName = "EntityIsPlay";

        public EntityIsPlayCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x000040e6), Execution.ValueType.Object);

            ReturnTypes.Add(Execution.ValueType.Boolean);

            Variadic = true;
        }

        public override string GetName()
        {
            return db.StringTable.SearchString(0x000040fc);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            // The arguments here are scene objects themselves, not names, so no root entity is
            // looked up. With no arguments at all, the call fails.
            int paramCount = runtime.GetArgumentCount();
            if (paramCount > 0)
            {
                for (int i = 0; i < paramCount; ++i)
                {
                    // A null argument, or one that is not a SceneObject, ends the call with false.
                    // Results already pushed for earlier arguments are not removed here.
                    App.Drawing.SceneObject entity = runtime.GetArgument(i).AsObject() as App.Drawing.SceneObject;
                    if (entity == null)
                        return false;

                    runtime.PushResult().SetBool(entity.IsPlay);
                }

                return true;
            }
            else
                return false;
        }
    };

    #endregion

    #region 播放类属性执行器实现

    /// <summary>
    /// 判断实体是否正在播放的执行器。
    /// [输入] 实体名称; [输出] 是否正在播放;
    /// </summary>
    public class IsPlayCommand : Execution.Function
    {
        public const string IsPlayName = "IsPlay";

        public IsPlayCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00004118), Execution.ValueType.String);

            ReturnTypes.Add(Execution.ValueType.Boolean);

            Variadic = true;
        }

        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004136);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            int paramCount = runtime.GetArgumentCount();

            // Pushes one boolean per name, read from the IsPlay of the descendant found. A missing
            // name stops the call with false.
            for (int i = 0; i < paramCount; ++i)
            {
                App.Drawing.SceneObject ent = entity.FindDescendantByName<App.Drawing.SceneObject>(runtime.GetArgument(i).ToString());
                if (ent == null)
                    return false;

                runtime.PushResult().SetBool(ent.IsPlay);
            }

            return true;
        }
    };

    /// <summary>
    /// 执行指定实体上的指定过程。
    /// [输入] 实体名称, 过程函数名称; [输出] 无;
    /// </summary>
    public class ExecuteProcedureCommand : Execution.Function
    {
        public const string ExecuteProcedureName = "ExecuteProcedure";

        public ExecuteProcedureCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00004146), Execution.ValueType.String);

            AddArgument(db.StringTable.SearchString(0x00004164), Execution.ValueType.String);

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004188);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            // Argument 0 names the target descendant, and the root variable is reused to hold it
            // from here on.
            entity = entity.FindDescendantByName<App.Drawing.SceneObject>(runtime.GetArgument(0).ToString());

            if (entity == null)
            {
                // A missing target is logged with its name before the call fails. By contrast, a
                // target that is not scriptable and an empty procedure name both fail without
                // logging.
                App.Logging2.LogSinkRegistry.WriteFormatToDefault(db.StringTable.SearchString(0x000041ac), new object[] { runtime.GetArgument(0).ToString() });

                return false;
            }

            Execution.IScriptable deployment = entity as Execution.IScriptable;
            if (deployment == null)
                return false;

            string procedureName = runtime.GetArgument(1).ToString();
            if (string.IsNullOrEmpty(procedureName))
                return false;

            // The procedure is looked up by name in the target's script module. If it is not
            // found, the procedure name and the target's key are logged before failing.
            Model.Procedure proc = deployment.ScriptModule.FindScript(procedureName);
            if (proc == null)
            {
                App.Logging2.LogSinkRegistry.WriteFormatToDefault(db.StringTable.SearchString(0x000041ec), new object[] { procedureName, entity.GetKey() });

                return false;
            }

            int paramCount = runtime.GetArgumentCount();

            // Marks where this call's arguments sit on the value stack, one past the frame base;
            // the loop below reads argument i at iCalleeParamStart + i.
            int iCalleeParamStart = runtime.GetFrameBase() + 1;

            // BeginScope and EndScope bracket the forwarded values and the call. No return
            // statement comes between them.
            runtime.BeginScope();

            int i;

            // Arguments from index 2 on are pushed in order as the procedure's own arguments. For
            // example, calling with a target, a procedure name, 7 and 8 pushes 7 and then 8.
            for (i = 2; i < paramCount; ++i)
            {
                runtime.PushValue(runtime.GetValueAt(iCalleeParamStart + i));
            }

            // The frame object is switched to the target entity only for the call and put back
            // before the scope closes, so the caller's frame object is unchanged once the call
            // returns normally.
            object oldCaller = runtime.GetFrameObject();

            runtime.SetFrameObject(entity);

            bool success = runtime.GetHost().CallMethod(runtime, proc);

            runtime.SetFrameObject(oldCaller);

            runtime.EndScope();

            // The result is whatever CallMethod reported for the procedure.
            return success;
        }
    };

    /// <summary>
    /// 强制实体播放（重头开始）.
    /// [输入] 剧本索引，实体名称; [输出] 无;
    /// </summary>
    public class ForcePlayCommand : Execution.Function
    {
        public const string ForcePlayName = "ForcePlay";

        public ForcePlayCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00004264), Execution.ValueType.Int);

            AddArgument(db.StringTable.SearchString(0x00004278), Execution.ValueType.String);

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004296);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            // The int argument is cast to uint. In the default unchecked context, a negative value
            // wraps around; for example, -1 becomes 4294967295.
            uint playIndex = (uint)runtime.GetArgument(0).AsInt();

            int paramCount = runtime.GetArgumentCount();
            App.Drawing.SceneObject ent = null;
            int i;

            // Names start at argument 1. Each name that resolves is played from playIndex, and
            // names that do not resolve are skipped.
            for (i = 1; i < paramCount; ++i)
            {
                ent = entity.FindDescendantByName<App.Drawing.SceneObject>(runtime.GetArgument(i).ToString());
                if (ent != null)
                {
                    // An element that is already playing is halted before it is played
                    // forward again from frame playIndex, so that playback restarts there.
                    if (ent.IsPlay)
                        ent.Halt();

                    ent.PlayForward(playIndex);
                }
            }

            return true;
        }
    };

    /// <summary>
    /// 强制更新实体状态
    /// [输入] 实体名称; [输出] 无;
    /// </summary>
    public class UpdateStateCommand : Execution.Function
    {
        public const string UpdateStateName = "UpdateState";

        public UpdateStateCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x000042ac), Execution.ValueType.String);

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x000042ca);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            App.Drawing.SceneObject entity = SceneHelper.FindEntity(runtime);
            if (entity == null)
                return false;

            int paramCount = runtime.GetArgumentCount();
            App.Drawing.SceneObject ent = null;
            int i;

            // Every argument, from index 0 on, is a name. Each resolved element gets
            // UpdateState(false), names that do not resolve are skipped, and the call returns
            // true.
            for (i = 0; i < paramCount; ++i)
            {
                ent = entity.FindDescendantByName<App.Drawing.SceneObject>(runtime.GetArgument(i).ToString());
                if (ent != null)
                    ent.UpdateState(false);
            }

            return true;
        }
    };

    /// <summary>
    /// 强制更新实体状态（对象版本）
    /// [输入] 实体对象; [输出] 无;
    /// </summary>
    public class EntityUpdateStateCommand : Execution.Function
    {
        public const string EntityUpdateStateName = "EntityUpdateState";

        public EntityUpdateStateCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x000042e4), Execution.ValueType.Object);

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x000042fa);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            // Only argument 0 is read. A null value, or one that is not a SceneObject, fails the
            // call.
            App.Drawing.SceneObject entity = runtime.GetArgument(0).AsObject() as App.Drawing.SceneObject;
            if (entity == null)
                return false;

            entity.UpdateState();

            return true;
        }
    };

    /// <summary>
    /// 直接设置元素的旋转角度(对象版本)。
    /// [输入] 实体对象，角度; [输出] 无;
    /// </summary>
    public class EntitySetAngleCommand : Execution.Function
    {
        public const string EntitySetAngleName = "EntitySetAngle";

        /// <summary>
        /// Unlike its neighbours, this constructor does not set Variadic; it declares just the
        /// object and the angle.
        /// </summary>
        public EntitySetAngleCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x00004320), Execution.ValueType.Object);

            AddArgument(db.StringTable.SearchString(0x00004336), Execution.ValueType.Float);
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x0000434a);
        }

        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            // The element arrives as an object argument. Anything that is not a SchematicElement
            // fails the call before the angle is read.
            App.Drawing.SchematicElement widget = runtime.GetArgument(0).AsObject() as App.Drawing.SchematicElement;
            if (widget == null)
                return false;

            widget.SetAngle(runtime.GetArgument(1).AsFloat());
            widget.ForEachChild();
            // Unlike SetAngle, this passes false to UpdateState.
            widget.UpdateState(false);

            return true;
        }
    };

    /// <summary>
    /// 直接获取元素的旋转角度(对象版本)。
    /// [输入] 实体对象; [输出] 角度;
    /// </summary>
    public class EntityGetAngleCommand : Execution.Function
    {
        public const string EntityGetAngleName = "EntityGetAngle";

        public EntityGetAngleCommand()
            : base()
        {
            AddArgument(db.StringTable.SearchString(0x0000436a), Execution.ValueType.Object);

            ReturnTypes.Add(Execution.ValueType.Float);

            Variadic = true;
        }

        //! get the name of this executor
        public override string GetName()
        {
            return db.StringTable.SearchString(0x00004380);
        }

        //! execute this executor with given runtime environment
        //! each executor defines how to use the runtime environment
        protected override bool OnExecute(Execution.ScriptContext runtime)
        {
            int paramCount = runtime.GetArgumentCount();

            // Each argument is an element object, and one angle is pushed per argument. The first
            // argument that is not a SchematicElement ends the call with false, and a call with no
            // arguments fails as well.
            if (paramCount >= 1)
            {
                for (int i = 0; i < paramCount; ++i)
                {
                    App.Drawing.SchematicElement widget = runtime.GetArgument(i).AsObject() as App.Drawing.SchematicElement;
                    if (widget == null)
                        return false;

                    runtime.PushResult().SetFloat(widget.GetAngle());
                }
                return true;
            }

            return false;
        }
    };

    #endregion
}
