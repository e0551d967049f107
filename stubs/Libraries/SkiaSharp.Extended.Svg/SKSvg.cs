// Stand-in for SkiaSharp.Extended.Svg (not served): SKSvg hands the drawing on to Svg.Skia 2.0.0.4 (served, on SkiaSharp 2.88)
// and reads ViewBox from the root's viewBox attribute.
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        private readonly global::Svg.Skia.SKSvg _svg = new global::Svg.Skia.SKSvg();

        public SKPicture Picture { get; private set; }

        public SKRect ViewBox { get; private set; }

        public SKPicture Load(XmlReader reader)
        {
            var doc = XDocument.Load(reader);
            var viewBox = doc.Root?.Attribute("viewBox")?.Value
                .Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            ViewBox = viewBox != null && viewBox.Length == 4 ? SKRect.Create(viewBox[0], viewBox[1], viewBox[2], viewBox[3]) : SKRect.Empty;
            Picture = _svg.FromSvg(doc.ToString(SaveOptions.DisableFormatting));
            return Picture;
        }
    }
}
