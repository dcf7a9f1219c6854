// Stand-in for the speech plug-in, the Java class focus.game.libbtandroid.SpeechTaskManager, with
// only the calls SpeechManager makes. The plug-in records the microphone, a device this machine
// lacks: here StopRecord leaves an empty recording file in the local folder, and the next Update
// reports it once, with the server address and attached text given to StartRecord. PlaySpeech
// notes the file it was asked to play.
using System.Collections.Generic;
using System.IO;

namespace focus.game.libbtandroid
{
    public class SpeechTaskManager
    {
        /// <summary>What Update returns; m_bValid is false when nothing was recorded since.</summary>
        public class SpeechInfo
        {
            public bool m_bValid;
            public string m_szServerURL = string.Empty;
            public string m_szFileName = string.Empty;
            public string m_szAttachInfo = string.Empty;
        }

        /// <summary>Names of the files PlaySpeech was asked to play, in order.</summary>
        public static readonly List<string> PlayedFiles = new List<string>();

        private static SpeechInfo s_recording;
        private static string s_szLocalPath;
        private static SpeechInfo s_recorded;
        private static int s_iCount;

        public static void StartRecord(string szServerURL, string szLocalPath, string szAttachInfo)
        {
            s_recording = new SpeechInfo();
            s_recording.m_szServerURL = szServerURL;
            s_recording.m_szAttachInfo = szAttachInfo;
            s_szLocalPath = szLocalPath;
        }

        public static void StopRecord()
        {
            if (s_recording == null)
                return;
            s_iCount++;
            s_recording.m_szFileName = "speech" + s_iCount + ".rec";
            File.WriteAllBytes(Path.Combine(s_szLocalPath, s_recording.m_szFileName), new byte[0]);
            s_recording.m_bValid = true;
            s_recorded = s_recording;
            s_recording = null;
        }

        public static void PlaySpeech(string szServerURL, string szFileName, string szLocalPath)
        {
            PlayedFiles.Add(szFileName);
        }

        public static void ClearAll()
        {
            s_recording = null;
            s_recorded = null;
        }

        public static SpeechInfo Update()
        {
            SpeechInfo info = s_recorded ?? new SpeechInfo();
            s_recorded = null;
            return info;
        }
    }
}
