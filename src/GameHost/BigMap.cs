/*
 * Configures the game when the module registers and when the application starts. At registration,
 * host input events are routed to the window manager, and script command sets, asset bundles,
 * catalog providers and typed cheat triggers are registered. Once the application starts, the
 * configured window sizes, volumes, tooltip texts, profiles and language are applied, and then a
 * first scene or a chain of splash forms is launched. Per-frame update and render calls are passed
 * on to the window, slide, animation, camera and tooltip singletons. The file also defines
 * serialized data objects (points keyed in a point map, links to point ids, a data record and save
 * slots), which expose their fields by attribute index with default checks. Points and slots
 * re-key themselves in their owning collection when their key changes to a free one.
 */
namespace GameHost
{
	using System;
	using System.Collections;
	using App.Animation;
	using App.FileSystem;
	using App.Logging2;
	using App.Modules;
	using App.Widgets;
	using Assets;
	using Attributes;
	using Camera.Motion;
	using Catalogs;
	using Core;
	using Core2;
	using Effects2;
	using Execution;
	using Flow;
	using Forms;
	using GameActions2;
	using Game.Configuration;
	using Game.Items;
	using Game.Saves;
	using Geometry;
	using Guidance;
	using Hierarchy;
	using Input;
	using Presentation;
	using Providers;
	using Registry;
	using Resources;
	using ScriptCommands;
	using Services;
	using Sessions;
	using Singletons;
	using db;
	using Targeting;
	using Tracking;
	using TypedText;
	using VariableCommands;
	using Viewport2;

	/// <summary>
	/// Game module driven by the module host. RegisterHandlers subscribes to shared singletons,
	/// OnHostReady does the configured startup once the application starts, and ReleaseResources
	/// removes the host and viewport subscriptions; per-frame work goes through Preview, Update and
	/// Render.
	/// </summary>
	public class GameSetup : ModuleBase
	{
		protected const string FormsKey = "forms";
		protected const string WidgetsKey = "widgets";
		/// <summary>
		/// The five feature strings are registered as typed triggers in RegisterHandlers, and
		/// OnFeatureTyped compares the first event argument against them.
		/// </summary>
		public const string HeaterFeature = "icheater";
		public const string HelpFeature = "ineedhelp";
		public const string CompleteFeature = "complete";
		public const string WholeMapFeature = "wholemap";
		public const string AutoPlayFeature = "autoplay";
		public const string ExtensionNamespace = "Game.Ext";

		/// <summary>
		/// False until the heater code is typed or WriteActive is called; OnFeatureTyped reads it
		/// to gate the other codes.
		/// </summary>
		protected bool IsActive;
		/// <summary>
		/// Empty until RegisterHandlers fills it from the string table.
		/// </summary>
		protected string Title = string.Empty;
		protected string VersionText = string.Empty;

		#region 📌 GameSetup properties
		public bool ReadActive()
		{
			return IsActive;
		}

		public void WriteActive(bool value)
		{
			IsActive = value;
		}

		public string ReadTitle()
		{
			return Title;
		}

		public string Version
		{
			get { return VersionText; }
		}
		#endregion

		#region 📌 GameSetup module
		public override string GetName()
		{
			return StringTable.Get(60732);
		}

		/// <summary>
		/// Base registration runs first, then command sets, asset bundles and catalog providers are
		/// added and host input is routed to the window manager. The window and fullscreen sizes
		/// set here are fallbacks that OnHostReady overwrites with configured values.
		/// </summary>
		public override void RegisterHandlers(ModuleCollection modules)
		{
			base.RegisterHandlers(modules);
			Title = StringTable.Get(60752);
			WindowManager.Instance.SetBasePath(StringTable.Get(60766));
			WindowManager.Instance.SetThemePath(StringTable.Get(60780));
			StandardEvaluator.Instance.AddModule(new VariableCommandSet());
			StandardEvaluator.Instance.AddModule(new GameActionSet());
			// Subscribed before the sizes below are set, so any Changed event those calls raise
			// reaches OnScreenModeChanged.
			DisplayViewport.Instance.Changed += OnScreenModeChanged;
			DisplayViewport.Instance.SetWindowSize(new Size(1024, 768));
			DisplayViewport.Instance.SetFullscreenSize(new Size(1280, 768));
			AssetManager.Instance.AddBundle(StringTable.Get(60798), new SelectedTargetFallback());
			AssetManager.Instance.AddBundle(StringTable.Get(60812), new SelectedTargetFilter());
			ModuleHost host = ModuleHost.Instance;
			// Each host event added here is removed in ReleaseResources with the same handler, so
			// a new subscription needs a matching removal there.
			host.StateChanged += WindowManager.Instance.SetLocation;
			host.ObjectEntered += WindowManager.Instance.BeginDrag;
			host.ObjectExited += WindowManager.Instance.CancelDrag;
			host.ObjectMoved += WindowManager.Instance.EndDrag;
			host.Updated += WindowManager.Instance.ScrollFocused;
			host.ObjectSelected += WindowManager.Instance.HandlePointerDown;
			host.ObjectDeselected += WindowManager.Instance.HandlePointerUp;
			// The removal in ReleaseResources builds a new delegate; C# delegate equality compares
			// target and method, so that removal still matches this one.
			host.CharacterTyped += new CharTypedHandler(WindowManager.Instance.HandleKeyPress);
			host.ObjectSelected += IgnoreEvent;
			AnimationPlayer.Instance.SetState(LanguageCode.None);
			TextureCatalog.Instance.AddModule(new TextureProvider());
			ProfileCatalog.Instance.AddModule(new ProfileProvider());
			NodeFactory.Instance.AddModule(new NodeProvider());
			// The typed cheat codes; OnFeatureTyped acts on them.
			TypedTextWatcher.Instance.AddTrigger(HeaterFeature);
			TypedTextWatcher.Instance.AddTrigger(HelpFeature);
			TypedTextWatcher.Instance.AddTrigger(CompleteFeature);
			TypedTextWatcher.Instance.AddTrigger(WholeMapFeature);
			TypedTextWatcher.Instance.AddTrigger(AutoPlayFeature);
			TypedTextWatcher.Instance.SetHandler(OnFeatureTyped);
			// When the application is paused at registration, neither the start nor the stop
			// handler is attached. The configured sizes, profiles, language and first scene in
			// OnHostReady, and the profile save on stop, then do not come from this module.
			if (!ApplicationManager.Instance.IsPaused())
			{
				ApplicationManager.Instance.Started += OnHostReady;
				ApplicationManager.Instance.Stopped += OnPostReady;
			}
		}

