/*
 * Throttles how often the base class's license status check runs, using elapsed time from a
 * stopwatch started at construction. The first GetStatus call sets a schedule based on
 * license.j(). Either the next check falls one hour out, or it falls 30 minutes out and a 23-call
 * limit is also set. Between checks GetStatus returns 0 without consulting the base. A base result
 * of 0 reschedules, while a non-zero result leaves the schedule due so the next call checks again.
 */
using System;
using System.Diagnostics;


[Preserve]
internal sealed class BackoffPolicy : LicenseErrorFactory
{
    private readonly Random limitRandom;
    private readonly Random intervalRandom;
    private readonly Stopwatch stopwatch;
    private long callCount;
    private long? callLimit;
    private long? nextCheckTime;

    public BackoffPolicy() : this((ExceptionCallback) null)
    {
    }

    public BackoffPolicy(ExceptionCallback callback) : base(callback)
    {
        this.limitRandom = new Random();
        this.intervalRandom = new Random();
        this.stopwatch = Stopwatch.StartNew();
    }

    public override FilterResult GetStatus(LicenseInfo license)
    {
        FilterResult result = 0;

        // Locking on the license serializes the schedule and counter updates for callers that
        // share that license object.
        lock (license)
        {
            this.Initialize(license);

            if (this.IsCheckDue())
            {
                result = base.GetStatus(license);

                if (result == 0)
                {
                    this.Reschedule();
                }
            }

            return result;
        }
    }

    private bool IsCheckDue()
    {
        var elapsed = this.stopwatch.ElapsedMilliseconds;

        // The counter advances only when the time test fails, because || short-circuits. With a
        // limit of 23, the 23rd call inside the window triggers a check.
        return (elapsed >= this.nextCheckTime)
            || (this.callLimit != null && ++this.callCount >= this.callLimit);
    }

    private void Initialize(LicenseInfo license)
    {
        // Runs once per instance; later calls skip it because nextCheckTime has been set.
        if (this.nextCheckTime == null && this.callLimit == null)
        {
            long elapsed = this.stopwatch.ElapsedMilliseconds;

            if (license == null || license.j())
            {
                this.nextCheckTime = elapsed + (60 * 60 * 1000);
            }
            else
            {
                this.nextCheckTime = elapsed + (30 * 60 * 1000);
                this.callLimit = 23;
            }
        }
    }

    private void Reschedule()
    {
        // Random.Next's upper bound is exclusive, so the interval is 53 to 66 minutes; 60 gives
        // 3,600,000 ms.
        var interval = this.intervalRandom.Next(53, 67) * 60L * 1000L;
        var elapsed = this.stopwatch.ElapsedMilliseconds;
        this.nextCheckTime = elapsed + interval;

        if (this.callLimit != null)
        {
            // A new limit of 29 to 46 calls is drawn only when a limit was set at initialization.
            // The counter restarts from 0.
            var limit = limitRandom.Next(29, 47);
            this.callLimit = limit;
            this.callCount = 0;
        }
    }
}
