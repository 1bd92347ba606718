/*
 * Value type for a grid column split into two halves per x, where evenIndicator selects the half
 * and ColumnNb gives the combined index x*2+evenIndicator. Left and Right step exactly one
 * combined column, and equality and hashing use both fields.
 */
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    public struct GridColumn
    {
        public GridColumn(int x, int evenYIndicator)
        {
            this.x = x;
            this.evenIndicator = evenYIndicator;
        }
        public GridColumn Left()
        {
            // Indicator 0 moves into the previous x's odd half, for example (3,0) becomes (2,1),
            // taking ColumnNb from 6 to 5; any non-zero indicator stays on x and flips to 0.
            int newX = this.evenIndicator == 0 ? this.x - 1 : this.x;
            int newEvenIndicator = this.evenIndicator == 0 ? 1 : 0;
            return new GridColumn(newX, newEvenIndicator);
        }

        public GridColumn Right()
        {
            // Indicator 0 stays on x and flips to 1, for example (3,0) becomes (3,1), 6 to 7;
            // otherwise x grows, so (3,1) becomes (4,0), 7 to 8.
            int newX = this.evenIndicator == 0 ? this.x : this.x + 1;
            int newEvenIndicator = this.evenIndicator == 0 ? 1 : 0;
            return new GridColumn(newX, newEvenIndicator);
        }

        public int ColumnNb()
        {
            return x * 2 + evenIndicator;
        }

        public int x;
        public int evenIndicator;



        public override bool Equals(object obj)
        {
            return obj is GridColumn && this == (GridColumn)obj;
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR, so the hash is (x*31) XOR the indicator's
            // hash.
            return x.GetHashCode() * 31 ^ evenIndicator.GetHashCode();
        }


        public static bool operator ==(GridColumn lhs, GridColumn rhs)
        {
            bool resut = lhs.x == rhs.x && lhs.evenIndicator == rhs.evenIndicator;
            return resut;
        }


        public static bool operator !=(GridColumn lhs, GridColumn rhs)
        {
            return !(lhs == rhs);
        }
    }
}
