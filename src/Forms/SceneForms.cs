/*
 * Defines five forms built on FormWidget or SceneFormBase: a profile list, a form that loads a
 * scene when a portal item changes, an options dialog, a paged journal, and a form with title,
 * subtitle and description text. Most forms find their child widgets by comparing each child's key
 * with a db.StringTable string, keep them in fields, and drop those references in Dispose. Click,
 * checkbox and slider events reach overridden handlers that act on one event kind and then
 * dispatch on the sender's key. The profile and options forms read and write the shared
 * SaveManager, LocalizationCatalog, DisplayViewport and AssetManager singletons. Four forms add
 * one extra attribute index that is reported as handled.
 */
using System;
using System.Collections.Generic;

using App.Widgets;
using awj = Forms.ProfilesFormAttribute;
using awl = Forms.CutSceneAttribute;
using awn = Forms.OptionsAttribute;
using awt = Forms.JournalFormAttribute;

namespace Forms
{
    using Game.Saves;

    using App.Windows;

    /// <summary>
    /// Lists the SaveManager profiles and lets the user activate the selected one, create one
    /// through a ProfileForm window, or delete one through a yes/no window. Each list item's tag
    /// carries the profile's SortOrder2, so a selection maps back to a profile.
    /// </summary>
    public class ProfilesForm : FormWidget
    {
        public const String ProfilesFormName = "ProfilesForm";

        /// <summary>
        /// These child references are filled in by WireChildEvents and stay null if no child
        /// carries the matching key.
        /// </summary>
        protected ListBox ProfileList;
        protected ButtonControl Summary;
        protected ButtonControl DeleteButton;
        protected ButtonControl LoadButton;

        public ProfilesForm()
            : base()
        { }

        public override String GetFormSubtype()
        {
            return db.StringTable.pae(57384);
        }

        public override Data2.ICopyable Clone()
        {
            return new ProfilesForm().Copy(this);
        }

        public override void Dispose()
        {
            base.Dispose();

            this.ProfileList= null;
            this.Summary= null;
            this.DeleteButton= null;
            this.LoadButton= null;
        }

        /// <summary>
        /// Runs once per child. A key match stores the child cast with as, which yields null when
        /// the type differs. Only the list gets a handler, so that selection changes can update the
        /// buttons.
        /// </summary>
        protected override void WireChildEvents(Widget a)
        {
            base.WireChildEvents(a);

            var key_A= a.GetKey();
            if (key_A == db.StringTable.pae(57412))
            {
                ProfileList= a as ListBox;
                if (ProfileList != null)
                { ProfileList.SelectionChanged+= new ListSelectHandler(this.OnSelectionChanged); }
            }
            else if (key_A == db.StringTable.pae(57438))
            { Summary= a as ButtonControl; }
            else if (key_A == db.StringTable.pae(57460))
            { DeleteButton= a as ButtonControl; }
            else if (key_A == db.StringTable.pae(57488))
            { LoadButton= a as ButtonControl; }
        }

        /// <summary>
        /// The list is filled before the buttons are updated, because the button state depends on
        /// the selection that RefreshProfileList sets. The selected item is then passed to
        /// NudgeToFit.
        /// </summary>
        public override void OnAttached() 
        {
            base.OnAttached();

            this.RefreshProfileList();
            this.UpdateButtonStates();

            if (this.ProfileList != null && this.ProfileList.GetSelectedItem() != null)
            { this.ProfileList.NudgeToFit(this.ProfileList.GetSelectedItem());}
        }

        protected override void OnUpdate(float a)
        {
            base.OnUpdate(a);
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
        }

        protected override void OnChildClicked(ButtonControl a, ButtonEventKind b, DragArgs g) 
        {
            base.OnChildClicked(a, b, g);

            // Only the jhp kind of click is acted on; every other kind returns after the base
            // handler has run.
            if (b != ButtonEventKind.jhp)
            { return; }

            var key_A= a.GetKey();
            if (key_A == db.StringTable.pae(57508))
            {
                // The selected item's tag, the profile's SortOrder2, is passed to
                // ActivateProfileAt. The form closes whether or not an item was selected.
                if (this.ProfileList != null && this.ProfileList.GetSelectedItem() != null)
                { SaveManager.Instance.ActivateProfileAt((int) this.ProfileList.GetSelectedItem().GetTag()); }

                FormManager.Instance.CloseForm((PageModule) this.Module);
            }
            else if (key_A == db.StringTable.pae(57528))
            {
                this.ShowNameDialog();
            }
            else if (key_A == db.StringTable.pae(57550))
            {
                this.ShowRenameDialog();
            }
        }

