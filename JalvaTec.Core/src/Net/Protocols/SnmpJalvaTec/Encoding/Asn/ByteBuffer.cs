using System;
using System.Text;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Encoding.Asn
{
    /// <summary>
    /// Emulate some of the behaviour of C/C++ buffers. Operations are not thread safe
    /// 1. Allocation only when needed.
    /// 2. Potentially sharing the underlying buffer.
    /// 3. Segments of data can reinserted without further memory allocation (Expensive). NOT YET IMPLEMENTED
    /// 4. Appending and removing segments of data.
    /// 5. Searching for particular patterns within the buffer.
    /// </summary>
    public class ByteBuffer
    {
        /// <summary>
        /// _buffersize is the length of _buffer, _datasize is the count of valid bytes at its
        /// start, and _position is the read/write cursor. Position, Write and Cut keep the cursor
        /// at or below the data size.
        /// </summary>
        private int _blocksize;
        private byte[] _buffer;
        private int _buffersize;
        private int _datasize;
        private int _position;

        public int Allocated { get { return _buffersize; } }
        /// <summary>
        /// Growth step in bytes for ResizeIfNeeded. It must stay positive because that method
        /// divides by it.
        /// </summary>
        public int AllocationBlockSize { get { return _blocksize; } set { _blocksize = value; } }

        public ByteBuffer()
        {
            _blocksize = 1024; // Hard code this but make it settable via a property.
        }

        public ByteBuffer(byte[] buffer, bool copy)
        {
            _blocksize = 1024;
            if (buffer != null && buffer.Length > 0)
            {
                if (copy)
                {
                    ResizeIfNeeded(buffer.Length);
                    Memory.Copy(buffer, 0, _buffer, _position, buffer.Length);
                    _datasize = buffer.Length;
                }
                else
                {
                    // The caller's array is shared, not copied. The indexer setter writes into it,
                    // and since no space is free, the first Write of one or more bytes moves the
                    // data to a new array, ending the sharing.
                    _buffer = buffer;
                    _datasize = _buffer.Length;
                    _buffersize = _datasize;
                }
            }
        }

        public ByteBuffer(byte[] buffer, int offset, int count)
        {
            _blocksize = 1024;
            if (buffer != null && count > 0)
            {
                ResizeIfNeeded(count);
                Memory.Copy(buffer, offset, _buffer, _position, count);
                _datasize = count;
            }
        }

        public int Length { get { return _datasize; } }

        public byte this[int index]
        {
            get
            {
                byte b = 0;
                // Only indices below Length are readable. Spare allocated bytes beyond the data
                // throw like any other out-of-range index.
                if (_buffer != null && index < _datasize)
                {
                    b = _buffer[index];
                }
                else
                {
                    throw new ArgumentOutOfRangeException("index", index, "Out of Range");
                }
                return b;
            }

            set
            {
                if (_buffer != null && index < _datasize)
                {
                    _buffer[index] = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("index", index, "Out of Range");
                }
            }
        }


        /// <summary>
        /// Current position in the buffer.
        /// </summary>
        public int Position
        {
            get
            {
                return _position;
            }
            set
            {
                // Values outside 0..Length are ignored without an error, so the cursor never
                // points past the data.
                if (value > -1 && value <= _datasize)
                {
                    _position = value;
                }
            }
        }

        /// <summary>
        /// Clear the buffer and reset the data size. 
        /// </summary>
        public void Clear()
        {
            // The array stays allocated and its old bytes remain until overwritten; only the
            // counters drop to zero.
            Reset();
            _datasize = 0;
        }

        /// <summary>
        /// Copy a segment of data of size bytes from the buffer
        /// </summary>
        /// <param name="startposition">Start of the segment</param>
        /// <param name="size">Length of the segment</param>
        /// <returns>Segment copied from the buffer</returns>
        public byte[] Copy(int startposition, int size)
        {
            byte[] result = null;
            // Returns null for any range reaching past the data. Position is not moved.
            if (startposition < _datasize && (startposition + size) <= _datasize)
            {
                result = new byte[size];
                Memory.Copy(_buffer, startposition, result, 0, size);
            }

            return result;
        }


        /// <summary>
        /// Cut out a segment of data of size bytes from the buffer. Move everything down by the cut off amount
        /// </summary>
        /// <param name="startposition">Start of the segment</param>
        /// <param name="size">length</param>
        /// <returns>Segment cut out from the buffer. NULL if error situation occured</returns>
        /// <remarks>
        /// Cutting mechanism... only way is to allocate new memory or shift the necessary bytes
        /// </remarks>
        public byte[] Cut(int startposition, int size)
        {
            byte[] result = Copy(startposition, size);
            // Example: with Length 10, Cut(2, 3) returns bytes 2..4, moves bytes 5..9 down to 2..6
            // and leaves Length 7; a Position of 9 is clamped to 7. The in-place shift relies on
            // Array.Copy handling overlapping ranges.
            if (result != null)
            {
                // Shift everything across
                Memory.Copy(_buffer, (startposition + size), _buffer, startposition, (_datasize - startposition - size));
                _datasize -= size;
                if (_position > _datasize)
                {
                    _position = _datasize;
                }
            }
            return result;
        }

        /// <summary>
        /// Insert a segment of data into the current buffer. Beware, this is only a memory copy operation and you must ask yourself
        /// whether you really need to do this. The only insert method that truely allows you to reuse a piece 
        /// of data is via the Write method since you can use Read to pull the segment into another buffer and then write it out again
        /// Just keep data structures to a minimum to maintain optimum performance.
        /// </summary>
        /// <param name="buffer">Data to insert</param>
        public void Insert(byte[] buffer)
        {
            Insert(buffer, 0, buffer.Length);
        }

        public void Insert(byte[] buffer, int offset, int size)
        {
            throw new NotImplementedException("ByteBuffer:Insert - This feature is not implemented yet. Please check in future releases.");
        }

        public byte Read()
        {
            byte val = 0;
            // At the end of data this returns 0 without moving, so a 0 result alone does not mark
            // the end; compare Position with Length.
            if (_buffer != null && _position < _datasize)
            {
                val = (byte)_buffer.GetValue(_position);
                ++_position;
            }
            return val;
        }

        public int Read(byte[] buffer)
        {
            int amountread = 0;
            if (buffer != null)
            {
                amountread = Read(buffer, 0, buffer.Length);
            }
            return amountread;
        }

        public int Read(byte[] buffer, int offset, int size)
        {
            int amountread = 0;
            if (_buffer != null && _position < _datasize)
            {
                // Copies at most the bytes left after Position. Example: Length 10, Position 7,
                // size 5 copies 3 bytes and leaves Position at 10.
                amountread = _datasize - _position;
                if (amountread > size)
                {
                    amountread = size;
                }

                Memory.Copy(_buffer, _position, buffer, offset, amountread);
                _position += amountread;
            }

            return amountread;
        }

        /// <summary>
        /// Reset the position in the buffer.
        /// </summary>
        public void Reset()
        {
            _position = 0;
        }

        /// <summary>
        /// Calculate the buffer space we have and determine whether we need more...
        /// </summary>
        /// <param name="amountneeded">Amount needed for the impending write</param>
        private void ResizeIfNeeded(int amountneeded)
        {
            // Free space is counted after the data and growth comes in whole blocks. Example: 1024
            // allocated, 1000 used, 100 needed gives free 24, (76 / 1024) + 1 = 1 block, so the
            // array grows to 2048. Only the first _datasize bytes are carried over.
            int free = _buffersize - _datasize;
            if (amountneeded > free)
            {
                // Not enough space so we need to expand the buffer to fit what we need...
                int nblocks = ((amountneeded - free) / _blocksize) + 1;
                int newbuffsize = _buffersize + (nblocks * _blocksize);
                byte[] newbuff = new byte[newbuffsize];
                if (_buffer != null)
                {
                    Memory.Copy(_buffer, 0, newbuff, 0, _datasize);
                }
                _buffer = newbuff;
                _buffersize = newbuffsize;
            }
        }

        /// <summary>
        ///  Search for a particular token in a Byte Buffer
        /// </summary>
        /// <param name="token">Token to search for</param>
        /// <param name="startposition">Start of the portion of buffer to search from</param>
        /// <returns>-1 if not found else the position of the start of the match</returns>
        public int Search(byte[] token, int startposition)
        {
            int foundpos = -1;

            // Returns -1 when the start is at or past the data or nothing was ever stored. Only
            // bytes below Length are searched, never spare capacity.
            if (startposition < _datasize)
            {
                if (_buffer != null)
                {
                    foundpos = Memory.Search(_buffer, _datasize, startposition, token);
                }
            }

            return foundpos;
        }

        public void Write(byte[] buffer)
        {
            if (buffer != null)
            {
                Write(buffer, 0, buffer.Length);
            }
        }

        public void Write(byte val)
        {
            Write(new byte[] { val });
        }

        public void Write(byte[] buffer, int offset, int size)
        {
            if (buffer != null)
            {
                // Writes overwrite from Position onward and extend Length only when they pass the
                // old end. Example: Length 10, Position 4, writing 8 bytes leaves Length 12 and
                // Position 12.
                ResizeIfNeeded(size);
                Memory.Copy(buffer, offset, _buffer, _position, size);
                _position += size;
                if (_position > _datasize)
                {
                    _datasize = _position;
                }
            }
        }
    }
}
