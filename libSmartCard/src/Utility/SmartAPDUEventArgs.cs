/*
 * Carries a message and its OutputType to the handlers of an event raised with these arguments.
 */
namespace libSmartCard.Utility
{
    using System;

    public class SmartAPDUEventArgs : EventArgs
    {
        public string Message { get; set; }

        public OutputType OutputType { get; set; }

        public SmartAPDUEventArgs(string msg, OutputType type)
        {
            this.Message = msg;
            this.OutputType = type;
        }
    }
}
