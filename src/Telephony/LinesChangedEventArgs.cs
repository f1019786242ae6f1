namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// The lines of a phone before and after they were replaced.
    /// </summary>
    public class LinesChangedEventArgs<T> : EventArgs
    {
        private readonly T[] oldLines;
        private readonly T[] newLines;

        public LinesChangedEventArgs(T[] oldLines, T[] newLines)
        {
            this.oldLines = oldLines;
            this.newLines = newLines;
        }

        public T[] OldLines
        {
            get { return oldLines; }
        }

        public T[] NewLines
        {
            get { return newLines; }
        }
    }
}
