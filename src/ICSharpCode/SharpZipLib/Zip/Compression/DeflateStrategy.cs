namespace ICSharpCode.SharpZipLib.Zip.Compression
{
	/// <summary>
	/// Strategies for deflater
	/// </summary>
	public enum DeflateStrategy
	{
		/// <summary>
		/// Numbering matches zlib's strategy constants: 0 default, 1 filtered, 2 Huffman only.
		/// </summary>
		Default = 0,
		Filtered = 1,
		HuffmanOnly = 2,
	}
}
