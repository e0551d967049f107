using System;
using System.ComponentModel;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering.Core
{
    /// <summary>
    /// Bounding Box.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public class BoundingBox
    {
        private int x1;
        private int y1;
        private int x2;
        private int y2;

        /// <summary>
        /// Initializes a new instance of the Mivoza.Pdf.Rendering.Core.BoundingBox class.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public BoundingBox()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Mivoza.Pdf.Rendering.Core.BoundingBox class.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public BoundingBox(int x1, int y1, int x2, int y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }

        /// <summary>
        /// Initializes a new instance of the Mivoza.Pdf.Rendering.Core.BoundingBox class.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public BoundingBox(BoundingBox src)
        {
            this.x1 = src.x1;
            this.y1 = src.y1;
            this.x2 = src.x2;
            this.y2 = src.y2;
        }

        /// <summary>
        /// Initializes a new instance of the Mivoza.Pdf.Rendering.Core.BoundingBox class.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public BoundingBox(double x1, double y1, double x2, double y2)
        {
            // Inputs may come in either order; the box always ends up with x1 at most x2 and y1 at
            // most y2.
            if (x1 > x2)
            {
                double swap = x2;
                x2 = x1;
                x1 = swap;
            }

            if (y1 > y2)
            {
                double swap = y2;
                y2 = y1;
                y1 = swap;
            }

            // The 0.001 margin absorbs rounding so 2.9995 floors to 3 instead of 2, while 2.5
            // still floors to 2 and widens the box.
            this.x1 = (int)Math.Floor(x1 + 0.001);
            this.y1 = (int)Math.Floor(y1 + 0.001);
            this.x2 = (int)Math.Ceiling(x2 - 0.001);
            this.y2 = (int)Math.Ceiling(y2 - 0.001);
        }

        /// <summary>
        /// Gets or sets X coordinate of the upper left corner.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int X1
        {
            get { return x1; }
            set { x1 = value; }
        }

        /// <summary>
        /// Gets or sets Y coordinate of the upper left corner.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int Y1
        {
            get { return y1; }
            set { y1 = value; }
        }

        /// <summary>
        /// Gets or sets X coordinate of the bottom right corner.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int X2
        {
            get { return x2; }
            set { x2 = value; }
        }

        /// <summary>
        /// Gets or sets Y coordinate of the bottom right corner.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int Y2
        {
            get { return y2; }
            set { y2 = value; }
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int Width
        {
            get { return x2 - x1; }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int Height
        {
            get { return y2 - y1; }
        }

        /// <summary>
        /// Converts bounding box to array.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public double[] ToArray()
        {
            double[] v = new double[4];

            v[0] = X1;
            v[1] = Y1;
            v[2] = X2;
            v[3] = Y2;

            return v;
        }

        /// <summary>
        /// Returns the intersection of the two bounding boxes.
        /// </summary>
        /// <param name="a">A bounding box.</param>
        /// <param name="b">Another bounding box.</param>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static BoundingBox Intersect(BoundingBox a, BoundingBox b)
        {
            BoundingBox box = new BoundingBox(0, 0, 0, 0);

            // A box with X1 above X2 counts as unbounded, so intersecting with it returns the
            // other box itself, not a copy.
            if (a.X1 > a.X2)
            {
                return b;
            }

            if (b.X1 > b.X2)
            {
                return a;
            }

            // A box of zero width is empty and makes the intersection empty; height is not
            // checked.
            if ((a.X1 == a.X2) || (b.X1 == b.X2))    // null rectangles?
            {
                return box;
            }

            box.X1 = a.X1 < b.X1 ? b.X1 : a.X1;
            box.Y1 = a.Y1 < b.Y1 ? b.Y1 : a.Y1;
            box.X2 = a.X2 > b.X2 ? b.X2 : a.X2;
            box.Y2 = a.Y2 > b.Y2 ? b.Y2 : a.Y2;

            // Disjoint boxes collapse to the all-zero box rather than an inverted one.
            if (box.X2 < box.X1 || box.Y2 < box.Y1)
            {
                box.X1 = box.Y1 = box.X2 = box.Y2 = 0;
            }

            return box;
        }

        /// <summary>
        /// Returns the union of the two bounding boxes.
        /// </summary>
        /// <param name="a">A bounding box.</param>
        /// <param name="b">Another bounding box.</param>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static BoundingBox Union(BoundingBox a, BoundingBox b)
        {
            BoundingBox box = new BoundingBox(0, 0, 0, 0);

            // An unbounded box absorbs anything it is united with and is returned as is.
            if (a.X1 > a.X2)
            {
                return a;
            }

            if (b.X1 > b.X2)
            {
                return b;
            }

            // A zero-width box adds nothing, so the other box is returned by reference.
            if (a.X1 == a.X2)
            {
                return b;
            }

            if (b.X1 == b.X2) // null rectangles?
            {
                return a;
            }

            box.X1 = a.X1 < b.X1 ? a.X1 : b.X1;
            box.Y1 = a.Y1 < b.Y1 ? a.Y1 : b.Y1;
            box.X2 = a.X2 > b.X2 ? a.X2 : b.X2;
            box.Y2 = a.Y2 > b.Y2 ? a.Y2 : b.Y2;

            return box;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        public override string ToString()
        {
            // The format string is the table entry at byte offset 363 and receives the four
            // corners in order.
            return string.Format(ProcessInvoker.SelectAssistant(363), x1, y1, x2, y2);
        }
        
    }
}
