using System;
using System.Collections.Generic;
using Pixelpracht.Geometry2D;

namespace GalsaNia.BW.Game.Core
{
    /// <summary>
    /// Represents a 2D field map for pointy top hexes.
    /// </summary>
	public class HexMap<T> : AreaChangeTracker
    {
        protected int _width = 0;
        protected int _height = 0;
        protected T[] _rawData;

        /// <summary>
        /// Enumerates all field keys.
        /// </summary>
        public IEnumerable<Hex> Keys
        {
            get
            {
                // Row by row, x inner, so the order matches the storage layout and Values.
                for (int fy = 0; fy < _height; fy++)
                {
                    for (int fx = 0; fx < _width; fx++)
                    {
                        yield return new Hex(fx, fy);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates all field values.
        /// </summary>
        public IEnumerable<T> Values
        {
            get
            {
                for (int fy = 0; fy < _height; fy++)
                {
                    for (int fx = 0; fx < _width; fx++)
                    {
                        yield return GetData(fx, fy);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the width of the lattice.
        /// </summary>
        public int Width { get { return _width; } }
        /// <summary>
        /// Gets the height of the lattice.
        /// </summary>
        public int Height { get { return _height; } }
        /// <summary>
        /// Gets the total number of fields in the lattice.
        /// </summary>
        public int FieldCount { get { return _height * _width; } }
        /// <summary>
        /// Gets or sets the given field of the lattice.
        /// </summary>
        /// <param name="x">The x-coordinate of the field.</param>
        /// <param name="y">The y-coordinate of the field.</param>
        /// <returns>The data of the field.</returns>
        public T this[int x, int y]
        {
            get { return GetData(x, y); }
            set { SetData(x, y, value); }
        }

        /// <summary>
        /// Gets or sets the given field of the lattice.
        /// </summary>
        /// <param name="hex">The field coordinate.</param>
        /// <returns>The data of the field.</returns>
        public T this[Hex hex]
        {
            get { return GetData(hex); }
            set { SetData(hex, value); }
        }

        /// <summary>
        /// Enumerates the fields of the lattice, in which the given predicate is true.
        /// </summary>
        /// <param name="predicate">The predicate to test.</param>
        /// <returns>An enumeration of the field coordinates.</returns>
        public virtual IEnumerable<Hex> Where(Predicate<T> predicate)
        {
            // Unlike Keys, this walks column by column (x outer). The yield order differs from
            // Keys and Values.
            for (int fx = 0; fx < Width; ++fx)
            {
                for (int fy = 0; fy < Height; ++fy)
                {
                    // Reads _rawData directly and skips any GetData override in subclasses.
                    if (predicate(_rawData[fy * _width + fx]))
                    {
                        yield return new Hex(fx, fy);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates the fields of the lattice in the given region, in which the given predicate is true.
        /// This method does not catch underflows and overflows of the accessor.
        /// </summary>
        /// <param name="region">The search region.</param>
        /// <param name="predicate">The predicate to test.</param>
        /// <returns>An enumeration of the field coordinates.</returns>
        public virtual IEnumerable<Hex> SelectIn(Rectangle2D region, Predicate<T> predicate)
        {
            // Constrain clamps to the last valid index, so the loops below use <= on Bottom and
            // Right. A region fully outside the map is only safe if Constrain leaves it inside the
            // bounds; indexing _rawData directly throws otherwise.
            region.Constrain(0.0, 0.0, _width - 1, _height - 1);

            // Coordinates are truncated with an int cast. A region starting at 2.7 begins at field
            // 2.
            for (int y = (int)region.Y; y <= region.Bottom; ++y)
            {
                for (int x = (int)(region.Left); x <= region.Right; ++x)
                {
                    if (predicate(_rawData[y * _width + x]))
                    {
                        yield return new Hex(x, y);
                    }
                }
            }
        }
        
        /// <summary>
        /// Initializes the size of the lattice. Pending changes will be lost if the size changes.
        /// </summary>
        /// <param name="width">The width of the lattice.</param>
        /// <param name="height">The height of the lattice.</param>
        public virtual void SetSize(int width, int height)
        {
            _width = width;
            _height = height;
            // Storage is row-major. Field (x, y) lives at y * _width + x, and every accessor uses
            // this layout.
            _rawData = new T[FieldCount];
            // Resizing allocates a fresh array, so all previous values are reset to default(T).
            // The whole new area is flagged dirty.
            FlagDirty(0, 0, width - 1, height - 1);
        }

        /// <summary>
        /// Fills the entire lattice with the given type. May be overridden to save performance.
        /// </summary>
        /// <param name="data">The data to assign to each field of the lattice.</param>
        public virtual void Fill(T data)
        {
            // Delegates to the region overload, so a full fill is flagged dirty as one rectangle.
            Fill(0, 0, _width, _height, data);
        }

        /// <summary>
        /// Fills the region of the lattice with the given type. May be overridden to save performance.
        /// </summary>
        /// <param name="x">The x-coordinate of the start field.</param>
        /// <param name="y">The y-coordinate of the start field.</param>
        /// <param name="w">The width of the region to fill.</param>
        /// <param name="h">The height of the region to fill.</param>
        /// <param name="data">The data to assign to each field of the region.</param>
        public virtual void Fill(int x, int y, int w, int h, T data)
        {
            // This uses > rather than >=, so x == _width passes the check. The loop then writes
            // nothing because i < _width fails at once.
            if (x > _width || y > _height)
            {
                return;
            }

            // A negative start shrinks the extent by the same amount. x = -3 with w = 5 becomes x
            // = 0 and w = 2, and only the overlap is filled.
            if (x < 0)
            {
                w += x;
                x = 0;
            }

            if (y < 0)
            {
                h += y;
                y = 0;
            }

            // The loops stop at both the requested extent and the map edge. Oversized w or h never
            // index past _rawData.
            for (int i = x; i < x + w && i < _width; ++i)
            {
                for (int j = y; j < y + h && j < _height; ++j)
                {
                    _rawData[j * _width + i] = data;
                }
            }

            // The flag covers the clamped start but the requested width and height, so the dirty
            // area can extend past the map edge. A call on (-2, 0, 5, 1) clips to x 0..2 and flags
            // width-1 = 2.
            FlagDirty(x, y, w - 1, h - 1);
        }

        /// <summary>
        /// Retrieves an overridable field type for the given field.
        /// </summary>
        /// <param name="hex">The field for wich to retrieve data.</param>
        /// <returns>A field type.</returns>
        public T GetData(Hex hex)
        {
            return GetData(hex.X, hex.Y);
        }

        /// <summary>
        /// Retrieves an overridable field type for the given field.
        /// </summary>
        /// <param name="x">The x-coordinate of the field.</param>
        /// <param name="y">The y-coordinate of the field.</param>
        /// <returns>A field type.</returns>
        public virtual T GetData(int x, int y)
        {
            // Out-of-range reads return default(T) instead of throwing. Callers cannot tell an
            // edge from a stored default value.
            if (x >= 0 && y >= 0 && x < _width && y < _height)
            {
                return _rawData[y * _width + x];
            }

            return default(T);
        }

        /// <summary>
        /// Retrieves an overridable field type for the given field.
        /// This method does not catch underflows and overflows of the accessor.
        /// </summary>
        /// <param name="region">The region to retrieve data from.</param>
        /// <returns>An enumeration of field types.</returns>
        public IEnumerable<T> GetData(Rectangle2D region)
        {
            region.Constrain(0.0, 0.0, _width - 1, _height - 1);

            for (int y = (int)region.Y; y <= region.Bottom; ++y)
            {
                for (int x = (int)(region.Left); x <= region.Right; ++x)
                {
                    // Goes through the virtual GetData, so overrides apply here, unlike in
                    // SelectIn.
                    yield return GetData(x, y);
                }
            }
        }

        /// <summary>
        /// Places a type into the given field of the lattice. Pending changes, with overlapping fields, will be discarded.
        /// </summary>
        /// <param name="hex">The field for wich to set the type.</param>
        /// <param name="value">The type to set to the field.</param>
		public void SetData(Hex hex, T value)
        {
            SetData(hex.X, hex.Y, value);
        }

        /// <summary>
        /// Places a type into the given field of the lattice. Pending changes, with overlapping fields, will be discarded.
        /// </summary>
        /// <param name="x">The x-coordinate of the field.</param>
        /// <param name="y">The y-coordinate of the field.</param>
        /// <param name="type">The type to set to the field.</param>
        public virtual void SetData(int x, int y, T type)
        {
            // Out-of-range writes are ignored silently and flag nothing dirty.
            if (x >= 0 && y >= 0 && x < _width && y < _height)
            {
                _rawData[y * _width + x] = type;
                FlagDirty(x, y);
            }
        }

        /// <summary>
        /// Internal function, do not use. Manipulates the internal data object directly.
        /// </summary>
        /// <param name="newIds"></param>
        public void SetData(T[,] newIds)
        {

            // newIds is indexed [x, y], the transpose of the row-major storage. It must be at
            // least _width by _height, and any extra entries are ignored.
            for (int ix = 0; ix < _width; ix++)
                for (int iy = 0; iy < _height; iy++)
                {
                    _rawData[iy * _width + ix] = newIds[ix, iy];
                }

            // The whole map is flagged, whether or not any values changed.
            FlagDirty(0, 0, _width - 1, _height - 1);
        }

        /// <summary>
        /// Returns an enumerator containing the field type of the fields adjacent to the given field.
        /// </summary>
        /// <param name="fx">The x-coordinate.</param>
        /// <param name="fy">The y-coordinate.</param>
        /// <returns>An enumerator.</returns>
        public IEnumerable<T> GetAdjacentData(int fx, int fy)
        {
            return GetAdjacentData(new Hex(fx, fy));
        }

        /// <summary>
        /// Returns an enumerator containing the field type of the fields adjacent to the given field.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>An enumerator.</returns>
        public IEnumerable<T> GetAdjacentData(Hex field)
        {
            int fx = field.X, fy = field.Y;
            // Neighbour offsets depend on the hex's IsLow flag: high hexes reach the row above (fy
            // - 1) on the diagonals, low hexes reach the row below (fy + 1). Each branch yields up
            // to six values, fewer at the map edges.
            if (!field.IsLow)
            {
                // Order within each branch runs clockwise from the hex directly above. Callers
                // that pair results with directions rely on this order, which skips entries at
                // edges rather than yielding defaults.
                if (fy > 0)
                    yield return this[fx, fy - 1];
                if (fx + 1 < _width && fy > 0)
                    yield return this[fx + 1, fy - 1];
                if (fx + 1 < _width)
                    yield return this[fx + 1, fy];
                if (fy + 1 < _height)
                    yield return this[fx, fy + 1];
                if (fx - 1 >= 0)
                    yield return this[fx - 1, fy];
                if (fx - 1 >= 0 && fy > 0)
                    yield return this[fx - 1, fy - 1];
            }
            else
            {
                if (fy > 0)
                    yield return this[fx, fy - 1];
                if (fx + 1 < _width)
                    yield return this[fx + 1, fy];
                if (fx + 1 < _width && fy + 1 < _height)
                    yield return this[fx + 1, fy + 1];
                if (fy + 1 < _height)
                    yield return this[fx, fy + 1];
                if (fx - 1 >= 0 && fy + 1 < _height)
                    yield return this[fx - 1, fy + 1];
                if (fx - 1 >= 0)
                    yield return this[fx - 1, fy];
            }
        }
    }
}
