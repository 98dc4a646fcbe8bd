/*
 * Defines a value type for an axis-aligned rectangle on the X-Z plane, given by two corners in any
 * order. The constructor sorts X and Z so that MinLeft holds the smaller and MaxRight the larger
 * of each. Y is kept from whichever corner it came in on.
 */
using System;

using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZennoNor
{
public struct Frame
{
    public Vector3 MinLeft;
    public Vector3 MaxRight;
    
    public Frame(Vector3 First, Vector3 Second)
    {
        MinLeft = First;
        MaxRight = Second;

        // Example: corners (4,0,1) and (0,0,3) become MinLeft (0,0,1) and MaxRight (4,0,3).
        float minx = Math.Min(MinLeft.X, MaxRight.X);
        float maxx = Math.Max(MinLeft.X, MaxRight.X);
        float minz = Math.Min(MinLeft.Z, MaxRight.Z);
        float maxz = Math.Max(MinLeft.Z, MaxRight.Z);
        MinLeft.X = minx;
        MinLeft.Z = minz;
        MaxRight.X = maxx;
        MaxRight.Z = maxz;

    }

    public static Frame Zero
    {
        get
        {
            return new Frame(Vector3.Zero, Vector3.Zero);
        }
    }

    public Vector3 Size()
    {
        // Size gives width on X and depth on Z, with Y always 0.
        float width = Math.Abs(MinLeft.X - MaxRight.X);
        float tall = Math.Abs(MinLeft.Z - MaxRight.Z);
        Vector3 output = Vector3.Zero;
        output.X = width;
        output.Y = 0;
        output.Z = tall;
            return output;

    }
    public Vector3 CameraCenter()
    {
        float centerZ = (MinLeft.Z + MaxRight.Z)/2;
        Vector3 output = Vector3.Zero;
        // The centre X is shifted by 0.5; for example, corners at X 0 and 4 give 2.5.
        output.X = (MinLeft.X + MaxRight.X) / 2 + .5f;
        output.Y = 0;
        output.Z = centerZ;

        return output;

    }


}
}
