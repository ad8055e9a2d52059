/*
 * Abstracts a random source: integers and doubles within ranges, chance-based booleans, and picks
 * from a list or from an argument array.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Utils
{
    public interface IRandomSource
    {
        int Next();
        int Next(int max);
        int Next(int min, int max);

        double NextDouble();
        double NextDouble(double min);
        double NextDouble(double min, double max);

        bool NextBool(double chance);
        T GetItem<T>(List<T> items);
        T GetOne<T>(params T[] items);
        bool GetChance(double chance);
    }
}
