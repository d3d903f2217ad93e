/*
 * Keeps the list of player profiles, the current profile and a small settings record, and moves
 * them between disk, Session and the game scene. LoadProfiles builds the list from profile folders
 * and then loads settings; ActivateSavedProfile uses the profile index stored in those settings to
 * pick the current profile. Activating, saving and resetting all drive Session, so its saved state
 * follows the current profile. The profile list is re-sorted after every add because lookup by
 * index uses a binary search. The event handler wired in the constructor copies viewport changes
 * into the current profile.
 */
using System;
using System.Collections.Generic;
using App.FileSystem;
using Hierarchy;
using Display;
using Forms;
using App.Widgets;
using Sessions;
using Viewport2;
using db;

namespace Game.Saves
{
    public class SaveManager
    {
        protected const string ProfileFolder = "profile";
        protected const string DataFileName = "data.xml";
        protected const string SavePrefix = "save://";
        public const string LevelsFolder = "levels";//TAG identifier for a level

        protected DataRecord settings;
        protected List<Profile> profiles;
        protected Profile currentProfile;
        public static SaveManager Instance = new SaveManager();
        /// <summary>
        /// A single shared probe object for BinarySearch; only its SortOrder2 changes per lookup.
        /// </summary>
        protected static Profile searchKey = new Profile();
        
        protected SaveManager()
        {
            settings = new DataRecord();
            profiles = new List<Profile>();

            DisplayViewport.Instance.Changed += new ViewportChangedHandler(HandleEngineEvent);
        }
        ~SaveManager()
        {
            // A new delegate for the same target and method compares equal, so this removes the
            // handler added in the constructor.
            DisplayViewport.Instance.Changed -= new ViewportChangedHandler(HandleEngineEvent);
        }
        public Profile GetCurrentProfile()
        {
            return (this.currentProfile);
        }
        public int GetProfileCount()
        {
            return (this.profiles.Count);
        }
        public List<Profile> GetProfiles()
        {
            return (this.profiles);
        }
        public DataRecord GetSettings()
        {
            return (this.settings);
        }
        public bool LoadProfiles()
        {
            String data = StringTable.GetString(67452);
            string[] profileNames = FileSystemHelper.GetDirectories(data);
            if (profileNames == null)
            {
                // A failed directory listing leaves the current list untouched.
                return false;
            }
            this.profiles.Clear();
            int length = profileNames.Length;
            Profile findProfile = null;
            for (int index = 0; index < length; index++)
            {
                string profileName = PathUtil.StripRootPrefix(profileNames[index]);

                if (profileName.StartsWith(StringTable.GetString(67470), StringComparison.OrdinalIgnoreCase))
                {
                    // A Profile that fails to load is reused for the next folder; it is replaced
                    // only after a successful add.
                    if (findProfile == null) findProfile = new Profile();

                    findProfile.FolderPath2 = profileNames[index];
                    if (findProfile.LoadFromFile())
                    {
                        findProfile.SortOrder2 = ParseProfileIndex(profileName);
                        this.profiles.Add(findProfile);
                        this.profiles.Sort();

                        findProfile = null;
                    }
                }
            }

            LoadSettings();
            // Reports success even when the settings file could not be loaded.
            return (true);
        }
        public bool SaveAllProfiles()
        {
            foreach (Profile p in this.profiles)
            {
                p.SaveToFile();
            }

            Session.Instance.SaveSession();

            SaveSettings();
            return (true);
        }
        public bool SaveCurrentProfile()
        {
            if (currentProfile == null)
            {
                return (false);
            }

            currentProfile.SaveToFile();

            Session.Instance.SaveSession();

            // The scene is saved only when a GameScene form is open.
            GameScene worldPlugIn = WindowManager.Instance.FindForm<GameScene>();
            if (worldPlugIn != null)
            {
                worldPlugIn.SaveScene();
            }

            SaveSettings();
            return (true);
        }
        public bool SaveProfileAs(String aName)
        {
            if (currentProfile == null)
            {
                return (false);
            }

            // Brings the current profile on disk up to date before copying it to the named slot.
            SaveCurrentProfile();
            currentProfile.SaveToSlot(aName);
            return (true);
        }
        public bool IsLevelComplete(int aIndex)
        {
            if (currentProfile == null)
            {
                return (false);
            }
            // Returns the result of restoring that slot in the current profile.
            return (currentProfile.RestoreSlot(aIndex));
        }
        public bool ResetCurrentLevel()
        {
            if (currentProfile == null)
            {
                return (false);
            }

            SaveSlot aLevel = this.currentProfile.GetMostRecentEntry();
            if (aLevel == null)
            {
                return (false);
            }

            // Restores the most recent slot, then rebuilds the session and reloads the current
            // scene from it.
            this.currentProfile.RestoreSlot(aLevel.ReadIndex());

            Session.Instance.Reset();
            Session.Instance.LoadSession();
            Session.Instance.LoadCurrentScene();

            return (true);
        }
        /// <summary>
        /// Load Profile
        /// </summary>
        /// <returns></returns>
        protected bool LoadSettings()
        {
            return (settings.TryLoadText(PathUtil.CombineNormalized(SavePrefix + ProfileFolder, DataFileName)));
        }
        /// <summary>
        /// Save Profile
        /// </summary>
        /// <returns></returns>
        protected bool SaveSettings()
        {
            // Stores the current profile's index, or -1 when none is current, for
            // ActivateSavedProfile to read back.
            settings.WriteAmount(currentProfile != null ? currentProfile.SortOrder2 : -1);
            settings.Language = LocalizationCatalog.Instance.Language;

            return (settings.TrySaveText(PathUtil.CombineNormalized(SavePrefix + ProfileFolder, DataFileName)));
        }
        /// <summary>
        /// GetProfileId
        /// </summary>
        /// <param name="aName"></param>
        /// <returns></returns>
        public int ParseProfileIndex(String aName)
        {
            String name = aName.Substring(StringTable.GetString(67564).Length);
            // Everything after the prefix must be a number; Convert.ToInt32 throws FormatException
            // otherwise.
            int id = Convert.ToInt32(name);
            return (id);
        }
        /// <summary>
        /// GetProfileId
        /// </summary>
        /// <returns></returns>
        public int GetNextProfileIndex()
        {
            int id = -1;

            Profile aProfile;
            do
            {
                // The pre-increment makes the first probe 0; for example, indices 0, 1 and 3 give
                // 2.
                aProfile = this.FindProfileByIndex(++id);
            } while (aProfile != null);

            return (id);
        }
        public Profile FindProfile(string name)
        {
            return (this.profiles.Find(theProfile => theProfile.Name == name));
        }