        protected override void OnChildTimeline(CheckBox a, ControlEventKind b)
        {
            base.OnChildTimeline(a, b);
        }

        protected override void OnChildEnter(Slider a, PropertyEventKind b)
        {
            base.OnChildEnter(a, b);
        }

        /// <summary>
        /// Name table for the single attribute this form adds; GetAttributeName maps the enum value
        /// lxx to entry 0.
        /// </summary>
        static readonly Data2.AttributeNameTable AttributeNames= new Data2.AttributeNameTable(new String[]
        {
            db.StringTable.pae(57852),
        });

        public override String GetAttributeName(int a)
        {
            // The range check admits exactly one value. If lxx were 10, only index 10 would be
            // answered here, and 9 or 11 would go to the base.
            if (a >= (int) awj.lxx && a < (int) awj.lxx + 1)
            { return AttributeNames.GetName(a - (int) awj.lxx); }

            return base.GetAttributeName(a);
        }

        /// <summary>
        /// The count is one past lxx, which makes lxx the last valid index.
        /// </summary>
        public override int GetAttributeCount()
        {
            return (int) awj.lxx + 1;
        }

        /// <summary>
        /// The added attribute is accepted without reading from the reader; other indexes fall
        /// through to the base.
        /// </summary>
        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((awj)a)
            {
                case awj.lxx:
                    {
                        return true;
                    }
            }

            return base.SetAttribute(a, b);
        }

        /// <summary>
        /// Nothing is written for lxx, but success is still reported.
        /// </summary>
        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((awj)a)
            {
                case awj.lxx:
                    {
                        return true;
                    }
            }

            return base.GetAttribute(a, b);
        }

        /// <summary>
        /// lxx is always treated as holding its default value.
        /// </summary>
        public override bool IsDefaultAttribute(int a)
        {
            switch ((awj)a)
            {
                case awj.lxx:
                    {
                        return true;
                    }
            }

            return base.IsDefaultAttribute(a);
        }

        /// <summary>
        /// Rebuilds the list from scratch. Each profile becomes an item titled with its name and
        /// tagged with SortOrder2, and the item for the current profile is selected. If AddItem
        /// returns null, that profile gets no item.
        /// </summary>
        protected void RefreshProfileList()
        {
            SaveManager database_A= SaveManager.Instance;

            this.ProfileList.ClearItems();
            ListItem item_A;
            foreach (Profile profile_A in database_A.GetProfiles())
            {
                item_A= this.ProfileList.AddItem(profile_A.Name);
                if (item_A != null)
                {
                    item_A.SetTag(profile_A.SortOrder2);

                    if (profile_A == database_A.GetCurrentProfile())
                    { this.ProfileList.SetSelectedItem(item_A); }
                }
            }

            this.ProfileList.UpdateState();
        }

        protected void UpdateButtonStates()
        {
            // Delete and Load are enabled only while an item is selected; with an empty list both
            // are disabled.
            var visible_A= this.ProfileList != null && this.ProfileList.GetSelectedItem() != null;

            this.DeleteButton.SetEnabled(visible_A);
            this.LoadButton.SetEnabled(visible_A);
        }

        protected void ShowNameDialog()
        {
            // PlayerName starts as localized text from LocalizationCatalog. Activated is hooked so
            // that OnDialogClosed can read the entered name when the window reports back.
            var overlay_A= WindowManager.Instance.OpenWindow<ProfileForm>(db.StringTable.pae(57578), true);
            if (overlay_A != null)
            {
                var form_A= overlay_A.Form as ProfileForm;
                form_A.PlayerName= Hierarchy.LocalizationCatalog.Instance.LookupText(db.StringTable.pae(57604));

                overlay_A.Activated+= new FormEventHandler(this.OnDialogClosed);
            }
        }

        protected void ShowRenameDialog()
        {
            var overlay_A= WindowManager.Instance.OpenWindow<YesNoDialogForm>(db.StringTable.pae(57646), true);
            if (overlay_A != null)
            {
                var form_A= overlay_A.Form as YesNoDialogForm;
                // The selected item's text, which RefreshProfileList set to the profile name,
                // travels in the dialog's tag. OnDialogClosed reads it back to pick the profile to
                // delete.
                form_A.SetTag(this.ProfileList.GetSelectedItem().Text);
                form_A.SetMessage(db.StringTable.pae(57672));

                overlay_A.Activated += new FormEventHandler(this.OnDialogClosed);
            }
        }

        /// <summary>
        /// Only Selected events update the buttons; other list events are ignored.
        /// </summary>
        protected void OnSelectionChanged(ListBox a, ListEventKind b, ListItem g)
        {
            switch (b)
            {
                case ListEventKind.Selected:
                    { UpdateButtonStates(); break; }
            }
        }

        /// <summary>
        /// Handles the bah event from either dialog, and the window description decides which
        /// dialog it was. The singleton is fetched before the event check, so it is read on every
        /// call.
        /// </summary>
        protected void OnDialogClosed(PageModule a, FormEventKind b)
        {
            SaveManager database_A= SaveManager.Instance;

            if (b != FormEventKind.bah)
            { return; }

            // Removing a new delegate instance works because delegates compare equal by target and
            // method. This drops the subscription added when the window opened.
            a.Activated -= new FormEventHandler(this.OnDialogClosed);

            var description_A= a.GetDescription();
            if (description_A == db.StringTable.pae(57722))
            {
                var form_A= a.Form as ProfileForm;
                if (form_A != null && form_A.IsConfirmed())
                {
                    // A name that FindProfile already returns is refused: a message window opens
                    // and no profile is created.
                    if (database_A.FindProfile(form_A.PlayerName) != null)
                    {
                        var child_A= WindowManager.Instance.OpenWindow<MessageDialog>(db.StringTable.pae(57774), true);
                        if (child_A == null)
                        { return; }

                        var msgboxx_A= child_A.Form as MessageDialog;
                        msgboxx_A.SetText(db.StringTable.pae(57804));

                        return;
                    }

                    // The new profile takes the difficulty chosen in the form and reads its
                    // settings before it is activated by SortOrder2. The list is then rebuilt, so
                    // the new current profile shows as selected.
                    var savegame_A= database_A.CreateProfile(form_A.PlayerName);
                    savegame_A.Difficulty2 = form_A.GetSelectedOption();
                    savegame_A.ReadSettings();

                    database_A.ActivateProfileAt(savegame_A.SortOrder2);

                    this.RefreshProfileList();
                    this.UpdateButtonStates();
                }
            }
            else if (description_A == db.StringTable.pae(57748))
            {
                var form_A= a.Form as YesNoDialogForm;
                if (form_A != null)
                {
                    // Only a Yes answer deletes; the profile name comes from the tag set in
                    // ShowRenameDialog.
                    if (form_A.GetAnswer() == YesNoDialogResult.Yes)
                    {
                        database_A.DeleteProfile(form_A.GetTag().ToString());

                        this.RefreshProfileList();
                        this.UpdateButtonStates();
                    }
                }
            }
        }
    }
}

