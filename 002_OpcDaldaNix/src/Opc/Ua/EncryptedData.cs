namespace Opc.Ua
{
	/// <summary>
	/// Encapsulates some content together with the name of the algorithm
	/// intended for deciphering it.
	/// </summary>
	public class EncryptedData
	{
		#region Private Fields
		/// <summary>
		/// Neither value is validated. Data keeps the caller's array reference, so later changes to
		/// that array show through.
		/// </summary>
		private string m_algorithm;
		private byte[] m_data;
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="EncryptedData"/> class.
		/// </summary>
		public EncryptedData() { }
		#endregion
		#region Public Properties
		/// <summary>
		/// Gets or sets the encoding algorithm being intended.
		/// </summary>
		/// <value>The algorithm.</value>
		public string Algorithm { get => m_algorithm; set => m_algorithm = value; }
		/// <summary>
		/// Gets or sets the data/content as an array of bytes.
		/// </summary>
		/// <value>The data.</value>
		public byte[] Data { get => m_data; set => m_data = value; }
		#endregion
	}
}
