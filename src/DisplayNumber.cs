/*
 * Caches the decimal text of every integer from -10000 to 89999 so that Get returns a number's
 * string without formatting it. For example, Get(-5) reads slot 9995, and values outside that
 * range give an empty string.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZennoNor
{
    public class DisplayNumber
    {
        static private string[] disp_number = new String[100000];

        public DisplayNumber()
        {
            for (int i = 0; i < disp_number.Length; i++)
            {
                disp_number[i] = string.Format("" + (i - 10000));
            }
        }

        public string Get(int index)
        {
            index += 10000;
            if (index >= disp_number.Length || index < 0)
                return "";
            return disp_number[index];
        }
    }
}
