/*
 * A growable array of doubles that works as a stack at the top end and as a queue at the bottom
 * end, with the live items running from bottom through top. The indexer reads relative to bottom,
 * and Roll rotates the topmost items. Peek, Pop and Dequeue return 0 on an empty store rather than
 * throwing.
 */
using System;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class NumberStack
    {
        private bool flag;

        private double[] items;

        private int top;

        private int bottom;

        internal NumberStack() : this(128)
        {

        }

        internal NumberStack(int capacity) : this(capacity, false)
        {

        }

        internal NumberStack(int capacity, bool flag)
        {
            this.items = new double[capacity];
            // With top at -1 and bottom at 0, Count works out to 0.
            this.top = -1;
            this.bottom = 0;
            this.flag = flag;
        }

        internal int Count
        {
            get { return (top - bottom + 1); }
        }

        internal void Push(double value)
        {
            // Growth checks only the top end. Slots freed by Dequeue at the front are reused only
            // after the store empties and Clear resets both ends.
            if (top + 1 >= items.Length)
            {
                double[] a = new double[items.Length + 128];
                Array.Copy(items, 0, a, 0, items.Length);
                items = a;
            }

            top++;
            items[top] = value;
        }

        internal double Peek()
        {
            if (Count == 0)
            {
                return 0;
            }

            return items[top];
        }

        internal double Pop()
        {
            if (Count == 0)
            {
                return 0;
            }

            double result = items[top];
            top--;

            // Once the last item is removed, both ends reset so the next Push starts at slot 0.
            if (Count == 0)
            {
                Clear();
            }

            return result;
        }

        internal double Dequeue()
        {
            double result = 0.0;

            if (Count == 0)
            {
                return 0;
            }

            result = items[bottom];
            bottom++;

            if (Count == 0)
            {
                Clear();
            }

            return result;
        }

        internal void Clear()
        {
            top = -1;
            bottom = 0;
        }

        internal double this[int index]
        {
            // Index 0 is the oldest remaining item, the next one Dequeue would return.
            get { return items[index + bottom]; }
        }

        internal void Roll(int count, int shift)
        {
            if (count == 0)
            {
                return;
            }

            if (shift == 0)
            {
                return;
            }

            if ((shift % count) == 0)
            {
                return;
            }

            // In C# the remainder keeps the sign of shift, so negative shifts stay negative. That
            // sign chooses the direction of rotation.
            shift = shift % count;
            double[] n = new double[count];
            // Each of the top count items moves up shift places and wraps around. For [a,b,c] with
            // shift 1, this yields [c,a,b].
            if (shift > 0)
            {
                int z = shift;
                for (int i = 0; i < count; i++)
                {
                    n[z] = this.items[top - count + 1 + i];
                    z++;
                    if (z >= n.Length)
                    {
                        z = 0;
                    }
                }
            }
            else
            {
                // This fills from the end backwards. For [a,b,c] with shift -1, z starts at 1 and
                // the result is [b,c,a].
                int z = n.Length + shift - 1;
                for (int i = count - 1; i >= 0; i--)
                {
                    n[z] = this.items[top - (count - 1 - i)];
                    z--;
                    if (z < 0)
                    {
                        z = n.Length - 1;
                    }
                }
            }

            Array.Copy(n, 0, this.items, top - n.Length + 1, n.Length);
        }
    }
}
