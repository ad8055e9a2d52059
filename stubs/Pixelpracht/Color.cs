// A small replacement for the outside geometry library, written from its callers in src/.
// Only the members the game calls are here.
using System;
using System.Globalization;

namespace Pixelpracht.Drawing
{
    /// <summary>
    /// A colour as four double channels from 0 to 1 (red, green, blue, alpha), a value type.
    /// Every setter clamps to 0..1. Saturation and Brighness (sic, as the callers spell it) are the
    /// S and V of the HSV model, read from and written back to the channels.
    /// </summary>
    public struct Color
    {
        private double _red;
        private double _green;
        private double _blue;
        private double _alpha;

        public Color(double red, double green, double blue, double alpha)
        {
            _red = Clamp(red);
            _green = Clamp(green);
            _blue = Clamp(blue);
            _alpha = Clamp(alpha);
        }

        /// <summary>
        /// From a packed 0xAARRGGBB value, the packing GroundLoader uses for minimap colours.
        /// </summary>
        public Color(uint argb)
            : this(((argb >> 16) & 0xFF) / 255.0, ((argb >> 8) & 0xFF) / 255.0,
                   (argb & 0xFF) / 255.0, ((argb >> 24) & 0xFF) / 255.0)
        {
        }

        /// <summary>
        /// Reads "RRGGBB" (opaque) or "AARRGGBB", with or without a leading '#' or "0x".
        /// Anything else throws a FormatException.
        /// </summary>
        public static Color FromHexString(string hex)
        {
            if (hex == null)
                throw new ArgumentNullException(nameof(hex));
            string digits = hex.Trim();
            if (digits.StartsWith("#", StringComparison.Ordinal))
                digits = digits.Substring(1);
            else if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                digits = digits.Substring(2);

            uint value;
            if ((digits.Length != 6 && digits.Length != 8)
                || !uint.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
                throw new FormatException("Not a hex colour: \"" + hex + "\"");
            if (digits.Length == 6)
                value |= 0xFF000000u;
            return new Color(value);
        }

        public double Red { get { return _red; } set { _red = Clamp(value); } }
        public double Green { get { return _green; } set { _green = Clamp(value); } }
        public double Blue { get { return _blue; } set { _blue = Clamp(value); } }
        public double Alpha { get { return _alpha; } set { _alpha = Clamp(value); } }

        public byte RedByte { get { return ToByte(_red); } set { _red = value / 255.0; } }
        public byte GreenByte { get { return ToByte(_green); } set { _green = value / 255.0; } }
        public byte BlueByte { get { return ToByte(_blue); } set { _blue = value / 255.0; } }

        /// <summary>
        /// HSV saturation: (max - min) / max of the channels, 0 for black. Setting it keeps hue and
        /// brightness; a grey has no hue, so it stays grey.
        /// </summary>
        public double Saturation
        {
            get
            {
                double max = Max, min = Min;
                return max <= 0 ? 0 : (max - min) / max;
            }
            set
            {
                double s = Saturation;
                if (s <= 0)
                    return;
                // Each channel is c = v * (1 - s * f) for a hue-dependent f, so c' = v - (v - c) * s' / s.
                double v = Max, k = Clamp(value) / s;
                _red = Clamp(v - (v - _red) * k);
                _green = Clamp(v - (v - _green) * k);
                _blue = Clamp(v - (v - _blue) * k);
            }
        }

        /// <summary>
        /// HSV brightness (value): the largest channel. Setting it keeps hue and saturation; black
        /// becomes the grey of that brightness.
        /// </summary>
        public double Brighness
        {
            get { return Max; }
            set
            {
                double v = Max, target = Clamp(value);
                if (v <= 0)
                {
                    _red = _green = _blue = target;
                    return;
                }
                double k = target / v;
                _red = Clamp(_red * k);
                _green = Clamp(_green * k);
                _blue = Clamp(_blue * k);
            }
        }

        private double Max { get { return Math.Max(_red, Math.Max(_green, _blue)); } }
        private double Min { get { return Math.Min(_red, Math.Min(_green, _blue)); } }

        private static double Clamp(double value)
        {
            return value < 0 ? 0 : (value > 1 ? 1 : value);
        }

        private static byte ToByte(double channel)
        {
            return (byte)Math.Round(Clamp(channel) * 255.0);
        }
    }
}
