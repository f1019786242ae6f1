using System;
using System.IO;

namespace SyriFen.PIM.InteropServices
{
	/// <summary>
	/// A read-only view of a shared stream with a position of its own. Several overlays may read
	/// one stream: each read seeks the stream to the overlay's position under the shared lock.
	/// </summary>
	public class OverlayStream : Stream
	{
		private readonly object sync;
		private readonly Stream stream;
		private long position;

		public OverlayStream(object sync, Stream stream)
		{
			if (sync == null)
				throw new ArgumentNullException("sync");
			if (stream == null)
				throw new ArgumentNullException("stream");

			this.sync = sync;
			this.stream = stream;
			this.position = stream.Position;
		}

		public override bool CanRead
		{
			get { return stream.CanRead; }
		}

		public override bool CanSeek
		{
			get { return stream.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get
			{
				lock (sync)
				{
					return stream.Length;
				}
			}
		}

		public override long Position
		{
			get { return position; }
			set { Seek(value, SeekOrigin.Begin); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			lock (sync)
			{
				stream.Position = position;
				int read = stream.Read(buffer, offset, count);
				position += read;
				return read;
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			long target;
			switch (origin)
			{
				case SeekOrigin.Begin:
					target = offset;
					break;
				case SeekOrigin.Current:
					target = position + offset;
					break;
				default:
					target = Length + offset;
					break;
			}
			if (target < 0)
				throw new IOException("An attempt was made to move the position before the beginning of the stream.");
			position = target;
			return position;
		}

		public override void Flush()
		{
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}
	}
}
