/*
 * Models one CAN or CAN FD frame that the user is composing and builds a send request for a given
 * channel from it. Setters raise notifications for the read-only limits and flags that depend on
 * them, so bound limits stay in step. The DLC setter resizes the data byte collection so that its
 * count always matches the last DLC set. When the request is built, flags that do not apply to the
 * chosen protocol are dropped.
 */
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.RequestMessages.CANCommunicationControl;
using TorvoTo._1000baseT1.Api.Utils;
using TorvoTo._1000baseT1.PcApp.Misc;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace TorvoTo._1000baseT1.PcApp.Models.Contexts {
    public class CanFrameToTransmitContext : ModelBase {
        /// <summary>
        /// Byte-count limits exposed through TxMaxDLC: 8 for classic CAN and 64 for CAN FD.
        /// </summary>
        private const byte cCanMaxDLC = 8;
        private const byte cCanFDMaxDLC = 64;

        private bool _rtr = false;
        public bool RTR { get => _rtr; set { OnPropertyChanged(ref _rtr, value); InvokePropertyChanged(nameof(TxDataIsEnabled)); } }

        private bool _brs;
        public bool BRS { get => _brs; set => OnPropertyChanged(ref _brs, value); }

        private CANFrameIdType _txFrameIdType = CANFrameIdType.StandardID;
        public CANFrameIdType TxFrameIdType { get => _txFrameIdType; set { OnPropertyChanged(ref _txFrameIdType, value); InvokePropertyChanged(nameof(TxMaxCanID)); } }

        private uint _canID = 0x000;
        public uint CanID { get => _canID; set => OnPropertyChanged(ref _canID, value); }
        /// <summary>
        /// These are the 29-bit and 11-bit identifier maxima (2^29−1 and 2^11−1). CanID itself is
        /// not clamped against them.
        /// </summary>
        public int TxMaxCanID => TxFrameIdType == CANFrameIdType.ExtendedID ? 536870911 : 2047;

        private CanProtocolType _txProtocol;
        public CanProtocolType TXProtocol { get => _txProtocol; set { OnPropertyChanged(ref _txProtocol, value); InvokePropertyChanged(nameof(TXISOCANFDMODE)); InvokePropertyChanged(nameof(TxDataIsEnabled)); InvokePropertyChanged(nameof(TxMaxDLC)); } }
        public bool TXISOCANFDMODE => TXProtocol == CanProtocolType.ISOCANFD;
        /// <summary>
        /// Data is editable in FD mode or when RTR is off. For example, classic CAN with RTR set
        /// gives false.
        /// </summary>
        public bool TxDataIsEnabled => TXISOCANFDMODE || !RTR;

        private byte _dlc = 0;
        public byte DLC {
            get => _dlc;
            set {
                OnPropertyChanged(ref _dlc, value);

                // Excess bytes are removed from the end, so the leading bytes keep their values.
                // For example, going from 5 to 2 drops the last three bytes.
                while(FrameToTransmitData.Count > value) {
                    FrameToTransmitData.RemoveAt(FrameToTransmitData.Count - 1);
                }

                // Missing bytes are appended as new ByteWrapper entries. For example, going from 3
                // to 5 adds two bytes and keeps the first three. The setter does no range check;
                // the limit is exposed separately as TxMaxDLC.
                while(FrameToTransmitData.Count < value) {
                    FrameToTransmitData.Add(new ByteWrapper());
                }
            }
        }
        public int TxMaxDLC => TXProtocol == CanProtocolType.ISOCANFD ? cCanFDMaxDLC : cCanMaxDLC;

        public ObservableCollection<ByteWrapper> FrameToTransmitData { get; set; } =
            new ObservableCollection<ByteWrapper>();

        /// <summary>
        /// BRS is kept only in ISOCANFD mode and RTR only outside it. For example, with ISOCANFD
        /// and RTR checked, the request has FDF true and RTR false. FrameData copies the current
        /// byte values into a new list.
        /// </summary>
        public CanSendMessageRequestMessage CreateCanSendMessageRequest(CanChannelID channelID) {
            return new CanSendMessageRequestMessage() {
                CanChannelID = channelID,
                FDF = TXProtocol == CanProtocolType.ISOCANFD,
                BRS = BRS && TXISOCANFDMODE,
                RTR = RTR && !TXISOCANFDMODE,
                ExtendedIDUsed = TxFrameIdType == CANFrameIdType.ExtendedID,
                CanID = CanID,
                FrameData = FrameToTransmitData.Select(x => x.Byte).ToList()
            };
        }
    }
}
