/*
 * Models draggable swap triggers, script-callable game and dialog commands, a slot-based item
 * inventory, and a two-level variable store. When a SwapTrigger is pressed, it shows a tooltip
 * carrying a FrameEvent payload and starts a drag. Another trigger accepts the drop only if its
 * target frame equals the offset in the payload, and then the two triggers exchange captions and
 * frames. SlotPack keeps an ordered list of Slot objects whose positions match their slot indices,
 * and it stacks item amounts into them. VariableContainer answers lookups from its local
 * VariableTable first and falls back to the scope collection, creating a local copy when a scope
 * variable is first touched.
 */
using System;
using System.Collections.Generic;

namespace Beams
{
    //! Image
    public class FrameEvent : Presentation.IDragTarget
    {
        /// <summary>
        /// Type name that GetTypeName returns for every drag payload.
        /// </summary>
        public const string ImageKey = "image";
        protected string spriteName;
        protected uint frame;
        protected uint frameOffset;
        //! Construction
        public FrameEvent(string name, uint frameIndex, uint offset)
        {
            spriteName = string.Empty;
            frame = System.UInt32.MaxValue;
            spriteName = name;
            frame = frameIndex;
            frameOffset = offset;
        }
        /// <summary>
        /// Returns the same sprite name as GetSpriteName, typed as object for callers that take an
        /// untyped value.
        /// </summary>
        public object GetSpriteNameObject()
        {
            return spriteName;
        }
        public string GetSpriteName() { return spriteName; }
        public uint Frame { get { return frame; } }
        public uint GetFrameOffset() { return frameOffset; }
        public string GetTypeName()
        {
            return ImageKey;
        }
        /// <summary>
        /// Restores the "no payload" sentinels: an empty name, frame UInt32.MaxValue and offset
        /// zero.
        /// </summary>
        public void Reset()
        {
            spriteName = string.Empty;
            frame = System.UInt32.MaxValue;
            frameOffset = 0;
        }
    }
}
namespace Beams
{
    //! Swap class
    public class SwapTrigger : App.Drawing.ImageWidget,
                               Presentation.IDragHost, Presentation.DropTarget, Execution.IScriptable
    {
        /// <summary>
        /// Type name that GetTypeName reports for swap triggers.
        /// </summary>
        public const string SwapKey = "swap";
        //! Construction
        protected Model.ScriptContainer scriptModule = new Model.ScriptContainer();
        /// <summary>
        /// Only triggers with an equal target frame can exchange images. OnEngaged sends this value
        /// as the payload offset, and OnDragEnter compares it with the hovered trigger's own value.
        /// </summary>
        protected uint targetFrame;
        protected bool enabled;
        protected string startScript;
        protected string stopScript;
        protected string hitScript;
        protected string swapScript;
        /// <summary>
        /// Hover flag that IsDragOver returns. OnDragEnter sets it and OnDragLeave clears it.
        /// </summary>
        protected bool swapping;
        /// <summary>
        /// Names for the six trigger attributes. A name's position here plus 10 gives its attribute
        /// index.
        /// </summary>
        private static readonly Data2.AttributeNameTable AttributeNames;
        public SwapTrigger()
        {
            enabled = true;
            startScript = string.Empty;
            stopScript = string.Empty;
            hitScript = string.Empty;
            swapScript = string.Empty;
        }
        //! Get ScriptModule
        public Model.ScriptContainer ScriptModule { get { return scriptModule; } }
        public uint GetTargetFrame() { return targetFrame; }
        public void SetTargetFrame(uint id) { targetFrame = id; }
        public bool GetEnabled4() { return enabled; }
        public void SetEnabled4(bool value) { enabled = value; }
        public string GetStartScript() { return startScript; }
        public void SetStartScript(string value) { startScript = value; }
        public string GetStopScript() { return stopScript; }
        public void SetStopScript(string value) { stopScript = value; }
        public string GetHitScript() { return hitScript; }
        public void SetHitScript(string value) { hitScript = value; }
        public string GetSwapScript() { return swapScript; }
        public void SetSwapScript(string value) { swapScript = value; }
        //////////////////////////////////////////////////////////////////////////
        public override string GetTypeName()
        {
            return SwapKey;
        }
        /// <summary>
        /// Registers the script container, runs the base setup, and then clears the locked and
        /// selectable flags. It also resets every trigger field to the values that
        /// IsDefaultAttribute treats as default, so a fresh trigger serialises none of them.
        /// </summary>
        public override void Expose()
        {
            Add(scriptModule);
            base.Expose();
            LockedFlag.Base = false;
            SelectableFlag.Base = false;
            targetFrame = 0;
            enabled = true;
            startScript = string.Empty;
            stopScript = string.Empty;
            hitScript = string.Empty;
            swapScript = string.Empty;
        }
        /// <summary>
        /// Copies the trigger fields only when the source is a SwapTrigger, but always delegates to
        /// the base copy. The hover flag is not copied.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable source)
        {
            SwapTrigger that = source as SwapTrigger;
            if (that != null)
            {
                targetFrame = that.targetFrame;
                enabled = that.enabled;
                startScript = that.startScript;
                stopScript = that.stopScript;
                hitScript = that.hitScript;
                swapScript = that.swapScript;
            }
            return base.Copy(source);
        }
        /// <summary>
        /// Copies into a new instance, so a clone carries the scripts, target frame and enabled
        /// flag.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new SwapTrigger().Copy(this);
        }
        /// <summary>
        /// A point hits the trigger only if the base widget accepts it and the image is visibly
        /// opaque there, so clicks on transparent pixels pass through.
        /// </summary>
        public override bool AcceptsPoint(Geometry.Vector22 point)
        {
            if (!base.AcceptsPoint(point))
                return false;

            return IsPlacementValid(point);
        }

        public override void OnEngaged(Input.PointerEvent msg, Geometry.Vector22 point)
        {
            base.OnEngaged(msg, point);
            // The payload carries the caption as sprite name, ItemIndex as frame and targetFrame
            // as offset. The drag starts only when the tooltip controller reports that it showed.
            if (Presentation.TooltipController.Instance.Show(this, new FrameEvent(CaptionText, ItemIndex, targetFrame), ImageTexture, ResolveAlignment()))
                StartDrag();
        }

