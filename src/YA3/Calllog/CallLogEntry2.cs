/*
 * A serializable call-log record whose state is reached only through explicit ICallLogEntry2
 * members, each of which locks on the instance. String setters normalize their input with
 * StringTools.CompressBlanks, or Trim for the recording, and setting the number also re-derives
 * the dialable form. Equality and hashing depend only on the id. Both clone methods build a new
 * entry and copy every property through the interface setters, so the copy's strings pass through
 * the same normalization.
 */
using System;
using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.YA3.Calllog {
    [Serializable]
    public class CallLogEntry2 : ICallLogEntry2, ICloneable {
        #region ICallLogEntry2 Members
        string ICallLogEntry2.Annotation {
            get { lock(this) { return annotation; } }
            // Null is stored as is; any other value has its blanks compressed before storing.
            set { lock(this) { if(value == null)
                        annotation = value;
                else
                        annotation = StringTools.CompressBlanks(value); } }
        }

        DateTime ICallLogEntry2.Date {
            get { lock(this) { return date; } }
            set { lock(this) { date = value; } }
        }

        /// <summary>
        /// Read-only through the interface, so it changes only through the constructors or as a
        /// side effect of setting Number.
        /// </summary>
        string ICallLogEntry2.DialableNumber {
            get { lock(this) { return dialableNumber; } }
        }

        TimeSpan ICallLogEntry2.Duration {
            get { lock(this) { return duration; } }
            set { lock(this) { duration = value; } }
        }

        string ICallLogEntry2.Id {
            get { lock(this) { return id; } }
            set { lock(this) { if(value == null)
                        id = value;
                else
                        id = StringTools.CompressBlanks(value); } }
        }

        string ICallLogEntry2.Name {
            get { lock(this) { return name; } }
            set { lock(this) { if(value == null)
                        name = value;
                else
                        name = StringTools.CompressBlanks(value); } }
        }

        string ICallLogEntry2.Number {
            get { lock(this) { return number; } }
            // A null value clears number but leaves dialableNumber unchanged; only a non-null
            // value recomputes it from the compressed number.
            set { lock(this) { if(value == null)
                        number = value;
                else {
                        number = StringTools.CompressBlanks(value);
                        dialableNumber = StringTools.ExtractNumber(number); } } }
        }

        string ICallLogEntry2.Recording {
            get { lock(this) { return recording; } }
            set { lock(this) { if(value == null)
                        recording = null;
                else
                        recording = value.Trim(); } }
        }

        TimeSpan ICallLogEntry2.RecordingLength {
            get { lock(this) { return recordingLength; } }
            set { lock(this) { recordingLength = value; } }
        }

        TimeSpan ICallLogEntry2.StopWatch {
            get { lock(this) { return stopWatch; } }
            set { lock(this) { stopWatch = value; } }
        }

        CallType ICallLogEntry2.Type {
            get { lock(this) { return type; } }
            set { lock(this) { type = value; } }
        }

        /// <summary>
        /// Unlike the other string properties, the value is stored without any normalization, and
        /// null is accepted.
        /// </summary>
        string ICallLogEntry2.Extension {
            get { lock(this) { return extension; } }
            set { lock(this) { extension = value; } }
        }

        /// <summary>
        /// Two entries are equal when their ids match, so two entries whose ids are both null also
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj) {
            if(!(obj is ICallLogEntry2))
                return false;
            // The other entry's Id is read, under its own lock, before this instance is locked, so
            // the two locks are never held at the same time.
            string otherId = ((ICallLogEntry2)obj).Id;
            lock(this) {
                return otherId == id; } }
        /// <summary>
        /// Consistent with Equals: a null id hashes to 0.
        /// </summary>
        public override int GetHashCode() { lock(this) { return id == null ? 0 : id.GetHashCode(); } }
        /// <summary>
        /// DialableNumber is not copied directly; the copy's Number setter derives it again with
        /// StringTools.ExtractNumber. If the source number is null, the copy's dialable number
        /// stays null. The guid is not copied, because the new entry's constructor generates its
        /// own.
        /// </summary>
        public ICallLogEntry2 Clone() {
            lock(this) {
                ICallLogEntry2 self = this;
                ICallLogEntry2 copy = new CallLogEntry2();
                copy.Annotation = self.Annotation;
                copy.Date = self.Date;
                copy.Duration = self.Duration;
                copy.Id = self.Id;
                copy.Name = self.Name;
                copy.Number = self.Number;
                copy.Recording = self.Recording;
                copy.RecordingLength = self.RecordingLength;
                copy.StopWatch = self.StopWatch;
                copy.Type = self.Type;
                copy.Extension = self.Extension;
                return copy; } }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Matches the typed Clone above step for step, returning the copy as object for ICloneable
        /// callers.
        /// </summary>
        object ICloneable.Clone() {
            lock(this) {
                ICallLogEntry2 self = this;
                ICallLogEntry2 copy = new CallLogEntry2();
                copy.Annotation = self.Annotation;
                copy.Date = self.Date;
                copy.Duration = self.Duration;
                copy.Id = self.Id;
                copy.Name = self.Name;
                copy.Number = self.Number;
                copy.Recording = self.Recording;
                copy.RecordingLength = self.RecordingLength;
                copy.StopWatch = self.StopWatch;
                copy.Type = self.Type;
                copy.Extension = self.Extension;
                return copy; } }
        #endregion

        #region Structors
        /// <summary>
        /// String fields other than extension start as null, and the date defaults to the current
        /// local time.
        /// </summary>
        public CallLogEntry2() {
            date = DateTime.Now;
            duration = new TimeSpan();
            stopWatch = new TimeSpan();
            recordingLength = new TimeSpan();
            extension = string.Empty;
            guid = Guid.NewGuid();
        }
        /// <summary>
        /// Fields are assigned directly, so none of the setters' blank compression applies, and
        /// dialableNumber is kept exactly as passed rather than derived from number.
        /// </summary>
        public CallLogEntry2(string id, DateTime date, string dialableNumber, string number, string name, CallType type) : this() {
            this.id = id;
            this.date = date;
            this.dialableNumber = dialableNumber;
            this.number = number;
            this.name = name;
            this.type = type;
        }
        /// <summary>
        /// Duration is given in whole seconds; for example, 90 becomes a span of 1 minute 30
        /// seconds.
        /// </summary>
        public CallLogEntry2(string id, DateTime date, string dialableNumber, string number, string name, CallType type, int duration) : this(id, date, dialableNumber, number, name, type) { this.duration = TimeSpan.FromSeconds(duration); }
        public CallLogEntry2(string id, DateTime date, string dialableNumber, string number, string name, CallType type, int duration, string extension) : this(id, date, dialableNumber, number, name, type, duration) { this.extension = extension; }
        #endregion

        #region Attributes
        string annotation;
        DateTime date;
        string dialableNumber;
        TimeSpan duration;
        string id;
        string name;
        string number;
        string recording;
        TimeSpan stopWatch;
        TimeSpan recordingLength;
        CallType type;
        string extension;
        /// <summary>
        /// Assigned a new value in the parameterless constructor, but no member of this class reads
        /// it.
        /// </summary>
        Guid guid;
        #endregion
    }
}
