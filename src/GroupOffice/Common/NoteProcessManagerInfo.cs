/*
 * Tracks open note windows in two collections guarded by one lock on mWindows: one window per URL,
 * and a list of write windows. The getters return copies, and removeWindow takes a window out of
 * both collections.
 */
using System.Collections.Generic;
using GroupOffice.NoteMail;

namespace GroupOffice.Common
{
    /// <summary>
    /// 열린 쪽지 창: URL 별 창 (목록, 미리보기, 읽기: 같은 URL 이면 다시 씀)과 쓰기 창. 창이 닫히면 빠진다.
    /// </summary>
    public class NoteProcessManagerInfo
    {
        private readonly Dictionary<string, NoteMailChromWindow> mWindows = new Dictionary<string, NoteMailChromWindow>();
        private readonly List<NoteMailChromWindow> mWriteWindows = new List<NoteMailChromWindow>();

        /// <summary>다시 띄울 수 있는 (닫히지 않은) URL 의 창, 없으면 null</summary>
        public NoteMailChromWindow getRecycleWindow(string url)
        {
            // A disposed window still stored for the URL gives null here, while getWindow still
            // returns it.
            NoteMailChromWindow window = getWindow(url);
            return window != null && !window.IsDisposed ? window : null;
        }

        public NoteMailChromWindow getWindow(string url)
        {
            lock (mWindows)
            {
                NoteMailChromWindow window;
                return mWindows.TryGetValue(url, out window) ? window : null;
            }
        }

        public void setWindow(string url, NoteMailChromWindow window)
        {
            // Replaces any window already stored for the URL, and the old one is no longer
            // tracked.
            lock (mWindows) mWindows[url] = window;
        }

        public void setWriteWindow(NoteMailChromWindow window)
        {
            // Guarded by the mWindows lock like the map; the same window added twice is stored
            // twice.
            lock (mWindows) mWriteWindows.Add(window);
        }

        public void removeWindow(NoteMailChromWindow window)
        {
            lock (mWindows)
            {
                mWriteWindows.Remove(window);
                // Only the first entry holding the window is removed. The break is required
                // because changing a Dictionary invalidates the running foreach.
                foreach (KeyValuePair<string, NoteMailChromWindow> pair in mWindows)
                {
                    if (pair.Value == window)
                    {
                        mWindows.Remove(pair.Key);
                        break;
                    }
                }
            }
        }

        public List<NoteMailChromWindow> GetAllWindows()
        {
            // Copies under the lock so callers can iterate while windows are added or removed.
            lock (mWindows) return new List<NoteMailChromWindow>(mWindows.Values);
        }

        public List<NoteMailChromWindow> GetAllWriteWindows()
        {
            lock (mWindows) return new List<NoteMailChromWindow>(mWriteWindows);
        }
    }
}