        public override int GetAttributeIndex(string attrName)
        {
            // Local names map to indices 10 to 15. For example, the name at table position 2 gives
            // index 12. Unknown names fall through to the base widget.
            int nResultIdx = AttributeNames.IndexOf(attrName);
            if (nResultIdx >= 0)
                return nResultIdx + 10;
            return base.GetAttributeIndex(attrName);
        }

        public override string GetAttributeName(int index)
        {
            // Only indices 10 to 15 map back to this table, shifted down by 10. All others belong
            // to the base.
            if (index >= 10 && index < 16)
                return AttributeNames.GetName(index - 10);
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount()
        {
            // Reports 16 so that the six local attributes fit after the base range that ends below
            // 10.
            return 16;
        }
        public override bool SetAttribute(int index,
                                          Serialization.AttributeReader varSrc)
        {
            // Each trigger attribute reads one typed value into its field. Unmatched indices go to
            // the base reader.
            switch ((SwapTriggerAttribute)index)
            {
                case SwapTriggerAttribute.TargetFrame: targetFrame = Serialization.ReaderExtensions.ReadUInt32(varSrc); return true;
                case SwapTriggerAttribute.Enabled: enabled = Serialization.ReaderExtensions.ReadBool(varSrc); return true;
                case SwapTriggerAttribute.StartScript: startScript = Serialization.ReaderExtensions.ReadString(varSrc); return true;
                case SwapTriggerAttribute.StopScript: stopScript = Serialization.ReaderExtensions.ReadString(varSrc); return true;
                case SwapTriggerAttribute.HitScript: hitScript = Serialization.ReaderExtensions.ReadString(varSrc); return true;
                case SwapTriggerAttribute.SwapScript: swapScript = Serialization.ReaderExtensions.ReadString(varSrc); return true;
                default: return base.SetAttribute(index, varSrc);
            }
        }
        public override bool GetAttribute(int index, Serialization.AttributeWriter varDst)
        {
            // Writes the matching field. Unmatched indices are left to the base writer.
            switch ((SwapTriggerAttribute)index)
            {
                case SwapTriggerAttribute.TargetFrame:
                    varDst.Write(targetFrame);
                    return true;
                case SwapTriggerAttribute.Enabled:
                    varDst.Write(enabled);
                    return true;
                case SwapTriggerAttribute.StartScript:
                    varDst.Write(startScript);
                    return true;
                case SwapTriggerAttribute.StopScript:
                    varDst.Write(stopScript);
                    return true;
                case SwapTriggerAttribute.HitScript:
                    varDst.Write(hitScript);
                    return true;
                case SwapTriggerAttribute.SwapScript:
                    varDst.Write(swapScript);
                    return true;
                default: return base.GetAttribute(index, varDst);
            }
        }
        /// <summary>
        /// The defaults agree with Expose: empty scripts, enabled true, and locked and selectable
        /// false. Indices not named below are reinterpreted as base attribute kinds.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            switch ((SwapTriggerAttribute)index)
            {
                case SwapTriggerAttribute.SwapScript: return string.IsNullOrEmpty(swapScript);
                case SwapTriggerAttribute.Enabled: return enabled;
                case SwapTriggerAttribute.StartScript: return string.IsNullOrEmpty(startScript);
                case SwapTriggerAttribute.StopScript: return string.IsNullOrEmpty(stopScript);
                case SwapTriggerAttribute.HitScript: return string.IsNullOrEmpty(hitScript);
                default:
                    switch ((App.Drawing.AttributeKind)index)
                    {
                        // Expose sets locked to false, so only a true value counts as changed.
                        case App.Drawing.AttributeKind.Locked: return LockedFlag.Base == false;
                        case App.Drawing.AttributeKind.Selectable: return SelectableFlag.Base == false;
                        default: return base.IsDefaultAttribute(index);
                    }
            }
        }

        //! Drag started
        public virtual void StartDrag()
        {
            // The trigger hides itself while its image is dragged. OnDragCancelled and
            // OnDropCompleted show it again.
            SetSelfVisible(false);
            // The start script runs with no arguments, after the trigger has hidden itself.
            scriptModule.RunScript(this, startScript, new object[0]);
        }
        //! Drag stopped
        public virtual void OnDragCancelled(Presentation.ViewState sender)
        {
            SetSelfVisible(true);
            // A cancelled drag shows the trigger again before it runs the stop script, so the
            // script sees the trigger visible.
            scriptModule.RunScript(this, stopScript, new object[0]);
        }
        //! Hit
        public virtual void OnDropCompleted(Presentation.ViewState sender)
        {
            SetSelfVisible(true);
            // A completed drop also restores visibility, then runs the hit script without
            // arguments.
            scriptModule.RunScript(this, hitScript, new object[0]);
        }
        /// <summary>
        /// Left empty so subclasses can react while a drag moves over the trigger.
        /// </summary>
        public virtual void OnDragOver(Presentation.ViewState sender)
        {
        }

        //! Drag entered
        public virtual void OnDragEnter(Presentation.ViewState sender)
        {
            // Hover state is set before the checks, so IsDragOver reports true even when the
            // drop is not allowed.
            swapping = true;
            // The drop is enabled only when the trigger is enabled in the world and the dragged
            // page has the expected type name. Otherwise the ready state is left unchanged.
            if (WorldEnabled && sender.GetCurrentPage().GetTypeName() == db.StringTable.Get(77914))
            {
                FrameEvent executant = sender.GetCurrentPage() as FrameEvent;
                // An image is accepted only by a trigger with the same target frame. For example,
                // a payload with offset 3 makes only triggers whose targetFrame is 3 ready.
                if (executant == null || targetFrame != executant.GetFrameOffset())
                    return;
                sender.SetIsReady(true);
            }
        }
        //! Drag left
        public virtual void OnDragLeave(Presentation.ViewState sender)
        {
            // Clears both the hover flag and the sender's ready state, undoing what OnDragEnter
            // set.
            swapping = false;
            sender.SetIsReady(false);
        }

