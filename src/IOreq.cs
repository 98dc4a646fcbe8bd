/*
 * Declares IOreq with four values; no_request comes first, so it is the default zero value,
 * followed by the save, load and load-save requests.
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
    public enum IOreq
    {
        no_request,
        save_request,
        load_request,
        load_save_request
    }


}
