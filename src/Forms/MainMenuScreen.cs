/*
 * Drives the main menu form. As child widgets are wired it binds four of them, by key, to view
 * fields. When shown, it fills those views with the title and version, the current profile's name
 * and the state of a hint animation. Button clicks go to scene loading, other forms, launchers or
 * a quit confirmation. After detaching with no saved profile it opens a new-player window, and
 * once that window closes confirmed it creates, saves and activates a profile, then refreshes the
 * header and hint button. Refreshes after state updates are queued on the action scheduler instead
 * of running inline.
 */
namespace Forms
{
    /// <summary>
    /// Main menu scene form. Its view fields stay null until WireChildEvents binds a child with a
    /// matching key, so the methods that use them check for null first.
    /// </summary>
    public class MainMenuScreen : SceneFormBase
    {
        protected App.Widgets.RichTextBlock HeaderView;
        protected App.Widgets.RichTextBlock MenuView;
        protected App.Widgets.AnimationTrack HintButtonView;
        protected App.Widgets.ButtonControl ActionButtonView;

        public MainMenuScreen()
        {}
        public const string MainMenuName = "MainMenu";

        /// <summary>
        /// Names for the one attribute this form adds to its base class; entry 0 here
        /// ("player_info") is exposed as attribute index 18 by GetAttributeName.
        /// </summary>
        static readonly Data2.AttributeNameTable mAttributes = new Data2.AttributeNameTable
            (
                new string[] { "player_info" }
            )
            ;

        public override string GetFormSubtype()
        {
            return "MainMenu";
        }

        public override void Dispose()
        {
            base.Dispose();
            HeaderView = null;
        }

        public override Data2.ICopyable Clone()
        {
            // Copies this form's state into a fresh instance through Copy, so a clone starts from
            // the parameterless constructor.
            return new MainMenuScreen().Copy(this);
        }

        /// <summary>
        /// Called once per child widget. A child whose key matches one of four names is stored in
        /// the matching field through an as-cast, so a child of another widget type leaves that
        /// field null. Base wiring runs afterwards for every child, matched or not.
        /// </summary>
        protected override void WireChildEvents(App.Widgets.Widget com)
        {
            string com_name;
            if ( (com_name = com.GetKey()) != null)
            {
                if ( com_name == "sys_user_ver")
                {   HeaderView = com as App.Widgets.RichTextBlock;
                }
                else if ( com_name == "sys_cfg_ver")
                {   MenuView = com as App.Widgets.RichTextBlock;
                }
                else if ( com_name == "btn_connect")
                {   HintButtonView = com as App.Widgets.AnimationTrack;
                }
                else if ( com_name == "label_version")
                {   ActionButtonView = com as App.Widgets.ButtonControl;
                }
            }

            base.WireChildEvents(com);
        }
        public override void OnAttached()
        {
            base.OnAttached();
        }

        /// <summary>
        /// Pushes fresh content into the views each time the form is shown; each of the three
        /// helpers returns early if its view was not wired.
        /// </summary>
        public override void OnShown()
        {
            base.OnShown();
            SendVersionInfo();
            SendCurrentQuestName();
            UpdateHintButton();
        }

        public override void OnDetached()
        {
            base.OnDetached();
            Game.Saves.SaveManager saves = Game.Saves.SaveManager.Instance;
            // This is the form's update event, raised as the menu is shown once the curtain over it
            // closes; closing the menu does not raise it. If no profile exists then, the new-player
            // window opens with a placeholder name and the confirm button disabled.
            // OnPlayerNameFormClosed handles the result.
            if ( saves.GetProfileCount() == 0)
            {   App.Widgets.PageModule comPop = App.Widgets.WindowManager.Instance.OpenWindow<ProfileForm>("frm_newplayer", true);
                // OpenWindow may return null, and then no handler is attached and no profile can
                // be created on this pass; otherwise OnPlayerNameFormClosed is attached before the
                // form's fields are set.
                if ( comPop != null)
                {   comPop.Activated += new App.Widgets.FormEventHandler(OnPlayerNameFormClosed);
                    ProfileForm fFor = comPop.Form as ProfileForm;
                    fFor.PlayerName = Hierarchy.LocalizationCatalog.Instance.LookupText("#gui_nopassname");
                    fFor.SetConfirmEnabled (false);
                }
            }
        }

        /// <summary>
        /// Runs the base update first and then only schedules a refresh, so the views are rewritten
        /// later by RefreshAll on the action scheduler, not during this call.
        /// </summary>
        protected override void OnStateUpdate ()
        {
            base.OnStateUpdate();
            ScheduleRefresh();
        }

        /// <summary>
        /// A KeyB press flips the menu view's visibility when that view is wired; every other
        /// pointer event only reaches the base handler.
        /// </summary>
        public override void OnPointerPressed(Input.PointerEvent pick_val)
        {
            base.OnPointerPressed(pick_val);
            if (pick_val == Input.PointerEvent.KeyB && MenuView != null)
            {   MenuView.Visible = ! MenuView.Visible;
            }

        }

