namespace Forms
{
    /// <summary>
    /// What a SplashScreenForm reports to its Completed handler: the splash has finished, by a
    /// drag or by its scene's root object stopping.
    /// </summary>
    public enum SplashEvent
    {
        Finished,
    }

    public delegate void SplashEventHandler(SplashScreenForm form, SplashEvent kind);
}
