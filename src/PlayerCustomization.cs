using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
using System.Xml.Serialization;

namespace ZennoNor
{
    /// <summary>
    /// Settings chosen for one ship's player before a match. This is a value type, so copies do not
    /// share changes.
    /// </summary>
    public struct PlayerCustomization
    {
        /// <summary>
        /// If controlled by a player. Else its a computer.
        /// </summary>
        public PlayerIndex? player;

        /// <summary>
        /// Color of the flag
        /// </summary>
        public Color primaryColor;

        /// <summary>
        /// Color if the Sail
        /// </summary>
        public Color secondaryColor;

        /// <summary>
        /// Number of flag. Just indexing the constant array.
        /// </summary>
        public int flagModelNumber;

        /// <summary>
        /// Number if sail. Just indexing the constant array.
        /// </summary>
        public int sailModelNumber;

        /// <summary>
        /// Chose the layout that the player wants for the gamepad.
        /// </summary>
        public ControllerStyle controllerLayout;

        public PlayerCustomization(PlayerIndex? Player, Color PrimaryColor, Color SecondaryColor, int FlagModelNumber, int SailModelNumber, ControllerStyle ControllerLayout)
        {
            player = Player;
            primaryColor = PrimaryColor;
            secondaryColor = SecondaryColor;
            flagModelNumber = FlagModelNumber;
            sailModelNumber = SailModelNumber;
            controllerLayout = ControllerLayout;
        }      

    }
}
