/*
 * Reports a progress percentage. Cancel starts false and a handler may set it to true.
 */
using System;

namespace Drarivan.Forms
{
    public class ProcessImageProgressChangedEventArgs : EventArgs
    {
        public ProcessImageProgressChangedEventArgs(int progressPercentage)
        {
            Cancel = false;
            ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; private set; }

        public bool Cancel { get; set; }
    }
}