        /// <summary>
        /// Reacts only to completed clicks on child buttons and dispatches by button key; keys that
        /// match none of the branches are ignored.
        /// </summary>
        protected override void OnChildClicked(App.Widgets.ButtonControl evn, App.Widgets.ButtonEventKind evn_state, App.Widgets.DragArgs com)
        {
            base.OnChildClicked(evn, evn_state, com);
            if ( evn_state != App.Widgets.ButtonEventKind.Click)
            {   return;
            }

            Assets.HintPanel thePanel;
            App.Widgets.PageModule comPop;
            string comName;
            if ( (comName = evn.GetKey()) != null)
            {
                // Loads the current scene first, then shows the hint_panel bundle with ShowFor(3f)
                // if the asset manager returns one.
                if ( comName == "btn_editor")
                {   Sessions.Session.Instance.LoadCurrentScene();
                    thePanel = Assets.AssetManager.Instance.GetBundle("hint_panel");
                    if ( thePanel != null)
                    {   thePanel.ShowFor(3f);
                    }
                }
                else if ( comName == "btn_connect")
                {   App.Widgets.FormManager.Instance.OpenForm("frm_connect");
                }
                else if ( comName == "btn_network")
                {   App.Widgets.FormManager.Instance.OpenForm("frm_network");
                }
                else if ( comName == "btn_launch_1")
                {   App.Widgets.FormLauncher.Instance.Launch("launch_1");
                }
                else if ( comName == "btn_launch_2")
                {   App.Widgets.FormLauncher.Instance.Launch("launch_2");
                }
                else if ( comName == "btn_quit")
                {   comPop = App.Widgets.FormManager.Instance.OpenForm<App.Windows.YesNoDialogForm>("frm_yesno", SetExitMessage);
                    // OnExitDialogClosed is attached only when the dialog actually opened;
                    // SetExitMessage was passed to OpenForm as its setup callback to set the
                    // dialog's message.
                    if ( comPop != null)
                    {   comPop.Activated += new App.Widgets.FormEventHandler(OnExitDialogClosed);
                    }
                }
            }

        }

        protected override void OnChildTimeline(App.Widgets.CheckBox src, App.Widgets.ControlEventKind evn)
        {
            base.OnChildTimeline(src, evn);
        }

        /// <summary>
        /// Acts only when the new-player popup ("frm_newplayer") reaches the Closed state. The handler
        /// is removed before the confirmation checks, so it runs at most once per popup even when
        /// nothing is created.
        /// </summary>
        protected void OnPlayerNameFormClosed (App.Widgets.PageModule src, App.Widgets.FormEventKind state)
        {   Game.Saves.SaveManager playerMap = Game.Saves.SaveManager.Instance;
            ProfileForm comPop;
            Game.Saves.Profile theIdentity;
            if (state != App.Widgets.FormEventKind.Closed)
            {   return;
            }
            if ( src.GetDescription() == "frm_newplayer")
            {
                // Removing with a new delegate works because C# delegates compare equal when they
                // wrap the same method on the same target.
                src.Activated -= new App.Widgets.FormEventHandler(OnPlayerNameFormClosed);
                comPop = src.Form as ProfileForm;
                // Nothing is created when the form is not a ProfileForm or was not confirmed. A
                // name that already has a profile also returns here, leaving the window closed
                // with no new profile.
                if ( comPop != null && comPop.IsConfirmed() == true)
                {   if ( playerMap.FindProfile(comPop.PlayerName) != null)
                    {   return;
                    }
                    // The profile is created first. The shared settings then take the current
                    // localization language and Difficulty2 takes the selected option.
                    // ReadSettings and SaveToFile run before the profile is activated by its
                    // SortOrder2.
                    theIdentity = playerMap.CreateProfile(comPop.PlayerName);
                    playerMap.GetSettings().Language = Hierarchy.LocalizationCatalog.Instance.Language;
                    theIdentity.Difficulty2 = comPop.GetSelectedOption ();
                    theIdentity.ReadSettings ();
                    theIdentity.SaveToFile ();
                    playerMap.ActivateProfileAt(theIdentity.SortOrder2);
                    // Only the header and hint button are refreshed, because the version text
                    // comes from the game setup and application, not from the profile.
                    SendCurrentQuestName();
                    UpdateHintButton();
                }
            }
        }

        /// <summary>
        /// Queues RefreshAll only when the bit with value 2 is set in dirtyFlags; for example,
        /// flags of 1 do nothing while flags of 3 schedule a refresh.
        /// </summary>
        protected void ScheduleRefresh ()
        {
            if ( (dirtyFlags & 2u) != 0u)
            {   Components.ActionScheduler.Instance.Schedule(new System.Action(RefreshAll));
            }
        }

