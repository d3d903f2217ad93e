/*
 * Keeps the running game's session state: the scene to load, time scale, timestamp, error and
 * saving flags and a retry counter, all serialized through nine attributes. Expose registers the
 * game's inventory, variable table, journal, task progress, tutorials, dialogs and objective
 * states as children and resets the fields, Dispose tears them down, and Reset runs the two in
 * that order. Scene requests are deferred through ActionScheduler, then build a launch title and
 * address for FormLauncher, possibly resetting the session first. SaveSession and LoadSession
 * store the whole group in the current profile's slot 0 folder.
 */
using System;

using App.FileSystem;
using App.Widgets;
using Components;
using Containers;
using Core;
using Data2;
using db;
using Flow;
using Game.Configuration;
using Game.Saves;
using Guidance;
using Inventory;
using Items;
using Serialization;
using Serialization2;
using Services;
using Singletons;
using Surveys;
using Tracking;



namespace Sessions
{
	public class Session : EntityGroup
	{
		#region constants

		public const string SessionFolderName = "session";

		public const string SessionFileName = "session.xml";

		#endregion

		#region fields

		protected string currentSceneName;

		protected string SceneType;

		protected float TimeScale;

		protected uint Timestamp;

		protected string ErrorMessage;

		protected bool HasError;

		protected bool IsSaving;

		protected int Retries;

		protected bool IsRestarting;

		#endregion

		#region events

		protected SessionFailedHandler failedHandlers;

		#endregion

		#region values

		/// <summary>
		/// Created in the static constructor, so every caller shares this one session.
		/// </summary>
		public static readonly Session Instance;

		private static readonly AttributeNameTable attributeNames;

		public Session() : base(SessionFolderName)
		{
		}

		#endregion

		#region properties

		/// <summary>
		/// the name of the scene to switch to
		/// </summary>
		public string SceneName
		{
			get { return this.currentSceneName; }
			set { this.currentSceneName = value; }
		}

		/// <summary>
		/// the type value of the scene to switch to
		/// </summary>
		public string SceneType2
		{
			get { return this.SceneType; }
		}

		public float TimeScale2
		{
			get { return this.TimeScale; }
			set { this.TimeScale = value; }
		}

		public uint Timestamp2
		{
			get { return this.Timestamp; }
			set { this.Timestamp = value; }
		}

		public string ErrorMessage2
		{
			get { return this.ErrorMessage; }
		}

		public bool HasError2
		{
			get { return this.HasError; }
			set { this.HasError = value; }
		}

		public bool IsSaving2
		{
			get { return this.IsSaving; }
			set { this.IsSaving = value; }
		}

		public int Retries2
		{
			get { return this.Retries; }
			set { this.Retries = value; }
		}

		public bool IsRestarting2
		{
			get { return this.IsRestarting; }
			set { this.IsRestarting = value; }
		}

		#endregion

		#region delegate handlers

		/// <summary>
		/// Removing before adding keeps a handler registered at most once, so subscribing the same
		/// delegate twice does not make SetError call it twice.
		/// </summary>
		public event SessionFailedHandler SessionFailed
		{
			add
			{
				this.failedHandlers -= value;
				this.failedHandlers += value;
			}
			remove { this.failedHandlers -= value; }
		}

		#endregion

		#region interface properties

		public override string GetTypeName()
		{
			return StringTable.Get(68768);
		}

		#endregion

		#region methods

		/// <summary>
		/// Disposes each child Expose added and unsubscribes OnTaskChanged, undoing Expose so that
		/// Reset leaves the handler subscribed exactly once.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			InventoryContainer.Default.Dispose();
			Singleton.Instance.GetVariableTable().Dispose();
			JournalBook.Default.Dispose();
			DefaultTaskTracker.Instance.GetProgress().Dispose();
			DefaultGuidanceController.Instance.GetTutorials().Dispose();
			DefaultState.Instance.GetDialogs().Dispose();
			SharedObjectiveTracker.Instance.GetStates().Dispose();
			DefaultTaskTracker.Instance.Changed -= this.OnTaskChanged;
		}

