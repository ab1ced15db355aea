// Stand-in for the PalmSecure palm-vein sensor and its SDK (namespace PalmSecure). It is not the
// maker's library: it is written from BrideLia's own calls, so that the program runs without the
// device. The palm on the sensor is the content of the file named by the environment variable
// PALMSECURE_HAND; each capture reads it afresh.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PalmSecure.util;

namespace PalmSecure
{
    /// <summary>
    /// A template: the features derived from one palm.
    /// </summary>
    public class DNET_BioAPI_BIR
    {
        internal byte[] Data;
    }

    public class DNET_BioAPI_INPUT_BIR
    {
        public uint Form;
        public DNET_BioAPI_BIR BIR;
    }

    public class DNET_BioAPI_BIR_ARRAY_POPULATION
    {
        public uint NumberOfMembers;
        public DNET_BioAPI_BIR[] Members;
    }

    public class DNET_BioAPI_IDENTIFY_POPULATION
    {
        public uint Type;
        public DNET_BioAPI_BIR_ARRAY_POPULATION BIRArray;
    }

    public class DNET_BioAPI_CANDIDATE
    {
        /// <summary>
        /// Index of the matching member in the population.
        /// </summary>
        public uint BIRInArray;
        /// <summary>
        /// The comparison score of that member; higher is closer.
        /// </summary>
        public uint FARAchieved;
    }

    public class DNET_BioAPI_DATA
    {
    }

    public class DNET_PvAPI_ErrorInfo
    {
        public uint ErrorLevel;
        public int ErrorCode;
        public string ErrorDetail;
    }

    /// <summary>
    /// Reports a guidance code, a silhouette or a score (PalmSecureConstant.DNET_PvAPI_NOTIFY_*).
    /// </summary>
    public delegate void DNET_PvAPI_Callback(uint Message, int Value, byte[] Silhouette);

    public class PalmSecureIf
    {
        internal const int FEATURE_SIZE = 64;
        internal const int ERRCODE_INVALID_BIR_HANDLE = 0x0101;
        internal const int ERRCODE_INVALID_INPUT_BIR = 0x0102;
        internal const int ERRCODE_USER_CANCELLED = 0x0103;
        internal const int ERRCODE_INVALID_BIR_DATA = 0x0104;

        private const int SENSOR_TYPE = 9;
        private const uint ERROR_LEVEL = 2;
        private const int MAX_SCORE = 100000;
        private const int MATCH_SCORE = 90000;

        private DNET_PvAPI_Callback m_Callback;
        private volatile bool m_Cancel;
        private bool m_ScoreNotify;
        private readonly Dictionary<int, DNET_BioAPI_BIR> m_Handles = new Dictionary<int, DNET_BioAPI_BIR>();
        private int m_NextHandle = 1;
        private int m_LastError = PalmSecureConstant.DNET_BioAPI_OK;
        private string m_LastErrorDetail = "";

