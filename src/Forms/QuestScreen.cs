/*
 * Runs the quest gameplay form on top of MainGameScreen. It shows a scrolling window of inventory
 * slots from container 0, animates picked-up items flying into their slot, and builds hints for
 * the tracker's next task. ScrollOffset decides which inventory index each wired slot control
 * shows, and RefreshSlots, GetOrScrollToSlot and RefreshSlotAt all draw through ApplySlotItem.
 * TryFindHintAnchorInScene fills a list of positions, which TryUseHint turns into effects, a help
 * panel and camera moves. Hovering a slot whose item has notes opens a sub-scene tagged with that
 * slot, so OnHidden can clear the slot's highlight.
 */
using System;
using SlotState = Inventory.SlotState;
using System.Collections.Generic;

using App.Cases;
using App.Drawing;
using App.FileSystem;
using App.Widgets;
using App.Windows;
using CommandKind = App.Windows.CommandKind;
using Assets;
using Camera.Motion;
using Data2;
using Effects;
using Flow;
using Game.Cases;
using Game.Configuration;
using Game.Items;
using Game.Maps;
using Game.Switches;
using Geometry;
using Inventory;
using Inventory3;
using Presentation;
using Resources;
using Serialization;
using Sessions;
using Tasks;
using Tracking;

namespace Forms
{
    /// <summary>
    /// Attribute indexes 0 to 18 are answered by the base form, and index 19 is added here.
    /// </summary>
    public class QuestScreen : MainGameScreen
    {   static readonly AttributeNameTable mAttributes = new AttributeNameTable
        (
            new string[] { "quest_map_id" }
        )
        ;

        public const string QuestGameName = "QuestGame";
        public const string QuestTag = "quest";

        /// <summary>
        /// Visible slot controls in the order WireChildEvents met them; Slots[i] shows inventory
        /// index i + ScrollOffset.
        /// </summary>
        protected List<SlotControl> Slots;
        protected TextBlock DetailView;
        /// <summary>
        /// Inventory index shown by Slots[0]; RefreshSlots clamps it so the window does not run
        /// past TotalEntries.
        /// </summary>
        protected int ScrollOffset;
        /// <summary>
        /// Count of occupied entries in inventory container 0, recounted by RefreshSlots and
        /// TryEnterGame.
        /// </summary>
        protected int TotalEntries;

        /// <summary>
        /// 12 is only the list's initial capacity; the number of controls comes from the slot_
        /// children that are wired.
        /// </summary>
        public QuestScreen () : base ()
        {   Slots = new List<SlotControl>(12);
        }

        public override string GetFormSubtype ()
        {   return "QuestGame";
        }
        public override void Dispose ()
        {   base.Dispose ();
            Slots.Clear ();
        }

        public override ICopyable Clone ()
        {   return new QuestScreen ().Copy (this);
        }

        /// <summary>
        /// Fills the slots first, then looks up the quest_map point for this scene's name and puts
        /// its description in the detail view; with no such point the view text is left unchanged.
        /// </summary>
        public override void OnAttached ()
        {   base.OnAttached();
            RefreshSlots();
            if ( DetailView != null)
            {   MapPoint thePoint = SharedObjectiveTracker.Instance.GetObjectives().FindPoint("quest_map", SceneNameValue);
                if ( thePoint != null)
                {   DetailView.SetTextFormat(thePoint.GetDescription());
                }
            }
        }


        /// <summary>
        /// Base wiring runs first. A SlotControl keyed slot_ joins Slots disabled, since
        /// ApplySlotItem enables it only once a non-empty state is applied, and the early return
        /// skips the name check below. ScaleForm_Pack binds DetailView, which stays null if that
        /// child is not a TextBlock.
        /// </summary>
        protected override void WireChildEvents(Widget com)
        {
            base.WireChildEvents(com);
            if ( com.GetKey() != null && com.GetKey().StartsWith("slot_") && com is SlotControl )
            {   Slots.Add(com as SlotControl);
                com.SetEnabled(false);
                return;
            }
            string com_name;
            if ( (com_name = com.GetKey()) != null)
            {
                if ( com_name == "ScaleForm_Pack")
                {   DetailView = com as TextBlock;
                }
            }
        }

        /// <summary>
        /// Builds the path with PathUtil.CombineNormalized, so that helper decides the separator.
        /// </summary>
        public override string GetBasePath()
        {   return PathUtil.CombineNormalized("forms", "quest");
        }

