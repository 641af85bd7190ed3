/*
 * Stores sound samples as raw byte arrays indexed by handle and wraps any one of them in an
 * in-memory PCM WAVE file. Samples are appended at the end, so a sample's handle is its position
 * in the array. GetSampleWaveStream writes a RIFF header with an 18-byte fmt chunk, then the
 * sample bytes, then goes back to fill in the two size fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SharpMod
{
    public class WaveTable
    {
		/// <summary>
		///	The array of waveform samples
		/// </summary>
		public Byte[][] Samples
		{
			get;
			set;
		}

		/// <summary>
		///	Initializes a new instance of the WaveTable class.
		///	No active samples is loaded.
		/// </summary>
		public WaveTable()
		{
			// Starts as an empty array rather than null, so Length checks and AddSample work
			// before any sample exists.
			Samples = new Byte[0][];
		}

		/// <summary>
		///	Returns the sample associated with the given handle.
		///	Handles tell the location of the sample in the sample array.
		/// </summary>
		/// <param name="handle">An integer value specifiying which sample to retrieve</param>
		/// <returns>A byte array containing the sample bytes</returns>
		public Byte[] GetSample(int handle)
		{
			Byte[] sample = null;

			// A handle at or past the end returns null instead of throwing.
			if (handle < Samples.Length)
			{
				sample = Samples[handle];
			}

			return sample;
		}

		/// <summary>
		///	Adds a sample to the end of the sample bank.
		/// </summary>
		/// <param name="sampleBytes">The raw sample bytes</param>
		/// <param name="handle">The handle associated with the raw sample bytes</param>
		public void AddSample(Byte[] sampleBytes, int handle)
		{
			// Copies the whole bank into a list and back, so each add costs time in proportion to
			// the bank size; the new sample's handle equals the previous Length.
			List<Byte[]> samples = new List<byte[]>(Samples);

			samples.Add(sampleBytes);

			Samples = samples.ToArray();
		}

		/// <summary>
		///	Returns the sample for the specified sample item handle in a wave stream
		///	</summary>
		/// <returns>A wave stream containing the WaveTable sample</returns>
		public Stream GetSampleWaveStream(int handle, int sampleRate, int bits, int channels)
		{
			MemoryStream stream = new MemoryStream();

			//The info provided in this method is for 18-byte wave headers

			short frame = (short)(channels * (bits / 8));
			// Example: 2 channels of 16 bits give a 4-byte frame, so at 22050 Hz the byte rate is
			// 88200.
			int byteRate = sampleRate * frame;

			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				//Riff chunkID, the four byte ascii code: RIFF
				writer.Write(new char[] { 'R', 'I', 'F', 'F' });

				//Size of the entire file; is 'pad' if the file is not yet fully loaded
				writer.Write(0);//Pad is chosen to be '0'

				//Wave chunkID, the four byte ascii code: 'WAVE'
				writer.Write(new char[] { 'W', 'A', 'V', 'E' });

				//'fmt ' subchunk ID
				writer.Write(new char[] { 'f', 'm', 't', ' ' });

				//Size of WAVE header
				writer.Write(18);

				//Microsoft WAVE code: 1 -> PCM
				writer.Write((short)1);

				//Number of channels
				writer.Write((short)channels);

				//Sample rate mostly transferred from mod, we can also use a predefined sampling rate
				writer.Write(sampleRate);

				//ByteRate
				writer.Write(byteRate);

				//Block Align number of bytes (for all channels) in a PCM frame
				writer.Write(frame);

				//Bits/sample
				writer.Write((short)bits);

				//New WAVE header, it updates the original WAVE 16 byte header. This inclusion makes the wave headers 18 bytes long
				writer.Write((short)0);

				//DATA subchunkID
				writer.Write(new char[] { 'd', 'a', 't', 'a' });

				//store current position for updating size pad area value
				long position = stream.Position;
				//The size of the sample, pad it for now
				writer.Write(0);//Pad write for now, we'll fix it later to its actual value

				//the actual sample written at last!!
				writer.Write(Samples[handle], 0, Samples[handle].Length);

				//now, go back and fix the pad (as required in the RIFF format) to the actual file
				writer.Flush();
				// The header before the data is 46 bytes, and the RIFF size at offset 4 counts
				// everything after the first 8 bytes; a 100-byte sample gives a stream length of
				// 146 and a RIFF size of 138.
				writer.Seek(4, SeekOrigin.Begin);
				writer.Write((Int32)(stream.Length - 8));
				// position is 42, the offset of the data size field, recorded just after 'data'
				// was written.
				writer.Seek((int)position, SeekOrigin.Begin);
				writer.Write(Samples[handle].Length);

				// Disposing the writer at the end of the using block closes the first stream, so a
				// new stream over its bytes, starting at position 0, is returned instead.
				stream = new MemoryStream(stream.ToArray());
			}

			return stream;
		}

    }


}
