/*
 * Holds insets for the four screen edges, settable only through the constructor. HorizontalMargins
 * is left plus right, and Compare delegates to AppConstants.Compare.
 */
namespace VelbeVik.Utilities
{
    public class SafeArea
    {
        public double Left { get; private set; }

        public double Right { get; private set; }

        public double Top { get; private set; }

        public double Bottom { get; private set; }

        public double HorizontalMargins => Left + Right;

        /// <summary>
        /// Each access creates a new instance with all four insets zero.
        /// </summary>
        public static SafeArea Empty => new SafeArea(0, 0, 0, 0);

        public SafeArea(double left, double right, double top, double bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public bool Compare(SafeArea other) => AppConstants.Compare(this, other);
    }
}
