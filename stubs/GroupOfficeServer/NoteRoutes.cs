// Stand-in for the groupware server: the notes — the unread count of the note folder, from each
// account's noteUnread in seed.json. The note pages themselves (/app/note...) are the web app the note windows show;
// the browser stand-in renders nothing, so they are not served here.
using System.Collections.Generic;

namespace GroupOfficeServer
{
    public partial class StandInServer
    {
        /// <summary>GET ?flag=U&amp;folder=__go_note__ (UrlManager.URL_NOTEMAIL_NEWCOUNT).</summary>
        public const string UrlNoteMailNewCount = "/api/mail/message/count";
        public const string NoteFolder = "__go_note__";

        void RegisterNoteRoutes()
        {
            Map("GET", UrlNoteMailNewCount, NoteMailNewCount);
        }

        // -> {code, data:{count}}: the unread notes of the session's account
        object NoteMailNewCount(Call c)
        {
            if (c.Param("folder") != NoteFolder || c.Param("flag") != "U")
                return c.Fail(200, "400", "only the unread count of " + NoteFolder + " is served");
            return Ok(new Dictionary<string, object> { { "count", CurrentUser(c.Session).noteUnread.ToString() } });
        }
    }
}
