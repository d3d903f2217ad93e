/*
 * Runs a hidden-object screen: when the scene is ready, every Lever is sorted into a NamedItemList
 * by its group key, and each group gets a clone of the template text block in the viewport as its
 * counter. Clicking a world-enabled lever turns it off and sends a flying effect toward its
 * group's counter, tagged with the group and lever. When that effect finishes, OnDialogResult
 * removes the lever and redraws the counter, and once the total reaches zero ApplyConfiguration
 * grants an item and opens the completion form; closing that form loads a scene named by root
 * attributes. WireChildEvents must have wired the role widgets before HandleSceneReady, since
 * InitializeGroups does nothing without Viewport and Template. TryUseHint picks a hint target
 * through FindTarget's ordered passes, and a progress bar filled by cancelled drops shows a
 * separate completion panel.
 */
namespace Forms
{
    using System;
    using ResourceManager = Resources.ResourceManager;
    using System.Collections.Generic;
    using App.Cases;
    using App.Drawing;
    using App.FileSystem;
    using App.Widgets;
    using App.Windows;
    using CommandKind = App.Windows.CommandKind;
    using Assets;
    using Beams;
    using Camera.Motion;
    using Collections;
    using Components;
    using Core2;
    using Data2;
    using db;
    using Effects;
    using Game.Saves;
    using Geometry;
    using Hierarchy;
    using Input;
    using Inventory;
    using Resources;
    using Serialization;
    using Sessions;

    /// <summary>
    /// Controller for the hidden-object screen. Items are grouped by the key each Lever returns
    /// from GetGroupKey, and each group gets a cloned text block that shows how many remain.
    /// </summary>
    public class HoGameController : MainGameScreen
    {
        public const string HoGameName = "HoGame";
        public const string HoPrefix = "ho";

        /// <summary xml:lang="en">
        /// Layout that holds the counters of the item groups.
        /// </summary>
        protected FlowLayout Viewport;

        /// <summary xml:lang="en">
        /// Text block cloned for each item group.
        /// </summary>
        protected RichTextBlock Template;

        /// <summary>
        /// Filled by RegisterEntity, which creates a group for every lever key it sees even when
        /// none of that key's levers are visible, so a group can start with a count of zero.
        /// </summary>
        protected Dictionary<string, NamedItemList> GroupsByKey;

        /// <summary>
        /// Wire colors for a group counter: NormalStyle by default, ActiveStyle when the group's
        /// first item has its locked override set, and EmptyStyle when the group is empty. The
        /// constructor, Expose and IsDefaultAttribute all use the same defaults, so all three
        /// places must change together.
        /// </summary>
        protected Color2 NormalStyle;
        protected Color2 ActiveStyle;
        protected Color2 EmptyStyle;

        /// <summary>
        /// Filled by OnDropCancelled; at 1.0 or more CompletePanel is shown, and a Reset event from
        /// the bar hides the panel again.
        /// </summary>
        protected ValueTween ProgressBar;
        protected SceneWidget CompletePanel;

        /// <summary>
        /// This class's attribute indices run from 19 to 21, after those handled by the base class;
        /// MAX (22) is the total reported by GetAttributeCount. The order here must match the order
        /// of the names in AttributeNames.
        /// </summary>
        protected enum eAttr
        {
            NormalStyle = 19,
            ActiveStyle,
            EmptyStyle,
            MAX
        }

        /// <summary>
        /// Holds the three style names in eAttr order, so table position 0 maps to index 19.
        /// </summary>
        static readonly AttributeNameTable AttributeNames;

        /// <summary>
        /// Static delegates reused by every TryUseHint call: the first finds an outtro dialog, and
        /// the second finds an outtro execute event, which is used when FindTarget finds nothing.
        /// </summary>
        static Predicate<SceneObject> g_OuttroFinder = HoGameController.IsOuttroDialog;
        static Predicate<SceneObject> g_OuttroAlternativeChecker = HoGameController.IsOuttroExecuteEvent;

