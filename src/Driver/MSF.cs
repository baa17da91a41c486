/*
 * Describes a firmware package: product, hardware version and variant, each as an Id/Name pair,
 * plus two firmware version parts and a list of HEX lines. Every property raises change
 * notifications for bindings. Parse decrypts Base64 text with RijndealHelper and deserializes the
 * JSON into an instance. Loaded then reports whether every field arrived, and the Get methods turn
 * the numeric Ids into hex strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
    
namespace Driver
{
    public class MSF : ModelBase
    {
        public class Info : ModelBase
        {
            private string id;
            public string Id
            {
                get { return id; }
                set 
                { 
                    id = value;
                    OnPropertyChanged("Id");
                }
            }

            private string name;
            public string Name
            {
                get { return name; }
                set
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public bool Loaded
        {
            get
            {
                // Every Id, Name and version part must be non-blank, and HEX must hold at least
                // one entry.
                return  !string.IsNullOrWhiteSpace(product.Id)
                        && !string.IsNullOrWhiteSpace(product.Name)
                        && !string.IsNullOrWhiteSpace(hwVersion.Id)
                        && !string.IsNullOrWhiteSpace(hwVersion.Name)
                        && !string.IsNullOrWhiteSpace(variant.Id)
                        && !string.IsNullOrWhiteSpace(variant.Name)
                        && !string.IsNullOrWhiteSpace(fwv1)
                        && !string.IsNullOrWhiteSpace(fwv2)
                        && HEX.Count > 0;
            }
        }

        private Info product = new Info();
        public Info Product
        {
            get { return product; }
            set 
            { 
                product = value;
                OnPropertyChanged("Product");
            }
        }

        private Info hwVersion = new Info();
        public Info HwVersion
        {
            get { return hwVersion; }
            set 
            { 
                hwVersion = value;
                OnPropertyChanged("HwVersion");
            }
        }

        /// <summary>
        /// Id is read as a decimal int whose low byte is the minor version and whose next byte is
        /// the major version: "258" (0x102) gives minor 2 and major 1. A null Id counts as "0", but
        /// a blank or non-numeric Id throws FormatException.
        /// </summary>
        public byte HwVersionMinor => (byte)(int.Parse(hwVersion.Id??"0") & 0xFF);
        public byte HwVersionMajor => (byte)(int.Parse(hwVersion.Id ?? "0") >> 8);

        private Info variant = new Info();
        public Info Variant
        {
            get { return variant; }
            set 
            { 
                variant = value;
                OnPropertyChanged("Variant");
            }
        }

        private string fwv1;
        public string FWV1
        {
            get { return fwv1; }
            set
            {
                fwv1 = value;
                OnPropertyChanged("FWV1");
                // FirmwareVersion is derived from both parts, so its listeners are notified as
                // well.
                OnPropertyChanged("FirmwareVersion");
            }
        }

        private string fwv2;
        public string FWV2
        {
            get { return fwv2; }
            set 
            { 
                fwv2 = value;
                OnPropertyChanged("FWV2");
                OnPropertyChanged("FirmwareVersion");
            }
        }
        public string FirmwareVersion 
        {
            get 
            {
                // Both parts are needed: "1" and "2" give "1.2"; otherwise the result is null.
                if (string.IsNullOrWhiteSpace(fwv1) || string.IsNullOrWhiteSpace(fwv2))
                    return null;

                return fwv1 + "." + fwv2; 
            }
        }

        public List<string> HEX { get; set; }


        public MSF()
        {
            HEX = new List<string>();
        }

        public string GetConfiguration()
        {
           // Both Ids are parsed as decimal ushorts and each is written as four hex digits,
           // variant first: variant "1" and product "300" give "0001012C". Values outside 0–65535
           // throw OverflowException.
           return ushort.Parse(variant.Id).ToString("X4") + ushort.Parse(product.Id).ToString("X4");
        }

        public string GetHwVersion()
        {
            // Each byte is padded to four digits, so Id "258" gives "00010002".
            return HwVersionMajor.ToString("X4") + HwVersionMinor.ToString("X4");
        }

        public static MSF Parse(string data)
        {
            // Decrypt throws on text that is not Base64 or that fails to decrypt, before any JSON
            // is read.
            return JsonConvert.DeserializeObject<MSF>(RijndealHelper.Decrypt(data));
        }
    }
}
