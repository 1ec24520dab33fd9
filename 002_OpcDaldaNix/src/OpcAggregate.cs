/*
 * Maps each OpcAggregateType value to the node id of the matching aggregate function under
 * OpcObjectTypes.AggregateFunction. It tests the 37 listed values in turn, and any other value
 * ends in an ArgumentException.
 */
using System;

namespace Opc.DaldaNix
{
    public static class OpcAggregate
    {
        /// <summary>
        /// A linear chain of equality tests where the first match returns. A new enum member must
        /// get its own line here, or calls with it will throw.
        /// </summary>
        public static OpcNodeId GetTypeId(OpcAggregateType type)
        {
            if (type == OpcAggregateType.AnnotationCount) return OpcObjectTypes.AggregateFunction.AnnotationCount;
            if (type == OpcAggregateType.Average) return OpcObjectTypes.AggregateFunction.Average;
            if (type == OpcAggregateType.Count) return OpcObjectTypes.AggregateFunction.Count;
            if (type == OpcAggregateType.Delta) return OpcObjectTypes.AggregateFunction.Delta;
            if (type == OpcAggregateType.DeltaBounds) return OpcObjectTypes.AggregateFunction.DeltaBounds;
            if (type == OpcAggregateType.DurationBad) return OpcObjectTypes.AggregateFunction.DurationBad;
            if (type == OpcAggregateType.DurationGood) return OpcObjectTypes.AggregateFunction.DurationGood;
            if (type == OpcAggregateType.DurationInStateNonZero) return OpcObjectTypes.AggregateFunction.DurationInStateNonZero;
            if (type == OpcAggregateType.DurationInStateZero) return OpcObjectTypes.AggregateFunction.DurationInStateZero;
            if (type == OpcAggregateType.End) return OpcObjectTypes.AggregateFunction.End;
            if (type == OpcAggregateType.EndBound) return OpcObjectTypes.AggregateFunction.EndBound;
            if (type == OpcAggregateType.Interpolative) return OpcObjectTypes.AggregateFunction.Interpolative;
            if (type == OpcAggregateType.Maximum) return OpcObjectTypes.AggregateFunction.Maximum;
            if (type == OpcAggregateType.Maximum2) return OpcObjectTypes.AggregateFunction.Maximum2;
            if (type == OpcAggregateType.MaximumActualTime) return OpcObjectTypes.AggregateFunction.MaximumActualTime;
            if (type == OpcAggregateType.MaximumActualTime2) return OpcObjectTypes.AggregateFunction.MaximumActualTime2;
            if (type == OpcAggregateType.Minimum) return OpcObjectTypes.AggregateFunction.Minimum;
            if (type == OpcAggregateType.Minimum2) return OpcObjectTypes.AggregateFunction.Minimum2;
            if (type == OpcAggregateType.MinimumActualTime) return OpcObjectTypes.AggregateFunction.MinimumActualTime;
            if (type == OpcAggregateType.MinimumActualTime2) return OpcObjectTypes.AggregateFunction.MinimumActualTime2;
            if (type == OpcAggregateType.NumberOfTransitions) return OpcObjectTypes.AggregateFunction.NumberOfTransitions;
            if (type == OpcAggregateType.PercentBad) return OpcObjectTypes.AggregateFunction.PercentBad;
            if (type == OpcAggregateType.PercentGood) return OpcObjectTypes.AggregateFunction.PercentGood;
            if (type == OpcAggregateType.Range) return OpcObjectTypes.AggregateFunction.Range;
            if (type == OpcAggregateType.Range2) return OpcObjectTypes.AggregateFunction.Range2;
            if (type == OpcAggregateType.StandardDeviationPopulation) return OpcObjectTypes.AggregateFunction.StandardDeviationPopulation;
            if (type == OpcAggregateType.StandardDeviationSample) return OpcObjectTypes.AggregateFunction.StandardDeviationSample;
            if (type == OpcAggregateType.Start) return OpcObjectTypes.AggregateFunction.Start;
            if (type == OpcAggregateType.StartBound) return OpcObjectTypes.AggregateFunction.StartBound;
            if (type == OpcAggregateType.TimeAverage) return OpcObjectTypes.AggregateFunction.TimeAverage;
            if (type == OpcAggregateType.TimeAverage2) return OpcObjectTypes.AggregateFunction.TimeAverage2;
            if (type == OpcAggregateType.Total) return OpcObjectTypes.AggregateFunction.Total;
            if (type == OpcAggregateType.Total2) return OpcObjectTypes.AggregateFunction.Total2;
            if (type == OpcAggregateType.VariancePopulation) return OpcObjectTypes.AggregateFunction.VariancePopulation;
            if (type == OpcAggregateType.VarianceSample) return OpcObjectTypes.AggregateFunction.VarianceSample;
            if (type == OpcAggregateType.WorstQuality) return OpcObjectTypes.AggregateFunction.WorstQuality;
            if (type == OpcAggregateType.WorstQuality2) return OpcObjectTypes.AggregateFunction.WorstQuality2;

            // Reached only for values not matched above, for example a cast integer outside the
            // listed members; the exception carries no message or parameter name.
            throw new ArgumentException();
        }
    }
}
