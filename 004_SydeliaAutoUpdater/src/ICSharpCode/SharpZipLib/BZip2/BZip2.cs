using System;
using System.IO;

namespace ICSharpCode.SharpZipLib.BZip2
{
	/// <summary>
	/// Holds only static helpers. The private constructor prevents instances.
	/// </summary>
	public sealed class BZip2
	{
		private BZip2() {}
		
		/// <summary>
		/// Decompress the <paramref name="inStream"/> writing
		/// uncompressed data to the <paramref name="outStream"/>
		/// </summary>
		/// 
		/// <param name="inStream">
		/// A bzip2 compressed input stream.  Compressed data
		/// to extract
		/// </param>
		///
		/// <param name="outStream">
		/// Uncompressed output stream.
		/// </param>
		public static void Decompress(Stream inStream, Stream outStream)
		{	
			// Both streams are checked before anything is read or disposed.
			if ( inStream == null ) {
				throw new ArgumentNullException("inStream");
			}
			
			if ( outStream == null ) {
				throw new ArgumentNullException("outStream");
			}
			
			// Disposes outStream when done, so the caller's output stream is closed after
			// decompression.
			using ( outStream ) {
				using ( BZip2InputStream bzipInput = new BZip2InputStream(inStream) ) {
					// Copies one byte at a time until ReadByte returns -1 at end of stream.
					int readValue = bzipInput.ReadByte();
					while ( readValue != -1 ){
						outStream.WriteByte((byte)readValue );
						readValue = bzipInput.ReadByte();
					}
				}
			}
		}
		
		/// <summary>
		/// Compress the <paramref name="inStream"/> writing
		/// compressed data to the <paramref name="outStream"/>
		/// </summary>
		/// 
		/// <param name="inStream">
		/// An uncompressed input stream.  Source data to compress
		/// </param>
		///
		/// <param name="outStream">
		/// A bzip2 compressed output stream.
		/// </param>
		///
		/// <param name="blockSize">
		/// block size (1-9)*100k.  9 is the best compression
		/// and also uses more memory.
		/// </param>
		///
		/// <remarks>This is a rewrite of the inelegant CBZip2OutputStream compress algorithm.</remarks>
		public static void Compress(Stream inStream, Stream outStream, int blockSize)
		{			
			if ( inStream == null ) {
				throw new ArgumentNullException("inStream");
			}
			
			if ( outStream == null ) {
				throw new ArgumentNullException("outStream");
			}
			
			// Unlike Decompress, this disposes inStream, the stream passed in for reading.
			// Compressed bytes are written through bzipOutput, which is disposed before inStream.
			using ( inStream ) {
				using ( BZip2OutputStream bzipOutput = new BZip2OutputStream(outStream, blockSize) ) {
					
					for ( int readValue = inStream.ReadByte(); readValue != -1; readValue = inStream.ReadByte() ){
						bzipOutput.WriteByte((byte)readValue);
					}	
				}		
			}
		}
	}
}
