/*
 * Binds one byte of a Message by index; writes go through SetData, so Checksum change is
 * announced.
 */
namespace _1000baseT1PcApp
{
    public class DataWrapper
    {
        public int Index { get; set; }
        public Message Source { get; set; }

        public byte Value
        {
            get => Source.Data[Index];
            set => Source.SetData(Index, value);
        }

    }
}
