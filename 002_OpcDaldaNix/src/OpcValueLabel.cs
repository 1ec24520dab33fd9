using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents the source timestamp of the value.
	/// </summary>
	public class OpcValueLabel
	{
		/// <summary>
		/// Optional callback run after every Update, so an owner can see label changes; null when
		/// the label stands alone.
		/// </summary>
		Action<OpcValueLabel> m_update;
		int m_picoseconds;
		DateTime? m_timestamp;

		/// <summary>
		/// Initializes a new instance of <see cref="OpcValueLabel"/>.
		/// </summary>
		public OpcValueLabel()
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="OpcValueLabel"/>
		/// with the specified <paramref name="timestamp"/>.
		/// </summary>
		/// <param name="timestamp">Source timestamp.</param>
		public OpcValueLabel(DateTime timestamp)
		{
			m_timestamp = timestamp;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="OpcValueLabel"/>
		/// with the specified source <paramref name="timestamp"/> and <paramref name="picoseconds" />.
		/// </summary>
		/// <param name="timestamp">Source timestamp.</param>
		/// <param name="picoseconds">High resolution part of the timestamp.</param>
		public OpcValueLabel(DateTime timestamp, int picoseconds)
			: this(timestamp)
		{
			m_picoseconds = picoseconds;
		}

		/// <summary>
		/// Internal constructors attach the owner callback; the public ones never set it, so Update
		/// on those only changes fields.
		/// </summary>
		internal OpcValueLabel(Action<OpcValueLabel> update)
			: this()
		{
			m_update = update;
		}

		internal OpcValueLabel(Action<OpcValueLabel> update, DateTime timestamp, int picoseconds)
			: this(timestamp, picoseconds)
		{
			m_update = update;
		}

		/// <summary>
		/// Gets the high resolution part of the source timestamp.
		/// </summary>
		public int Picoseconds
		{
			get { return m_picoseconds; }
		}

		/// <summary>
		/// Gets the source timestamp.
		/// </summary>
		public DateTime? Timestamp
		{
			get { return m_timestamp; }
		}

		/// <summary>
		/// Returns the string representation of the source timestamp.
		/// </summary>
		/// <returns>The string representation of the source timestamp.</returns>
		public override string ToString()
		{
			// A missing timestamp prints a status text instead of an empty date, so ToString never
			// shows a blank value.
			if (!m_timestamp.HasValue)
				return "BadTimestampNotSupported";

			return String.Format("DateTime: {0}, Picoseconds: {1}",
				m_timestamp,
				m_picoseconds);
		}

		/// <summary>
		/// Updates the value label with the specified source <paramref name="timestamp"/>.
		/// </summary>
		/// <param name="timestamp">The source timestamp to update the label with.</param>
		public void Update(DateTime timestamp)
		{
			// Fields are set before the callback runs, so the owner always reads the new
			// timestamp.
			m_timestamp = timestamp;

			if (m_update != null)
				m_update(this);
		}

		/// <summary>
		/// Updates the value label with the specified source <paramref name="timestamp"/> 
		/// and high resolution part <paramref name="picoseconds"/>.
		/// </summary>
		/// <param name="timestamp">The source timestamp to update the label with.</param>
		/// <param name="picoseconds">The high resolution part of the source timestamp.</param>
		public void Update(DateTime timestamp, int picoseconds)
		{
			// Both parts are set before the callback, so the owner never sees a new timestamp
			// paired with old picoseconds.
			m_timestamp = timestamp;
			m_picoseconds = picoseconds;

			if (m_update != null)
				m_update(this);
		}
	}
}
