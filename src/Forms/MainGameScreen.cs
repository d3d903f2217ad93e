/*
 * Runs the main game screen. It hosts a loadable sub-scene, a hint panel, a journal panel, a
 * sliding target selector and an objective animation. WireChildEvents and OnChildAdded store these
 * children by key and subscribe to their events. OnAttached subscribes to JournalBook and Session
 * events, and OpenModuleDocs removes those subscriptions. Sub-scenes are loaded from the profile's
 * slot folder or the default folder, then shown or hidden through deferred ActionScheduler
 * actions. Each element's user attributes are saved by key when the sub-scene stops and restored
 * when it loads. Hints are counted in inventory slot (1, 0): claiming one adds one, and using one
 * removes one. Two timers, advanced in OnUpdate, animate the selector and limit how long the
 * objective bar stays up.
 */
using System;
using SlotState = Inventory.SlotState;
using System.Collections.Generic;
using System.Globalization;
using Input;
using App.Drawing;
using App.Windows;
using CommandKind = App.Windows.CommandKind;
using App.FileSystem;
using Items;
using Components;
using Geometry;
using Inventory;
using Elements;
using App.Widgets;
using Effects;
using Assets;
using Game.Switches;
using Serialization2;
using Data2;
using Sessions;
using Game.Configuration;
using Game.Saves;
using Core2;
using Serialization;
using db;

namespace Forms
{
	public class MainGameScreen : GameScene
	{
		public const string SubsceneName = "subscene";
		
		public const string MainGameName = "MainGame";
		
		/// <summary>
		/// Lowercased name of the sub-scene last loaded; it is reset to empty when a load fails.
		/// </summary>
		protected string CurrentSubsceneName;
		
		public SceneWidget SubScene
		{
			get
			{
				return SubSceneView;
			}
		}
		
		protected SceneWidget SubSceneView;
		
		protected HintPanel SceneView;
		
		protected JournalPanel CommandPanel;
		
		protected Widget TargetSelector;
		
		protected AnimationTrack ObjectiveBar;
		
		/// <summary>
		/// Timer that limits how long ShowObjective keeps the objective bar visible; it is advanced
		/// in OnUpdate.
		/// </summary>
		protected Fader PopupController = new Fader();
		
		/// <summary>
		/// Its Value moves the target selector between MaxPosition and MinPosition and fades its
		/// wire colour; see OnDragMoved.
		/// </summary>
		protected Switch DragController = new Switch();
		
		/// <summary>
		/// MinPosition is the selector's position when it was wired, and MaxPosition is that point
		/// moved by the selector's height on Y. For example, a selector at (10, 100) with height 40
		/// gives Max (10, 140).
		/// </summary>
		protected Vector22 MinPosition;
		
		protected Vector22 MaxPosition;
		
		private static readonly AttributeNameTable AttributeNames;
		
		/// <summary>
		/// Type-name lookup tables, built on first use and shared by all instances.
		/// </summary>
		private static Dictionary<string, int> pointerTypeIndices;
		
		private static Dictionary<string, int> hoverTypeIndices;
		
		public MainGameScreen()
		{
			CurrentSubsceneName = string.Empty;
			MinPosition = Vector22.Zero;
			MaxPosition = Vector22.Zero;
		}
		
		public override string GetFormSubtype()
		{
			return StringTable.Get(53156);
		}
		
		public override void Dispose()
		{
			DragController.Dispose();
			SceneView = null;
			CommandPanel = null;
			PopupController.Dispose();
			base.Dispose();
		}
		
		public override void Expose()
		{
			base.Expose();
			PopupController.Expose();
			DragController.Initialize();
			// Subscribed in Expose; nothing in this class unsubscribes them, and Dispose disposes
			// the controller.
			DragController.TurnedOn += OnDragStarted;
			DragController.Finished += OnDragEnded;
			DragController.ValueChanged += OnDragMoved;
			DragController.Position = 0.5f;
		}
		