namespace Forms
{
    /// <summary>
    /// Scene form that loads a session scene from a portal. It also adds one handled attribute,
    /// lqa, and returns a base path from the string table.
    /// </summary>
    public class CutSceneForm : SceneFormBase
    {
        public const String CutSceneFormName = "CutSceneForm";

        public CutSceneForm()
            : base()
        { }

        public override String GetFormSubtype()
        {
            return db.StringTable.pae(57872);
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new CutSceneForm().Copy(this);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        protected override void OnChildTimeline(CheckBox a, ControlEventKind b) {
            base.OnChildTimeline(a, b);
        }

        /// <summary>
        /// Every item change passes the portal's spawn point name and scene name to LoadScene,
        /// without checking the event kind.
        /// </summary>
        protected override void HandleItemChanged(App.Drawing.Portal a, App.Drawing.PortalEvent b) 
        {
            Sessions.Session.Instance.LoadScene(a.GetSpawnPointName(), a.SceneName);
        }

        static readonly Data2.AttributeNameTable AttributeNames= new Data2.AttributeNameTable(new String[]
        {
            db.StringTable.pae(57922),
        });

        public override String GetAttributeName(int a)
        {
            // Same one-index pattern as ProfilesForm: only lqa is named here, and the count is lqa
            // + 1.
            if (a >= (int) awl.lqa && a < (int) awl.lqa + 1)
            { return AttributeNames.GetName(a - (int) awl.lqa); }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return (int) awl.lqa + 1;
        }

        /// <summary>
        /// lqa is accepted here and in GetAttribute as a no-op success, and IsDefaultAttribute
        /// always reports it as default.
        /// </summary>
        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((awl)a)
            {
                case awl.lqa:
                    {
                        return true;
                    }
            }

            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((awl)a)
            {
                case awl.lqa:
                    {
                        return true;
                    }
            }

            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch ((awl)a)
            {
                case awl.lqa:
                    {
                        return true;
                    }
            }

            return base.IsDefaultAttribute(a);
        }

        public override String GetBasePath()
        {
            return db.StringTable.pae(57900);
        }
    }
}

namespace Forms
{
    using Hierarchy;

    using Assets;