		/// <summary>
		/// Mirrors the host and viewport subscriptions made in RegisterHandlers and releases the
		/// base last; the start and stop handlers remove themselves when they fire.
		/// </summary>
		public override void ReleaseResources()
		{
			ModuleHost host = ModuleHost.Instance;
			host.StateChanged -= WindowManager.Instance.SetLocation;
			host.ObjectEntered -= WindowManager.Instance.BeginDrag;
			host.ObjectExited -= WindowManager.Instance.CancelDrag;
			host.ObjectMoved -= WindowManager.Instance.EndDrag;
			host.Updated -= WindowManager.Instance.ScrollFocused;
			host.ObjectSelected -= WindowManager.Instance.HandlePointerDown;
			host.ObjectDeselected -= WindowManager.Instance.HandlePointerUp;
			host.CharacterTyped -= new CharTypedHandler(WindowManager.Instance.HandleKeyPress);
			host.ObjectSelected -= IgnoreEvent;
			DisplayViewport.Instance.Changed -= OnScreenModeChanged;
			base.ReleaseResources();
		}

		public override void Preview(float elapsed)
		{
			WindowManager.Instance.PreviewScale(elapsed);
		}

		/// <summary>
		/// Each frame, slide moves advance first, then window scaling and window updates, then
		/// animations and the camera, all with the same elapsed value.
		/// </summary>
		public override void Update(float elapsed)
		{
			SlideFormManager.Instance.AdvanceMoves(elapsed);
			WindowManager.Instance.ApplyScale(elapsed);
			WindowManager.Instance.UpdateAll();
			AnimationPlayer.Instance.Update(elapsed);
			CameraDirector.Instance.Advance(elapsed);
		}

		/// <summary>
		/// Windows are drawn first, then tooltips, then animations, so when the renderer paints in
		/// call order the later ones appear on top.
		/// </summary>
		public override void Render(ShapeRenderer renderer)
		{
			WindowManager.Instance.RefreshAll(renderer);
			TooltipController.Instance.Render(renderer);
			AnimationPlayer.Instance.Draw(renderer);
		}
		#endregion

