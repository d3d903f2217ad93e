using Execution;

namespace Audio
{
    /// <summary>
    /// Script library of sound commands.
    /// </summary>
    public class AudioLibrary : FunctionLibrary
    {
        protected const string AudioKey = "Audio";

        public AudioLibrary() : base(AudioKey)
        {
            TryRegister(new PlaySoundFunction());
        }
    }
}
