/*
 * Reuses a player of the sound that is already among this panel's voices instead of starting
 * another. A null or invalid sound yields null.
 */
using Assets;
namespace Targeting {
	public class SelectedTargetFilter : HintPanel {
		public SelectedTargetFilter() {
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