		#region 📌 GameSetup handlers
		/// <summary>
		/// Runs once at application start: it unsubscribes itself, applies configuration, loads
		/// profiles and the language, then opens the first scene. Arguments are read by position:
		/// index 1 is the scene, index 2 the level, and index 0 the language read by
		/// ResolveLanguage. For arguments {"en", "s", "l"}, with "s" not the reserved name, the
		/// session files are deleted, the session is reset and scene "s" is loaded at level "l".
		/// With only {"en", "s"} the level is empty and LoadScene(string.Empty) starts the default
		/// flow.
		/// </summary>
		protected void OnHostReady(ApplicationManager manager)
		{
			manager.Started -= OnHostReady;
			// A null argument array, or one too short for the index, yields an empty name rather
			// than an exception.
			string sceneName = manager.GetArguments() == null || manager.GetArguments().Length < 2 ? string.Empty : manager.GetArguments()[1];
			string levelName = manager.GetArguments() == null || manager.GetArguments().Length < 3 ? string.Empty : manager.GetArguments()[2];
			GameConfig config = GameConfig.Default;
			config.IsNameValid(StringTable.Get(60830));
			// Configured sizes fall back to the same 1024x768 window and 1280x768 fullscreen
			// values that RegisterHandlers set.
			DisplayViewport.Instance.SetWindowSize(new Size(config.ReadIntOr(StringTable.Get(60854), 1024), config.ReadIntOr(StringTable.Get(60880), 768)));
			DisplayViewport.Instance.SetFullscreenSize(new Size(config.ReadIntOr(StringTable.Get(60908), 1280), config.ReadIntOr(StringTable.Get(60942), 768)));
			manager.Version = config.ReadStringOr(StringTable.Get(60978), StringTable.Get(60996));
			LogSinkRegistry.WriteFormatToDefault(StringTable.Get(61006), new object[] { config.ReadStringOr(StringTable.Get(61034), StringTable.Get(61052)) });
			ViewRegistry.Instance.IsKnownName(StringTable.Get(61070));
			Resources.ResourceManager.Instance.DeleteResourceFile(StringTable.Get(61114));
			ItemTable.Default.IsValidItemName(StringTable.Get(61166));
			Singleton.Instance.ScopeContains(StringTable.Get(61210));
			DefaultTaskTracker.Instance.HasTag(StringTable.Get(61262));
			DefaultGuidanceController.Instance.HasTutorial(StringTable.Get(61306));
			DefaultState.Instance.ContainsDialog(StringTable.Get(61358));
			SharedObjectiveTracker.Instance.IsLocationTracked(StringTable.Get(61406));
			GlobalProcedures.Instance.EvaluateCondition(StringTable.Get(61446));
			Resources.ResourceManager.Instance.LoadGroup(StringTable.Get(61494));
			ResourcePool.Instance.LoadDirectory(StringTable.Get(61506));
			TooltipController.Instance.SetTargetText(config.ReadStringOr(StringTable.Get(61528), StringTable.Get(61552)));
			TooltipController.Instance.SetDefaultText(config.ReadStringOr(StringTable.Get(61586), StringTable.Get(61610)));
			// Four bundles get volumes from configuration with fallbacks of 0.7, 0.2, 0.7 and 0.7;
			// a bundle that is not registered is skipped.
			Assets.HintPanel panel = AssetManager.Instance.GetBundle(StringTable.Get(61644));
			if (panel != null)
			{
				panel.SetVolume(config.ReadFloatOr(StringTable.Get(61654), 0.7f));
			}
			panel = AssetManager.Instance.GetBundle(StringTable.Get(61694));
			if (panel != null)
			{
				panel.SetVolume(config.ReadFloatOr(StringTable.Get(61708), 0.2f));
			}
			panel = AssetManager.Instance.GetBundle(StringTable.Get(61748));
			if (panel != null)
			{
				panel.SetVolume(config.ReadFloatOr(StringTable.Get(61762), 0.7f));
			}
			panel = AssetManager.Instance.GetBundle(StringTable.Get(61802));
			if (panel != null)
			{
				panel.SetVolume(config.ReadFloatOr(StringTable.Get(61820), 0.7f));
			}
			// Profiles load before ResolveLanguage, which reads the saved language from the
			// SaveManager settings.
			SaveManager saves = SaveManager.Instance;
			saves.LoadProfiles();
			LocalizationCatalog.Instance.SetDirectory(StringTable.Get(61864));
			string language = ResolveLanguage();
			LogSinkRegistry.WriteFormatToDefault(StringTable.Get(61892), new object[] { language });
			LocalizationCatalog.Instance.LoadLanguage(language);
			// The product name is looked up only after LoadLanguage, so it comes from the language
			// just chosen.
			string productKey = config.ReadStringOr(StringTable.Get(61924), StringTable.Get(61950));
			manager.ProductName = LocalizationCatalog.Instance.LookupText(productKey);
			saves.ActivateSavedProfile();
			// With no saved profile active, the viewport falls back to standard quality,
			// fullscreen and a kept aspect ratio.
			if (saves.GetCurrentProfile() == null)
			{
				DisplayViewport viewport = DisplayViewport.Instance;
				viewport.SetQuality(ControlScheme.Standard);
				viewport.SetFullscreen(true);
				viewport.SetKeepAspect(true);
			}
			// One reserved scene name resumes the current session scene and ignores the level
			// argument.
			if (sceneName == StringTable.Get(61978))
			{
				Session.Instance.LoadCurrentScene();
				return;
			}
			// A missing scene or level argument starts the default flow through
			// LoadScene(string.Empty) instead.
			if (string.IsNullOrEmpty(sceneName) || string.IsNullOrEmpty(levelName))
			{
				LoadScene(string.Empty);
				return;
			}
			// An explicit scene and level discard the previous session's files and state before
			// loading.
			Session.Instance.DeleteSessionFiles();
			Session.Instance.Reset();
			Session.Instance.LoadScene(sceneName, levelName);
		}

		/// <summary>
		/// Saves the current profile when the application stops, unsubscribing first so this
		/// happens once.
		/// </summary>
		protected void OnPostReady(ApplicationManager manager)
		{
			manager.Stopped -= OnPostReady;
			SaveManager.Instance.SaveCurrentProfile();
		}

		/// <summary>
		/// Only size changes are forwarded; the window manager receives the viewport's current
		/// size, and other change kinds are ignored.
		/// </summary>
		protected void OnScreenModeChanged(DisplayViewport viewport, ViewportChange change)
		{
			if (change != ViewportChange.SizeChanged)
			{
				return;
			}
			WindowManager.Instance.SetCurrentSize(viewport.GetCurrentSize());
		}

		/// <summary>
		/// The heater code makes the module active, which the autoplay checks before it goes on; the
		/// other codes work only while the module is active.
		/// </summary>
		protected void OnFeatureTyped(TypedTextWatcher sender, TriggerEvent kind, object[] args)
		{
			string feature = (string)args[0];
			if (feature == HeaterFeature)
			{
				WriteActive(true);
			}
			else if (!IsActive)
			{
				return;
			}
			else if (feature == WholeMapFeature)
			{
				SharedObjectiveTracker.Instance.MarkAllComplete();
			}
			else if (feature == AutoPlayFeature)
			{
				CameraDirector.Instance.BeginPlayback();
			}
		}

