using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// Splits the map into square regions of regionSize fields and keeps a list of entries and a
    /// set of flags for each region.
    /// </summary>
    public class SpatialRegistry<T>
    {
        /// <summary>
        /// The entries of one region and the area of fields it covers.
        /// </summary>
        public class Region : List<T>
        {
            public Pixelpracht.Geometry2D.Rectangle2D Rect { get; set; }
            public int Flags { get; set; }
        }

        private readonly int _rz;
        private readonly int _rw;
        private readonly int _regionSize;
        private readonly Region[] _regions;

        /// <param name="rz">Number of regions along the map's width.</param>
        /// <param name="rw">Number of regions along the map's height.</param>
        /// <param name="regionSize">Edge length of a region in fields.</param>
        public SpatialRegistry(int rz, int rw, int regionSize)
        {
            _rz = Math.Max(1, rz);
            _rw = Math.Max(1, rw);
            _regionSize = regionSize;
            _regions = new Region[_rz * _rw];
            for (int y = 0; y < _rw; y++)
            {
                for (int x = 0; x < _rz; x++)
                {
                    _regions[y * _rz + x] = new Region
                    {
                        Rect = new Pixelpracht.Geometry2D.Rectangle2D((double)x * regionSize, (double)y * regionSize, regionSize, regionSize)
                    };
                }
            }
        }

        public Region this[int regionID]
        {
            get { return _regions[regionID]; }
        }

        public IEnumerable<T> AllEntries
        {
            get { return _regions.SelectMany(region => region).ToList(); }
        }

        /// <summary>
        /// Removes all entries and resets all flags.
        /// </summary>
        public void Clear()
        {
            foreach (Region region in _regions)
            {
                region.Clear();
                region.Flags = 0;
            }
        }

        /// <summary>
        /// Removes all entries; the flags stay.
        /// </summary>
        public void ClearData()
        {
            foreach (Region region in _regions)
            {
                region.Clear();
            }
        }

        /// <summary>
        /// The entries of the regions that overlap the range and have all the given flag bits set.
        /// </summary>
        public IEnumerable<T> GetEntries(Pixelpracht.Geometry2D.Rectangle2D range, int flags)
        {
            foreach (int id in GetRegionIDs(flags))
            {
                var rect = _regions[id].Rect;
                if (rect.Left > range.Right || rect.Right < range.Left || rect.Y > range.Bottom || rect.Bottom < range.Y)
                    continue;
                foreach (T entry in _regions[id])
                    yield return entry;
            }
        }

        public int GetNumRegions()
        {
            return _regions.Length;
        }

        public int GetRegionID(int x, int y)
        {
            int rx = Math.Min(Math.Max(x / _regionSize, 0), _rz - 1);
            int ry = Math.Min(Math.Max(y / _regionSize, 0), _rw - 1);
            return ry * _rz + rx;
        }

        /// <summary>
        /// The ids of the regions that have all the given flag bits set (all of them for 0).
        /// </summary>
        public IEnumerable<int> GetRegionIDs(int flags)
        {
            for (int id = 0; id < _regions.Length; id++)
            {
                if ((_regions[id].Flags & flags) == flags)
                    yield return id;
            }
        }

        public void SetFlags(int regionID, int flags)
        {
            _regions[regionID].Flags = flags;
        }
    }
}
