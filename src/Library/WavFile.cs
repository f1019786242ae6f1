using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SyriFen.Library
{
	/// <summary>
	/// Provides methods for manipulating wav files
	/// </summary>
	public partial class WavFile
	{
        /// <summary>
		/// RIFF header struct
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct RIFFChunk
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] riff; //should always be "RIFF"
			public int length; //length of the file
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] wave; //should always be "WAVE"
		}

		/// <summary>
		/// Format header struct
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct FormatHeader
		{
			/// <summary>
			/// Eight chars cover both the four-char chunk id and its four-byte size field, so the
			/// string also carries that size.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public char[] formatHeader; //should always be "fmt "
			public short audioFormat;
			public short numOfChannels;
			public int sampleRate;
			public int avgBytesPerSecond;
			public short bytesPerSample;
			/// <summary>
			/// For example 16 bits and 2 channels give 16 / 8 * 2 = 4 bytes per sample.
			/// </summary>
			public short bitsPerSample; //this number over 8 times numOfChannels is bytesPerSample
		}

		/// <summary>
		/// Data chunk struct
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct DataChunk
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] data; //should always be "data"
			public int length;
		}

		/// <summary>
		/// Converts a buffer of memory to a struct
		/// </summary>
		/// <param name="anytype">the struct type</param>
		/// <returns>the deserialized object</returns>
		private static object RawDeserializeEx(Byte[] rawdatas, Type anytype) 
		{
			int rawsize = Marshal.SizeOf(anytype);
			// A short read leaves the buffer zero-filled rather than shorter, so this only catches
			// an undersized buffer.
			if(rawsize > rawdatas.Length)
			{
				return null;
			}
			// Pinned so the address stays fixed while PtrToStructure copies from it.
			GCHandle handle = GCHandle.Alloc(rawdatas, GCHandleType.Pinned);
			IntPtr buffer = handle.AddrOfPinnedObject();
			object retobj = Marshal.PtrToStructure(buffer, anytype);
			handle.Free();
			return retobj;
		}

		/// <summary>
		/// Converts a struct to a memory buffer
		/// </summary>
		/// <param name="anything">the struct</param>
		/// <returns>the serialized data</returns>
		private static byte[] RawSerializeEx(Object anything) 
		{
			int rawsize = Marshal.SizeOf(anything);
			byte[] rawdatas = new Byte[rawsize];
			GCHandle handle = GCHandle.Alloc(rawdatas, GCHandleType.Pinned);
			IntPtr buffer = handle.AddrOfPinnedObject();
			Marshal.StructureToPtr(anything, buffer, false);
			handle.Free();
			return rawdatas;
		}

		/// <summary>
		/// Checks to see if a file is a wav file
		/// </summary>
		/// <param name="filePath">the path of the file</param>
		/// <returns>true if the file is a wav file</returns>
		public static bool IsWavFile(string filePath)
		{
			FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				// RIFFChunk is 12 bytes: four chars, an int, four chars, with Pack = 1.
				byte[] rbytes = new Byte[Marshal.SizeOf(typeof(RIFFChunk))];
				fs.Read(rbytes, 0, rbytes.Length);
				RIFFChunk chunk = (RIFFChunk) RawDeserializeEx(rbytes, typeof(RIFFChunk));
				// An empty or short file leaves zeros in the buffer and fails this comparison,
				// returning false.
				if(new string(chunk.riff) != "RIFF" || new string(chunk.wave) != "WAVE")
				{
					return false;
				}
			}
			finally
			{
				fs.Close();
			}
			return true;
		}

		/// <summary>
		/// Gets the format header data from a wav file
		/// </summary>
		/// <param name="filePath">the path of the file</param>
		/// <returns>the format header</returns>
		public static FormatHeader GetFormatHeader(string filePath)
		{
			FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				byte[] rbytes = new Byte[Marshal.SizeOf(typeof(RIFFChunk))];
				fs.Read(rbytes, 0, rbytes.Length);
				RIFFChunk chunk = (RIFFChunk) RawDeserializeEx(rbytes, typeof(RIFFChunk));
				if(new string(chunk.riff) != "RIFF" || new string(chunk.wave) != "WAVE")
				{
					throw new Exception("Not a valid wav file!");
				}
				// Reads directly after the RIFF header, so any chunk placed before "fmt " is read
				// as the format header.
				rbytes = new Byte[Marshal.SizeOf(typeof(FormatHeader))];
				fs.Read(rbytes, 0, rbytes.Length);
				FormatHeader fmt = (FormatHeader) RawDeserializeEx(rbytes, typeof(FormatHeader));
				return fmt;
			}
			finally
			{
				fs.Close();
			}
		}
	}
}
