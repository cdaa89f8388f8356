using System.Collections.Generic;

namespace GroupOffice.NoteMail
{
    /// <summary>
    /// 쪽지 창 열기/닫기 (NoteWindowCallManager 가 설정에 따라 고름)
    /// </summary>
    interface INoteMailCaller
    {
        void ShowNoteList(string url);
        void ShowNoteRead(string url);
        void ShowNoteWrite(string url);
        void ShowNoteWrite(string url, string email, string name);
        void ShowNoteWrite(string url, List<ToMailUser> users);
        void AllCloseNoteMailWindow();
    }
}