        static HoGameController()
        {
            AttributeNames = new AttributeNameTable(new string[]
            {
                StringTable.pae(60440),
                StringTable.pae(60478),
                StringTable.pae(60516)
            });
        }

        public HoGameController()
        {
            GroupsByKey = new Dictionary<string, NamedItemList>();
            NormalStyle = Color2.White;
            ActiveStyle = Color2.Red;
            EmptyStyle = Color2.Black;
        }

        public override string GetFormSubtype()
        {
            return StringTable.pae(59630);
        }

        /// <summary xml:lang="en">
        /// Dispose method. Releases the resources held by this class.
        /// </summary>
        public override void Dispose()
        {
            // Drops the widget references and empties the group map; groups are rebuilt only when
            // HandleSceneReady runs again.
            base.Dispose();
            Viewport = null;
            ProgressBar = null;
            CompletePanel = null;
            GroupsByKey.Clear();
        }

        /// <summary xml:lang="en">
        /// Expose method of Expose pattern.
        /// Reset values to initial state.
        /// </summary>
        public override void Expose()
        {
            // Only the styles are reset here; the group map and wired widgets are left as they
            // are.
            base.Expose();
            NormalStyle = Color2.White;
            ActiveStyle = Color2.Red;
            EmptyStyle = Color2.Black;
        }

        /// <summary xml:lang="en">
        /// Copy method by Templete pattern.
        /// </summary>
        /// <param name="a">[IN] to copy</param>
        /// <returns>copied object.</returns>
        public override ICopyable Copy(ICopyable a)
        {
            // Styles are copied only when the source is a HoGameController, but the base copy runs
            // in every case and its result is returned, so Clone yields a new controller that
            // carries this one's styles.
            HoGameController aCopyFrom = a as HoGameController;
            if (aCopyFrom != null)
            {
                NormalStyle = aCopyFrom.NormalStyle;
                ActiveStyle = aCopyFrom.ActiveStyle;
                EmptyStyle = aCopyFrom.EmptyStyle;
            }
            return base.Copy(a);
        }

        /// <summary xml:lang="en">
        /// Clone method.
        /// </summary>
        /// <returns>cloned object.</returns>
        public override ICopyable Clone()
        {
            return new HoGameController().Copy(this);
        }

        public override void OnAttached()
        {
            // If CountEntities is already zero when the controller attaches, completion runs at
            // once through ApplyConfiguration.
            base.OnAttached();
            TryCompleteIfEmpty();
        }

        protected override void WireChildEvents(Widget a)
        {
            base.WireChildEvents(a);
            // Each child is matched by its key to one role: viewport, progress bar, completion
            // panel or counter template. A child whose key matches but whose type is wrong leaves
            // that field null, and children without a key are ignored.
            string key = a.GetKey();
            if (key == null)
            {
                return;
            }
            if (key == StringTable.pae(59646))
            {
                Viewport = a as FlowLayout;
            }
            else if (key == StringTable.pae(59658))
            {
                ProgressBar = a as ValueTween;
                if (ProgressBar != null)
                {
                    // Subscribed here so that a Reset of the bar hides the completion panel.
                    ProgressBar.ValueChanged += OnProgressChanged;
                }
            }
            else if (key == StringTable.pae(59682))
            {
                CompletePanel = a as SceneWidget;
            }
            else if (key == StringTable.pae(59700))
            {
                Template = a as RichTextBlock;
            }
        }

        protected override void HandleNodeAdded(SceneWidget a, SceneObject b)
        {
            base.HandleNodeAdded(a, b);
            // Whenever an added node stops its host, every group counter is redrawn.
            b.HostStopped += OnEntityChanged;
        }

        /// <summary xml:lang="en">
        /// Update method.
        /// </summary>
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            // Counters are redrawn on update only while the bit with value 2 is set in dirtyFlags.
            RefreshIfDirty();
        }

        public override string GetBasePath()
        {
            return PathUtil.CombineNormalized(StringTable.pae(59720), StringTable.pae(59736));
        }

