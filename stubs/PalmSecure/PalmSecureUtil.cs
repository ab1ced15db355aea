// Stand-in for the PalmSecure palm-vein sensor SDK (namespace PalmSecure.util): the constants,
// the exception and the BIR conversion that BrideLia calls. It is not the maker's library.
using System;
using System.Linq;

namespace PalmSecure.util
{
    public static class PalmSecureConstant
    {
        public const int DNET_BioAPI_OK = 0;
        public const int DNET_BioAPI_ERRCODE_FUNCTION_FAILED = 0x010A;

        public const uint DNET_BioAPI_FALSE = 0;
        public const uint DNET_BioAPI_TRUE = 1;

        public const int DNET_BioAPI_PURPOSE_VERIFY = 1;
        public const uint DNET_BioAPI_FULLBIR_INPUT = 3;
        public const uint DNET_BioAPI_ARRAY_TYPE = 2;
        public const int DNET_PvAPI_MATCHING_LEVEL_NORMAL = 1;

        public const uint DNET_PvAPI_PROFILE_SCORE_NOTIFICATIONS = 1;
        public const uint DNET_PvAPI_PROFILE_SCORE_NOTIFICATIONS_OFF = 0;
        public const uint DNET_PvAPI_PROFILE_SCORE_NOTIFICATIONS_ON = 1;
        public const uint DNET_PvAPI_PROFILE_CAPTURE_INV_SENSE = 2;
        public const uint DNET_PvAPI_PROFILE_CAPTURE_INV_SENSE_OFF = 0;
        public const uint DNET_PvAPI_PROFILE_CAPTURE_INV_SENSE_ON = 1;

        // What the callback reports
        public const uint DNET_PvAPI_NOTIFY_GUIDANCE = 1;
        public const uint DNET_PvAPI_NOTIFY_SILHOUETTE = 2;
        public const uint DNET_PvAPI_NOTIFY_SCORE = 3;

        // Guidance codes
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_START = 0;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_NO_HANDS = 1;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_CAPTURING = 2;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_PHASE_END = 3;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_BADIMAGE = 4;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_MOVING = 5;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_LESSINFO = 6;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_RIGHT = 7;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_LEFT = 8;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_DOWN = 9;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_UP = 10;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_FAR = 11;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_NEAR = 12;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_PITCH_DOWN = 13;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_PITCH_UP = 14;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_ROLL_RIGHT = 15;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_ROLL_LEFT = 16;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_YAW_RIGHT = 17;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_YAW_LEFT = 18;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_ADJUST_LIGHT = 19;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_ADJUST_NG = 20;
        public const int DNET_PvAPI_NOTIFY_CAP_GUID_ROUND = 21;
    }

    public class PalmSecureException : Exception
    {
        public int ErrNumber;

        public PalmSecureException(string Message, int ErrNumber) : base(Message)
        {
            this.ErrNumber = ErrNumber;
        }
    }

    public static class PalmSecureHelper
    {
        // A stored BIR is this mark followed by the features.
        private static readonly byte[] BIR_MARK = { (byte)'P', (byte)'S', (byte)'B', (byte)'R' };

        public static byte[] convertBIRToByte(DNET_BioAPI_BIR BIR)
        {
            if (BIR == null || BIR.Data == null)
            {
                throw new PalmSecureException("The BIR holds no data.", PalmSecureIf.ERRCODE_INVALID_BIR_DATA);
            }
            return BIR_MARK.Concat(BIR.Data).ToArray();
        }

        public static DNET_BioAPI_BIR convertByteToBIR(byte[] Bytes)
        {
            if (Bytes == null || Bytes.Length != BIR_MARK.Length + PalmSecureIf.FEATURE_SIZE
                || !Bytes.Take(BIR_MARK.Length).SequenceEqual(BIR_MARK))
            {
                throw new PalmSecureException("The data is not a BIR.", PalmSecureIf.ERRCODE_INVALID_BIR_DATA);
            }
            return new DNET_BioAPI_BIR { Data = Bytes.Skip(BIR_MARK.Length).ToArray() };
        }
    }
}
