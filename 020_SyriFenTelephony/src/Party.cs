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
    }
}
