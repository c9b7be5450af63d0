/*
 * Stores keys with integer weights and picks among them: Add appends a pair, SortByWeights puts
 * the heaviest first, and PeekRandomKey draws a key in proportion to its weight.
 */
using System;
using System.Collections.Generic;

namespace GALMEZA.CrossPromo
{
    public class WeightPair<T>
    {
        public T Key;
        public int Weight;
    }

    public static class WeightPairExtensions
    {
        private static readonly Random _random = new Random();

        public static void Add<T>(this List<WeightPair<T>> pairs, T key, int weight)
        {
            pairs.Add(new WeightPair<T> { Key = key, Weight = weight });
        }

        public static void SortByWeights<T>(this List<WeightPair<T>> pairs)
        {
            // Comparing b to a sorts descending; List.Sort is not stable, so equal weights may
            // swap.
            pairs.Sort((a, b) => b.Weight.CompareTo(a.Weight));
        }

        /// <summary>
        /// A key picked at random with the chance of its weight among all weights; the default
        /// (null) when no pair has a positive weight.
        /// </summary>
        public static T PeekRandomKey<T>(this List<WeightPair<T>> pairs)
        {
            var total = 0;
            foreach (var pair in pairs)
            {
                // Negative weights count as zero, so their keys are never picked.
                total += Math.Max(pair.Weight, 0);
            }
            if (total <= 0)
            {
                return default(T);
            }

            var roll = _random.Next(total);
            foreach (var pair in pairs)
            {
                roll -= Math.Max(pair.Weight, 0);
                // Weights 3 and 1 give a total of 4. Rolls 0–2 drop below zero at the first pair,
                // and roll 3 does so only at the second.
                if (roll < 0)
                {
                    return pair.Key;
                }
            }
            return default(T);
        }
    }
}
