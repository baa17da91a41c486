/*
 * Holds one process-wide display format. Current creates the single instance on first read. Every
 * Format assignment goes through ChangeFormat, which notifies bindings and FormatChanged listeners
 * only when the value differs.
 */
using System;

namespace Driver
{
    public class Enviroment : ModelBase
    {
        private static Enviroment current;
        public event EventHandler<DisplayFormat> FormatChanged;

        public static Enviroment Current
        {
            get
            {
                if(current == null)
                {
                    return current = new Enviroment();
                }

                return current;
            }
        }

        private DisplayFormat format;
        public DisplayFormat Format
        {
            get => format;
            set
            {
                ChangeFormat(value);
            }
        }

        private Enviroment()
        {

        }

        private void ChangeFormat(DisplayFormat value)
        {
            if (value != format)
            {
                // The field is passed by reference and is written nowhere else, so the stored
                // value comes from this call, and FormatChanged fires after it.
                OnPropertyChanged(ref format, value, "Format");
                this.FormatChanged?.Invoke(this,value);
            }
        }
    }
}
