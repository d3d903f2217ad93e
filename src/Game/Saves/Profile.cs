/*
 * Holds one player profile: its volume, difficulty, control, aim, vibration and language settings,
 * plus a collection of save slots keyed by integer index. The settings reach disk through the
 * attribute methods, which map ten indices to fields for the serializer that LoadFromFile and
 * SaveToFile call. ApplySettings and ReadSettings push the same fields to, or pull them from, the
 * running asset bundles, viewport and animation player. Slot 0's folder is the working copy:
 * SaveToSlot copies it into another slot's folder, RestoreSlot copies a chosen slot back, and
 * EnsureFolders recreates any folder removed in between.
 */
using System;

using App.Animation;
using App.FileSystem;
using Assets;
using Containers;
using Data2;
using db;
using Game.Configuration;
using Serialization;
using Serialization2;



namespace Game.Saves
{
	/// <summary>
	/// SlotPath looks up key 0, so whichever slot holds index 0 decides where session data is kept
	/// and where slot copies start from.
	/// </summary>
	public class Profile : EntryCollection<int, SaveSlot>, IComparable<Profile>
	{
		#region constants

		protected const string ProfileFolderName = "profile";

		protected const string ProfileFileName = "profile.xml";

		/// <summary>
		/// the prefix of a slot container folder
		/// </summary>
		public const string SlotFolderName = "slot";

		#endregion

		#region fields

		protected string ProfileName;

		/// <summary>
		/// Root folder of the profile: LoadFromFile and SaveToFile use a file here, CreateEntry
		/// builds each slot folder under it, and EnsureFolders creates it when missing.
		/// </summary>
		protected string FolderPath;

		/// <summary>
		/// the number that determines the profile order in which they are listed
		/// </summary>
		protected int SortOrder;

		protected float MusicVolumeDefault;

		protected float SoundVolumeDefault;

		protected float EffectsVolumeDefault;

		protected float AmbientVolumeDefault;

		protected Difficulty Difficulty;

		protected Viewport2.ControlScheme ControlScheme;

		protected bool AutoAim;

		protected bool Vibration;

		protected LanguageCode Language;

		private static readonly AttributeNameTable attributeNames;

		/// <summary>
		/// Sets the volume defaults that IsDefaultAttribute compares against with exact float
		/// equality, so a change to 0.2 or 0.7 here must be made there too; the other fields start
		/// at their type's zero value.
		/// </summary>
		public Profile() : base(ProfileFolderName)
		{
			this.MusicVolumeDefault = 0.2f;
			this.SoundVolumeDefault = this.EffectsVolumeDefault = this.AmbientVolumeDefault = 0.7f;
		}

		#endregion

		#region properties

		public string Name
		{
			get { return this.ProfileName; }
			set { this.ProfileName = value; }
		}

		public string FolderPath2
		{
			get { return this.FolderPath; }
			set { this.FolderPath = value; }
		}

		/// <summary>
		/// the number that determines the profile order in which they are listed
		/// </summary>
		public int SortOrder2
		{
			get { return this.SortOrder; }
			set { this.SortOrder = value; }
		}

		public Difficulty Difficulty2
		{
			get { return this.Difficulty; }
			set { this.Difficulty = value; }
		}

		public float MusicVolume
		{
			get { return this.MusicVolumeDefault; }
			set { this.MusicVolumeDefault = value; }
		}

		public float SoundVolume
		{
			get { return this.SoundVolumeDefault; }
			set { this.SoundVolumeDefault = value; }
		}

		public float EffectsVolume
		{
			get { return this.EffectsVolumeDefault; }
			set { this.EffectsVolumeDefault = value; }
		}

		public float AmbientVolume
		{
			get { return this.AmbientVolumeDefault; }
			set { this.AmbientVolumeDefault = value; }
		}

		public Viewport2.ControlScheme ControlScheme2
		{
			get { return this.ControlScheme; }
			set { this.ControlScheme = value; }
		}

		public bool AutoAim2
		{
			get { return this.AutoAim; }
			set { this.AutoAim = value; }
		}

		public bool Vibration2
		{
			get { return this.Vibration; }
			set { this.Vibration = value; }
		}

		public LanguageCode Language2
		{
			get { return this.Language; }
			set { this.Language = value; }
		}

