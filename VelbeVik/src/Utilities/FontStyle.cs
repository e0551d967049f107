namespace VelbeVik.Utilities
{
    public class FontStyle
    {
        public enum FontWeight
        {
            Regular,
            Bold,
            Light
        }

        /// <summary>
        /// Get or set the decrease factor used for resizing the titles (if they are too long)
        /// </summary>
        public double DecreaseFactor { get; set; }

        /// <summary>
        /// Get or set the font size
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets the interline value
        /// </summary>
        public int Interline { get; set; }

        /// <summary>
        /// Gets or sets the weight of the font (e.g. Bold, Light)
        /// </summary>
        public FontWeight Weight { get; set; }
        
        /// <summary>
        /// When true, text using this style is shown in upper case.
        /// </summary>
        public bool ToUpper { get; set; }
    }
}