        //! Swap with the dragged image
        public virtual void OnDragDropped(Presentation.ViewState sender)
        {
            // A drop onto the trigger that started the drag does nothing, so no script runs and
            // nothing is exchanged.
            if (sender.GetNavigator() == this)
                return;

            FrameEvent hover = sender.GetCurrentPage() as FrameEvent;
            // This trigger's caption and current frame are saved before they are overwritten, so
            // they can be handed to the source trigger.
            string localString = CaptionText;
            uint localInt = Director.Frame;
            // The enabled flag gates only the caption exchange. Frames are exchanged either way.
            if (enabled)
                SetText(hover.GetSpriteName());
            // Moves to the frame carried in the payload, which is the source trigger's ItemIndex.
            GoToFrame(hover.Frame);

            // The navigator is the widget the drag came from. The exchange back happens only when
            // that widget is a SwapTrigger.
            SwapTrigger theInvoker = sender.GetNavigator() as SwapTrigger;
            if (theInvoker != null)
            {
                if (enabled)
                    theInvoker.SetText(localString);
                theInvoker.GoToFrame(localInt);
            }

            // The swap script receives the source trigger as its only argument. That argument is
            // null when the source is not a SwapTrigger.
            scriptModule.RunScript(this, swapScript, new object[] { theInvoker });
        }

        /// <summary>
        /// Explicit interface implementation, so the flag is reachable only through a DropTarget
        /// reference.
        /// </summary>
        bool Presentation.DropTarget.IsDragOver()
        {
            return swapping;
        }
        public bool IsPlacementValid(Geometry.Vector22 point)
        {
            // Without a texture nothing can be hit-tested, so every point is rejected.
            if (ImageTexture == null)
                return false;
            // The matrix is rented from a shared pool. It is returned below on both the success
            // and the failure paths.
            Geometry.Matrix3x3 matrix = Geometry.AffineSolver.RentMatrix();
            // The origin, Y axis and X axis are paired with renderer vertices 0, 3 and 1. The
            // solved transform relates the quad's corners to unit image coordinates.
            Geometry.Vector22[] source = new Geometry.Vector22[] { AxisVectors.Origin, AxisVectors.UnitY, AxisVectors.UnitX };
            Geometry.Vector22[] target = new Geometry.Vector22[] { Renderer.GetVertex0().AsPoint(), Renderer.GetVertex3().AsPoint(), Renderer.GetVertex1().AsPoint() };
            bool result = false;
            // If no affine transform can be solved, the result stays false and the point is
            // rejected.
            if (Geometry.AffineSolver.ComputeAffine(matrix, source, target))
                result = IsWithinReach((Geometry.Matrix2)matrix * point);
            Geometry.AffineSolver.ReturnMatrix(matrix);
            return result;
        }
        public bool IsWithinReach(Geometry.Vector22 point)
        {
            if (ImageTexture == null || ImageTexture.Image() == null)
                return false;
            // Sampling needs an Interpolator image. Any other image type rejects the point.
            Core2.Interpolator sampler = ImageTexture.Image() as Core2.Interpolator;
            if (sampler == null)
                return false;
            // The point hits only where the sampled alpha fraction exceeds 0.05. A sample at
            // exactly 0.05 is rejected, while 0.06 is accepted.
            return sampler.ComputeFromPoint(point).AlphaFraction() > 0.05f;
        }
        /// <summary>
        /// Builds the name table once per process, before any trigger uses it.
        /// </summary>
        static SwapTrigger()
        {
            AttributeNames = new Data2.AttributeNameTable(new string[]
            {
                db.StringTable.Get(77928),
                db.StringTable.Get(77948),
                db.StringTable.Get(77972),
                db.StringTable.Get(78008),
                db.StringTable.Get(78046),
                db.StringTable.Get(78084)
            });
        }
    }
}
namespace Dialogs
{
    //! Hide the info dialog
    public class HideInfoCommand : Execution.Function
    {
        /// <summary>
        /// Name under which the command is registered. GetName returns the same text.
        /// </summary>
        public const string HideInfoDialogKey = "HideInfoDialog";
        public HideInfoCommand()
        {
        }
        //! get name
        public override string GetName() { return "HideInfoDialog"; }

        //! Execute
        protected override bool OnExecute(Execution.ScriptContext context)
        {
            App.Windows.InfoDialog.Show();
            // Returns true unconditionally. The other commands in this namespace return false when
            // a lookup fails.
            return true;
        }
    }
}
namespace Dialogs
{
    //! Show the info dialog with a text
    public class ShowInfoCommand : Execution.Function
    {
        public const string ShowInfoDialogKey = "ShowInfoDialog";
        public ShowInfoCommand()
        {
            // Declares a single string argument, which OnExecute reads as argument 0.
            AddArgument(db.StringTable.Get(78816), Execution.ValueType.String);
        }
        //! get name
        public override string GetName() { return "ShowInfoDialog"; }

        //! Execute
        protected override bool OnExecute(Execution.ScriptContext context)
        {
            // The argument is converted with ToString, so a non-string value is shown as its text
            // form.
            App.Windows.InfoDialog.OpenWithText(context.GetArgument(0).ToString());
            return true;
        }
    }
}
namespace GameActions
{
    //! Data Script Restart Belt
    public class BeltRestartCommand : Execution.Function
    {
        public const string BeltRestartKey = "BeltRestart";
        public BeltRestartCommand()
        {
            // Argument 0 is the belt's name. The declared Boolean return is pushed only on
            // success.
            AddArgument(db.StringTable.Get(78870), Execution.ValueType.String);
            ReturnTypes.Add(Execution.ValueType.Boolean);
        }
        //! get name
        public override string GetName() { return "BeltRestart"; }

        //! Execute
        protected override bool OnExecute(Execution.ScriptContext context)
        {
            // The name is searched under the root scene of the calling frame. With no scene, the
            // call fails without pushing a result.
            App.Drawing.SceneObject theScene = SceneLookup.FindScene(context);
            if (theScene == null)
                return false;
            Beams.ConveyorBelt theBelt = theScene.FindDescendantByName<Beams.ConveyorBelt>(context.GetArgument(0).ToString());
            if (theBelt == null)
                return false;
            // Resets the belt's anchors and then pushes true. A missing belt returns false and
            // pushes nothing.
            theBelt.ResetAnchors();
            context.PushResult().SetBool(true);
            return true;
        }
    }
}
namespace GameActions
{
    //! Puzzle Restart Belt
    public class PuzzleRestartCommand : Execution.Function
    {
        public const string PuzzleRestartKey = "PuzzleRestart";
        public PuzzleRestartCommand()
        {
            // Argument 0 names the puzzle board to restart.
            AddArgument(db.StringTable.Get(78914), Execution.ValueType.String);
            ReturnTypes.Add(Execution.ValueType.Boolean);
        }
        //! get name
        public override string GetName() { return "PuzzleRestart"; }

