namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the standard aggregate functions used to read processed history.
    /// </summary>
    public enum OpcAggregateType
    {
        /// <summary>
        /// The AnnotationCount aggregate.
        /// </summary>
        AnnotationCount = 0,
        /// <summary>
        /// The Average aggregate.
        /// </summary>
        Average = 1,
        /// <summary>
        /// The Count aggregate.
        /// </summary>
        Count = 2,
        /// <summary>
        /// The Delta aggregate.
        /// </summary>
        Delta = 3,
        /// <summary>
        /// The DeltaBounds aggregate.
        /// </summary>
        DeltaBounds = 4,
        /// <summary>
        /// The DurationBad aggregate.
        /// </summary>
        DurationBad = 5,
        /// <summary>
        /// The DurationGood aggregate.
        /// </summary>
        DurationGood = 6,
        /// <summary>
        /// The DurationInStateNonZero aggregate.
        /// </summary>
        DurationInStateNonZero = 7,
        /// <summary>
        /// The DurationInStateZero aggregate.
        /// </summary>
        DurationInStateZero = 8,
        /// <summary>
        /// The End aggregate.
        /// </summary>
        End = 9,
        /// <summary>
        /// The EndBound aggregate.
        /// </summary>
        EndBound = 10,
        /// <summary>
        /// The Interpolative aggregate.
        /// </summary>
        Interpolative = 11,
        /// <summary>
        /// The Maximum aggregate.
        /// </summary>
        Maximum = 12,
        /// <summary>
        /// The Maximum2 aggregate.
        /// </summary>
        Maximum2 = 13,
        /// <summary>
        /// The MaximumActualTime aggregate.
        /// </summary>
        MaximumActualTime = 14,
        /// <summary>
        /// The MaximumActualTime2 aggregate.
        /// </summary>
        MaximumActualTime2 = 15,
        /// <summary>
        /// The Minimum aggregate.
        /// </summary>
        Minimum = 16,
        /// <summary>
        /// The Minimum2 aggregate.
        /// </summary>
        Minimum2 = 17,
        /// <summary>
        /// The MinimumActualTime aggregate.
        /// </summary>
        MinimumActualTime = 18,
        /// <summary>
        /// The MinimumActualTime2 aggregate.
        /// </summary>
        MinimumActualTime2 = 19,
        /// <summary>
        /// The NumberOfTransitions aggregate.
        /// </summary>
        NumberOfTransitions = 20,
        /// <summary>
        /// The PercentBad aggregate.
        /// </summary>
        PercentBad = 21,
        /// <summary>
        /// The PercentGood aggregate.
        /// </summary>
        PercentGood = 22,
        /// <summary>
        /// The Range aggregate.
        /// </summary>
        Range = 23,
        /// <summary>
        /// The Range2 aggregate.
        /// </summary>
        Range2 = 24,
        /// <summary>
        /// The StandardDeviationPopulation aggregate.
        /// </summary>
        StandardDeviationPopulation = 25,
        /// <summary>
        /// The StandardDeviationSample aggregate.
        /// </summary>
        StandardDeviationSample = 26,
        /// <summary>
        /// The Start aggregate.
        /// </summary>
        Start = 27,
        /// <summary>
        /// The StartBound aggregate.
        /// </summary>
        StartBound = 28,
        /// <summary>
        /// The TimeAverage aggregate.
        /// </summary>
        TimeAverage = 29,
        /// <summary>
        /// The TimeAverage2 aggregate.
        /// </summary>
        TimeAverage2 = 30,
        /// <summary>
        /// The Total aggregate.
        /// </summary>
        Total = 31,
        /// <summary>
        /// The Total2 aggregate.
        /// </summary>
        Total2 = 32,
        /// <summary>
        /// The VariancePopulation aggregate.
        /// </summary>
        VariancePopulation = 33,
        /// <summary>
        /// The VarianceSample aggregate.
        /// </summary>
        VarianceSample = 34,
        /// <summary>
        /// The WorstQuality aggregate.
        /// </summary>
        WorstQuality = 35,
        /// <summary>
        /// The WorstQuality2 aggregate.
        /// </summary>
        WorstQuality2 = 36
    }
}
