/*
 * Process-wide cache of UserInfoModel objects, keyed by user id in a Hashtable and reached through
 * the lazily created Instance(). AddUserInfo inserts or replaces an entry. GetRepUsers finds every
 * cached user that shares a RepId with a given user. The constructor is public, so other instances
 * can exist, but GetRepUsers always reads the singleton's table rather than its own.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace GroupOffice.Organization.Model
{
    class UsersInfoMap
    {
        public Hashtable usersInfoMap { get; set; }

        public UsersInfoMap()
        {
            usersInfoMap = new Hashtable();
        }

        static UsersInfoMap instance = null;

        /// <summary>
        /// The first call creates the instance, and every later call returns that same object.
        /// </summary>
        public static UsersInfoMap Instance()
        {
            if (instance == null)
                instance = new UsersInfoMap();
            return instance;
        }

        public List<UserInfoModel> GetRepUsers(String userSeq)
        {
            List<UserInfoModel> retList = new List<UserInfoModel>();
            // An unknown id makes the Hashtable indexer return null, so the result is an empty
            // list. For a known id the list includes that user as well, because it shares its own
            // RepId.
            UserInfoModel uim = (UserInfoModel)Instance().usersInfoMap[userSeq];
            if (uim != null)
            {
                String repSeq = uim.RepId;
                foreach (DictionaryEntry de in Instance().usersInfoMap)
                {
                    UserInfoModel uim2 = (UserInfoModel)de.Value;
                    if (repSeq.Equals(uim2.RepId))
                    {
                        retList.Add(uim2);
                    }
                }
            }
            return retList;
        }

        public void AddUserInfo(string userId, UserInfoModel uim)
        {
            // An existing key is removed first because Hashtable.Add throws on a duplicate key, so
            // the new model replaces the old one.
            if (usersInfoMap[userId] != null)
            {
                usersInfoMap.Remove(userId);
                usersInfoMap.Add(userId, uim);
            }
            else
            {
                usersInfoMap.Add(userId, uim);
            }
        }
    }
}
