/*
 * Holds a growable list of integer positions; AddRange appends a whole array and leaves the list
 * unchanged when the array is null.
 */
using System.Collections.Generic;

namespace cnvPartition
{
    public class Breakpoints
    {
        public Breakpoints()
        {
            this.positions = new List<int>(1);
        }

        public List<int> positions;

        public void AddRange(int[] positionArray)
        {
            if (positionArray != null)
            {
                this.positions.AddRange(positionArray);
            }
        }

    }
}