		protected void IgnoreEvent(PointerEvent e)
		{
		}

		protected void SetFlagTrue(ref bool flag)
		{
			flag = true;
		}

		/// <summary>
		/// Completion handler that LoadScene attaches to splash forms, and only the Finished event
		/// counts. The handler first removes itself from the form's Completed delegate, so a later
		/// Finished event cannot launch a second time. It then loads the scene name that LoadScene
		/// stored on the form, which chains one splash form to the next.
		/// </summary>
		protected void OnSceneLoaded(SplashScreenForm form, SplashEvent kind)
		{
			if (kind != SplashEvent.Finished)
			{
				return;
			}
			form.SetCompleted((SplashEventHandler)Delegate.Remove(form.GetCompleted(), new SplashEventHandler(OnSceneLoaded)));
			LoadScene(form.SceneName);
		}

		/// <summary>
		/// Maps a scene name to three values: the form to launch, the scene name that form hands on
		/// when it finishes, and the level passed as the form's argument. A null or unknown name
		/// leaves all three empty. The empty name and the first known name each choose between two
		/// scene and level pairs, depending on whether either of two files exists. The last known
		/// name sets only the form, so its splash form, once finished, calls LoadScene with an
		/// empty name and goes through the startup branch again.
		/// </summary>
		protected void LoadScene(string scene)
		{
			string formName = string.Empty;
			string sceneLevel = string.Empty;
			string levelName = string.Empty;
			if (scene != null)
			{
				if (scene == string.Empty)
				{
					formName = StringTable.Get(62048);
					if (FileOperations.FileExists(StringTable.Get(62076)) || FileOperations.FileExists(StringTable.Get(62116)))
					{
						sceneLevel = StringTable.Get(62156);
						levelName = StringTable.Get(62174);
					}
					else
					{
						sceneLevel = StringTable.Get(62192);
						levelName = StringTable.Get(62204);
					}
				}
				else if (scene == StringTable.Get(62000))
				{
					formName = StringTable.Get(62216);
					if (FileOperations.FileExists(StringTable.Get(62244)) || FileOperations.FileExists(StringTable.Get(62284)))
					{
						sceneLevel = StringTable.Get(62324);
						levelName = StringTable.Get(62342);
					}
					else
					{
						sceneLevel = StringTable.Get(62360);
						levelName = StringTable.Get(62372);
					}
				}
				else if (scene == StringTable.Get(62018))
				{
					formName = StringTable.Get(62384);
					sceneLevel = StringTable.Get(62412);
					levelName = StringTable.Get(62424);
				}
				else if (scene == StringTable.Get(62036))
				{
					formName = StringTable.Get(62436);
				}
			}
			// Launch is called even when no name matched, with an empty form name. The callback
			// configures only splash forms: it stores the follow-on scene and appends
			// OnSceneLoaded with Delegate.Combine, so handlers already on the form are kept.
			FormLauncher.Instance.Launch(formName, new string[] { levelName }, new Action<FormWidget>(theForm =>
			{
				SplashScreenForm form = theForm as SplashScreenForm;
				if (form != null)
				{
					form.SceneName = sceneLevel;
					form.SetCompleted((SplashEventHandler)Delegate.Combine(form.GetCompleted(), new SplashEventHandler(OnSceneLoaded)));
				}
			}));
		}
		#endregion

		#region 📌 GameSetup language
		/// <summary>
		/// Picks the first non-empty value among the argument at index 0, the saved setting, the
		/// configured value and the module name, all lowercased. If configuration holds a language
		/// container that lacks this pick, it falls back to the first of saved, configured and
		/// module name that the container has, and otherwise to the container's first entry. For
		/// argument "fr", saved "de" and a container {"en", "de"}, "fr" is picked, is missing, and
		/// "de" is returned. When configuration has no such item, the first pick is returned as is.
		/// </summary>
		public string ResolveLanguage()
		{
			ApplicationManager manager = ApplicationManager.Instance;
			string language = string.Empty;
			string configured = GameConfig.Default.ReadStringOr(StringTable.Get(62782), string.Empty).ToLowerInvariant();
			string moduleLanguage = ApplicationManager.Instance.GetModuleName().ToLowerInvariant();
			string argument = manager.GetArguments() != null && manager.GetArguments().Length > 0 ? manager.GetArguments()[0].ToLowerInvariant() : string.Empty;
			string saved = SaveManager.Instance.GetSettings().Language.ToLowerInvariant();
			if (!string.IsNullOrEmpty(argument))
			{
				language = argument;
			}
			else if (!string.IsNullOrEmpty(saved))
			{
				language = saved;
			}
			else if (!string.IsNullOrEmpty(configured))
			{
				language = configured;
			}
			else
			{
				language = moduleLanguage;
			}
			NamedItem item = null;
			if (GameConfig.Default.TryGetItem(StringTable.Get(62802), out item))
			{
				ItemContainer languages = item as ItemContainer;
				// Keys are matched exactly, so the lowercased candidates need lowercase keys. If the
				// configured property is not a list, the first choice stands unchecked.
				if (languages != null && !languages.HasItem(language))
				{
					if (languages.HasItem(saved))
					{
						language = saved;
					}
					else if (languages.HasItem(configured))
					{
						language = configured;
					}
					else if (languages.HasItem(moduleLanguage))
					{
						language = moduleLanguage;
					}
					else
					{
						IEnumerator entries = languages.GetEnumerator();
						// An empty container leaves the unmatched pick in place.
						if (entries.MoveNext())
						{
							language = ((NamedItem)entries.Current).GetKeyValue();
						}
					}
				}
			}
			return language;
		}

