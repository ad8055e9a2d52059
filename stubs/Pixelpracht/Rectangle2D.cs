// A small replacement for the outside geometry library, written from its callers in src/.
// Only the members the game calls are here.
using System;

namespace Pixelpracht.Geometry2D
{
    /// <summary>
    /// An axis-aligned rectangle in map coordinates, a value type. Coordinates are doubles (the
    /// callers truncate them with an int cast and apply fractional margins). The edges are
    /// inclusive: Right = X + Width and Bottom = Y + Height are the last covered coordinates, so
    /// new Rectangle2D(x, y, 0, 0) covers the single field (x, y). A negative Width or Height
    /// covers nothing.
    /// </summary>
    public struct Rectangle2D
    {
        private double _x;
        private double _y;
        private double _width;
        private double _height;

        public Rectangle2D(double x, double y, double width, double height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public double Y { get { return _y; } }
        public double Width { get { return _width; } }
        public double Height { get { return _height; } }
        public double Left { get { return _x; } }
        public double Right { get { return _x + _width; } }
        public double Bottom { get { return _y + _height; } }

        /// <summary>
        /// Grows the rectangle to cover the point.
        /// </summary>
        public void Add(double x, double y)
        {
            SetEdges(Math.Min(Left, x), Math.Min(_y, y), Math.Max(Right, x), Math.Max(Bottom, y));
        }

        /// <summary>
        /// Grows the rectangle to cover the other one.
        /// </summary>
        public void Add(Rectangle2D other)
        {
            SetEdges(Math.Min(Left, other.Left), Math.Min(_y, other._y),
                Math.Max(Right, other.Right), Math.Max(Bottom, other.Bottom));
        }

        /// <summary>
        /// Cuts the rectangle to the bounds minX..maxX, minY..maxY (inclusive). A rectangle wholly
        /// outside the bounds ends with Right &lt; Left or Bottom &lt; Y, so it covers nothing.
        /// </summary>
        public void Constrain(double minX, double minY, double maxX, double maxY)
        {
            SetEdges(Math.Max(Left, minX), Math.Max(_y, minY), Math.Min(Right, maxX), Math.Min(Bottom, maxY));
        }

        /// <summary>
        /// Moves each edge outwards by the margin (inwards for a negative margin): the width changes
        /// by 2 * marginX and the height by 2 * marginY.
        /// </summary>
        public void ApplyMargin(double marginX, double marginY)
        {
            _x -= marginX;
            _y -= marginY;
            _width += 2 * marginX;
            _height += 2 * marginY;
        }

        /// <summary>
        /// True when the point lies within the rectangle, edges included.
        /// </summary>
        public bool Contains(double x, double y)
        {
            return x >= Left && x <= Right && y >= _y && y <= Bottom;
        }

        private void SetEdges(double left, double top, double right, double bottom)
        {
            _x = left;
            _y = top;
            _width = right - left;
            _height = bottom - top;
        }
    }
}
