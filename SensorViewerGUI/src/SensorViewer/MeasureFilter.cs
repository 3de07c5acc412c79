/*
 * Reduces the newest points of a ZedGraph rolling list to one Y value through interchangeable
 * filter subclasses, each also giving a display name via ToString. The no-filter variant yields
 * NaN, while the moving average takes the mean of the latest finite Y values.
 */
using System;
using System.Linq;
using ZedGraph;

namespace SensorViewer
{
    public abstract class MeasureFilter
    {
        public abstract double Filter(RollingPointPairList aInputData, int aFilterDepth);

        public abstract override string ToString();
    }

    public class MeasureFilterNoFilter : MeasureFilter
    {
        public override double Filter(RollingPointPairList aInputData, int aFilterDepth)
        {
            // NaN means no filtered value, the same result the average gives when it finds no
            // usable point.
            return double.NaN;
        }

        public override string ToString()
        {
            return "No Filter";
        }
    }

    public class MeasureFilterAverage : MeasureFilter
    {
        public override double Filter(RollingPointPairList aInputData, int aFilterDepth)
        {
            int n = aFilterDepth;
            double sum = 0.0;
            int count = 0;

            // Clamps the depth to the points available, so depth 10 over 4 points averages only
            // those 4.
            if (aInputData.Count < n)
            {
                n = aInputData.Count;
            }
            double y;
            // The point pairs are ordered by ascending time, thus iterate from the end 
            for (int i = 0; i < n; i++)
            {
                y = aInputData[aInputData.Count - (1 + i)].Y;
                // Infinite and NaN samples are skipped and not counted, so the values 2, NaN and 4
                // average to 3.
                if (!double.IsInfinity(y) && !double.IsNaN(y))
                { 
                    sum += aInputData[aInputData.Count - (1+i)].Y;
                    count++;
                }
            }

            // A zero or negative depth, an empty list or only invalid points leave count at 0.
            if (count != 0)
            {
                return (sum / count);
            }
            else
            {
                return double.NaN;
            }
        }

        public override string ToString()
        {
            return "Moving Average";
        }
    }
}
