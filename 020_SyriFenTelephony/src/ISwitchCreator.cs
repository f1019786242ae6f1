using MiTAIdotNET;
using SyriFen.Library;
using SyriFen.Telephony.Scripting;
using SyriFen.Telephony.MiTai;
using SyriFen.Framework;

namespace SyriFen.Telephony
{
    public interface ISwitchCreator
    {
        /// <summary>
        /// A new ISwitch is expected on each call. SwitchFactory returns the result unchanged.
        /// </summary>
        ISwitch CreateSwitch();
    }
}
