/*
 * Plays sound bank cues only when audio is enabled and the source lies within a range of a
 * listener center. All state is static, so the most recently constructed instance's bank and range
 * govern every call. Update moves the center and scale, and it must run before PlaySound for
 * distances to be measured from the current center.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace ZennoNor
{
    public class SoundSystem
    {
        static Vector3 centerPosition;
        static SoundBank ThisSoundBank;
        static float soundrange;
        static float scale;
        public static bool PlayAudio;
        public static void PlaySound(string soundname, Vector3 soundposition)
        {
            Vector3 dist=Vector3.Subtract( soundposition,centerPosition);
            // The cutoff radius is range times scale squared. For example, range 100 and scale 2
            // give 400. Within that radius the cue plays with no distance-based attenuation.
            if (PlayAudio&&dist.Length() < soundrange*scale*scale)
            {
                ThisSoundBank.PlayCue(soundname);
            }
        }
        public static void Update(Vector3 CenterPosition, float Scale)
        {
            centerPosition = CenterPosition;
            scale = Scale;
        }
        public SoundSystem(SoundBank soundbank, float range, bool Playaudio)
        {
            ThisSoundBank = soundbank;
            soundrange = range;
            PlayAudio = Playaudio;
            scale = 1f;
        }
    }
}
