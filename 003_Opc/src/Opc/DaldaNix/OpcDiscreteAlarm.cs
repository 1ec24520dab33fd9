using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents an alarm condition for a discrete value.
	/// </summary>
	/// <seealso cref="IOpcAlarmCondition"/>
	public class OpcDiscreteAlarm : OpcAlarmCondition
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="OpcDiscreteAlarm"/> class with the
		///     <paramref name="dataStore"/> context.
		/// </summary>
		/// <param name="dataStore">
		///     The context used by the alarm.
		/// </param>
		/// <exception cref="ArgumentException">
		///     <code>dataStore</code> is disposed.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		///     <code>dataStore</code> is null.
		/// </exception>
		[Android.Runtime.Preserve]
		public OpcDiscreteAlarm(IOpcReadOnlyNodeDataStore dataStore)
			: base(dataStore)
		{ }
	}
}
