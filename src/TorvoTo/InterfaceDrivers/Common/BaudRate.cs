/*
 * Lists the classic CAN bit rates a driver may use, each value in bits per second, with a short
 * display label such as 500K.
 */
using System.ComponentModel.DataAnnotations;

namespace TorvoTo.InterfaceDrivers.Common
{
    public enum BaudRate
    {
        [Display(Name = "10K")]
        _10K = 10000,
        [Display(Name = "50K")]
        _50K = 50000,
        [Display(Name = "100K")]
        _100K = 100000,
        [Display(Name = "125K")]
        _125K = 125000,
        [Display(Name = "250K")]
        _250K = 250000,
        [Display(Name = "500K")]
        _500K = 500000,
        [Display(Name = "1M")]
        _1M = 1000000
    }
}
