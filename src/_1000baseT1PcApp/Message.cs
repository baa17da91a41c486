/*
 * Holds an editable message made of one ID byte and a payload, and tells bound views when values
 * derived from them change. The payload is changed as a whole array through Data, resized through
 * DataLength, or edited one byte at a time through SetData, which the DataWrappers use for
 * per-byte binding. Properties marked JsonIgnore are derived or runtime-only, so only MessageID,
 * Data and Description are serialized. GetLogString formats the message as a log line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PropertyChanged;
using System.ComponentModel;
using Newtonsoft.Json;

namespace _1000baseT1PcApp
{
    public class Message : INotifyPropertyChanged
    {
        private byte _id;

        public void InvokeChecksumUpdate()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Checksum)));
        }

        public byte MessageID
        {
            get => _id;
            // Only Checksum is announced on change, not MessageID itself.
            set
            {
                if (_id == value) return;
                _id = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Checksum)));
            }
        }

        [JsonIgnore]
        public byte DataLength
        {
            get => (byte)Data.Length;
            // Resizing keeps the common prefix: {1,2,3} set to 5 becomes {1,2,3,0,0}, and set to 2
            // becomes {1,2}.
            set
            {
                if (DataLength == value) return;
                if (value != Data.Length)
                {
                    var temp = _data;
                    _data = new byte[value];
                    for (var i = 0; i < _data.Length && i < temp.Length; i++)
                    {
                        _data[i] = temp[i];
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Checksum)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataWrappers)));
                }
            }
        }

        private byte[] _data = Array.Empty<byte>();
        public byte[] Data
        {
            get => _data;
            set
            {
                // Arrays compare by reference here, so a new array with equal contents still
                // replaces the old one and raises both notifications. Null is stored as an empty
                // array.
                if (Equals(_data, value)) return;
                _data = value ?? Array.Empty<byte>();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Data)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataWrappers)));
            }
        }

        [JsonIgnore]
        public IEnumerable<DataWrapper> DataWrappers
        {
            // Builds fresh wrappers on every read, one per byte, each pointing back at this
            // message.
            get => Data.Select((x, i) => new DataWrapper { Source = this, Index = i }).ToArray();
        }

        [JsonIgnore]
        public string DataString
        {
            get
            {
                // Reads a static flag on MainWindow. Hex digits are not padded, so {10, 255} shows
                // as "A, FF", and in decimal it shows as "10, 255".
                if (MainWindow.DisplayHex)
                {
                    List<string> hexStrings = new List<string>();
                    foreach (byte b in Data)
                    {
                        hexStrings.Add(b.ToString("X"));
                    }
                    return string.Join(", ", hexStrings);
                }
                else return string.Join(", ", Data);
            }
        }

        [JsonIgnore]
        public byte Checksum => (byte)(MessageID + DataLength + Data.Sum(x => x));

        public void SetData(int index, byte value)
        {
            // Writes into the live array, so only Checksum is announced, not Data or DataWrappers.
            Data[index] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Checksum)));
        }

        private string description = null;
        public string Description
        {
            get => description;
            set
            {
                if (string.Equals(description, value)) return;
                description = value;
            }
        }

        private bool received = false;
        [JsonIgnore]
        public bool Received
        {
            get => received;
            set
            {
                if (received == value) return;
                received = value;
            }
        }


        private byte[] raw = null;
        [JsonIgnore]
        public byte[] Raw
        {
            get => raw;
            set
            {
                if (Equals(raw, value)) return;
                raw = value;
            }
        }

        public string GetLogString()
        {
            // Received picks both the R or T prefix and which fixed CAN ID text is shown. When Raw
            // is set, its bytes are logged instead of Data and the CAN ID is left out.
            string msgType = Received ? "R:" : "T:";
            string canId = Received ? "0x321" : "0x123";
            if (Raw == null)
                return $"{msgType} Length: {DataLength} - CAN ID: {canId} - Raw data: {String.Join(", ", Data.Select(x => x.ToString("X2")))}         {Description}";
            else
                return $"{msgType} Length: {DataLength} Raw data: {String.Join(", ", Raw.Select(x => x.ToString("X2")))}         {Description}";
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
    
}
