/*
 * Script commands that read and set 2D positions of scene objects in world space or relative to
 * another object, set a child set's fps, and read an entity's module. Positions come from
 * GetWorldFacing and are pushed as X and then Y floats. Both relative commands invert a world
 * matrix into a buffer rented from AffineSolver and return that buffer on every exit after
 * renting. The inverse is multiplied through a Matrix2 cast.
 */
using App.Drawing;
using Components;
using Execution;
using Geometry;

// 场景处理
namespace App.Lookup
{
    public partial class GetWorldPositionFunction : Function
    {
        public const string GetWorldPositionKey = "GetWorldPosition";
        public GetWorldPositionFunction()
        {
            // The first argument is declared as a string; the entity itself is resolved from the
            // whole context by SceneHelper.FindEntity.
            AddArgument(kFuncParamObject, ValueType.String);
            GetReturnTypes().Add(ValueType.Float);
            GetReturnTypes().Add(ValueType.Float);

        }

        public override string GetName()
        {
            return GetWorldPositionKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // A null entity fails the call before any name is looked up.
            SceneObject entity = SceneHelper.FindEntity(context);

            if (entity == null)
            {
                return false;
            }

            int count = context.GetArgumentCount();

            // The loop starts at argument 0, so every argument is used as a descendant name.
            for (int index = 0; index < count; index++)
            {
                SchematicElement element = entity.FindDescendantByName<SchematicElement>(context.GetArgument(index).ToString());

                // Only matching SchematicElements push an X, Y pair. If no name matches, nothing
                // is pushed and Validate fails the call for having fewer than two results.
                if (element != null)
                {
                    Vector22 position = element.GetWorldFacing();
                    context.PushResult().SetFloat(position.X);
                    context.PushResult().SetFloat(position.Y);
                }
            }

            return true;
        }

    }


    public partial class EntityGetWorldPositionFunction : Function
    {
        public const string EntityGetWorldPositionKey = "EntityGetWorldPosition";
        public EntityGetWorldPositionFunction()
        {
            AddArgument(kFuncParamObject, ValueType.Object);
            GetReturnTypes().Add(ValueType.Float);
            GetReturnTypes().Add(ValueType.Float);

        }

        public override string GetName()
        {
            return EntityGetWorldPositionKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // This takes the object directly rather than searching by name, and pushes exactly one
            // X, Y pair.
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;

            if (entity == null)
            {
                return false;
            }

            Vector22 position = entity.GetWorldFacing();
            context.PushResult().SetFloat(position.X);
            context.PushResult().SetFloat(position.Y);

            return true;
        }

    }


    public partial class EntitySetFpsFunction : Function
    {
        public const string EntitySetFpsKey = "EntitySetFps";
        public EntitySetFpsFunction()
        {
            AddArgument(kFuncParamObject, ValueType.Object);
            AddArgument(kFuncParamFps, ValueType.Float);
        }

        public override string GetName()
        {
            return EntitySetFpsKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;

            if (entity == null)
            {
                return false;
            }

            DataValue fps = context.GetArgument(1);
            // The float is cast to Distance before it is passed to SetFps on the entity's child
            // set.
            entity.GetChildSet().SetFps((Distance)fps.AsFloat());
            return true;
        }
    }


    public partial class EntityGetRelationPositionFunction : Function
    {
        public const string EntityGetRelationPositionKey = "EntityGetRelationPosition";
        public EntityGetRelationPositionFunction()
        {
            AddArgument("src", ValueType.Object);
            AddArgument("rel", ValueType.Object);

            GetReturnTypes().Add(ValueType.Float);
            GetReturnTypes().Add(ValueType.Float);
        }

        public override string GetName()
        {
            return EntityGetRelationPositionKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneObject source = context.GetArgument(0).AsObject() as SceneObject;
            if (source == null)
            {
                return false;
            }

            SceneObject relative = context.GetArgument(1).AsObject() as SceneObject;
            if (relative == null)
            {
                return false;
            }

            // The source's world point is later mapped into the relative object's space.
            Vector22 position = source.GetWorldFacing();
            // The rented matrix receives the inverse and must go back through ReturnMatrix on both
            // exits below.
            Matrix3x3 inverse = AffineSolver.RentMatrix();
            // A non-invertible world transform on the relative object fails the call after the
            // buffer is returned.
            if (relative.GetWorldPosition().TryInvert(inverse) == false)
            {
                AffineSolver.ReturnMatrix(inverse);
                return false;
            }

            // The inverse is cast to Matrix2 before the multiply, and the buffer is returned
            // before any result is pushed.
            Vector22 local = (Matrix2)inverse * position;
            AffineSolver.ReturnMatrix(inverse);

            context.PushResult().SetFloat(local.X);
            context.PushResult().SetFloat(local.Y);
            return true;

        }

    }


    public partial class EntitySetRelationPositionFunction : Function
    {

        public const string EntitySetRelationPositionKey = "EntitySetRelationPosition";
        public EntitySetRelationPositionFunction()
        {
            AddArgument("src", ValueType.Object);
            AddArgument(kFuncParamX, ValueType.Float);
            AddArgument(kFuncParamY, ValueType.Float);
            AddArgument("rel", ValueType.Object);
        }

        public override string GetName()
        {
            return EntitySetRelationPositionKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // The moved object must be a SchematicElement whose parent is a SceneObject, because
            // the new origin is computed in the parent's space.
            SchematicElement element = context.GetArgument(0).AsObject() as SchematicElement;
            if (element == null)
            {
                return false;
            }

            SceneObject parent = element.GetParent() as SceneObject;
            if (parent == null)
            {
                return false;
            }

            Vector22 local;
            local.X = context.GetArgument(1).AsFloat();
            local.Y = context.GetArgument(2).AsFloat();

            SceneObject relative = context.GetArgument(3).AsObject() as SceneObject;
            if (relative == null)
            {
                return false;
            }

            // X and Y are given in the relative object's space, and its world transform maps them
            // to a world point.
            Vector22 world = relative.GetWorldPosition() * local;

            Matrix3x3 inverse = AffineSolver.RentMatrix();
            // Inverting the parent's world transform takes that world point back into the parent's
            // space; if the parent cannot be inverted, the call fails after returning the buffer.
            if (parent.GetWorldPosition().TryInvert(inverse) == false)
            {
                AffineSolver.ReturnMatrix(inverse);
                return false;
            }

            // After the origin is set, ForEachChild and UpdateState run before the rented matrix
            // is returned.
            element.SetOrigin((Matrix2)inverse * world);
            element.ForEachChild();
            element.UpdateState();

            AffineSolver.ReturnMatrix(inverse);
            return true;
        }
    }


    public partial class EntityGetModuleFunction : Function
    {
        public const string EntityGetModuleKey = "EntityGetModule";

        public EntityGetModuleFunction()
        {
            AddArgument(kFuncParamObject, ValueType.Object);
            ReturnTypes.Add(ValueType.Object);
        }

        public override string GetName()
        {
            return EntityGetModuleKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // An argument that is not a SceneObject fails the call without logging; otherwise the
            // entity's Module is pushed as an object.
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;
            if (entity != null)
            {
                context.PushResult().SetObject(entity.Module);
                return true;
            }

            return false;
        }
    }



}
