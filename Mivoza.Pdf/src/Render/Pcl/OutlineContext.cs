namespace Mivoza.Pdf.Render.Pcl
{
    // outline to draw context
    internal class OutlineContext
    {
        // constructor
        internal OutlineContext()
        {
        }

        // constructor
        internal OutlineContext(double startX, double startY)
        {
            // The start point is stored exactly as given, with no range check.
            this.startX = startX;
            this.startY = startY;
        }

        // outline context data

        // start point x
        internal double FreeEditor
        {
            // Returns the stored start x. The parameterless constructor leaves it at 0.
            get
            {
                return this.startX;
            }
            set
            {
                this.startX = value;
            }
        }

        // start point y
        internal double PrintReference
        {
            // Returns the stored start y. The parameterless constructor leaves it at 0.
            get
            {
                return this.startY;
            }
            set
            {
                this.startY = value;
            }
        }

        // start point x value
        private double startX;
        // start point y value
        private double startY;
    }
}