		/// <summary>
		/// Finds this module in the shared module collection instead of keeping a static reference.
		/// </summary>
		public static GameSetup GetInstance()
		{
			return ModuleCollection.Instance.FindModule<GameSetup>();
		}
		#endregion
	} // GameSetup
}
namespace MapPoints
{
	using System;
	using Containers;
	using Data2;
	using Serialization;
	using Serialization2;
	using db;

	/// <summary>
	/// Keyed collection of MapPoint objects by their uint id, with MapId as its only serialized
	/// attribute at index 0.
	/// </summary>
	public class PointMap : EntryCollection<uint, MapPoint>
	{
		public const string MapName = "map";

		/// <summary>
		/// Starts at 0, while IsDefaultAttribute treats only uint.MaxValue as the default, so a new
		/// map's MapId does not count as default.
		/// </summary>
		protected uint MapId;
		private static readonly AttributeNameTable attributeNames;

		public PointMap() : base(MapName)
		{
		}

		#region 📌 PointMap static constructor
		static PointMap()
		{
			attributeNames = new AttributeNameTable(new string[] { StringTable.Get(62834) });
		}
		#endregion

		#region 📌 PointMap MapId
		public uint ReadMapId()
		{
			return MapId;
		}

		public void WriteMapId(uint value)
		{
			MapId = value;
		}
		#endregion

		#region 📌 PointMap
		/// <summary>
		/// Copies only MapId and returns this without calling the base Copy, so Clone produces a
		/// map with the same MapId and no points added by this code.
		/// </summary>
		public override ICopyable Copy(ICopyable sour)
		{
			var item = sour as PointMap;
			if (null != item)
			{
				MapId = item.MapId;
			}
			return this;
		}
		public override ICopyable Clone()
		{
			return new PointMap().Copy(this);
		}

		#region datatable
		public override string GetAttributeName(int index)
		{
			if (index >= 0 && index < 1)
			{
				return attributeNames.GetName(index);
			}
			return string.Empty;
		}
		public override int GetAttributeIndex(string name)
		{
			var idx = attributeNames.IndexOf(name);
			// IndexOf results below zero are normalised to -1 for unknown names.
			return idx >= 0 ? idx : -1;
		}
		public override int GetAttributeCount() { return 1; }

		public override bool SetAttribute(int index, AttributeReader data)
		{
			if ((MapPointAttribute)index == MapPointAttribute.MapId)
			{
				MapId = ReaderExtensions.ReadUInt32(data);
				return true;
			}
			return false;
		}
		public override bool GetAttribute(int index, AttributeWriter data)
		{
			if ((MapPointAttribute)index == MapPointAttribute.MapId)
			{
				data.Write(MapId);
				return true;
			}
			return false;
		}
		public override bool IsDefaultAttribute(int index)
		{
			return (MapPointAttribute)index == MapPointAttribute.MapId && MapId == uint.MaxValue;
		}
		#endregion

		#endregion

		#region 📌 PointMap points
		public bool TryGetPoint(uint id, out MapPoint point)
		{
			return TryGetItem(id, out point);
		}

		/// <summary>
		/// Returns the existing point for the id; otherwise it creates a point with that id and
		/// adds it, returning null only when AddItem refuses it. For id 5 absent from the map, a
		/// new MapPoint(5) is added and returned.
		/// </summary>
		public MapPoint GetOrCreatePoint(uint id)
		{
			MapPoint point = null;
			if (TryGetItem(id, out point))
			{
				return point;
			}
			point = new MapPoint(id);
			if (AddItem(point))
			{
				return point;
			}
			return null;
		}

		/// <summary>
		/// Both text methods hand this map to FormatRegistry and return its success flag.
		/// </summary>
		public bool TryLoadText(string path)
		{
			return FormatRegistry.Load(path, this);
		}

		public bool TrySaveText(string path)
		{
			return FormatRegistry.Save(path, this);
		}
		#endregion
	} // PointMap

	/// <summary>
	/// Point keyed by PointId inside a PointMap; uint.MaxValue means no id yet, as both HasId and
	/// IsDefaultAttribute test.
	/// </summary>
	public class MapPoint : TypedObject, IKeyed<uint>, IChildNode
	{
		public const string PointName = "point";

		/// <summary>
		/// Set through IChildNode.Parent. A parent that is not a PointMap is stored as null, which
		/// makes ChangePointId treat the point as detached.
		/// </summary>
		protected PointMap Map;
		protected uint PointId = uint.MaxValue;
		protected bool IsMarked;
		private static readonly AttributeNameTable attributeNames;

		#region 📌 MapPoint constructor
		public MapPoint()
		{
		}

		public MapPoint(uint id)
		{
			PointId = id;
		}

		static MapPoint()
		{
			attributeNames = new AttributeNameTable(new string[] { StringTable.Get(62876), StringTable.Get(62884) });
		}
		#endregion

