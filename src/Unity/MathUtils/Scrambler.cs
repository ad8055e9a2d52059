/*
 * Hashes any number of integers into a float from 0 to 1 by mixing each one with a multiply-add
 * and three xorshift steps, then summing the results.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.MathUtils {
    public class Scrambler  {
        
        public static float Scramble(params int[] input)
        {
            uint v = 0;
            foreach (int i in input)
            {
                uint t = (uint)(i * 214013 + 2531011);
                t ^= t<<13;
                t ^= t>>17;
                t ^= t<<5;
                v += t;
            }
            // Keeps the low 15 bits (0 to 32767) and divides by 32767, so both 0 and 1 can be
            // returned; calling it with no arguments yields 0.
            return (float)((v & 0x7FFF) / 32767d);
        }
    }
}