		public override ICopyable Clone()
		{
			return new MainGameScreen().Copy(this);
		}
		
		public override void OnChildAdded(SceneNode node)
		{
			base.OnChildAdded(node);
			if (node.GetKey() == StringTable.Get(53176))
			{
				SubSceneView = (node as SceneWidget);
				if (SubSceneView != null)
				{
					SubSceneView.Started += OnSubSceneShown;
					SubSceneView.Loaded += OnSubSceneLoaded;
					// Loaded has two handlers, so a load both restores saved attributes and calls
					// OnSubSceneRefreshed.
					SubSceneView.Stopped += OnSubSceneSelected;
					SubSceneView.Loaded += OnSubSceneRefreshed;
					SubSceneView.ElementAdded += OnSceneChildBound;
				}
			}
		}
		
		public override void OnChildRemoved(SceneNode node)
		{
			base.OnChildRemoved(node);
			// Removes exactly the handlers OnChildAdded added, and only when the stored view is
			// the node being removed.
			if (SubSceneView != null && object.ReferenceEquals(SubSceneView, node))
			{
				SubSceneView.Started -= OnSubSceneShown;
				SubSceneView.Loaded -= OnSubSceneLoaded;
				SubSceneView.Stopped -= OnSubSceneSelected;
				SubSceneView.Loaded -= OnSubSceneRefreshed;
				SubSceneView.ElementAdded -= OnSceneChildBound;
			}
		}
		
		protected virtual void OnSubSceneShown(SceneWidget a, string b)
		{
		}
		
		protected virtual void OnSubSceneLoaded(SceneWidget a, string b)
		{
			// Copies the attributes saved when the sub-scene last stopped back onto each element,
			// matched by key.
			SubSceneView.ForEachElement(ReadSlotAttributes);
			string text = string.Empty;
			SceneObject root = SubSceneView.Scene.GetRoot();
			if (root.TryGetUserAttribute(StringTable.Get(53196), out text))
			{
				root.RemoveUserAttribute(StringTable.Get(53220));
			}
		}
		
		protected virtual void OnSubSceneSelected(SceneWidget a, string b)
		{
			// Takes a snapshot of every element's user attributes so that a later load can restore
			// them.
			SubSceneView.ForEachElement(WriteSlotAttributes);
		}
		
		protected virtual void OnSubSceneRefreshed(SceneWidget a, string b)
		{
		}

		/// <summary>
		/// The user attributes each sub-scene element held when its sub-scene last stopped, by key.
		/// </summary>
		protected readonly Dictionary<string, Elements.Element> SlotAttributes = new Dictionary<string, Elements.Element>();

		protected void WriteSlotAttributes(SceneObject element)
		{
			Elements.Element saved = new Elements.Element();
			AttributeCopier.CopyUserAttributes(element, saved);
			// Overwrites any earlier snapshot for the same key, so elements that share a key keep
			// only the last one written.
			SlotAttributes[element.GetKey()] = saved;
		}

		protected void ReadSlotAttributes(SceneObject element)
		{
			Elements.Element saved;
			// Elements that have no snapshot are left unchanged.
			if (SlotAttributes.TryGetValue(element.GetKey(), out saved))
			{
				AttributeCopier.CopyUserAttributes(saved, element);
			}
		}
		
		public override void OnShown()
		{
			base.OnShown();
		}
		
		protected virtual void OnHidden()
		{
		}
		
