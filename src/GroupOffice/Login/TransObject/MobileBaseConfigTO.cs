/*
 * Data contracts for the mobile base configuration response: a BaseTransObject wrapper whose data
 * object holds feature flags and a nested chat attachment setting.
 */
using System;
using System.Runtime.Serialization;

namespace GroupOffice.Login.TransObject
{
    /// <summary>
    /// 모빌모바일 환경설정 TO
    /// </summary>
    [DataContract]
    [Serializable]
    class MobileBaseConfigTO : Common.BaseTransObject
    {
        [DataMember]
        public MobileBaseConfigData data { get; set; }
    }

    [DataContract]
    [Serializable]
    class MobileBaseConfigData
    {
        /// <summary>
        /// When this is null, SessionSwitchWorker turns off the chat attachment size limit and
        /// leaves the maximum size as it was.
        /// </summary>
        [DataMember]
        public ChatConfigModel chatConfigModel { get; set; }
        [DataMember]
        public bool noteService { get; set; }
        [DataMember]
        public bool usePubsubCircle { get; set; }
        [DataMember]
        public bool conference { get; set; }
        [DataMember]
        public bool useSiteNameConfig { get; set; }
        [DataMember]
        public bool useOrgUnfoldConfig { get; set; }
    }

    [DataContract]
    [Serializable]
    class ChatConfigModel
    {
        [DataMember]
        public bool attachSizeLimit { get; set; }
        [DataMember]
        public int maxAttachSize { get; set; }
    }
}
