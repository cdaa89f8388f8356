/*
 * Sends HTTP requests to the application's server with HttpWebRequest, and returns either response
 * streams or deserialized BaseTransObject results, on the calling thread or through the WorkerBase
 * command machinery. The *Command methods store their URL, body and file arguments in mParamMap
 * under the F_ keys and start a command by its CommandType number. excuteCommand later reads those
 * keys back, calls the matching HTTP or file method, and turns the stream or exception into a
 * CommandResultTO through SetResult. The generic Async methods attach a CommandComplete handler
 * that deserializes that result and raises delegateServerData with either a T or a GOException,
 * while the Sync methods call the HTTP methods directly and return T or throw. Every request built
 * here shares ApplicationCommonData.data.CookieContainer and reads the Set* fields at build time,
 * so those setters must run before a request starts.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using GroupOffice.Util;

namespace GroupOffice.Common.Server
{
    /// <summary>
    /// Server에 HTTP 통신은 해당 클래스를 사용
    /// </summary>
    [Obsolete("해당 class가 아닌 RestfulService class 사용 권장, 기능이 구현되어 있지 않은 경우, RestSharp를 사용하여 RestfulService에 구현하여 사용")]
    public class ServerData : WorkerBase
    {
        public delegate void DelegateServer(object result);
        /// <summary>
        /// Receives either a deserialized T or a GOException from the handlers below. It has no
        /// default handler, so raising it with no subscriber throws NullReferenceException.
        /// </summary>
        public event DelegateServer delegateServerData;
        /// <summary>
        /// Starts with an empty handler so the status forwarders can raise it without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event DelegateServer delegateServerDataStatus = delegate(object param){ return; };

        /// <summary>
        /// 커맨드라인 type
        /// </summary>
        public enum CommandType
        {
            /// <summary>
            /// These are the ints passed to initCommand and compared against mCommand in
            /// excuteCommand and GetCommandToString. They are not in declaration order, so any
            /// lookup must go by value.
            /// </summary>
            POST = 1, GET = 4, DELETE = 5, UPLOADFILE = 2, DOWNLOADFILE = 3, PUT = 6, DOWNLOADFILE_FULLURL =7
        }
        //for HTTP
        public static string CONTENTTYPE_JSON = "application/json;";
        public static string CONTENTTYPE_FORM_URLENCODE = "application/x-www-form-urlencoded";
        public static string CONTENTTYPE_MULTIPARTFORM = "multipart/form-data";
        
        /// <summary>
        /// Keys under which the *Command methods store arguments in mParamMap; excuteCommand reads
        /// the same keys back, so both sides must use these constants.
        /// </summary>
        const string F_URL = "URL";
        const string F_DATA = "DATA";
        const string F_URITEMLATE = "URITEMLATE";
        const string F_IDICTIONARY_PRAM = "IDICTIONARY_PRAM";
        const string F_NAMEVALUE_COLLECTION = "NAMEVALUE_COLLECTION";
        const string F_UPLOAD_FILES = "UPLOAD_FILES";
        const string F_DOWONLOADFILEPATH = "DOWONLOADFILEPATH";
        /// <summary>
        /// 10 × 1024 = 10240 bytes per chunk read from the file and written to the upload stream,
        /// and one progress report per chunk.
        /// </summary>
        const int UPLOAD_PACKET_SIZE = 1024*10* 1;//10K
        
        /// <summary>
        /// Passed to UrlManager.getDefaultServerURL to pick the base URL. excuteCommand and
        /// SyncHttpMethod can force it to true, and only SetUseSSL sets it back.
        /// </summary>
        private bool UseSSL;
        /// <summary>
        /// When true, PostMethod adds the header GO-Keep: Authentication; no other request method
        /// reads this flag.
        /// </summary>
        private bool GOKeep;
        private bool IgnoreSSL;
        /// <summary>
        /// -1 means unset. The request methods apply it only when it is above zero, so
        /// HttpWebRequest's own default timeout stays in effect until SetTimeOut is called.
        /// </summary>
        private int TimeOut = -1;
        /// <summary>
        /// Null means JSON; every builder except UploadFiles reads this field.
        /// </summary>
        private string ContentType;

        public ServerData()
        {
            
        }

        public void SetContentType(string contentType)
        {
            ContentType = contentType;
        }

        public void SetUseSSL(bool useSSL)
        {
            UseSSL = useSSL;
        }

        public void SetIgnoreSSL(bool ignoreSSL)
        {
            IgnoreSSL = ignoreSSL;
        }

        public void SetGOKeep(bool gokeep)
        {
            GOKeep = gokeep;
        }

        public void SetTimeOut(int milisec)
        {
            // Enforces a 20-second floor: SetTimeOut(5000) stores 20000, while SetTimeOut(30000)
            // stores 30000.
            if (milisec < 20000)
                TimeOut = 20000;
            else TimeOut = milisec;
        }

        protected void PostCommand(string url, string data)
        {
            // Each *Command method adds its arguments to mParamMap and then calls initCommand with
            // the type; excuteCommand reads the same entries back.
            mParamMap.Add(F_URL, url);
            mParamMap.Add(F_DATA, data);
            initCommand((int)CommandType.POST);
        }

        protected void DeleteCommand(string url, string data)
        {
            mParamMap.Add(F_URL, url);
            mParamMap.Add(F_DATA, data);
            initCommand((int)CommandType.DELETE);
        }
        protected void GetCommand(string url, string data)
        {
            mParamMap.Add(F_URL, url);
            mParamMap.Add(F_DATA, data);
            initCommand((int)CommandType.GET);
        }

        protected void UploadFilesCommand(string url, List<UploadFile> files, NameValueCollection values)
        {
            mParamMap.Add(F_URL, url);
            mParamMap.Add(F_UPLOAD_FILES, files);
            mParamMap.Add(F_NAMEVALUE_COLLECTION, values);
            // Upload, PUT and the progress-reporting downloads pass true as the second initCommand
            // argument. GET, POST, DELETE and DownloadFileNoReportCommand use the one-argument
            // form.
            initCommand((int)CommandType.UPLOADFILE, true);
        }

        protected void DownloadFileWithFillUrlCommand(string url, string data, string downloadFilPath)
        {
            mParamMap.Add(F_URL, url);
            mParamMap.Add(F_DATA, data);
            mParamMap.Add(F_DOWONLOADFILEPATH, downloadFilPath);
            initCommand((int)CommandType.DOWNLOADFILE_FULLURL, true);
        }

        protected void DownloadFileCommand(string url, string data, string downloadFilPath)
        {
            
            mParamMap.Add(F_URL, url);
            mParamMap.Add(F_DATA, data);
            mParamMap.Add(F_DOWONLOADFILEPATH, downloadFilPath);
            initCommand((int)CommandType.DOWNLOADFILE, true);
      
        }

        protected void DownloadFileNoReportCommand(string url, string data, string downloadFilPath)
        {
            mParamMap.Add(F_URL, url);
            mParamMap.Add(F_DATA, data);
            mParamMap.Add(F_DOWONLOADFILEPATH, downloadFilPath);
            initCommand((int)CommandType.DOWNLOADFILE);

        }

        protected Stream DownloadFileNoReport(string url, string data, string downloadFilPath)
        {
           // Runs Download directly on the calling thread with a relative URL, without starting a
           // command; Download's ReportStatus calls still happen.
           return DownloadFile(url, data, downloadFilPath);
        }

        protected void PutCommand(string url, string data)
        {
            mParamMap.Add(F_URL, url);
            mParamMap.Add(F_DATA, data);
            initCommand((int)CommandType.PUT, true);
        }

        protected void ReExcuteCommandNewData(string data)
        {
            // Removes the old body first so that Add does not meet an existing F_DATA key. The URL
            // and any other stored entries are left as they were for ReCommand.
            mParamMap.Remove(F_DATA);
            mParamMap.Add(F_DATA, data);
            ReCommand();
        }

        /// <summary>
        /// Has the BackgroundWorker DoWork signature. It reads back what a *Command method stored,
        /// dispatches on mCommand, and always ends in exactly one SetResult call, whether the
        /// request succeeds or fails.
        /// </summary>
        protected override void excuteCommand(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Forces SSL when the application is configured for HTTPS across all requests. Any
            // other scope leaves whatever SetUseSSL chose.
            if (ApplicationCommonData.data.IsHttps)
            {
                if (ApplicationCommonData.data.HttpsScope == HttpsScope.ALL)
                {
                    this.UseSSL = true;
                }
            }
            
            // Read before the try so that both catch blocks can log the URL. If the entry is
            // missing, this line throws outside the try.
            string url = mParamMap[F_URL].ToString();
            Stream stream = null;
            try
            {
                // A command number with no case leaves stream null, and SUCCESS is still reported
                // with a null stream.
                switch (mCommand)
                {
                    case (int)CommandType.POST:
                        stream = PostMethod(url, mParamMap[F_DATA].ToString());
                        break;
                    case (int)CommandType.UPLOADFILE:
                        stream = UploadFiles(mParamMap[F_URL].ToString(), mParamMap[F_UPLOAD_FILES] as List<UploadFile>, mParamMap[F_NAMEVALUE_COLLECTION] as NameValueCollection);
                        break;
                    case (int)CommandType.DOWNLOADFILE:
                        stream = DownloadFile(mParamMap[F_URL].ToString(), mParamMap[F_DATA].ToString(), mParamMap[F_DOWONLOADFILEPATH].ToString());
                        break;
                    case (int)CommandType.DOWNLOADFILE_FULLURL:
                        stream = DownloadFileFullUrl(mParamMap[F_URL].ToString(), mParamMap[F_DATA].ToString(), mParamMap[F_DOWONLOADFILEPATH].ToString());
                        break;
                    case (int)CommandType.GET:
                        stream = GetMethod(mParamMap[F_URL].ToString(), mParamMap[F_DATA].ToString());
                        break;
                    case (int)CommandType.DELETE:
                        stream = DeleteMethod(mParamMap[F_URL].ToString(), mParamMap[F_DATA].ToString());
                        break;
                    case (int)CommandType.PUT:
                        stream = PutMethod(mParamMap[F_URL].ToString(), mParamMap[F_DATA].ToString());
                        break;
                }

                // The download cases return null, so their SUCCESS result carries no stream; the
                // file has already been written to disk.
                SetResult(MakeResult(GOExCode.SUCCESS, string.Empty, stream));
            }
            catch (WebException we)
            {
               // Both catches funnel into WebExceptionProc, which maps the exception to a result
               // code. A GOException thrown for cancellation or a rejected download keeps its own
               // code and attached object.
               SetResult(WebExceptionProc(we, url, GetCommandToString(mCommand)));
            }
            catch (Exception ex)
            {
                SetResult(WebExceptionProc(ex, url, GetCommandToString(mCommand)));
            }
        }

        private string GetCommandToString(int command)
        {
            // Converts the current mCommand to its enum name by parsing its digits: 4 becomes "4"
            // and then GET. A number with no named member, such as 0, comes back as "0".
            var enumCommand = (CommandType)Enum.Parse(typeof(CommandType), mCommand.ToString());
            return enumCommand.ToString();
        }

        #region Http Method

        /// <summary>
        /// Sends data as a UTF-8 body and returns the open response stream. Whoever consumes the
        /// result must read and close that stream.
        /// </summary>
        private Stream PostMethod(string subUrl, string data)
        {
            HttpWebRequest httpWebrequest;

            string url = "";
            
            var encoding = UTF8Encoding.UTF8;
            var postData = encoding.GetBytes(data);           
            // subUrl is appended to the base server URL, so it should start with whatever
            // separator that base expects.
            url = UrlManager.getDefaultServerURL(UseSSL) + subUrl;
            httpWebrequest = (HttpWebRequest)HttpWebRequest.Create(url);

            // Identifies the client as GO-PC plus the application version, in both the User-Agent
            // and GO-Agent headers.
            httpWebrequest.UserAgent = "GO-PC/" + ControlUtil.GetAppVersionString();

            httpWebrequest.Headers.Add("GO-Agent", "GO-PC");
            if (TimeOut > 0)
                httpWebrequest.Timeout = TimeOut;

            if (GOKeep)
                httpWebrequest.Headers.Add("GO-Keep", "Authentication");

            httpWebrequest.Method = "POST";

            
            if(ContentType == null)
            {
                httpWebrequest.ContentType = CONTENTTYPE_JSON;
            } else
            {
                httpWebrequest.ContentType = ContentType;
            }
            

            httpWebrequest.Accept = CONTENTTYPE_JSON;
            // Uses the byte count, not the character count. For example, {"n":"é"} is 9 characters
            // but 10 UTF-8 bytes, because é takes two bytes.
            httpWebrequest.ContentLength = postData.Length;
            // The shared container sends cookies received by earlier responses, such as a session,
            // and stores the cookies this response sets.
            httpWebrequest.CookieContainer = ApplicationCommonData.data.CookieContainer;
            
            // The body must be fully written and the request stream closed before GetResponse,
            // otherwise the request is not complete.
            Stream httpRequstStream = httpWebrequest.GetRequestStream();
            //Send postdata to server
            httpRequstStream.Write(postData, 0, postData.Length);
            //Close request stream
            httpRequstStream.Close();
            
            // GetResponse throws WebException for 4xx and 5xx statuses. The caller's catch passes
            // that exception to WebExceptionProc.
            HttpWebResponse httpResp = (HttpWebResponse)httpWebrequest.GetResponse();
            // Refills the response's Cookies with what the shared container now holds for this
            // URI.
            httpResp.Cookies = httpWebrequest.CookieContainer.GetCookies(httpWebrequest.RequestUri);
            return httpResp.GetResponseStream();
        }

        /// <summary>
        /// Same flow as PostMethod with the PUT verb, except that it never sends the GO-Keep
        /// header.
        /// </summary>
        private Stream PutMethod(string subUrl, string data)
        {
            HttpWebRequest httpWebrequest;

            string url = "";

            var encoding = UTF8Encoding.UTF8;
            var postData = encoding.GetBytes(data);
            url = UrlManager.getDefaultServerURL(UseSSL) + subUrl;
            httpWebrequest = (HttpWebRequest)HttpWebRequest.Create(url);

            httpWebrequest.Method = "PUT";
            if(ContentType == null)
            {
                httpWebrequest.ContentType = CONTENTTYPE_JSON;
            } else
            {
                httpWebrequest.ContentType = ContentType;
            }
            
            httpWebrequest.Accept = CONTENTTYPE_JSON;
            if (TimeOut > 0)
                httpWebrequest.Timeout = TimeOut;
            httpWebrequest.ContentLength = postData.Length;
            httpWebrequest.UserAgent = "GO-PC/" + ControlUtil.GetAppVersionString();
            httpWebrequest.Headers.Add("GO-Agent", "GO-PC");
            httpWebrequest.CookieContainer = ApplicationCommonData.data.CookieContainer;
            Stream httpRequstStream = httpWebrequest.GetRequestStream();
            //Send postdata to server
            httpRequstStream.Write(postData, 0, postData.Length);
            //Close request stream
            httpRequstStream.Close();

            HttpWebResponse httpResp = (HttpWebResponse)httpWebrequest.GetResponse();
            httpResp.Cookies = httpWebrequest.CookieContainer.GetCookies(httpWebrequest.RequestUri);
            return httpResp.GetResponseStream();
        }

        /// <summary>
        /// DELETE also carries a body. Empty data gives ContentLength 0 and a zero-byte write.
        /// </summary>
        private Stream DeleteMethod(string subUrl, string data)
        {
            HttpWebRequest httpWebrequest;

            string url = UrlManager.getDefaultServerURL(UseSSL) + subUrl;
            var encoding = UTF8Encoding.UTF8;
            var postData = encoding.GetBytes(data);
            httpWebrequest = (HttpWebRequest)HttpWebRequest.Create(url);
            httpWebrequest.Method = "DELETE";
            if (ContentType == null)
            {
                httpWebrequest.ContentType = CONTENTTYPE_JSON;
            }
            else
            {
                httpWebrequest.ContentType = ContentType;
            }
            httpWebrequest.Accept = CONTENTTYPE_JSON;
            if (TimeOut > 0)
                httpWebrequest.Timeout = TimeOut;
            httpWebrequest.ContentLength = postData.Length;
            httpWebrequest.UserAgent = "GO-PC/" + ControlUtil.GetAppVersionString();
            httpWebrequest.Headers.Add("GO-Agent", "GO-PC");
            httpWebrequest.CookieContainer = ApplicationCommonData.data.CookieContainer;
            Stream httpRequstStream = httpWebrequest.GetRequestStream();
            //Send postdata to server
            httpRequstStream.Write(postData, 0, postData.Length);
            //Close request stream
            httpRequstStream.Close();

            HttpWebResponse httpResp = (HttpWebResponse)httpWebrequest.GetResponse();
            httpResp.Cookies = httpWebrequest.CookieContainer.GetCookies(httpWebrequest.RequestUri);
            return httpResp.GetResponseStream();
        }

        /// <summary>
        /// Sends no body; data, when present, becomes the query string.
        /// </summary>
        private Stream GetMethod(string subUrl, string data)
        {
            HttpWebRequest httpWebrequest;

            string url = "";
            // Example: subUrl "/list?page=1" with data "size=20" yields base +
            // "/list?page=1&size=20", and subUrl "/list" with the same data yields base +
            // "/list?size=20".
            if (data == null || data.Equals(""))
            {
                url = UrlManager.getDefaultServerURL(UseSSL) + subUrl;
            }
            else if (subUrl.Contains("?"))
            {
                url = UrlManager.getDefaultServerURL(UseSSL) + subUrl + "&" + data;
            }
            else
            {
                url = UrlManager.getDefaultServerURL(UseSSL) + subUrl + "?" + data;
            }
           
            httpWebrequest = (HttpWebRequest)HttpWebRequest.Create(url);
            httpWebrequest.Method = "GET";

            // Content-Type is set even though a GET carries no body here.
            if (ContentType == null)
            {
                httpWebrequest.ContentType = CONTENTTYPE_JSON;
            }
            else
            {
                httpWebrequest.ContentType = ContentType;
            }
            httpWebrequest.Accept = CONTENTTYPE_JSON;
            if (TimeOut > 0)
                httpWebrequest.Timeout = TimeOut;
            httpWebrequest.UserAgent = "GO-PC/" + ControlUtil.GetAppVersionString();
            httpWebrequest.Headers.Add("GO-Agent", "GO-PC");
            httpWebrequest.CookieContainer = ApplicationCommonData.data.CookieContainer;
            HttpWebResponse httpResp = (HttpWebResponse)httpWebrequest.GetResponse();
            return httpResp.GetResponseStream();
        }

        /// <summary>
        /// NameValueCollection form-data and file upload
        /// </summary>  
        /// <param name="subUrl">상대경로주소</param>
        /// <param name="files"></param>
        /// <param name="values"></param>
        /// <returns>Upload file info string</returns>
        private Stream UploadFiles(string subUrl, List<UploadFile> files, NameValueCollection values)
        {
            
            // Builds a multipart/form-data POST in two passes: first it counts every byte it will
            // send, then it writes the same pieces in the same order. The two passes must stay in
            // step.
            string url = UrlManager.getDefaultServerURL(UseSSL) + subUrl;
            HttpWebRequest httpWebrequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebrequest.Method = "POST";
            // The boundary comes from the current tick count in hex, so it differs between
            // requests made at different ticks.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x", System.Globalization.NumberFormatInfo.InvariantInfo);
            httpWebrequest.ContentType = "multipart/form-data; boundary=" + boundary;
            httpWebrequest.Accept = CONTENTTYPE_JSON;
            httpWebrequest.UserAgent = "GO-PC/" + ControlUtil.GetAppVersionString();
            httpWebrequest.Headers.Add("GO-Agent", "GO-PC");
            // Without write buffering, ContentLength must be known before the first write and must
            // equal the bytes actually written, or HttpWebRequest rejects the request.
            httpWebrequest.AllowWriteStreamBuffering = false;
            httpWebrequest.KeepAlive = true;
            httpWebrequest.ProtocolVersion = HttpVersion.Version10;
            httpWebrequest.CookieContainer = ApplicationCommonData.data.CookieContainer;
            // -1 disables the timeout for uploads, regardless of SetTimeOut.
            httpWebrequest.Timeout = -1;
            var noCachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
            httpWebrequest.CachePolicy = noCachePolicy;

            // Multipart delimiter lines are "--" plus the boundary declared in the header; the
            // header above keeps the bare value.
            boundary = "--" + boundary;
            long contentLength = 0;

            // File sizes are taken from disk now, and the contents are streamed later.
            foreach (UploadFile file in files)
                contentLength += (new FileInfo(file.Filename)).Length;

            byte[] buffer = null;
            if (values != null)
            {
                // Each form value adds three pieces: a delimiter line, a Content-Disposition line
                // ending in a blank line, and the UTF-8 value plus a newline.
                foreach (string name in values.Keys)
                {
                    buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                    contentLength += buffer.Length;

                    buffer = Encoding.ASCII.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"{1}{1}", name, Environment.NewLine));
                    contentLength += buffer.Length;

                    buffer = Encoding.UTF8.GetBytes(values[name] + Environment.NewLine);
                    contentLength += buffer.Length;
                }
            }

            foreach (UploadFile file in files)
            {
                buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                contentLength += buffer.Length;

                // Encoded as UTF-8, so a non-ASCII file name is counted by its byte length,
                // matching the write below.
                buffer = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}",
                    file.Name, StringUtil.getFileNameExtractFromPath(file.Filename), Environment.NewLine));
                contentLength += buffer.Length;

                buffer = Encoding.ASCII.GetBytes(string.Format("Content-Type: {0}{1}{1}", file.ContentType, Environment.NewLine));
                contentLength += buffer.Length;
            }

            // One newline follows each file's content, so its length is counted once per file.
            buffer = Encoding.ASCII.GetBytes(Environment.NewLine);
            contentLength += buffer.Length * files.Count;

            // The closing delimiter has no newline after it.
            buffer = Encoding.ASCII.GetBytes(boundary + "--");
            contentLength += buffer.Length;

            // Example with no form values and one 100-byte file, where D is the delimiter length
            // and the newline is 2 bytes: total = 100 + (D+2) + disposition line + Content-Type
            // line + 2 + (D+2).
            httpWebrequest.ContentLength = contentLength;
            byte[] boundarybytes;
            byte[] trailer;
            httpWebrequest.Headers.Add("pragma", "no-cache");
            httpWebrequest.Headers.Add("cache-control", "no-cache");
            // The write pass below uses the same strings and encodings as the count above.
            using (Stream requestStream = httpWebrequest.GetRequestStream())
            {
                if (values != null)
                {
                    foreach (string name in values.Keys)
                    {
                        boundarybytes = System.Text.Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                        requestStream.Write(boundarybytes, 0, boundarybytes.Length);

                        boundarybytes = System.Text.Encoding.ASCII.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"{1}{1}", name, Environment.NewLine));
                        requestStream.Write(boundarybytes, 0, boundarybytes.Length);

                        boundarybytes = System.Text.Encoding.UTF8.GetBytes(values[name] + Environment.NewLine);
                        requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                    }
                }
               
                foreach (UploadFile file in files)
                {
                    // A fresh status object per file makes each file's progress start from zero.
                    DownUploadStatusInfo status = new DownUploadStatusInfo();
                    boundarybytes = System.Text.Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);

                    boundarybytes = System.Text.Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}", file.Name, StringUtil.getFileNameExtractFromPath(file.Filename), Environment.NewLine));
                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);

                    boundarybytes = System.Text.Encoding.ASCII.GetBytes(string.Format("Content-Type: {0}{1}{1}", file.ContentType, Environment.NewLine));
                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);

                    // FileShare.ReadWrite lets the upload open a file that another process still
                    // has open for writing.
                    using (FileStream fileStream = new FileStream(file.Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {

                        status.status = DownUploadStatus.Start;
                        status.totalSize = (int)fileStream.Length;
                        status.currentSize = 0;
                        this.ReportStatus(0, status);




                        byte[] buf = new byte[UPLOAD_PACKET_SIZE];
                        // currentSize already includes a chunk before that chunk is reported and
                        // written. For a 25600-byte file the reports are 10240, 20480, 25600, and
                        // the final read of 0 ends the loop.
                        int size = fileStream.Read(buf, 0, UPLOAD_PACKET_SIZE);
                        status.status = DownUploadStatus.Doing;
                        status.currentSize += size;

                        while (size > 0)
                        {
                            // Checked once per chunk. Cancelling closes both streams and throws a
                            // GOException with ERR_C_WORK_CANCEL, which excuteCommand passes
                            // through WebExceptionProc unchanged.
                            if (this.isWorkerCancel)
                            {
                                //Stream Close
                                requestStream.Close();
                                fileStream.Close();
                                throw new GOException(GOExCode.ERR_C_WORK_CANCEL, string.Empty);
                            }

                            this.ReportStatus(0, status);
                        
                            requestStream.Write(buf, 0, size);
                            requestStream.Flush();
                            size = fileStream.Read(buf, 0, UPLOAD_PACKET_SIZE);

                            status.currentSize += size;
                        
                        }

                        status.status = DownUploadStatus.Finish;
                        this.ReportStatus(0, status);

                        // Ends the file's content before the next delimiter or the trailer.
                        boundarybytes = System.Text.Encoding.ASCII.GetBytes(Environment.NewLine);
                        requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                        fileStream.Close();
                    }
                }

            

                // The trailer closes the multipart body; disposing the stream then completes the
                // request.
                trailer = System.Text.Encoding.ASCII.GetBytes(boundary + "--");
                requestStream.Write(trailer, 0, trailer.Length);
            }

            // The response body is returned unread; UploadFile's handler deserializes it.
            WebResponse webResponse = httpWebrequest.GetResponse();
            return webResponse.GetResponseStream();
        }

        
        #endregion

        #region File Method

        private Stream DownloadFileFullUrl(string url, string data, string downloadFilPath)
        {
            // The URL is used exactly as given, with no server base prepended.
            return Download(url, data, downloadFilPath, true);
        }

        private Stream DownloadFile(string url, string data, string downloadFilPath)
        {
            // The URL is relative and is appended to the base server URL.
            return Download(url, data, downloadFilPath, false);
        }

        /// <summary>
        /// Issues a GET, checks the response Content-Type, and streams accepted content into
        /// downloadFilPath while reporting progress. It returns null, and any other content type
        /// becomes an ERR_C_DOWNLOAD_FAIL GOException.
        /// </summary>
        private Stream Download(string url, string data, string downloadFilPath, bool isFullUrl)
        {
            int totalSize = 0;
            Stream responseStream = null;
            Stream fileStream = null;
            WebResponse webResponse = null;

            var encoding = UTF8Encoding.UTF8;
            var postData = encoding.GetBytes(data);

            string finalUrl = string.Empty;
            if (isFullUrl)
                finalUrl = url;
            else
                finalUrl = UrlManager.getDefaultServerURL(UseSSL) + url;

            var httpWebrequest = (HttpWebRequest)HttpWebRequest.Create(finalUrl);
            httpWebrequest.Method = "GET";

            if (ContentType == null)
            {
                httpWebrequest.ContentType = CONTENTTYPE_JSON;
            }
            else
            {
                httpWebrequest.ContentType = ContentType;
            }

            httpWebrequest.Accept = CONTENTTYPE_JSON;
            httpWebrequest.UserAgent = "GO-PC/" + ControlUtil.GetAppVersionString();
            httpWebrequest.Headers.Add("GO-Agent", "GO-PC");
            httpWebrequest.CookieContainer = ApplicationCommonData.data.CookieContainer;
            httpWebrequest.ContentLength = postData.Length;

            DownUploadStatusInfo status = new DownUploadStatusInfo();
            // A body is written only when data is non-empty; the public download methods in this
            // class pass an empty string.
            if (postData.Length > 0)
            {
                using (Stream httpRequstStream = httpWebrequest.GetRequestStream())
                {
                    httpRequstStream.Write(postData, 0, postData.Length);
                    httpRequstStream.Flush();
                }
            }

            webResponse = httpWebrequest.GetResponse();

            // Accepts any type containing application/, image, message/ or text/plain. Anything
            // else, such as text/html, goes to the else branch.
            if (webResponse.ContentType.Contains("application/octet-stream") || webResponse.ContentType.Contains("text/plain")
                    || webResponse.ContentType.Contains("image") || webResponse.ContentType.Contains("application/")
                    || webResponse.ContentType.Contains("message/"))
            {

                status.status = DownUploadStatus.Start;
                // ContentLength is -1 when the server sends none, and that -1 is reported as the
                // total.
                status.totalSize = (int) webResponse.ContentLength;
                status.currentSize = 0;
                this.ReportStatus(0, status);

                using (responseStream = webResponse.GetResponseStream())
                using (fileStream = File.Create(downloadFilPath))
                {
                    // Copies in 1024-byte chunks, checking for cancellation before each read.
                    byte[] bytes = new byte[1024];
                    int nRead;

                    do
                    {
                        // Cancelling closes the response and both streams and throws
                        // ERR_C_WORK_CANCEL. The partly written file stays on disk.
                        if (this.isWorkerCancel)
                        {
                            if (webResponse != null)
                                webResponse.Close();
                            if (responseStream != null)
                                responseStream.Close();
                            if (fileStream != null)
                                fileStream.Close();

                            throw new GOException(GOExCode.ERR_C_WORK_CANCEL, string.Empty);
                        }        

                        // The final read returns 0, writes nothing, reports the unchanged total
                        // once more, and ends the loop.
                        nRead = responseStream.Read(bytes, 0, bytes.Length);
                        fileStream.Write(bytes, 0, nRead);
                        totalSize += nRead;

                        status.status = DownUploadStatus.Doing;
                        status.currentSize = totalSize;
                        this.ReportStatus(0, status);
                    } while (nRead > 0);
                }

                status.status = DownUploadStatus.Finish;
                this.ReportStatus(0, status);
            }
            else
            {
                // The unread response body is attached to the GOException, so the callers can
                // deserialize the server's reply from it.
                Logger.writeWarn("ServerData/DownloadFile miss ContentType - " + webResponse.ContentType);
                throw new GOException(GOExCode.ERR_C_DOWNLOAD_FAIL, string.Empty, webResponse.GetResponseStream());
            }


            if (webResponse != null)
                webResponse.Close();
            if (responseStream != null)
                responseStream.Close();
            if (fileStream != null)
                fileStream.Close();

            // Success carries no stream; the result is the file at downloadFilPath.
            return null;
        }
        #endregion


        #region Exception

        /// <summary>
        /// Maps an exception to a CommandResultTO, checking in order: a 405 message, a TLS trust
        /// failure, an HTTP error with a body, a GOException, and then a generic HTTP error.
        /// </summary>
        CommandResultTO WebExceptionProc(Exception e, string url, string methodName)
        {

            // Matches on the message text that WebException uses for a 405 status.
            if (e.Message != null && e.Message.Contains("(405) Method Not Allowed"))
            {
                Logger.writeError("WebExceptionProc/", methodName, " Exception-", e.Message, ",url=" + url);
                return MakeResult(GOExCode.ERR_C_SERVER_NOTALLOWMETHOD, Properties.Resources.MSG_ERR_SERVER_NOTALLOWMETHOD, null);
            } 
            else if (e.GetType() == typeof(WebException) && ((WebException)e).Status == WebExceptionStatus.TrustFailure)
            {
                // TrustFailure means server certificate validation failed during the TLS
                // handshake.
                Logger.writeError("WebExceptionProc/", methodName," TrustFailure, url=", url);
                return MakeResult(GOExCode.ERR_C_TRUSTFAIL, Properties.Resources.MSG_ERR_HTTP, null);
            }
            else if (e.GetType() == typeof(WebException) && ((WebException)e).Response != null
                && ((WebException)e).Response.GetResponseStream() != null)
            {
                // The server answered with an error status and a body, which is what the next
                // checks use.
                Logger.writeError("WebExceptionProc/", methodName, " WebException-", e.Message, ",url=", url);
                // A 503 body is read as a BaseTransObject, and its message is returned with
                // ERR_S_UPGRADE.
                if(((HttpWebResponse)((WebException)e).Response).StatusCode.Equals(HttpStatusCode.ServiceUnavailable))
                {
                    BaseTransObject rTo = BaseTransObject.DeserializeJson<BaseTransObject>(((WebException)e).Response.GetResponseStream());
                    return MakeResult(GOExCode.ERR_S_UPGRADE, rTo.message, null);
                }
                // Any other error status is returned as SUCCESS with the error body as the stream.
                // Callers therefore deserialize the server's error object as if it were a normal
                // T.
                return MakeResult(GOExCode.SUCCESS, string.Empty, ((WebException)e).Response.GetResponseStream());
            } else if(e.GetType() == typeof(GOException))
            {
                // Checks the exact type, so a subclass of GOException falls through to the generic
                // branch. Otherwise its code, message and attached object, such as a download
                // error body, are passed through.
                return MakeResult(((GOException)e).GoCode, ((GOException)e).GoMessage, ((GOException)e).refobj);
            }

            Logger.writeError("WebExceptionProc/", methodName, " Exception-", e.Message, ",url=", url);
            // Everything else, such as a timeout or a refused connection, becomes
            // ERR_C_HTTPWEBREQUEST with the generic HTTP message.
            return MakeResult(GOExCode.ERR_C_HTTPWEBREQUEST, Properties.Resources.MSG_ERR_HTTP, null);

        }
        #endregion

        #region API Method
        /// <summary>
        /// The Async API methods turn requestTo into a query string or JSON with getParams and
        /// start a command. Their result arrives later through delegateServerData.
        /// </summary>
        public void GetAsyncCommand<T>(string url, BaseReqTransObject requestTo = null) where T : BaseTransObject
        {
            AsyncCommand<T>(url, getParams(requestTo), CommandType.GET);
        }

        public void PostAsyncCommand<T>(string url, BaseReqTransObject requestTo = null) where T : BaseTransObject
        {
            AsyncCommand<T>(url, getParams(requestTo), CommandType.POST);
        }

		public void PutAsyncCommand<T>(string url, BaseReqTransObject requestTo = null) where T : BaseTransObject
		{
			AsyncCommand<T>(url, getParams(requestTo), CommandType.PUT);
		}

        public void DeleteAsyncCommand<T>(string url, BaseReqTransObject requestTo = null) where T : BaseTransObject
        {
            AsyncCommand<T>(url, getParams(requestTo), CommandType.DELETE);
        }
        /// <summary>
        /// The query string is sent as given; for PUT it becomes the request body.
        /// </summary>
        public void PutAsyncCommand<T>(string url, string query) where T : BaseTransObject
        {
            AsyncCommand<T>(url, query, CommandType.PUT);
        }
        
        /// <summary>
        /// The Sync API methods run the request on the calling thread. They return T or throw
        /// GOException.
        /// </summary>
        public T GetSyncCommand<T>(string url, BaseReqTransObject requestTo = null) where T : BaseTransObject
        {
            return SyncCommand<T>(url, getParams(requestTo), CommandType.GET);
        }

        public T PostSyncCommand<T>(string url, BaseReqTransObject requestTo = null) where T : BaseTransObject
        {
            return SyncCommand<T>(url, getParams(requestTo), CommandType.POST);
        }

		public T PutSyncCommand<T>(string url, BaseReqTransObject requestTo = null) where T : BaseTransObject
		{
			return SyncCommand<T>(url, getParams(requestTo), CommandType.PUT);
		}

        public T DeleteSyncCommand<T>(string url, BaseReqTransObject requestTo = null) where T : BaseTransObject
        {
            return SyncCommand<T>(url, getParams(requestTo), CommandType.DELETE);
        }

        /// <summary>
        /// The query string is sent as given: appended to the URL for GET, or used as the body for
        /// POST.
        /// </summary>
        public T GetSyncCommand<T>(string url, string query) where T : BaseTransObject
        {
            return SyncCommand<T>(url, query, CommandType.GET);
        }

        public T PostSyncCommand<T>(string url, string query) where T : BaseTransObject
        {
            return SyncCommand<T>(url, query, CommandType.POST);
        }

        /// <summary>
        /// Null requestTo gives an empty string, so GET adds no query and POST, PUT or DELETE send
        /// a zero-length body. Otherwise IsQueryString chooses the query string form or the JSON
        /// form.
        /// </summary>
        private string getParams(BaseReqTransObject requestTo)
        {
            string param;
            if (requestTo != null)
            {
                if (requestTo.IsQueryString)
                {
                    param = requestTo.ToQueryStringParam();
                }
                else
                {
                    param = requestTo.ToJsonParam();
                }
            }
            else
            {
                param = string.Empty;
            }

            return param;
        }
        #endregion

        #region Download/Upload File Async
        /// <summary>
        /// Downloads from a complete URL in the background. CommandStatus progress is forwarded to
        /// delegateServerDataStatus, and the outcome arrives through delegateServerData.
        /// </summary>
        public void DownloadFileWithFullPath<T>(string url, string downloadFilePath, T resultTo) where T : BaseTransObject
        {
            this.mReportStatusPercent = 10;
            // Each call adds another handler, so a second call on the same instance leaves the
            // earlier handlers attached.
            this.CommandStatus += new DelegateCommandStatus((status) =>
            {

                delegateServerDataStatus(status);
            });

            this.CommandComplete += new DelegateCommandComplete(commandResult =>
            {

                if (Logger.isDebug())
                {
                    Logger.writeDebug("ChatServerData/DownloadFile commandResult=", commandResult.code, " ,url=" + url + " ,downloadPath=", downloadFilePath);
                }
                try
                {
                    // SUCCESS marks the caller's own resultTo. ERR_C_DOWNLOAD_FAIL replaces it
                    // with the server's reply, and any other code is delivered as a GOException.
                    if (commandResult.code.Equals(GOExCode.SUCCESS))
                    {
                        resultTo.code = GOExCode.SUCCESS;
                    }
                    else if (commandResult.code.Equals(GOExCode.ERR_C_DOWNLOAD_FAIL))
                    {
                        // For this code, obj is the response body stream that Download attached to
                        // its GOException.
                        resultTo = BaseTransObject.DeserializeJson<T>(commandResult.obj as Stream);
                        if (Logger.isInfo())
                        {
                            Logger.writeInfo("ChatServerData/DownloadFile DownloadFileTO[", resultTo.ToString(), "]");
                        }

                    }
                    else
                    {
                        throw new GOException(commandResult.code, commandResult.message);
                    }

                    // Raised with a T in both non-throwing cases, so subscribers tell success from
                    // failure by resultTo.code.
                    delegateServerData(resultTo);


                }
                catch (GOException e)
                {
                    if (e.InnerException != null)
                    {
                        Logger.writeError("ChatServerData/DownloadFile InnerExceptionException ", e.InnerException.Message);
                    }

                    // Subscribers receive the GOException itself and must check the argument's
                    // type.
                    delegateServerData(e);
                }
            });
            DownloadFileWithFillUrlCommand(url, string.Empty, downloadFilePath);
        }

        /// <summary>
        /// Same flow as DownloadFileWithFullPath, but the URL is relative to the server base.
        /// </summary>
        public void DownloadFile<T>(string url, string downloadFilePath, T resultTo) where T : BaseTransObject
        {
            this.mReportStatusPercent = 10;
            this.CommandStatus += new DelegateCommandStatus((status) =>
            {

                delegateServerDataStatus(status);
            });

            this.CommandComplete += new DelegateCommandComplete(commandResult =>
            {

                if (Logger.isDebug())
                {
                    Logger.writeDebug("ChatServerData/DownloadFile commandResult=", commandResult.code, " ,url=" + url + " ,downloadPath=", downloadFilePath);
                }
                try
                {
                    if (commandResult.code.Equals(GOExCode.SUCCESS))
                    {
                        resultTo.code = GOExCode.SUCCESS;
                    }
                    else if (commandResult.code.Equals(GOExCode.ERR_C_DOWNLOAD_FAIL))
                    {
                        resultTo = BaseTransObject.DeserializeJson<T>(commandResult.obj as Stream);
                        if (Logger.isInfo())
                        {
                            Logger.writeInfo("ChatServerData/DownloadFile DownloadFileTO[", resultTo.ToString(), "]");
                        }

                    }
                    else
                    {
                        throw new GOException(commandResult.code, commandResult.message);
                    }

                    delegateServerData(resultTo);


                }
                catch (GOException e)
                {
                    if (e.InnerException != null)
                    {
                        Logger.writeError("ChatServerData/DownloadFile InnerExceptionException ", e.InnerException.Message);
                    }

                    delegateServerData(e);
                }
            });
            DownloadFileCommand(url, string.Empty, downloadFilePath);
        }

        /// <summary>
        /// Downloads on the calling thread and returns resultTo. On success its code is SUCCESS.
        /// </summary>
        public T DownloadFileSync<T>(string url, string downloadFilePath, T resultTo) where T : BaseTransObject
        {
            try
            {
                
                DownloadFileNoReport(url, string.Empty, downloadFilePath);
                resultTo.code = GOExCode.SUCCESS;
            } catch (GOException e)
            {
                if (Logger.isInfo())
                {
                    Logger.writeError("AttachFileServerData/DownloadFileNotThread GOException GoCode="
                        + e.GoCode + ", GoMessage=" + e.GoMessage + ", Message=" + e.Message);
                }

                // A GOException carrying a Stream is a rejected content type; the server's reply
                // is deserialized and returned instead of throwing.
                if (e.refobj != null && e.refobj is Stream)
                {
                    resultTo = BaseTransObject.DeserializeJson<T>(e.refobj as Stream);
                    if (Logger.isInfo())
                    {
                        Logger.writeError("AttachFileServerData/DownloadFileNotThread fail from stream DownloadFileTO[", resultTo.ToString(), "]");
                    }
                }
                else
                {
                    // A GOException without a body, such as a cancellation, is rethrown; any other
                    // exception type propagates unchanged.
                    throw e;
                }

            }

            return resultTo;
        }


        /// <summary>
        /// Http Multipart/form-data Upload file 메소드 with Http Header value( NameValueCollection) 
        /// </summary>
        /// <typeparam name="T">응답으로 받는 RESTFULTO Type</typeparam>
        /// <param name="url"></param>
        /// <param name="uploadFilePath"></param>
        /// <param name="resultTo"></param>
        public void UploadFile<T>(string url, string uploadFilePath,  T resultTo) where T : BaseTransObject
        {
            // Null values means only the file part is sent, with no form fields.
            this.UploadFile<T>(url, uploadFilePath, null, resultTo);
        }

        /// <summary>
        /// Uploads one file in the background and delivers either the deserialized server reply or
        /// a GOException through delegateServerData.
        /// </summary>
        public void UploadFile<T>(string url, string uploadFilePath, NameValueCollection values, T resultTo) where T : BaseTransObject
        {
            this.mReportStatusPercent = 10;
            this.CommandStatus += new DelegateCommandStatus((status) =>
            {
                delegateServerDataStatus(status);
            });

            this.CommandComplete += new DelegateCommandComplete(commandResult =>
            {

                if (Logger.isDebug())
                {
                    Logger.writeDebug("ChatServerData/UplaodFile commandResult=", commandResult.code, ",filePath=", uploadFilePath);
                }
                try
                {
                    if (commandResult.code.Equals(GOExCode.SUCCESS))
                    {
                        // On success, the upload response body is the reply, deserialized into T;
                        // the passed-in resultTo is replaced.
                        resultTo = BaseTransObject.DeserializeJson<T>(commandResult.obj as Stream);

                        if (Logger.isDebug())
                        {
                            Logger.writeDebug("ChatServerData/UplaodFile UploadFileTO[", resultTo.ToString(), "]");
                        }
                    }
                    else
                    {
                        throw new GOException(commandResult.code, commandResult.message);
                    }

                    delegateServerData.Invoke(resultTo);

                }
                catch (GOException e)
                {
                    if (e.InnerException != null)
                    {
                        Logger.writeError("ChatServerData/UplaodFile InnerExceptionException " + e.InnerException.Message);
                    }
                    delegateServerData.Invoke(e);
                }
            });

            // The single file is sent as the form field named "file", with its name taken from the
            // path.
            List<UploadFile> files = new List<UploadFile>();
            UploadFile ufile = new UploadFile();
            ufile.Name = "file";
            ufile.Filename = uploadFilePath;
            files.Add(ufile);

            // UploadFiles builds its own Content-Type header with the boundary and never reads
            // this field. The field stays set for any later request on this instance.
            this.SetContentType(CONTENTTYPE_MULTIPARTFORM);
            UploadFilesCommand(url, files, values);
        }

        #endregion

        #region Sync/Async Command
        /// <summary>
        /// Registers a completion handler and then starts the command. The handler deserializes a
        /// SUCCESS stream into T, turns any other code into a GOException, and raises
        /// delegateServerData with either one.
        /// </summary>
        public void AsyncCommand<T>(string url, string param, CommandType commandType) where T : BaseTransObject
        {
            // Handlers are only ever added here, so reusing one instance for several requests runs
            // every earlier handler on each completion.
            CommandComplete += new DelegateCommandComplete(commandResult =>
            {
                if (Logger.isDebug())
                {
                    Logger.writeDebug("ServerData/AsyncCommand url=" + url + " ,commandResult=", commandResult.code, ", RTO=", param.ToString());
                }


                try
                {
                    T resultTo;
                    if (commandResult.code.Equals(GOExCode.SUCCESS))
                    {
                        resultTo = BaseTransObject.DeserializeJson<T>(commandResult.obj as Stream);

                        if (Logger.isDebug())
                        {
                            Logger.writeDebug("ServerData/AsyncCommand url=" + url + " ,resultTo=" + resultTo + " ,resultTo[", resultTo.ToString(), "]");
                        }
                    }
                    else
                    {
                        // Thrown inside the try so that the catch below delivers it to
                        // subscribers.
                        throw new GOException(commandResult.code, commandResult.message);
                    }

                    delegateServerData(resultTo);
                }
                catch (GOException e)
                {
                    if (e.InnerException != null)
                    {
                        Logger.writeError("ServerData/AsyncCommand url=" + url + " ,InnerExceptionException ", e.InnerException.Message);
                    }
                    delegateServerData(e);
                }
            });
            // Starts the matching *Command. Any CommandType other than GET, POST, PUT or DELETE
            // throws here, after the handler has already been attached.
            AsyncHttpMethod(commandType, url, param);
        }

        /// <summary>
        /// Runs the request on the calling thread. A server error with a body is deserialized into
        /// T and returned; failures without a body are thrown as GOException.
        /// </summary>
        private T SyncCommand<T>(string url, string param, CommandType commandType) where T : BaseTransObject
        {
            T resultTo;
            try
            {
                Stream stream = SyncHttpMethod(commandType, url, param);
                CommandResultTO commandResult = MakeResult(GOExCode.SUCCESS, string.Empty, stream);
                if (Logger.isDebug())
                {
                    Logger.writeDebug("url=" + url + " commandResult=", commandResult.code, ", RTO=", param);
                }
                resultTo = BaseTransObject.DeserializeJson<T>(commandResult.obj as Stream);
                if (Logger.isDebug())
                {
                    Logger.writeDebug("url=" + url + " resultTo[", resultTo.ToString(), "]");
                }

            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    Logger.writeError("SyncCommand<T> url=" + url + " InnerExceptionException ", e.InnerException.Message);
                }
                // WebExceptionProc gives this path the same mapping as the background path,
                // including a 503 becoming ERR_S_UPGRADE.
                CommandResultTO commandResult =
                    WebExceptionProc(e, url, GetCommandToString(mCommand));
                // The request parameters are logged only after passing through Crypt.DESEncrypt.
                Logger.writeError("SyncCommand<T> url=" + url + ", host="
                    + UrlManager.getDefaultServerURL(UseSSL) + ", UseSSL=" + UseSSL + ", commandResult=", commandResult.code, ", RTO=", Crypt.DESEncrypt(param));
                // obj is non-null only when WebExceptionProc kept an error body or a GOException
                // carried one, so T is built from the server's error reply.
                if (commandResult.obj != null)
                {
                    resultTo = BaseTransObject.DeserializeJson<T>(commandResult.obj as Stream);
                    Logger.writeError("SyncCommand<T> object DeserializeJson url=" + url + " resultTo[", resultTo.ToString(), "]");
                } else
                {
                    throw new GOException(commandResult.code, commandResult.message);
                }

            }

            return resultTo;



        }

        /// <summary>
        /// Http 메소드 중 동기처리 메소드
        /// </summary>
        /// <param name="commandType">Command Type</param>
        /// <param name="url">연계주소</param>
        /// <param name="param">전송 파라미터</param>
        /// <returns>검색결과 또는 상태결과</returns>
        private Stream SyncHttpMethod(CommandType commandType, string url, string param)
        {
            // This path does not go through excuteCommand, so it applies the same HTTPS rule
            // itself.
            if (ApplicationCommonData.data.IsHttps)
            {
                if (ApplicationCommonData.data.HttpsScope == HttpsScope.ALL)
                {
                    this.UseSSL = true;
                }
            }

            // Only GET, POST, PUT and DELETE run synchronously; the upload and download types
            // throw here.
            switch (commandType)
            {
                case CommandType.GET:
                    return GetMethod(url, param);
                case CommandType.POST:
                    return PostMethod(url, param);
                case CommandType.PUT:
                    return PutMethod(url, param);
                case CommandType.DELETE:
                    return DeleteMethod(url, param);
                default:
                    throw new Exception("unknown sync http request!");
            }
        }

        private void AsyncHttpMethod(CommandType commandType, string url, string param)
        {
            // Maps the type to the *Command method that stores the arguments and starts the
            // background request.
            switch (commandType)
            {
                case CommandType.GET:
                    GetCommand(url, param);
                    break;
                case CommandType.POST:
                    PostCommand(url, param);
                    break;
                case CommandType.PUT:
                    PutCommand(url, param);
                    break;
                case CommandType.DELETE:
                    DeleteCommand(url, param);
                    break;
                default:
                    throw new Exception("unknown aSync http request!");
            }
        }
        #endregion
    }
}
