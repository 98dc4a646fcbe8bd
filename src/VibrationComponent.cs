/*
 * Holds one timed rumble request for a single gamepad. Init sets a start time, an end time and a
 * strength clamped to 0..1. Vibration reports that strength only strictly inside the window, and
 * Done tells the owner when to hand the instance back through Free.
 */
using Microsoft.Xna.Framework;

namespace ZennoNor
{
    public class VibrationComponent
    {
        public static MemoryManager<VibrationComponent> MEM;

        public PlayerIndex AffectedPlayer;
        private float Tstart;
        private float Tend;
        private float Value;
        public VibrationType vibrationType;

        public void Free()
        {
            MEM.FREE(this);
        }

        public VibrationComponent()
        {
            AffectedPlayer = PlayerIndex.One;
            Tstart = -1;
            Tend = -1;                        
            Value = MathHelper.Clamp(0f, 0f, 1f);
            vibrationType = VibrationType.Continous;
        }

        public void Init(PlayerIndex player, float Time, float Duration, float value, VibrationType vib)
        {
            AffectedPlayer = player;
            Tstart = Time;
            Tend = Time + Duration;
            Value = MathHelper.Clamp(value, 0f, 1f);
            vibrationType = vib;
        }

        public bool Done(float time)
        {
            if (time > Tend)
                return true;
            return false;
        }

        /// <summary>
        /// At exactly Tstart or Tend this yields 0; e.g. Init at 100 for 200 gives the value only
        /// for times between 100 and 300 exclusive, and Done turns true after 300.
        /// </summary>
        public float Vibration(float time)
        {
            if (time > Tstart && time < Tend)
                return Value;
            return 0f;
        }

        public void Update(float time)
        {

        }
    }
}
