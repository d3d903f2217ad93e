/*
 * Returns a player of the sound that is already among this panel's voices, if there is one, or
 * else plays the sound. A null or invalid sound returns null.
 */
using Assets;
namespace Targeting {
	public class SelectedTargetFallback : HintPanel {
		public SelectedTargetFallback() {
		}
		
		public override AudioPlayer Play(Sound sound)
		{
			if (sound == null || !sound.IsValid) {
                return null;
            }
            foreach (AudioPlayer current in sound) {
                if (this.voices.Contains(current)) {
                    return current;
                }
            }
            return base.Play(sound);
		}
	}
}
