using App.Widgets;
using App.Windows;
using Forms;
using db;

namespace Providers
{
	/// <summary>
	/// The form classes of the widget, window and screen layers, each under the name its window is
	/// opened by (the window name before any '?'). ProfileCatalog asks it for the form class of a
	/// window; a name it does not hold gets a plain FormWidget there.
	/// </summary>
	public class ProfileProvider : Components2.Registry<FormWidget>
	{
		public ProfileProvider()
			: base("forms")
		{
			// App/Widgets
			RegisterType<CurtainForm>(CurtainForm.CurtainFormName);
			// FormLauncher's curtain: it waits for Opened and Paused, which only a curtain that
			// runs its own transition raises (a plain CurtainForm stops at MiddleComplete).
			RegisterType<ShadowForm>("mhhz0");
			// FormManager's curtains, which capture the page under them (FormManager names
			// StampForm), and the curtain Session.LoadScene launches a scene behind.
			RegisterType<StampForm>(StringTable.Get(24468));
			RegisterType<StampForm>(StringTable.Get(24490));
			RegisterType<ShadowForm>(StringTable.Get(69422));
			RegisterType<ImpressForm>(ImpressForm.ImpressFormName);
			RegisterType<StampForm>(StampForm.StampFormName);
			RegisterType<ShadowForm>(ShadowForm.ShadowFormName);
			RegisterType<CurtainScene>(CurtainScene.CurtainSceneName);
			// A window named SceneForm is a game scene (Session.LoadScene opens scene types by
			// name): SceneFormBase, which is also the widget layer's SceneForm.
			RegisterType<SceneFormBase>(SceneFormBase.SceneFormName2);
			RegisterType<PickerForm>(PickerForm.PickerFormName);
			RegisterType<MoveWindow>(MoveWindow.MoveFormName);
			RegisterType<ToolForm>(ToolForm.ToolFormName);
			RegisterType<DialogForm>(DialogForm.ToolTipFormName);
			RegisterType<DialogForm>("MessageBox");
			RegisterType<ToolTipForm>(ToolTipForm.TypeName);
			RegisterType<ToolTipBar>(ToolTipBar.ToolTipBarName);
			// App/Windows
			RegisterType<CoreDialogForm>(CoreDialogForm.FormTypeName2);
			RegisterType<CoreDialogForm>(StringTable.pae(74238));
			RegisterType<CoreDialogForm>(StringTable.pae(66294));
			RegisterType<YesNoDialogForm>(YesNoDialogForm.DialogName);
			RegisterType<YesNoDialogForm>("frm_yesno");
			RegisterType<YesNoDialogForm>(StringTable.pae(57646));
			RegisterType<MessageDialog>(MessageDialog.ElementName);
			RegisterType<MessageDialog>(StringTable.pae(57774));
			RegisterType<InfoDialog>(InfoDialog.ElementName);
			RegisterType<InfoDialog>(StringTable.pae(73480));
			RegisterType<HelpPanel>(HelpPanel.ElementName);
			RegisterType<HelpPanel>(StringTable.pae(73604));
			RegisterType<SkipPanel>(SkipPanel.ElementName);
			RegisterType<SkipPanel>(StringTable.pae(73804));
			// Forms
			RegisterType<MainGameScreen>(MainGameScreen.MainGameName);
			RegisterType<HoGameController>(HoGameController.HoGameName);
			RegisterType<MaskGameLevel>(MaskGameLevel.GameName);
			RegisterType<QuestScreen>(QuestScreen.QuestGameName);
			RegisterType<MainMenuScreen>(MainMenuScreen.MainMenuName);
			RegisterType<MapScreen>(MapScreen.MapFormName);
			RegisterType<ObjectiveDialog>(ObjectiveDialog.DialogName);
			RegisterType<GameMenuForm>(GameMenuForm.GameMenuFormName);
			RegisterType<DifficultyPanel>(DifficultyPanel.DifficultyForm);
			RegisterType<TutorialForm>(TutorialForm.TutorialFormName);
			RegisterType<TutorialForm>(StringTable.Get(56558));
			RegisterType<SplashScreenForm>(SplashScreenForm.SplashScreenFormName);
			// GameSetup launches the first forms with a callback that expects a splash screen and
			// hands it the scene it leads to (the last form of that chain leads to none).
			RegisterType<SplashScreenForm>(StringTable.Get(62048));
			RegisterType<SplashScreenForm>(StringTable.Get(62216));
			RegisterType<SplashScreenForm>(StringTable.Get(62384));
			RegisterType<LoadingForm>(LoadingForm.LoadingFormName);
			RegisterType<CreditsForm>(CreditsForm.CreditsFormName);
			RegisterType<ProfileForm>(ProfileForm.ProfileFormName);
			RegisterType<ProfileForm>("frm_newplayer");
			RegisterType<ProfileForm>(StringTable.pae(57578));
			RegisterType<ProfilesForm>(StringTable.pae(57384));
			RegisterType<OptionsDialog>(OptionsDialog.OptionsDialogName);
			RegisterType<JournalForm>(JournalForm.JournalFormName);
			RegisterType<HoCompleteForm>(HoCompleteForm.HoCompleteFormName);
			RegisterType<HoCompleteForm>(StringTable.pae(55160));
			RegisterType<HoCompleteForm>(StringTable.pae(60312));
			RegisterType<CutSceneForm>(StringTable.pae(57872));
		}
	}
}
