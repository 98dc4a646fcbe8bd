/*
 * Turns game events into gamepad rumble for up to four players. Each Add method takes a
 * VibrationComponent from the shared MemoryManager, initialises it with a fixed duration and
 * strength, and appends it to one list. Update, given the current time, sums the strengths of live
 * components per player, frees expired ones, caps the sums and writes them to each connected pad.
 * Clear empties the list and stops all four pads. The constructor must run before any component is
 * requested, since it assigns VibrationComponent.MEM.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ZennoNor
{
    public class VibrationManager
    {
        private List<VibrationComponent> Vibrations;

        private PrintText ptxt;

        public VibrationManager(PrintText Ptxt)
        {
            // MEM is static and shared by every component, so constructing another manager
            // replaces it for all of them.
            VibrationComponent.MEM = new MemoryManager<VibrationComponent>(1000);
            Vibrations = new List<VibrationComponent>();
        }

        /// <summary>
        /// Null players get no rumble. A continuous rumble is added only if the player has no
        /// unfinished Continous component of any kind, so a landscape hit during an earlier level
        /// or ship collision rumble is dropped rather than stacked.
        /// </summary>
        public void AddLandscapeCollision(PlayerIndex? player, float time)
        {
            if (player == null)
                return;

            bool playerAlreadyVibrating = false;
            foreach (VibrationComponent vcomp in Vibrations)
            {
                if (!vcomp.Done(time) && vcomp.vibrationType == VibrationType.Continous)
                {
                    if (vcomp.AffectedPlayer == player && player != null)
                    {
                        playerAlreadyVibrating = true;
                    }
                }
            }

            if (!playerAlreadyVibrating)
            {
                VibrationComponent comp = VibrationComponent.MEM.NEW();
                // Strength 0.9 is above the 0.3 cap applied in Update, so on its own this rumbles
                // at 0.3.
                comp.Init(player.Value, time, 200, 0.9f, VibrationType.Continous);
                Vibrations.Add(comp);
            }
        }

        /// <summary>
        /// Same duplicate rule as AddLandscapeCollision, with a longer and weaker rumble;
        /// AddShipCollision uses identical values.
        /// </summary>
        public void AddLevelCollision(PlayerIndex? player, float time)
        {
            if (player == null)
                return;

            bool playerAlreadyVibrating = false;
            foreach (VibrationComponent vcomp in Vibrations)
            {
                if (!vcomp.Done(time) && vcomp.vibrationType == VibrationType.Continous)
                {
                    if (vcomp.AffectedPlayer == player && player != null)
                    {
                        playerAlreadyVibrating = true;
                    }
                }
            }

            if (!playerAlreadyVibrating)
            {
                VibrationComponent comp = VibrationComponent.MEM.NEW();
                comp.Init(player.Value, time, 300, 0.25f, VibrationType.Continous);
                Vibrations.Add(comp);
            }
        }

        public void AddShipCollision(PlayerIndex? player, float time)
        {
            if (player == null)
                return;

            bool playerAlreadyVibrating = false;
            foreach (VibrationComponent vcomp in Vibrations)
            {
                if (!vcomp.Done(time) && vcomp.vibrationType == VibrationType.Continous)
                {
                    if (vcomp.AffectedPlayer == player && player != null)
                    {
                        playerAlreadyVibrating = true;
                    }
                }
            }

            if (!playerAlreadyVibrating)
            {
                VibrationComponent comp = VibrationComponent.MEM.NEW();
                comp.Init(player.Value, time, 300, 0.25f, VibrationType.Continous);
                Vibrations.Add(comp);
            }
        }

        /// <summary>
        /// Trigger rumbles skip the duplicate check, so rapid shots stack components and their
        /// strengths add up in Update until the cap.
        /// </summary>
        public void AddCannonFire(PlayerIndex? player, float time)
        {
            if (player == null)
                return;

            VibrationComponent comp = VibrationComponent.MEM.NEW();
            comp.Init(player.Value, time, 200, 0.15f, VibrationType.Trigger);
            Vibrations.Add(comp);

        }

        public void AddCannonHit(PlayerIndex? player, float time)
        {
            if (player == null)
                return;

            VibrationComponent comp = VibrationComponent.MEM.NEW();
            comp.Init(player.Value, time, 300, 0.3f, VibrationType.Trigger);
            Vibrations.Add(comp);
        }

        public void AddShipSink(PlayerIndex? player, float time)
        {
            if (player == null)
                return;

            VibrationComponent comp = VibrationComponent.MEM.NEW();
            // Lasts ten times the cannon-fire duration at low strength; other rumbles for the same
            // player add on top of it.
            comp.Init(player.Value, time, 2000, 0.12f, VibrationType.Trigger);
            Vibrations.Add(comp);
        }

        /// <summary>
        /// Drops every component and zeroes all four pads whether connected or not; a later Update
        /// writes motors only for connected pads.
        /// </summary>
        public void Clear()
        {
            Vibrations = new List<VibrationComponent>();
            GamePad.SetVibration(PlayerIndex.One, 0, 0);
            GamePad.SetVibration(PlayerIndex.Two, 0, 0);
            GamePad.SetVibration(PlayerIndex.Three, 0, 0);
            GamePad.SetVibration(PlayerIndex.Four, 0, 0);
        }

        /// <summary>
        /// The bool flags choose which pads may rumble; a connected pad whose flag is false is set
        /// to zero, and a disconnected pad is not touched.
        /// </summary>
        public void Update(float time, bool PlayerOne, bool PlayerTwo, bool PlayerThree, bool PlayerFour)
        {
            float PlayerOneVibration = 0;
            float PlayerTwoVibration = 0;
            float PlayerThreeVibration = 0;
            float PlayerFourVibration = 0;

            // The index advances only when a component is kept, because RemoveAt shifts the next
            // element into slot i.
            for(int i=0;i<Vibrations.Count;)
            {
                VibrationComponent vib = Vibrations[i];
                // Components whose window has not opened yet are kept and add 0 until their start
                // time passes.
                if (!vib.Done(time))
                {
                    i++;
                    switch (vib.AffectedPlayer)
                    {
                        case PlayerIndex.One:
                            PlayerOneVibration += vib.Vibration(time);
                            break;
                        case PlayerIndex.Two:
                            PlayerTwoVibration += vib.Vibration(time);
                            break;
                        case PlayerIndex.Three:
                            PlayerThreeVibration += vib.Vibration(time);
                            break;
                        case PlayerIndex.Four:
                            PlayerFourVibration += vib.Vibration(time);
                            break;
                        default:
                            break;
                    }

                    vib.Update(time);
                }
                else
                {
                    // Free hands the expired component back to MEM before it leaves the list.
                    vib.Free();
                    Vibrations.RemoveAt(i);
                }
            }

            // Sums are capped to 0..0.3; e.g. cannon fire 0.15 plus cannon hit 0.3 gives 0.45,
            // which is sent as 0.3.
            PlayerOneVibration = MathHelper.Clamp(PlayerOneVibration, 0, 0.3f);
            PlayerTwoVibration = MathHelper.Clamp(PlayerTwoVibration, 0, 0.3f);
            PlayerThreeVibration = MathHelper.Clamp(PlayerThreeVibration, 0, 0.3f);
            PlayerFourVibration = MathHelper.Clamp(PlayerFourVibration, 0, 0.3f);

            GamePadState state = GamePad.GetState(PlayerIndex.One);
            if (state.IsConnected)
            {
                if (PlayerOne)
                {
                    // Both motors get the same value.
                    GamePad.SetVibration(PlayerIndex.One, PlayerOneVibration, PlayerOneVibration);
                }
                else
                {
                    GamePad.SetVibration(PlayerIndex.One, 0, 0);
                }
            }

            state = GamePad.GetState(PlayerIndex.Two);
            if (state.IsConnected)
            {
                if (PlayerTwo)
                {
                    GamePad.SetVibration(PlayerIndex.Two, PlayerTwoVibration, PlayerTwoVibration);
                }
                else
                {
                    GamePad.SetVibration(PlayerIndex.Two, 0, 0);
                }
            }

            state = GamePad.GetState(PlayerIndex.Three);
            if (state.IsConnected)
            {
                if (PlayerThree)
                {
                    GamePad.SetVibration(PlayerIndex.Three, PlayerThreeVibration, PlayerThreeVibration);
                }
                else
                {
                    GamePad.SetVibration(PlayerIndex.Three, 0, 0);
                }
            }

            state = GamePad.GetState(PlayerIndex.Four);
            if (state.IsConnected)
            {
                if (PlayerFour)
                {
                    GamePad.SetVibration(PlayerIndex.Four, PlayerFourVibration, PlayerFourVibration);
                    return;
                }
                GamePad.SetVibration(PlayerIndex.Four, 0, 0);
                return;
            }
        }

    }
}