		protected override void WireChildEvents(Widget a)
		{
			base.WireChildEvents(a);
			string text;
			if ((text = a.GetKey()) == null)
			{
				return;
			}
			if (text == StringTable.Get(53244))
			{
				CommandPanel = (a as JournalPanel);
				if (CommandPanel != null)
				{
					CommandPanel.StateChanged2 += OnPanelEvent;
				}
			}
			else if (text == StringTable.Get(53262))
			{
				SceneView = (a as HintPanel);
				if (SceneView != null)
				{
					SceneView.HintRequested += OnViewEvent;
				}
			}
			else if (text == StringTable.Get(53274))
			{
				TargetSelector = a;
				if (TargetSelector != null)
				{
					// The slide range is taken once, at wiring time. A selector that is already
					// visible snaps the controller straight to on.
					MinPosition = (Vector22)TargetSelector.Position();
					MaxPosition = (Vector22)(TargetSelector.Position() + new Point(0, TargetSelector.Height()));
					if (TargetSelector.Visible)
					{
						DragController.SnapOn();
					}
				}
			}
			else if (text == StringTable.Get(53284))
			{
				ObjectiveBar = (a as AnimationTrack);
			}
		}
		
		protected override void HandleNodeAdded(SceneWidget a, SceneObject b)
		{
			base.HandleNodeAdded(a, b);
			// Every scene object added to the main scene sends its Engaged events to
			// HandleScenePointer.
			b.Engaged += HandleScenePointer;
		}
		
		protected override void OnUpdate(float a)
		{
			base.OnUpdate(a);
			// Both timers advance by the same frame time that the base scene receives.
			DragController.Advance(a);
			PopupController.Update(a);
		}
		
		public override void OnAttached()
		{
			base.OnAttached();
			if (SceneView != null)
			{
				// Starts the hint countdown from the session's TimeScale2 value.
				SceneView.ShowHintCountdown(Session.Instance.TimeScale2);
				SceneView.UpdateState(16384u, false);
			}
			if (ObjectiveBar != null)
			{
				// The objective bar shows and plays only while the session's HasError2 flag is
				// set.
				ObjectiveBar.Visible = Session.Instance.HasError2;
				if (ObjectiveBar.Visible)
				{
					ObjectiveBar.Play(true);
				}
			}
			// These subscriptions on shared singletons pair with the removals in OpenModuleDocs;
			// without those removals, the singletons would keep calling into this screen.
			JournalBook.Default.PageChanged += OnSceneEvent;
			Session.Instance.SessionFailed += OnMapToggled;
		}
		
		public override void OpenModuleDocs()
		{
			base.OpenModuleDocs();
			Session.Instance.HasError2 = false;
			JournalBook.Default.PageChanged -= OnSceneEvent;
			Session.Instance.SessionFailed -= OnMapToggled;
		}
		
		protected override void HandleChildStateChange(Widget a, PointerEventKind b, ShapeState g)
		{
			base.HandleChildStateChange(a, b, g);
			PointerEventKind kind = b;
			if (kind != PointerEventKind.Down)
			{
				return;
			}
			// A pointer Down on an empty spot of the sub-scene closes it, while an empty spot of
			// the main scene only shows the click effect at the pointer bounds.
			if (SubSceneView == a && SubSceneView.Scene.GetCurrent() == null)
			{
				HideSubScene();
			}
			else if (Scene == a && Scene.Scene.GetCurrent() == null)
			{
				ShowClickEffect((Vector22)g.bounds);
			}
		}
		
		protected override void OnChildClicked(ButtonControl a, ButtonEventKind b, DragArgs g)
		{
			base.OnChildClicked(a, b, g);
			if (b == ButtonEventKind.Clicked)
			{
				string text;
				if ((text = a.GetKey()) == null)
				{
					return;
				}
				if (text == StringTable.Get(53324))
				{
					FormManager.Instance.OpenForm(StringTable.Get(53404));
				}
				else if (text == StringTable.Get(53348))
				{
					// Besides opening its form, this button clears HasError2 and stops and hides
					// the objective bar.
					FormManager.Instance.OpenForm(StringTable.Get(53424));
					if (ObjectiveBar != null)
					{
						Session.Instance.HasError2 = false;
						if (ObjectiveBar != null)
						{
							ObjectiveBar.Visible = false;
							ObjectiveBar.Stop();
						}
					}
				}
				else if (text == StringTable.Get(53382))
				{
					FormManager.Instance.OpenForm(StringTable.Get(53458));
				}
			}
		}
		
