/*
 * Data contracts for the link menu response: LinkMenuTO wraps LinkMenuData, which carries the list
 * of links and the install locale. Each LinkMenuDataItem describes one link with its location,
 * system-link flag, popup size, quick-link flag, a name per language, and an attachment holding a
 * large thumbnail.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.LinkMenu.TransObject
{
    /// <summary>
    /// 메신저 링크 메뉴 (URL_MESSENGER_LINKS)
    /// </summary>
    [System.Serializable, DataContract]
    public class LinkMenuTO : BaseTransObject
    {
        [DataMember]
        public LinkMenuData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class LinkMenuData
    {
        [DataMember]
        public List<LinkMenuDataItem> links { get; set; }

        /// <summary>
        /// 설치 언어 (이름이 없는 언어일 때 사용)
        /// </summary>
        [DataMember]
        public string installLocale { get; set; }
    }

    [System.Serializable, DataContract]
    public class LinkMenuDataItem
    {
        [DataMember] public int id { get; set; }
        [DataMember] public string url { get; set; }
        /// <summary>
        /// Raw text as sent; no conversion to a location type happens in these classes.
        /// </summary>
        [DataMember] public string location { get; set; }
        [DataMember] public string systemLink { get; set; }
        [DataMember] public int popupWidth { get; set; }
        [DataMember] public int popupHeight { get; set; }
        [DataMember] public string useQuickLink { get; set; }
        /// <summary>
        /// One display name field per language; a name absent from the data deserializes as null.
        /// </summary>
        [DataMember] public string koname { get; set; }
        [DataMember] public string jpname { get; set; }
        [DataMember] public string zhcnname { get; set; }
        [DataMember] public string zhtwname { get; set; }
        [DataMember] public string viname { get; set; }
        [DataMember] public string enname { get; set; }
        [DataMember] public LinkMenuAttach attach { get; set; }
    }

    [System.Serializable, DataContract]
    public class LinkMenuAttach
    {
        [DataMember]
        public string thumbLarge { get; set; }
    }
}
