/*
 * Holds MAPI property tags as public static int fields, plus four static helpers that read or
 * rewrite the low bits of any tag. Each tag packs an identifier into its upper 16 bits and a value
 * type into its lower 16 bits. For example, PR_SUBJECT is 55 × 65536 + 31. IsString tests the
 * masked type against the two string codes 30 and 31. ToUnicode and ToAnsi force one of those two
 * codes, and ToType overwrites the whole lower half with any type. The helpers keep no state of
 * their own, so they can be called in any order, and the InteropServices import serves only the
 * MarshalAs attribute on IsString.
 */
using System.Runtime.InteropServices;

namespace MAPISharp
{
    /// <summary>
    /// Every member is static and the only constructor is private, so the class is used by name, as
    /// in MAPITag.PR_SUBJECT, and is never instantiated. The tags are static int fields rather than
    /// const. They therefore cannot be used as case labels in a switch or as attribute arguments,
    /// so callers compare them with if/else chains or store them as dictionary keys.
    /// </summary>
    public class MAPITag
    {
        /// <summary>
        /// 65539 is 1 × 65536 + 3: identifier 1, lower half 3. IsString masks to 3 and returns
        /// false. The fields that follow mostly rise by one 65536 step at a time, but that run has
        /// gaps and later blocks restart lower.
        /// </summary>
        public static int PR_ACKNOWLEDGEMENT_MODE = 65539;
        public static int PR_ALTERNATE_RECIPIENT_ALLOWED = 131083;
        public static int PR_AUTHORIZING_USERS = 196866;
        /// <summary>
        /// String properties come as triples. The unsuffixed name equals the _W value, whose lower
        /// half is 31, and _A is one less, at 30. 262175 is 4 × 65536 + 31, so ToAnsi(262175) gives
        /// 262174 and ToUnicode(262174) gives 262175 back.
        /// </summary>
        public static int PR_AUTO_FORWARD_COMMENT = 262175;
        /// <summary>
        /// The unsuffixed and _W fields hold the same number, so a value-to-name map built over
        /// these fields meets repeated keys. Here 262175 alone belongs to two names.
        /// </summary>
        public static int PR_AUTO_FORWARD_COMMENT_W = 262175;
        public static int PR_AUTO_FORWARD_COMMENT_A = 262174;
        public static int PR_AUTO_FORWARDED = 327691;
        public static int PR_CONTENT_CONFIDENTIALITY_ALGORITHM_ID = 393474;
        public static int PR_CONTENT_CORRELATOR = 459010;
        /// <summary>
        /// 524319 is 8 × 65536 + 31. Its lower half has no 4096 bit, so ToType(524319, 30) and
        /// ToAnsi(524319) both give 524318. The two helpers differ only when that bit is set.
        /// </summary>
        public static int PR_CONTENT_IDENTIFIER = 524319;
        public static int PR_CONTENT_IDENTIFIER_W = 524319;
        public static int PR_CONTENT_IDENTIFIER_A = 524318;
        /// <summary>
        /// Lower half 3: 589827 is 9 × 65536 + 3, so IsString returns false. ToType(589827, 31)
        /// would still produce 589855, because ToType never checks what type the tag held before.
        /// </summary>
        public static int PR_CONTENT_LENGTH = 589827;
        public static int PR_CONTENT_RETURN_REQUESTED = 655371;
        /// <summary>
        /// Lower half 258: 721154 is 11 × 65536 + 258, and 258 &amp; 4095 stays 258, so IsString is
        /// false. ToUnicode would still force this tag to 720927, since bit 8 of 258 falls inside
        /// the range that method clears.
        /// </summary>
        public static int PR_CONVERSATION_KEY = 721154;
        public static int PR_CONVERSION_EITS = 786690;
        public static int PR_CONVERSION_WITH_LOSS_PROHIBITED = 851979;
        public static int PR_CONVERTED_EITS = 917762;
        /// <summary>
        /// Time-valued tags like this one carry 64 in the lower half (983104 = 15 × 65536 + 64). 64
        /// &amp; 4095 is 64, so IsString treats them as non-strings.
        /// </summary>
        public static int PR_DEFERRED_DELIVERY_TIME = 983104;
        public static int PR_DELIVER_TIME = 1048640;
        public static int PR_DISCARD_REASON = 1114115;
        public static int PR_DISCLOSURE_OF_RECIPIENTS = 1179659;
        public static int PR_DL_EXPANSION_HISTORY = 1245442;
        public static int PR_DL_EXPANSION_PROHIBITED = 1310731;
        public static int PR_EXPIRY_TIME = 1376320;
        public static int PR_IMPLICIT_CONVERSION_PROHIBITED = 1441803;
        /// <summary>
        /// 1507331 is 23 × 65536 + 3, a non-string tag. The worked examples for ToUnicode and
        /// ToAnsi below use it to show that those methods rewrite any tag they are given.
        /// </summary>
        public static int PR_IMPORTANCE = 1507331;
        public static int PR_IPM_ID = 1573122;
        public static int PR_LATEST_DELIVERY_TIME = 1638464;
        public static int PR_MESSAGE_CLASS = 1703967;
        public static int PR_MESSAGE_CLASS_W = 1703967;
        public static int PR_MESSAGE_CLASS_A = 1703966;
        public static int PR_MESSAGE_DELIVERY_ID = 1769730;
        /// <summary>
        /// Identifiers need not be consecutive. The field above is 27 × 65536 + 258 and this one is
        /// 30 × 65536 + 258, so 28 and 29 are skipped. Stepping through identifiers by adding 65536
        /// can land on values that no field here holds.
        /// </summary>
        public static int PR_MESSAGE_SECURITY_LABEL = 1966338;
        public static int PR_OBSOLETED_IPMS = 2031874;
        public static int PR_ORIGINALLY_INTENDED_RECIPIENT_NAME = 2097410;
        public static int PR_ORIGINAL_EITS = 2162946;
        public static int PR_ORIGINATOR_CERTIFICATE = 2228482;
        public static int PR_ORIGINATOR_DELIVERY_REPORT_REQUESTED = 2293771;
        public static int PR_ORIGINATOR_RETURN_ADDRESS = 2359554;
        public static int PR_PARENT_KEY = 2425090;
        public static int PR_PRIORITY = 2490371;
        public static int PR_ORIGIN_CHECK = 2556162;
        public static int PR_PROOF_OF_SUBMISSION_REQUESTED = 2621451;
        /// <summary>
        /// Lower half 11: 2686987 is 41 × 65536 + 11. IsString masks to 11 and returns false, and
        /// ToType(2686987, 3) would give 2686979.
        /// </summary>
        public static int PR_READ_RECEIPT_REQUESTED = 2686987;
        public static int PR_RECEIPT_TIME = 2752576;
        public static int PR_RECIPIENT_REASSIGNMENT_PROHIBITED = 2818059;
        public static int PR_REDIRECTION_HISTORY = 2883842;
        public static int PR_RELATED_IPMS = 2949378;
        public static int PR_ORIGINAL_SENSITIVITY = 3014659;
        /// <summary>
        /// The name is plural, but the lower half is plain 31 (3080223 = 47 × 65536 + 31), not
        /// 4127. Only the numeric value decides how IsString, ToAnsi and ToType treat a tag.
        /// </summary>
        public static int PR_LANGUAGES = 3080223;
        public static int PR_LANGUAGES_W = 3080223;
        public static int PR_LANGUAGES_A = 3080222;
        public static int PR_REPLY_TIME = 3145792;
        public static int PR_REPORT_TAG = 3211522;
        public static int PR_REPORT_TIME = 3276864;
        public static int PR_RETURNED_IPM = 3342347;
        public static int PR_SECURITY = 3407875;
        public static int PR_INCOMPLETE_COPY = 3473419;
        public static int PR_SENSITIVITY = 3538947;
        /// <summary>
        /// PR_SUBJECT (55 × 65536 + 31) through every helper: IsString gives true, ToAnsi gives
        /// 3604510 (the _A field), ToUnicode leaves it at 3604511, and ToType(3604511, 3) gives
        /// 3604483.
        /// </summary>
        public static int PR_SUBJECT = 3604511;
        public static int PR_SUBJECT_W = 3604511;
        public static int PR_SUBJECT_A = 3604510;
        public static int PR_SUBJECT_IPM = 3670274;
        public static int PR_CLIENT_SUBMIT_TIME = 3735616;
        public static int PR_REPORT_NAME = 3801119;
        public static int PR_REPORT_NAME_W = 3801119;
        public static int PR_REPORT_NAME_A = 3801118;
        public static int PR_SENT_REPRESENTING_SEARCH_KEY = 3866882;
        public static int PR_X400_CONTENT_TYPE = 3932418;
        public static int PR_SUBJECT_PREFIX = 3997727;
        public static int PR_SUBJECT_PREFIX_W = 3997727;
        public static int PR_SUBJECT_PREFIX_A = 3997726;
        public static int PR_NON_RECEIPT_REASON = 4063235;
        public static int PR_RECEIVED_BY_ENTRYID = 4129026;
        public static int PR_RECEIVED_BY_NAME = 4194335;
        public static int PR_RECEIVED_BY_NAME_W = 4194335;
        public static int PR_RECEIVED_BY_NAME_A = 4194334;
        public static int PR_SENT_REPRESENTING_ENTRYID = 4260098;
        public static int PR_SENT_REPRESENTING_NAME = 4325407;
        public static int PR_SENT_REPRESENTING_NAME_W = 4325407;
        public static int PR_SENT_REPRESENTING_NAME_A = 4325406;
        public static int PR_RCVD_REPRESENTING_ENTRYID = 4391170;
        public static int PR_RCVD_REPRESENTING_NAME = 4456479;
        public static int PR_RCVD_REPRESENTING_NAME_W = 4456479;
        public static int PR_RCVD_REPRESENTING_NAME_A = 4456478;
        public static int PR_REPORT_ENTRYID = 4522242;
        public static int PR_READ_RECEIPT_ENTRYID = 4587778;
        public static int PR_MESSAGE_SUBMISSION_ID = 4653314;
        public static int PR_PROVIDER_SUBMIT_TIME = 4718656;
        public static int PR_ORIGINAL_SUBJECT = 4784159;
        public static int PR_ORIGINAL_SUBJECT_W = 4784159;
        public static int PR_ORIGINAL_SUBJECT_A = 4784158;
        public static int PR_DISC_VAL = 4849675;
        public static int PR_ORIG_MESSAGE_CLASS = 4915231;
        public static int PR_ORIG_MESSAGE_CLASS_W = 4915231;
        public static int PR_ORIG_MESSAGE_CLASS_A = 4915230;
        public static int PR_ORIGINAL_AUTHOR_ENTRYID = 4980994;
        public static int PR_ORIGINAL_AUTHOR_NAME = 5046303;
        public static int PR_ORIGINAL_AUTHOR_NAME_W = 5046303;
        public static int PR_ORIGINAL_AUTHOR_NAME_A = 5046302;
        public static int PR_ORIGINAL_SUBMIT_TIME = 5111872;
        public static int PR_REPLY_RECIPIENT_ENTRIES = 5177602;
        public static int PR_REPLY_RECIPIENT_NAMES = 5242911;
        public static int PR_REPLY_RECIPIENT_NAMES_W = 5242911;
        public static int PR_REPLY_RECIPIENT_NAMES_A = 5242910;
        public static int PR_RECEIVED_BY_SEARCH_KEY = 5308674;
        public static int PR_RCVD_REPRESENTING_SEARCH_KEY = 5374210;
        public static int PR_READ_RECEIPT_SEARCH_KEY = 5439746;
        public static int PR_REPORT_SEARCH_KEY = 5505282;
        public static int PR_ORIGINAL_DELIVERY_TIME = 5570624;
        public static int PR_ORIGINAL_AUTHOR_SEARCH_KEY = 5636354;
        public static int PR_MESSAGE_TO_ME = 5701643;
        public static int PR_MESSAGE_CC_ME = 5767179;
        public static int PR_MESSAGE_RECIP_ME = 5832715;
        public static int PR_ORIGINAL_SENDER_NAME = 5898271;
        public static int PR_ORIGINAL_SENDER_NAME_W = 5898271;
        public static int PR_ORIGINAL_SENDER_NAME_A = 5898270;
        public static int PR_ORIGINAL_SENDER_ENTRYID = 5964034;
        public static int PR_ORIGINAL_SENDER_SEARCH_KEY = 6029570;
        public static int PR_ORIGINAL_SENT_REPRESENTING_NAME = 6094879;
        public static int PR_ORIGINAL_SENT_REPRESENTING_NAME_W = 6094879;
        public static int PR_ORIGINAL_SENT_REPRESENTING_NAME_A = 6094878;
        public static int PR_ORIGINAL_SENT_REPRESENTING_ENTRYID = 6160642;
        public static int PR_ORIGINAL_SENT_REPRESENTING_SEARCH_KEY = 6226178;
        /// <summary>
        /// Lower half 64: 6291520 is 96 × 65536 + 64. ToType(6291520, 3) gives 6291459, keeping
        /// identifier 96 and swapping only the type.
        /// </summary>
        public static int PR_START_DATE = 6291520;
        public static int PR_END_DATE = 6357056;
        public static int PR_OWNER_APPT_ID = 6422531;
        public static int PR_RESPONSE_REQUESTED = 6488075;
        public static int PR_SENT_REPRESENTING_ADDRTYPE = 6553631;
        public static int PR_SENT_REPRESENTING_ADDRTYPE_W = 6553631;
        public static int PR_SENT_REPRESENTING_ADDRTYPE_A = 6553630;
        public static int PR_SENT_REPRESENTING_EMAIL_ADDRESS = 6619167;
        public static int PR_SENT_REPRESENTING_EMAIL_ADDRESS_W = 6619167;
        public static int PR_SENT_REPRESENTING_EMAIL_ADDRESS_A = 6619166;
        public static int PR_ORIGINAL_SENDER_ADDRTYPE = 6684703;
        public static int PR_ORIGINAL_SENDER_ADDRTYPE_W = 6684703;
        public static int PR_ORIGINAL_SENDER_ADDRTYPE_A = 6684702;
        public static int PR_ORIGINAL_SENDER_EMAIL_ADDRESS = 6750239;
        public static int PR_ORIGINAL_SENDER_EMAIL_ADDRESS_W = 6750239;
        public static int PR_ORIGINAL_SENDER_EMAIL_ADDRESS_A = 6750238;
        public static int PR_ORIGINAL_SENT_REPRESENTING_ADDRTYPE = 6815775;
        public static int PR_ORIGINAL_SENT_REPRESENTING_ADDRTYPE_W = 6815775;
        public static int PR_ORIGINAL_SENT_REPRESENTING_ADDRTYPE_A = 6815774;
        public static int PR_ORIGINAL_SENT_REPRESENTING_EMAIL_ADDRESS = 6881311;
        public static int PR_ORIGINAL_SENT_REPRESENTING_EMAIL_ADDRESS_W = 6881311;
        public static int PR_ORIGINAL_SENT_REPRESENTING_EMAIL_ADDRESS_A = 6881310;
        /// <summary>
        /// Identifiers jump here from 105 (the field above, 6881311 = 105 × 65536 + 31) to 112
        /// (7340063 = 112 × 65536 + 31). Nothing in the class fills or checks the gap.
        /// </summary>
        public static int PR_CONVERSATION_TOPIC = 7340063;
        public static int PR_CONVERSATION_TOPIC_W = 7340063;
        public static int PR_CONVERSATION_TOPIC_A = 7340062;
        public static int PR_CONVERSATION_INDEX = 7405826;
        public static int PR_ORIGINAL_DISPLAY_BCC = 7471135;
        public static int PR_ORIGINAL_DISPLAY_BCC_W = 7471135;
        public static int PR_ORIGINAL_DISPLAY_BCC_A = 7471134;
        public static int PR_ORIGINAL_DISPLAY_CC = 7536671;
        public static int PR_ORIGINAL_DISPLAY_CC_W = 7536671;
        public static int PR_ORIGINAL_DISPLAY_CC_A = 7536670;
        public static int PR_ORIGINAL_DISPLAY_TO = 7602207;
        public static int PR_ORIGINAL_DISPLAY_TO_W = 7602207;
        public static int PR_ORIGINAL_DISPLAY_TO_A = 7602206;
        public static int PR_RECEIVED_BY_ADDRTYPE = 7667743;
        public static int PR_RECEIVED_BY_ADDRTYPE_W = 7667743;
        public static int PR_RECEIVED_BY_ADDRTYPE_A = 7667742;
        public static int PR_RECEIVED_BY_EMAIL_ADDRESS = 7733279;
        public static int PR_RECEIVED_BY_EMAIL_ADDRESS_W = 7733279;
        public static int PR_RECEIVED_BY_EMAIL_ADDRESS_A = 7733278;
        public static int PR_RCVD_REPRESENTING_ADDRTYPE = 7798815;
        public static int PR_RCVD_REPRESENTING_ADDRTYPE_W = 7798815;
        public static int PR_RCVD_REPRESENTING_ADDRTYPE_A = 7798814;
        public static int PR_RCVD_REPRESENTING_EMAIL_ADDRESS = 7864351;
        public static int PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W = 7864351;
        public static int PR_RCVD_REPRESENTING_EMAIL_ADDRESS_A = 7864350;
        public static int PR_ORIGINAL_AUTHOR_ADDRTYPE = 7929887;
        public static int PR_ORIGINAL_AUTHOR_ADDRTYPE_W = 7929887;
        public static int PR_ORIGINAL_AUTHOR_ADDRTYPE_A = 7929886;
        public static int PR_ORIGINAL_AUTHOR_EMAIL_ADDRESS = 7995423;
        public static int PR_ORIGINAL_AUTHOR_EMAIL_ADDRESS_W = 7995423;
        public static int PR_ORIGINAL_AUTHOR_EMAIL_ADDRESS_A = 7995422;
        public static int PR_ORIGINALLY_INTENDED_RECIP_ADDRTYPE = 8060959;
        public static int PR_ORIGINALLY_INTENDED_RECIP_ADDRTYPE_W = 8060959;
        public static int PR_ORIGINALLY_INTENDED_RECIP_ADDRTYPE_A = 8060958;
        public static int PR_ORIGINALLY_INTENDED_RECIP_EMAIL_ADDRESS = 8126495;
        public static int PR_ORIGINALLY_INTENDED_RECIP_EMAIL_ADDRESS_W = 8126495;
        public static int PR_ORIGINALLY_INTENDED_RECIP_EMAIL_ADDRESS_A = 8126494;
        /// <summary>
        /// 8192031 is 125 × 65536 + 31, the last string triple before the fields leap to far larger
        /// identifiers.
        /// </summary>
        public static int PR_TRANSPORT_MESSAGE_HEADERS = 8192031;
        public static int PR_TRANSPORT_MESSAGE_HEADERS_W = 8192031;
        public static int PR_TRANSPORT_MESSAGE_HEADERS_A = 8192030;
        public static int PR_DELEGATION = 8257794;
        /// <summary>
        /// Lower half 258 (8323330 = 127 × 65536 + 258), so IsString returns false.
        /// </summary>
        public static int PR_TNEF_CORRELATION_KEY = 8323330;
        /// <summary>
        /// PR_BODY sits far above its neighbours: 268435487 is 4096 × 65536 + 31. The fields are
        /// grouped by meaning rather than sorted by value, and nothing in the class relies on any
        /// ordering.
        /// </summary>
        public static int PR_BODY = 268435487;
        public static int PR_BODY_W = 268435487;
        public static int PR_BODY_A = 268435486;
        public static int PR_REPORT_TEXT = 268501023;
        public static int PR_REPORT_TEXT_W = 268501023;
        public static int PR_REPORT_TEXT_A = 268501022;
        public static int PR_ORIGINATOR_AND_DL_EXPANSION_HISTORY = 268566786;
        public static int PR_REPORTING_DL_NAME = 268632322;
        public static int PR_REPORTING_MTA_CERTIFICATE = 268697858;
        /// <summary>
        /// 268828675 is 4102 × 65536 + 3, so these RTF counters are not strings, while the
        /// PR_RTF_SYNC_BODY_TAG triple below is.
        /// </summary>
        public static int PR_RTF_SYNC_BODY_CRC = 268828675;
        public static int PR_RTF_SYNC_BODY_COUNT = 268894211;
        public static int PR_RTF_SYNC_BODY_TAG = 268959775;
        public static int PR_RTF_SYNC_BODY_TAG_W = 268959775;
        public static int PR_RTF_SYNC_BODY_TAG_A = 268959774;
        /// <summary>
        /// Lower half 258: 269025538 is 4105 × 65536 + 258.
        /// </summary>
        public static int PR_RTF_COMPRESSED = 269025538;
        public static int PR_RTF_SYNC_PREFIX_COUNT = 269484035;
        public static int PR_RTF_SYNC_TRAILING_COUNT = 269549571;
        public static int PR_ORIGINALLY_INTENDED_RECIP_ENTRYID = 269615362;
        /// <summary>
        /// Values drop back here: 201326850 is 3072 × 65536 + 258, smaller than every field from
        /// PR_BODY down to the one above. Declaration order is not numeric order.
        /// </summary>
        public static int PR_CONTENT_INTEGRITY_CHECK = 201326850;
        public static int PR_EXPLICIT_CONVERSION = 201392131;
        public static int PR_IPM_RETURN_REQUESTED = 201457675;
        public static int PR_MESSAGE_TOKEN = 201523458;
        public static int PR_NDR_REASON_CODE = 201588739;
        public static int PR_NDR_DIAG_CODE = 201654275;
        public static int PR_NON_RECEIPT_NOTIFICATION_REQUESTED = 201719819;
        public static int PR_DELIVERY_POINT = 201785347;
        public static int PR_ORIGINATOR_NON_DELIVERY_REPORT_REQUESTED = 201850891;
        public static int PR_ORIGINATOR_REQUESTED_ALTERNATE_RECIPIENT = 201916674;
        public static int PR_PHYSICAL_DELIVERY_BUREAU_FAX_DELIVERY = 201981963;
        public static int PR_PHYSICAL_DELIVERY_MODE = 202047491;
        public static int PR_PHYSICAL_DELIVERY_REPORT_REQUEST = 202113027;
        public static int PR_PHYSICAL_FORWARDING_ADDRESS = 202178818;
        public static int PR_PHYSICAL_FORWARDING_ADDRESS_REQUESTED = 202244107;
        public static int PR_PHYSICAL_FORWARDING_PROHIBITED = 202309643;
        public static int PR_PHYSICAL_RENDITION_ATTRIBUTES = 202375426;
        public static int PR_PROOF_OF_DELIVERY = 202440962;
        public static int PR_PROOF_OF_DELIVERY_REQUESTED = 202506251;
        public static int PR_RECIPIENT_CERTIFICATE = 202572034;
        public static int PR_RECIPIENT_NUMBER_FOR_ADVICE = 202637343;
        public static int PR_RECIPIENT_NUMBER_FOR_ADVICE_W = 202637343;
        public static int PR_RECIPIENT_NUMBER_FOR_ADVICE_A = 202637342;
        /// <summary>
        /// Lower half 3: 202702851 is 3093 × 65536 + 3, so IsString returns false.
        /// </summary>
        public static int PR_RECIPIENT_TYPE = 202702851;
        public static int PR_REGISTERED_MAIL_TYPE = 202768387;
        public static int PR_REPLY_REQUESTED = 202833931;
        public static int PR_REQUESTED_DELIVERY_METHOD = 202899459;
        public static int PR_SENDER_ENTRYID = 202965250;
        public static int PR_SENDER_NAME = 203030559;
        public static int PR_SENDER_NAME_W = 203030559;
        public static int PR_SENDER_NAME_A = 203030558;
        public static int PR_SUPPLEMENTARY_INFO = 203096095;
        public static int PR_SUPPLEMENTARY_INFO_W = 203096095;
        public static int PR_SUPPLEMENTARY_INFO_A = 203096094;
        public static int PR_TYPE_OF_MTS_USER = 203161603;
        public static int PR_SENDER_SEARCH_KEY = 203227394;
        public static int PR_SENDER_ADDRTYPE = 203292703;
        public static int PR_SENDER_ADDRTYPE_W = 203292703;
        public static int PR_SENDER_ADDRTYPE_A = 203292702;
        public static int PR_SENDER_EMAIL_ADDRESS = 203358239;
        public static int PR_SENDER_EMAIL_ADDRESS_W = 203358239;
        public static int PR_SENDER_EMAIL_ADDRESS_A = 203358238;
        /// <summary>
        /// Lower half 20 appears here (234881044 = 3584 × 65536 + 20). Like every code other than
        /// 30 and 31, it fails IsString, and ToType replaces it wholesale.
        /// </summary>
        public static int PR_CURRENT_VERSION = 234881044;
        public static int PR_DELETE_AFTER_SUBMIT = 234946571;
        public static int PR_DISPLAY_BCC = 235012127;
        public static int PR_DISPLAY_BCC_W = 235012127;
        public static int PR_DISPLAY_BCC_A = 235012126;
        public static int PR_DISPLAY_CC = 235077663;
        public static int PR_DISPLAY_CC_W = 235077663;
        public static int PR_DISPLAY_CC_A = 235077662;
        public static int PR_DISPLAY_TO = 235143199;
        public static int PR_DISPLAY_TO_W = 235143199;
        public static int PR_DISPLAY_TO_A = 235143198;
        public static int PR_PARENT_DISPLAY = 235208735;
        public static int PR_PARENT_DISPLAY_W = 235208735;
        public static int PR_PARENT_DISPLAY_A = 235208734;
        public static int PR_MESSAGE_DELIVERY_TIME = 235274304;
        /// <summary>
        /// 235339779 is 3591 × 65536 + 3, a non-string tag.
        /// </summary>
        public static int PR_MESSAGE_FLAGS = 235339779;
        public static int PR_MESSAGE_SIZE = 235405315;
        public static int PR_PARENT_ENTRYID = 235471106;
        public static int PR_SENTMAIL_ENTRYID = 235536642;
        public static int PR_CORRELATE = 235667467;
        public static int PR_CORRELATE_MTSID = 235733250;
        public static int PR_DISCRETE_VALUES = 235798539;
        public static int PR_RESPONSIBILITY = 235864075;
        public static int PR_SPOOLER_STATUS = 235929603;
        public static int PR_TRANSPORT_STATUS = 235995139;
        /// <summary>
        /// Lower half 13: 236060685 is 3602 × 65536 + 13, and IsString(236060685) masks to 13 and
        /// returns false.
        /// </summary>
        public static int PR_MESSAGE_RECIPIENTS = 236060685;
        public static int PR_MESSAGE_ATTACHMENTS = 236126221;
        public static int PR_SUBMIT_FLAGS = 236191747;
        public static int PR_RECIPIENT_STATUS = 236257283;
        public static int PR_TRANSPORT_KEY = 236322819;
        public static int PR_MSG_STATUS = 236388355;
        public static int PR_MESSAGE_DOWNLOAD_TIME = 236453891;
        public static int PR_CREATION_VERSION = 236519444;
        public static int PR_MODIFY_VERSION = 236584980;
        /// <summary>
        /// Lower half 11: 236650507 is 3611 × 65536 + 11.
        /// </summary>
        public static int PR_HASATTACH = 236650507;
        public static int PR_BODY_CRC = 236716035;
        public static int PR_NORMALIZED_SUBJECT = 236781599;
        public static int PR_NORMALIZED_SUBJECT_W = 236781599;
        public static int PR_NORMALIZED_SUBJECT_A = 236781598;
        public static int PR_RTF_IN_SYNC = 236912651;
        public static int PR_ATTACH_SIZE = 236978179;
        public static int PR_ATTACH_NUM = 237043715;
        public static int PR_PREPROCESS = 237109259;
        public static int PR_ORIGINATING_MTA_CERTIFICATE = 237306114;
        public static int PR_PROOF_OF_SUBMISSION = 237371650;
        /// <summary>
        /// This run of twelve, PR_ENTRYID through PR_ACCESS, is declared in falling numeric order.
        /// It runs from 268370178 (4095 × 65536 + 258) down to 267649027 (4084 × 65536 + 3).
        /// </summary>
        public static int PR_ENTRYID = 268370178;
        public static int PR_OBJECT_TYPE = 268304387;
        public static int PR_ICON = 268239106;
        public static int PR_MINI_ICON = 268173570;
        public static int PR_STORE_ENTRYID = 268108034;
        public static int PR_STORE_RECORD_KEY = 268042498;
        public static int PR_RECORD_KEY = 267976962;
        public static int PR_MAPPING_SIGNATURE = 267911426;
        public static int PR_ACCESS_LEVEL = 267845635;
        public static int PR_INSTANCE_KEY = 267780354;
        public static int PR_ROW_TYPE = 267714563;
        public static int PR_ACCESS = 267649027;
        /// <summary>
        /// PR_ROWID starts a new block at 12288 × 65536 + 3 = 805306371, and from here the values
        /// rise again.
        /// </summary>
        public static int PR_ROWID = 805306371;
        /// <summary>
        /// 805371935 is 12289 × 65536 + 31, so the plain and _W names share it and _A is 805371934.
        /// </summary>
        public static int PR_DISPLAY_NAME = 805371935;
        public static int PR_DISPLAY_NAME_W = 805371935;
        public static int PR_DISPLAY_NAME_A = 805371934;
        public static int PR_ADDRTYPE = 805437471;
        public static int PR_ADDRTYPE_W = 805437471;
        public static int PR_ADDRTYPE_A = 805437470;
        public static int PR_EMAIL_ADDRESS = 805503007;
        public static int PR_EMAIL_ADDRESS_W = 805503007;
        public static int PR_EMAIL_ADDRESS_A = 805503006;
        public static int PR_COMMENT = 805568543;
        public static int PR_COMMENT_W = 805568543;
        public static int PR_COMMENT_A = 805568542;
        public static int PR_DEPTH = 805634051;
        public static int PR_PROVIDER_DISPLAY = 805699615;
        public static int PR_PROVIDER_DISPLAY_W = 805699615;
        public static int PR_PROVIDER_DISPLAY_A = 805699614;
        /// <summary>
        /// Lower half 64: 805765184 is 12295 × 65536 + 64.
        /// </summary>
        public static int PR_CREATION_TIME = 805765184;
        public static int PR_LAST_MODIFICATION_TIME = 805830720;
        public static int PR_RESOURCE_FLAGS = 805896195;
        public static int PR_PROVIDER_DLL_NAME = 805961759;
        public static int PR_PROVIDER_DLL_NAME_W = 805961759;
        public static int PR_PROVIDER_DLL_NAME_A = 805961758;
        public static int PR_SEARCH_KEY = 806027522;
        public static int PR_PROVIDER_UID = 806093058;
        public static int PR_PROVIDER_ORDINAL = 806158339;
        public static int PR_FORM_VERSION = 855703583;
        public static int PR_FORM_VERSION_W = 855703583;
        public static int PR_FORM_VERSION_A = 855703582;
        /// <summary>
        /// Lower half 72: 855769160 is 13058 × 65536 + 72, yet it sits among string triples.
        /// ToUnicode does not check first: ToUnicode(855769160) gives 855769119, because bit 6 of
        /// 72 is cleared and then 31 is OR-ed in.
        /// </summary>
        public static int PR_FORM_CLSID = 855769160;
        public static int PR_FORM_CONTACT_NAME = 855834655;
        public static int PR_FORM_CONTACT_NAME_W = 855834655;
        public static int PR_FORM_CONTACT_NAME_A = 855834654;
        public static int PR_FORM_CATEGORY = 855900191;
        public static int PR_FORM_CATEGORY_W = 855900191;
        public static int PR_FORM_CATEGORY_A = 855900190;
        public static int PR_FORM_CATEGORY_SUB = 855965727;
        public static int PR_FORM_CATEGORY_SUB_W = 855965727;
        public static int PR_FORM_CATEGORY_SUB_A = 855965726;
        /// <summary>
        /// Lower half 4099 = 4096 + 3 (856035331 = 13062 × 65536 + 4099). IsString masks with 4095
        /// and sees 3, so the 4096 bit never turns a non-string into a string.
        /// </summary>
        public static int PR_FORM_HOST_MAP = 856035331;
        public static int PR_FORM_HIDDEN = 856096779;
        public static int PR_FORM_DESIGNER_NAME = 856162335;
        public static int PR_FORM_DESIGNER_NAME_W = 856162335;
        public static int PR_FORM_DESIGNER_NAME_A = 856162334;
        public static int PR_FORM_DESIGNER_GUID = 856227912;
        public static int PR_FORM_MESSAGE_BEHAVIOR = 856293379;
        /// <summary>
        /// Lower half 11: 872415243 is 13312 × 65536 + 11.
        /// </summary>
        public static int PR_DEFAULT_STORE = 872415243;
        public static int PR_STORE_SUPPORT_MASK = 873267203;
        public static int PR_STORE_STATE = 873332739;
        public static int PR_IPM_SUBTREE_SEARCH_KEY = 873464066;
        public static int PR_IPM_OUTBOX_SEARCH_KEY = 873529602;
        public static int PR_IPM_WASTEBASKET_SEARCH_KEY = 873595138;
        public static int PR_IPM_SENTMAIL_SEARCH_KEY = 873660674;
        public static int PR_MDB_PROVIDER = 873726210;
        public static int PR_RECEIVE_FOLDER_SETTINGS = 873791501;
        public static int PR_VALID_FOLDER_MASK = 903806979;
        public static int PR_IPM_SUBTREE_ENTRYID = 903872770;
        public static int PR_IPM_OUTBOX_ENTRYID = 904003842;
        public static int PR_IPM_WASTEBASKET_ENTRYID = 904069378;
        public static int PR_IPM_SENTMAIL_ENTRYID = 904134914;
        public static int PR_VIEWS_ENTRYID = 904200450;
        public static int PR_COMMON_VIEWS_ENTRYID = 904265986;
        public static int PR_FINDER_ENTRYID = 904331522;
        public static int PR_CONTAINER_FLAGS = 905969667;
        public static int PR_FOLDER_TYPE = 906035203;
        public static int PR_CONTENT_COUNT = 906100739;
        public static int PR_CONTENT_UNREAD = 906166275;
        public static int PR_CREATE_TEMPLATES = 906231821;
        public static int PR_DETAILS_TABLE = 906297357;
        public static int PR_SEARCH = 906428429;
        public static int PR_SELECTABLE = 906559499;
        public static int PR_SUBFOLDERS = 906625035;
        public static int PR_STATUS = 906690563;
        /// <summary>
        /// 906756127 is 13836 × 65536 + 31. The next identifier, 13837, carries lower half 4099,
        /// which IsString reads as 3.
        /// </summary>
        public static int PR_ANR = 906756127;
        public static int PR_ANR_W = 906756127;
        public static int PR_ANR_A = 906756126;
        public static int PR_CONTENTS_SORT_ORDER = 906825731;
        public static int PR_CONTAINER_HIERARCHY = 906887181;
        public static int PR_CONTAINER_CONTENTS = 906952717;
        public static int PR_FOLDER_ASSOCIATED_CONTENTS = 907018253;
        public static int PR_DEF_CREATE_DL = 907084034;
        public static int PR_DEF_CREATE_MAILUSER = 907149570;
        public static int PR_CONTAINER_CLASS = 907214879;
        public static int PR_CONTAINER_CLASS_W = 907214879;
        public static int PR_CONTAINER_CLASS_A = 907214878;
        public static int PR_CONTAINER_MODIFY_VERSION = 907280404;
        public static int PR_AB_PROVIDER_ID = 907346178;
        public static int PR_DEFAULT_VIEW_ENTRYID = 907411714;
        public static int PR_ASSOC_CONTENT_COUNT = 907476995;
        public static int PR_ATTACHMENT_X400_PARAMETERS = 922747138;
        /// <summary>
        /// PR_ATTACH_DATA_OBJ and PR_ATTACH_DATA_BIN share upper half 14081 and differ only below
        /// it, 13 against 258. So ToType(922812429, 258) returns 922812674, and ToType(922812674,
        /// 13) returns 922812429.
        /// </summary>
        public static int PR_ATTACH_DATA_OBJ = 922812429;
        public static int PR_ATTACH_DATA_BIN = 922812674;
        public static int PR_ATTACH_ENCODING = 922878210;
        public static int PR_ATTACH_EXTENSION = 922943519;
        public static int PR_ATTACH_EXTENSION_W = 922943519;
        public static int PR_ATTACH_EXTENSION_A = 922943518;
        public static int PR_ATTACH_FILENAME = 923009055;
        public static int PR_ATTACH_FILENAME_W = 923009055;
        public static int PR_ATTACH_FILENAME_A = 923009054;
        public static int PR_ATTACH_METHOD = 923074563;
        public static int PR_ATTACH_LONG_FILENAME = 923205663;
        public static int PR_ATTACH_LONG_FILENAME_W = 923205663;
        public static int PR_ATTACH_LONG_FILENAME_A = 923205662;
        public static int PR_ATTACH_PATHNAME = 923271199;
        public static int PR_ATTACH_PATHNAME_W = 923271199;
        public static int PR_ATTACH_PATHNAME_A = 923271198;
        public static int PR_ATTACH_RENDERING = 923336962;
        public static int PR_ATTACH_TAG = 923402498;
        public static int PR_RENDERING_POSITION = 923467779;
        public static int PR_ATTACH_TRANSPORT_NAME = 923533343;
        public static int PR_ATTACH_TRANSPORT_NAME_W = 923533343;
        public static int PR_ATTACH_TRANSPORT_NAME_A = 923533342;
        public static int PR_ATTACH_LONG_PATHNAME = 923598879;
        public static int PR_ATTACH_LONG_PATHNAME_W = 923598879;
        public static int PR_ATTACH_LONG_PATHNAME_A = 923598878;
        public static int PR_ATTACH_MIME_TAG = 923664415;
        public static int PR_ATTACH_MIME_TAG_W = 923664415;
        public static int PR_ATTACH_MIME_TAG_A = 923664414;
        public static int PR_ATTACH_ADDITIONAL_INFO = 923730178;
        public static int PR_DISPLAY_TYPE = 956301315;
        public static int PR_TEMPLATEID = 956432642;
        public static int PR_PRIMARY_CAPABILITY = 956563714;
        /// <summary>
        /// Only one form exists for this name, with lower half 30 (973013022 = 14847 × 65536 + 30)
        /// and no _W partner. IsString is true, and ToUnicode(973013022) gives 973013023, a value
        /// no field here holds.
        /// </summary>
        public static int PR_7BIT_DISPLAY_NAME = 973013022;
        public static int PR_ACCOUNT = 973078559;
        public static int PR_ACCOUNT_W = 973078559;
        public static int PR_ACCOUNT_A = 973078558;
        public static int PR_ALTERNATE_RECIPIENT = 973144322;
        public static int PR_CALLBACK_TELEPHONE_NUMBER = 973209631;
        public static int PR_CALLBACK_TELEPHONE_NUMBER_W = 973209631;
        public static int PR_CALLBACK_TELEPHONE_NUMBER_A = 973209630;
        public static int PR_CONVERSION_PROHIBITED = 973275147;
        public static int PR_DISCLOSE_RECIPIENTS = 973340683;
        public static int PR_GENERATION = 973406239;
        public static int PR_GENERATION_W = 973406239;
        public static int PR_GENERATION_A = 973406238;
        public static int PR_GIVEN_NAME = 973471775;
        public static int PR_GIVEN_NAME_W = 973471775;
        public static int PR_GIVEN_NAME_A = 973471774;
        public static int PR_GOVERNMENT_ID_NUMBER = 973537311;
        public static int PR_GOVERNMENT_ID_NUMBER_W = 973537311;
        public static int PR_GOVERNMENT_ID_NUMBER_A = 973537310;
        public static int PR_BUSINESS_TELEPHONE_NUMBER = 973602847;
        public static int PR_BUSINESS_TELEPHONE_NUMBER_W = 973602847;
        public static int PR_BUSINESS_TELEPHONE_NUMBER_A = 973602846;
        /// <summary>
        /// Alias fields copy another field's value. Static initializers run in textual order, so
        /// this works only because PR_BUSINESS_TELEPHONE_NUMBER is declared above it. Placed above
        /// its source, the alias would read 0.
        /// </summary>
        public static int PR_OFFICE_TELEPHONE_NUMBER = PR_BUSINESS_TELEPHONE_NUMBER;
        /// <summary>
        /// The copy is taken once, when the type initializes. A later assignment to
        /// PR_BUSINESS_TELEPHONE_NUMBER_W would not carry over to this field.
        /// </summary>
        public static int PR_OFFICE_TELEPHONE_NUMBER_W = PR_BUSINESS_TELEPHONE_NUMBER_W;
        public static int PR_OFFICE_TELEPHONE_NUMBER_A = PR_BUSINESS_TELEPHONE_NUMBER_A;
        public static int PR_HOME_TELEPHONE_NUMBER = 973668383;
        public static int PR_HOME_TELEPHONE_NUMBER_W = 973668383;
        public static int PR_HOME_TELEPHONE_NUMBER_A = 973668382;
        public static int PR_INITIALS = 973733919;
        public static int PR_INITIALS_W = 973733919;
        public static int PR_INITIALS_A = 973733918;
        public static int PR_KEYWORD = 973799455;
        public static int PR_KEYWORD_W = 973799455;
        public static int PR_KEYWORD_A = 973799454;
        public static int PR_LANGUAGE = 973864991;
        public static int PR_LANGUAGE_W = 973864991;
        public static int PR_LANGUAGE_A = 973864990;
        public static int PR_LOCATION = 973930527;
        public static int PR_LOCATION_W = 973930527;
        public static int PR_LOCATION_A = 973930526;
        public static int PR_MAIL_PERMISSION = 973996043;
        public static int PR_MHS_COMMON_NAME = 974061599;
        public static int PR_MHS_COMMON_NAME_W = 974061599;
        public static int PR_MHS_COMMON_NAME_A = 974061598;
        public static int PR_ORGANIZATIONAL_ID_NUMBER = 974127135;
        public static int PR_ORGANIZATIONAL_ID_NUMBER_W = 974127135;
        public static int PR_ORGANIZATIONAL_ID_NUMBER_A = 974127134;
        public static int PR_SURNAME = 974192671;
        public static int PR_SURNAME_W = 974192671;
        public static int PR_SURNAME_A = 974192670;
        public static int PR_ORIGINAL_ENTRYID = 974258434;
        public static int PR_ORIGINAL_DISPLAY_NAME = 974323743;
        public static int PR_ORIGINAL_DISPLAY_NAME_W = 974323743;
        public static int PR_ORIGINAL_DISPLAY_NAME_A = 974323742;
        public static int PR_ORIGINAL_SEARCH_KEY = 974389506;
        public static int PR_POSTAL_ADDRESS = 974454815;
        public static int PR_POSTAL_ADDRESS_W = 974454815;
        public static int PR_POSTAL_ADDRESS_A = 974454814;
        public static int PR_COMPANY_NAME = 974520351;
        public static int PR_COMPANY_NAME_W = 974520351;
        public static int PR_COMPANY_NAME_A = 974520350;
        public static int PR_TITLE = 974585887;
        public static int PR_TITLE_W = 974585887;
        public static int PR_TITLE_A = 974585886;
        public static int PR_DEPARTMENT_NAME = 974651423;
        public static int PR_DEPARTMENT_NAME_W = 974651423;
        public static int PR_DEPARTMENT_NAME_A = 974651422;
        public static int PR_OFFICE_LOCATION = 974716959;
        public static int PR_OFFICE_LOCATION_W = 974716959;
        public static int PR_OFFICE_LOCATION_A = 974716958;
        public static int PR_PRIMARY_TELEPHONE_NUMBER = 974782495;
        public static int PR_PRIMARY_TELEPHONE_NUMBER_W = 974782495;
        public static int PR_PRIMARY_TELEPHONE_NUMBER_A = 974782494;
        public static int PR_BUSINESS2_TELEPHONE_NUMBER = 974848031;
        public static int PR_BUSINESS2_TELEPHONE_NUMBER_W = 974848031;
        public static int PR_BUSINESS2_TELEPHONE_NUMBER_A = 974848030;
        /// <summary>
        /// Same alias pattern: 974848031 reaches the PR_OFFICE2 fields through their PR_BUSINESS2
        /// sources, and each suffix copies the matching suffix.
        /// </summary>
        public static int PR_OFFICE2_TELEPHONE_NUMBER = PR_BUSINESS2_TELEPHONE_NUMBER;
        public static int PR_OFFICE2_TELEPHONE_NUMBER_W = PR_BUSINESS2_TELEPHONE_NUMBER_W;
        public static int PR_OFFICE2_TELEPHONE_NUMBER_A = PR_BUSINESS2_TELEPHONE_NUMBER_A;
        public static int PR_MOBILE_TELEPHONE_NUMBER = 974913567;
        public static int PR_MOBILE_TELEPHONE_NUMBER_W = 974913567;
        public static int PR_MOBILE_TELEPHONE_NUMBER_A = 974913566;
        /// <summary>
        /// PR_CELLULAR_TELEPHONE_NUMBER and PR_MOBILE_TELEPHONE_NUMBER end up equal (974913567), so
        /// the two names cannot be told apart by value.
        /// </summary>
        public static int PR_CELLULAR_TELEPHONE_NUMBER = PR_MOBILE_TELEPHONE_NUMBER;
        public static int PR_CELLULAR_TELEPHONE_NUMBER_W = PR_MOBILE_TELEPHONE_NUMBER_W;
        public static int PR_CELLULAR_TELEPHONE_NUMBER_A = PR_MOBILE_TELEPHONE_NUMBER_A;
        public static int PR_RADIO_TELEPHONE_NUMBER = 974979103;
        public static int PR_RADIO_TELEPHONE_NUMBER_W = 974979103;
        public static int PR_RADIO_TELEPHONE_NUMBER_A = 974979102;
        public static int PR_CAR_TELEPHONE_NUMBER = 975044639;
        public static int PR_CAR_TELEPHONE_NUMBER_W = 975044639;
        public static int PR_CAR_TELEPHONE_NUMBER_A = 975044638;
        public static int PR_OTHER_TELEPHONE_NUMBER = 975110175;
        public static int PR_OTHER_TELEPHONE_NUMBER_W = 975110175;
        public static int PR_OTHER_TELEPHONE_NUMBER_A = 975110174;
        public static int PR_TRANSMITABLE_DISPLAY_NAME = 975175711;
        public static int PR_TRANSMITABLE_DISPLAY_NAME_W = 975175711;
        public static int PR_TRANSMITABLE_DISPLAY_NAME_A = 975175710;
        public static int PR_PAGER_TELEPHONE_NUMBER = 975241247;
        public static int PR_PAGER_TELEPHONE_NUMBER_W = 975241247;
        public static int PR_PAGER_TELEPHONE_NUMBER_A = 975241246;
        /// <summary>
        /// The alias sources sit directly above, which keeps the textual-order rule for static
        /// initializers satisfied.
        /// </summary>
        public static int PR_BEEPER_TELEPHONE_NUMBER = PR_PAGER_TELEPHONE_NUMBER;
        public static int PR_BEEPER_TELEPHONE_NUMBER_W = PR_PAGER_TELEPHONE_NUMBER_W;
        public static int PR_BEEPER_TELEPHONE_NUMBER_A = PR_PAGER_TELEPHONE_NUMBER_A;
        public static int PR_USER_CERTIFICATE = 975307010;
        public static int PR_PRIMARY_FAX_NUMBER = 975372319;
        public static int PR_PRIMARY_FAX_NUMBER_W = 975372319;
        public static int PR_PRIMARY_FAX_NUMBER_A = 975372318;
        public static int PR_BUSINESS_FAX_NUMBER = 975437855;
        public static int PR_BUSINESS_FAX_NUMBER_W = 975437855;
        public static int PR_BUSINESS_FAX_NUMBER_A = 975437854;
        public static int PR_HOME_FAX_NUMBER = 975503391;
        public static int PR_HOME_FAX_NUMBER_W = 975503391;
        public static int PR_HOME_FAX_NUMBER_A = 975503390;
        public static int PR_COUNTRY = 975568927;
        public static int PR_COUNTRY_W = 975568927;
        public static int PR_COUNTRY_A = 975568926;
        /// <summary>
        /// The BUSINESS_ADDRESS names alias the plain address fields, so
        /// PR_BUSINESS_ADDRESS_COUNTRY and PR_COUNTRY share 975568927. The same holds for the city,
        /// state, street, postal code and post office box aliases below.
        /// </summary>
        public static int PR_BUSINESS_ADDRESS_COUNTRY = PR_COUNTRY;
        public static int PR_BUSINESS_ADDRESS_COUNTRY_W = PR_COUNTRY_W;
        public static int PR_BUSINESS_ADDRESS_COUNTRY_A = PR_COUNTRY_A;
        public static int PR_LOCALITY = 975634463;
        public static int PR_LOCALITY_W = 975634463;
        public static int PR_LOCALITY_A = 975634462;
        public static int PR_BUSINESS_ADDRESS_CITY = PR_LOCALITY;
        public static int PR_BUSINESS_ADDRESS_CITY_W = PR_LOCALITY_W;
        public static int PR_BUSINESS_ADDRESS_CITY_A = PR_LOCALITY_A;
        public static int PR_STATE_OR_PROVINCE = 975699999;
        public static int PR_STATE_OR_PROVINCE_W = 975699999;
        public static int PR_STATE_OR_PROVINCE_A = 975699998;
        public static int PR_BUSINESS_ADDRESS_STATE_OR_PROVINCE = PR_STATE_OR_PROVINCE;
        public static int PR_BUSINESS_ADDRESS_STATE_OR_PROVINCE_W = PR_STATE_OR_PROVINCE_W;
        public static int PR_BUSINESS_ADDRESS_STATE_OR_PROVINCE_A = PR_STATE_OR_PROVINCE_A;
        public static int PR_STREET_ADDRESS = 975765535;
        public static int PR_STREET_ADDRESS_W = 975765535;
        public static int PR_STREET_ADDRESS_A = 975765534;
        public static int PR_BUSINESS_ADDRESS_STREET = PR_STREET_ADDRESS;
        public static int PR_BUSINESS_ADDRESS_STREET_W = PR_STREET_ADDRESS_W;
        public static int PR_BUSINESS_ADDRESS_STREET_A = PR_STREET_ADDRESS_A;
        public static int PR_POSTAL_CODE = 975831071;
        public static int PR_POSTAL_CODE_W = 975831071;
        public static int PR_POSTAL_CODE_A = 975831070;
        public static int PR_BUSINESS_ADDRESS_POSTAL_CODE = PR_POSTAL_CODE;
        public static int PR_BUSINESS_ADDRESS_POSTAL_CODE_W = PR_POSTAL_CODE_W;
        public static int PR_BUSINESS_ADDRESS_POSTAL_CODE_A = PR_POSTAL_CODE_A;
        public static int PR_POST_OFFICE_BOX = 975896607;
        public static int PR_POST_OFFICE_BOX_W = 975896607;
        public static int PR_POST_OFFICE_BOX_A = 975896606;
        public static int PR_BUSINESS_ADDRESS_POST_OFFICE_BOX = PR_POST_OFFICE_BOX;
        public static int PR_BUSINESS_ADDRESS_POST_OFFICE_BOX_W = PR_POST_OFFICE_BOX_W;
        public static int PR_BUSINESS_ADDRESS_POST_OFFICE_BOX_A = PR_POST_OFFICE_BOX_A;
        public static int PR_TELEX_NUMBER = 975962143;
        public static int PR_TELEX_NUMBER_W = 975962143;
        public static int PR_TELEX_NUMBER_A = 975962142;
        public static int PR_ISDN_NUMBER = 976027679;
        public static int PR_ISDN_NUMBER_W = 976027679;
        public static int PR_ISDN_NUMBER_A = 976027678;
        public static int PR_ASSISTANT_TELEPHONE_NUMBER = 976093215;
        public static int PR_ASSISTANT_TELEPHONE_NUMBER_W = 976093215;
        public static int PR_ASSISTANT_TELEPHONE_NUMBER_A = 976093214;
        public static int PR_HOME2_TELEPHONE_NUMBER = 976158751;
        public static int PR_HOME2_TELEPHONE_NUMBER_W = 976158751;
        public static int PR_HOME2_TELEPHONE_NUMBER_A = 976158750;
        public static int PR_ASSISTANT = 976224287;
        public static int PR_ASSISTANT_W = 976224287;
        public static int PR_ASSISTANT_A = 976224286;
        /// <summary>
        /// Lower half 11: 977272843 is 14912 × 65536 + 11.
        /// </summary>
        public static int PR_SEND_RICH_INFO = 977272843;
        /// <summary>
        /// Lower half 64: 977338432 is 14913 × 65536 + 64, so IsString returns false.
        /// </summary>
        public static int PR_WEDDING_ANNIVERSARY = 977338432;
        public static int PR_BIRTHDAY = 977403968;
        public static int PR_HOBBIES = 977469471;
        public static int PR_HOBBIES_W = 977469471;
        public static int PR_HOBBIES_A = 977469470;
        public static int PR_MIDDLE_NAME = 977535007;
        public static int PR_MIDDLE_NAME_W = 977535007;
        public static int PR_MIDDLE_NAME_A = 977535006;
        public static int PR_DISPLAY_NAME_PREFIX = 977600543;
        public static int PR_DISPLAY_NAME_PREFIX_W = 977600543;
        public static int PR_DISPLAY_NAME_PREFIX_A = 977600542;
        public static int PR_PROFESSION = 977666079;
        public static int PR_PROFESSION_W = 977666079;
        public static int PR_PROFESSION_A = 977666078;
        public static int PR_PREFERRED_BY_NAME = 977731615;
        public static int PR_PREFERRED_BY_NAME_W = 977731615;
        public static int PR_PREFERRED_BY_NAME_A = 977731614;
        public static int PR_SPOUSE_NAME = 977797151;
        public static int PR_SPOUSE_NAME_W = 977797151;
        public static int PR_SPOUSE_NAME_A = 977797150;
        public static int PR_COMPUTER_NETWORK_NAME = 977862687;
        public static int PR_COMPUTER_NETWORK_NAME_W = 977862687;
        public static int PR_COMPUTER_NETWORK_NAME_A = 977862686;
        public static int PR_CUSTOMER_ID = 977928223;
        public static int PR_CUSTOMER_ID_W = 977928223;
        public static int PR_CUSTOMER_ID_A = 977928222;
        public static int PR_TTYTDD_PHONE_NUMBER = 977993759;
        public static int PR_TTYTDD_PHONE_NUMBER_W = 977993759;
        public static int PR_TTYTDD_PHONE_NUMBER_A = 977993758;
        public static int PR_FTP_SITE = 978059295;
        public static int PR_FTP_SITE_W = 978059295;
        public static int PR_FTP_SITE_A = 978059294;
        /// <summary>
        /// Lower half 2: 978124802 is 14925 × 65536 + 2, so IsString returns false.
        /// </summary>
        public static int PR_GENDER = 978124802;
        public static int PR_MANAGER_NAME = 978190367;
        public static int PR_MANAGER_NAME_W = 978190367;
        public static int PR_MANAGER_NAME_A = 978190366;
        public static int PR_NICKNAME = 978255903;
        public static int PR_NICKNAME_W = 978255903;
        public static int PR_NICKNAME_A = 978255902;
        public static int PR_PERSONAL_HOME_PAGE = 978321439;
        public static int PR_PERSONAL_HOME_PAGE_W = 978321439;
        public static int PR_PERSONAL_HOME_PAGE_A = 978321438;
        public static int PR_BUSINESS_HOME_PAGE = 978386975;
        public static int PR_BUSINESS_HOME_PAGE_W = 978386975;
        public static int PR_BUSINESS_HOME_PAGE_A = 978386974;
        /// <summary>
        /// Lower half 72 again (978452552 = 14930 × 65536 + 72).
        /// </summary>
        public static int PR_CONTACT_VERSION = 978452552;
        /// <summary>
        /// Lower half 4354 = 4096 + 258 (978522370 = 14931 × 65536 + 4354). IsString masks it to
        /// 258 and returns false.
        /// </summary>
        public static int PR_CONTACT_ENTRYIDS = 978522370;
        /// <summary>
        /// Here the lower half is 4127 = 4096 + 31 (978587679 = 14932 × 65536 + 4127). 4127 &amp;
        /// 4095 is 31, so IsString returns true for this tag and for its _A form, whose lower half
        /// is 4126.
        /// </summary>
        public static int PR_CONTACT_ADDRTYPES = 978587679;
        public static int PR_CONTACT_ADDRTYPES_W = 978587679;
        public static int PR_CONTACT_ADDRTYPES_A = 978587678;
        /// <summary>
        /// Lower half 3: 978649091 is 14933 × 65536 + 3.
        /// </summary>
        public static int PR_CONTACT_DEFAULT_ADDRESS_INDEX = 978649091;
        /// <summary>
        /// Another string triple carrying the 4096 bit: 978718751 is 14934 × 65536 + 4127. ToAnsi
        /// keeps that bit and gives 978718750, the _A value, whereas ToType(978718751, 30) clears
        /// it and gives 978714654.
        /// </summary>
        public static int PR_CONTACT_EMAIL_ADDRESSES = 978718751;
        public static int PR_CONTACT_EMAIL_ADDRESSES_W = 978718751;
        public static int PR_CONTACT_EMAIL_ADDRESSES_A = 978718750;
        public static int PR_COMPANY_MAIN_PHONE_NUMBER = 978780191;
        public static int PR_COMPANY_MAIN_PHONE_NUMBER_W = 978780191;
        public static int PR_COMPANY_MAIN_PHONE_NUMBER_A = 978780190;
        public static int PR_CHILDRENS_NAMES = 978849823;
        public static int PR_CHILDRENS_NAMES_W = 978849823;
        public static int PR_CHILDRENS_NAMES_A = 978849822;
        public static int PR_HOME_ADDRESS_CITY = 978911263;
        public static int PR_HOME_ADDRESS_CITY_W = 978911263;
        public static int PR_HOME_ADDRESS_CITY_A = 978911262;
        public static int PR_HOME_ADDRESS_COUNTRY = 978976799;
        public static int PR_HOME_ADDRESS_COUNTRY_W = 978976799;
        public static int PR_HOME_ADDRESS_COUNTRY_A = 978976798;
        public static int PR_HOME_ADDRESS_POSTAL_CODE = 979042335;
        public static int PR_HOME_ADDRESS_POSTAL_CODE_W = 979042335;
        public static int PR_HOME_ADDRESS_POSTAL_CODE_A = 979042334;
        public static int PR_HOME_ADDRESS_STATE_OR_PROVINCE = 979107871;
        public static int PR_HOME_ADDRESS_STATE_OR_PROVINCE_W = 979107871;
        public static int PR_HOME_ADDRESS_STATE_OR_PROVINCE_A = 979107870;
        public static int PR_HOME_ADDRESS_STREET = 979173407;
        public static int PR_HOME_ADDRESS_STREET_W = 979173407;
        public static int PR_HOME_ADDRESS_STREET_A = 979173406;
        public static int PR_HOME_ADDRESS_POST_OFFICE_BOX = 979238943;
        public static int PR_HOME_ADDRESS_POST_OFFICE_BOX_W = 979238943;
        public static int PR_HOME_ADDRESS_POST_OFFICE_BOX_A = 979238942;
        public static int PR_OTHER_ADDRESS_CITY = 979304479;
        public static int PR_OTHER_ADDRESS_CITY_W = 979304479;
        public static int PR_OTHER_ADDRESS_CITY_A = 979304478;
        public static int PR_OTHER_ADDRESS_COUNTRY = 979370015;
        public static int PR_OTHER_ADDRESS_COUNTRY_W = 979370015;
        public static int PR_OTHER_ADDRESS_COUNTRY_A = 979370014;
        public static int PR_OTHER_ADDRESS_POSTAL_CODE = 979435551;
        public static int PR_OTHER_ADDRESS_POSTAL_CODE_W = 979435551;
        public static int PR_OTHER_ADDRESS_POSTAL_CODE_A = 979435550;
        public static int PR_OTHER_ADDRESS_STATE_OR_PROVINCE = 979501087;
        public static int PR_OTHER_ADDRESS_STATE_OR_PROVINCE_W = 979501087;
        public static int PR_OTHER_ADDRESS_STATE_OR_PROVINCE_A = 979501086;
        public static int PR_OTHER_ADDRESS_STREET = 979566623;
        public static int PR_OTHER_ADDRESS_STREET_W = 979566623;
        public static int PR_OTHER_ADDRESS_STREET_A = 979566622;
        public static int PR_OTHER_ADDRESS_POST_OFFICE_BOX = 979632159;
        public static int PR_OTHER_ADDRESS_POST_OFFICE_BOX_W = 979632159;
        public static int PR_OTHER_ADDRESS_POST_OFFICE_BOX_A = 979632158;
        /// <summary>
        /// Lower half 258: 1023410434 is 15616 × 65536 + 258.
        /// </summary>
        public static int PR_STORE_PROVIDERS = 1023410434;
        public static int PR_AB_PROVIDERS = 1023475970;
        public static int PR_TRANSPORT_PROVIDERS = 1023541506;
        public static int PR_DEFAULT_PROFILE = 1023672331;
        /// <summary>
        /// Lower half 4354: 1023742210 is 15621 × 65536 + 4354, which IsString masks to 258.
        /// </summary>
        public static int PR_AB_SEARCH_PATH = 1023742210;
        public static int PR_AB_DEFAULT_DIR = 1023803650;
        public static int PR_AB_DEFAULT_PAB = 1023869186;
        public static int PR_FILTERING_HOOKS = 1023934722;
        public static int PR_SERVICE_NAME = 1024000031;
        public static int PR_SERVICE_NAME_W = 1024000031;
        public static int PR_SERVICE_NAME_A = 1024000030;
        public static int PR_SERVICE_DLL_NAME = 1024065567;
        public static int PR_SERVICE_DLL_NAME_W = 1024065567;
        public static int PR_SERVICE_DLL_NAME_A = 1024065566;
        /// <summary>
        /// Only a lower-half-30 form exists (1024131102 = 15627 × 65536 + 30), with no triple.
        /// </summary>
        public static int PR_SERVICE_ENTRY_NAME = 1024131102;
        public static int PR_SERVICE_UID = 1024196866;
        public static int PR_SERVICE_EXTRA_UIDS = 1024262402;
        public static int PR_SERVICES = 1024327938;
        /// <summary>
        /// The lower half is 4127 again, so IsString sees 31, and ToAnsi gives the _A value two
        /// fields below while keeping the 4096 bit.
        /// </summary>
        public static int PR_SERVICE_SUPPORT_FILES = 1024397343;
        public static int PR_SERVICE_SUPPORT_FILES_W = 1024397343;
        public static int PR_SERVICE_SUPPORT_FILES_A = 1024397342;
        public static int PR_SERVICE_DELETE_FILES = 1024462879;
        public static int PR_SERVICE_DELETE_FILES_W = 1024462879;
        public static int PR_SERVICE_DELETE_FILES_A = 1024462878;
        public static int PR_AB_SEARCH_PATH_UPDATE = 1024524546;
        public static int PR_PROFILE_NAME = 1024589855;
        /// <summary>
        /// This triple lists _A before _W, but the values still follow the rule: 1024589855 for the
        /// plain and _W names and 1024589854 for _A.
        /// </summary>
        public static int PR_PROFILE_NAME_A = 1024589854;
        public static int PR_PROFILE_NAME_W = 1024589855;
        /// <summary>
        /// 1040187423 is 15872 × 65536 + 31.
        /// </summary>
        public static int PR_IDENTITY_DISPLAY = 1040187423;
        public static int PR_IDENTITY_DISPLAY_W = 1040187423;
        public static int PR_IDENTITY_DISPLAY_A = 1040187422;
        public static int PR_IDENTITY_ENTRYID = 1040253186;
        public static int PR_RESOURCE_METHODS = 1040318467;
        public static int PR_RESOURCE_TYPE = 1040384003;
        public static int PR_STATUS_CODE = 1040449539;
        public static int PR_IDENTITY_SEARCH_KEY = 1040515330;
        public static int PR_OWN_STORE_ENTRYID = 1040580866;
        public static int PR_RESOURCE_PATH = 1040646175;
        public static int PR_RESOURCE_PATH_W = 1040646175;
        public static int PR_RESOURCE_PATH_A = 1040646174;
        public static int PR_STATUS_STRING = 1040711711;
        public static int PR_STATUS_STRING_W = 1040711711;
        public static int PR_STATUS_STRING_A = 1040711710;
        public static int PR_X400_DEFERRED_DELIVERY_CANCEL = 1040777227;
        public static int PR_HEADER_FOLDER_ENTRYID = 1040843010;
        /// <summary>
        /// Lower half 3: 1040908291 is 15883 × 65536 + 3.
        /// </summary>
        public static int PR_REMOTE_PROGRESS = 1040908291;
        public static int PR_REMOTE_PROGRESS_TEXT = 1040973855;
        public static int PR_REMOTE_PROGRESS_TEXT_W = 1040973855;
        public static int PR_REMOTE_PROGRESS_TEXT_A = 1040973854;
        public static int PR_REMOTE_VALIDATE_OK = 1041039371;
        /// <summary>
        /// The last block starts at 16128 × 65536 + 3. The largest field, PR_INITIAL_DETAILS_PANE
        /// at 16136 × 65536 + 3, is still below 2^31. Every tag here is therefore a positive int,
        /// and the sign bit plays no part in the helpers' arithmetic.
        /// </summary>
        public static int PR_CONTROL_FLAGS = 1056964611;
        public static int PR_CONTROL_STRUCTURE = 1057030402;
        public static int PR_CONTROL_TYPE = 1057095683;
        public static int PR_DELTAX = 1057161219;
        public static int PR_DELTAY = 1057226755;
        public static int PR_XPOS = 1057292291;
        public static int PR_YPOS = 1057357827;
        public static int PR_CONTROL_ID = 1057423618;
        public static int PR_INITIAL_DETAILS_PANE = 1057488899;
        