		protected virtual void HandleScenePointer(SceneObject a, PointerEvent b, Vector22 g)
		{
			// A disabled object still gets the click effect. An enabled one gets it only when its
			// type name is in the table, and unknown or null type names do nothing.
			if (!a.IsWorldEnabled())
			{
				ShowClickEffect(g);
				return;
			}
			string typeName;
			if ((typeName = a.GetTypeName()) == null)
			{
				return;
			}
			Dictionary<string, int> dictionary = pointerTypeIndices;
			if (dictionary == null)
			{
				Dictionary<string, int> dictionary2 = new Dictionary<string, int>(9);
				dictionary2.Add(StringTable.Get(53476), 0);
				dictionary2.Add(StringTable.Get(53490), 1);
				dictionary2.Add(StringTable.Get(53504), 2);
				dictionary2.Add(StringTable.Get(53518), 3);
				dictionary2.Add(StringTable.Get(53536), 4);
				dictionary2.Add(StringTable.Get(53548), 5);
				dictionary2.Add(StringTable.Get(53560), 6);
				dictionary2.Add(StringTable.Get(53576), 7);
				dictionary2.Add(StringTable.Get(53588), 8);
				dictionary = dictionary2;
				pointerTypeIndices = dictionary2;
			}
			int num;
			if (dictionary.TryGetValue(typeName, out num))
			{
				// All nine indices lead to the same action, ShowClickEffect.
				switch (num)
				{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					ShowClickEffect(g);
					break;
				}
			}
		}
		
		protected virtual void HandleSceneHover(SceneObject a, PointerEvent b, Vector22 g)
		{
			// Same rules as HandleScenePointer, but with its own table; OnSceneChildBound attaches
			// this handler to sub-scene elements.
			if (!a.IsWorldEnabled())
			{
				ShowClickEffect(g);
				return;
			}
			string typeName;
			if ((typeName = a.GetTypeName()) == null)
			{
				return;
			}
			Dictionary<string, int> dictionary = hoverTypeIndices;
			if (dictionary == null)
			{
				Dictionary<string, int> dictionary2 = new Dictionary<string, int>(9);
				dictionary2.Add(StringTable.Get(53606), 0);
				dictionary2.Add(StringTable.Get(53620), 1);
				dictionary2.Add(StringTable.Get(53634), 2);
				dictionary2.Add(StringTable.Get(53648), 3);
				dictionary2.Add(StringTable.Get(53666), 4);
				dictionary2.Add(StringTable.Get(53678), 5);
				dictionary2.Add(StringTable.Get(53690), 6);
				dictionary2.Add(StringTable.Get(53706), 7);
				dictionary2.Add(StringTable.Get(53718), 8);
				dictionary = dictionary2;
				hoverTypeIndices = dictionary2;
			}
			int num;
			if (dictionary.TryGetValue(typeName, out num))
			{
				switch (num)
				{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					ShowClickEffect(g);
					break;
				}
			}
		}
		
		protected override void OnDialogResult(CarrierModule a, CommandKind b, EffectPlayer g)
		{
			base.OnDialogResult(a, b, g);
			CommandKind kind = b;
			// Only Finished results are handled. The first label marks the hint panel dirty and
			// plays an effect and an asset; the second plays a different effect and asset; any
			// other label is ignored.
			if (kind != CommandKind.Finished)
			{
				return;
			}
			string text;
			if ((text = g.GetLabel()) == null)
			{
				return;
			}
			string text2;
			if (!(text == StringTable.Get(53736)))
			{
				if (!(text == StringTable.Get(53748)))
				{
					return;
				}
			}
			else
			{
				if (SceneView != null)
				{
					SceneView.MarkDirty(16384u);
				}
				if (dispatcher != null)
				{
					dispatcher.AddEffect((Point)g.GetCurrentPosition(), StringTable.Get(53774));
				}
				AssetManager.Instance.GetAsset(StringTable.Get(53796), StringTable.Get(53806));
				return;
			}
			if (dispatcher != null)
			{
				dispatcher.AddEffect((Point)g.GetCurrentPosition(), StringTable.Get(53850));
			}
			text2 = StringTable.Get(53862);
			string logFilter = StringTable.Get(53872);
			AssetManager.Instance.GetAsset(text2, logFilter);
		}
		
