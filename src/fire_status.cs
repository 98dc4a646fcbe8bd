/*
 * Declares fire_status with four values, idle, loading, fire and fired, numbered zero to three in
 * that order.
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
    public enum fire_status
    {
        idle,
        loading,
        fire,
        fired
    }

}