    /// <summary>
    /// Ties sliders, checkboxes and a language list to bundle volumes, DisplayViewport flags, the
    /// AnimationPlayer state and the LocalizationCatalog language. Changes take effect as controls
    /// change; one button copies the language into saved settings and closes the form.
    /// </summary>
    public class OptionsDialog : FormWidget
    {
        public const string OptionsDialogName = "OptionsDialog";

        /// <summary>
        /// Each of these four sliders drives one AssetManager bundle that is looked up by a
        /// string-table key.
        /// </summary>
        protected Slider AudioVolumeSlider;
        protected Slider MusicVolumeSlider;
        protected Slider EffectsVolumeSlider;
        protected Slider VoiceVolumeSlider;

        protected CheckBox FullscreenToggle;
        protected CheckBox VSyncToggle;
        protected CheckBox SubtitlesToggle;
        protected CheckBox LargeTextToggle;

        protected ComboBox LanguageDropdown;

        protected ButtonControl CloseButton;

        static readonly Data2.AttributeNameTable AttributeNames= new Data2.AttributeNameTable(new string[]
        {
            db.StringTable.pae(58810),
        });

        public OptionsDialog()
            : base()
        { }

        public override String GetFormSubtype()
        {
            return db.StringTable.pae(57942);
        }

        public override Data2.ICopyable Clone()
        {
            return new OptionsDialog().Copy(this);
        }

        public override void Dispose()
        {
            base.Dispose();

            this.AudioVolumeSlider= null;
            this.MusicVolumeSlider= null;
            this.EffectsVolumeSlider= null;
            this.VoiceVolumeSlider= null;

            this.FullscreenToggle= null;
            this.VSyncToggle= null;
            this.SubtitlesToggle= null;
            this.LargeTextToggle= null;

            this.LanguageDropdown= null;

            this.CloseButton= null;
        }

        protected override void WireChildEvents(Widget a)
        {
            base.WireChildEvents(a);

            var key_A= a.GetKey();
            // Dictionary.TryGetValue throws on a null key, so children without a key are skipped
            // before the lookup.
            if (key_A == null)
            { return; }

            // Maps the ten known child keys to case numbers. The table is rebuilt on every call.
            var dict= new Dictionary<String,int>(10);
            dict.Add(db.StringTable.pae(57972), 0);
            dict.Add(db.StringTable.pae(57998), 1);
            dict.Add(db.StringTable.pae(58024), 2);
            dict.Add(db.StringTable.pae(58050), 3);
            dict.Add(db.StringTable.pae(58080), 4);
            dict.Add(db.StringTable.pae(58120), 5);
            dict.Add(db.StringTable.pae(58172), 6);
            dict.Add(db.StringTable.pae(58222), 7);
            dict.Add(db.StringTable.pae(58262), 8);
            dict.Add(db.StringTable.pae(58290), 9);

            int index_A;
            // A key outside the table leaves every field unchanged.
            if (dict.TryGetValue(key_A, out index_A))
            {
                switch (index_A)
                {
                    case 0:
                        { this.AudioVolumeSlider = a as Slider; break; }

                    case 1:
                        { this.MusicVolumeSlider = a as Slider; break; }

                    case 2:
                        { this.EffectsVolumeSlider = a as Slider; break; }

                    case 3:
                        { this.VoiceVolumeSlider = a as Slider; break; }

                    case 4:
                        { this.FullscreenToggle = a as CheckBox; break; }

                    case 5:
                        { this.SubtitlesToggle = a as CheckBox; break; }

                    case 6:
                        { this.VSyncToggle = a as CheckBox; break; }

                    case 7:
                        { this.LargeTextToggle = a as CheckBox; break; }

                    // The language list is the only control whose own selection event this form
                    // subscribes to.
                    case 8:
                        { this.LanguageDropdown= a as ComboBox;
                          if (this.LanguageDropdown != null)
                          { this.LanguageDropdown.SelectionChanged+= new ComboSelectedHandler(this.OnLanguageSelected); }

                          break; }
                          
                    case 9:
                        { this.CloseButton= a as ButtonControl;
                          // The child at case 9 is hidden even when it is not a ButtonControl.
                          a.Visible= false;

                          break; }
                }
            }
        }

        public override void OnAttached()
        {
            base.OnAttached();

            // Subscribes to viewport changes so that a quality change refreshes the controls;
            // OpenModuleDocs removes the same handler.
            Viewport2.DisplayViewport.Instance.Changed+= new Viewport2.ViewportChangedHandler(OnSettingsChanged);

            // Languages are added before RefreshValues, so SelectItemByValue can find the current
            // language among the items.
            this.PopulateLanguages();
            this.RefreshValues();
        }

