/*
 * Declares WeaponType with eleven weapons, starting at Basic. BottleOfRum stores the BottleOfRum
 * value in its weapond field, and BouncingBomb stores MonkeyBomb.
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
    public enum WeaponType
    {
        Basic,
        HomingRocket,
        KillerPenguin,
        FloatingMine,
        AirStrike,
        BigBomb,
        Torpedo,
        BottleOfRum,
        MonkeyBomb,
        RapidFire,
        Rocket
    }
}
