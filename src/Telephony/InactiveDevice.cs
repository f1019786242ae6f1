/*
 * Represents the paired device onto which a Device mirrors DND and auto-answer. It is built with
 * the Demo model, so the inherited cached getters would always answer false. These overrides
 * instead read and write the switch directly by extension string rather than by a line monitor,
 * with no caching and no check for lines.
 */
using System;

using SyriFen.Research.MiTaiClassLib;
using SyriFen.Telephony.MiTai;

namespace SyriFen.Telephony
{
    public class InactiveDevice : Device
    {
        /// <summary>
        /// Passes an empty switch IP, inactive, and the Demo model, which makes the base IsDemo
        /// true.
        /// </summary>
        public InactiveDevice(IMiTAIdotNETLite mtai, string dn)
            : base(mtai, dn, String.Empty, false, PhoneModel.Demo)
        {
        }

        public override bool AutoAnswer
        {
            get
            {
                lock (this)
                {
                    int inState = 0;
                    // Each read queries the switch again, and a state above 0 counts as on.
                    base.MitaiInvoker.InvokeMitaiOperation<string, int>(base.Mitai.GetAutoAnswerState, base.Extension, ref inState);
                    return inState > 0;
                }
            }
            set
            {
                lock (this)
                {
                    base.MitaiInvoker.InvokeMitaiOperation<string, bool>(base.Mitai.SetAutoAnswerState, base.Extension, value);
                }
            }
        }

        public override bool DND
        {
            get
            {
                lock (this)
                {
                    int inState = 0;
                    base.MitaiInvoker.InvokeMitaiOperation<string, int>(base.Mitai.GetDNDState, base.Extension, ref inState);
                    return inState > 0;
                }
            }
            set
            {
                lock (this)
                {
                    base.MitaiInvoker.InvokeMitaiOperation<string, bool>(base.Mitai.SetDNDState, base.Extension, value);
                }
            }
        }
    }
}
