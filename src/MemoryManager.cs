/*
 * Pools reusable objects: NEW pops a pooled one or creates a new one, FREE pushes one back, and
 * count tracks how many were ever created.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
#endregion

namespace ZennoNor
{
    public class MemoryManager<DataElement> where DataElement : new()
    {
        Stack<DataElement> DataPool;
        public int count;

        public MemoryManager(int minimum = 0)
        { 
            count = minimum;
            DataPool = new Stack<DataElement>(minimum);
            for (int index = 0; index < minimum; index++)
                DataPool.Push(new DataElement());
        }

        public DataElement NEW()
        {
            if (DataPool.Count>0)
                return DataPool.Pop();
            else
            {
                count++;
                return new DataElement();
            }
        }

        /// <summary>
        /// Objects are pushed back as they are, with no reset, so the next NEW returns one that
        /// still holds its old state.
        /// </summary>
        public void FREE(DataElement Selected)
        {
            DataPool.Push(Selected);
        }
    }
}
