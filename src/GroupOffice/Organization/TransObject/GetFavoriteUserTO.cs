/*
 * Holds the favorite-user response that FavoriteWorker gets back from both its POST and DELETE
 * requests: a list of users, each made only of strings. Each JSON key is the property name, since
 * DataMember sets no other name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Organization.TransObject
{
    /// <summary>
    /// 즐겨찾기 사용자 목록 응답
    /// </summary>
    [Serializable, DataContract]
    class GetFavoriteUserTO : BaseTransObject
    {
        [DataMember]
        public List<FavoriteUserData> data { get; set; }
    }

    [Serializable, DataContract]
    public class FavoriteUserData
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string position { get; set; }

        [DataMember]
        public string thumbnail { get; set; }

        [DataMember]
        public string companyId { get; set; }
    }
}
