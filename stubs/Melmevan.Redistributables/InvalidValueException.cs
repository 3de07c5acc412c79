/*
 * Stand-in for the maker's Melmevan.Redistributables library (not to be had): the one exception
 * type ConfigDirectoryFinder throws.
 */
using System;

namespace Melmevan.Redistributables.Exceptions
{
    public class InvalidValueException : Exception
    {
        public InvalidValueException(string message) : base(message)
        {
        }
    }
}
