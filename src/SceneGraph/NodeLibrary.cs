/*
 * Scene graph script commands for cloning, reparenting, naming, listing children, searching by
 * name, reading parent and module, and refreshing node state, registered together in the Nodes
 * library. Most commands take SceneNode arguments directly. FindNode and UpdateState first resolve
 * a root through NodeLibrary.ResolveNodeTarget from the context's frame object and fail when none
 * is found. GetName and GetChildren push one result per node and fail on the first argument that
 * is not a SceneNode.
 */
using App.Drawing;
using App.Logging2;
using Elements;
using Execution;

namespace SceneGraph
{
    public partial class CloneFunction : Function
    {
        public const string CloneKey = "Clone";
        public CloneFunction()
        {
            AddArgument(kFuncParamNode, ValueType.Object);
        }

        public override string GetName()
        {
            return CloneKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneNode node = context.GetArgument(0).AsObject() as SceneNode;
            if (node == null)
            {
                return false;
            }

            // Clone needs an existing parent because the copy is added under it as a sibling; a
            // node with no parent cannot be cloned this way.
            SceneNode parent = node.GetParent();
            if (parent == null)
            {
                return false;
            }

            // The result of Clone must be a SceneNode, or the call fails. No result is pushed, so
            // the copy is only reachable through the parent.
            SceneNode clone = node.Clone() as SceneNode;

            if (clone == null)
            {
                return false;
            }

            parent.AddChild(clone);
            return true;
        }
    }


    public partial class SetParentFunction : Function
    {
        public const string SetParentKey = "SetParent";
        public SetParentFunction()
        {
            AddArgument(kFuncParamNode, ValueType.Object);
            AddArgument("parent", ValueType.Object);
        }

        public override string GetName()
        {
            return SetParentKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneNode node = context.GetArgument(0).AsObject() as SceneNode;
            if (node == null)
            {
                return false;
            }
            SceneNode newParent = context.GetArgument(1).AsObject() as SceneNode;
            if (newParent == null)
            {
                return false;
            }

            // A node without a parent fails here, before anything is removed.
            SceneNode oldParent = node.GetParent();
            if (oldParent == null)
            {
                return false;
            }

            // The node is removed from its old parent before it is added to the new one, then
            // refreshed in its new place. If both parents are the same node, the child is removed
            // and added back.
            oldParent.RemoveChild(node);
            newParent.AddChild(node);
            node.UpdateState();

            return true;
        }
    }


    public partial class GetNameFunction : Function
    {
        public const string GetNameKey = "GetName";
        public GetNameFunction()
        {
            AddArgument(kFuncParamNode, ValueType.Object);
            GetReturnTypes().Add(ValueType.String);
            Variadic = true;
        }

        public override string GetName()
        {
            return GetNameKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // One name per argument, in order, taken from GetKey. A non-node argument fails the
            // call after the earlier names were pushed.
            int count = context.GetArgumentCount();
            for (int index = 0; index < count; index++)
            {
                SceneNode node = context.GetArgument(index).AsObject() as SceneNode;
                if (node == null)
                {
                    return false;
                }

                context.PushResult().SetString(node.GetKey());
            }
            return true;
        }
    }


    public partial class GetChildrenFunction : Function
    {
        public const string GetChildrenKey = "GetChildren";
        public GetChildrenFunction()
        {
            AddArgument(kFuncParamNode, ValueType.Object);
            GetReturnTypes().Add(ValueType.Object);
            Variadic = true;
        }

        public override string GetName()
        {
            return GetChildrenKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            // With no arguments the call fails without logging.
            if (count > 0)
            {
                for (int index = 0; index < count; index++)
                {
                    SceneNode node = context.GetArgument(index).AsObject() as SceneNode;
                    if (node == null)
                    {
                        LogSinkRegistry.WriteFormatToDefault("Invalid Node Param: {0}", new object[] { context.GetArgument(index).ToString() });
                        return false;
                    }

                    // Each node's children collection is pushed as one object, not spread into
                    // separate results.
                    context.PushResult().SetObject(node.GetChildren());
                }

                return true;
            }
            return false;
        }
    }