		#region 📌 MapPoint interface implementation
		ICopyable IChildNode.Parent
		{
			get { return Map; }
			set { Map = value as PointMap; }
		}
		uint IKeyed<uint>.Key
		{
			get { return PointId; }
			// Setting the key goes through ChangePointId, so the owning map stays indexed by the
			// current id.
			set { ChangePointId(value); }
		}
		int IKeyed<uint>.KeyIndex { get { return 0; } }
		#endregion

		#region 📌 MapPoint PointId
		public bool HasId()
		{
			return PointId != uint.MaxValue;
		}

		public uint ReadPointId()
		{
			return PointId;
		}

		/// <summary>
		/// A detached point takes any new id. A point in a map moves only when the new id is free:
		/// it is removed under the old key, re-keyed and added back, so the map index follows. If
		/// the id is taken, the call changes nothing and reports nothing. Example: with points 3
		/// and 7 in a map, changing 3 to 7 leaves it at 3, while changing 3 to 9 re-adds it under
		/// 9.
		/// </summary>
		public void ChangePointId(uint value)
		{
			if (PointId != value)
			{
				if (null != Map)
				{
					if (!Map.ContainsKey(value))
					{
						PointMap map = Map;
						map.RemoveKey(PointId);
						PointId = value;
						map.AddItem(this);
						return;
					}
				}
				else
				{
					PointId = value;
				}
			}
		}

		public bool ReadMarked()
		{
			return IsMarked;
		}

		public void WriteMarked(bool value)
		{
			IsMarked = value;
		}
		#endregion

		#region 📌 MapPoint
		public override string GetTypeName() { return StringTable.Get(62862); }

		/// <summary>
		/// PointId is copied only into a detached point, so copying into a point held by a map
		/// never changes its key behind the map; IsMarked is always copied.
		/// </summary>
		public override ICopyable Copy(ICopyable sour)
		{
			var item = sour as MapPoint;
			if (null != item)
			{
				if (Map == null)
				{
					PointId = item.PointId;
				}
				IsMarked = item.IsMarked;
			}
			return this;
		}
		public override ICopyable Clone()
		{
			return new MapPoint().Copy(this);
		}

		#region datatable
		public override string GetAttributeName(int index)
		{
			if (index >= 0 && index < 2)
			{
				return attributeNames.GetName(index);
			}
			return string.Empty;
		}
		public override int GetAttributeIndex(string name)
		{
			var idx = attributeNames.IndexOf(name);
			return idx >= 0 ? idx : -1;
		}
		public override int GetAttributeCount() { return 2; }

		public override bool SetAttribute(int index, AttributeReader data)
		{
			switch ((MapPointField)index)
			{
				case MapPointField.PointId: PointId = ReaderExtensions.ReadUInt32(data); return true;
				case MapPointField.Marked: IsMarked = ReaderExtensions.ReadBool(data); return true;
			}
			return false;
		}
		public override bool GetAttribute(int index, AttributeWriter data)
		{
			switch ((MapPointField)index)
			{
				case MapPointField.PointId: data.Write(PointId); return true;
				case MapPointField.Marked: data.Write(IsMarked); return true;
			}
			return false;
		}
		/// <summary>
		/// Marked counts as default while false, and PointId while unset.
		/// </summary>
		public override bool IsDefaultAttribute(int index)
		{
			switch ((MapPointField)index)
			{
				case MapPointField.PointId: return PointId == uint.MaxValue;
				case MapPointField.Marked: return !IsMarked;
			}
			return false;
		}
		#endregion

		#endregion
	} // MapPoint
}
namespace Game.Maps
{
	using System;
	using Data2;
	using Serialization;
	using db;

	/// <summary>
	/// Link from its parent node to a target point id; uint.MaxValue means no target, which Dispose
	/// restores and IsDefaultAttribute tests.
	/// </summary>
	public class MapLink : TypedObject, IChildNode
	{
		public const string LinkName = "link";

		protected ICopyable ParentNode;
		protected uint TargetId = uint.MaxValue;
		private static readonly AttributeNameTable attributeNames;

		#region 📌 MapLink static constructor
		static MapLink()
		{
			attributeNames = new AttributeNameTable(new string[] { StringTable.Get(62972) });
		}
		#endregion

		#region 📌 MapLink interface implementation
		ICopyable IChildNode.Parent
		{
			get { return ParentNode; }
			set { ParentNode = value; }
		}
		#endregion

		#region 📌 MapLink TargetId
		public uint ReadTargetId()
		{
			return TargetId;
		}

		public void WriteTargetId(uint value)
		{
			TargetId = value;
		}
		#endregion

		#region 📌 MapLink
		/// <summary>
		/// Looks two levels up: the parent must itself be a child node whose parent is a PathMap.
		/// When that map holds the target point, the text includes the point's name and scene name;
		/// otherwise only the target id is formatted.
		/// </summary>
		public override string ToString()
		{
			PathMap map = ParentNode != null ? (ParentNode as IChildNode).Parent as PathMap : null;
			MapPoint point = null;
			if (map != null && map.TryGetItem(TargetId, out point) && point != null)
			{
				return string.Format(StringTable.Get(62902), TargetId, point.GetName(), point.SceneName);
			}
			return string.Format(StringTable.Get(62950), TargetId);
		}
		public override string GetTypeName() { return StringTable.Get(62960); }

