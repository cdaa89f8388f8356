/*
 * Carries a note window's URL, window type and optional recipient list; toMailUsers stays null
 * until set.
 */
using System.Collections.Generic;

namespace GroupOffice.NoteMail.Define
{
    class NoteWindowArg
    {
        public string url { get; set; }
        public NoteWindowType winType { get; set; }
        public List<ToMailUser> toMailUsers { get; set; }

        public NoteWindowArg(string url, NoteWindowType winType)
        {
            this.url = url;
            this.winType = winType;
        }
    }
}