		/// <summary>
		/// Subscribes to task changes, adds the seven subsystems as children, puts every field back
		/// to its start value, then grants a starting amount to the inventory item at (1, 0).
		/// </summary>
		public virtual void Expose()
		{
			DefaultTaskTracker.Instance.Changed += this.OnTaskChanged;
			this.Add(InventoryContainer.Default);
			this.Add(Singleton.Instance.GetVariableTable());
			this.Add(JournalBook.Default);
			this.Add(DefaultTaskTracker.Instance.GetProgress());
			this.Add(DefaultGuidanceController.Instance.GetTutorials());
			this.Add(DefaultState.Instance.GetDialogs());
			this.Add(SharedObjectiveTracker.Instance.GetStates());
			this.currentSceneName = StringTable.Get(68786);
			this.SceneType = StringTable.Get(68806);
			this.TimeScale = 1F;
			this.Timestamp = 0;
			this.ErrorMessage = string.Empty;
			this.HasError = false;
			this.IsSaving = false;
			this.Retries = 0;
			this.IsRestarting = false;
			InventoryContainer.Default.Expose();
			var
				slot = InventoryContainer.Default.GetItem(1u, 0u);
			// Nothing is granted if that item or the current profile is missing; the amount comes
			// from a per-difficulty config key with 0 as fallback, and an unlisted difficulty gets
			// none.
			if (slot != null)
			{
				slot.SetActive(false);
				var
					profile = SaveManager.Instance.GetCurrentProfile();
				if (profile != null)
				{
					switch (profile.Difficulty2)
					{
						default:
							break;
						case Difficulty.Easy:
							slot.AddAmount(0u, (uint) GameConfig.Default.ReadIntOr(StringTable.Get(68834), 0));
							break;
						case Difficulty.Normal:
							slot.AddAmount(0u, (uint) GameConfig.Default.ReadIntOr(StringTable.Get(68864), 0));
							break;
						case Difficulty.Hard:
							slot.AddAmount(0u, (uint) GameConfig.Default.ReadIntOr(StringTable.Get(68898), 0));
							break;
						case Difficulty.Expert:
							slot.AddAmount(0u, (uint) GameConfig.Default.ReadIntOr(StringTable.Get(68928), 0));
							break;
					}
				}
			}
		}

		/// <summary>
		/// Indices 0 to 8 come from the local name table; others go to base.
		/// </summary>
		public override string GetAttributeName(int a)
		{
			return a >= 0 && a < 9 ? Session.attributeNames.GetName(a) : base.GetAttributeName(a);
		}

		public override int GetAttributeIndex(string a)
		{
			var
				index = Session.attributeNames.IndexOf(a);
			return index >= 0 ? index : base.GetAttributeIndex(a);
		}

