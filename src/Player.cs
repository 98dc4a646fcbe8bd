/*
 * Builds a player record. When a controller index is given, a name and ship are set only if a
 * standard gamepad is connected there, and the name is that index's signed-in gamertag or else the
 * default. Without an index, the default name and the ship are used directly. Bot is stored either
 * way.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace ZennoNor
{
    public class Player
    {
        public string name;
        public bool signedin;
        public bool bot;
        public SignedInGamer GamePlayer;

        public Ship myShip;

        public Player(PlayerIndex? PI,string DefaultName,Ship TheShip,bool Bot)
        {
            bot = Bot;
            // If the pad is missing or is not a standard gamepad type, name and myShip stay null
            // and signedin stays false.
            if (PI != null)
            {
                name = null;
                signedin = false;
                if (GamePad.GetState(PI.Value).IsConnected)
                {
                    if (GamePad.GetCapabilities(PI.Value).GamePadType == GamePadType.GamePad)
                    {
                        foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                        {
                            // Every gamer on this index is checked, so the last match wins.
                            if (gamer.PlayerIndex == PI)
                            {
                                GamePlayer = gamer;
                                name = gamer.Gamertag;
                                signedin = true;
                            }
                        }
                        if (name == null)
                        {
                            name = DefaultName;
                        }
                        myShip = TheShip;
                    }
                }
            }
            else
            {
                name = DefaultName;
                myShip = TheShip;
            }
        }
    }
}
