namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// A line that holds at most one call at a time. The call is made by CreateCall and dropped
    /// when it reports itself disconnected.
    /// </summary>
    public abstract class Line
    {
        private ICall call;
        private string extension;

        public ICall Call
        {
            get { return call; }
        }

        public bool CallInProgress
        {
            get { return call != null; }
        }

        public string Extension
        {
            get { return extension; }
            set { extension = value; }
        }

        /// <summary>
        /// Makes the call of this line.
        /// </summary>
        public ICall CreateCall()
        {
            ICall newCall = CreateCallCore();
            newCall.Disconnected += Call_Disconnected;
            call = newCall;
            return newCall;
        }

        protected abstract ICall CreateCallCore();

        /// <summary>
        /// Runs once the call has gone from the line.
        /// </summary>
        protected virtual void OnCallShutdown()
        {
        }

        private void Call_Disconnected(object sender, StatusChangeEventArgs e)
        {
            lock (this)
            {
                if (!object.ReferenceEquals(sender, call))
                {
                    return;
                }
                call.Disconnected -= Call_Disconnected;
                call = null;
                OnCallShutdown();
            }
        }
    }
}
