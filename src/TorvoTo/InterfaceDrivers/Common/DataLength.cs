/*
 * Lists the CAN FD payload sizes in bytes, from 8 up to 64, each labelled with its own number for
 * display.
 */
using System.ComponentModel.DataAnnotations;

namespace TorvoTo.InterfaceDrivers.Common
{
    public enum DataLength
    {
        [Display(Name = "8")]
        _8 = 8,
        [Display(Name = "12")]
        _12 = 12,
        [Display(Name = "16")]
        _16 = 16,
        [Display(Name = "20")]
        _20 = 20,
        [Display(Name = "24")]
        _24 = 24,
        [Display(Name = "32")]
        _32 = 32,
        [Display(Name = "48")]
        _48 = 48,
        [Display(Name = "64")]
        _64 = 64
    }
}
