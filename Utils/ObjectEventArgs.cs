/*
 * Event arguments carrying one value of any type; the setter lets a handler replace the value
 * after construction.
 */
using System;

namespace Utils
{
    public class ObjectEventArgs<TObject> : EventArgs
    {
        private TObject value;
        public TObject Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public ObjectEventArgs(TObject value)
        {
            this.value = value;
        }
    }
}