    public partial class FindNodeFunction : Function
    {
        public const string FindNodeKey = "FindNode";
        public FindNodeFunction()
        {
            AddArgument("nodeName", ValueType.String);
            GetReturnTypes().Add(ValueType.Object);
            Variadic = true;
        }

        public override string GetName()
        {
            return FindNodeKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // Names are searched under the root resolved from the frame object, not under an
            // argument node.
            SceneNode root = NodeLibrary.ResolveNodeTarget(context);
            if (root == null)
            {
                return false;
            }

            int count = context.GetArgumentCount();

            for (int index = 0; index < count; index++)
            {
                // Each name pushes its match or null, so results line up with names; FindNode("a",
                // "b") pushes two results even if neither name exists.
                SceneObject found = root.FindDescendantByName<SceneObject>(context.GetArgument(index).ToString());
                context.PushResult().SetObject(found);
            }

            return true;
        }
    }


    public partial class GetParentFunction : Function
    {
        public const string GetParentKey = "GetParent";
        public GetParentFunction()
        {
            AddArgument(kFuncParamNode, ValueType.Object);
            GetReturnTypes().Add(ValueType.Object);
        }

        public override string GetName()
        {
            return GetParentKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneNode node = context.GetArgument(0).AsObject() as SceneNode;
            if (node != null)
            {
                // A node with no parent pushes null and still succeeds.
                context.PushResult().SetObject(node.GetParent());
                return true;
            }
            return false;
        }
    }


    public partial class GetModuleFunction : Function
    {
        public const string GetModuleKey = "GetModule";
        public GetModuleFunction()
        {
            AddArgument(kFuncParamNode, ValueType.Object);
            GetReturnTypes().Add(ValueType.Object);
        }

        public override string GetName()
        {
            return GetModuleKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneNode node = context.GetArgument(0).AsObject() as SceneNode;
            if (node != null)
            {
                // Pushes the node's Module; only a non-node argument fails the call.
                context.PushResult().SetObject(node.Module);
                return true;
            }
            return false;
        }
    }


    public partial class NodeLibrary : FunctionLibrary
    {

        protected const string NodesKey = "Nodes";

        /// <summary>
        /// Each function is stored under its own GetName, so the order of these calls does not
        /// affect lookup.
        /// </summary>
        public NodeLibrary() : base(NodesKey)
        {
            TryRegister(new CloneFunction());
            TryRegister(new SetParentFunction());
            TryRegister(new GetNameFunction());
            TryRegister(new GetChildrenFunction());
            TryRegister(new FindNodeFunction());
            TryRegister(new GetParentFunction());
            TryRegister(new GetModuleFunction());
            TryRegister(new UpdateStateFunction());
        }

        /// <summary>
        /// If the frame object is a SceneNode, this returns its Module's Root, or null when the
        /// node has no Module. If it is an Element, this returns that element's Root. Anything else
        /// returns null.
        /// </summary>
        static public SceneNode ResolveNodeTarget(ScriptContext context)
        {
            SceneNode target = context.GetFrameObject() as SceneNode;
            if (target != null)
            {
                if (target.Module == null)
                {
                    return null;
                }

                target = target.Module.Root;
            }
            else
            {
                Element element = context.GetFrameObject() as Element;
                if (element == null)
                {
                    return null;
                }

                target = element.Root;
            }

            return target;
        }
    }


    public partial class UpdateStateFunction : Function
    {
        public const string UpdateStateKey = "UpdateState";
        public UpdateStateFunction()
        {
            AddArgument(kFuncParamNode, ValueType.Object);
            Variadic = true;
        }

        public override string GetName()
        {
            return UpdateStateKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // The resolved root is only checked for null, which makes the call fail when the
            // script has neither a node nor an element frame.
            SceneNode root = NodeLibrary.ResolveNodeTarget(context);
            if (root == null)
            {
                return false;
            }


            int count = context.GetArgumentCount();
            SceneNode node = null;

            for (int index = 0; index < count; index++)
            {
                // Arguments that are not SceneNodes are skipped silently. Each node gets
                // UpdateState(false), and no results are pushed.
                node = context.GetArgument(index).AsObject() as SceneNode;
                if (node != null)
                {
                    node.UpdateState(false);
                }
            }
            return true;
        }
    }
}
