/*
 * Turns a count of seconds into an m:ss string using a static table of 3600 entries that every
 * constructor call fills. For 125 this gives 2:05, and 3600 or more gives an empty string.
 */
using System;
using Microsoft.Xna.Framework;

namespace ZennoNor
{
    public class TimeClock
    {
        static private string[] time = new string[3600];
        public TimeClock()
        {
            for (int index = 0; index < time.Length; index++)
                time[index] = string.Format("{0}:{1}{2}", index / 60, (index % 60) / 10, index % 10);
        }
        public string GetTimeClock(float t)
        {
            int index = (int)Math.Floor(t); 
            if (index >= time.Length)
                return "";
            return time[index]; 
        }
    }
}
