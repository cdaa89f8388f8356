/*
 * Listens on a named pipe in a background thread, one connection at a time. It reads each
 * connection's full text until the client closes, then hands it to PipeMessage subscribers. Listen
 * captures the caller's SynchronizationContext so handlers run there when one exists. Errors are
 * logged and the loop retries after a one-second pause, so it never ends on its own.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

using GroupOffice.Util;

namespace GroupOffice.Service
{
    /// <summary>
    /// 중복 실행 알림용 named pipe 서버: 연결마다 메시지 하나 (클라이언트가 닫을 때까지) 를 받아 PipeMessage 로 알린다.
    /// PipeMessage 는 Listen 을 호출한 쪽의 SynchronizationContext (UI 스레드) 에서, 없으면 수신 스레드에서 발생
    /// </summary>
    public class PipeServer
    {
        public const string SERVERNAME = "GroupOfficeMessengerPipe";

        public event DelegateMessage PipeMessage;

        private string mPipeName;
        private SynchronizationContext mContext;

        public void Listen(string pipeName)
        {
            mPipeName = pipeName;
            mContext = SynchronizationContext.Current;
            Thread thread = new Thread(ListenLoop);
            // Background, so the endless loop does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Name = "PipeServer " + pipeName;
            thread.Start();
        }

        private void ListenLoop()
        {
            while (true)
            {
                try
                {
                    string message;
                    // A new server stream is made for each connection, after the previous one is
                    // disposed.
                    using (NamedPipeServerStream pipe = new NamedPipeServerStream(mPipeName, PipeDirection.In))
                    {
                        pipe.WaitForConnection();
                        using (StreamReader reader = new StreamReader(pipe, Encoding.UTF8))
                        {
                            message = reader.ReadToEnd();
                        }
                    }
                    RaisePipeMessage(message);
                }
                catch (Exception e)
                {
                    Logger.writeError("PipeServer/ListenLoop pipeName=" + mPipeName + ", Exception " + e.Message);
                    Thread.Sleep(1000);
                }
            }
        }

        private void RaisePipeMessage(string message)
        {
            if (PipeMessage == null)
            {
                return;
            }
            if (mContext != null)
            {
                // Post does not block, so the receive loop does not wait for handlers, and
                // PipeMessage is read again when the posted call runs.
                mContext.Post(state => PipeMessage(message), null);
            }
            else
            {
                PipeMessage(message);
            }
        }
    }
}