        public Profile FindProfileByIndex(int id)
        {
            SaveManager.searchKey.SortOrder2 = id;

            // BinarySearch needs the list sorted by the same comparison; every add in this class
            // is followed by Sort.
            int find = profiles.BinarySearch(SaveManager.searchKey);
            if (find < 0)
            {
                return (null);
            }
            return (profiles[find]);
        }
        public Profile CreateProfile(String name)
        {
            Profile find = FindProfile(name);
            if (find != null)
            {
                // Names must be unique; a duplicate returns null and creates nothing.
                return (null);
            }

            find = new Profile();
            find.Name = name;
            find.SortOrder2 = GetNextProfileIndex();

            //Assemble and create directory
            find.FolderPath2 = String.Format("{0:G}{1:G}{2:G}", StringTable.GetString(67604), StringTable.GetString(67622), find.SortOrder2);
            // The folder path ends with the new index.
            find.CreateEntry(StringTable.GetString(67640));

            profiles.Add(find);
            profiles.Sort();

            // The profile is in the list before its folders and file are written, and it is not
            // activated.
            find.EnsureFolders();
            find.SaveToFile();

            return find;
        }
        /// <summary>
        /// Delete profile
        /// </summary>
        /// <param name="locationRoot"></param>
        public bool DeleteProfile(String locationRoot)
        {
            Profile sel = FindProfile(locationRoot);
            if (sel == null)
            {
                return (false);
            }

            FileSystemHelper.DeleteDirectory(sel.FolderPath2);

            profiles.Remove(sel);
            // When the deleted profile was current, the first remaining profile becomes current,
            // or none does if the list is empty.
            if (Object.ReferenceEquals(sel, currentProfile))
            {
                if (profiles.Count > 0)
                {
                    ActivateProfile(profiles[0]);
                }
                else
                {
                    currentProfile = null;
                }
            }

            return true;
        }
        public bool ActivateSavedProfile()
        {
            return (ActivateProfileAt(this.settings.ReadAmount()));
        }

        public bool ActivateProfileNamed(string aLocationRoot)
        {
            return (ActivateProfile(FindProfile(aLocationRoot)));
        }

        public bool ActivateProfileAt(int aProfileId)
        {
            return (ActivateProfile(FindProfileByIndex(aProfileId)));
        }

        public bool ActivateProfile(Profile location)
        {
            // Null and the profile that is already current are refused, so activation never
            // reloads the same session.
            if (Object.ReferenceEquals(currentProfile, location) || location == null)
            {
                return false;
            }

            if (currentProfile != null)
            {
                // The outgoing profile and its session are written before the switch.
                currentProfile.SaveToFile();
                Session.Instance.SaveSession();
            }

            currentProfile = location;

            Session.Instance.Reset();
            Session.Instance.LoadSession();
            // Runs after the switch, so the stored index names the new profile.
            SaveSettings();

            ApplyProfile(currentProfile);

            return true;
        }
        public void ApplyProfile(Profile aLocation)
        {
            aLocation.ApplySettings();
        }
        /// <summary>
        /// HandleEngineEvent
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="e"></param>
        protected void HandleEngineEvent(DisplayViewport caller, ViewportChange e)
        {
            ViewportChange aEventId = e;
            // Each viewport change is copied into the matching field of the current profile; with
            // no current profile, or for any other change, nothing happens.
            switch (aEventId)
            {
                case ViewportChange.Quality:
                    if (currentProfile != null)
                    {
                        currentProfile.ControlScheme2 = caller.GetQuality();
                    }
                    break;
                case ViewportChange.KeepAspect:
                    if (currentProfile != null)
                    {
                        currentProfile.AutoAim2 = caller.GetKeepAspect();
                    }
                    break;
                case ViewportChange.Fullscreen:
                    if (currentProfile != null)
                    {
                        currentProfile.Vibration2 = caller.GetFullscreen();
                    }
                    break;
            }
        }
    }
}
