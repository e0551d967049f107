using VelbeVik.Base;
using NGraphics;
using Xamarin.Forms;

namespace VelbeVik.Utilities.Image
{
    /// <summary>
    /// Contains NGraphics the color and width information for a <see cref="Xamarin.Forms.Color"/> and width pair.
    /// </summary>
    public class PenDefinition : Pen
    {
        /// <summary>
        /// The pen width divided by two.
        /// </summary>
        public double HalfWidth { get; private set; }

        /// <summary>
        /// Initializes an instance of <see cref="PenDefinition"/>.
        /// </summary>
        /// <param name="color">The <see cref="Xamarin.Forms.Color"/> of the used pen.</param>
        /// <param name="width">The width of the used pen.</param>
        public PenDefinition(Xamarin.Forms.Color color, double width)
            : base(new NGraphics.Color(ConnectUtils.ToHtmlColor(color)), width)
        {
            // Half the width is stored because a stroke is centred on its path, so inset borders
            // by this amount to keep them inside the bounds.
            HalfWidth = Width / 2.0;
        }
    }

    /// <summary>
    /// Creates instances of appropriately scaled <see cref="PenDefinition"/> instances for the current device.
    /// </summary>
    public class PenDefinitionFactory: IPenDefinitionFactory
    {
        /// <summary>
        /// Supplies the screen density used by ScaleDimension.
        /// </summary>
        private readonly IGraphicsHelper _graphicsHelper;

        /// <summary>
        /// Initializes an instance of <see cref="PenDefinitionFactory"/>.
        /// </summary>
        /// <param name="graphicsHelper">The <see cref="IGraphicsHelper"/> instance used to provide device information.</param>
        public PenDefinitionFactory(IGraphicsHelper graphicsHelper)
        {
            _graphicsHelper = graphicsHelper;
        }

        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for active <see cref="TileButton2"/> borders.
        /// </summary>
        public PenDefinition FramePen => new PenDefinition(AppConstants.ColorGrey04, ScaleDimension(0.75));

        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for inactive <see cref="TileButton2"/> borders.
        /// </summary>
        public PenDefinition InactiveFramePen => new PenDefinition(AppConstants.ColorGrey06, ScaleDimension(0.75));

        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for drawing <see cref="ContentBase"/> vertical separators.
        /// </summary>
        public PenDefinition SeparatorPen => new PenDefinition(AppConstants.ColorGrey04, ScaleDimension(0.75));

        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for drawing text field underlines.
        /// </summary>
        public PenDefinition TextSeparatorPen => new PenDefinition(AppConstants.ColorGrey01, ScaleDimension(1));

        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for drawing red DRAVEVIO lines.
        /// </summary>
        public PenDefinition RedPen => new PenDefinition(AppConstants.ColorDravevioRed, ScaleDimension(1));

        /// <summary>
        /// Performs density scaling to determine width with the minimum number of pixels required to draw appropriately.
        /// </summary>
        /// <param name="dimension">The dimension that the measurement is based upon (width, height, etc).</param>
        /// <returns>Density scaled dimension.</returns>
        private double ScaleDimension(double dimension)
        {
            // Android currently must sacrifice quality for performance so allows lines at >= 1px width. 
            if (Device.RuntimePlatform == Device.Android)
            {
                // Ensure that we always receive at least 1px.
                var scaledDimension = dimension * _graphicsHelper.Density;
                // On Android the width is rounded to whole device pixels with a floor of 1, and is
                // not divided back by density. For example, 0.75 at density 1 becomes 1, and at
                // density 3 becomes 2.
                scaledDimension = System.Math.Round(scaledDimension);

                if (scaledDimension < 1.0)
                    scaledDimension = 1.0;

                // Unlike the other branch, this value is in pixels rather than density-independent
                // units.
                return scaledDimension;
            }

            // Scale the dimension by the pixel density and round to ensure a minimal amount of smeared pixels.
            // Divide the resulting number by the original pixel density to convert to an appropriately sized dimension. 
            return System.Math.Round(dimension * _graphicsHelper.Density) / _graphicsHelper.Density;
        }
    }

    /// <summary>
    /// Exposes singleton access to <see cref="PenDefinition"/> instances that have been appropriately scaled to the current device.
    /// </summary>
    public static class PenDefinitionProvider
    {
        /// <summary>
        /// Singleton instance of pen definition factory.
        /// </summary>
        private static IPenDefinitionFactory _penDefinitionFactory;

        /// <summary>
        /// Sets the instance of <see cref="PenDefinitionFactory"/> to use to gain access.
        /// </summary>
        /// <param name="penDefinitionFactory">The instanceof <see cref="PenDefinitionFactory"/> to use for access</param>
        public static void _initialize(IPenDefinitionFactory penDefinitionFactory)
        {
            // Must be called before any pen property is read, because the getters dereference this
            // factory.
            _penDefinitionFactory = penDefinitionFactory;
        }

        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for active <see cref="TileButton2"/> borders.
        /// </summary>
        public static PenDefinition FramePen => _penDefinitionFactory.FramePen;
        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for inactive <see cref="TileButton2"/> borders.
        /// </summary>
        public static PenDefinition InactiveFramePen => _penDefinitionFactory.InactiveFramePen;
        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for drawing <see cref="ContentBase"/> vertical separators.
        /// </summary>
        public static PenDefinition SeparatorPen => _penDefinitionFactory.SeparatorPen;
        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for drawing text field underlines.
        /// </summary>
        public static PenDefinition TextSeparatorPen => _penDefinitionFactory.TextSeparatorPen;

        /// <summary>
        /// Provides the appropriately scaled
        /// <see cref="PenDefinition"/> for drawing red DRAVEVIO lines.
        /// </summary>
        public static PenDefinition RedPen => _penDefinitionFactory.RedPen;
    }
}