        protected override void HandleSceneReady(SceneWidget a, string b)
        {
            base.HandleSceneReady(a, b);
            // Registering every element first builds the full group map, which InitializeGroups
            // then turns into counters; in the reverse order no counters would be created.
            Scene.ForEachElement(new Action<SceneObject>(RegisterEntity));
            InitializeGroups();
        }

        protected override void HandleScenePointer(SceneObject a, PointerEvent b, Vector22 g)
        {
            base.HandleScenePointer(a, b, g);
            // Only world-enabled nodes that carry the lever type name are activated.
            if (a.IsWorldEnabled() && a.GetTypeName() == StringTable.pae(59776))
            {
                ActivateEntity(a as Lever);
            }
        }

        protected override void OnActionTriggered(DragHandle a, DragState b)
        {
            base.OnActionTriggered(a, b);
            // Only a finished drop matters. The dropped handle then has its enabled override
            // turned off, which also removes it from FindTarget's candidates.
            if (b != DragState.Dropped)
            {
                return;
            }
            a.SetEnabledOverride(false);
        }

        protected override void OnDropCancelled(Vector22 a)
        {
            base.OnDropCancelled(a);
            AssetManager.Instance.GetAsset(StringTable.pae(59784), StringTable.pae(59794));
            // Each cancelled drop adds the current profile's damage scale to the bar. With a scale
            // of 0.25, the fourth cancelled drop brings the bar to 1.0, which shows CompletePanel
            // and plays it forward.
            if (ProgressBar != null)
            {
                ProgressBar.AddValue(SaveManager.Instance.GetCurrentProfile().GetDamageScale());
                if (ProgressBar.GetValue() >= 1.0f)
                {
                    if (CompletePanel != null)
                    {
                        CompletePanel.Visible = true;
                        CompletePanel.PlayForward();
                    }
                    AssetManager.Instance.GetAsset(StringTable.pae(59832), StringTable.pae(59842));
                }
            }
        }

        protected override void OnDialogResult(CarrierModule a, CommandKind b, EffectPlayer g)
        {
            base.OnDialogResult(a, b, g);
            // Only finished effects with the expected label are handled. Their tag is read in the
            // layout ActivateEntity sets: the group first, the lever second.
            if (b != CommandKind.Finished)
            {
                return;
            }
            string label = g.GetLabel();
            if (label == null || label != StringTable.pae(59886))
            {
                return;
            }
            object[] data = (object[])g.GetTag();
            if (data != null && data.Length >= 2)
            {
                NamedItemList group = data[0] as NamedItemList;
                if (group != null)
                {
                    // Removing the lever lowers the group's count before the counter is redrawn
                    // and an effect is played at the counter's center.
                    group.RemoveItem(data[1] as Lever);
                    UpdateGroupDisplay(group);
                    if (dispatcher != null && group.GetOwner() != null)
                    {
                        dispatcher.AddEffect(group.GetOwner().AbsoluteBounds().GetCenter(), StringTable.pae(59898));
                    }
                }
            }
            // Once the last item of the last group is gone, the level completes.
            if (CountEntities() == 0)
            {
                TryCompleteIfEmpty();
            }
            AssetManager.Instance.GetAsset(StringTable.pae(59920), StringTable.pae(59930));
        }

        public override int GetAttributeIndex(string a)
        {
            // Maps a style name to its index by offset; for example, the name at table position 2
            // gives 19 + 2 = 21. Unknown names fall through to the base class.
            int aAttrIndex = AttributeNames.IndexOf(a);
            if (aAttrIndex >= 0)
            {
                return (int)eAttr.NormalStyle + aAttrIndex;
            }
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // Only indices 19 to 21 are answered here; for example, 20 reads table position 1. Any
            // other index goes to the base class.
            if (a >= (int)eAttr.NormalStyle && a < (int)eAttr.MAX)
            {
                return AttributeNames.GetName(a - (int)eAttr.NormalStyle);
            }
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            // Returns 22, which covers every index below MAX, including the ones the base class
            // handles.
            return (int)eAttr.MAX;
        }

