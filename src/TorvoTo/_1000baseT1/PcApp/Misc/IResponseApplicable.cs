using TorvoTo._1000baseT1.Api.ResponseMessages;

namespace TorvoTo._1000baseT1.PcApp.Misc {
    /// <summary>
    /// A context that takes what it reads from the device's responses.
    /// </summary>
    public interface IResponseApplicable {
        void ApplyResponse(ResponseMessage response);
    }
}
