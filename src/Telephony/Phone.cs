namespace SyriFen.Telephony
{
    using System;
    using System.Collections.Generic;


    /// <summary>
    /// A phone with lines; dials on a free line and tells when its lines change or one of them
    /// rings.
    /// </summary>
    public class Phone<T> : IPhone where T : Line
    {
        private readonly List<T> lines = new List<T>();
        private string extension;

        public event EventHandler<LinesChangedEventArgs<T>> LinesChanged;
        public event EventHandler<PhoneRingingEventArgs> Ringing;

        public string Extension
        {
            get { return extension; }
            set { extension = value; }
        }

        protected List<T> Lines
        {
            get { return lines; }
        }

        public T[] GetLines()
        {
            return lines.ToArray();
        }

        /// <summary>
        /// The first line without a call, or null when every line has one.
        /// </summary>
        public T GetFreeLine()
        {
            return lines.Find(delegate(T l) { return !l.CallInProgress; });
        }

        /// <summary>
        /// True when at least one line has no call.
        /// </summary>
        public bool HasFreeLine
        {
            get { return GetFreeLine() != null; }
        }

        public ICall[] GetActiveCalls()
        {
            List<ICall> calls = new List<ICall>();
            foreach (T line in lines)
            {
                ICall call = line.Call;
                if (call != null)
                {
                    calls.Add(call);
                }
            }
            return calls.ToArray();
        }

        /// <summary>
        /// Dials on the first free line.
        /// </summary>
        /// <exception cref="InvalidOperationException">No line is free.</exception>
        public ICall Dial(string number)
        {
            T line = GetFreeLine();
            if (line == null)
            {
                throw new InvalidOperationException("No free line to dial on.");
            }
            return Dial(number, line);
        }

        /// <summary>
        /// Makes a call on the given line and dials the number; null when the dial fails.
        /// </summary>
        /// <exception cref="InvalidOperationException">The line has a call already.</exception>
        public ICall Dial(string number, Line line)
        {
            if (line.CallInProgress)
            {
                throw new InvalidOperationException("The line has a call in progress.");
            }
            ICall call = line.CreateCall();
            // An outgoing call is handed on as a new call of the phone, like one that rings.
            OnRinging(new PhoneRingingEventArgs(call));
            return call.Dial(number) ? call : null;
        }

        protected virtual void OnLinesChanged(LinesChangedEventArgs<T> e)
        {
            EventHandler<LinesChangedEventArgs<T>> handler = LinesChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnRinging(PhoneRingingEventArgs e)
        {
            EventHandler<PhoneRingingEventArgs> handler = Ringing;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
