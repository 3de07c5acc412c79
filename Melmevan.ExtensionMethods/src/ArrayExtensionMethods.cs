using System;

namespace Melmevan.ExtensionMethods {
    public static class ArrayExtensionMethods {
        /// <summary>
        /// Copies the elements of the array into a new one. 
        /// The new array contains the exact same amount of data as the original array. 
        /// If the new array is greater in size, it gets filled with the default 
        /// value elements of the corresponding type. If it is smaller, the array is 
        /// restricted to the new data size.
        /// </summary>
        /// <typeparam name="T">The type of elements the array contains</typeparam>
        /// <param name="data">The array to copy and resize</param>
        /// <param name="newLength">The targeted size of the new copy</param>
        /// <returns></returns>
        public static T[] CopyResize<T>(this T[] data, int newLength) {
            var result = new T[newLength];

            // Only the overlapping prefix is copied, so shrinking drops the tail and growing keeps
            // every original element at its index.
            for (int i = 0; i < Math.Min(data.Length, newLength); i++) {
                result[i] = data[i];
            }

            // A new array already holds default values, so this loop changes nothing; with
            // newLength 5 from length 3, indexes 3 and 4 are default.
            for (int i = Math.Min(data.Length, newLength); i < newLength; i++) {
                result[i] = default(T);
            }

            return result;
        }
    }
}
