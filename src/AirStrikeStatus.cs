/*
 * Declares AirStrikeStatus with two states, launch and strike, whose underlying values are zero
 * and one.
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
    public enum AirStrikeStatus
    {
        launch,
        strike
    }
}