        protected override void HandleChildStateChange(Widget comPop, PointerEventKind theState, ShapeState theShape)
        {   base.HandleChildStateChange(comPop, theState, theShape);
            if (theState != PointerEventKind.Closed)
            {   return;
            }
            // When the sub-scene view closes with no object under the pointer, it is hidden.
            if (SubSceneView == comPop && SubSceneView.Scene.GetCurrent () == null)
            {   HideSubScene ();
            }
        }

        protected override void OnChildClicked(ButtonControl evn, ButtonEventKind evn_state, DragArgs com)
        {   base.OnChildClicked(evn, evn_state, com);
            if ( evn_state != ButtonEventKind.Click)
            {   return;
            }

            // btn_pack_cover scrolls back by one entry and stops at 0.
            if ( evn.GetKey() == "btn_pack_cover")
            {   if ( ScrollOffset > 0)
                {   ScrollOffset--;
                }
                RefreshSlots();
                return;
            }
            // btn_pack_map scrolls forward by one entry while entries remain past the window; with
            // 15 entries and 12 slots the offset stops at 3. Both buttons redraw even when the
            // offset did not move.
            if ( evn.GetKey() == "btn_pack_map")
            {   if ( ScrollOffset < TotalEntries - Slots.Count)
                {   ScrollOffset++;
                }
                RefreshSlots();
            }

        }

