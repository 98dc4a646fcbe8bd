/*
 * Declares ControllerStyle with four values, Retro, Arcade, Modern and FPS, numbered zero to three
 * in that order.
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
    public enum ControllerStyle
    {
        Retro,
        Arcade,
        Modern
        , FPS
    }
}
