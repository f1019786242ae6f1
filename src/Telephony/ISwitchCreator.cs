/*
 * Lets a plugged-in creator build the ISwitch that SwitchFactory hands out.
 */
using SyriFen.Library;
using SyriFen.Telephony.MiTai;

namespace SyriFen.Telephony
{
    public interface ISwitchCreator
    {
        ISwitch CreateSwitch();
    }
}
