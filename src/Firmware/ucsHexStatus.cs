/*
 * Pairs a state label with a progress text; the constructor sets both, and the properties let them
 * be read or replaced.
 */
using System;

namespace SELNOVIA.Firmware
{
    public class ucsHexStatus
    {
        private string _State;
        private string _Progress;

        public string State
        {
            get { return _State; }
            set { _State = value; }
        }

        public string Progress
        {
            get { return _Progress; }
            set { _Progress = value; }
        }

        public ucsHexStatus(string state, string progress)
        {
            State = state;
            Progress = progress;
        }
    }
}