        //! Execute
        protected override bool OnExecute(Execution.ScriptContext context)
        {
            App.Drawing.SceneObject theScene = SceneLookup.FindScene(context);
            if (theScene == null)
                return false;
            Beams.PuzzleBoard thePuzzle = theScene.FindDescendantByName<Beams.PuzzleBoard>(context.GetArgument(0).ToString());
            if (thePuzzle == null)
                return false;
            // Only marks the board for rebuilding. Any rebuild work happens later, wherever the
            // flag is read.
            thePuzzle.SetNeedsRebuild(true);
            context.PushResult().SetBool(true);
            return true;
        }
    }
}
namespace GameActions
{
    public class VertexGetEnableCommand : Execution.Function
    {
        public const string VertexGetEnableKey = "Maze.Vertex.GetEnable";
        public VertexGetEnableCommand()
        {
            // Argument 0 is the maze object and argument 1 is the vertex position.
            AddArgument(db.StringTable.Get(78962), Execution.ValueType.Object);
            AddArgument(db.StringTable.Get(78984), Execution.ValueType.Int);
            ReturnTypes.Add(Execution.ValueType.Boolean);
        }
        //! get name
        public override string GetName() { return "Maze.Vertex.GetEnable"; }

        //! Execute
        protected override bool OnExecute(Execution.ScriptContext context)
        {
            // A non-maze argument fails the call without a result.
            Beams.MazeNetwork maze = context.GetArgument(0).AsObject() as Beams.MazeNetwork;
            if (maze == null)
                return false;
            int n = context.GetArgument(1).AsInt();
            // A position with no vertex yields null, which also fails the call. Only an existing
            // vertex pushes its active flag.
            Maze.Graph.Vertex g = maze.GetVertices().GetItemAt(n);
            if (g == null)
                return false;
            context.PushResult().SetBool(g.GetIsActive());
            return true;
        }
    }
}
namespace GameActions
{
    public class VertexSetEnableCommand : Execution.Function
    {
        public const string VertexSetEnableKey = "Maze.Vertex.SetEnable";
        public VertexSetEnableCommand()
        {
            // Takes the maze, the vertex position and the new active flag. No return type is
            // declared, so nothing is pushed.
            AddArgument(db.StringTable.Get(79062), Execution.ValueType.Object);
            AddArgument(db.StringTable.Get(79084), Execution.ValueType.Int);
            AddArgument(db.StringTable.Get(79116), Execution.ValueType.Boolean);
        }
        //! get name
        public override string GetName() { return "Maze.Vertex.SetEnable"; }

        //! Execute
        protected override bool OnExecute(Execution.ScriptContext context)
        {
            Beams.MazeNetwork maze = context.GetArgument(0).AsObject() as Beams.MazeNetwork;
            if (maze == null)
                return false;
            int n = context.GetArgument(1).AsInt();
            Maze.Graph.Vertex g = maze.GetVertices().GetItemAt(n);
            if (g == null)
                return false;
            // Sets the vertex's active flag from argument 2 and reports success.
            g.SetIsActive(context.GetArgument(2).AsBool());
            return true;
        }
    }
}
namespace GameActions
{
    //! Scene lookup for game script functions
    public class SceneLookup : Execution.FunctionLibrary
    {
        /// <summary>
        /// Library name passed to the base class. The commands below are registered under it.
        /// </summary>
        protected const string SceneTypeKey = "GameKit.Scene";

        public SceneLookup() : base(SceneTypeKey)
        {
            // Registers the belt, puzzle and maze vertex commands when the library is created.
            TryRegister(new BeltRestartCommand());
            TryRegister(new PuzzleRestartCommand());
            TryRegister(new VertexGetEnableCommand());
            TryRegister(new VertexSetEnableCommand());
        }
        /// <summary>
        /// Resolves the scene that the commands search. A SceneObject frame object resolves to its
        /// Root, cast to SceneObject. A Sequence resolves to its GetRoot result. Any other frame
        /// object gives null.
        /// </summary>
        public static App.Drawing.SceneObject FindScene(Execution.ScriptContext context)
        {
            App.Drawing.SceneObject theScene = context.GetFrameObject() as App.Drawing.SceneObject;
            if (theScene != null)
            {
                // The result is null if the root is not a SceneObject, and callers treat that as
                // failure.
                theScene = theScene.Root as App.Drawing.SceneObject;
            }
            else
            {
                App.Drawing.Sequence theSequence = context.GetFrameObject() as App.Drawing.Sequence;
                if (theSequence == null)
                    return null;
                theScene = theSequence.GetRoot();
            }
            return theScene;
        }
    }
}
namespace Inventory2
{
    //! Game package
    public class SlotPack<TSlot> : Data2.NodeContainer
        where TSlot : Slot, new()
    {
        /// <summary>
        /// Sentinel meaning "no pack id". The constructor uses the same value.
        /// </summary>
        public const uint InvalidId = System.UInt32.MaxValue;
        public const string PackKey = "pack";
        //! Construction
        protected uint packId;
        /// <summary>
        /// Ordered slots. A slot's index is meant to equal its position, which both Add and
        /// ResizeSlots keep true when they append.
        /// </summary>
        protected System.Collections.Generic.List<TSlot> slots;
        /// <summary>
        /// Type name of TSlot, taken once per closed generic type from a temporary instance in the
        /// static constructor.
        /// </summary>
        public static readonly string ItemTypeName;
        private static readonly Data2.AttributeNameTable AttributeNames;
        public SlotPack()
        {
            slots = new System.Collections.Generic.List<TSlot>();
            packId = System.UInt32.MaxValue;
        }
        /////////////////////////////////////////////////////countable
        public override int Count { get { return slots.Count; } }
        //! Get id
        public uint GetPackId() { return packId; }
        //! Set id
        public void SetPackId(uint id) { packId = id; }
        public override string GetTypeName()
        {
            return PackKey;
        }

        /// <summary>
        /// Empties the list after the base disposal. The slot objects themselves are not disposed
        /// here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            slots.Clear();
        }
        public override Data2.ICopyable Copy(Data2.ICopyable source)
        {
            // Makes this pack the same length as the source, then copies slot by slot. Slot.Copy
            // leaves slotIndex alone, so every slot keeps the index that matches its own position.
            SlotPack<TSlot> that = source as SlotPack<TSlot>;
            if (that != null)
            {
                int nNum = that.Count;
                ResizeSlots(nNum);
                for (uint i = 0; i < nNum; ++i)
                {
                    TSlot nuSlot = GetSlot(i);
                    nuSlot.Copy(that.GetSlot(i));
                }
            }
            return base.Copy(source);
        }
        public override Data2.ICopyable Clone()
        {
            return new SlotPack<TSlot>().Copy(this);
        }
        /// <summary>
        /// Creates a new TSlot when the requested type is the slot type name or is empty. Any other
        /// type name gets null, so the container can only hold slots.
        /// </summary>
        public override Data2.ICopyable Allocate(string typeStr)
        {
            if (typeStr == SlotPack<TSlot>.ItemTypeName || string.IsNullOrEmpty(typeStr))
                return System.Activator.CreateInstance<TSlot>();
            else return null;
        }
        public override string[] GetItemTypeNames()
        {
            return new string[] { SlotPack<TSlot>.ItemTypeName };
        }
        /// <summary>
        /// Objects that are not TSlot are refused. An accepted slot gets the next position as its
        /// index, for example 3 when three slots already exist, before it is appended and handed to
        /// the base.
        /// </summary>
        public override bool Add(Data2.ICopyable item)
        {
            TSlot slot = item as TSlot;
            if (slot == null)
                return false;
            slot.SetSlotIndex((uint)slots.Count);
            slots.Add(slot);
            return base.Add(item);
        }
        public override System.Collections.IEnumerator GetEnumerator()
        {
            return slots.GetEnumerator();
        }
        public override void Clear()
        {
            slots.Clear();
        }