		protected virtual void ShowClickEffect(Vector22 a)
		{
			// Does nothing when there is no effect dispatcher.
			if (dispatcher != null)
			{
				dispatcher.AddEffect((Point)a, StringTable.Get(53898));
			}
		}
		
		public override bool TryEnterGame(uint a, string b, Vector22 g, Texture2 o)
		{
			// For this one key, activates hint slot (1, 0) and adds one to it, plays the effects,
			// finishes the hint and reports the entry as handled. All other keys go to the base
			// scene.
			if (b == StringTable.Get(53912))
			{
				AssetManager.Instance.GetAsset(StringTable.Get(53924), StringTable.Get(53934));
				SlotState slot = InventoryContainer.Default.GetItem(1u, 0u);
				if (slot != null)
				{
					slot.SetActive(true);
					slot.AddAmount(0u, 1u);
				}
				Vector22 start = g;
				// The effect path ends level with the start point at the hint panel's horizontal
				// centre, passing through the panel's centre; with no hint panel nothing flies.
				if (SceneView != null)
				{
					Vector22 end = new Vector22((float)SceneView.AbsoluteBounds().GetCenter().X, start.Y);
					EffectPlayer effect = layer.StartItem(1, start, (Vector22)SceneView.AbsoluteBounds().GetCenter(), end, o, StringTable.Get(53962));
					effect.SetLabel(StringTable.Get(53974));
				}
				if (dispatcher != null)
				{
					dispatcher.AddEffect((Point)start, StringTable.Get(53986));
				}
				if (SceneView != null)
				{
					SceneView.FinishHint();
				}
				return true;
			}
			return base.TryEnterGame(a, b, g, o);
		}
		
		public string GetSubsceneFolder()
		{
			// This path is relative; TrySetSubScene and TryLoadSubScene put it under the profile's
			// slot path.
			return PathUtil.CombineNormalized(StringTable.Get(54000), StringTable.Get(54016));
		}
		
		public override int GetAttributeIndex(string a)
		{
			int num = AttributeNames.IndexOf(a);
			if (num >= 0)
			{
				// Offsets local indices by 18, so the single local name, at position 0, becomes
				// attribute 18; GetAttributeCount returns 19 to match.
				return num + 18;
			}
			return base.GetAttributeIndex(a);
		}
		
		public override string GetAttributeName(int a)
		{
			if (a >= 18 && a < 19)
			{
				return AttributeNames.GetName(a - 18);
			}
			return base.GetAttributeName(a);
		}
		
		public override int GetAttributeCount()
		{
			return 19;
		}
		
		public override bool SetAttribute(int a, AttributeReader b)
		{
			HintAttribute attribute = (HintAttribute)a;
			if (attribute == HintAttribute.Hint)
			{
				return true;
			}
			return base.SetAttribute(a, b);
		}
		
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			HintAttribute attribute = (HintAttribute)a;
			if (attribute == HintAttribute.Hint)
			{
				return true;
			}
			return base.GetAttribute(a, b);
		}
		
		public override bool IsDefaultAttribute(int a)
		{
			HintAttribute attribute = (HintAttribute)a;
			if (attribute == HintAttribute.Hint)
			{
				return true;
			}
			return base.IsDefaultAttribute(a);
		}
		