		public override void Dispose()
		{
			TargetId = uint.MaxValue;
		}
		public override ICopyable Copy(ICopyable sour)
		{
			var item = sour as MapLink;
			if (null != item)
			{
				TargetId = item.TargetId;
			}
			return base.Copy(sour);
		}
		public override ICopyable Clone()
		{
			return new MapLink().Copy(this);
		}

		#region datatable
		public override string GetAttributeName(int index)
		{
			if (index >= 0 && index < 1)
			{
				return attributeNames.GetName(index);
			}
			return string.Empty;
		}
		public override int GetAttributeIndex(string name)
		{
			var idx = attributeNames.IndexOf(name);
			return idx >= 0 ? idx : -1;
		}
		public override int GetAttributeCount() { return 1; }

		public override bool SetAttribute(int index, AttributeReader data)
		{
			if ((MapLinkAttribute)index == MapLinkAttribute.TargetId)
			{
				TargetId = ReaderExtensions.ReadUInt32(data);
				return true;
			}
			return false;
		}
		public override bool GetAttribute(int index, AttributeWriter data)
		{
			if ((MapLinkAttribute)index == MapLinkAttribute.TargetId)
			{
				data.Write(TargetId);
				return true;
			}
			return false;
		}
		public override bool IsDefaultAttribute(int index)
		{
			return (MapLinkAttribute)index == MapLinkAttribute.TargetId && TargetId == uint.MaxValue;
		}
		#endregion

		#endregion
	} // MapLink
}
namespace Game.Saves
{
	using System;
	using Data2;
	using Serialization;
	using Serialization2;
	using db;

	/// <summary>
	/// Serialized record of an amount and a language code. Indices 0 and 1 are its own attributes,
	/// and other indices and names go to the base class.
	/// </summary>
	public class DataRecord : TypedObject
	{
		public const string DataName = "data";

		protected int Amount;
		protected string LanguageCode = string.Empty;
		private static readonly AttributeNameTable attributeNames;

		#region 📌 DataRecord static constructor
		static DataRecord()
		{
			attributeNames = new AttributeNameTable(new string[] { StringTable.Get(62992), StringTable.Get(63010) });
		}
		#endregion

		#region 📌 DataRecord Amount
		public int ReadAmount()
		{
			return Amount;
		}

		public void WriteAmount(int value)
		{
			Amount = value;
		}
		#endregion

		#region 📌 DataRecord Language
		/// <summary>
		/// このインスタンスの Language プロパティを取得します。
		/// このインスタンスの Language プロパティを設定します。
		/// </summary>
		public string Language {
			get	{
				return LanguageCode;
			}
			set	{
				LanguageCode = value;
			}
		} // Language
		#endregion

		#region 📌 DataRecord
		public override string GetTypeName() { return StringTable.Get(62980); }

		public override ICopyable Copy(ICopyable sour)
		{
			var item = sour as DataRecord;
			if (null != item)
			{
				WriteAmount(item.Amount);
				Language = item.LanguageCode;
			}
			return base.Copy(sour);
		}
		public override ICopyable Clone()
		{
			return new DataRecord().Copy(this);
		}

		#region datatable
		public override int GetAttributeIndex(string name)
		{
			var idx = attributeNames.IndexOf(name);
			return idx >= 0 ? idx : base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int index)
		{
			if (index >= 0 && index < 2)
			{
				return attributeNames.GetName(index);
			}
			return base.GetAttributeName(index);
		}
		public override int GetAttributeCount() { return 2; }

		public override bool SetAttribute(int index, AttributeReader data)
		{
			switch ((DataRecordField)index)
			{
				case DataRecordField.Amount: Amount = ReaderExtensions.ReadInt32(data); return true;
				case DataRecordField.Language: LanguageCode = ReaderExtensions.ReadString(data); return true;
			}
			return base.SetAttribute(index, data);
		}
		public override bool GetAttribute(int index, AttributeWriter data)
		{
			switch ((DataRecordField)index)
			{
				case DataRecordField.Amount: data.Write(Amount); return true;
				case DataRecordField.Language: data.Write(LanguageCode); return true;
			}
			return base.GetAttribute(index, data);
		}
		/// <summary>
		/// Any negative amount counts as default while 0 does not; a null or empty language counts
		/// as default.
		/// </summary>
		public override bool IsDefaultAttribute(int index)
		{
			switch ((DataRecordField)index)
			{
				case DataRecordField.Amount: return Amount < 0;
				case DataRecordField.Language: return string.IsNullOrEmpty(LanguageCode);
			}
			return base.IsDefaultAttribute(index);
		}
		#endregion

		#endregion

		#region 📌 DataRecord storage
		/// <summary>
		/// Both text methods pass this record to FormatRegistry and return its success flag.
		/// </summary>
		public bool TrySaveText(string path)
		{
			return FormatRegistry.Save(path, this);
		}

		public bool TryLoadText(string path)
		{
			return FormatRegistry.Load(path, this);
		}
		#endregion
	} // DataRecord

	/// <summary>
	/// Save entry keyed by Index within a Profile; its Parent accepts only a Profile, and anything
	/// else detaches it.
	/// </summary>
	public class SaveSlot : TypedObject, IKeyed<int>, IChildNode
	{
		protected const string SlotName = "slot";

