/*
 * Produces primes lazily and uses them for trial-division factorisation, from which GCD and LCM
 * are derived. The enumerator first replays the primes cached in a static list shared by all
 * instances. It then tests numbers above _LastChecked and appends each new prime to that list.
 * GetPrimeFactors walks this sequence in ascending order, so factor lists come out sorted, which
 * the merge in GCD relies on.
 */
using System;
using System.Collections.Generic;

namespace Melmevan.Calc
{
    /// <summary>
    /// Caluculate the prime factors of a given value,<br/>
    /// as well as the greater common divider, between two given values
    /// and the smallest common multiplier.
    /// </summary>
    public class PrimeFactors : IEnumerable<Int32>
    {
        /// <summary>
        /// Static, so primes found through any instance are seen by all instances.
        /// </summary>
        private static readonly List<Int32> _Primes = new List<int>();
        /// <summary>
        /// The last candidate tested by this instance; the enumerator continues from the last cached prime.
        /// </summary>
        private int _LastChecked;

        public PrimeFactors()
        {
            if (_Primes.Count == 0)
                _Primes.Add(2);
        }

        private bool IsPrime(int aCheckValue)
        {
            bool isPrime = true;
            foreach (int prime in _Primes)
            {
                // Only primes not above the square root of the candidate count as divisors. For
                // example, 9 is rejected by 3 because 3 <= 3, while a cached prime equal to the
                // candidate does not reject it.
                if (aCheckValue % prime == 0 && prime <= Math.Sqrt(aCheckValue))
                {
                    isPrime = false;
                    break;
                }
            }
            return isPrime;
        }

        public IEnumerator<int> GetEnumerator()
        {
            foreach (var prime in _Primes)
            {
                yield return prime;
            }

            // The list is extended only after the foreach above has finished, so it is not
            // modified while being enumerated.
            _LastChecked = _Primes[_Primes.Count - 1];
            while (_LastChecked < Int32.MaxValue)
            {
                _LastChecked++;
                if (IsPrime(_LastChecked))
                {
                    _Primes.Add(_LastChecked);
                    yield return _LastChecked;
                }
            }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Datermines the prime factors of a given value
        /// </summary>
        /// <param name="aValue">the value for which you want to know the prime factors</param>
        /// <returns>list of prime factors</returns>
        public static IEnumerable<Int32> GetPrimeFactors(Int32 aValue, PrimeFactors aPrimeFactors)
        {
            List<Int32> aPrimeFactorsList = new List<Int32>();
            // 0 is divisible by every prime, so it has no factorisation; it gives an empty list.
            if (aValue == 0) { return aPrimeFactorsList; }

            // Divides out each prime as often as it goes, so factors come out ascending with
            // repeats: 12 gives 2, 2, 3.
            foreach (Int32 prime in aPrimeFactors)
            {
                while (aValue % prime == 0)
                {
                    aValue = aValue / prime;
                    aPrimeFactorsList.Add(prime);
                }
                // Stops the otherwise long-running prime sequence once the value is fully
                // factored; a value of 1 gives an empty list.
                if (aValue == 1) { break; }
            }

            return aPrimeFactorsList;
        }

        /// <summary>
        /// Calculates the greates comon divider between two given values.
        /// This do not considres 1 as a prime factor.
        /// </summary>
        /// <param name="aA"></param>
        /// <param name="aB"></param>
        /// <returns></returns>
        public static int GCD(int aA, int aB)
        {
            // 0 has no prime factors to merge: gcd(0, x) = x.
            if (aA == 0 || aB == 0) { return aA + aB; }
            PrimeFactors fact = new PrimeFactors();
            // Both calls share fact, so the second call reuses the primes found by the first.
            IEnumerable<Int32> primeFactA = GetPrimeFactors(aA, fact);
            IEnumerable<Int32> primeFactB = GetPrimeFactors(aB, fact);

            int gcd = 1;
            IEnumerator<Int32> enumA = primeFactA.GetEnumerator();
            IEnumerator<Int32> enumB = primeFactB.GetEnumerator();
            enumA.Reset();
            enumB.Reset();
            // A value of 1 has no prime factors, so the gcd is 1.
            if (!enumA.MoveNext() || !enumB.MoveNext()) { return gcd; }

            // Merges the two ascending lists. It advances whichever side holds the smaller factor,
            // multiplies in equal factors and advances both. 12 (2,2,3) and 18 (2,3,3) match on 2
            // and then 3, giving 6; running out of either list returns the product so far.
            while ((true))
            {
                while (enumA.Current > enumB.Current)
                {
                    if (!enumB.MoveNext()) { return gcd; }
                }
                while (enumA.Current < enumB.Current)
                {
                    if (!enumA.MoveNext()) { return gcd; }
                }
                while (enumA.Current == enumB.Current)
                {
                    gcd *= enumA.Current;
                    if (!enumA.MoveNext() || !enumB.MoveNext()) { return gcd; }
                }
            }
        }

        /// <summary>
        /// Calculates the smallest common multiple between two given values.
        /// </summary>
        /// <param name="aA"></param>
        /// <param name="aB"></param>
        /// <returns></returns>
        public static int LCM(int aA, int aB)
        {
            // Dividing before multiplying keeps the intermediate value smaller: 4 and 6 give 4 / 2
            // * 6 = 12.
            return aA / GCD(aA, aB) * aB;
        }
    }
}
