using SyriFen.Telephony.MiTai;


namespace SyriFen.Telephony
{
	/// <summary>
	/// Provides access to ISwitch implementations.
	/// </summary>
	public static class SwitchFactory
	{
        /// <summary>
        /// This is shared by all callers in the process. A value that is set stays in effect until
        /// it is set back to null.
        /// </summary>
        private static ISwitchCreator switchCreator;

        /// <summary>
        /// Sets the switch creator to use.
        /// </summary>
        public static ISwitchCreator SwitchCreator
        {
            get
            {
                return switchCreator;
            }

            set
            {
                switchCreator = value;
            }
        }


		/// <summary>
		/// Create an ISwitch instance
		/// </summary>
		/// <returns>An ISwitch instance.</returns>
        public static ISwitch CreateSwitch()
		{
            // A creator set through SwitchCreator takes precedence. With none set, every call
            // returns a new RemoteSwitch.
            if (switchCreator != null)
            {
                return switchCreator.CreateSwitch();
            }

            return new RemoteSwitch();
		}
	}
}
