/*
 * Holds the default colours, sizes and font for measurement overlays in a form XmlSerializer can
 * write. Each Color and the Font are skipped through XmlIgnore and stored instead through a string
 * property whose XmlElement name matches them. The float and bool settings are serialized
 * directly. Because XmlSerializer builds the object with its default constructor, any value
 * missing from a file keeps the initializer given here.
 */
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace PluginMeasurement
{
    /// <summary>
    /// Default look of new measurement objects and their labels, saved with XmlSerializer. Colours
    /// and the font are written through the string properties beside them.
    /// </summary>
    public class OverlayAppearance
    {
        [XmlIgnore]
        public Color LineColor { get; set; } = Color.White;

        [XmlIgnore]
        public Color EdgeColor { get; set; } = Color.Green;

        [XmlIgnore]
        public Color EdgeOverColor { get; set; } = Color.Red;

        public float EdgeSize { get; set; } = 6;

        public float LineWidth { get; set; } = 2;

        [XmlIgnore]
        public Font AnnotationFont { get; set; } = new Font("Arial", 12);

        [XmlIgnore]
        public Color AnnotationBackColor { get; set; } = Color.White;

        [XmlIgnore]
        public Color AnnotationTextColor { get; set; } = Color.Black;

        [XmlIgnore]
        public Color AnnotationBorderColor { get; set; } = Color.Black;

        public bool AnnotationBorderEnabled { get; set; } = true;

        [XmlElement("LineColor")]
        public string LineColorText { get { return ToText(LineColor); } set { LineColor = FromText(value); } }

        [XmlElement("EdgeColor")]
        public string EdgeColorText { get { return ToText(EdgeColor); } set { EdgeColor = FromText(value); } }

        [XmlElement("EdgeOverColor")]
        public string EdgeOverColorText { get { return ToText(EdgeOverColor); } set { EdgeOverColor = FromText(value); } }

        [XmlElement("AnnotationFont")]
        public string AnnotationFontText
        {
            // Goes through the Font TypeConverter with the invariant culture, so the text reads
            // the same on any locale and parses back into a new Font.
            get { return TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(AnnotationFont); }
            set { AnnotationFont = (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(value); }
        }

        [XmlElement("AnnotationBackColor")]
        public string AnnotationBackColorText { get { return ToText(AnnotationBackColor); } set { AnnotationBackColor = FromText(value); } }

        [XmlElement("AnnotationTextColor")]
        public string AnnotationTextColorText { get { return ToText(AnnotationTextColor); } set { AnnotationTextColor = FromText(value); } }

        [XmlElement("AnnotationBorderColor")]
        public string AnnotationBorderColorText { get { return ToText(AnnotationBorderColor); } set { AnnotationBorderColor = FromText(value); } }

        private static string ToText(Color color)
        {
            // Eight hex digits of the ARGB value, alpha first: Color.Green becomes FF008000 and
            // Color.Red becomes FFFF0000.
            return color.ToArgb().ToString("X8");
        }

        private static Color FromText(string text)
        {
            // HexNumber parses FF008000 into a negative int, and FromArgb takes its bits back as
            // alpha FF, red 00, green 80 and blue 00.
            return Color.FromArgb(int.Parse(text, System.Globalization.NumberStyles.HexNumber));
        }
    }
}