        /// <summary>
        /// Private and empty: its only job is to stop code outside the class from creating
        /// instances, since every member is static.
        /// </summary>
        private MAPITag() { }
        
        /// <summary>
        /// Marshals the bool return as a single byte when this method is called across an unmanaged
        /// boundary. For ordinary managed callers it has no effect on the result.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
		public static bool IsString(int tag)
		{
			// Keeps only the low 12 bits. For 3604511 (55 × 65536 + 31) that leaves 31. For
			// 978587679, whose lower half is 4127, it also leaves 31, because the 4096 bit is
			// dropped. tag is a by-value int, so the caller's variable is not changed.
			tag &= 4095;
			switch(tag)
			{
				// 30 and 31 are the two string codes in the fields: the _A fields end in 30 and
				// the _W fields in 31, as in 3604510 and 3604511.
				case 30:
				case 31:
					return true;
				// Every other masked value returns false, including 0. Negative input is masked
				// the same way, so -1 becomes 4095 and also returns false.
				default:
					return false;
			}
		}

		/// <summary>
		/// -4065 is ~4064, a mask that clears bits 5 to 11 (4064 = 32 + 64 + 128 + 256 + 512 + 1024
		/// + 2048) and keeps bits 0 to 4 and bits 12 and up. OR-ing with 31 then sets bits 0 to 4,
		/// so the low 12 bits always end as 31 while the upper half and the 4096 bit survive.
		/// </summary>
		public static int ToUnicode(int tag)
		{
			// 3604510 becomes 3604511, and 978587678 keeps its 4096 bit and becomes 978587679. No
			// IsString check is made, so 1507331 (lower half 3) becomes 1507359. Calling it twice
			// gives the same value as calling it once.
			return ((tag & -4065) | 31);
		}

