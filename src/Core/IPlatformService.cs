using Components;

namespace Core
{
    /// <summary>
    /// The platform the application runs on; ApplicationManager holds it as its main module.
    /// </summary>
    public interface IPlatformService
    {
        /// <summary>
        /// Ends the application.
        /// </summary>
        void Quit();

        /// <summary>
        /// Gets the platform type.
        /// </summary>
        PlatformType GetPlatformType();

        /// <summary>
        /// Gets the system language's code, or an empty string.
        /// </summary>
        string GetLanguageCode();
    }
}
