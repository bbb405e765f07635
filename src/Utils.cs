/*
 * Shuffles any array in place using Unity's random generator.
 */
using UnityEngine;

namespace UTIL
{
    public static class Utils
    {
        // Fisher-Yates shuffle in place.
        public static void RandomizeBuiltinArray<T>(T[] array)
        {
            for (int i = array.Length - 1; i > 0; i--)
            {
                // Int Range excludes its maximum, so j covers 0 through i inclusive.
                int j = Random.Range(0, i + 1);
                T temp = array[i];
                array[i] = array[j];
                array[j] = temp;
            }
        }
    }
}
