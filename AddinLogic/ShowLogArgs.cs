/*
 * Event arguments carrying a count that is fixed at construction.
 */
using System;

namespace Addin.Logic
{
    public class ShowLogArgs : EventArgs
    {
        private int count;


        public int Count
        {
            get { return count; }
            private set { count = value; }
        }

        public ShowLogArgs(int count)
        {
            Count = count;
        }

        /// <summary>
        /// Each read builds a new instance with a count of 0, rather than sharing one.
        /// </summary>
        public static ShowLogArgs Empty
        {
            get
            {
                return new ShowLogArgs(0);
            }
        }
    }
}
