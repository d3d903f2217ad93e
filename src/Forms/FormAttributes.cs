namespace Forms
{
    // Attribute indices of the game screens: each class's own name table, shifted by the count
    // of its base class (FormWidget 16, SceneForm 17, SceneFormBase 18, GameScene 18,
    // MainGameScreen 19).

    public enum TutorialAttribute
    {
        GameInfo = 16,
        EnumCount,
    }

    public enum ProfileAttribute
    {
        GameInfo = 16,
        EnumCount,
    }

    public enum SceneAttribute
    {
        GameInfo = 17,
        EnumCount,
    }

    public enum SplashScreenAttribute
    {
        GameInfo = 18,
        EnumCount,
    }

    public enum LoadingAttribute
    {
        GameInfo = 18,
        EnumCount,
    }

    public enum CreditsAttribute
    {
        GameInfo = 18,
        EnumCount,
    }

    public enum DifficultyAttribute
    {
        Difficulty = 16,
    }

    public enum MapScreenAttribute
    {
        gkv = 16,
        bti,
    }

    public enum ObjectiveDialogAttribute
    {
        gkv = 16,
        bti,
    }

    public enum MainMenuAttribute
    {
        DUMMY1 = 18,
    }

    /// <summary>
    /// The one own attribute of MainGameScreen (Hint), JournalPanel (Media) and HintPanel (gkv,
    /// ending at bti).
    /// </summary>
    public enum HintAttribute
    {
        Hint = 18,
        Media = 18,
        gkv = 18,
        bti,
    }

    public enum LevelAttribute
    {
        MaskConfig = 19,
    }

    public enum QuestScreenAttribute
    {
        DUMMY2 = 19,
    }

    public enum GameMenuAttribute
    {
        lxu = 16,
    }

    public enum ProfilesFormAttribute
    {
        lxx = 16,
    }

    public enum CutSceneAttribute
    {
        lqa = 18,
    }

    public enum OptionsAttribute
    {
        lqf = 16,
    }

    public enum JournalFormAttribute
    {
        lyq = 18,
    }
}
