/*
 * Declares Trigger with three values, Zero, Event and One, numbered zero to two.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZennoNor
{
    public enum Trigger
    {
        Zero,Event,One
    }
}
