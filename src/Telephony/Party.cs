namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// One party of a call: its number and name, its status, and the number and name it was
    /// redirected from.
    /// </summary>
    public class Party
    {
        private string number;
        private string name;
        private string redirectingNumber;
        private string redirectingName;
        private LineStatus status;

        public Party(string number, string name, LineStatus status)
            : this(number, name, string.Empty, string.Empty, status)
        {
        }

        public Party(string number, string name, string redirectingNumber, string redirectingName, LineStatus status)
        {
            this.number = number;
            this.name = name;
            this.redirectingNumber = redirectingNumber;
            this.redirectingName = redirectingName;
            this.status = status;
        }

        public string Number
        {
            get { return number; }
            set { number = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string RedirectingNumber
        {
            get { return redirectingNumber; }
            set { redirectingNumber = value; }
        }

        public string RedirectingName
        {
            get { return redirectingName; }
            set { redirectingName = value; }
        }

        public LineStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// A copy that later changes to this party do not reach.
        /// </summary>
        public Party Clone()
        {
            return new Party(number, name, redirectingNumber, redirectingName, status);
        }

        /// <summary>
        /// Two parties are equal when their numbers and names, and the number and name they were
        /// redirected from, are equal; the status is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            Party other = obj as Party;
            if (other == null)
                return false;
            return number == other.number && name == other.name &&
                redirectingNumber == other.redirectingNumber && redirectingName == other.redirectingName;
        }

        public override int GetHashCode()
        {
            return (number ?? string.Empty).GetHashCode() ^ (name ?? string.Empty).GetHashCode();
        }
    }
}
