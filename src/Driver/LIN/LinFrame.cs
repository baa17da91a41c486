/*
 * Plain container for one LIN frame, holding an identifier limited to 0–63, a payload of up to
 * eight bytes, direction, type, flag bits, checksum and timestamp. Nothing here interprets the
 * payload or checks it against the checksum.
 */
using System;

namespace Driver.LIN
{
    public class LinFrame
    {
        public enum DirectionType
        {
            None,
            Rx,
            Tx
        };
        public enum LinFrameType
        {
            MasterResponse = 0,
            MasterRequest,
            SlaveResponse
        };

        [Flags]
        public enum LinFrameFlags
        {
            /// <summary>
            /// Each flag is a distinct power of two, so several can be combined in one value.
            /// </summary>
            Wakeup = 1,
            NoData = 2,
            ChecksumError = 4,
            ParityError = 8,
            SyncError = 16,
            BitError = 32
        };


        byte _length;


        byte _Id;

        public byte Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // LIN frame identifiers are six bits wide, which gives the 0–63 range.
                if (value > 63)
                    throw new ArgumentOutOfRangeException("FrameId", "Values 0-63");
                _Id = value;

            }
        }

        public LinFrameType FrameType { get; set; }


        public byte Length
        {
            get
            {
                return _length;
            }
            set
            {
                if (value > 8)
                    throw new ArgumentOutOfRangeException("Length", "Values 0-8");
                _length = value;
                // Setting Length replaces Data with a fresh zero-filled array and drops earlier
                // contents, so set Length before writing payload bytes.
                _data = new byte[_length];
            }
        }





        byte[] _data;


        public byte[] Data
        {
            get
            {

                // Null until Length has been set. There is no setter, so callers fill the returned
                // array in place.
                return _data;
            }
        }

        public DirectionType Direction { get; set; }

        public linlibCLSNET.Linlib.LinMessageInfo Info { get; set; }

        /// <summary>
        /// This class never derives it from Flags or keeps the two in step.
        /// </summary>
        public uint FlagsInt { get; set; }

        public LinFrameFlags Flags { get; set; }

        public bool IsErrorFrame { get; set; }

        public bool IsWakeuprame { get; set; }

        public ulong Timestamp { get; set; }
        public byte Checksum { get; set; }

        public LinFrame()
        {
        }

    }
}
