using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace ZennoNor.Tests
{
    /// <summary>
    /// An Xbox-style pad made with SDL's virtual joystick, which MonoGame reads as a real pad, so
    /// the game's own input code runs unchanged. Attach after the Game is constructed (SDL is then
    /// initialised); each pad takes the next PlayerIndex.
    /// </summary>
    public class VirtualPad
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte down);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        static readonly Dictionary<Buttons, int> ButtonIndex = new Dictionary<Buttons, int>
        {
            { Buttons.A, 0 }, { Buttons.B, 1 }, { Buttons.X, 2 }, { Buttons.Y, 3 }, { Buttons.Back, 4 },
            { Buttons.Start, 6 }, { Buttons.LeftShoulder, 9 }, { Buttons.RightShoulder, 10 },
            { Buttons.DPadUp, 11 }, { Buttons.DPadDown, 12 }, { Buttons.DPadLeft, 13 }, { Buttons.DPadRight, 14 },
        };

        public enum Axis { LeftX = 0, LeftY = 1, RightX = 2, RightY = 3, LeftTrigger = 4, RightTrigger = 5 }

        readonly IntPtr joystick;

        public VirtualPad()
        {
            int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            if (index < 0) throw new InvalidOperationException("SDL could not attach a virtual pad");
            joystick = SDL_JoystickOpen(index);
        }

        public void Set(Buttons button, bool down)
        {
            SDL_JoystickSetVirtualButton(joystick, ButtonIndex[button], (byte)(down ? 1 : 0));
        }

        /// <summary>value from -1 to 1 (sticks, up is positive) or 0 to 1 (triggers).</summary>
        public void Set(Axis axis, float value)
        {
            if (axis == Axis.LeftY || axis == Axis.RightY) value = -value;
            if (axis >= Axis.LeftTrigger) value = value * 2 - 1;
            SDL_JoystickSetVirtualAxis(joystick, (int)axis, (short)Math.Clamp(value * 32767, -32768, 32767));
        }
    }

    /// <summary>
    /// A scenario as a list of steps run one after another, frame by frame: a step returns true
    /// when it is done. Press holds a button for a few frames and lets go.
    /// </summary>
    public class Script
    {
        readonly List<Func<GameDriver, bool>> steps = new List<Func<GameDriver, bool>>();
        int index, waited;

        public Script Then(Func<GameDriver, bool> step) { steps.Add(step); return this; }
        public Script Do(Action<GameDriver> action) { return Then(d => { action(d); return true; }); }
        public Script Until(Func<GameDriver, bool> condition) { return Then(condition); }
        public Script Wait(int frames) { return Then(d => ++waited >= frames && (waited = 0) == 0); }

        public Script Press(VirtualPad pad, Buttons button)
        {
            return Do(d => pad.Set(button, true)).Wait(3).Do(d => pad.Set(button, false)).Wait(3);
        }

        Action<GameDriver> always = d => { };

        /// <summary>
        /// Runs the action after every update of the game from now on (a slow frame may run several
        /// updates between two steps): for keeping things in place, and for seeing what lives
        /// only a few updates.
        /// </summary>
        public Script Always(Action<GameDriver> action) { return Do(d => always += action); }

        public void Updated(GameDriver driver) { always(driver); }

        public bool Step(GameDriver driver)
        {
            while (index < steps.Count && steps[index](driver)) index++;
            return index == steps.Count;
        }

        public int Done { get { return index; } }
    }
}
