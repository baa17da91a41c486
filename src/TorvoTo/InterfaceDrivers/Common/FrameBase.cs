/*
 * Holds the fields that every frame shares: identifier, timestamp, error flag and payload. Data
 * and FrameLength read and write the same backing array.
 */
using System;
using System.Linq;
using System.Timers;

namespace TorvoTo.InterfaceDrivers.Common
{
    public class FrameBase
    {
        public int Identifier { get; set; }

        public TimeSpan Timestamp { get; set; }

        private byte[] _data;

        /// <summary>
        /// Setting this allocates a new zeroed array of that length and drops the old payload.
        /// </summary>
        public int FrameLength {
            get
            {
                return _data.Length;
            }
            set
            {
                _data = new byte[value];
            }
        }
        public bool IsErrorFrame { get; set; }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// Each unit of time becomes ten 100 ns ticks, so time is in microseconds: 1500 gives 15000
        /// ticks, which is 1.5 ms.
        /// </summary>
        public FrameBase(long time)
        {
            Timestamp = TimeSpan.FromTicks(time * 10);
        }

        public override string ToString()
        {
            return $"ID:{Identifier}; Data:{String.Join(" " , Data)};";
        }
    }
}