		protected virtual void OnPendingStateChanged(PageModule a, FormEventKind b)
		{
			FormEventKind kind = b;
			// Only a Closed event from a page with the expected description is acted on. That page
			// unsubscribes this handler before the command panel shows its secondary view, and
			// pages with other descriptions stay subscribed.
			if (kind != FormEventKind.Closed)
			{
				return;
			}
			string text;
			if ((text = a.GetDescription()) != null)
			{
				if (!(text == StringTable.Get(54036)))
				{
					return;
				}
				a.Activated -= OnPendingStateChanged;
				if (CommandPanel != null)
				{
					CommandPanel.ShowSecondary();
				}
			}
		}
		
		public virtual bool TryUseHint(out int a)
		{
			// The base version never grants a hint, so ShowNoCommandMessage opens the sub-scene
			// instead unless a subclass overrides this.
			a = 0;
			return false;
		}
		
		public bool TrySetSubScene(string a)
		{
			if (SubSceneView == null || string.IsNullOrEmpty(a))
			{
				return false;
			}
			// For example, "Cellar" becomes "cellar" plus a fixed suffix, placed in the sub-scene
			// folder. If the profile slot holds that path with the registry's default extension,
			// the slot copy is loaded instead.
			a = a.ToLowerInvariant();
			string text = a + StringTable.Get(54062);
			string text2 = PathUtil.CombineNormalized(GetSubsceneFolder(), text);
			Profile profile = SaveManager.Instance.GetCurrentProfile();
			if (profile != null)
			{
				string text3 = PathUtil.CombineNormalized(profile.SlotPath, text2);
				if (FileOperations.FileExists(PathUtil.ReplaceExtension(text3, FormatRegistry.Instance.DefaultPath)))
				{
					text2 = text3;
				}
			}
			// The name is set before loading so that handlers raised during the load can see it,
			// and it is cleared again if the load fails.
			CurrentSubsceneName = a;
			if (!SubSceneView.LoadScene(text2))
			{
				CurrentSubsceneName = string.Empty;
				return false;
			}
			return true;
		}
		
		public bool TryLoadSubScene(string a)
		{
			if (SubSceneView == null || string.IsNullOrEmpty(a))
			{
				return false;
			}
			Profile profile = SaveManager.Instance.GetCurrentProfile();
			if (profile == null)
			{
				return false;
			}
			string text = a + StringTable.Get(54062);
			string text2 = PathUtil.CombineNormalized(profile.SlotPath, GetSubsceneFolder());
			// Creates the slot's sub-scene folder if it does not exist, then returns whether the
			// view holds an element at the combined path.
			if (!FileSystemHelper.DirectoryExists(text2))
			{
				FileSystemHelper.CreateDirectory(text2);
			}
			text2 = PathUtil.CombineNormalized(text2, text);
			return SubSceneView.HasElement(text2)?true:false;
		}
		
		public void HideSubScene()
		{
			// Deferred through the scheduler, so the hide happens when the scheduler runs the
			// action rather than inside the calling handler.
			ActionScheduler.Instance.Schedule(HideSubSceneNow);
		}
		
		public bool TryOpenSubScene(string a)
		{
			// Refuses when the view is missing or already visible, or when the load fails; only a
			// successful load schedules the show.
			if (SubSceneView == null || SubSceneView.Visible)
			{
				return false;
			}
			if (!TrySetSubScene(a))
			{
				return false;
			}
			ActionScheduler.Instance.Schedule(ShowSubSceneNow);
			return true;
		}
		
		public void SetSubSceneVisible(bool a)
		{
			if (TargetSelector != null)
			{
				TargetSelector.Visible = a;
			}
		}
		
		public void SetDragActive(bool a)
		{
			if (TargetSelector != null)
			{
				if (a)
				{
					DragController.TurnOn();
				}
				else
				{
					DragController.TurnOff();
				}
			}
		}
		
