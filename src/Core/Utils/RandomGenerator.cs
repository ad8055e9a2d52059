using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GalsaNia.BW.Game.Core.Utils
{
    /// <summary>
    /// A class wrapping random number generation, to provide a consistent interface for getting random numbers, unless it is able to get a better interface.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA5394:Do not use insecure randomness", Justification = "Random is insecure, but for the purposes does not matter too much.")]
    public class RandomGenerator : IRandomSource
    {
        /// <summary>
        /// The structure used for random number generation.
        /// Do not use it, unless you know whereof you speak. Even then, don't.
        /// </summary>
        private uint m_z;
        /// <summary>
        /// The structure used for random number generation.
        /// Do not use it, unless you know whereof you speak. Even then, don't.
        /// </summary>
        private uint m_w;

        /// <summary>
        /// Gets or sets the value of Z, which forms part of the seed. Changing this while the random generator is in use results in undefined behaviour.
        /// </summary>
        public uint Z { get { return m_z; } set { m_z = value; } }

        /// <summary>
        /// Gets or sets the value of W, which forms part of the seed. Changing this while the random generator is in use results in undefined behaviour.
        /// </summary>
        public uint W { get { return m_w; } set { m_w = value; } }

        /// <summary>
        /// Initializes a new instance of the RNG class using the millisecond component of the current time as the seed value.
        /// </summary>
        public RandomGenerator()
            : this(DateTime.Now.Millisecond)
        {
        }

        /// <summary>
        /// Initializes a new instance of the RNG class using an explicit integer seed.
        /// <i>This seed is used for the Z part of the seed, the W part is set to 42.</i>
        /// </summary>
        /// <param name="seed">The value of the seed.</param>
        public RandomGenerator(int seed)
        {
            // A negative seed wraps on the cast, so -1 becomes 4294967295. W is always reset to
            // 42.
            m_z = (uint)seed;
            m_w = 42;
        }

        /// <summary>
        /// Reseeds the random number generator with the given values. Changing these values from their defaults results in undefined behaviour if they are changed carelessly.
        /// </summary>
        /// <param name="z">Changes the value of Z.</param>
        /// <param name="w">Changes the value of W. If no value provided, uses 42.</param>
        public void Reseed(uint z, uint w = 42)
        {
            // Reseeding with the same pair replays the same sequence. Reading Z and W and setting
            // them back later restores the current position.
            m_z = z;
            m_w = w;
        }

        /// <summary>
        /// Each half keeps its low 16 bits times a constant plus its old high 16 bits. The output
        /// puts z in the high half and adds w, wrapping in unchecked uint arithmetic.
        /// </summary>
        private uint InternalNext()
        {
            // http://www.codeproject.com/KB/recipes/csrandom.aspx
            m_z = 36969 * (m_z & 65535) + (m_z >> 16);
            m_w = 18000 * (m_w & 65535) + (m_w >> 16);
            return (m_z << 16) + m_w;
        }

        /// <summary>
        /// Returns a nonnegative random number.
        /// </summary>
        /// <returns>A 32-bit signed integer greater than or equal to 0 and less than Int32.MaxValue</returns>
        public int Next()
        {
            // The result lies in 0 to int.MaxValue - 1. For example, 4294967295 % 2147483647 = 1.
            return (int)(InternalNext() % int.MaxValue);
        }

        /// <summary>
        /// Returns a nonnegative random number less than the specified maximum
        /// </summary>
        /// <param name="max">The exclusive upper bound for the random number</param>
        /// <returns>A 32-bit signed integer greater than or equal to zero, and less than maxValue</returns>
        public int Next(int max)
        {
            // max must be positive. At 0 the modulo throws DivideByZeroException. The result is in
            // [0, max).
            return (int)((long)InternalNext() % max);
        }

        /// <summary>
        /// Returns a random number within a specified range.
        /// </summary>
        /// <param name="min">The inclusive lower bound of the random number returned.</param>
        /// <param name="max">The exclusive upper bound of the random number returned.</param>
        /// <returns>A 32-bit signed integer greater than or equal to minValue and less than maxValue;</returns>
        public int Next(int min, int max)
        {
            // The uint and the int are both widened to long before the modulo. max must exceed
            // min: equal bounds throw DivideByZeroException. For example, min 5 and max 8 give 5,
            // 6 or 7.
            return (int)(InternalNext() % (max - min)) + min;
        }

        /// <summary>
        /// Returns a random double value between 0.0 - 1.0.
        /// </summary>
        /// <returns>A double precisinatoring point value between 0.0 and 1.0.</returns>
        public double NextDouble()
        {
            // Dividing by UInt32.MaxValue means an output of UInt32.MaxValue gives exactly 1.0, so
            // the range is [0, 1] inclusive.
            return InternalNext() / (double)UInt32.MaxValue;
        }

        /// <summary>
        /// Returns a random double value between 0.0 - max.
        /// </summary>
        /// <param name="max">The exclusive upper bound of the random number</param>
        /// <returns>A double precisinatoring point value between [0, max[</returns>
        public double NextDouble(double max)
        {
            return NextDouble() * max;
        }

        /// <summary>
        /// Returns a random double value between min - max.
        /// </summary>
        /// <param name="min">The inclusive lower bound of the random number returned.</param>
        /// <param name="max">The exclusive upper bound of the random number returned.</param>
        /// <returns>A double precisinatoring point value between [min, max].</returns>
        public double NextDouble(double min, double max)
        {
            return (NextDouble() * (max - min)) + min;
        }

        /// <summary>
        /// Returns true/false value with specified probability.
        /// </summary>
        /// <param name="chance">Double value between 0.0 - 1.0. </param>
        /// <returns></returns>
        public bool NextBool(double chance)
        {
            // Uses <=, so a chance of 0 can still return true when NextDouble yields exactly 0.
            // GetChance uses < and never does.
            return NextDouble() <= chance;
        }

        public T GetItem<T>(List<T> items)
        {
            // An empty list gives default(T) instead of throwing.
            if (items.Count > 0)
                return items[Next(items.Count)];
            return default(T);
        }

        public T GetOne<T>(params T[] items)
        {
            // An empty array reaches Next(0) and throws DivideByZeroException.
            return items[Next(items.Length)];
        }

        public bool GetChance(double chance)
        {
            // Uses a strict <, so a chance of 0 is always false, and a chance above 1 is always
            // true.
            return NextDouble() < chance;
        }
    }
}
