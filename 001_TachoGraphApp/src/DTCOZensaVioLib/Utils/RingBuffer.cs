/*
 * Fixed-size circular byte buffer that fills from a stream and hands out unread bytes in arrival
 * order. mPos marks the oldest unread byte and mLength counts the unread bytes, so free space
 * starts at mPos + mLength and wraps to index 0 once that passes the capacity. Each read overload
 * fills at most the contiguous free run with one Stream.Read. It returns the total buffered count,
 * or NO_DATA or TIMEOUT when nothing could be read; the overloads differ only in how they wait.
 * peek and peek16 inspect bytes relative to mPos without consuming them, while the get overloads
 * copy bytes out and advance mPos.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.Utils
{
    [Preserve(AllMembers = true)]
    public class RingBuffer
    {
        /// <summary>
        /// Backing array of fixed size; writes past its end continue at index 0 while unread data
        /// sits from mPos onward.
        /// </summary>
        private sbyte[] mBuffer;
        /// <summary>
        /// Index of the oldest unread byte. It can equal mCapacity after a get that ends exactly at
        /// the array end; the wrap checks in read, peek and get treat that as index 0.
        /// </summary>
        private int mPos;
        /// <summary>
        /// Number of unread bytes, from 0 up to mCapacity.
        /// </summary>
        private int mLength;
        private int mCapacity;

        /// <summary>
        /// Negative result codes, so callers can tell them from a buffered length, which is never
        /// negative. NO_DATA covers a failed or closed stream or a disconnected socket; TIMEOUT
        /// means the wait ended with nothing read.
        /// </summary>
        public const int NO_DATA = -1;
        public const int TIMEOUT = -2;

        /// <summary>
        /// The buffer never grows, so size is the most bytes that can be held unread at once.
        /// </summary>
        public RingBuffer(int size)
        {
            mCapacity = size;
            mBuffer = new sbyte[mCapacity];
        }

        /// <summary>
        /// Blocks in a single Stream.Read with no timeout and no exception handling; a Read of 0
        /// leaves the count unchanged.
        /// </summary>
        public virtual int read(Stream inp)
        {
            // Appends into the contiguous free run after the unread data, wrapping like the other
            // overloads.
            int pos = mPos + mLength;
            // Example: capacity 8, mPos 2 and mLength 3 give pos 5 and len 3, slots 5 to 7. With
            // mPos 6 and mLength 3, pos 9 wraps to 1 and len is 5, slots 1 to 5, ending before the
            // unread data at 6.
            int len = mCapacity - pos;
            if (pos >= mCapacity)
            {
                pos -= mCapacity;
                len = mPos - pos;
            }
            // The runtime allows an sbyte array to be cast through Array to byte[], so Stream.Read
            // writes straight into mBuffer.
            int n = inp.Read((byte[])(Array)mBuffer, pos, len);
            mLength += n;
            return mLength;
        }

        public virtual int read(Stream inp, long timeout)
        {
            int pos = mPos + mLength;
            int len = 0;
            if (pos >= mCapacity)
            {
                // we wrapped
                pos -= mCapacity;
                len = mPos - pos;
            }
            else
            {
                // we only read until the end of buffer
                // in next read we read from beginning
                len = mCapacity - pos;
            }

            int n = TIMEOUT;
            try
            {
                // Sleeps in 100 ms steps while the stream reports it can read and time remains: a
                // timeout of 250 sleeps three times, about 300 ms, before the read. A stream that
                // cannot read leaves n at TIMEOUT.
                for (; inp.CanRead && timeout > 0; timeout -= 100)
                    Thread.Sleep(100);
                if (inp.CanRead)
                    n = inp.Read((byte[])(Array)mBuffer, pos, len);
            }
            catch (IOException)
            {
                n = NO_DATA;
            }
            catch (Exception)
            {
                n = NO_DATA;
            }

            // A count of zero or more is added to mLength and the new total returned; the catch
            // blocks lead to NO_DATA here.
            if (n < 0)
            {
                return n;
            }
            else if (n >= 0)
            {
                mLength += n;
            }
            else if (mLength <= 0)
            {
                return NO_DATA;
            }

            return mLength;
        }

        /// <summary>
        /// Keeps reading until at least minSize bytes are buffered. The wait uses the stream's
        /// Length and Position; a stream that throws on them ends in NO_DATA. The timeout is shared
        /// by all rounds, not reset each round.
        /// </summary>
        public virtual int read(Stream inp, int minSize, long timeout)
        {
            int pos = mPos + mLength;
            int len = 0;
            if (pos >= mCapacity)
            {
                // we wrapped
                pos -= mCapacity;
                len = mPos - pos;
            }
            else
            {
                // we only read until the end of buffer
                // in next read we read from beginning
                len = mCapacity - pos;
            }

            int n = TIMEOUT;
            try
            {
                while (mLength < minSize)
                {
                    while (inp.Length <= inp.Position && timeout > 0)
                    {
                        Thread.Sleep(100);
                        timeout -= 100;
                    }

                    // Recomputed each round because the previous read moved the free region.
                    pos = mPos + mLength;
                    len = 0;
                    if (pos >= mCapacity)
                    {
                        // we wrapped
                        pos -= mCapacity;
                        len = mPos - pos;
                    }
                    else
                    {
                        // we only read until the end of buffer
                        // in next read we read from beginning
                        len = mCapacity - pos;
                    }

                    n = TIMEOUT;
                    // With no new bytes after the wait, n stays TIMEOUT and -2 is returned even if
                    // earlier rounds buffered some bytes.
                    if (inp.Length > inp.Position)
                        n = inp.Read((byte[])(Array)mBuffer, pos, len);

                    if (n < 0)
                    {
                        return n;
                    }
                    else if (n >= 0)
                    {
                        mLength += n;
                    }
                    else if (mLength <= 0)
                    {
                        return NO_DATA;
                    }
                }

                return mLength;
            }
            catch (IOException)
            {
                n = NO_DATA;
            }
            catch (Exception)
            {
                n = NO_DATA;
            }

            if (n < 0)
            {
                return n;
            }
            else if (n >= 0)
            {
                mLength += n;
            }
            else if (mLength <= 0)
            {
                return NO_DATA;
            }

            return mLength;
        }

        public virtual int read(Stream inp, long timeout, Socket sock)
        {
            int pos = mPos + mLength;
            int len = 0;
            if (pos >= mCapacity)
            {
                // we wrapped
                pos -= mCapacity;
                len = mPos - pos;
            }
            else
            {
                // we only read until the end of buffer
                // in next read we read from beginning
                len = mCapacity - pos;
            }

            int n = TIMEOUT;
            try
            {
                // Polls sock.Available in 100 ms steps while the socket stays connected and time
                // remains.
                while (sock.Available == 0 && timeout > 0 && sock.Connected)
                {
                    Thread.Sleep(100);
                    timeout -= 100;
                }

                // Disconnected gives NO_DATA, still nothing available gives TIMEOUT, otherwise one
                // Read fills the free run.
                if (!sock.Connected)
                    n = NO_DATA;
                else if (sock.Available > 0)
                    n = inp.Read((byte[])(Array)mBuffer, pos, len);
            }
            catch (Exception)
            {
                n = NO_DATA;
            }

            if (n < 0)
            {
                return n;
            }
            else if (n >= 0)
            {
                mLength += n;
            }
            else if (mLength <= 0)
            {
                return NO_DATA;
            }

            return mLength;
        }

        public virtual int read(Stream inp, int minSize, Socket sock)
        {
            int pos;
            int len;
            int n;
            pos = mPos + mLength;
            len = 0;
            if (pos >= mCapacity)
            {
                // we wrapped
                pos -= mCapacity;
                len = mPos - pos;
            }
            else
            {
                // we only read until the end of buffer
                // in next read we read from beginning
                len = mCapacity - pos;
            }
            // minSize is capped to the buffered data plus the contiguous free run, since one Read
            // cannot fill past the array end or into unread data.
            if (minSize > mLength + len)
                minSize = mLength + len;

            n = TIMEOUT;
            try
            {

                // Example: capacity 8, mPos 2, mLength 3 and minSize 10: the free run is 3, so
                // minSize becomes 6 and the loop stops once slots 5 to 7 are filled.
                while (mLength < minSize)
                {
                    pos = mPos + mLength;
                    len = 0;
                    if (pos >= mCapacity)
                    {
                        // we wrapped
                        pos -= mCapacity;
                        len = mPos - pos;
                    }
                    else
                    {
                        // we only read until the end of buffer
                        // in next read we read from beginning
                        len = mCapacity - pos;
                    }
                    // Blocks on the stream with no timeout; a Read of 0 (closed stream) ends the
                    // loop with NO_DATA.
                    n = inp.Read((byte[])(Array)mBuffer, pos, len);
                    if (n == 0)
                        return NO_DATA;

                    if (n < 0)
                    {
                        return n;
                    }
                    else if (n >= 0)
                    {
                        mLength += n;
                    }
                    else if (mLength <= 0)
                    {
                        return NO_DATA;
                    }
                }

                return mLength;
            }
            catch (Exception)
            {
                n = NO_DATA;
            }

            if (n < 0)
            {
                return n;
            }
            else if (n >= 0)
            {
                mLength += n;
            }
            else if (mLength <= 0)
            {
                return NO_DATA;
            }

            return mLength;
        }

        /// <summary>
        /// Offsets count from the oldest unread byte; one outside 0 to mLength-1 returns 0, which
        /// looks the same as a stored zero byte.
        /// </summary>
        public virtual sbyte peek(int pos)
        {
            if (pos >= mLength || pos < 0)
                return 0;
            pos += mPos;
            if (pos >= mCapacity)
                pos -= mCapacity;
            return mBuffer[pos];
        }

        /// <summary>
        /// Combines two bytes big-endian: 0x12 then 0x34 give 0x1234. Masking with 0xff stops a
        /// negative sbyte such as -1 from spreading sign bits, so the result lies in 0 to 65535.
        /// </summary>
        public virtual int peek16(int pos)
        {
            sbyte b1 = peek(pos++);
            sbyte b2 = peek(pos++);

            return ((b1 & 0xff) << 8) | (b2 & 0xff);
        }

        public virtual sbyte[] get(int len)
        {
            if (len > mLength)
                len = mLength;
            sbyte[] data = new sbyte[len];
            int pos = mPos + len;
            // Example: capacity 8, mPos 6, len 4: pos 10 exceeds 8, so 2 bytes come from slots 6
            // and 7 and 2 from slots 0 and 1, leaving mPos at 2.
            if (pos > mCapacity)
            {
                int first = mCapacity - mPos;
                int rest = pos - mCapacity;
                Array.Copy(mBuffer, mPos, data, 0, first);
                Array.Copy(mBuffer, 0, data, first, rest);
                mPos = rest;
            }
            else
            {
                Array.Copy(mBuffer, mPos, data, 0, len);
                mPos = pos;
            }
            mLength -= len;
            return data;
        }

        public virtual int get(int len, sbyte[] data)
        {
            return get(len, data, 0);
        }

        /// <summary>
        /// Same copy as get(int), into the caller's array at offset; the return value is the
        /// clamped count actually copied.
        /// </summary>
        public virtual int get(int len, sbyte[] data, int offset)
        {
            if (len > mLength)
                len = mLength;
            int pos = mPos + len;
            if (pos > mCapacity)
            {
                int first = mCapacity - mPos;
                int rest = pos - mCapacity;
                Array.Copy(mBuffer, mPos, data, offset, first);
                Array.Copy(mBuffer, 0, data, offset + first, rest);
                mPos = rest;
            }
            else
            {
                Array.Copy(mBuffer, mPos, data, offset, len);
                mPos = pos;
            }
            mLength -= len;
            return len;
        }

        public virtual int length()
        {
            return mLength;
        }

        /// <summary>
        /// Only resets the indexes; old bytes stay in the array and are treated as free space.
        /// </summary>
        public virtual void clear()
        {
            mPos = 0;
            mLength = 0;
        }
    }
}