		public void RefreshView()
		{
			if (SceneView != null)
			{
				SceneView.UpdateState(16384u, false);
			}
		}
		
		protected void ShowObjective()
		{
			if (ObjectiveBar != null)
			{
				ObjectiveBar.Visible = true;
				ObjectiveBar.Play(true);
				// Reset happens before subscribing, and OnPopupClosed unsubscribes itself, so each
				// play has one close handler. The duration comes from the configuration,
				// defaulting to 5.
				PopupController.Reset();
				PopupController.Stopped += OnPopupClosed;
				PopupController.Play(GameConfig.Default.ReadFloatOr(StringTable.Get(54074), 5f));
			}
		}
		
		protected void OnSceneChildBound(SceneWidget a, SceneObject b)
		{
			// Every bound element also gets the hover handler. One type name adds
			// OnActionTriggered to the element's existing drag state handler, and another
			// subscribes HandleRecordEvent. Either cast throws if the object is not of the
			// expected class.
			b.Engaged += HandleSceneHover;
			string typeName;
			if ((typeName = b.GetTypeName()) == null)
			{
				return;
			}
			if (!(typeName == StringTable.Get(54126)))
			{
				if (typeName != StringTable.Get(54138))
				{
					return;
				}
			}
			else
			{
				DragHandle handle = (DragHandle)b;
				handle.SetStateHandler((DragStateHandler)Delegate.Combine(handle.GetStateHandler(), new DragStateHandler(OnActionTriggered)));
				return;
			}
			((ScriptObject)b).Activated += HandleRecordEvent;
		}
		
		protected void OnViewEvent(HintPanel a, HintEventKind b)
		{
			HintEventKind kind = b;
			switch (kind)
			{
			default:
				return;
			case HintEventKind.Claimed:
			{
				AssetManager.Instance.GetAsset(StringTable.Get(54150), StringTable.Get(54160));
				if (dispatcher != null)
				{
					string text;
					Point offset;
					Point target;
					// If the panel has an offset attribute, the effect appears at that offset from
					// the panel's position; otherwise it appears at the panel's centre. For
					// example, an offset of (5, -3) on a panel at (100, 200) gives (105, 197).
					if (a.TryGetUserAttribute(StringTable.Get(54198), out text) && Point.TryParse(text, CultureInfo.InvariantCulture, out offset))
					{
						target = offset + a.AbsolutePosition();
					}
					else
					{
						target = a.AbsoluteBounds().GetCenter();
					}
					dispatcher.AddEffect(target, StringTable.Get(54230));
					// The claimed hint adds one to slot (1, 0), and RefreshView then updates the
					// panel.
					SlotState slot = InventoryContainer.Default.GetItem(1u, 0u);
					if (slot != null)
					{
						slot.AddAmount(0u, 1u);
					}
					RefreshView();
				}
				return;
			}
			case HintEventKind.Requested:
				ShowNoCommandMessage();
				return;
			}
		}
		
		protected void OnPanelEvent(JournalPanel a, StateKind b)
		{
			StateKind kind = b;
			switch (kind)
			{
			default:
				return;
			case StateKind.Requested:
				a.ShowPrimary();
				return;
			case StateKind.BookOpening:
				AssetManager.Instance.GetAsset(StringTable.Get(54252), StringTable.Get(54262));
				return;
			case StateKind.Discovering:
				AssetManager.Instance.GetAsset(StringTable.Get(54304), StringTable.Get(54314));
				return;
			case StateKind.BookOpened:
			{
				// Watches the opened page so that OnPendingStateChanged can react when it closes.
				PageModule page = FormManager.Instance.OpenForm(StringTable.Get(54358));
				if (page != null)
				{
					page.Activated += OnPendingStateChanged;
				}
				return;
			}
			}
		}
		
		protected void OnMapToggled(Session session, SessionEventArgs b)
		{
			// A failed session shows the objective bar and starts its timer.
			if (b == SessionEventArgs.Failed && ObjectiveBar != null)
			{
				ObjectiveBar.Visible = true;
				ShowObjective();
			}
		}
		
