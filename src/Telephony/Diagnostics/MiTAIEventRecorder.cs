/*
 * Declares an empty recorder type with only a parameterless constructor.
 */
namespace SyriFen.Telephony.Diagnostics
{
    public class MitaiEventRecorder
    {
        public MitaiEventRecorder()
        { 
        
        }
    }
}
