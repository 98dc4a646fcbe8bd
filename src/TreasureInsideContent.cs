/*
 * Declares TreasureInsideContent with five values, Gold, Weapond, Health, AztecGold and Diamond,
 * numbered zero to four.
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
    public enum TreasureInsideContent
    {
        Gold, Weapond, Health, AztecGold, Diamond
    }
}
