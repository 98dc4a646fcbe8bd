/*
 * Polls four gamepads and the keyboard once per frame into static fields and answers "just
 * pressed" questions from them. update moves each current snapshot into its *_old field before
 * reading new ones, so button and key queries compare two consecutive polls. Analog triggers and
 * the four directions of each thumbstick drive a small per-direction TriggerState machine: a value
 * past the outer threshold arms the state as Active, and it can only arm again after the value
 * returns near rest. The trigger and thumb queries return true for Active and set it to One, so
 * each press is reported once, to whichever caller asks first. All state is static and shared by
 * every caller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ZennoNor
{
    /// <summary>
    /// Holds no instance state; every member is static, so the whole game reads one shared input
    /// snapshot and one shared set of consumed-press flags.
    /// </summary>
    public class InputInterface
    {
        #region TriggerStorage
        //Storage for trigger
        private const float TriggerThresholdLow = 0.1f;
        private const float TriggerThresholdHigh = 0.6f;

        /// <summary>
        /// Four independent press states for one stick, one per half-axis, so a push right and a
        /// later push left are tracked separately; ThumbStickUpdate writes them and the
        /// INX360*Thumb* queries consume them.
        /// </summary>
        public struct ThumbTrigger
        {
            /// <summary>
            /// Positive X half-axis: armed above 0.5, reset below 0.2.
            /// </summary>
            public TriggerState TXPos;
            /// <summary>
            /// Negative X half-axis: armed below -0.5, reset above -0.2.
            /// </summary>
            public TriggerState TXNeg;
            /// <summary>
            /// Positive Y half-axis: armed above 0.5, reset below 0.2.
            /// </summary>
            public TriggerState TYPos;
            /// <summary>
            /// Negative Y half-axis: armed below -0.5, reset above -0.2.
            /// </summary>
            public TriggerState TYNeg;
        }

        /// <summary>
        /// Forrige GamePadState for hver spiller
        /// </summary>
        public static GamePadState PlayerOne_old,PlayerTwo_old, PlayerThree_old, PlayerFour_old;

        /// <summary>
        /// Keyboard snapshot from the previous update call; InPC compares against it to find keys
        /// that went down between the two polls.
        /// </summary>
        public static KeyboardState KeyboardState_old;

        /// <summary>
        /// Nuværende GamePadState for hver spiller
        /// </summary>
        public static GamePadState PlayerOneState, PlayerTwoState, PlayerThreeState, PlayerFourState;
        /// <summary>
        /// Keyboard snapshot from the latest update; it is read after all gamepad work in update.
        /// </summary>
        public static KeyboardState KeyboardState;

        /// <summary>
        /// True when the last update found that the player's device reports GamePadType.GamePad;
        /// INX360(P,B) requires it, but the trigger and thumb queries do not read it.
        /// </summary>
        public static bool PlayerOne_GamePad, PlayerTwo_GamePad, PlayerThree_GamePad, PlayerFour_GamePad;

        /// <summary>
        /// Per-player trigger press states, written by TriggerUpdate and consumed by
        /// INX360LeftTrigger and INX360RightTrigger; they persist across frames, which is what lets
        /// a press be reported only once.
        /// </summary>
        public static TriggerState PlayerOneLeftTrigger;
        public static TriggerState PlayerOneRightTrigger;

        public static TriggerState PlayerTwoLeftTrigger;
        public static TriggerState PlayerTwoRightTrigger;

        public static TriggerState PlayerThreeLeftTrigger;
        public static TriggerState PlayerThreeRightTrigger;

        public static TriggerState PlayerFourLeftTrigger;
        public static TriggerState PlayerFourRightTrigger;

        /// <summary>
        /// Per-player, per-stick half-axis press states, advanced by ThumbStickUpdate and consumed
        /// by the INX360*Thumb* queries.
        /// </summary>
        public static ThumbTrigger PlayerOneLeftThumb;
        public static ThumbTrigger PlayerOneRightThumb;

        public static ThumbTrigger PlayerTwoLeftThumb;
        public static ThumbTrigger PlayerTwoRightThumb;

        public static ThumbTrigger PlayerThreeLeftThumb;
        public static ThumbTrigger PlayerThreeRightThumb;

        public static ThumbTrigger PlayerFourLeftThumb;
        public static ThumbTrigger PlayerFourRightThumb;

        /// <summary>
        /// Advances two trigger state machines from one polled GamePadState; they are passed by
        /// ref, so the caller's static fields change in place. A trigger below TriggerThresholdLow
        /// (0.1) resets to Zero; above 0.5 it becomes Active, but only from Zero, so a held trigger
        /// or one already consumed to One isn't re-armed. Between 0.1 and 0.5 nothing changes,
        /// which gives hysteresis: going from 0.0 to 0.7 arms Active, dropping to 0.3 keeps the
        /// state, dropping to 0.05 resets it to Zero, and only then can a pull to 0.7 arm it again.
        /// </summary>
        public static void TriggerUpdate(GamePadState PS,ref TriggerState TSleft,ref TriggerState TSright)
        {
            //Left
            if (PS.Triggers.Left < TriggerThresholdLow)
            {
                // The reset is tested first, so a state consumed to One is freed as soon as the
                // trigger is released.
                TSleft = TriggerState.Zero;
            }

            // Requiring Zero stops an Active or One state from being rewritten while the trigger
            // stays past 0.5; an unread Active waits until it is queried or the trigger is
            // released.
            if (PS.Triggers.Left > 0.5f && TSleft == TriggerState.Zero)
            {
                TSleft = TriggerState.Active;
            }

            //Right
            if (PS.Triggers.Right < TriggerThresholdLow)
            {
                TSright = TriggerState.Zero;
            }
            // The same rule applies to the right trigger, whose state is kept independent of the
            // left one.
            if (PS.Triggers.Right > 0.5f && TSright == TriggerState.Zero)
            {
                TSright = TriggerState.Active;
            }
        }

        /// <summary>
        /// Runs the same arm-and-reset machine as TriggerUpdate on all eight half-axes of two
        /// sticks, with a reset band of 0.2 and an arming threshold of 0.5 on each side of zero.
        /// Each direction is tested on its own: with X = 0.6, TXPos can arm while TXNeg is reset,
        /// because 0.6 &gt; -0.2. A flick from 0.6 to -0.6 between two polls therefore resets TXPos
        /// and arms TXNeg in the same call.
        /// </summary>
        public static void ThumbStickUpdate(GamePadState PS, ref ThumbTrigger ThTL,ref ThumbTrigger ThTR)
        {
            // Anything below 0.2, including every negative value, releases the positive X
            // direction.
            if (PS.ThumbSticks.Left.X < 0.2f)
            {
                ThTL.TXPos = TriggerState.Zero;
            }
            if (PS.ThumbSticks.Left.X > 0.5f && ThTL.TXPos == TriggerState.Zero)
            {
                ThTL.TXPos = TriggerState.Active;
            }


            // The negative side mirrors the test with flipped signs: any X above -0.2 releases it,
            // and any X below -0.5 arms it.
            if (PS.ThumbSticks.Left.X > -0.2f)
            {
                ThTL.TXNeg = TriggerState.Zero;
            }
            if (PS.ThumbSticks.Left.X < -0.5f && ThTL.TXNeg == TriggerState.Zero)
            {
                ThTL.TXNeg = TriggerState.Active;
            }





            // Y uses the same bands as X, so a diagonal push can arm an X and a Y direction in one
            // call; for example, (0.6, 0.6) arms TXPos and TYPos together.
            if (PS.ThumbSticks.Left.Y < 0.2f)
            {
                ThTL.TYPos = TriggerState.Zero;
            }
            if (PS.ThumbSticks.Left.Y > 0.5f && ThTL.TYPos == TriggerState.Zero)
            {
                ThTL.TYPos = TriggerState.Active;
            }

            if (PS.ThumbSticks.Left.Y > -0.2f)
            {
                ThTL.TYNeg = TriggerState.Zero;
            }
            if (PS.ThumbSticks.Left.Y < -0.5f && ThTL.TYNeg == TriggerState.Zero)
            {
                ThTL.TYNeg = TriggerState.Active;
            }

            //Right thumb

            if (PS.ThumbSticks.Right.X < 0.2f)
            {
                ThTR.TXPos = TriggerState.Zero;
            }
            // The right stick repeats the left-stick bands, but its states live in a separate
            // ThumbTrigger, so the two sticks never share a press.
            if (PS.ThumbSticks.Right.X > 0.5f && ThTR.TXPos == TriggerState.Zero)
            {
                ThTR.TXPos = TriggerState.Active;
            }

            if (PS.ThumbSticks.Right.X > -0.2f)
            {
                ThTR.TXNeg = TriggerState.Zero;
            }
            if (PS.ThumbSticks.Right.X < -0.5f && ThTR.TXNeg == TriggerState.Zero)
            {
                ThTR.TXNeg = TriggerState.Active;
            }


            if (PS.ThumbSticks.Right.Y < 0.2f)
            {
                ThTR.TYPos = TriggerState.Zero;
            }
            if (PS.ThumbSticks.Right.Y > 0.5f && ThTR.TYPos == TriggerState.Zero)
            {
                ThTR.TYPos = TriggerState.Active;
            }

            if (PS.ThumbSticks.Right.Y > -0.2f)
            {
                ThTR.TYNeg = TriggerState.Zero;
            }
            if (PS.ThumbSticks.Right.Y < -0.5f && ThTR.TYNeg == TriggerState.Zero)
            {
                ThTR.TYNeg = TriggerState.Active;
            }
        }

        /// <summary>
        /// Must run once per frame before any query. It moves the current snapshots into the *_old
        /// fields, polls all four pads and their capabilities, advances the trigger and thumbstick
        /// machines from the fresh pad states, and polls the keyboard last. If it is called twice
        /// with no input change in between, old equals current and the press edges for INX360(P,B)
        /// and InPC are lost; if it is called less often, several frames of input collapse into one
        /// edge.
        /// </summary>
        public static void update()
        {
            //Opdaterer alle trigger 
            PlayerOne_old = PlayerOneState;
            // These copies must come before the GetState calls below; in the reverse order, old
            // and current would hold the same poll and no button press would ever be seen.
            PlayerTwo_old = PlayerTwoState;
            PlayerThree_old = PlayerThreeState;
            PlayerFour_old = PlayerFourState;

            KeyboardState_old = KeyboardState;

            PlayerOneState = GamePad.GetState(PlayerIndex.One);
            PlayerTwoState = GamePad.GetState(PlayerIndex.Two);
            PlayerThreeState = GamePad.GetState(PlayerIndex.Three);
            PlayerFourState = GamePad.GetState(PlayerIndex.Four);

            // Capabilities are re-read on every update, so each flag follows whatever device is
            // currently reported on that index.
            PlayerOne_GamePad = GamePad.GetCapabilities(PlayerIndex.One).GamePadType == GamePadType.GamePad;
            PlayerTwo_GamePad = GamePad.GetCapabilities(PlayerIndex.Two).GamePadType == GamePadType.GamePad;
            PlayerThree_GamePad = GamePad.GetCapabilities(PlayerIndex.Three).GamePadType == GamePadType.GamePad;
            PlayerFour_GamePad = GamePad.GetCapabilities(PlayerIndex.Four).GamePadType == GamePadType.GamePad;

            // The trigger and thumb machines read the freshly polled states. They carry their own
            // state over from earlier frames instead of comparing against the *_old snapshots.
            TriggerUpdate(PlayerOneState, ref PlayerOneLeftTrigger, ref PlayerOneRightTrigger);
            TriggerUpdate(PlayerTwoState, ref PlayerTwoLeftTrigger, ref PlayerTwoRightTrigger);
            TriggerUpdate(PlayerThreeState , ref PlayerThreeLeftTrigger, ref PlayerThreeRightTrigger);
            TriggerUpdate(PlayerFourState, ref PlayerFourLeftTrigger, ref PlayerFourRightTrigger);

            ThumbStickUpdate(PlayerOneState,ref PlayerOneLeftThumb,ref PlayerOneRightThumb);
            ThumbStickUpdate(PlayerTwoState, ref PlayerTwoLeftThumb, ref PlayerTwoRightThumb);
            ThumbStickUpdate(PlayerThreeState, ref PlayerThreeLeftThumb, ref PlayerThreeRightThumb);
            ThumbStickUpdate(PlayerFourState, ref PlayerFourLeftThumb, ref PlayerFourRightThumb);

            // The keyboard is polled last, after KeyboardState_old took the previous value at the
            // top of this method.
            KeyboardState = Keyboard.GetState();
        }

        /// <summary>
        /// Returns true only on the update where button B went from up to down for player P, and
        /// only if that player's device type is GamePad. It has no side effects, so several callers
        /// in the same frame all see the same press. A held button returns true once, because the
        /// next update copies the down state into the *_old field.
        /// </summary>
        public static bool INX360(PlayerIndex P, Buttons B)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneState.IsButtonDown(B) && !PlayerOne_old.IsButtonDown(B) && PlayerOne_GamePad)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoState.IsButtonDown(B) && !PlayerTwo_old.IsButtonDown(B) && PlayerTwo_GamePad)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeState.IsButtonDown(B) && !PlayerThree_old.IsButtonDown(B) && PlayerThree_GamePad)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourState.IsButtonDown(B) && !PlayerFour_old.IsButtonDown(B) && PlayerFour_GamePad)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
                    // Reached only for a PlayerIndex value outside One to Four, such as a cast
                    // integer; such an index never reports a press.
                    return false;
        }

        /// <summary>
        /// Returns true once per trigger press for player P. If the state is Active, it is changed
        /// to One, so later calls return false until TriggerUpdate sees the trigger drop below 0.1
        /// and then rise above 0.5 again. Because the call consumes the press, only the first
        /// caller gets true for each press, and a second system reading the same trigger must share
        /// that result. Unlike INX360(P,B), it ignores the PlayerX_GamePad flags.
        /// </summary>
        public static bool INX360LeftTrigger(PlayerIndex P)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneLeftTrigger == TriggerState.Active)
                        {
                            // One marks the press as armed and already reported; TriggerUpdate
                            // leaves it alone until a release resets it to Zero.
                            PlayerOneLeftTrigger = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoLeftTrigger == TriggerState.Active)
                        {
                            PlayerTwoLeftTrigger = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeLeftTrigger == TriggerState.Active)
                        {
                            PlayerThreeLeftTrigger = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourLeftTrigger == TriggerState.Active)
                        {
                            PlayerFourLeftTrigger = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            // Unknown PlayerIndex values fall through to false without touching any state.
            return false;
        }

        /// <summary>
        /// Right-trigger twin of INX360LeftTrigger: it consumes Active into One for player P and
        /// returns true only on that transition.
        /// </summary>
        public static bool INX360RightTrigger(PlayerIndex P)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneRightTrigger == TriggerState.Active)
                        {
                            PlayerOneRightTrigger = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoRightTrigger == TriggerState.Active)
                        {
                            PlayerTwoRightTrigger = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeRightTrigger == TriggerState.Active)
                        {
                            PlayerThreeRightTrigger = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourRightTrigger == TriggerState.Active)
                        {
                            PlayerFourRightTrigger = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }

        /// <summary>
        /// Any-player left-trigger check. The || short-circuits, so each call consumes at most one
        /// player's press. If players One and Two both pull in the same frame, the first call
        /// returns true and consumes One's press, and a second call in that frame returns true
        /// again for Two.
        /// </summary>
        public static bool INX360LeftTrigger()
        {
            return INX360LeftTrigger(PlayerIndex.One) || INX360LeftTrigger(PlayerIndex.Two) || INX360LeftTrigger(PlayerIndex.Three) || INX360LeftTrigger(PlayerIndex.Four);
        }

        /// <summary>
        /// The same short-circuit rule as the left-trigger overload applies: a later player in the
        /// chain is only checked, and consumed, when every earlier one had nothing Active.
        /// </summary>
        public static bool INX360RightTrigger()
        {
            return INX360RightTrigger(PlayerIndex.One)||INX360RightTrigger(PlayerIndex.Two)||INX360RightTrigger(PlayerIndex.Three)||INX360RightTrigger(PlayerIndex.Four);
        }

        /// <summary>
        /// Consumes player P's left-stick push in positive X (above 0.5 from rest) once by turning
        /// Active into One; it then returns false until the stick comes back below 0.2 and is
        /// pushed out again. Calling it every frame while the stick is held gives one true, not a
        /// stream.
        /// </summary>
        public static bool INX360LeftThumbXPos(PlayerIndex P)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneLeftThumb.TXPos == TriggerState.Active)
                        {
                            PlayerOneLeftThumb.TXPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoLeftThumb.TXPos == TriggerState.Active)
                        {
                            PlayerTwoLeftThumb.TXPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeLeftThumb.TXPos == TriggerState.Active)
                        {
                            PlayerThreeLeftThumb.TXPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourLeftThumb.TXPos == TriggerState.Active)
                        {
                            PlayerFourLeftThumb.TXPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }

        /// <summary>
        /// Left-stick X below -0.5, consumed the same way. Its state is separate from TXPos, so a
        /// push in positive X followed by one in negative X yields one true from each method.
        /// </summary>
        public static bool INX360LeftThumbXNeg(PlayerIndex P)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneLeftThumb.TXNeg == TriggerState.Active)
                        {
                            PlayerOneLeftThumb.TXNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoLeftThumb.TXNeg == TriggerState.Active)
                        {
                            PlayerTwoLeftThumb.TXNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeLeftThumb.TXNeg == TriggerState.Active)
                        {
                            PlayerThreeLeftThumb.TXNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourLeftThumb.TXNeg == TriggerState.Active)
                        {
                            PlayerFourLeftThumb.TXNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }

        /// <summary>
        /// Left-stick Y above 0.5, consumed once per push and released when Y falls below 0.2.
        /// </summary>
        public static bool INX360LeftThumbYPos(PlayerIndex P)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneLeftThumb.TYPos == TriggerState.Active)
                        {
                            PlayerOneLeftThumb.TYPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoLeftThumb.TYPos == TriggerState.Active)
                        {
                            PlayerTwoLeftThumb.TYPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeLeftThumb.TYPos == TriggerState.Active)
                        {
                            PlayerThreeLeftThumb.TYPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourLeftThumb.TYPos == TriggerState.Active)
                        {
                            PlayerFourLeftThumb.TYPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }

        /// <summary>
        /// Left-stick Y below -0.5, consumed once per push and released when Y rises above -0.2.
        /// </summary>
        public static bool INX360LeftThumbYNeg(PlayerIndex P)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneLeftThumb.TYNeg == TriggerState.Active)
                        {
                            PlayerOneLeftThumb.TYNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoLeftThumb.TYNeg == TriggerState.Active)
                        {
                            PlayerTwoLeftThumb.TYNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeLeftThumb.TYNeg == TriggerState.Active)
                        {
                            PlayerThreeLeftThumb.TYNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourLeftThumb.TYNeg == TriggerState.Active)
                        {
                            PlayerFourLeftThumb.TYNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }






        /// <summary>
        /// The right-stick queries follow the same consume-on-read rule as the left-stick ones but
        /// read PlayerXRightThumb; this one checks X above 0.5.
        /// </summary>
        public static bool INX360RightThumbXPos(PlayerIndex P)
        {
            switch (P)
            {
                case PlayerIndex.One:
                    {
                        if (PlayerOneRightThumb.TXPos == TriggerState.Active)
                        {
                            PlayerOneRightThumb.TXPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoRightThumb.TXPos == TriggerState.Active)
                        {
                            PlayerTwoRightThumb.TXPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeRightThumb.TXPos == TriggerState.Active)
                        {
                            PlayerThreeRightThumb.TXPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourRightThumb.TXPos == TriggerState.Active)
                        {
                            PlayerFourRightThumb.TXPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }

        /// <summary>
        /// Right-stick X below -0.5. The right-stick queries never touch left-stick state, so both
        /// sticks can report in the same frame.
        /// </summary>
        public static bool INX360RightThumbXNeg(PlayerIndex P)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneRightThumb.TXNeg == TriggerState.Active)
                        {
                            PlayerOneRightThumb.TXNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoRightThumb.TXNeg == TriggerState.Active)
                        {
                            PlayerTwoRightThumb.TXNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeRightThumb.TXNeg == TriggerState.Active)
                        {
                            PlayerThreeRightThumb.TXNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourRightThumb.TXNeg == TriggerState.Active)
                        {
                            PlayerFourRightThumb.TXNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }

        /// <summary>
        /// Right-stick Y above 0.5, released when Y falls below 0.2.
        /// </summary>
        public static bool INX360RightThumbYPos(PlayerIndex P)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneRightThumb.TYPos == TriggerState.Active)
                        {
                            PlayerOneRightThumb.TYPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoRightThumb.TYPos == TriggerState.Active)
                        {
                            PlayerTwoRightThumb.TYPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeRightThumb.TYPos == TriggerState.Active)
                        {
                            PlayerThreeRightThumb.TYPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourRightThumb.TYPos == TriggerState.Active)
                        {
                            PlayerFourRightThumb.TYPos = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }

        /// <summary>
        /// Right-stick Y below -0.5, released when Y rises above -0.2.
        /// </summary>
        public static bool INX360RightThumbYNeg(PlayerIndex P)
        {
            switch (P)
            {

                case PlayerIndex.One:
                    {
                        if (PlayerOneRightThumb.TYNeg == TriggerState.Active)
                        {
                            PlayerOneRightThumb.TYNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Two:
                    {

                        if (PlayerTwoRightThumb.TYNeg == TriggerState.Active)
                        {
                            PlayerTwoRightThumb.TYNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Three:
                    {

                        if (PlayerThreeRightThumb.TYNeg == TriggerState.Active)
                        {
                            PlayerThreeRightThumb.TYNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case PlayerIndex.Four:
                    {

                        if (PlayerFourRightThumb.TYNeg == TriggerState.Active)
                        {
                            PlayerFourRightThumb.TYNeg = TriggerState.One;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }
            return false;
        }

        /// <summary>
        /// Any-player left-stick check for positive X. Like the trigger overloads, it
        /// short-circuits and so consumes at most one player's push per call, leaving any later
        /// player's Active for the next call.
        /// </summary>
        public static bool INX360LeftThumbXPos()
        {
            return INX360LeftThumbXPos(PlayerIndex.One) || INX360LeftThumbXPos(PlayerIndex.Two) || INX360LeftThumbXPos(PlayerIndex.Three) || INX360LeftThumbXPos(PlayerIndex.Four);
        }

        /// <summary>
        /// Same short-circuit and one-consumption-per-call rule, for left-stick negative X.
        /// </summary>
        public static bool INX360LeftThumbXNeg()
        {
            return INX360LeftThumbXNeg(PlayerIndex.One) || INX360LeftThumbXNeg(PlayerIndex.Two) || INX360LeftThumbXNeg(PlayerIndex.Three) || INX360LeftThumbXNeg(PlayerIndex.Four);
        }

        /// <summary>
        /// Same rule for left-stick positive Y.
        /// </summary>
        public static bool INX360LeftThumbYPos()
        {
            return INX360LeftThumbYPos(PlayerIndex.One) || INX360LeftThumbYPos(PlayerIndex.Two) || INX360LeftThumbYPos(PlayerIndex.Three) || INX360LeftThumbYPos(PlayerIndex.Four);
        }

        /// <summary>
        /// Same rule for left-stick negative Y.
        /// </summary>
        public static bool INX360LeftThumbYNeg()
        {
            return INX360LeftThumbYNeg(PlayerIndex.One) || INX360LeftThumbYNeg(PlayerIndex.Two) || INX360LeftThumbYNeg(PlayerIndex.Three) || INX360LeftThumbYNeg(PlayerIndex.Four);
        }





        /// <summary>
        /// The any-player right-stick checks mirror the left-stick ones and consume the first
        /// Active player's state in the order One, Two, Three, Four.
        /// </summary>
        public static bool INX360RightThumbXPos()
        {
            return INX360RightThumbXPos(PlayerIndex.One) || INX360RightThumbXPos(PlayerIndex.Two) || INX360RightThumbXPos(PlayerIndex.Three) || INX360RightThumbXPos(PlayerIndex.Four);
        }

        public static bool INX360RightThumbXNeg()
        {
            return INX360RightThumbXNeg(PlayerIndex.One) || INX360RightThumbXNeg(PlayerIndex.Two) || INX360RightThumbXNeg(PlayerIndex.Three) || INX360RightThumbXNeg(PlayerIndex.Four);
        }

        public static bool INX360RightThumbYPos()
        {
            return INX360RightThumbYPos(PlayerIndex.One) || INX360RightThumbYPos(PlayerIndex.Two) || INX360RightThumbYPos(PlayerIndex.Three) || INX360RightThumbYPos(PlayerIndex.Four);
        }

        public static bool INX360RightThumbYNeg()
        {
            return INX360RightThumbYNeg(PlayerIndex.One) || INX360RightThumbYNeg(PlayerIndex.Two) || INX360RightThumbYNeg(PlayerIndex.Three) || INX360RightThumbYNeg(PlayerIndex.Four);
        }

        /// <summary>
        /// Any-player button edge check. The short-circuit has no side effect here, because
        /// INX360(P,B) consumes nothing; it only stops at the first player whose button went down
        /// this frame.
        /// </summary>
        public static bool INX360(Buttons B)
        {
                return INX360(PlayerIndex.One,B) || INX360(PlayerIndex.Two,B) || INX360(PlayerIndex.Three,B) || INX360(PlayerIndex.Four,B);
        }

        /// <summary>
        /// True only on the first update after key K went down, because KeyboardState_old still
        /// held it up; holding the key returns false from the next update on. It has no side
        /// effects, so any number of callers can read the same press.
        /// </summary>
        public static bool InPC(Keys K)
        {
            return (KeyboardState.IsKeyDown(K) && !KeyboardState_old.IsKeyDown(K));
        }

        #endregion


    }
}