        /// <summary>
        /// Only the pack id attribute is local. It takes index 0, and unknown names go to the base.
        /// </summary>
        public override int GetAttributeIndex(string attrName)
        {
            int nResultIdx = AttributeNames.IndexOf(attrName);
            if (nResultIdx >= 0)
                return nResultIdx;
            return base.GetAttributeIndex(attrName);
        }

        public override string GetAttributeName(int index)
        {
            // Index 0 is the only local attribute. All other indices belong to the base.
            if (index >= 0 && index < 1)
                return AttributeNames.GetName(index);
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount()
        {
            return 1;
        }
        public override bool SetAttribute(int index,
                                          Serialization.AttributeReader varSrc)
        {
            switch ((SlotPackAttribute)index)
            {
                // The index attribute is accepted without reading a value, so loading leaves
                // packId as it was.
                case SlotPackAttribute.index: return true;
                default: return base.SetAttribute(index, varSrc);
            }
        }
        public override bool GetAttribute(int index, Serialization.AttributeWriter varDst)
        {
            switch ((SlotPackAttribute)index)
            {
                case SlotPackAttribute.index:
                    // Saving writes the pack id under the index attribute.
                    varDst.Write(packId);
                    return true;
                default: return base.GetAttribute(index, varDst);
            }
        }
        public override bool IsDefaultAttribute(int index)
        {
            switch ((SlotPackAttribute)index)
            {
                // Never reported as default, so the pack id is always included.
                case SlotPackAttribute.index: return false;
                default: return base.IsDefaultAttribute(index);
            }
        }

        /////////////////////////////////////////
        public bool ResizeSlots(int newSize)
        {
            // Resizing to the current size changes nothing.
            if (slots.Count == newSize)
                return true;

            // Shrinking removes slots from the end, so the remaining slots keep their indices.
            if (slots.Count > newSize)
            {
                // Resize smaller
                for (int i = slots.Count - 1; i >= newSize; --i)
                    slots.RemoveAt(i);
            }
            else
            {
                // Resize larger
                if (slots.Capacity < newSize)
                    slots.Capacity = newSize;
                // Growing appends new slots whose index equals their position. For example,
                // growing from 2 to 5 creates slots with indices 2, 3 and 4.
                for (uint i = (uint)slots.Count; i < (uint)newSize; ++i)
                {
                    TSlot theNewSlot;
                    {
                        TSlot nuSlot = System.Activator.CreateInstance<TSlot>();
                        nuSlot.SetSlotIndex(i);
                        theNewSlot = nuSlot;
                    }
                    slots.Add(theNewSlot);
                }
            }
            // Reports success in every case.
            return true;
        }
        public uint AddSlot()
        {
            // The old count becomes the new slot's index. With 3 slots, the list grows to 4 and
            // the method returns 3.
            int index = slots.Count;
            ResizeSlots(index + 1);
            return (uint)index;
        }
        public TSlot GetSlot(uint i)
        {
            // An index past the end yields null instead of throwing, and every caller below checks
            // for it.
            if (i >= slots.Count)
                return default(TSlot);
            return slots[(int)i];
        }
        public bool DisposeSlot(uint i)
        {
            TSlot nuSlot = GetSlot(i);
            if (nuSlot == null)
                return false;
            // The slot is disposed but stays in the list at the same position.
            nuSlot.Dispose();
            return true;
        }
        /// <summary>
        /// aid selects the slot by index, ib is the item id and idid is the amount to add. The
        /// result is what the slot actually took, or 0 for a bad index.
        /// </summary>
        public uint AddAmountToSlot(uint aid, uint ib, uint idid)
        {
            TSlot slotInstans = GetSlot(aid);
            if (slotInstans == null)
                return 0;
            return slotInstans.AddAmount(ib, idid);
        }
        /// <summary>
        /// aid is the slot index and ib the amount. The result is the amount actually removed,
        /// capped by what the slot holds.
        /// </summary>
        public uint RemoveAmountFromSlot(uint aid, uint ib)
        {
            TSlot slotInstans = GetSlot(aid);
            if (slotInstans == null)
                return 0;
            return slotInstans.RemoveAmount(ib);
        }
        /// <summary>
        /// aid is the item id and ib the amount. The method first tries a slot already tagged with
        /// the item, then the first empty slot, and finally appends a new slot, so it always
        /// returns a slot. It can hold less than ib when maxAmount caps it.
        /// </summary>
        public TSlot AddItem(uint aid, uint ib)
        {
            TSlot slotInstans = FindSlotByItem(aid);
            if (slotInstans == null)
                slotInstans = FindEmptySlot();
            if (slotInstans == null)
            {
                uint idx = AddSlot();
                slotInstans = GetSlot(idx);
            }

            slotInstans.AddAmount(aid, ib);

            return slotInstans;
        }
        /// <summary>
        /// Only slots tagged with the item id are used. If none is found, the result is null. The
        /// returned slot can now hold less, or nothing.
        /// </summary>
        public TSlot RemoveItem(uint aid, uint ib)
        {
            TSlot slotInstans = FindSlotByItem(aid);
            if (slotInstans == null)
                return default(TSlot);

            // remove
            slotInstans.RemoveAmount(ib);

            return slotInstans;
        }
        public TSlot FindSlotByItem(uint theItemId)
        {
            // Returns the first slot whose item id matches. This includes a slot whose amount has
            // dropped to 0, because RemoveAmount keeps the id.
            return slots.Find(theSlot => theSlot.GetItemId() == theItemId);
        }
        public TSlot FindEmptySlot()
        {
            System.Collections.Generic.List<TSlot> l_ref_1 = slots;
            System.Predicate<TSlot> condition = theSlot => theSlot.IsEmpty();
            return l_ref_1.Find(condition);
        }
        /// <summary>
        /// Moves contents forward into empty slots without reordering the occupied ones. For
        /// example, [A, empty, empty, B] becomes [A, B, empty, empty]. The method returns true if
        /// anything moved.
        /// </summary>
        public bool CompactSlots()
        {
            bool bNeedCompact = false;
            int nCount = slots.Count;
            for (int i = 0; i < slots.Count; ++i)
            {
                Slot xSlot = slots[i];

                // Find available
                if (xSlot.IsEmpty())
                {
                    // Search for occupied
                    Slot yslot = null;
                    // Finds the first occupied slot after position i. yslot is cleared after each
                    // empty slot, so it stays null when none is found.
                    for (int j = i + 1; j < nCount; ++j)
                    {
                        yslot = slots[j];
                        if (!yslot.IsEmpty())
                            break;
                        yslot = null;
                    }
                    // No occupied slot follows position i, so every later slot is empty and the
                    // pass can stop.
                    if (yslot == null)
                        break;

                    // Fill available and Clean
                    bNeedCompact = true;
                    // Copies the item id, amount and capacity into the empty slot, then resets the
                    // source so it becomes empty. Both slots keep their indices.
                    xSlot.Copy(yslot);
                    yslot.ResetSlot();
                }
            }
            return bNeedCompact;
        }

        /// <summary>
        /// Counts only the slots that hold a known item in a nonzero amount.
        /// </summary>
        public int CountOccupied()
        {
            int size = 0;
            foreach (TSlot slot in slots)
            {
                if (!slot.IsEmpty())
                    size++;
            }
            return size;
        }
        static SlotPack()
        {
            // Creates a throwaway TSlot only to read its type name, which Allocate and
            // GetItemTypeNames then compare against.
            TSlot tempSlot = System.Activator.CreateInstance<TSlot>();
            SlotPack<TSlot>.ItemTypeName = tempSlot.GetTypeName();
            AttributeNames = new Data2.AttributeNameTable(new string[]
            {
                db.StringTable.Get(79224)
            });
        }
    }
}
namespace Inventory2
{
    //! Game slot
    public class Slot : Data2.TypedObject
    {
        /// <summary>
        /// UInt32.MaxValue is the sentinel for "no index" here and for "no item" in itemId.
        /// </summary>
        public const uint NoneIndex = System.UInt32.MaxValue;
        public const uint MaxAmount = System.UInt32.MaxValue;
        public const string SlotKey = "slot";
        //! Construction
        protected uint slotIndex;
        /// <summary>
        /// UInt32.MaxValue means no item. A slot with an item id but zero amount still counts as
        /// empty.
        /// </summary>
        protected uint itemId;
        protected uint amount;
        /// <summary>
        /// Capacity used to cap AddAmount. The default UInt32.MaxValue leaves adds effectively
        /// uncapped.
        /// </summary>
        protected uint maxAmount;
        //! Member functions
        private static readonly Data2.AttributeNameTable AttributeNames;
        public Slot()
        {
            slotIndex = System.UInt32.MaxValue;
            itemId = System.UInt32.MaxValue;
            maxAmount = System.UInt32.MaxValue;
            // Expose clears the item fields and leaves slotIndex at its sentinel.
            Expose();
        }
        //! Get Id
        public uint GetSlotIndex() { return slotIndex; }
        //! Set Id
        public void SetSlotIndex(uint id) { slotIndex = id; }
        //! Get item ID
        public uint GetItemId() { return itemId; }
        //! slot is empty(id==INVLID) or itemNum == 0
        public bool IsEmpty()
        {
            // Either missing piece, the item id or a nonzero amount, makes the slot count as
            // empty.
            return ((itemId == System.UInt32.MaxValue) || (amount == 0));
        }
        //! slot is valid
        public bool HasSlotIndex()
        {
            // A slot has a usable index unless it still holds the sentinel.
            return !(slotIndex == System.UInt32.MaxValue);
        }