        /// <summary>
        /// Leave and Discard act only on slots this form owns, while Enter acts on any slot
        /// carrying a SlotState tag.
        /// </summary>
        public override void OnSlotChanged (SlotControl theItemSlot, MarkerEventKind theKind, ViewState theView)
        {   base.OnSlotChanged (theItemSlot, theKind, theView);
            SlotState theState;
            ItemEntry theEntry;
            switch (theKind)
            {   case MarkerEventKind.Leave:
                {   if ( !Slots.Contains(theItemSlot))
                    {   return;
                    }
                    theItemSlot.SetHighlighted(false);
                    return;
                }
                case MarkerEventKind.Discard:
                {   if ( !Slots.Contains(theItemSlot))
                    {   return;
                    }
                    theItemSlot.SetHighlighted(false);
                    theState = theItemSlot.GetTag() as SlotState;
                    if ( theState == null)
                    {   return;
                    }
                    // Resets the tagged state, then RefreshSlots compacts, recounts and redraws
                    // the window.
                    theState.ResetSlot();
                    RefreshSlots();
                    return;
                }
                case MarkerEventKind.Enter:
                {   theState = theItemSlot.GetTag() as SlotState;
                    if ( theState != null)
                    {   theItemSlot.SetHighlighted(true);
                        theEntry = null;
                        // An item without notes gets a tooltip for its id and amount. An item with
                        // notes instead opens the sub-scene named by those notes through
                        // SelectSlotForName. A slot whose item id is not in the table stays
                        // highlighted with neither.
                        if ( ItemTable.Default.TryGetItem(theState.GetItemId(), out theEntry))
                        {   if ( string.IsNullOrEmpty(theEntry.GetNotes()))
                            {   TooltipController.Instance.Show(theItemSlot, new ItemStack(theState.GetItemId(), theState.GetAmount()), theItemSlot.Icon, theEntry.GetKind());
                                return;
                            }
                            SelectSlotForName(theEntry.GetNotes(), theItemSlot);
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Only an empty hint takes the inventory path. The item is added to container 0 with an
        /// amount of 1, and when AddItem returns a state the call returns true even if no fly
        /// effect could start. A non-empty hint, or an add that returns null, is handed to the base
        /// class.
        /// </summary>
        public override bool TryEnterGame(uint theCaseID, string theHint, Vector22 thePos, Core2.Texture2 theIcon)
        {   if (string.IsNullOrEmpty(theHint))
            {   InventorySlot thePack = InventoryContainer.Default.GetSlot(0u);
                SlotState theCase1 = thePack.AddItem(theCaseID, 1u);
                if (theCase1 != null)
                {   TotalEntries = thePack.CountOccupied ();
                    AssetManager.Instance.GetAsset("sound", "item_pickup");
                    // Scrolls the window if needed so that the receiving slot has a control to fly
                    // to.
                    SlotControl theItemSlot = GetOrScrollToSlot(theCase1.GetSlotIndex());
                    // An amount of 1 after the add means the slot was just filled, so its control
                    // is hidden until the fly effect finishes and OnDialogResult shows it again;
                    // stacking onto an existing item keeps the control visible.
                    if (layer != null && theItemSlot != null)
                    {   if (theCase1.GetAmount() == 1u)
                        {   theItemSlot.Visible = false;
                        }
                        Rect2 theBounds = theItemSlot.AbsoluteBounds();
                        // The curve's middle point takes the slot's X and the pickup's Y; for
                        // example, a pickup at (100, 400) flying to a slot centred at (600, 50)
                        // bends through (600, 400).
                        Vector22 theMiddle = new Vector22(theBounds.GetCenter().X, thePos.Y);
                        EffectPlayer theLink = layer.StartItem(0, thePos, (Vector22)theItemSlot.AbsoluteBounds().GetCenter(), theMiddle, theIcon, "item_fly");
                        // The label and tag let OnDialogResult recognise this effect and find the
                        // slot to reveal.
                        theLink.SetLabel("fly_item");
                        theLink.SetTag(theItemSlot);
                    }
                    return true;
                }
            }
            return base.TryEnterGame (theCaseID, theHint, thePos, theIcon);
        }

        protected override void OnDropCancelled(Vector22 thePos)
        {   base.OnDropCancelled(thePos);
            AssetManager.Instance.GetAsset("sound", "item_drop");
        }

        /// <summary>
        /// Handles only Finished effects labelled fly_item. The tagged widget is shown again and,
        /// when a dispatcher exists, flashed at its centre. The landing sound asset is requested
        /// even when the tag is not a widget.
        /// </summary>
        protected override void OnDialogResult(CarrierModule theModule, CommandKind theKind, EffectPlayer theLink)
        {   base.OnDialogResult(theModule, theKind, theLink);
            Widget theWidget;
            if (theKind != CommandKind.Finished)
            {   return;
            }
            string theLabel;
            if ( (theLabel = theLink.GetLabel()) != null)
            {   if ( theLabel != "fly_item")
                {   return;
                }
                theWidget = theLink.GetTag() as Widget;
                if ( theWidget != null)
                {   theWidget.Visible = true;
                    if ( dispatcher != null)
                    {   dispatcher.AddEffect(theWidget.AbsoluteBounds().GetCenter(), "slot_flash");
                    }
                }
                AssetManager.Instance.GetAsset("sound", "item_land");
            }
        }

        /// <summary>
        /// Undoes SelectSlotForName: the slot tagged on the sub-scene view loses its highlight, and
        /// the tag is cleared so a later hide does not touch that slot again.
        /// </summary>
        protected override void OnHidden()
        {   SlotControl theItemSlot = SubSceneView.GetTag() as SlotControl;
            if ( theItemSlot != null)
            {   theItemSlot.SetHighlighted(false);
                SubSceneView.SetTag(null);
            }
        }

        /// <summary>
        /// Returns false only when there is no next task; once a task exists it returns true
        /// whether or not an anchor was found. pageIndx receives the mode chosen by
        /// TryFindHintAnchorInScene, which is 0 or 1.
        /// </summary>
        public override bool TryUseHint(out int pageIndx)
        {   pageIndx = 0;
            TaskEntry theTask = DefaultTaskTracker.Instance.GetNextTask();
            if (theTask == null)
            {   return false;
            }
            int theCount=0;
            bool theCoverPack=false;
            bool thePack = true;
            SceneObject thePick = null;
            List<Vector22> theHintAnchors = new List<Vector22>();
            // The search runs in the sub-scene while it is visible, otherwise in the main scene
            // under the main scene's name.
            if (SubSceneView.Visible == true)
            {   TryFindHintAnchorInScene (SubSceneView.Scene,
                     CurrentSubsceneName
                    , theTask, out thePick, theHintAnchors, out thePack, out theCoverPack
                    , out pageIndx, out theCount);
            }
            else
            {   TryFindHintAnchorInScene (Scene.Scene,
                     SceneNameValue
                    , theTask, out thePick, theHintAnchors, out thePack, out theCoverPack
                    , out pageIndx, out theCount);
            }

            // A cover result plays the picked object forward. Otherwise, with a second anchor,
            // every extra anchor gets an idle effect and a link effect back to anchor 0; failing
            // both, anchor 0 alone gets the idle effect.
            if (theCoverPack == true)
            {   thePick.PlayForward ();
            }
            else if (thePack == true && theHintAnchors.Count > 1)
            {   for (int m = theHintAnchors.Count, n = 1; n < m; n ++)
                {   if (dispatcher != null)
                    {   dispatcher.AddEffect ((Point)theHintAnchors [n], "popitem_idle");
                    }
                    if (layer != null)
                    {   Vector22 anLinkS = new Vector22(theHintAnchors [0].X, theHintAnchors [n].Y);
                        EffectPlayer theLink=layer.StartItem(1, theHintAnchors [n], theHintAnchors [0], anLinkS
                            , ResourceManager.Instance.LoadImage("#issue_successful"), "tutorial_link_1");
                        theLink.SetLabel ("item_link");
                    }
                }
            }
            else if (theHintAnchors.Count > 0 && dispatcher != null)
            {   dispatcher.AddEffect ((Point)theHintAnchors [0], "popitem_idle");
            }
            // Task content is shown only for results that set thePack, for the duration read from
            // edit_info_tips with 3 as the fallback.
            if (thePack == true && !string.IsNullOrEmpty(theTask.GetContent()))
            {   HelpPanel.Display (theTask.GetContent()
                    , GameConfig.Default.ReadFloatOr ("edit_info_tips", 3f));
            }
            Session.Instance.IsSaving2 = true;
            // Camera moves run only with at least one anchor and while the camera director is
            // playing. A two-anchor result first replaces the queue with a move to anchor 1, then
            // appends the pick or anchor 0, so the view travels from the extra anchor to the
            // target. A frm_pack pick on a route longer than two points, with auto-advance already
            // on, moves to the ScaleForm_Pack button instead.
            if (theHintAnchors.Count > 0 && CameraDirector.Instance.IsPlay == true)
            {   if (thePack == true && theHintAnchors.Count > 1)
                {   CameraDirector.Instance.QueueMove (theHintAnchors [1], PlaybackMode.Replace);
                    if (thePick != null)
                    {   CameraDirector.Instance.QueueMove (thePick, PlaybackMode.Append);
                    }
                    else
                    {   CameraDirector.Instance.QueueMove (theHintAnchors [0], PlaybackMode.Append);
                    }
                    CameraDirector.Instance.SetAutoAdvance (true);
                }
                else if (thePick != null && thePick.GetTypeName() == "frm_pack" 
                    && theCount > 2 && CameraDirector.Instance.GetAutoAdvance () == true)
                {   CameraDirector.Instance.QueueMove ( FindDescendantByName<ButtonControl>("ScaleForm_Pack")
                        , PlaybackMode.Single);
                }
                else
                {   if (thePick != null)
                    {   CameraDirector.Instance.QueueMove (thePick, PlaybackMode.Single);
                    }
                    else
                    {   CameraDirector.Instance.QueueMove (theHintAnchors [0], PlaybackMode.Single);
                    }
                    // In the fallback branch a single move targets the pick, or anchor 0 when
                    // there is no pick, and auto-advance is then turned on.
                    CameraDirector.Instance.SetAutoAdvance (true);
                }
            }
            return true;
        }
        /// <summary>
        /// Looks the name up in the sub-scene while it is visible, else in the main scene. A found
        /// script object is hidden and passed to TryEnterGame with its index, Tag2 as the hint, its
        /// world position and its texture, so an empty Tag2 sends it into the inventory. Returns
        /// true whenever the object was found, whatever TryEnterGame returned.
        /// </summary>
        public bool TryHandleDropByName (string caseVal)
        {   ScriptObject theFormButton = null;
            if (SubSceneView.Visible == true)
            {   theFormButton = SubSceneView.FindElement (caseVal) as ScriptObject;
            }
            else
            {   theFormButton = Scene.FindElement (caseVal) as ScriptObject;
            }
            if (theFormButton == null)
            {   return false;
            }
            theFormButton.SetSelfVisible (false);
            TryEnterGame (theFormButton.GetIndex (), theFormButton.GetTag2 (), theFormButton.GetWorldFacing (), theFormButton.GetTexture ());
            return true;
        }

        /// <summary>
        /// Takes the descendant that FindDescendantMatching returns for IsHintMarker and accepts it
        /// only if it is world-visible and enabled, adding its world position. On failure theTarget
        /// is reset to null.
        /// </summary>
        protected bool TryFindVisibleHintAnchor (SceneObject theRoot, out SceneObject theTarget, List<Vector22> theHintAnchors)
        {   theTarget = theRoot.FindDescendantMatching<SceneObject>(IsHintMarker);
            if (theTarget != null && theTarget.WorldVisible && theTarget.GetEnabledOverride())
            {   theHintAnchors.Add(theTarget.GetWorldFacing());
                return true;
            }
            theTarget = null;
            return false;
        }

        /// <summary>
        /// Works like TryFindVisibleHintAnchor, but matches with IsHintTrigger.
        /// </summary>
        protected bool TryFindTypedHintAnchor (SceneObject theRoot, out SceneObject theTarget, List<Vector22> theHintAnchors)
        {   theTarget = theRoot.FindDescendantMatching<SceneObject>(IsHintTrigger);
            if (theTarget != null && theTarget.WorldVisible && theTarget.GetEnabledOverride())
            {   theHintAnchors.Add(theTarget.GetWorldFacing());
                return true;
            }
            theTarget = null;
            return false;
        }

        /// <summary>
        /// Returns false only when no descendant has the name. Otherwise the target's position
        /// becomes anchor 0 and the result is true, with a second anchor added when the switch
        /// logic below finds one.
        /// </summary>
        protected bool TryFindNamedHintAnchor (SceneObject theRoot, string theName, out SceneObject theTarget, List<Vector22> theHintAnchors)
        {   theTarget = theRoot.FindDescendantByName<SceneObject>(theName);
            if (theTarget == null)
            {   return false;
            }
            theHintAnchors.Add(theTarget.GetWorldFacing());
            if (theTarget is DragSwitch)
            {   DragSwitch theSwitch = theTarget as DragSwitch;
                ConditionCase theFound = null;
                // Cases are tried in table order. The first case that has an unlocked, visible,
                // enabled DragHandle whose key or target name equals the case label wins, and the
                // scene object named by that label becomes anchor 1.
                foreach (ConditionCase anItem in theSwitch.GetCaseTable())
                {   DragHandle theHandle = theRoot.FindDescendantMatching<DragHandle>((DragHandle theEntity) =>
                        !theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride()
                        && (theEntity.GetKey() == anItem.GetLabel() || theEntity.GetTargetName() == anItem.GetLabel()));
                    if (theHandle != null)
                    {   theFound = anItem;
                        break;
                    }
                }
                if (theFound != null)
                {   theHintAnchors.Add(theRoot.FindDescendantByName<SceneObject>(theFound.GetLabel()).GetWorldFacing());
                    return true;
                }
            }
            if (theTarget is ItemSwitch)
            {   ItemSwitch theItemSwitch = theTarget as ItemSwitch;
                InventorySlot aPack = InventoryContainer.Default.GetSlot(0u);
                // The first case whose item is held in container 0 with a non-zero amount wins.
                // Its slot is scrolled into view and its centre becomes anchor 1, which is skipped
                // when no slot control is returned.
                CaseRequirement theCase = theItemSwitch.GetCases().FindItem((CaseRequirement aCase) =>
                {   SlotState theState = aPack.FindSlotByItem(aCase.GetItemId());
                    return theState != null && theState.GetAmount() != 0u;
                });
                if (theCase != null)
                {   SlotState theState = aPack.FindSlotByItem(theCase.GetItemId());
                    SlotControl theItemSlot = GetOrScrollToSlot(theState.GetSlotIndex());
                    if (theItemSlot != null)
                    {   theHintAnchors.Add((Vector22)theItemSlot.AbsoluteBounds().GetCenter());
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Resets every output, then uses one of three strategies. When the scene has items it
        /// searches the last item. When it has none and the task belongs to another scene, by a
        /// case-insensitive name comparison, it looks for a way there. Otherwise it searches the
        /// root for the task's path and sets thePack from the pick's world visibility. theMode is 1
        /// only for a named pick that is not a Portal, a ButtonWidget or btn_back.
        /// </summary>
        protected bool TryFindHintAnchorInScene (Sequence theScene, string theSceneName, TaskEntry theTask, out SceneObject thePick
            , List<Vector22> theHintAnchors, out bool thePack, out bool theCoverPack, out int theMode, out int theCount)
        {   thePick = null;
            theHintAnchors.Clear();
            thePack = false;
            theCoverPack = false;
            theMode = 0;
            theCount = 0;
            bool theFound = false;
            // Search order inside the last item: the task's named object, then a visible _hint
            // marker, then a hint trigger.
            if (theScene.GetItems().Count > 0)
            {   if (TryFindNamedHintAnchor(theScene.GetItems().Last.Value, theTask.GetPath(), out thePick, theHintAnchors))
                {   thePack = true;
                    theCoverPack = theTask.IsEnabled();
                    theMode = thePick is Portal || thePick is ButtonWidget || thePick.GetKey() == "btn_back" ? 0 : 1;
                    theFound = true;
                }
                else if (TryFindVisibleHintAnchor(theScene.GetItems().Last.Value, out thePick, theHintAnchors))
                {   theCoverPack = true;
                    theFound = true;
                }
                else if (TryFindTypedHintAnchor(theScene.GetItems().Last.Value, out thePick, theHintAnchors))
                {   theMode = 0;
                    theFound = true;
                }
            }
            else if (!theSceneName.Equals(theTask.SceneName, StringComparison.InvariantCultureIgnoreCase))
            {   if (TryFindVisibleHintAnchor(theScene.GetRoot(), out thePick, theHintAnchors))
                {   theCoverPack = true;
                    theMode = 0;
                    theFound = true;
                }
                else
                {   List<MapPoint> theRoute = SharedObjectiveTracker.Instance.FindObjectives("map_from", theSceneName, "map_to", theTask.SceneName);
                    // Reached after no visible marker was found in the root. If a route from this
                    // scene to the task's scene exists, theCount records its length and a Portal
                    // is searched for; without a route, a visible marker and then a hint trigger
                    // are tried again before the inventory fallback.
                    if (theRoute != null)
                    {   theCount = theRoute.Count;
                        // The wanted Portal's spawn point name and scene must match the route's
                        // second-to-last point; with three points, the point at index 1 is used.
                        MapPoint aPoint = theRoute[theRoute.Count - 2];
                        thePick = theScene.FindNodeWhere<SceneObject>((SceneObject theEntity) =>
                        {   Portal thePortal = theEntity as Portal;
                            if (thePortal == null)
                            {   return false;
                            }
                            return thePortal.GetSpawnPointName() == aPoint.GetName() && thePortal.SceneName == aPoint.SceneName;
                        });
                        if (thePick != null)
                        {   theHintAnchors.Add(thePick.GetWorldFacing());
                            theMode = 0;
                            theFound = true;
                        }
                    }
                    else if (TryFindVisibleHintAnchor(theScene.GetRoot(), out thePick, theHintAnchors))
                    {   theCoverPack = true;
                        theFound = true;
                    }
                    else if (TryFindTypedHintAnchor(theScene.GetRoot(), out thePick, theHintAnchors))
                    {   theMode = 0;
                        theFound = true;
                    }
                    else
                    {   InventorySlot aPack = InventoryContainer.Default.GetSlot(0u);
                        // Last resort: the first catalogue item whose notes equal the task's scene
                        // name, ignoring case, and that is held in container 0. Its slot is
                        // scrolled into view and its centre becomes the anchor.
                        SlotState theState;
                        SlotControl theItemSlot;
                        foreach (ItemEntry theEntry in ItemTable.Default)
                        {   if (theEntry.GetNotes().Equals(theTask.SceneName, StringComparison.InvariantCultureIgnoreCase))
                            {   theState = aPack.FindSlotByItem(theEntry.GetKey());
                                if (theState != null)
                                {   theItemSlot = GetOrScrollToSlot(theState.GetSlotIndex());
                                    if (theItemSlot != null)
                                    {   theHintAnchors.Add((Vector22)theItemSlot.AbsoluteBounds().GetCenter());
                                        theMode = 0;
                                        theFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (TryFindNamedHintAnchor(theScene.GetRoot(), theTask.GetPath(), out thePick, theHintAnchors))
            {   thePack = thePick.WorldVisible;
                theCoverPack = theTask.IsEnabled();
                theMode = thePick is Portal || thePick is ButtonWidget || thePick.GetKey() == "btn_back" ? 0 : 1;
                theFound = true;
            }
            // A found pick that is not world-visible and was flagged as cover is replaced by the
            // ModalTriggerObject ancestor that FindAncestor returns. That ancestor's position
            // overwrites anchor 0 and it is no longer played forward; with no such ancestor the
            // search reports failure. Hidden picks not flagged as cover are kept as they are.
            if (theFound && thePick != null && !thePick.WorldVisible)
            {   if (theCoverPack)
                {   theCoverPack = false;
                    thePick = thePick.FindAncestor<ModalTriggerObject>();
                    if (thePick != null)
                    {   theHintAnchors[0] = thePick.GetWorldFacing();
                    }
                    else
                    {   theFound = false;
                    }
                }
            }
            return theFound;
        }

        /// <summary>
        /// Compacts and recounts container 0, clamps ScrollOffset so the window ends at the last
        /// entry, then redraws every control. With 12 controls, 20 entries and an offset of 10, the
        /// offset becomes 8; with 5 entries it becomes 0.
        /// </summary>
        public void RefreshSlots ()
        {   InventorySlot thePack = InventoryContainer.Default.GetSlot(0u);
            thePack.CompactSlots();
            TotalEntries = thePack.CountOccupied();
            int theSize = Slots.Count;
            if (ScrollOffset + theSize > TotalEntries)
            {   ScrollOffset = Math.Max(TotalEntries - theSize, 0);
            }
            for (int i = 0; i < theSize; i++)
            {   RefreshSlotIndex(i, thePack);
            }
        }

        /// <summary>
        /// Ignores indexes outside Slots; control i shows container entry i + ScrollOffset.
        /// </summary>
        public void RefreshSlotIndex (int theIndex, InventorySlot thePack)
        {   if (theIndex >= Slots.Count || theIndex < 0)
            {   return;
            }
            ApplySlotItem(Slots[theIndex], thePack.GetSlot((uint)(theIndex + ScrollOffset)));
        }

        /// <summary>
        /// A null state, or one without a slot index, hides and clears the control. Otherwise the
        /// control is tagged and shown, and enabled only for a non-empty state. A known item with a
        /// positive amount gets its name, icon, count text and tooltip, while an unknown item or a
        /// zero amount leaves the control shown but blank.
        /// </summary>
        public void ApplySlotItem (SlotControl theItemSlot, SlotState theState)
        {   if (theItemSlot == null)
            {   return;
            }
            if (theState == null || !theState.HasSlotIndex())
            {   theItemSlot.SetAssetName(string.Empty);
                theItemSlot.Icon = null;
                theItemSlot.GetCaption().Text = string.Empty;
                theItemSlot.Text = string.Empty;
                theItemSlot.Visible = false;
                theItemSlot.SetTooltip(string.Empty);
                return;
            }
            theItemSlot.SetTag(theState);
            theItemSlot.Visible = true;
            theItemSlot.SetEnabled(!theState.IsEmpty());
            ItemEntry theEntry = null;
            if (ItemTable.Default.TryGetItem(theState.GetItemId(), out theEntry) && theState.GetAmount() > 0u)
            {   theItemSlot.SetAssetName(theEntry.GetName());
                theItemSlot.Icon = Resources.ResourceManager.Instance.LoadImage(theEntry.GetIcon());
                string theText = string.Empty;
                // Items with a quantity above 1 show amount/quantity, for example 2/5; other items
                // show the amount only when it is above 1, so a single item has no text.
                if (theEntry.GetQuantity() > 1)
                {   theText = string.Format("{0}/{1}", theState.GetAmount(), theEntry.GetQuantity());
                }
                else
                {   theText = theState.GetAmount() > 1u ? theState.GetAmount().ToString() : string.Empty;
                }
                theItemSlot.Text = theText;
                // The tip_item_story text is offered only for items with notes, the same items
                // that open a sub-scene on Enter.
                theItemSlot.SetTooltip(string.IsNullOrEmpty(theEntry.GetNotes()) ? string.Empty : GameConfig.Default.ReadStringOr("tip_item_story", string.Empty));
                return;
            }
            theItemSlot.SetAssetName(string.Empty);
            theItemSlot.Icon = null;
            theItemSlot.GetCaption().Text = string.Empty;
            theItemSlot.Text = string.Empty;
            theItemSlot.SetTooltip(string.Empty);
        }

        /// <summary>
        /// Returns the control for inventory index theIndex, scrolling first when the index is
        /// outside the window. An index past the end becomes the last visible control, and one
        /// before the start becomes the first. With 12 controls and an offset of 0, index 14 sets
        /// the offset to 3 and returns Slots[11]. Inside the window only that one control is
        /// redrawn.
        /// </summary>
        public SlotControl GetOrScrollToSlot (uint theIndex)
        {   if ((int)theIndex >= ScrollOffset + Slots.Count)
            {   ScrollOffset = (int)theIndex - Slots.Count + 1;
            }
            else if ((int)theIndex < ScrollOffset)
            {   ScrollOffset = (int)theIndex;
            }
            else
            {   return RefreshSlotAt(theIndex);
            }
            RefreshSlots();
            return Slots[(int)theIndex - ScrollOffset];
        }

        /// <summary>
        /// Maps an inventory index to its visible control, or returns null outside the window;
        /// nothing is redrawn.
        /// </summary>
        public SlotControl GetSlotByIndex (uint theIndex)
        {   int thePos = (int)theIndex - ScrollOffset;
            if (thePos >= Slots.Count || thePos < 0)
            {   return null;
            }
            return Slots[thePos];
        }

        /// <summary>
        /// Redraws a single visible control from container 0 and returns it, or returns null when
        /// the index is not in view.
        /// </summary>
        public SlotControl RefreshSlotAt (uint theIndex)
        {   SlotControl theItemSlot = GetSlotByIndex(theIndex);
            if (theItemSlot == null)
            {   return null;
            }
            InventorySlot thePack = InventoryContainer.Default.GetSlot(0u);
            SlotState theState = thePack.GetSlot(theIndex);
            ApplySlotItem(theItemSlot, theState);
            return theItemSlot;
        }

        /// <summary>
        /// The slot is tagged on the sub-scene view only when TryOpenSubScene succeeds, so OnHidden
        /// can later clear its highlight.
        /// </summary>
        public void SelectSlotForName (string theName, SlotControl theItemSlot)
        {   if (TryOpenSubScene(theName))
            {   SubSceneView.SetTag(theItemSlot);
            }
        }

        /// <summary>
        /// Case-insensitive, so keys ending in _hint or _HINT both match.
        /// </summary>
        private static bool IsHintMarker (SceneObject theEntity)
        {   return theEntity.GetKey().EndsWith("_hint", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Requires the type name trigger exactly and the text hint anywhere in the key, ignoring
        /// case; door_Hint_2 is one example that matches.
        /// </summary>
        private static bool IsHintTrigger (SceneObject theEntity)
        {   if (theEntity.GetTypeName() != "trigger")
            {   return false;
            }
            return theEntity.GetKey().IndexOf("hint", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        #region Attribute Methods
        /// <summary>
        /// Names from mAttributes map to indexes starting at 19, so quest_map_id is 19; unknown
        /// names go to the base class.
        /// </summary>
        public override int GetAttributeIndex(string att_name)
        {
            int theResult = mAttributes.IndexOf (att_name);
            if ( theResult >= 0)
            {   return theResult + 19;
            }
            return base.GetAttributeIndex(att_name);
        }

        /// <summary>
        /// Only index 19 is answered here, as entry 0 of mAttributes.
        /// </summary>
        public override string GetAttributeName(int att_index)
        {
            if ( att_index >= 19 && att_index < 20 )
            {   return mAttributes.GetName (att_index - 19);
            }
            return base.GetAttributeName(att_index);
        }
        /// <summary>
        /// 19 inherited attributes plus one. The 19 offset here must match the one in
        /// GetAttributeIndex and GetAttributeName.
        /// </summary>
        public override int GetAttributeCount ()
        {
            return 19+1;
        }

        /// <summary>
        /// DUMMY2 is reported as handled without reading att_val; all other indexes go to the base
        /// class.
        /// </summary>
        public override bool SetAttribute(int att_index, AttributeReader att_val)
        {
            QuestScreenAttribute theValue = (QuestScreenAttribute)att_index;
            switch (theValue)
            {   case QuestScreenAttribute.DUMMY2:return true;
                default:break;
            }
            return base.SetAttribute(att_index, att_val);
        }

        /// <summary>
        /// DUMMY2 is reported as written without touching att_val; other indexes go to the base
        /// class.
        /// </summary>
        public override bool GetAttribute(int att_index, AttributeWriter att_val)
        {
            QuestScreenAttribute theValue = (QuestScreenAttribute)att_index;
            switch (theValue)
            {   case QuestScreenAttribute.DUMMY2:return true;
                default:break;
            }
            return base.GetAttribute(att_index, att_val);
        }
        /// <summary>
        /// DUMMY2 always counts as default; other indexes go to the base class.
        /// </summary>
        public override bool IsDefaultAttribute(int att_index)
        {
            QuestScreenAttribute theValue = (QuestScreenAttribute)att_index;
            switch (theValue)
            {   case QuestScreenAttribute.DUMMY2:return true;
                default:break;
            }
            return base.IsDefaultAttribute(att_index);
        }
        #endregion
    }
}