        public int DNET_PvAPI_Open(ref uint ModuleHandle, ref int SensorType)
        {
            ModuleHandle = 1;
            SensorType = SENSOR_TYPE;
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        public int DNET_PvAPI_SetCallback(uint ModuleHandle, DNET_PvAPI_Callback Callback)
        {
            m_Callback = Callback;
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        public int DNET_PvAPI_Close(uint ModuleHandle)
        {
            m_Callback = null;
            m_Handles.Clear();
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        /// <summary>
        /// Ends the capture that waits for a palm; one not yet started ends at once.
        /// </summary>
        public int DNET_PvAPI_Cancel(uint ModuleHandle, DNET_PvAPI_ErrorInfo ErrorInfo)
        {
            m_Cancel = true;
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        public int DNET_PvAPI_GetErrorInfo(DNET_PvAPI_ErrorInfo ErrorInfo)
        {
            ErrorInfo.ErrorLevel = m_LastError == PalmSecureConstant.DNET_BioAPI_OK ? 0 : ERROR_LEVEL;
            ErrorInfo.ErrorCode = m_LastError;
            ErrorInfo.ErrorDetail = m_LastErrorDetail;
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        public int DNET_PvAPI_SetProfile(uint ModuleHandle, uint Profile, uint Value, uint Param1, uint Param2)
        {
            if (Profile == PalmSecureConstant.DNET_PvAPI_PROFILE_SCORE_NOTIFICATIONS)
            {
                m_ScoreNotify = Value == PalmSecureConstant.DNET_PvAPI_PROFILE_SCORE_NOTIFICATIONS_ON;
            }
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        public int DNET_BioAPI_Enroll(uint ModuleHandle, int Purpose, DNET_BioAPI_INPUT_BIR StoredTemplate,
            ref int NewTemplate, DNET_BioAPI_DATA Payload, int Timeout, ref int AuditData)
        {
            return DNET_BioAPI_Capture(ModuleHandle, Purpose, ref NewTemplate, 0, ref AuditData);
        }

        public int DNET_BioAPI_Capture(uint ModuleHandle, int Purpose, ref int CapturedBIR, int Subtype, ref int AuditData)
        {
            byte[] features;
            int result = CapturePalm(out features);
            if (result != PalmSecureConstant.DNET_BioAPI_OK)
            {
                return result;
            }
            CapturedBIR = m_NextHandle++;
            m_Handles[CapturedBIR] = new DNET_BioAPI_BIR { Data = features };
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        public int DNET_BioAPI_GetBIRFromHandle(uint ModuleHandle, int Handle, DNET_BioAPI_BIR BIR)
        {
            DNET_BioAPI_BIR stored;
            if (!m_Handles.TryGetValue(Handle, out stored))
            {
                return SetError(ERRCODE_INVALID_BIR_HANDLE, "The BIR handle is not valid.");
            }
            BIR.Data = (byte[])stored.Data.Clone();
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        public int DNET_BioAPI_FreeBIRHandle(uint ModuleHandle, int Handle)
        {
            if (!m_Handles.Remove(Handle))
            {
                return SetError(ERRCODE_INVALID_BIR_HANDLE, "The BIR handle is not valid.");
            }
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        /// <summary>
        /// Compares a fresh palm with the input BIR: Result is TRUE when the score reaches the match level.
        /// </summary>
        public int DNET_BioAPI_Verify(uint ModuleHandle, ref int MaxFRRRequested, ref int MatchingLevel,
            ref uint Continuous, DNET_BioAPI_INPUT_BIR InputBIR, ref int FARAchieved, ref uint Result,
            ref int Score, ref int Reserved, DNET_BioAPI_DATA Payload, int Timeout, ref int AuditData)
        {
            if (InputBIR == null || InputBIR.BIR == null || InputBIR.BIR.Data == null)
            {
                return SetError(ERRCODE_INVALID_INPUT_BIR, "The input BIR is null.");
            }
            byte[] features;
            int result = CapturePalm(out features);
            if (result != PalmSecureConstant.DNET_BioAPI_OK)
            {
                return result;
            }
            Score = Compare(features, InputBIR.BIR);
            Result = Score >= MATCH_SCORE ? PalmSecureConstant.DNET_BioAPI_TRUE : PalmSecureConstant.DNET_BioAPI_FALSE;
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        /// <summary>
        /// Compares a fresh palm with each member and returns the matching ones, best first.
        /// </summary>
        public int DNET_BioAPI_Identify(uint ModuleHandle, ref int MaxFRRRequested, ref int MatchingLevel,
            ref uint Continuous, DNET_BioAPI_IDENTIFY_POPULATION Population, ref uint FARAchieved,
            uint MaxNumberOfResults, ref uint NumberOfResults, DNET_BioAPI_CANDIDATE[] Candidates,
            int Timeout, ref int AuditData)
        {
            byte[] features;
            int result = CapturePalm(out features);
            if (result != PalmSecureConstant.DNET_BioAPI_OK)
            {
                return result;
            }
            var matches = new List<DNET_BioAPI_CANDIDATE>();
            for (uint i = 0; i < Population.BIRArray.NumberOfMembers; i++)
            {
                DNET_BioAPI_BIR member = Population.BIRArray.Members[i];
                if (member == null || member.Data == null)
                {
                    continue;
                }
                int score = Compare(features, member);
                if (score >= MATCH_SCORE)
                {
                    matches.Add(new DNET_BioAPI_CANDIDATE { BIRInArray = i, FARAchieved = (uint)score });
                }
            }
            NumberOfResults = 0;
            foreach (DNET_BioAPI_CANDIDATE candidate in matches.OrderByDescending(c => c.FARAchieved).Take((int)MaxNumberOfResults))
            {
                Candidates[NumberOfResults++] = candidate;
            }
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        /// <summary>
        /// Waits for a palm, reporting the guidance, and derives its features.
        /// </summary>
        private int CapturePalm(out byte[] Features)
        {
            Features = null;
            Notify(PalmSecureConstant.DNET_PvAPI_NOTIFY_GUIDANCE, PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_START, null);
            bool noHandsNotified = false;
            byte[] palm;
            // This stub waits here with no limit, ignoring the Timeout passed to Enroll, Verify
            // and Identify; under BioAPI an operation that reaches its timeout returns an error
            // instead.
            while (true)
            {
                if (m_Cancel)
                {
                    m_Cancel = false;
                    return SetError(ERRCODE_USER_CANCELLED, "The capture was cancelled.");
                }
                palm = ReadHand();
                if (palm != null)
                {
                    break;
                }
                if (!noHandsNotified)
                {
                    Notify(PalmSecureConstant.DNET_PvAPI_NOTIFY_GUIDANCE, PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_NO_HANDS, null);
                    noHandsNotified = true;
                }
                Thread.Sleep(100);
            }
            Notify(PalmSecureConstant.DNET_PvAPI_NOTIFY_GUIDANCE, PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_CAPTURING, null);
            Features = new byte[FEATURE_SIZE];
            for (int i = 0; i < FEATURE_SIZE; i++)
            {
                // FNV-1a over the palm, seeded with the feature index
                uint hash = 2166136261u ^ (uint)i;
                foreach (byte b in palm)
                {
                    hash = (hash ^ b) * 16777619u;
                }
                Features[i] = (byte)(hash ^ (hash >> 8) ^ (hash >> 16) ^ (hash >> 24));
            }
            Notify(PalmSecureConstant.DNET_PvAPI_NOTIFY_SILHOUETTE, 0, Features);
            Notify(PalmSecureConstant.DNET_PvAPI_NOTIFY_GUIDANCE, PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_PHASE_END, null);
            return PalmSecureConstant.DNET_BioAPI_OK;
        }

        private static byte[] ReadHand()
        {
            string path = Environment.GetEnvironmentVariable("PALMSECURE_HAND");
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            try
            {
                byte[] palm = File.ReadAllBytes(path);
                return palm.Length > 0 ? palm : null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// The share of equal features, scaled to MAX_SCORE; reported while score notifications are on.
        /// </summary>
        private int Compare(byte[] Features, DNET_BioAPI_BIR BIR)
        {
            int equal = 0;
            for (int i = 0; i < FEATURE_SIZE && i < BIR.Data.Length; i++)
            {
                if (Features[i] == BIR.Data[i])
                {
                    equal++;
                }
            }
            int score = equal * MAX_SCORE / FEATURE_SIZE;
            if (m_ScoreNotify)
            {
                Notify(PalmSecureConstant.DNET_PvAPI_NOTIFY_SCORE, score, null);
            }
            return score;
        }

        private void Notify(uint Message, int Value, byte[] Silhouette)
        {
            DNET_PvAPI_Callback callback = m_Callback;
            if (callback != null)
            {
                callback(Message, Value, Silhouette);
            }
        }

        private int SetError(int Code, string Detail)
        {
            m_LastError = Code;
            m_LastErrorDetail = Detail;
            return Code;
        }
    }
}