		/// <summary>
		/// int.MinValue marks an unassigned slot; IsDefaultAttribute treats every negative index as
		/// unset.
		/// </summary>
		protected int Index = int.MinValue;
		protected string Title = string.Empty;
		protected string Description = string.Empty;
		protected string DisplayText = string.Empty;
		/// <summary>
		/// Set to the construction time, and IsDefaultAttribute never reports it as default.
		/// </summary>
		protected DateTime SavedAt = DateTime.Now;
		protected Profile SlotList;
		private static readonly AttributeNameTable attributeNames;

		#region 📌 SaveSlot static constructor
		static SaveSlot()
		{
			attributeNames = new AttributeNameTable(new string[] { StringTable.Get(63042), StringTable.Get(63056), StringTable.Get(63068), StringTable.Get(63080), StringTable.Get(63094) });
		}
		#endregion

		#region 📌 SaveSlot interface implementation
		ICopyable IChildNode.Parent
		{
			get { return SlotList; }
			set { SlotList = value as Profile; }
		}
		int IKeyed<int>.Key
		{
			get { return Index; }
			set { ChangeIndex(value); }
		}
		int IKeyed<int>.KeyIndex { get { return 0; } }
		#endregion

		#region 📌 SaveSlot properties
		public int ReadIndex()
		{
			return Index;
		}

		/// <summary>
		/// A detached slot takes any index. In a profile, the slot is re-keyed only when the value
		/// differs and is free: it is removed, given the index and added back; if the index is
		/// taken, nothing changes. Example: with slots 0 and 1, moving 0 to 1 keeps it at 0, while
		/// moving 0 to 4 re-adds it under 4.
		/// </summary>
		public void ChangeIndex(int value)
		{
			if (null != SlotList)
			{
				if (Index != value && !SlotList.ContainsKey(value))
				{
					Profile list = SlotList;
					list.Remove(this);
					Index = value;
					list.AddItem(this);
					return;
				}
			}
			else
			{
				Index = value;
			}
		}

		public string ReadTitle()
		{
			return Title;
		}

		public void WriteTitle(string value)
		{
			Title = value;
		}

		public string ReadDescription()
		{
			return Description;
		}

		public void WriteDescription(string value)
		{
			Description = value;
		}

		public string ReadDisplayText()
		{
			return DisplayText;
		}

		public void WriteDisplayText(string value)
		{
			DisplayText = value;
		}

		public DateTime ReadSavedAt()
		{
			return SavedAt;
		}

		public void WriteSavedAt(DateTime value)
		{
			SavedAt = value;
		}
		#endregion

		#region 📌 SaveSlot
		public override string ToString()
		{
			return DisplayText;
		}
		public override string GetTypeName() { return StringTable.Get(63030); }

		/// <summary>
		/// The index goes through ChangeIndex, so a slot in a profile keeps its old index when the
		/// source's index is taken. The other fields are copied directly before the base copy.
		/// </summary>
		public override ICopyable Copy(ICopyable sour)
		{
			var item = sour as SaveSlot;
			if (null != item)
			{
				ChangeIndex(item.Index);
				Title = item.Title;
				Description = item.Description;
				DisplayText = item.DisplayText;
				SavedAt = item.SavedAt;
			}
			return base.Copy(sour);
		}
		public override ICopyable Clone()
		{
			return new SaveSlot().Copy(this);
		}

		#region datatable
		public override int GetAttributeIndex(string name)
		{
			var idx = attributeNames.IndexOf(name);
			return idx >= 0 ? idx : base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int index)
		{
			if (index >= 0 && index < 5)
			{
				return attributeNames.GetName(index);
			}
			return base.GetAttributeName(index);
		}
		public override int GetAttributeCount() { return 5; }

		public override bool SetAttribute(int index, AttributeReader data)
		{
			switch ((SaveSlotField)index)
			{
				case SaveSlotField.Index: Index = ReaderExtensions.ReadInt32(data); return true;
				case SaveSlotField.Title: Title = ReaderExtensions.ReadString(data); return true;
				case SaveSlotField.Description: Description = ReaderExtensions.ReadString(data); return true;
				case SaveSlotField.DisplayText: DisplayText = ReaderExtensions.ReadString(data); return true;
				case SaveSlotField.SavedAt: SavedAt = ReaderExtensions.ReadDateTime(data); return true;
			}
			return base.SetAttribute(index, data);
		}
		public override bool GetAttribute(int index, AttributeWriter data)
		{
			switch ((SaveSlotField)index)
			{
				case SaveSlotField.Index: data.Write(Index); return true;
				case SaveSlotField.Title: data.Write(Title); return true;
				case SaveSlotField.Description: data.Write(Description); return true;
				case SaveSlotField.DisplayText: data.Write(DisplayText); return true;
				case SaveSlotField.SavedAt: data.Write(SavedAt); return true;
			}
			return base.GetAttribute(index, data);
		}
		public override bool IsDefaultAttribute(int index)
		{
			switch ((SaveSlotField)index)
			{
				case SaveSlotField.Index: return Index < 0;
				case SaveSlotField.Title: return string.IsNullOrEmpty(Title);
				case SaveSlotField.Description: return string.IsNullOrEmpty(Description);
				case SaveSlotField.DisplayText: return string.IsNullOrEmpty(DisplayText);
				case SaveSlotField.SavedAt: return false;
			}
			return base.IsDefaultAttribute(index);
		}
		#endregion

		#endregion
	} // SaveSlot
}
