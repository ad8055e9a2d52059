namespace GalsaNia.BW.Game.Core
{
    /// <summary>
    /// Axial coordinates of a hex: Q is the column, R the row measured along the slanted axis, so
    /// offsets add up the same way for every column.
    /// </summary>
    public struct NonOrthoCoordinates
    {
        public int Q;
        public int R;

        public NonOrthoCoordinates(int q, int r)
        {
            Q = q;
            R = r;
        }

        public NonOrthoCoordinates(Hex referencePos)
        {
            Q = referencePos.X;
            R = referencePos.Y - (referencePos.X - (referencePos.X & 1)) / 2;
        }

        /// <summary>
        /// Rotates the coordinates clockwise about the origin by the given number of sixth turns
        /// (a SegmentDirection value: North leaves them as they are).
        /// </summary>
        public static NonOrthoCoordinates Rotate(NonOrthoCoordinates hexCoords, int referenceDirection)
        {
            int steps = ((referenceDirection % 6) + 6) % 6;
            int q = hexCoords.Q;
            int r = hexCoords.R;
            for (int i = 0; i < steps; i++)
            {
                // Cube (q, r, s) turns clockwise to (-r, -s, -q), with s = -q - r.
                int s = -q - r;
                int nq = -r;
                int nr = -s;
                q = nq;
                r = nr;
            }
            return new NonOrthoCoordinates(q, r);
        }

        public static NonOrthoCoordinates operator +(NonOrthoCoordinates a, NonOrthoCoordinates b)
        {
            return new NonOrthoCoordinates(a.Q + b.Q, a.R + b.R);
        }
    }
}
