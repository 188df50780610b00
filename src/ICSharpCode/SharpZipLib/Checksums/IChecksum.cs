namespace ICSharpCode.SharpZipLib.Checksums
{
	/// <summary>
	/// Interface to compute a data checksum used by checked input/output streams.
	/// </summary>
	public interface IChecksum
	{
		/// <summary>
		/// Returns the data checksum computed so far.
		/// </summary>
		long Value
		{
			// Value is a long, so an unsigned 32-bit checksum fits without a sign. Reset returns
			// it to its starting value.
			get;
		}

		/// <summary>
		/// Resets the data checksum as if no update was ever called.
		/// </summary>
		void Reset();

		/// <summary>
		/// Adds one byte to the data checksum.
		/// </summary>
		void Update(int bval);

		/// <summary>
		/// Updates the data checksum with the bytes taken from the array.
		/// </summary>
		void Update(byte[] buffer);

		/// <summary>
		/// Adds the byte array to the data checksum.
		/// </summary>
		void Update(byte[] buf, int off, int len);
	}
}