        public override void OpenModuleDocs()
        {
            base.OpenModuleDocs();

            Viewport2.DisplayViewport.Instance.Changed-= new Viewport2.ViewportChangedHandler(OnSettingsChanged);
        }

        protected override void OnUpdate(float a)
        {
            base.OnUpdate(a);
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
        }

        protected override void OnChildClicked(ButtonControl a, ButtonEventKind b, DragArgs g)
        {
            base.OnChildClicked(a, b, g);

            switch (b)
            {
                case ButtonEventKind.jhp:
                    {
                        var key_A= a.GetKey();
                        // Copies the catalog's current language into the save settings and lets
                        // the current profile, if there is one, re-read settings. It then saves
                        // that profile and closes the form.
                        if (key_A == db.StringTable.pae(58328))
                        {
                            var database_A= Game.Saves.SaveManager.Instance;
                            var profile_A= database_A.GetCurrentProfile();
                            
                            database_A.GetSettings().Language= LocalizationCatalog.Instance.Language;

                            if (profile_A != null)
                            { profile_A.ReadSettings(); }

                            database_A.SaveCurrentProfile();
                            FormManager.Instance.CloseForm((PageModule) this.Module);
                        }
                        else if (key_A == db.StringTable.pae(58348))
                        {
                            // Reloads the language data, then calls InvalidateAll(2) on the
                            // WindowManager.
                            LocalizationCatalog.Instance.ReloadLanguage();
                            WindowManager.Instance.InvalidateAll(2);
                        }

                        break;
                    }
            }
        }

        protected override void OnChildTimeline(CheckBox a, ControlEventKind b)
        {
            base.OnChildTimeline(a, b);

            // Only jaa changes are applied; each matched checkbox writes its checked state
            // straight to its target.
            switch (b)
            {
                case ControlEventKind.jaa:
                    {
                        var key_A= a.GetKey();
                        // A checked box maps to enum value 1 and an unchecked box to 0.
                        if (key_A == db.StringTable.pae(58386))
                        { Viewport2.DisplayViewport.Instance.SetQuality((Viewport2.ControlScheme)(a.IsChecked() ? 1 : 0)); }
                        else if (key_A == db.StringTable.pae(58426))
                        { Viewport2.DisplayViewport.Instance.SetFullscreen(a.IsChecked()); }
                        else if (key_A == db.StringTable.pae(58476))
                        { Viewport2.DisplayViewport.Instance.SetKeepAspect(a.IsChecked()); }
                        else if (key_A == db.StringTable.pae(58528))
                        { App.Animation.AnimationPlayer.Instance.SetState((App.Animation.LanguageCode)(a.IsChecked() ? 1 : 0)); }

                        break;
                    }
            }
        }

        protected override void OnChildEnter(Slider a, PropertyEventKind b)
        {
            base.OnChildEnter(a, b);

            switch (b)
            {
                case PropertyEventKind.jmh:
                    {
                        // Each slider key names a different bundle. A bundle that GetBundle does
                        // not return is skipped, so that slider changes nothing.
                        Assets.HintPanel o= null;

                        var key_A= a.GetKey();
                        if (key_A == db.StringTable.pae(58568))
                        { o= AssetManager.Instance.GetBundle(db.StringTable.pae(58676));
                          if (o != null)
                          { o.SetVolume(a.GetValue()); } }
                        else if (key_A == db.StringTable.pae(58594))
                        { o= AssetManager.Instance.GetBundle(db.StringTable.pae(58686));
                          if (o != null)
                          { o.SetVolume(a.GetValue()); } }
                        else if (key_A == db.StringTable.pae(58620))
                        { o= AssetManager.Instance.GetBundle(db.StringTable.pae(58700));
                          if (o != null)
                          { o.SetVolume(a.GetValue()); } }
                        else if (key_A == db.StringTable.pae(58646))
                        { o= AssetManager.Instance.GetBundle(db.StringTable.pae(58714));
                          if (o != null)
                          { o.SetVolume(a.GetValue()); } }

                        break;
                    }
            }
        }

        public override String GetAttributeName(int a)
        {
            if (a >= (int) awn.lqf && a < (int) awn.lqf + 1)
            { return AttributeNames.GetName(a - (int) awn.lqf); }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return (int) awn.lqf + 1;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((awn)a)
            {
                case awn.lqf:
                    {
                        return true;
                    }
            }

            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((awn)a)
            {
                case awn.lqf:
                    {
                        return true;
                    }
            }

            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch ((awn)a)
            {
                case awn.lqf:
                    {
                        return true;
                    }
            }

            return base.IsDefaultAttribute(a);
        }