		/// <summary>
		/// Each case reads the type GetAttribute writes for it: strings, a Single time scale, a
		/// UInt32 timestamp, an Int32 retry count and bools.
		/// </summary>
		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch ((SessionAttribute) a)
			{
				case SessionAttribute.SceneName:
					this.currentSceneName = ReaderExtensions.ReadString(b);
					return true;
				case SessionAttribute.SceneType:
					this.SceneType = ReaderExtensions.ReadString(b);
					return true;
				case SessionAttribute.TimeScale:
					this.TimeScale = ReaderExtensions.ReadSingle(b);
					return true;
				case SessionAttribute.Timestamp:
					this.Timestamp = ReaderExtensions.ReadUInt32(b);
					return true;
				case SessionAttribute.ErrorMessage:
					this.ErrorMessage = ReaderExtensions.ReadString(b);
					return true;
				case SessionAttribute.HasError:
					this.HasError = ReaderExtensions.ReadBool(b);
					return true;
				case SessionAttribute.IsSaving:
					this.IsSaving = ReaderExtensions.ReadBool(b);
					return true;
				case SessionAttribute.Retries:
					this.Retries = ReaderExtensions.ReadInt32(b);
					return true;
				case SessionAttribute.IsRestarting:
					this.IsRestarting = ReaderExtensions.ReadBool(b);
					return true;
				default:
					return base.SetAttribute(a, b);
			}
		}

		public override bool GetAttribute(int a, AttributeWriter b)
		{
			switch ((SessionAttribute) a)
			{
				case SessionAttribute.SceneName:
					b.Write(this.currentSceneName);
					return true;
				case SessionAttribute.SceneType:
					b.Write(this.SceneType);
					return true;
				case SessionAttribute.TimeScale:
					b.Write(this.TimeScale);
					return true;
				case SessionAttribute.Timestamp:
					b.Write(this.Timestamp);
					return true;
				case SessionAttribute.ErrorMessage:
					b.Write(this.ErrorMessage);
					return true;
				case SessionAttribute.HasError:
					b.Write(this.HasError);
					return true;
				case SessionAttribute.IsSaving:
					b.Write(this.IsSaving);
					return true;
				case SessionAttribute.Retries:
					b.Write(this.Retries);
					return true;
				case SessionAttribute.IsRestarting:
					b.Write(this.IsRestarting);
					return true;
				default:
					return base.GetAttribute(a, b);
			}
		}

		/// <summary>
		/// SceneName and SceneType count as default only when exactly empty, so null is not
		/// default, while ErrorMessage accepts null or empty; TimeScale has no case and is decided
		/// by the base class.
		/// </summary>
		public override bool IsDefaultAttribute(int a)
		{
			switch ((SessionAttribute) a)
			{
				case SessionAttribute.SceneName:
					return this.currentSceneName == string.Empty;
				case SessionAttribute.SceneType:
					return this.SceneType == string.Empty;
				case SessionAttribute.Timestamp:
					return this.Timestamp == 0;
				case SessionAttribute.ErrorMessage:
					return string.IsNullOrEmpty(this.ErrorMessage);
				case SessionAttribute.HasError:
					return !this.HasError;
				case SessionAttribute.IsSaving:
					return !this.IsSaving;
				case SessionAttribute.Retries:
					return this.Retries == 0;
				case SessionAttribute.IsRestarting:
					return !this.IsRestarting;
				default:
					return base.IsDefaultAttribute(a);
			}
		}

		public override int GetAttributeCount()
		{
			return 9;
		}


		/// <summary>
		/// Dispose must come before Expose, so the previous children and the task subscription are
		/// cleared before Expose adds and subscribes again.
		/// </summary>
		public void Reset()
		{
			this.Dispose();
			this.Expose();
		}

		public void LoadCurrentScene()
		{
			this.LoadScene(this.SceneType, this.currentSceneName);
		}

		/// <summary>
		/// Only queues the request; ProcessSceneRequest runs later, when ActionScheduler runs the
		/// action, with the two arguments captured by the closure.
		/// </summary>
		public void LoadScene(string theSceneType, string theSceneName)
		{
			ActionScheduler.Instance.Schedule(new Action(delegate
			{
				this.ProcessSceneRequest(theSceneType, theSceneName);
			}));
		}

		/// <summary>
		/// The checks below are separate ifs, not a chain, so one request can trigger more than one
		/// of them; the method always returns true.
		/// </summary>
		protected bool ProcessSceneRequest(string theSceneType, string theSceneName)
		{
			if (theSceneType == StringTable.Get(68968) && theSceneName == StringTable.Get(68990))
			{
				SurveyElement.Instance.AssignValue(StringTable.Get(69006), true);
			}
			var
				title = theSceneType;
			var
				manager = SaveManager.Instance;
			var
				restarting = false;
			Action<FormWidget>
				onFinished = null;
			// For either restart name the session is reset at once and OnLaunchFinished, which
			// deletes session files, becomes the launcher's finish callback.
			if (theSceneName.Equals(StringTable.Get(69038), StringComparison.InvariantCultureIgnoreCase) ||
				theSceneName.Equals(StringTable.Get(69064), StringComparison.InvariantCultureIgnoreCase))
			{
				restarting = true;
				this.Reset();
				onFinished = this.OnLaunchFinished;
			}
			if (theSceneName.Equals(StringTable.Get(69080), StringComparison.InvariantCultureIgnoreCase) &&
				(int) Singleton.Instance.GetValue(StringTable.Get(69098)) != 0)
			{
				DataValue
					value;
				if (Singleton.Instance.TryGetValue(StringTable.Get(69126), out value) == true)
				{
					value.TryAssignInt(0);
				}
				this.Reset();
				// Set after Reset because Expose, run by Reset, clears IsRestarting to false.
				this.IsRestarting = true;
				this.DeleteSessionFiles();
			}
			if (theSceneName.Equals(StringTable.Get(69154), StringComparison.InvariantCultureIgnoreCase))
			{
				// Exit is requested, but the method still goes on to build and launch the form.
				ApplicationManager.Instance.TryExit();
			}
			// Only scene types that pass this suffix and prefix test, or equal one specific type,
			// are stored as the current scene; other requests leave the stored scene unchanged, so
			// LoadCurrentScene returns to the last stored one.
			if ((theSceneType.EndsWith(StringTable.Get(69166)) == true &&
					theSceneType.StartsWith(StringTable.Get(69178)) == false) ||
				theSceneType == StringTable.Get(69192))
			{
				this.SceneType = theSceneType;
				this.currentSceneName = theSceneName;
			}
			var
				url = string.Empty;
			if (theSceneType.EndsWith(StringTable.Get(69220)) == true)
			{
				// The name's first letter is uppercased and the type's last four characters are
				// dropped before formatting; for a name such as "forest" the format receives 'F'
				// and "orest". An empty scene name throws here, since theSceneName[0] is read.
				url = theSceneName;
				var
					ch = char.ToUpper(theSceneName[0]);
				url = url.Remove(0, 1);
				url = string.Format(StringTable.Get(69232), theSceneType.Substring(0, theSceneType.Length - 4), ch, url);
				title = title + string.Format(StringTable.Get(69254), theSceneName);
			}
			else if (theSceneType == StringTable.Get(69286))
			{
				// Same capitalisation as the branch above, without trimming the type.
				url = theSceneName;
				url = url.Remove(0, 1);
				url = string.Format(StringTable.Get(69314), char.ToUpper(theSceneName[0]), url);
				title = title + string.Format(StringTable.Get(69336), theSceneName);
			}
			else if (theSceneType == StringTable.Get(69368))
			{
				// This branch only extends the title; url stays empty.
				title = title + string.Format(StringTable.Get(69390), theSceneName);
			}
			else
			{
				// For any other type the type itself is the launch address and the title stays the
				// bare type.
				url = theSceneType;
			}
			if (restarting == true && manager.GetCurrentProfile() != null)
			{
				manager.GetCurrentProfile().DeleteSubfolders();
			}
			// onFinished is null unless a restart name matched, so only restarts delete session
			// files after the form finishes.
			FormLauncher.Instance.Launch(title, new[]
			{
				url,
			}, onFinished, StringTable.Get(69422));
			return true;
		}

		/// <summary>
		/// Returns false when no profile is current; otherwise writes the whole group to a file in
		/// slot 0's folder, the folder SaveToSlot copies from.
		/// </summary>
		public bool SaveSession()
		{
			var
				profile = SaveManager.Instance.GetCurrentProfile();
			if (profile == null)
			{
				return false;
			}
			var
				indexPath = PathUtil.CombineNormalized(profile.SlotPath, StringTable.Get(69448));
			return FormatRegistry.Save(indexPath, this);
		}

		/// <summary>
		/// Reads from the same slot 0 folder and, like SaveSession, returns false without a current
		/// profile.
		/// </summary>
		public bool LoadSession()
		{
			var
				profile = SaveManager.Instance.GetCurrentProfile();
			if (profile == null)
			{
				return false;
			}
			var
				indexPath = PathUtil.CombineNormalized(profile.SlotPath, StringTable.Get(69474));
			return FormatRegistry.Load(indexPath, this);
		}

		/// <summary>
		/// Only an Idle task state clears IsSaving; every other state leaves it unchanged.
		/// </summary>
		private void OnTaskChanged(TaskTracker tracker, TaskState state)
		{
			if (state != TaskState.Idle)
			{
				return;
			}
			this.IsSaving = false;
		}

		/// <summary>
		/// The message and flag are stored before handlers run, so a handler can read ErrorMessage2
		/// and HasError2; with no subscribers only the fields change.
		/// </summary>
		public void SetError(string message)
		{
			this.ErrorMessage = message;
			this.HasError = true;
			if (this.failedHandlers != null)
			{
				this.failedHandlers.Invoke(this, SessionEventArgs.Failed);
			}
		}

		/// <summary>
		/// Deletes four named subfolders under the current profile's slot 0 data and does nothing
		/// when no profile is current.
		/// </summary>
		public void DeleteSessionFiles()
		{
			if (SaveManager.Instance.GetCurrentProfile() != null)
			{
				SaveManager.Instance.GetCurrentProfile().DeleteSubfolders(new[]
				{
					StringTable.Get(69500),
					StringTable.Get(69514),
					StringTable.Get(69534),
					StringTable.Get(69542),
				});
			}
		}

		private void OnLaunchFinished(FormWidget widget)
		{
			this.DeleteSessionFiles();
		}

		#endregion



		#region reflection

		/// <summary>
		/// The nine names give the attribute indices 0 to 8 and must stay in step with
		/// GetAttributeCount's 9.
		/// </summary>
		static Session()
		{
			Instance = new Session();
			attributeNames = new AttributeNameTable(new[]
			{
				StringTable.Get(69554), StringTable.Get(69578), StringTable.Get(69600), StringTable.Get(69638),
				StringTable.Get(69674), StringTable.Get(69696), StringTable.Get(69728), StringTable.Get(69770),
				StringTable.Get(69796)
			});
		}

		#endregion
	}
}