		/// <summary>
		/// Returns the description of the entry under key 0, which CreateEntry sets to that slot's
		/// folder path; with no such entry the result is an empty string rather than null.
		/// </summary>
		public string SlotPath
		{
			get
			{
				SaveSlot
					slot = null;
				if (this.Entries.TryGetValue(0, out slot) == false)
				{
					return string.Empty;
				}
				return slot.ReadDescription();
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Picks a config key by difficulty and reads it with ReadFloatOr, passing 30, 45, 60 or 60
		/// as the fallback value; a Difficulty outside the four named cases never reads config and
		/// returns 60.
		/// </summary>
		public float GetTimeLimit()
		{
			switch (this.Difficulty)
			{
				case Difficulty.Easy:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(67678), 30f);
				case Difficulty.Normal:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(67730), 45f);
				case Difficulty.Hard:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(67786), 60f);
				case Difficulty.Expert:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(67838), 60f);
				default:
					return 60f;
			}
		}

		/// <summary>
		/// Same pattern as GetTimeLimit, with its own config keys but the same fallback numbers and
		/// the same 60 for an unlisted difficulty.
		/// </summary>
		public float GetWarningTime()
		{
			switch (this.Difficulty)
			{
				case Difficulty.Easy:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(67900), 30f);
				case Difficulty.Normal:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(67936), 45f);
				case Difficulty.Hard:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(67976), 60f);
				case Difficulty.Expert:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(68012), 60f);
				default:
					return 60f;
			}
		}

		/// <summary>
		/// Fallbacks rise by 0.05 per step, from 0.15 for Easy to 0.3 for Expert; an unlisted
		/// difficulty returns 0.2, the Normal fallback, without reading config.
		/// </summary>
		public float GetDamageScale()
		{
			switch (this.Difficulty)
			{
				case Difficulty.Easy:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(68058), 0.15f);
				case Difficulty.Normal:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(68100), 0.2f);
				case Difficulty.Hard:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(68146), 0.25f);
				case Difficulty.Expert:
					return GameConfig.Default.ReadFloatOr(StringTable.Get(68188), 0.3f);
				default:
					return 0.2f;
			}
		}

		public override string ToString()
		{
			return this.ProfileName;
		}

		public override string GetTypeName()
		{
			return StringTable.Get(68240);
		}

		/// <summary>
		/// Copies the ten serialized settings from another Profile, then hands the same argument to
		/// base.Copy; a non-Profile argument skips the settings and only reaches base.Copy.
		/// </summary>
		public override ICopyable Copy(ICopyable a)
		{
			var
				profile = a as Profile;
			if (profile != null)
			{
				this.Name = profile.ProfileName;
				this.Difficulty2 = profile.Difficulty;
				this.MusicVolume = profile.MusicVolumeDefault;
				this.SoundVolume = profile.SoundVolumeDefault;
				this.EffectsVolume = profile.EffectsVolumeDefault;
				this.AmbientVolume = profile.AmbientVolumeDefault;
				this.ControlScheme2 = profile.ControlScheme;
				this.AutoAim2 = profile.AutoAim;
				this.Vibration2 = profile.Vibration;
				this.Language2 = profile.Language;
			}
			return base.Copy(a);
		}

		/// <summary>
		/// Builds a fresh Profile, whose constructor defaults Copy then overwrites, and returns
		/// whatever Copy returns.
		/// </summary>
		public override ICopyable Clone()
		{
			return new Profile().Copy(this);
		}

		/// <summary>
		/// Looks the name up in this class's table first, so profile attributes take indices 0 to
		/// 9; names the table lacks fall through to base.
		/// </summary>
		public override int GetAttributeIndex(string a)
		{
			var
				index = attributeNames.IndexOf(a);
			return index >= 0 ? index : base.GetAttributeIndex(a);
		}

		/// <summary>
		/// Indices 0 to 9 come from the local name table and others from base, matching the range
		/// GetAttributeIndex hands out.
		/// </summary>
		public override string GetAttributeName(int a)
		{
			return a >= 0 && a < 10 ? attributeNames.GetName(a) : base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 10;
		}

		/// <summary>
		/// Casts the index to ProfileAttribute and reads the matching type; the three enum fields
		/// are stored as Int32 and cast back, so each case's read type must match what GetAttribute
		/// writes.
		/// </summary>
		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch ((ProfileAttribute) a)
			{
				case ProfileAttribute.Name:
					this.Name = ReaderExtensions.ReadString(b);
					return true;
				case ProfileAttribute.Difficulty:
					this.Difficulty2 = (Difficulty) ReaderExtensions.ReadInt32(b);
					return true;
				case ProfileAttribute.MusicVolume:
					this.MusicVolume = ReaderExtensions.ReadSingle(b);
					return true;
				case ProfileAttribute.SoundVolume:
					this.SoundVolume = ReaderExtensions.ReadSingle(b);
					return true;
				case ProfileAttribute.EffectsVolume:
					this.EffectsVolume = ReaderExtensions.ReadSingle(b);
					return true;
				case ProfileAttribute.AmbientVolume:
					this.AmbientVolume = ReaderExtensions.ReadSingle(b);
					return true;
				case ProfileAttribute.ControlScheme:
					this.ControlScheme2 = (Viewport2.ControlScheme) ReaderExtensions.ReadInt32(b);
					return true;
				case ProfileAttribute.AutoAim:
					this.AutoAim2 = ReaderExtensions.ReadBool(b);
					return true;
				case ProfileAttribute.Vibration:
					this.Vibration2 = ReaderExtensions.ReadBool(b);
					return true;
				case ProfileAttribute.Language:
					this.Language2 = (LanguageCode) ReaderExtensions.ReadInt32(b);
					return true;
				default:
					return base.SetAttribute(a, b);
			}
		}

		/// <summary>
		/// Mirror of SetAttribute: each case writes its field with the type SetAttribute reads,
		/// enums as int; indices without a case go to base.
		/// </summary>
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			switch ((ProfileAttribute) a)
			{
				case ProfileAttribute.Name:
					b.Write(this.ProfileName);
					return true;
				case ProfileAttribute.Difficulty:
					b.Write((int) this.Difficulty);
					return true;
				case ProfileAttribute.MusicVolume:
					b.Write(this.MusicVolumeDefault);
					return true;
				case ProfileAttribute.SoundVolume:
					b.Write(this.SoundVolumeDefault);
					return true;
				case ProfileAttribute.EffectsVolume:
					b.Write(this.EffectsVolumeDefault);
					return true;
				case ProfileAttribute.AmbientVolume:
					b.Write(this.AmbientVolumeDefault);
					return true;
				case ProfileAttribute.ControlScheme:
					b.Write((int) this.ControlScheme);
					return true;
				case ProfileAttribute.AutoAim:
					b.Write(this.AutoAim);
					return true;
				case ProfileAttribute.Vibration:
					b.Write(this.Vibration);
					return true;
				case ProfileAttribute.Language:
					b.Write((int) this.Language);
					return true;
				default:
					return base.GetAttribute(a, b);
			}
		}

		/// <summary>
		/// Name never counts as default; the other cases compare with the constructor's values (0.2
		/// for music, 0.7 for the rest) or with Easy, Standard, English and false.
		/// </summary>
		public override bool IsDefaultAttribute(int a)
		{
			switch ((ProfileAttribute) a)
			{
				case ProfileAttribute.Name:
					return false;
				case ProfileAttribute.Difficulty:
					return this.Difficulty == Difficulty.Easy;
				case ProfileAttribute.MusicVolume:
					return this.MusicVolumeDefault.Equals(0.2f);
				case ProfileAttribute.SoundVolume:
					return this.SoundVolumeDefault.Equals(0.7f);
				case ProfileAttribute.EffectsVolume:
					return this.EffectsVolumeDefault.Equals(0.7f);
				case ProfileAttribute.AmbientVolume:
					return this.AmbientVolumeDefault.Equals(0.7f);
				case ProfileAttribute.ControlScheme:
					return this.ControlScheme == Viewport2.ControlScheme.Standard;
				case ProfileAttribute.AutoAim:
					return !this.AutoAim;
				case ProfileAttribute.Vibration:
					return !this.Vibration;
				case ProfileAttribute.Language:
					return this.Language == LanguageCode.English;
				default:
					return base.IsDefaultAttribute(a);
			}
		}

		/// <summary>
		/// comparer for sorting, profiles are sorted by their sort order, smaller first
		/// </summary>
		int IComparable<Profile>.CompareTo(Profile other)
		{
			// A null other returns 1, placing null before any profile; equal SortOrder values give
			// 0.
			if (other == null)
				return 1;
			else
				return this.SortOrder.CompareTo(other.SortOrder);
		}

		/// <summary>
		/// Returns the smallest non-negative key not yet in the collection, so freed indices are
		/// reused: with keys 0, 1 and 3 the loop tests 0, 1, then 2 and returns 2, and an empty
		/// collection gives 0.
		/// </summary>
		public int NextSlotId()
		{
			var
				index = -1;
			int
				tmp;
			do
			{
				index = (tmp = index + 1);
			}
			while (base.ContainsKey(tmp) == true);
			return index;
		}

		/// <summary>
		/// Stamps the new slot with the current time and the next free index, builds its title from
		/// a format string and that index, then sets its description to the title joined under
		/// FolderPath, which then serves as the slot's folder. Returns null if Add rejects the
		/// slot; nothing on disk is created here.
		/// </summary>
		public SaveSlot CreateEntry(string displayText)
		{
			var
				slot = new SaveSlot();
			slot.WriteDisplayText(displayText);
			slot.WriteSavedAt(DateTime.Now);
			slot.ChangeIndex(this.NextSlotId());
			slot.WriteTitle(string.Format(StringTable.Get(68258), StringTable.Get(68282), slot.ReadIndex()));
			slot.WriteDescription(PathUtil.CombineNormalized(this.FolderPath, slot.ReadTitle()));
			return this.Add(slot) == false
				? null
				: slot;
		}

		/// <summary>
		/// Linear search returning the first slot whose display text equals the argument by ordinal
		/// string equality, or null when none matches.
		/// </summary>
		public SaveSlot FindEntry(string displayText)
		{
			foreach (SaveSlot
					slot in this)
			{
				if (slot.ReadDisplayText() == displayText)
				{
					return slot;
				}
			}
			return null;
		}

		/// <summary>
		/// Because the test is a strict greater-than, the slot met first wins on equal save times;
		/// an empty collection returns null.
		/// </summary>
		public SaveSlot GetMostRecentEntry()
		{
			SaveSlot
				latest = null;
			foreach (SaveSlot
					slot in this)
			{
				if (latest == null || slot.ReadSavedAt() > latest.ReadSavedAt())
				{
					latest = slot;
				}
			}
			return latest;
		}

		/// <summary>
		/// Reads the profile file under FolderPath into this object and returns the registry's
		/// success flag, so FolderPath must be set first.
		/// </summary>
		public bool LoadFromFile()
		{
			var
				indexPath = PathUtil.CombineNormalized(this.FolderPath, StringTable.Get(68294));
			return FormatRegistry.Load(indexPath, this);
		}

		/// <summary>
		/// Writes this profile to a file under FolderPath and returns the registry's result.
		/// </summary>
		public bool SaveToFile()
		{
			var
				indexPath = PathUtil.CombineNormalized(this.FolderPath, StringTable.Get(68320));
			return FormatRegistry.Save(indexPath, this);
		}

		/// <summary>
		/// Creates the profile folder, then each slot's description folder, skipping any that
		/// already exist; the profile folder goes first so slot folders beneath it have a parent.
		/// </summary>
		public void EnsureFolders()
		{
			if (FileSystemHelper.DirectoryExists(this.FolderPath) == false)
			{
				FileSystemHelper.CreateDirectory(this.FolderPath);
			}
			foreach (SaveSlot
					slot in this)
			{
				if (FileSystemHelper.DirectoryExists(slot.ReadDescription()) == false)
				{
					FileSystemHelper.CreateDirectory(slot.ReadDescription());
				}
			}
		}

		/// <summary>
		/// An existing slot with the same display text is overwritten and gets a new save time.
		/// Otherwise a new slot is created. The old slot folder is deleted before copying so no
		/// stale files survive. EnsureFolders then recreates it, along with the slot 0 source
		/// folder if that is missing. Slot 0 is that source folder, so it is neither deleted nor
		/// copied.
		/// </summary>
		public bool SaveToSlot(string displayText)
		{
			var
				slot = this.FindEntry(displayText);
			if (slot == null)
			{
				// CreateEntry takes the next free index, so in a profile with no slot 0 the new
				// slot becomes slot 0 and returns at the index check below.
				slot = this.CreateEntry(displayText);
				if (slot == null)
				{
					return false;
				}
			}
			else
			{
				slot.WriteSavedAt(DateTime.Now);
			}
			if (slot.ReadIndex() == 0)
			{
				this.EnsureFolders();
				return true;
			}
			if (FileSystemHelper.DirectoryExists(slot.ReadDescription()) == true)
			{
				FileSystemHelper.DeleteDirectory(slot.ReadDescription());
			}
			this.EnsureFolders();
			return FileSystemHelper.CopyDirectory(this.SlotPath, slot.ReadDescription());
		}

		/// <summary>
		/// An unknown index returns false before anything on disk is touched. Slot 0 is left as it
		/// is; otherwise the slot 0 folder is wiped and refilled from the chosen slot's folder.
		/// </summary>
		public bool RestoreSlot(int index)
		{
			SaveSlot
				slot = null;
			if (this.TryGetItem(index, out slot) == false)
			{
				return false;
			}
			if (index == 0)
			{
				return true;
			}
			if (FileSystemHelper.DirectoryExists(this.SlotPath) == true)
			{
				FileSystemHelper.DeleteDirectory(this.SlotPath);
			}
			this.EnsureFolders();
			// The copy runs the reverse way from SaveToSlot: from the chosen slot's folder into
			// slot 0's.
			return FileSystemHelper.CopyDirectory(slot.ReadDescription(), this.SlotPath);
		}

		/// <summary>
		/// Each argument is joined under a fixed subfolder of slot 0's folder and deleted if
		/// present; missing folders are skipped, and with no arguments nothing is touched.
		/// </summary>
		public void DeleteSubfolders(params string[] theSubPaths)
		{
			var
				enterPath = PathUtil.CombineNormalized(this.SlotPath, StringTable.Get(68346));
			foreach (var
					subPath in theSubPaths)
			{
				var
					combined = PathUtil.CombineNormalized(enterPath, subPath);
				if (FileSystemHelper.DirectoryExists(combined) == true)
				{
					FileSystemHelper.DeleteDirectory(combined);
				}
			}
		}

		/// <summary>
		/// Pushes the four volumes to their asset bundles, skipping any bundle that is not loaded,
		/// then hands the remaining four settings to the viewport and animation player in the
		/// pairing shown; ReadSettings reads them back with the same pairing, so the two must
		/// change together.
		/// </summary>
		public void ApplySettings()
		{
			var
				panel = AssetManager.Instance.GetBundle(StringTable.Get(68362));
			if (panel != null)
				panel.SetVolume(this.SoundVolume);
			panel = AssetManager.Instance.GetBundle(StringTable.Get(68372));
			if (panel != null)
				panel.SetVolume(this.MusicVolume);
			panel = AssetManager.Instance.GetBundle(StringTable.Get(68386));
			if (panel != null)
				panel.SetVolume(this.EffectsVolume);
			panel = AssetManager.Instance.GetBundle(StringTable.Get(68400));
			if (panel != null)
				panel.SetVolume(this.AmbientVolume);
			Viewport2.DisplayViewport.Instance.SetQuality(this.ControlScheme2);
			Viewport2.DisplayViewport.Instance.SetKeepAspect(this.AutoAim2);
			Viewport2.DisplayViewport.Instance.SetFullscreen(this.Vibration2);
			AnimationPlayer.Instance.SetState(this.Language2);
		}

		/// <summary>
		/// A volume whose bundle is missing keeps its previous value in the profile instead of
		/// being reset.
		/// </summary>
		public void ReadSettings()
		{
			var
				panel = AssetManager.Instance.GetBundle(StringTable.Get(68418));
			if (panel != null)
				this.SoundVolume = panel.GetVolume();
			panel = AssetManager.Instance.GetBundle(StringTable.Get(68428));
			if (panel != null)
				this.MusicVolume = panel.GetVolume();
			panel = AssetManager.Instance.GetBundle(StringTable.Get(68442));
			if (panel != null)
				this.EffectsVolume = panel.GetVolume();
			panel = AssetManager.Instance.GetBundle(StringTable.Get(68456));
			if (panel != null)
				this.AmbientVolume = panel.GetVolume();
			this.ControlScheme2 = Viewport2.DisplayViewport.Instance.GetQuality();
			this.AutoAim2 = Viewport2.DisplayViewport.Instance.GetKeepAspect();
			this.Vibration2 = Viewport2.DisplayViewport.Instance.GetFullscreen();
			this.Language2 = AnimationPlayer.Instance.GetState();
		}

		#endregion



		#region reflection

		/// <summary>
		/// Name order sets the attribute indices 0 to 9 used by GetAttributeName and
		/// GetAttributeIndex, and the count must stay equal to GetAttributeCount's 10.
		/// </summary>
		static Profile()
		{
			attributeNames = new AttributeNameTable(new[]
			{
				StringTable.Get(68474), StringTable.Get(68486), StringTable.Get(68510), StringTable.Get(68538),
				StringTable.Get(68562), StringTable.Get(68590), StringTable.Get(68622), StringTable.Get(68648),
				StringTable.Get(68688), StringTable.Get(68724)
			});
		}

		#endregion
	}
}
