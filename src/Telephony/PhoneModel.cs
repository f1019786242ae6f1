namespace SyriFen.Telephony
{

    /// <summary>
    /// Model of a configured phone. Demo devices never talk to the switch.
    /// </summary>
    public enum PhoneModel
    {
        Unknown,
        Demo,
        SoftPhone,
        MiTAI2,
        S3Phantom,
        IP830,
        IP840,
        IP850,
        IP860,
        Model410,
        Model420,
        Model480,
        Aastra6421,
        Avaya6210Phone,
        Digium,
        Elderix_5005_5010,
        Elderix_5010,
        Elderix_5020,
        Elderix_5140,
        Elderix_5220,
        Elderix_5240,
        StandAlone,
        TAPIServer,
        USB
    }
}
