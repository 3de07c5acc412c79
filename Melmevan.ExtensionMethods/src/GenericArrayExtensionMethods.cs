using System;

namespace Melmevan.ExtensionMethods
{
    public static class GenericArrayExtensionMethods
    {
        /// <summary>
        /// Inits the array to a given aInitValue.
        /// </summary>
        /// <typeparam name="T">A generic type</typeparam>
        /// <param name="array">This array.</param>
        /// <param name="aInitValue">The a init value.</param>
        /// <returns></returns>
        public static T[] InitArray<T>(this T[] array, T aInitValue)
        {
            // Fills in place and returns the same array so calls can be chained; an empty array is
            // returned untouched.
            for (var i = 0; i <= array.Length - 1; i++)
            {
                // For reference types every slot holds the same instance.
                array[i] = aInitValue;
            }

            return array;
        }

        /// <summary>
        /// Arrays filled with values given by an external function named aElementCreator.
        /// </summary>
        /// <typeparam name="T">Generic Type</typeparam>
        /// <param name="array">This array.</param>
        /// <param name="aElementCreator">A function to be called to fill each element.</param>
        /// <returns>A filled array.</returns>
        public static T[] InitArrayFromFunction<T>(this T[] array, Func<int, T> aElementCreator)
        {
            // The creator receives each index, so slot i holds aElementCreator(i).
            for (var i = 0; i <= array.Length - 1; i++)
            {
                array[i] = aElementCreator(i);
            }

            return array;
        }

        /// <summary>
        /// Gets a subarray of a given fixed length starting from startIndex (see below).
        /// Throws an IndexOutOfRangeException if the given subrange does not fit into the original array. 
        /// Example: ExtractSubArray([0][1][2][3][4][5][6][7],5,3) = [5][6][7]
        /// </summary>
        /// <typeparam name="T">Array type</typeparam>
        /// <param name="array">This array.</param>
        /// <param name="startIndex">Index of the start in the array.</param>
        /// <param name="length">Size of the subarray to return.</param>
        /// <returns>An array of size "length".</returns>
        /// <exception cref="System.IndexOutOfRangeException"></exception>
        public static T[] ExtractSubArray<T>(this T[] array, int startIndex, int length)
        {
            if (startIndex < 0)
            {
                throw new IndexOutOfRangeException(string.Format("Start index {0} must be >= 0", startIndex));
            }

            // This runs before the length check, so a zero-length extract still needs a start
            // inside the array; on an empty array every call throws.
            if (startIndex >= array.Length)
            {
                throw new IndexOutOfRangeException(string.Format("Start index {0} must be < than array size {1}", startIndex, array.Length));
            }

            if (length < 0)
            {
                // A negative length is an argument error, while an out-of-range start is an
                // IndexOutOfRangeException.
                throw new ArgumentException("Length of array to extract must be >= 0");
            }

            // The range must end inside the array; for length 8, start 5 and length 3 end exactly
            // at 8 and pass.
            if (startIndex + length > array.Length)
            {
                throw new IndexOutOfRangeException(string.Format("Not enough elements in the array of size {0} to extract {1} elements starting at {2}", array.Length, length, startIndex));
            }

            var result = new T[length];

            for (var i = 0; i < length; i++)
            {
                result[i] = array[startIndex + i];
            }

            return result;
        }

        public static bool[] LogicalAndArray(this bool[] aArrayA, bool[] aArrayB)
        {
            // Both arrays must have the same length; a null second array throws
            // NullReferenceException here.
            if (!(aArrayA.Length == aArrayB.Length))
            {
                throw new ArgumentException(string.Format("aArrayA.Length ({0}) and aArrayB.Length({1}) are not of the same.", aArrayA.Length, aArrayB.Length));
            }

            var result = new bool[aArrayA.Length];

            for (var index = 0; index < aArrayA.Length; index++)
            {
                // The non-short-circuit & reads both elements, which gives the same result as &&
                // for bools.
                result[index] = aArrayA[index] & aArrayB[index];
            }

            return result;
        }

        public static bool[] LogicalOrArray(this bool[] aArrayA, bool[] aArrayB)
        {
            // The same equal-length rule as the AND variant applies.
            if (!(aArrayA.Length == aArrayB.Length))
            {
                throw new ArgumentException(string.Format("aArrayA.Length ({0}) and aArrayB.Length({1}) are not of the same.", aArrayA.Length, aArrayB.Length));
            }

            var result = new bool[aArrayA.Length];

            for (var index = 0; index < aArrayA.Length; index++)
            {
                result[index] = aArrayA[index] | aArrayB[index];
            }

            return result;
        }


        public static T[][] ToJaggedArray<T>(this T[,] twoDimensionalArray)
        {
            var rowsFirstIndex = twoDimensionalArray.GetLowerBound(0);
            var rowsLastIndex = twoDimensionalArray.GetUpperBound(0);
            // Lengths come from the bounds, so arrays that do not start at index 0 also work;
            // bounds 2 to 4 give 3 rows.
            var numberOfRows = rowsLastIndex + 1 - rowsFirstIndex;

            var columnsFirstIndex = twoDimensionalArray.GetLowerBound(1);
            var columnsLastIndex = twoDimensionalArray.GetUpperBound(1);
            var numberOfColumns = columnsLastIndex + 1 - columnsFirstIndex;

            var jaggedArray = new T[numberOfRows][];

            for (var i = 0; i < numberOfRows; i++)
            {
                jaggedArray[i] = new T[numberOfColumns];
                for (var j = 0; j < numberOfColumns; j++)
                {
                    // The source is offset by its lower bounds, so the jagged result always starts
                    // at index 0.
                    jaggedArray[i][j] = twoDimensionalArray[i + rowsFirstIndex, j + columnsFirstIndex];
                }
            }

            return jaggedArray;
        }

    }
}
