/*
 * Declares ZoomValues with three values, NoZoom first as the default, then ZoomAll and
 * ZoomPlayers.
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
    public enum ZoomValues
    {
        NoZoom,
        ZoomAll,
        ZoomPlayers
    }
}
