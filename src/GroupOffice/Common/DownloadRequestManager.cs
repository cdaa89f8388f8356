using System.Collections;

namespace GroupOffice.Common
{
    /// <summary>
    /// 진행 중인 다운로드 (같은 파일을 두 번 받지 않는다), 호출하는 쪽이 lock 한다
    /// </summary>
    public class DownloadRequestManager
    {
        private readonly Hashtable requests = new Hashtable();

        /// <summary>
        /// 받는 중이면 null 이 아니다
        /// </summary>
        public object getDownloadRequest(string key)
        {
            return requests[key];
        }

        public void addDownloadRequest(string key)
        {
            requests[key] = key;
        }

        public void removeDownloadRequest(string key)
        {
            requests.Remove(key);
        }
    }
}
