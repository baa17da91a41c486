/*
 * Turns diagnostic responses into display values for link and cable quality. ApplyResponse
 * branches on the runtime type of the response. Signal quality becomes an "n/16" string, the two
 * loss values become dB strings or a failure text, and the cable test results for the T1 link and
 * the four T1000 pairs are copied as nullable values. Each case updates only its own properties,
 * so results from other tests stay in place. Responses of any other type are ignored.
 */
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages.DeviceDiagnostic;
using TorvoTo._1000baseT1.PcApp.Misc;

namespace TorvoTo._1000baseT1.PcApp.Models.Contexts {
    public class ConnectionQualityContext : ModelBase, IResponseApplicable {
        /// <summary>
        /// The suffix starts with a space, so 3 is shown as "3 dB".
        /// </summary>
        private const string cDB = " dB";
        private const string cMeasurementFailed = "Measurement Failed";

        /// <summary>
        /// The display strings stay null until their response arrives.
        /// </summary>
        private string _signalQuality;
        public string SignalQuality { get => _signalQuality; set => OnPropertyChanged(ref _signalQuality, value); }
        private string _cableInsertionLoss;
        public string CableInsertionLoss { get => _cableInsertionLoss; set => OnPropertyChanged(ref _cableInsertionLoss, value); }
        private string _cableReturnLoss;
        public string CableReturnLoss { get => _cableReturnLoss; set => OnPropertyChanged(ref _cableReturnLoss, value); }
        /// <summary>
        /// A null result means no T1 cable test response has been applied yet.
        /// </summary>
        private CableTestResult? _t1CableTestResult;
        public CableTestResult? T1CableTestResult { get => _t1CableTestResult; set => OnPropertyChanged(ref _t1CableTestResult, value); }
        private int? _t1CableTestDistanceToFault;
        public int? T1CableTestDistanceToFault { get => _t1CableTestDistanceToFault; set => OnPropertyChanged(ref _t1CableTestDistanceToFault, value); }

        private CableTestResult? _t1000CableTestResultPairA;
        public CableTestResult? T1000CableTestResultPairA { get => _t1000CableTestResultPairA; set => OnPropertyChanged(ref _t1000CableTestResultPairA, value); }
        private CableTestResult? _t1000CableTestResultPairB;
        public CableTestResult? T1000CableTestResultPairB { get => _t1000CableTestResultPairB; set => OnPropertyChanged(ref _t1000CableTestResultPairB, value); }
        private CableTestResult? _t1000CableTestResultPairC;
        public CableTestResult? T1000CableTestResultPairC { get => _t1000CableTestResultPairC; set => OnPropertyChanged(ref _t1000CableTestResultPairC, value); }
        private CableTestResult? _t1000CableTestResultPairD;
        public CableTestResult? T1000CableTestResultPairD { get => _t1000CableTestResultPairD; set => OnPropertyChanged(ref _t1000CableTestResultPairD, value); }

        public void ApplyResponse(ResponseMessage response) {
            switch(response) {
                case ReadSignalQualityIndicatorResponseMessage signalQualityResponse:
                    // For example, a SignalQuality of 12 is shown as "12/16".
                    SignalQuality = $"{signalQualityResponse.SignalQuality}/16";
                    break;
                case ReadCableQualityIndicatorResponseMessage cableQualityResponse:
                    // A value of -1 marks a failed measurement and is replaced by the failure
                    // text. The two losses are checked separately, so one can show "Measurement
                    // Failed" while the other shows "4 dB".
                    CableInsertionLoss = cableQualityResponse.InsertionLoss == -1 ? cMeasurementFailed : $"{cableQualityResponse.InsertionLoss}{cDB}";
                    CableReturnLoss = cableQualityResponse.ReturnLoss == -1 ? cMeasurementFailed : $"{cableQualityResponse.ReturnLoss}{cDB}";
                    break;
                case DoCableTestT1ResponseMessage doCableTestT1ResponseMessage:
                    T1CableTestResult = doCableTestT1ResponseMessage.T1CableTestResult;
                    // The distance is cast to int to fit the nullable property.
                    T1CableTestDistanceToFault = (int)doCableTestT1ResponseMessage.DistanceToFault;
                    break;
                case DoCableTestT1000ResponseMessage doCableTestT1000ResponseMessage:
                    // All four pair results come from the same response and are replaced together.
                    T1000CableTestResultPairA = doCableTestT1000ResponseMessage.CableTestResultPairA;
                    T1000CableTestResultPairB = doCableTestT1000ResponseMessage.CableTestResultPairB;
                    T1000CableTestResultPairC = doCableTestT1000ResponseMessage.CableTestResultPairC;
                    T1000CableTestResultPairD = doCableTestT1000ResponseMessage.CableTestResultPairD;
                    break;
            }
        }
    }
}
