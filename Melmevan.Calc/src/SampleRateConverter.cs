/*
 * Changes the sample rate of a block of values by upsampling to an intermediate rate and then
 * downsampling to the target rate. Each stage is a cascaded integrator-comb filter of the given
 * order. The constructor fixes the rates and derives both integer factors from the intermediate
 * rate. ConvertSampleRate runs Upsample and then Downsample, skipping any stage whose factor is 1.
 * Filter state lives in arrays local to each call, so every block starts from zero state. The time
 * methods give the time in seconds of each index at one of the three rates.
 */
using System;

namespace Melmevan.Calc
{
    public class SampleRateConverter
    {
        private readonly int _SourceSampleRate;
        public int SourceSampleRate { get { return _SourceSampleRate; } }

        private readonly int _TargetSampleRate;
        public int TargetSampleRate { get { return _TargetSampleRate; } }

        private readonly int _IntermediateRate;
        public int IntermediateRate { get { return _IntermediateRate; } }

        private readonly int _UpsampleFactor;
        public int UpsampleFactor { get { return _UpsampleFactor; } }

        private readonly int _DownsampleFactor;
        public int DownsampleFactor { get { return _DownsampleFactor; } }

        private readonly int _FilterOrder;
        public int FilterOrder { get { return _FilterOrder; } }

        public SampleRateConverter(int aSourceSampleRate, int aTargetSampleRate, int aFilterOrder)
        {
            _SourceSampleRate = aSourceSampleRate;
            _TargetSampleRate = aTargetSampleRate;
            // The factors are integer quotients, so they are exact only when IntermediateRate is a
            // multiple of both rates; with 7056000 for 44100 to 48000 they are 160 and 147, and
            // 441 source samples become 70560 and then 480.
            _IntermediateRate = PrimeFactors.LCM(_SourceSampleRate, _TargetSampleRate);
            _UpsampleFactor = _IntermediateRate / _SourceSampleRate;
            _DownsampleFactor = _IntermediateRate / _TargetSampleRate;
            _FilterOrder = aFilterOrder;
        }

        public double[] GetSourceTime(int aNSamples)
        {
            var aSourceTime = new double[aNSamples];
            for (var i = 0; i < aNSamples; i++)
            {
                // The cast to double keeps the division from truncating to 0; at a rate of 48000,
                // index 3 maps to 3/48000 seconds.
                aSourceTime[i] = (double)i / _SourceSampleRate;
            }
            return aSourceTime;
        }

        public double[] GetTargetTime(int aNSamples)
        {
            var aTargetTime = new double[aNSamples];
            for (var i = 0; i < aNSamples; i++)
            {
                aTargetTime[i] = (double)i / _TargetSampleRate;
            }
            return aTargetTime;
        }

        public double[] GetIntermediateTime(int aNSamples)
        {
            var aIntermediateTime = new double[aNSamples];
            for (var i = 0; i < aNSamples; i++)
            {
                aIntermediateTime[i] = (double)i / _IntermediateRate;
            }
            return aIntermediateTime;
        }

        public double[] ConvertSampleRate(double[] aSourceValues)
        {
            // A stage with factor 1 is skipped and its input array passes through, so when both
            // factors are 1 the caller gets back its own array.
            var aIntermediateValues = _UpsampleFactor > 1 ? Upsample(aSourceValues) : aSourceValues;
            var aTargetValues = _DownsampleFactor > 1 ? Downsample(aIntermediateValues) : aIntermediateValues;
            return aTargetValues;
        }

        public double[] Upsample(double[] aSourceValues)
        {
            double[] aUpsampledValues;
            var nSource = aSourceValues.Length;
            var nUpsampled = nSource * _UpsampleFactor;
            aUpsampledValues = new double[nUpsampled];

            var integratorHistory = new double[_FilterOrder];
            var combHistory = new double[_FilterOrder];
            var gainCorrection = Math.Pow(_UpsampleFactor, _FilterOrder - 1);

            for (var iSource = 0; iSource < nSource; iSource++)
            {
                var bStackedValue = aSourceValues[iSource];
                // This first cascade takes differences: each stage outputs its input minus that
                // stage's previous input.
                for (var iFilter = 0; iFilter < _FilterOrder; iFilter++)
                {
                    var bCurrentIntegratorValue = bStackedValue;
                    bStackedValue -= integratorHistory[iFilter];
                    integratorHistory[iFilter] = bCurrentIntegratorValue;
                }
                // Each source sample enters the accumulating stages only in the first of its U
                // output slots, with zero in the rest, so order 1 repeats each value U times; with
                // order 2, U = 2 and constant input 1, the outputs after dividing by the gain of 2
                // are 0.5, 1, 1, 1.
                for (var iUpsampled = 0; iUpsampled < _UpsampleFactor; iUpsampled++)
                {
                    var bOverallCombValue = iUpsampled > 0 ? 0.0 : bStackedValue;
                    for (var iFilter = 0; iFilter < _FilterOrder; iFilter++)
                    {
                        bOverallCombValue += combHistory[iFilter];
                        combHistory[iFilter] = bOverallCombValue;
                    }
                    aUpsampledValues[iSource * _UpsampleFactor + iUpsampled] = bOverallCombValue / gainCorrection;
                }
            }

            return aUpsampledValues;
        }

        public double[] Downsample(double[] aSourceValues)
        {
            double[] aDownsampledValues;
            var nSource = aSourceValues.Length;
            // Index 0 is kept, so the slot count rounds up. For example, 10 samples with R=5
            // keep indices 0 and 5, and 11 samples keep indices 0, 5 and 10.
            var nDownsampled = (nSource + _DownsampleFactor - 1) / _DownsampleFactor;
            aDownsampledValues = new double[nDownsampled];

            var integratorHistory = new double[_FilterOrder];
            var combHistory = new double[_FilterOrder];
            // Every input passes through the running sums, but differences are taken only at kept
            // indices, so each comb delay spans D inputs; dividing by D to the power N gives unit
            // gain after start-up, as with order 1, D = 2 and input 1, 1, 1, 1, which yields 0.5
            // then 1.
            var gainCorrection = Math.Pow(_DownsampleFactor, _FilterOrder);

            for (var iSource = 0; iSource < nSource; iSource++)
            {
                var bStackedValue = aSourceValues[iSource];
                for (var iFilter = 0; iFilter < _FilterOrder; iFilter++)
                {
                    bStackedValue += integratorHistory[iFilter];
                    integratorHistory[iFilter] = bStackedValue;
                }

                if (iSource % _DownsampleFactor == 0)
                {
                    var bOverallCombValue = bStackedValue;
                    for (var iFilter = 0; iFilter < _FilterOrder; iFilter++)
                    {
                        var bCurrentCombValue = bOverallCombValue;
                        bOverallCombValue -= combHistory[iFilter];
                        combHistory[iFilter] = bCurrentCombValue;
                    }
                    // iSource is a multiple of D here, so the division gives an exact slot within
                    // the rounded-up length.
                    aDownsampledValues[iSource / _DownsampleFactor] = bOverallCombValue / gainCorrection;
                }
            }
            return aDownsampledValues;
        }
    }
}