        //! Get item num
        public uint GetAmount()
        {
            // The amount is hidden as 0 when there is no item id, even if a nonzero amount was
            // loaded.
            if (itemId == System.UInt32.MaxValue)
                return 0;
            return amount;
        }
        //! Get item num capacity
        public uint GetMaxAmount()
        {
            return maxAmount;
        }
        //! Set item num capacity
        public void SetMaxAmount(uint num)
        {
            // Capacity never drops below the current amount. With amount 7, SetMaxAmount(5) sets
            // the capacity to 7, while SetMaxAmount(9) sets it to 9.
            if (amount > num)
                maxAmount = amount;
            else
                maxAmount = num;
        }

        public override string GetTypeName()
        {
            return SlotKey;
        }
        /// <summary>
        /// Clears the item id, amount and capacity to their defaults. slotIndex is kept, so
        /// ResetSlot leaves the slot's position intact.
        /// </summary>
        public virtual void Expose()
        {
            itemId = System.UInt32.MaxValue;
            amount = 0;
            maxAmount = System.UInt32.MaxValue;
        }
        /// <summary>
        /// Copies only the item id, amount and capacity. slotIndex stays with the receiving slot,
        /// which CompactSlots and SlotPack.Copy depend on.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable source)
        {
            Slot that = source as Slot;
            if (that != null)
            {
                itemId = that.itemId;
                amount = that.amount;
                maxAmount = that.maxAmount;
            }
            return base.Copy(source);
        }
        public override Data2.ICopyable Clone()
        {
            return new Slot().Copy(this);
        }
        /// <summary>
        /// Each of the four names maps to its table position, 0 to 3.
        /// </summary>
        public override int GetAttributeIndex(string attrName)
        {
            int nResultIdx = AttributeNames.IndexOf(attrName);
            if (nResultIdx >= 0)
                return nResultIdx;
            return base.GetAttributeIndex(attrName);
        }
        public override string GetAttributeName(int index)
        {
            if (index >= 0 && index < 4)
                return AttributeNames.GetName(index);
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount()
        {
            return 4;
        }
        public override bool SetAttribute(int index,
                                          Serialization.AttributeReader varSrc)
        {
            switch ((SlotAttribute)index)
            {
                // The index attribute is accepted without reading a value, so loading does not
                // change slotIndex.
                case SlotAttribute.index: return true;
                case SlotAttribute.itemid: itemId = Serialization.ReaderExtensions.ReadUInt32(varSrc); return true;
                case SlotAttribute.itemnum: amount = Serialization.ReaderExtensions.ReadUInt32(varSrc); return true;
                case SlotAttribute.itemnumratio: maxAmount = Serialization.ReaderExtensions.ReadUInt32(varSrc); return true;
                default: return base.SetAttribute(index, varSrc);
            }
        }
        public override bool GetAttribute(int index, Serialization.AttributeWriter varDst)
        {
            switch ((SlotAttribute)index)
            {
                case SlotAttribute.index:
                    varDst.Write(slotIndex);
                    return true;
                case SlotAttribute.itemid:
                    varDst.Write(itemId);
                    return true;
                case SlotAttribute.itemnum:
                    varDst.Write(amount);
                    return true;
                case SlotAttribute.itemnumratio:
                    varDst.Write(maxAmount);
                    return true;
                default: return base.GetAttribute(index, varDst);
            }
        }
        public override bool IsDefaultAttribute(int index)
        {
            switch ((SlotAttribute)index)
            {
                // The index is never default, so it is always included. The other attributes are
                // default when they hold the values Expose sets.
                case SlotAttribute.index: return false;
                case SlotAttribute.itemid: return itemId == System.UInt32.MaxValue;
                case SlotAttribute.itemnum: return amount == 0;
                case SlotAttribute.itemnumratio: return maxAmount == System.UInt32.MaxValue;
                default: return base.IsDefaultAttribute(index);
            }
        }

        //! Release
        public void ResetSlot()
        {
            // Disposes the slot and then restores the empty defaults through Expose. CompactSlots
            // uses this to clear a slot it has just moved.
            Dispose();
            Expose();
        }

        //! Returns the amount actually added
        public uint AddAmount(uint newItemId, uint increNum)
        {
            // An empty slot is claimed for the new item, with its amount cleared. This also
            // replaces a stale id left behind after removals.
            if (IsEmpty())
            {
                itemId = newItemId;
                amount = 0;
            }
            // A slot holding a different item refuses the add and reports 0.
            if (itemId != newItemId)
                return 0;

            uint old = amount;
            uint res = amount + increNum;
            // The total is capped at capacity. With amount 3, capacity 10 and an add of 9, the
            // total would be 12, so the amount becomes 10 and the method returns 7.
            if (res <= maxAmount)
                amount = res;
            else
                amount = maxAmount;
            return amount - old;
        }
        //! Returns the amount actually removed
        public uint RemoveAmount(uint decreNum)
        {
            // empty
            if (IsEmpty())
                return 0;

            // Removal is clamped to the held amount. With amount 4, a request of 10 returns 4 and
            // leaves 0. The item id stays, but the slot now counts as empty.
            if (amount < decreNum)
                decreNum = amount;
            amount -= decreNum;
            return decreNum;
        }
        static Slot()
        {
            // Builds the four attribute names once for all slots.
            AttributeNames = new Data2.AttributeNameTable(new string[]
            {
                db.StringTable.Get(79244),
                db.StringTable.Get(79252),
                db.StringTable.Get(79270),
                db.StringTable.Get(79284)
            });
        }
    }
}
namespace VariableScopes
{
    //! Scoped variables with a local table
    public class VariableContainer
    {
        public VariableContainer()
        {
            // The scope store is the outer source of variables, and the table holds this
            // container's local entries.
            scopeStore = new VariableTree.VariableCollection();
            variableTable = new VariableModel.VariableTable();
        }
        //! Get variable set
        public VariableTree.VariableCollection GetScopeStore() { return scopeStore; }
        //! Get local variables
        public VariableModel.VariableTable GetVariableTable() { return variableTable; }
        //! Lookup a variable, creating it when missing
        public VariableModel.VariableLeaf GetOrCreateVariable(string name)
        {
            VariableModel.VariableLeaf nd;
            // A local entry always wins, so repeated lookups return the same leaf.
            if (variableTable.TryGetItem(name, out nd))
                return nd;

            VariableTree.Variable source;
            VariableModel.VariableLeaf nu = new VariableModel.VariableLeaf();
            nu.SetKey(name);
            nd = nu;
            // When the scope holds the name, the new local leaf starts with CopyFrom of the scope
            // variable's data. Otherwise its data stays at the leaf's defaults. Later writes
            // change only the local leaf.
            if (scopeStore.TryFindVariable(name, out source))
                nd.GetData().CopyFrom(source.GetData());
            // If the table refuses the leaf, the leaf is disposed and the caller gets null. Every
            // caller below turns that into failure.
            if (!variableTable.AddItem(nd))
            {
                nd.Dispose();
                return null;
            }
            return nd;
        }
        /// <summary>
        /// Unlike GetOrCreateVariable, an unknown name fails here without creating an empty local
        /// entry. A local entry is made only when the scope holds the name.
        /// </summary>
        public bool TryGetValue(string name, out Components.DataValue value)
        {
            VariableModel.VariableLeaf rv;
            if (variableTable.TryGetItem(name, out rv))
            {
                value = rv.GetData();
                return true;
            }

            VariableTree.Variable source;
            if (!scopeStore.TryFindVariable(name, out source))
            {
                value = null;
                return false;
            }
            VariableModel.VariableLeaf g_sh1 = new VariableModel.VariableLeaf();
            g_sh1.SetKey(name);
            rv = g_sh1;
            // Starts the local copy from the scope variable's data, as GetOrCreateVariable does.
            rv.GetData().CopyFrom(source.GetData());
            if (!variableTable.AddItem(rv))
            {
                rv.Dispose();
                value = null;
                return false;
            }
            value = rv.GetData();
            return true;
        }
        public bool SetValue(string name, Components.DataValue value)
        {
            // Creates the local entry if needed, so setting an unknown name adds it to the table.
            VariableModel.VariableLeaf nd = GetOrCreateVariable(name);
            if (nd == null)
                return false;
            // The result of TryAssignValue is not checked. The method reports true once the entry
            // exists.
            nd.GetData().TryAssignValue(value);
            return true;
        }
        public Components.DataValue GetValue(string name)
        {
            // Creates the entry if it is missing, so a new name returns default data rather than
            // null. Null comes back only when the table refuses the name.
            VariableModel.VariableLeaf doc = GetOrCreateVariable(name);
            if (doc == null)
                return null;
            return doc.GetData();
        }
        public bool AppendValue(string name, Components.DataValue defaultVar)
        {
            VariableModel.VariableLeaf leaf = GetOrCreateVariable(name);
            if (leaf == null)
                return false;
            // Combines defaultVar into the stored value in place through DataValue.AddInPlace.
            Components.DataValue.AddInPlace(leaf.GetData(), defaultVar);
            return true;
        }
        public bool PrependValue(string name, Components.DataValue defaultVar)
        {
            VariableModel.VariableLeaf doc = GetOrCreateVariable(name);
            if (doc == null)
                return false;
            // Combines defaultVar into the stored value in place through
            // DataValue.SubtractInPlace.
            Components.DataValue.SubtractInPlace(doc.GetData(), defaultVar);
            return true;
        }
        //! Merge matching variables into one value
        public void CollectMatching(Components.DataValue target, System.Predicate<string> thePredicate)
        {
            // The target is cleared first. The first match is copied into it, and every later
            // match is combined with AddInPlace.
            target.SetEmpty();
            VariableModel.VariableLeaf nu;
            foreach (Data2.IKeyed<string> node in variableTable)
            {
                nu = node as VariableModel.VariableLeaf;
                if (nu != null && thePredicate.Invoke(nu.GetKey()))
                {
                    if (target.IsEmpty())
                        target.CopyFrom(nu.GetData());
                    else Components.DataValue.AddInPlace(target, nu.GetData());
                }
            }

            VariableTree.Variable filter;
            foreach (Data2.IKeyed<string> filterItem in scopeStore)
            {
                filter = filterItem as VariableTree.Variable;
                // A scope variable whose name is also in the table is skipped. For example, with
                // local "a" and scope "a" and "b" all matching, the result combines local "a" with
                // scope "b".
                if (filter != null && !variableTable.ContainsKey(filter.GetName())
                    && thePredicate.Invoke(filter.GetName()))
                {
                    if (target.IsEmpty())
                        target.CopyFrom(filter.GetData());
                    else Components.DataValue.AddInPlace(target, filter.GetData());
                }
            }
        }
        //! Less-use functions
        public bool ScopeContains(string name)
        {
            // Forwards to HasPathFromRoot on the scope store.
            return scopeStore.HasPathFromRoot(name);
        }
        public bool ScopeContainsKey(string name)
        {
            // Forwards to HasPathBelow on the scope store.
            return scopeStore.HasPathBelow(name);
        }
        public bool TableHasName(string name)
        {
            // Forwards to VariableTable.IsValidName.
            return variableTable.IsValidName(name);
        }
        public bool TableHasKey(string name)
        {
            // Forwards to VariableTable.IsReservedName.
            return variableTable.IsReservedName(name);
        }
        //! clear
        public void DisposeAll()
        {
            // Disposes both the scope store and the local table. The container keeps its
            // references to them afterwards.
            scopeStore.Dispose();
            variableTable.Dispose();
        }
        protected VariableTree.VariableCollection scopeStore;
        protected VariableModel.VariableTable variableTable;
    };
}
namespace VariableModel
{
    //! VariableSet
    public class VariableTable : Containers.EntryCollection<string, VariableLeaf>
    {
        /// <summary>
        /// Name passed to the base collection when it is constructed.
        /// </summary>
        public const string VariablesKey = "variables";
        /// <summary>
        /// Set by RemoveEntry on every call, including calls where no entry was removed.
        /// </summary>
        protected bool modified;
        /// <summary>
        /// Shared instance created once by the static constructor.
        /// </summary>
        public static readonly VariableTable Empty;
        public VariableTable() : base(VariablesKey) { }
        /// <summary>
        /// Exposes the base class's Entries dictionary for the key checks below.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, VariableLeaf> Map { get { return Entries; } }
        public override Data2.ICopyable Clone()
        {
            return new VariableTable().Copy(this);
        }
        //! NamedVariable query
        public bool ContainsKey(string name)
        {
            // Checks the key directly in the dictionary, without fetching the entry.
            return Map.ContainsKey(name);
        }
        //! NamedVariable query
        public bool TryGetEntry(string name, out VariableLeaf var)
        {
            return TryGetItem(name, out var);
        }
        //! Remove NamedVariable
        public bool RemoveEntry(string name)
        {
            // Removes the key through the base collection and returns its result. The table is
            // marked modified whether or not the key existed.
            bool rt = RemoveKey(name);
            modified = true;
            return rt;
        }
        //! Value resolve
        public bool TryGetValue(string name, out Components.DataValue value)
        {
            // Looks only at this table and never creates an entry. An unknown name gives null and
            // false.
            VariableLeaf doc;
            if (!TryGetItem(name, out doc))
            {
                value = null;
                return false;
            }
            value = doc.GetData();
            return true;
        }
        public bool IsValidName(string name)
        {
            // Returns the result of FormatRegistry.Load for this table.
            return Serialization2.FormatRegistry.Load(name, this);
        }
        public bool IsReservedName(string name)
        {
            // Returns the result of FormatRegistry.Save for this table.
            return Serialization2.FormatRegistry.Save(name, this);
        }
        static VariableTable()
        {
            Empty = new VariableTable();
        }
    }
}
