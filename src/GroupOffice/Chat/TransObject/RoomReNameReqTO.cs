/*
 * Room rename request carrying the user sequence and the new room name on top of the base request
 * fields.
 */
using System;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject {

    class RoomReNameReqTO : BaseReqTransObject {

        public String userSeq { get; set; }
        public String chatRoomName { get; set; }

        //생성자.
        public RoomReNameReqTO() {
        }
    }

}
