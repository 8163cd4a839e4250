using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Threading;


namespace BetterLists
{
    /// <summary>
    /// A stream which supports multi-threading reading and writing. Reading and writing is halted while
    /// the other operation is in progress.
    /// 
    /// Note: the supplied buffer size must be larger than any buffer size used for reading/writing.
    /// Additionally, the internal count of this object (both position and the internal buffer pointers)
    /// may overflow or not be the actual size of the stream. This inherent restriction is necessary
    /// in certain multi-threading scenarios.
    /// </summary>
    public class ManagedStream : Stream
    {
        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length 
        { 
            get
            {
                if(length != null)
                {
                    return (long)length;
                }
                else
                {
                    throw new Exception("No length was given.");
                }
            }
        }

        /// <summary>
        /// Counts the bytes read so far as an int, so it can overflow on very long streams, as the
        /// class note says.
        /// </summary>
        int position;
        public override long Position 
        { 
            get => position;
            set => throw new Exception("Seeking in a ManagedStream is not supported.");
        }

        int write_pos = 0;
        int read_pos = 0;

        /// <summary>
        /// The amount of bytes immediately available for reading.
        /// </summary>
        public int AvailableData { get; private set; }
        /// <summary>
        /// The amount of bytes that can be directly written to.
        /// </summary>
        public int AvailableSpace { get; private set; }

        private void UpdateAvailableData(int change = 0)
        {
            // Fill level of the ring, counted as bytes are written (+) and read (-). Equal
            // positions mean either empty or full, so they cannot tell the level.
            AvailableData += change;
            AvailableSpace = buffer.Length - AvailableData;
        }

        long? length;
        Memory<byte> buffer;

        /// <summary>
        /// Creates a new ManagedStream of unspecified length.
        /// </summary>
        public ManagedStream() : this((long?)null)
        { }

        object lock_ = new ();

        /// <summary>
        /// Creates a new ManagedStream of the specified length.
        /// </summary>
        /// <param name="length"></param>
        public ManagedStream(long? length)
        {
            //We only need a 64kb internal buffer, even if we're dealing with a 10GB stream.
            this.buffer = new Memory<byte>(new byte[65536]);
            this.length = length;

            // Starts with no data, so the whole buffer is reported as free space.
            UpdateAvailableData();
        }

        /// <summary>
        /// Creates a new ManagedStream with the given buffer and an optional length.
        /// </summary>
        /// <param name="length"></param>
        /// <param name="buffer"></param>
        public ManagedStream(byte[] buffer, long? length = null)
        {
            this.buffer = new Memory<byte>(buffer);
            this.length = length;

            UpdateAvailableData();
        }

        public override void Flush()
        {
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return await Task.Run(() =>
            {
                return this.Read(buffer, offset, count);
            });
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return Read(buffer.AsSpan(), offset, count);
        }

        /// <summary>
        /// A single call may not ask for more than the ring size. It returns after count bytes, or
        /// sooner once a set length has been fully read.
        /// </summary>
        private int Read(Span<byte> out_buffer, int offset, int count)
        {
            if(offset + count > out_buffer.Length)
            {
                throw new Exception("Requested count is larger than given buffer.");
            }

            if (count > this.buffer.Length)
                throw new Exception("Count is larger than buffer.");

            int total_written = 0;
            do
            {
                while (AvailableData < 0 && position != Length)
                {
                    Thread.Sleep(1); //Wait until at least something is available
                }

                lock(lock_) //we want to avoid a dirty read here when something is simultaneously being written
                {
                    // Takes only what is available at this moment. The outer loop repeats until
                    // count is met.
                    var writable = Math.Min(count - total_written, Math.Min(out_buffer.Length, AvailableData));
                    var (part_1, part_2) = this.buffer.Looping(read_pos, writable);

                    part_1.Span.CopyTo(out_buffer[(total_written + offset)..]);
                    part_2.Span.CopyTo(out_buffer[(total_written + offset + part_1.Length)..]);
                    total_written += writable;
                    position += writable;

                    // Advances the read pointer modulo the ring size so it wraps to the start.
                    this.read_pos = (this.read_pos + writable) % this.buffer.Length;

                    this.UpdateAvailableData(-writable);
                }
            }
            while (total_written < count && (length == null || length > Position));

            return total_written;
        }

        public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            await Task.Run(() => Write(buffer, offset, count), cancellationToken);
        }
        public override void Write(ReadOnlySpan<byte> buffer)
        {
            Write(buffer, 0, buffer.Length);
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            Write(buffer.AsSpan(), offset, count);
        }

        private void Write(ReadOnlySpan<byte> in_buffer, int offset, int count)
        {
            // Writes larger than the ring are split into chunks of at most the ring size, so each
            // chunk can eventually fit.
            if(count > buffer.Length)
            {
                for(int i = offset; i < offset + count; i += buffer.Length)
                {
                    var new_count = Math.Min(buffer.Length, offset + count - i);
                    Write(in_buffer[i..(i + new_count)], 0, new_count);
                }
                return;
            }

            // Waits outside the lock so the reader can take it and free space. Otherwise a full
            // ring would never drain.
            while(AvailableSpace < count)
            {
                Thread.Sleep(1);
            }

            lock(lock_)
            {
                var data = in_buffer[offset..(offset + count)];
                for (int i = 0; i < count; i++)
                {
                    this.buffer.Span[write_pos] = data[i];
                    write_pos = (write_pos + 1) % buffer.Length;
                }

                this.UpdateAvailableData(count);
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new Exception("Seeking in a ManagedStream is not supported.");
        }

        /// <summary>
        /// Only records the length. It affects Length and when Read stops, and no data is
        /// truncated.
        /// </summary>
        public override void SetLength(long value)
        {
            this.length = value;
        }
    }
}