		/// <summary>
		/// -4066 is ~4065, which clears bit 0 as well as bits 5 to 11. Bit 0 must go because 31 has
		/// it set and 30 does not, whereas ToUnicode can leave bit 0 alone since OR-ing 31 sets it
		/// anyway. The low 12 bits always end as 30.
		/// </summary>
		public static int ToAnsi(int tag)
		{
			// 3604511 becomes 3604510, and 978718751 becomes 978718750. A tag already ending in 30
			// comes back unchanged. Like ToUnicode it rewrites non-strings too: 1507331 becomes
			// 1507358.
			return ((tag & -4066) | 30);
		}

		/// <summary>
		/// Replaces all 16 low bits of tag with the low 16 bits of type and keeps tag's upper 16
		/// bits. The result equals tag with its lower half cleared, plus type &amp; 65535. No check
		/// is made on either argument, so type 0 leaves only the upper half.
		/// </summary>
		public static int ToType(int tag, int type)
		{
			// C# binds & tighter than ^, so this reads ((tag ^ type) & 65535) ^ tag. In the low
			// half the two XORs with tag cancel and leave type; in the high half the mask leaves 0
			// and the XOR restores tag. ToType(3604511, 3) is 3604483, and ToType(3604511, 65539)
			// is also 3604483, since only type's low 16 bits count. Unlike ToAnsi, it clears the
			// 4096 bit: ToType(978587679, 30) gives 978583582.
			return((tag ^ type) & 65535 ^ tag);
		}
    }
}