		protected void OnSceneEvent(JournalBook a, JournalEventKind b)
		{
			JournalEventKind kind = b;
			if (kind != JournalEventKind.EntryAdded)
			{
				return;
			}
			AssetManager.Instance.GetAsset(StringTable.Get(54384), StringTable.Get(54394));
			if (dispatcher != null && CommandPanel != null)
			{
				dispatcher.AddEffect(CommandPanel.AbsoluteBounds().GetCenter(), StringTable.Get(54438));
			}
		}
		
		protected void ShowNoCommandMessage()
		{
			int num;
			SlotState slot = InventoryContainer.Default.GetItem(1u, 0u);
			// A hint is used only if the slot holds at least one and TryUseHint grants it. One is
			// removed only when the granted value is positive. For example, with an amount of 1
			// and a granted value of 2, the amount drops to 0 and the countdown is set to 0.
			if (slot != null && slot.GetAmount() > 0u && TryUseHint(out num))
			{
				AssetManager.Instance.GetAsset(StringTable.Get(54470), StringTable.Get(54480));
				if (num > 0 && slot != null && slot.GetAmount() > 0u)
				{
					slot.RemoveAmount(1u);
					if (slot.GetAmount() == 0u && SceneView != null)
					{
						SceneView.ShowHintCountdown(0f);
					}
					if (SceneView != null)
					{
						SceneView.MarkDirty(16384u);
					}
				}
			}
			else
			{
				TryOpenSubScene(StringTable.Get(54506));
			}
		}
		
		protected void OnDragStarted(Switch a)
		{
			if (TargetSelector != null)
			{
				TargetSelector.Visible = true;
			}
		}
		
		protected void OnDragEnded(Switch a)
		{
			if (TargetSelector != null)
			{
				// When the switch finishes, the selector stays visible only if the switch ended in
				// the On state.
				TargetSelector.Visible = (a.State == Switch.TimelineState.On);
			}
		}
		
		protected void OnDragMoved(Switch a)
		{
			if (TargetSelector != null)
			{
				// Value 0 puts the selector at MaxPosition with a transparent wire, and 1 puts it
				// at MinPosition in white. A value of 0.5 gives the midpoint at half opacity.
				TargetSelector.SetPosition((Point)Point.Lerp(MaxPosition, MinPosition, a.Value));
				TargetSelector.SetWireColor(Color2.Lerp(Color2.Transparent, Color2.White, a.Value));
			}
		}
		
		protected void OnPopupClosed(Fader a)
		{
			// Unsubscribing here keeps the next ShowObjective to a single handler.
			a.Stopped -= OnPopupClosed;
			ObjectiveBar.Stop();
			ObjectiveBar.Visible = false;
			Session.Instance.HasError2 = false;
		}
		
		public void SetStage(int a)
		{
			if (SceneView != null)
			{
				SceneView.ApplyObjectiveData(a);
			}
		}
		
		private void HideSubSceneNow()
		{
			// Acts only while the view is visible: it hides the view, checks the slot copy of the
			// current sub-scene, resets the scene, then calls OnHidden.
			if (SubSceneView.Visible)
			{
				SubSceneView.Visible = false;
				TryLoadSubScene(CurrentSubsceneName);
				SubSceneView.Scene.Reset();
				OnHidden();
			}
		}
		
		private void ShowSubSceneNow()
		{
			SubSceneView.Visible = true;
			SubSceneView.PlayForward();
			// Calls this screen's OnShown after the sub-scene starts playing forward.
			OnShown();
		}
		
		static MainGameScreen()
		{
			// Holds the name of attribute 18, the only attribute this screen adds.
			AttributeNames = new AttributeNameTable(new string[]
			{
				StringTable.Get(54526)
			});
		}
	}
}