        /// <summary>
        /// Only Quality changes reload the controls, so they match the viewport after SetQuality or
        /// any other quality change.
        /// </summary>
        protected void OnSettingsChanged(Viewport2.DisplayViewport a, Viewport2.ViewportChange b)
        {
            switch (b)
            {
                case Viewport2.ViewportChange.Quality:
                    { this.RefreshValues(); break; }
            }
        }

        /// <summary>
        /// On the ln event, the selected item's key becomes the catalog language, and then
        /// InvalidateAll(2) runs.
        /// </summary>
        protected void OnLanguageSelected(ComboBox a, ComboEventKind b, SlotState g)
        {
            switch (b)
            {
                case ComboEventKind.ln:
                    {
                        LocalizationCatalog.Instance.Language= a.GetSelectedItem().GetKey();
                        WindowManager.Instance.InvalidateAll(2);

                        break;
                    }
            }
        }

        /// <summary>
        /// Adds one item per entry of a configuration container, using each entry's key
        /// upper-cased. Nothing is added if the dropdown is missing, the item is absent, or the
        /// item is not an ItemContainer.
        /// </summary>
        protected void PopulateLanguages()
        {
            if (this.LanguageDropdown != null)
            {
                Attributes.NamedItem value_A= null;
                if (Game.Configuration.GameConfig.Default.TryGetItem(db.StringTable.pae(58732), out value_A))
                {
                    var hash_A= value_A as Attributes.ItemContainer;
                    if (hash_A != null)
                    {
                        foreach (Attributes.NamedItem language_A in hash_A)
                        { this.LanguageDropdown.AddKeyedItem(language_A.GetKeyValue().ToUpperInvariant()); }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes current values into each control that exists; a missing control or a bundle that
        /// GetBundle does not return is skipped.
        /// </summary>
        protected void RefreshValues()
        {
            if (this.MusicVolumeSlider != null)
            {
                var label_A= AssetManager.Instance.GetBundle(db.StringTable.pae(58754));
                if (label_A != null)
                { this.MusicVolumeSlider.AssignValue(label_A.GetVolume()); }
            }

            if (this.AudioVolumeSlider != null)
            {
                var label_A= AssetManager.Instance.GetBundle(db.StringTable.pae(58764));
                if (label_A != null)
                { this.AudioVolumeSlider.AssignValue(label_A.GetVolume()); }
            }

            if (this.EffectsVolumeSlider != null)
            {
                var label_A= AssetManager.Instance.GetBundle(db.StringTable.pae(58778));
                if (label_A != null)
                { this.EffectsVolumeSlider.AssignValue(label_A.GetVolume()); }
            }

            if (this.VoiceVolumeSlider != null)
            {
                var label_A= AssetManager.Instance.GetBundle(db.StringTable.pae(58792));
                if (label_A != null)
                { this.VoiceVolumeSlider.AssignValue(label_A.GetVolume()); }
            }

            // FullscreenToggle is checked when the quality is hjz, SubtitlesToggle follows the
            // keep-aspect flag, and VSyncToggle follows the fullscreen flag.
            if (this.FullscreenToggle != null)
            { this.FullscreenToggle.SetChecked(Viewport2.DisplayViewport.Instance.GetQuality() == Viewport2.ControlScheme.hjz); }

            if (this.SubtitlesToggle != null)
            { this.SubtitlesToggle.SetChecked(Viewport2.DisplayViewport.Instance.GetKeepAspect()); }

            if (this.VSyncToggle != null)
            { this.VSyncToggle.SetChecked(Viewport2.DisplayViewport.Instance.GetFullscreen()); }

            // Checked means the player's state equals LanguageCode 1, the same value
            // OnChildTimeline sets for a checked box.
            if (this.LargeTextToggle != null)
            { this.LargeTextToggle.SetChecked(App.Animation.AnimationPlayer.Instance.GetState() == (App.Animation.LanguageCode) 1); }

            // The language is upper-cased to match the keys PopulateLanguages added; for example,
            // a catalog language of en selects the item EN.
            if (this.LanguageDropdown != null)
            { this.LanguageDropdown.SelectItemByValue(LocalizationCatalog.Instance.Language.ToUpperInvariant()); }
        }
    }
}

namespace Forms
{
    using Items;

    /// <summary>
    /// Shows journal entries two to a spread from JournalBook.Default, whose PageSpread is shared
    /// state that the page buttons move and the labels read.
    /// </summary>
    public class JournalForm : SceneFormBase
    {
        public const string JournalFormName = "JournalForm";

        protected RichTextBlock LeftPageLabel;
        protected RichTextBlock RightPageLabel;
        protected TextBlock PageNumberLabel;
        protected ButtonControl PreviousPageButton;
        protected ButtonControl NextPageButton;

        public JournalForm()
            : base()
        { }

        public override string GetFormSubtype()
        {
            return db.StringTable.pae(59238);
        }

        public override Data2.ICopyable Clone()
        {
            return new JournalForm().Copy(this);
        }

        public override void Dispose()
        {
            base.Dispose();

            this.LeftPageLabel= null;
            this.RightPageLabel= null;
            this.PageNumberLabel= null;
            this.PreviousPageButton= null;
            this.NextPageButton= null;
        }

        /// <summary>
        /// PageSpread is not reset here, so the form opens at whatever spread JournalBook.Default
        /// already holds.
        /// </summary>
        public override void OnAttached()
        {
            base.OnAttached();

            this.LoadCurrentScene();
            this.RefreshPages();
            this.UpdatePageButtons();
        }

        protected override void WireChildEvents(Widget a)
        {
            var key_A= a.GetKey();
            if (key_A == db.StringTable.pae(59264))
            { LeftPageLabel= a as RichTextBlock; }
            else if (key_A == db.StringTable.pae(59284))
            { RightPageLabel= a as RichTextBlock; }
            else if (key_A == db.StringTable.pae(59306))
            { PageNumberLabel= a as TextBlock; }
            else if (key_A == db.StringTable.pae(59330))
            { PreviousPageButton= a as ButtonControl; }
            else if (key_A == db.StringTable.pae(59354))
            { NextPageButton= a as ButtonControl; }

            base.WireChildEvents(a);
        }

        protected override void OnChildClicked(ButtonControl a, ButtonEventKind b, DragArgs g)
        {
            base.OnChildClicked(a, b, g);

            // Only jhp clicks act; other click kinds return after the base handler.
            if (b != ButtonEventKind.jhp)
            { return; }

            var key_A= a.GetKey();
            if (key_A == db.StringTable.pae(59378))
            {
                FormManager.Instance.CloseForm((PageModule) this.Module);
            }
            else if (key_A == db.StringTable.pae(59404))
            {
                // Next moves forward only while PageSpread is below PageCount() - 1; with 3 pages
                // it stops at spread 2.
                if (JournalBook.Default.PageSpread < (JournalBook.Default.PageCount() - 1))
                {
                    JournalBook.Default.PageSpread+= 1;

                    RefreshPages();
                    UpdatePageButtons();
                }
            }
            else if (key_A == db.StringTable.pae(59428))
            {
                // Previous stops at spread 0.
                if (JournalBook.Default.PageSpread > 0)
                {
                    JournalBook.Default.PageSpread-= 1;

                    RefreshPages();
                    UpdatePageButtons();
                }
            }
            else if (key_A == db.StringTable.pae(59452))
            {
                // Closes this window, then opens another FormWidget window whose name comes from
                // the string table.
                WindowManager.Instance.CloseWindow((PageModule) this.Module);
                WindowManager.Instance.OpenWindow<FormWidget>(db.StringTable.pae(59474));
            }
        }

        protected override void OnChildTimeline(CheckBox a, ControlEventKind b)
        {
            base.OnChildTimeline(a, b);
        }

        static readonly Data2.AttributeNameTable AttributeNames= new Data2.AttributeNameTable(new String[]
        {
            db.StringTable.pae(59492),
        });

        public override String GetAttributeName(int a)
        {
            // One added attribute, lyq, following the same one-index pattern as the other forms.
            if (a >= (int) awt.lyq && a < (int) awt.lyq + 1)
            { return AttributeNames.GetName(a - (int) awt.lyq); }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return (int) awt.lyq + 1;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((awt)a)
            {
                case awt.lyq:
                    {
                        return true;
                    }
            }

            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((awt)a)
            {
                case awt.lyq:
                    {
                        return true;
                    }
            }

            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch ((awt)a)
            {
                case awt.lyq:
                    {
                        return true;
                    }
            }

            return base.IsDefaultAttribute(a);
        }

        protected void RefreshPages()
        {
            // Spread N shows entries 2N and 2N+1. For example, PageSpread 2 shows entries 4 and 5,
            // and the page label receives 3 and PageCount().
            var spread= JournalBook.Default.PageSpread * 2;

            if (this.PageNumberLabel != null)
            { this.PageNumberLabel.SetFormattedText(new object[] { JournalBook.Default.PageSpread + 1, JournalBook.Default.PageCount() }); }

            // Both labels are cleared first, so a page past the last entry does not keep text from
            // the previous spread.
            if (this.LeftPageLabel != null)
            { this.LeftPageLabel.SetTextFormat(string.Empty); }

            if (this.RightPageLabel != null)
            { this.RightPageLabel.SetTextFormat(string.Empty); }

            if (this.LeftPageLabel != null)
            {
                // The post-increment moves spread to the right page's entry only when the left
                // label takes an entry.
                if (spread < JournalBook.Default.EntryCount())
                { this.LeftPageLabel.SetTextFormat(JournalBook.Default.GetEntryText(spread++)); }
                else
                { this.LeftPageLabel.Text= string.Empty; } 
            }
            
            if (this.RightPageLabel != null)
            {
                // With an odd entry count, the last spread fills only the left page; 5 entries at
                // spread 2 show entry 4 and a blank right page.
                if (spread < JournalBook.Default.EntryCount())
                { this.RightPageLabel.SetTextFormat(JournalBook.Default.GetEntryText(spread)); }
                else
                { this.RightPageLabel.Text= string.Empty; }
            }
        }

        /// <summary>
        /// Uses the same bounds as the click handler, so a button is disabled exactly when its
        /// click would change nothing.
        /// </summary>
        protected void UpdatePageButtons()
        {
            if (this.PreviousPageButton != null)
            { this.PreviousPageButton.SetEnabled(JournalBook.Default.PageSpread > 0); }
                
            if (this.NextPageButton != null)
            { this.NextPageButton.SetEnabled(JournalBook.Default.PageSpread < (JournalBook.Default.PageCount() - 1)); }
        }
    }
}

namespace Forms
{
    using App.Drawing;

    /// <summary>
    /// Form whose title, subtitle and description fields are found among scene nodes. When a field
    /// was not found, its getter returns an empty string and its setter does nothing.
    /// </summary>
    public class HoCompleteForm : SceneFormBase
    {
        public const string HoCompleteFormName = "HoComplete";

        protected RichTextElement TitleField;
        protected App.Drawing.ImageWidget SubtitleField;
        protected App.Drawing.ImageWidget DescriptionField;

        public HoCompleteForm()
            : base()
        { }

        public String GetTitle()
        {
            if (this.TitleField == null)
            { return string.Empty; }

            return this.TitleField.GetFormat();
        }

        public void SetTitle(string a)
        {
            if (this.TitleField != null)
            { this.TitleField.SetFormat(a); }
        }

        public String GetSubtitle()
        {
            if (this.SubtitleField == null)
            { return string.Empty; }

            return this.SubtitleField.GetText();
        }

        public void SetSubtitle(string a)
        {
            if (this.SubtitleField != null)
            { this.SubtitleField.SetText(a); }
        }

        public String GetDescription()
        {
            if (this.DescriptionField == null)
            { return string.Empty; }

            return this.DescriptionField.GetText();
        }

        public void SetDescription(string a)
        {
            if (this.DescriptionField != null)
            { this.DescriptionField.SetText(a); }
        }

        public override String GetFormSubtype()
        {
            return db.StringTable.pae(59512);
        }

        public override Data2.ICopyable Clone()
        {
            return new HoCompleteForm().Copy(this);
        }

        public override void Dispose()
        {
            base.Dispose();

            this.DescriptionField = null;
            this.SubtitleField = null;
            this.TitleField = null;
        }

        public override void OnAttached()
        {
            base.OnAttached();

            this.LoadCurrentScene();
        }

        /// <summary>
        /// Nodes are matched by key as the scene adds them, so each field stays null until a node
        /// with its key is added.
        /// </summary>
        protected override void HandleNodeAdded(SceneWidget a, SceneObject b)
        {
            base.HandleNodeAdded(a, b);

            var key_A= b.GetKey();
            if (key_A == db.StringTable.pae(59536))
            { TitleField = b as RichTextElement; }
            else if (key_A == db.StringTable.pae(59556))
            { SubtitleField = b as App.Drawing.ImageWidget; }
            else if (key_A == db.StringTable.pae(59578))
            { DescriptionField = b as App.Drawing.ImageWidget; }
        }

        protected override void OnChildClicked(ButtonControl a, ButtonEventKind b, DragArgs g) 
        {
            base.OnChildClicked(a, b, g);
        }

        /// <summary>
        /// Closes the form on a jco event from the one button whose key matches; other buttons and
        /// events are ignored.
        /// </summary>
        protected override void HandleModeChanged(ButtonWidget a, ButtonEvent b)
        {
            if (a.GetKey() == db.StringTable.pae(59598))
            {
                switch (b)
                {
                    case ButtonEvent.jco:
                        {
                            FormManager.Instance.CloseForm((PageModule) this.Module); break;
                        }
                }
            }
        }
    }
}
