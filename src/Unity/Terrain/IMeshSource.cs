/*
 * A named, disposable collection of meshes that can be enumerated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    public interface IMeshSource : IDisposable, IEnumerable<Mesh>
    {
        string Name { get; set; }
    }
}
