/*
 * Sends one UTF-8 message to a named pipe on the local machine, waiting up to timeOut milliseconds
 * to connect. Any failure, such as no PipeServer listening, is logged and not rethrown.
 */
using System;
using System.IO.Pipes;
using System.Text;

using GroupOffice.Util;

namespace GroupOffice.Service
{
    /// <summary>
    /// PipeServer 에 메시지 하나를 보낸다 (이미 실행 중인 프로그램에 알림)
    /// </summary>
    public class PipeClient
    {
        public void Send(string message, string pipeName, int timeOut)
        {
            try
            {
                // Closing the pipe at the end of this block ends the server's ReadToEnd for this
                // message.
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    pipe.Connect(timeOut);
                    byte[] buffer = Encoding.UTF8.GetBytes(message);
                    pipe.Write(buffer, 0, buffer.Length);
                    pipe.Flush();
                }
            }
            catch (Exception e)
            {
                Logger.writeError("PipeClient/Send pipeName=" + pipeName + ", Exception " + e.Message);
            }
        }
    }
}
