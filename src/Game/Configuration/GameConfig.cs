/*
 * Configuration container with a shared Default instance, filled from or written to a location
 * through FormatRegistry; each method returns the success of that call.
 */
using Serialization2;

namespace Game.Configuration
{
    public class GameConfig : Attributes.ItemContainer
    {
        public const string ConfigName = "config";//TAG

        public static readonly GameConfig Default = new GameConfig();      

        public GameConfig() : base(ConfigName)
        {
        }

        public bool IsNameValid(string location)
        {
            bool validated = FormatRegistry.Load(location, this);
            return (validated);
        }
        public bool IsNameAvailable(string location)
        {
            bool inserted = FormatRegistry.Save(location, this);
            return (inserted);
        }
    }
}
