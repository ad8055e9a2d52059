using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core
{
    /// <summary>
    /// A field position on the hex map: X is the column, Y the row. Hexes are flat topped and the
    /// odd ("low") columns are shifted half a row down, so the row of a diagonal neighbour depends
    /// on whether the column is low.
    /// </summary>
    public class Hex
    {
        private static readonly Hex _origin = new Hex(0, 0);

        public Hex()
        {
        }

        public Hex(int x, int y)
        {
            X = x;
            Y = y;
        }

        public Hex(NonOrthoCoordinates coordinates)
        {
            // Axial back to offset: the column stays, the row gains half the column (rounded
            // towards the even column below).
            X = coordinates.Q;
            Y = coordinates.R + (coordinates.Q - (coordinates.Q & 1)) / 2;
        }

        public static Hex ORIGIN
        {
            get { return _origin; }
        }

        public int X { get; set; }
        public int Y { get; set; }

        /// <summary>
        /// Odd columns lie half a row lower than even ones.
        /// </summary>
        public bool IsLow
        {
            get { return (X & 1) == 1; }
        }

        /// <summary>
        /// The six neighbours, clockwise from North; off-map positions are included.
        /// </summary>
        public IEnumerable<Hex> Neighbours
        {
            get
            {
                for (int dir = 0; dir < 6; dir++)
                {
                    yield return GetNeighbour((SegmentDirection)dir);
                }
            }
        }

        /// <summary>
        /// The number of steps from this hex to the given one.
        /// </summary>
        public int Distance(Hex referencePos)
        {
            NonOrthoCoordinates a = new NonOrthoCoordinates(this);
            NonOrthoCoordinates b = new NonOrthoCoordinates(referencePos);
            int dq = a.Q - b.Q;
            int dr = a.R - b.R;
            return (Math.Abs(dq) + Math.Abs(dr) + Math.Abs(dq + dr)) / 2;
        }

        /// <summary>
        /// The direction from this hex towards the given one (the sector of 60 degrees it lies in);
        /// None for the hex itself.
        /// </summary>
        public SegmentDirection GetDirection(Hex hex)
        {
            NonOrthoCoordinates a = new NonOrthoCoordinates(this);
            NonOrthoCoordinates b = new NonOrthoCoordinates(hex);
            int dq = b.Q - a.Q;
            int dr = b.R - a.R;
            if (dq == 0 && dr == 0)
                return SegmentDirection.None;
            // Axial delta to a plane with y pointing south: columns are 1.5 apart, rows sqrt(3).
            double x = 1.5 * dq;
            double y = Math.Sqrt(3) * (dr + dq / 2.0);
            double angle = Math.Atan2(x, -y) * 180.0 / Math.PI;
            int sector = (int)Math.Round(angle / 60.0);
            return (SegmentDirection)(((sector % 6) + 6) % 6);
        }

        public Hex GetNeighbour(SegmentDirection dir)
        {
            switch (dir)
            {
                case SegmentDirection.North:
                    return new Hex(X, Y - 1);
                case SegmentDirection.South:
                    return new Hex(X, Y + 1);
                case SegmentDirection.NorthEast:
                    return new Hex(X + 1, IsLow ? Y : Y - 1);
                case SegmentDirection.SouthEast:
                    return new Hex(X + 1, IsLow ? Y + 1 : Y);
                case SegmentDirection.SouthWest:
                    return new Hex(X - 1, IsLow ? Y + 1 : Y);
                case SegmentDirection.NorthWest:
                    return new Hex(X - 1, IsLow ? Y : Y - 1);
                default:
                    return new Hex(X, Y);
            }
        }

        /// <summary>
        /// The hex the given number of steps away in the given direction.
        /// </summary>
        public Hex GetNeighbour(SegmentDirection dir, int steps)
        {
            Hex result = this;
            for (int i = 0; i < steps; i++)
            {
                result = result.GetNeighbour(dir);
            }
            return new Hex(result.X, result.Y);
        }

        /// <summary>
        /// True if the hex is the neighbour behind this one, for a hex facing the given direction.
        /// </summary>
        public bool IsBackwardNeighbour(SegmentDirection direction, Hex hex)
        {
            return GetNeighbour(HexSegment.Reverse(direction)) == hex;
        }

        /// <summary>
        /// True if the hex is the neighbour in front of this one, for a hex facing the given
        /// direction.
        /// </summary>
        public bool IsForwardNeighbour(SegmentDirection direction, Hex hex)
        {
            return GetNeighbour(direction) == hex;
        }

        public bool IsNeighbour(Hex hex)
        {
            return Distance(hex) == 1;
        }

        /// <summary>
        /// Adds the axial offsets of both hexes.
        /// </summary>
        public static Hex operator +(Hex a, Hex b)
        {
            return new Hex(new NonOrthoCoordinates(a) + new NonOrthoCoordinates(b));
        }

        /// <summary>
        /// Subtracts the axial offsets of both hexes.
        /// </summary>
        public static Hex operator -(Hex a, Hex b)
        {
            NonOrthoCoordinates ca = new NonOrthoCoordinates(a);
            NonOrthoCoordinates cb = new NonOrthoCoordinates(b);
            return new Hex(new NonOrthoCoordinates(ca.Q - cb.Q, ca.R - cb.R));
        }

        public static bool operator ==(Hex a, Hex b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Hex a, Hex b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == (obj as Hex);
        }

        public override int GetHashCode()
        {
            return (X * 397) ^ Y;
        }

        public override string ToString()
        {
            return "[" + X + "," + Y + "]";
        }
    }
}