        public override bool SetAttribute(int a, AttributeReader b)
        {
            // Each style is read as a color through ReadAkvValue. Any other index is passed to the
            // base class, and its result is returned.
            switch ((eAttr)a)
            {
                case eAttr.NormalStyle:
                    NormalStyle = ReaderExtensions.ReadAkvValue(b);
                    return true;
                case eAttr.ActiveStyle:
                    ActiveStyle = ReaderExtensions.ReadAkvValue(b);
                    return true;
                case eAttr.EmptyStyle:
                    EmptyStyle = ReaderExtensions.ReadAkvValue(b);
                    return true;
                default:
                    return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, AttributeWriter b)
        {
            // Mirrors SetAttribute: indices 19 to 21 write their color, and any other index goes
            // to the base class.
            switch ((eAttr)a)
            {
                case eAttr.NormalStyle:
                    b.Write(NormalStyle);
                    return true;
                case eAttr.ActiveStyle:
                    b.Write(ActiveStyle);
                    return true;
                case eAttr.EmptyStyle:
                    b.Write(EmptyStyle);
                    return true;
                default:
                    return base.GetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            // A style counts as default only while it still equals the value that the constructor
            // and Expose assign.
            switch ((eAttr)a)
            {
                case eAttr.NormalStyle:
                    return NormalStyle == Color2.White;
                case eAttr.ActiveStyle:
                    return ActiveStyle == Color2.Red;
                case eAttr.EmptyStyle:
                    return EmptyStyle == Color2.Black;
                default:
                    return base.IsDefaultAttribute(a);
            }
        }

        public override bool TryUseHint(out int effectTime)
        {
            // effectTime starts at 1 and drops to 0 only when an outtro dialog or an outtro
            // execute event is chosen.
            effectTime = 1;

            bool IsFindOuttro = false;
            SceneObject aTargetObject = null;
            List<Vector22> theHintAnchors = new List<Vector22>();

            // When Scene.Scene has items, only the last one is searched: first for an outtro
            // dialog, then through FindTarget, then for an outtro execute event whose locked
            // override is off and enabled override is on. With no items, FindTarget searches the
            // whole root.
            if (Scene.Scene.GetItemCount() > 0)
            {
                SceneObject aTopmost = Scene.Scene.GetItems().Last.Value;
                SceneObject aFounded = aTopmost.FindDescendantMatching<SceneObject>(g_OuttroFinder);
                if (aFounded != null)
                {
                    IsFindOuttro = true;
                    aTargetObject = aFounded;
                    effectTime = 0;
                }
                else if (FindTarget(Scene.Scene.GetItems().Last.Value, out aTargetObject, theHintAnchors) == false)
                {
                    aFounded = Scene.Scene.GetItems().Last.Value.FindDescendantMatching<SceneObject>(g_OuttroAlternativeChecker);
                    if (aFounded != null && aFounded.GetLockedOverride() == false && aFounded.GetEnabledOverride())
                    {
                        aTargetObject = aFounded;
                        effectTime = 0;
                    }
                }
            }
            else
            {
                FindTarget(Scene.Scene.GetRoot(), out aTargetObject, theHintAnchors);
            }

            // Returning false means no hint was shown.
            if (aTargetObject == null)
            {
                return false;
            }

            // An outtro target is only played forward. A drag hint draws an effect from each
            // anchor toward the target, and any other target gets a single effect at its facing
            // point.
            if (IsFindOuttro == true)
            {
                aTargetObject.PlayForward();
            }
            else if (theHintAnchors.Count > 0)
            {
                foreach (Vector22 aAnchor in theHintAnchors)
                {
                    if (dispatcher != null)
                    {
                        dispatcher.AddEffect((Point)aAnchor, StringTable.pae(59974));
                    }
                    // The third point passed to StartItem uses the target's X and the anchor's Y:
                    // an anchor at (100, 300) and a target facing (500, 200) give (500, 300).
                    Vector22 aEnd = new Vector22(aTargetObject.GetWorldFacing().X, aAnchor.Y);
                    if (layer != null)
                    {
                        EffectPlayer anEffect = layer.StartItem(1, aAnchor, aTargetObject.GetWorldFacing(), aEnd, ResourceManager.Instance.LoadImage(StringTable.pae(59986)), StringTable.pae(60008));
                        anEffect.SetLabel(StringTable.pae(60020));
                    }
                }
            }
            else if (dispatcher != null)
            {
                dispatcher.AddEffect((Point)aTargetObject.GetWorldFacing(), StringTable.pae(60046));
            }

            // The camera moves only while CameraDirector is playing. With anchors, it jumps to the
            // first anchor at once and then moves on to the target; otherwise it makes a single
            // move to the target.
            if (CameraDirector.Instance.IsPlay)
            {
                if (theHintAnchors.Count > 0)
                {
                    CameraDirector.Instance.QueueMove(theHintAnchors[0], PlaybackMode.Immediate);
                    CameraDirector.Instance.QueueMove(aTargetObject, PlaybackMode.Chained);
                }
                else
                {
                    CameraDirector.Instance.QueueMove(aTargetObject, PlaybackMode.Single);
                }
            }

            return true;
        }

        protected void RefreshIfDirty()
        {
            if ((dirtyFlags & 2u) != 0u)
            {
                RefreshAllGroups();
            }
        }

        protected void OnEntityChanged(SceneObject a)
        {
            RefreshAllGroups();
        }

        protected void ActivateEntity(Lever a)
        {
            NamedItemList aGroup = null;
            // A lever whose group key is not in GroupsByKey is ignored entirely.
            if (GroupsByKey.TryGetValue(a.GetGroupKey(), out aGroup) == true)
            {
                // The enabled override is turned off first, so FindTarget cannot offer this lever
                // again while its effect is in flight.
                a.SetEnabledOverride(false);
                AssetManager.Instance.GetAsset(StringTable.pae(60058), StringTable.pae(60068));
                // Without a layer or a counter widget, no tagged effect is started, so
                // OnDialogResult has nothing to act on for this lever.
                if (layer != null && aGroup.GetOwner() != null)
                {
                    Rect2 aBounds = aGroup.GetOwner().AbsoluteBounds();
                    // The effect runs from the lever to the counter's center, with a third point
                    // at the counter's X and the lever's Y.
                    Vector22 aEnd = new Vector22((float)aBounds.GetCenter().X, a.GetWorldFacing().Y);
                    EffectPlayer anEffect = layer.StartItem(0, a.GetWorldFacing(), (Vector22)aGroup.GetOwner().AbsoluteBounds().GetCenter(), aEnd, a.GetTexture(), StringTable.pae(60096));
                    // The tag carries the group and the lever, which OnDialogResult reads back to
                    // remove the lever.
                    anEffect.SetTag(new object[] { aGroup, a });
                    anEffect.SetLabel(StringTable.pae(60108));
                    if (dispatcher != null)
                    {
                        dispatcher.AddEffect((Point)a.GetWorldFacing(), StringTable.pae(60120));
                    }
                }
            }
        }

        protected void OnLevelLoaded(PageModule a, FormEventKind b)
        {
            if (b != FormEventKind.Closed)
            {
                return;
            }
            // Unsubscribed first, so the handler runs only once for each completion form.
            a.Activated -= OnLevelLoaded;
            // The level name and game type are read from the root's attributes through one buffer
            // that is emptied between reads. If either attribute is missing, no scene is loaded.
            BinaryBuffer lBuffer = new BinaryBuffer();
            if (Scene.GetRootObject().GetAttribute(StringTable.pae(60134), (AttributeWriter)lBuffer))
            {
                string aLevelName = ReaderExtensions.ReadString(lBuffer);
                lBuffer.Empty();
                if (Scene.GetRootObject().GetAttribute(StringTable.pae(60156), (AttributeWriter)lBuffer))
                {
                    string aGameType = ReaderExtensions.ReadString(lBuffer);
                    // The load is scheduled through ActionScheduler rather than run inside the
                    // close event.
                    ActionScheduler.Instance.Schedule(new Action(() => Session.Instance.LoadScene(aGameType, aLevelName)));
                }
            }
        }

        protected void OnProgressChanged(ValueTween a, ProgressEventType b)
        {
            // Only a Reset of the bar halts and hides the completion panel.
            if (b != ProgressEventType.Reset)
            {
                return;
            }
            if (CompletePanel != null)
            {
                CompletePanel.Halt();
                CompletePanel.Visible = false;
            }
        }

        protected void RegisterEntity(SceneObject a)
        {
            // Only nodes that carry the lever type name are registered.
            if (a.GetTypeName() != StringTable.pae(60176))
            {
                return;
            }
            Lever aLever = a as Lever;
            NamedItemList aGroup = null;
            // A group is created the first time its key is seen, but only visible levers are
            // counted in it.
            if (GroupsByKey.TryGetValue(aLever.GetGroupKey(), out aGroup) == false)
            {
                aGroup = new NamedItemList(aLever.GetGroupKey());
                GroupsByKey.Add(aLever.GetGroupKey(), aGroup);
            }
            if (aLever.GetSelfVisible() == true)
            {
                aGroup.AddItem(aLever);
            }
        }

        /// <summary xml:lang="en">
        /// Creates a counter for each item group.
        /// </summary>
        protected void InitializeGroups()
        {
            // Needs both the viewport and the template from WireChildEvents. Without either, no
            // counters are created and the groups keep no owner, so UpdateGroupDisplay skips them.
            if (Viewport == null || Template == null)
            {
                return;
            }

            foreach (NamedItemList aGroup in GroupsByKey.Values)
            {
                // Each group owns its own clone, and UpdateGroupDisplay writes its text and color
                // there.
                aGroup.SetOwner(Template.Clone() as RichTextBlock);
                Viewport.AddChild(aGroup.GetOwner());
                UpdateGroupDisplay(aGroup);
            }
        }

        /// <summary xml:lang="en">
        /// Update the counters of all item groups.
        /// </summary>
        protected void RefreshAllGroups()
        {
            // Redraws every counter; called on a dirty-flag update and whenever a node stops its
            // host.
            foreach (NamedItemList aGroup in GroupsByKey.Values)
            {
                UpdateGroupDisplay(aGroup);
            }
        }

        /// <summary xml:lang="en">
        /// Update the counter of one item group.
        /// </summary>
        public void UpdateGroupDisplay(NamedItemList a)
        {
            // Groups without a counter widget are skipped.
            if (a == null || a.GetOwner() == null)
            {
                return;
            }
            // The plural format is used only for counts above 1, so counts of 0 and 1 share the
            // other format. The text is translated with the group name and count as its arguments.
            string lFormat = a.GetCount() > 1 ? StringTable.pae(60234) : StringTable.pae(60184);
            a.GetOwner().Text = LocalizationCatalog.Instance.TranslateText(lFormat, new object[] { a.GetName(), a.GetCount() });
            a.GetOwner().Visible = true;

            // The color is chosen in order: 0 items gives EmptyStyle whatever else holds; 3 items
            // with the first one locked gives ActiveStyle; anything else gives NormalStyle.
            Color2 lColor = NormalStyle;
            if (a.GetCount() == 0)
            {
                lColor = EmptyStyle;
            }
            else if (a[0].GetLockedOverride() == true)
            {
                lColor = ActiveStyle;
            }
            a.GetOwner().SetWireColor(lColor);
        }

        /// <summary xml:lang="en">
        /// Get the number of items that remain to be found.
        /// </summary>
        public int CountEntities()
        {
            // Sums the counts of all groups, and returns 0 when there are no groups.
            int lTotalCount = 0;
            foreach (NamedItemList aGroup in GroupsByKey.Values)
            {
                lTotalCount += aGroup.GetCount();
            }
            return lTotalCount;
        }

        protected bool TryCompleteIfEmpty()
        {
            // Returns true only when completion actually ran.
            if (CountEntities() != 0)
            {
                return false;
            }
            ApplyConfiguration();
            return true;
        }

        public void ApplyConfiguration()
        {
            // Every step here is optional: the named node plays only if it is found, the item is
            // granted only if the root has that attribute, and each form text is set only if its
            // attribute is present.
            SceneObject aNode = Scene.FindElement(StringTable.pae(60286));
            if (aNode != null)
            {
                aNode.PlayForward();
            }

            DelimitedRecord lRecord = new DelimitedRecord();
            if (Scene.GetRootObject().GetAttribute(StringTable.pae(60300), (AttributeWriter)lRecord))
            {
                // The attribute text is parsed as an unsigned id, and one unit of that item is
                // added to pack 0 of the default inventory. Text that is not a valid unsigned
                // number makes Convert.ToUInt32 throw.
                uint lItemId = Convert.ToUInt32(lRecord.ToString());
                InventoryContainer.Default.SetItem(0u, lItemId, 1u);
            }

            PageModule aPage = WindowManager.Instance.OpenWindow<HoCompleteForm>(StringTable.pae(60312));
            if (aPage != null)
            {
                // Closing this form later loads a scene through OnLevelLoaded.
                aPage.Activated += OnLevelLoaded;
                // The record is cleared before and after each read, so each text starts from an
                // empty record.
                lRecord.Clear();
                HoCompleteForm aForm = (HoCompleteForm)aPage.Form;
                if (Scene.GetRootObject().GetAttribute(StringTable.pae(60336), (AttributeWriter)lRecord))
                {
                    aForm.SetTitle(lRecord.ToString());
                    lRecord.Clear();
                }
                if (Scene.GetRootObject().GetAttribute(StringTable.pae(60356), (AttributeWriter)lRecord))
                {
                    aForm.SetSubtitle(lRecord.ToString());
                    lRecord.Clear();
                }
                if (Scene.GetRootObject().GetAttribute(StringTable.pae(60378), (AttributeWriter)lRecord))
                {
                    aForm.SetDescription(lRecord.ToString());
                    lRecord.Clear();
                }
            }
        }

        protected bool FindTarget(SceneObject a, out SceneObject b, List<Vector22> theHintAnchors)
        {
            List<Lever> aHoEntities = new List<Lever>();
            b = null;
            // The passes run in order, and the first one with candidates wins: levers, drag
            // switches with a usable case, modal triggers, drag handles, then levers again. In
            // every pass but the last, a candidate must have its locked override off, be
            // world-visible and have its enabled override on.
            a.ForEachNodePreorder<Lever>(theEntity =>
            {
                if (!theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride())
                {
                    aHoEntities.Add(theEntity);
                }
            });
            if (aHoEntities.Count != 0)
            {
                // One candidate is picked at random.
                Lever aEntity = aHoEntities[RandomUtil.NextIntBetween(0, aHoEntities.Count - 1)];
                SceneObject aFounded = null;
                if (!string.IsNullOrEmpty(aEntity.GetHintTarget()))
                {
                    // When the lever names a hint target, the hint points at that target instead
                    // of at the lever.
                    aFounded = aEntity.Root.FindDescendantByName<SceneObject>(aEntity.GetHintTarget());
                }
                if (aFounded == null)
                {
                    aFounded = aEntity;
                }
                b = aFounded;
                return true;
            }

            // A random switch is chosen. Its first case whose label matches the key or target name
            // of an available drag handle decides the hint.
            List<DragSwitch> aSwitchEntities = new List<DragSwitch>();
            a.ForEachNodePreorder<DragSwitch>(theEntity =>
            {
                if (!theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride())
                {
                    aSwitchEntities.Add(theEntity);
                }
            });
            if (aSwitchEntities.Count != 0)
            {
                DragSwitch aSwitch = aSwitchEntities[RandomUtil.NextIntBetween(0, aSwitchEntities.Count - 1)];
                ConditionCase aCase = null;
                foreach (ConditionCase anItem in aSwitch.GetCaseTable())
                {
                    DragHandle aMatch = a.FindDescendantMatching<DragHandle>(theEntity =>
                        !theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride()
                        && (theEntity.GetKey() == anItem.GetLabel() || theEntity.GetTargetName() == anItem.GetLabel()));
                    if (aMatch != null)
                    {
                        aCase = anItem;
                        break;
                    }
                }

                // The switch becomes the target, and the facing of a random matching handle is
                // added as the hint anchor. If no case matched, this pass ends without a target
                // and the search moves on.
                if (aCase != null)
                {
                    b = aSwitch;
                    List<DragHandle> aDragEntities = new List<DragHandle>();
                    a.ForEachNodePreorder<DragHandle>(theEntity =>
                    {
                        if (!theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride())
                        {
                            if (theEntity.GetTargetName() == aCase.GetLabel() || theEntity.GetKey() == aCase.GetLabel())
                            {
                                aDragEntities.Add(theEntity);
                            }
                        }
                    });
                    if (aDragEntities.Count > 0)
                    {
                        DragHandle aAnchor = aDragEntities[RandomUtil.NextIntBetween(0, aDragEntities.Count - 1)];
                        theHintAnchors.Add(aAnchor.GetWorldFacing());
                    }
                    return true;
                }
            }

            List<ModalTriggerObject> aModalTriggerEntities = new List<ModalTriggerObject>();
            a.ForEachNodePreorder<ModalTriggerObject>(theEntity =>
            {
                if (!theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride())
                {
                    aModalTriggerEntities.Add(theEntity);
                }
            });
            if (aModalTriggerEntities.Count != 0)
            {
                b = aModalTriggerEntities[RandomUtil.NextIntBetween(0, aModalTriggerEntities.Count - 1)];
                return true;
            }

            List<DragHandle> aDragAreas = new List<DragHandle>();
            a.ForEachNodePreorder<DragHandle>(theEntity =>
            {
                if (!theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride())
                {
                    aDragAreas.Add(theEntity);
                }
            });
            if (aDragAreas.Count != 0)
            {
                b = aDragAreas[RandomUtil.NextIntBetween(0, aDragAreas.Count - 1)];
                return true;
            }

            // The last pass accepts enabled levers that are either locked or world-visible.
            aHoEntities.Clear();
            aHoEntities = new List<Lever>();
            a.ForEachNodePreorder<Lever>(theEntity =>
            {
                if (theEntity.GetLockedOverride() || theEntity.WorldVisible)
                {
                    if (theEntity.GetEnabledOverride())
                    {
                        aHoEntities.Add(theEntity);
                    }
                }
            });
            if (aHoEntities.Count != 0)
            {
                Lever aEntity = aHoEntities[RandomUtil.NextIntBetween(0, aHoEntities.Count - 1)];
                SceneObject aFounded = null;
                if (!string.IsNullOrEmpty(aEntity.GetHintTarget()))
                {
                    aFounded = aEntity.Root.FindDescendantByName<SceneObject>(aEntity.GetHintTarget());
                }
                if (aFounded == null)
                {
                    aFounded = aEntity;
                }
                b = aFounded;
                return true;
            }
            // Returns false when no pass found a candidate, leaving b null.
            return false;
        }

        public bool ActivateByName(string a)
        {
            // Looks up a lever by name and runs the same activation as a click, but without the
            // world-enabled check that HandleScenePointer makes.
            Lever aLever = Scene.Scene.FindNode<Lever>(a);
            if (aLever == null)
            {
                return false;
            }
            ActivateEntity(aLever);
            return true;
        }

        static bool IsOuttroDialog(SceneObject a)
        {
            // Matches a key by its ending, ignoring case.
            return a.GetKey().EndsWith(StringTable.pae(60398), StringComparison.InvariantCultureIgnoreCase);
        }

        static bool IsOuttroExecuteEvent(SceneObject a)
        {
            // Needs a matching type name and a key that contains the marker text anywhere,
            // ignoring case.
            if (a.GetTypeName() != StringTable.pae(60410))
            {
                return false;
            }
            return a.GetKey().IndexOf(StringTable.pae(60426), StringComparison.InvariantCultureIgnoreCase) >= 0;
        }
    }
}