        /// <summary>
        /// Supplies two format arguments to the menu view, the title from GameSetup and then the
        /// application version, so the view's text template decides where each appears.
        /// </summary>
        protected void SendVersionInfo ()
        {
            if ( MenuView == null)
            {   return;
            }
            GameHost.GameSetup scal = GameHost.GameSetup.GetInstance();
            MenuView.SetFormattedText (new object[] { scal.ReadTitle(), Core.ApplicationManager.Instance.Version });
        }
        /// <summary>
        /// Passes the current profile's name to the header as its single format argument, or an
        /// empty string when no profile is active.
        /// </summary>
        protected void SendCurrentQuestName ()
        {   if ( HeaderView == null)
            {   return;
            }
            string pname = string.Empty;
            Game.Saves.SaveManager local = Game.Saves.SaveManager.Instance;
            if (local.GetCurrentProfile() != null)
            {   pname = local.GetCurrentProfile().Name;
            }
            HeaderView.SetFormattedText (new object[] { pname });
        }

        /// <summary>
        /// Shows and plays the hint animation only when the value CollectMatching gathers for names
        /// starting with hint_, read as an int, exceeds the session's Retries2 and the action
        /// button is wired and visible; otherwise it hides and stops the animation. For example, a
        /// value of 3 with Retries2 of 2 shows it, while a value of 2 hides it.
        /// </summary>
        protected void UpdateHintButton ()
        {   if ( HintButtonView == null)
            {   return;
            }
            Components.DataValue theValue = new Components.DataValue();
            Services.Singleton.Instance.CollectMatching(theValue, IsHintVariable);
            int theCount = theValue.AsInt();
            if ( theCount > Sessions.Session.Instance.Retries2 && ActionButtonView != null && ActionButtonView.Visible)
            {   HintButtonView.Visible = true;
                HintButtonView.Play(true);
                return;
            }
            HintButtonView.Visible = false;
            HintButtonView.Stop();
        }

        private static void SetExitMessage (App.Windows.YesNoDialogForm theDialog)
        {   theDialog.SetMessage("sys_hint_quit");
        }

        /// <summary>
        /// Acts whenever it is raised with a dialog whose answer is Yes, saving the current profile
        /// before asking the application to exit so the profile is written first.
        /// </summary>
        private static void OnExitDialogClosed (App.Widgets.PageModule src, App.Widgets.FormEventKind state)
        {   App.Windows.YesNoDialogForm theDialog = src.Form as App.Windows.YesNoDialogForm;
            if ( theDialog != null && theDialog.GetAnswer() == App.Windows.YesNoDialogResult.Yes)
            {   Game.Saves.SaveManager.Instance.SaveCurrentProfile();
                Core.ApplicationManager.Instance.TryExit();
            }
        }

        /// <summary>
        /// Target queued by ScheduleRefresh; rewrites all three views in the same order as OnShown.
        /// </summary>
        private void RefreshAll ()
        {   SendVersionInfo();
            SendCurrentQuestName();
            UpdateHintButton();
        }

        /// <summary>
        /// Filter passed to CollectMatching in UpdateHintButton; the prefix test is case-sensitive.
        /// </summary>
        private static bool IsHintVariable (string theName)
        {   return theName.StartsWith("hint_");
        }

        #region Attribute Methods
        /// <summary>
        /// Only index 18 belongs to this form and maps to entry 0 of mAttributes; every other index
        /// is answered by the base class.
        /// </summary>
        public override string GetAttributeName(int att_index)
        {
            if ( att_index >= 18 && att_index < 19 )
            {   return mAttributes.GetName (att_index - 18);
            }
            return base.GetAttributeName(att_index);
        }
        /// <summary>
        /// 18 inherited attributes plus the one declared here; this must change together with the
        /// 18 offset in GetAttributeName.
        /// </summary>
        public override int GetAttributeCount ()
        {
            return 18+1;
        }

        /// <summary>
        /// DUMMY1 is reported as handled without reading att_val; every other index is forwarded to
        /// the base class.
        /// </summary>
        public override bool SetAttribute(int att_index, Serialization.AttributeReader att_val)
        {
            MainMenuAttribute theValue = (MainMenuAttribute)att_index;
            switch (theValue)
            {   case MainMenuAttribute.DUMMY1:return true;
                default:break;
            }
            return base.SetAttribute(att_index, att_val);
        }

        /// <summary>
        /// DUMMY1 is reported as written without touching att_val; other indexes go to the base
        /// class.
        /// </summary>
        public override bool GetAttribute(int att_index, Serialization.AttributeWriter att_val)
        {
            MainMenuAttribute theValue = (MainMenuAttribute)att_index;
            switch (theValue)
            {   case MainMenuAttribute.DUMMY1:return true;
                default:break;
            }
            return base.GetAttribute(att_index, att_val);
        }
        /// <summary>
        /// DUMMY1 always counts as default; other indexes go to the base class.
        /// </summary>
        public override bool IsDefaultAttribute(int att_index)
        {
            MainMenuAttribute theValue = (MainMenuAttribute)att_index;
            switch (theValue)
            {   case MainMenuAttribute.DUMMY1:return true;
                default:break;
            }
            return base.IsDefaultAttribute(att_index);
        }
        #endregion

    }
}
