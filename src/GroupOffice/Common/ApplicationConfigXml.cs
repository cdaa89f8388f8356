/*
 * Keeps the application's settings as string properties of one object and persists them in
 * config.xml under the application data folder. The constructor reads that file; each Set method
 * changes one value and then rewrites the whole file, while the Get methods return the stored
 * text, some with a fixed fallback when it is null or empty. Reading and writing match XML element
 * names to property names by reflection, with dedicated helpers for the per-company
 * CompanyConfigInfo list and the company-to-sequence dictionary. A static lock keeps loads and
 * saves from overlapping.
 */
using GroupOffice.Util;
using GroupOffice.Config.Today;
using GroupOffice.Main;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Reflection;

namespace GroupOffice.Common
{
    /// <summary>
    /// Each setting is a public String auto-property whose name is also its XML element name. A new
    /// String property is therefore saved and loaded with no other change, and renaming one makes
    /// values stored under the old name go unread. Assigning a property directly does not save;
    /// only the Set methods call SaveConfigXml. The two non-string properties, CompanyConfigInfos
    /// and TodaySequence, need the named branches in SaveConfigXml and LoadConfigXml.
    /// </summary>
    class ApplicationConfigXml
    {
        //_ThreadLock == 쓰레드락
        private static Object lockThis = new Object();

        /// <summary>
        /// 초기화 프로토콜 (http/https)
        /// </summary>
        public String InitProtocal { get; set; }

        /// <summary>
        /// Host
        /// </summary>
        public String Host { get; set; }

        /// <summary>
        /// 컨텍스트
        /// </summary>
        public String HostContext { get; set; }

        /// <summary>
        /// 회사ID
        /// </summary>
        public String CompanyID { get; set; }

        /// <summary>
        /// 회사명
        /// </summary>
        public String CompanyName { get; set; }

        /// <summary>
        /// 회사 도메인
        /// </summary>
        public String CompanyDomain { get; set; }
        
        /// <summary>
        /// 회사 로그인 형태 (ID or EMAIL)
        /// </summary>
        public String CompanyLoginMode { get; set; }

        /// <summary>
        /// 사용자ID
        /// </summary>
        public String UserID { get; set; }

        /// <summary>
        /// 비밀번호
        /// </summary>
        public String Password { get; set; }

        /// <summary>
        /// 자동로그인여부
        /// </summary>
        public String AutoLogin { get; set; }

        /// <summary>
        /// 자동실행여부
        /// </summary>
        public String AutoExecute { get; set; }

        /// <summary>
        /// 로그인창에서의 비밀번호 저장여부
        /// </summary>
        public String SavePass { get; set; }

        /// <summary>
        /// 알림 팝업사용여부
        /// </summary>
        public String AlimPopup { get; set; }

        /// <summary>
        /// 알림 음성알림 사용여부
        /// </summary>
        public String AlimSound { get; set; }

        /// <summary>
        /// 알림 쪽지수신시 채팅창열기 여부
        /// </summary>
        public String AutoChatWindow { get; set; }

        /// <summary>
        /// 릴레이 MOBILE 알림 사용여부
        /// </summary>
        public String PcConMobileAlim { get; set; }

        /// <summary>
        /// 릴레이 MOBILE 알림 사용 미확인시 알림 발생시간 (분)
        /// </summary>
        public String MobileAlimIdleMin { get; set; }

        /// <summary>
        /// 다운로드 폴더
        /// </summary>
        public String DownloadPath { get; set; }

        /// <summary>
        /// 메신저 및 쪽지 PORT 번호
        /// </summary>
        public String XmppPort { get; set; }

        /// <summary>
        /// 오늘업무 - 메일함 선택값
        /// </summary>
        public String TodayMailBoxVal { get; set; }

        /// <summary>
        /// 오늘업무 - 기간 선택값
        /// </summary>
        public String TodayMailTermVal { get; set; }

        /// <summary>
        /// 오늘업무 - 읽음 여부 선택값
        /// </summary>
        public String TodayMailIsReadVal { get; set; }

        /// <summary>
        /// 오늘업무 - 자동갱신여부
        /// </summary>
        public String TodayAutoRefresh { get; set; }

        /// <summary>
        /// 오늘업무 - 자동갱신주기 
        /// </summary>
        public String TodayAutoRefreshPeriod { get; set; }

        /// <summary>
        /// 즐겨찾기 리비전 넘버
        /// </summary>
        public String FavoriteRevNum { get; set; }

        /// <summary>
        /// 로컬디비버전
        /// </summary>
        public String DatabaseVersion { get; set; }

        /// <summary>
        /// 메뉴 OPEN 상태값
        /// </summary>
        public String LinkMenuOpenState { get; set; }

        /// <summary>
        /// 메신저 쪽지 자동열림 유무
        /// </summary>
        public String NoteMailAutoOpen { get; set; }

        /// <summary>
        /// 메신저 쪽지 작성창 다중창 기능 사용 (같은 회사 사용자끼리) "Y" : 사용
        /// </summary>
        public String UseMultiSiteSelect { get; set; }

        /// <summary>
        /// 메신저 쪽지 작성창 다중창 기능 사용 (다른 회사 사용자까지) "Y" : 사용
        /// </summary>
        public String UseMultiSiteChat { get; set; }

        /// <summary>
        /// 메신저 LEFT 위치
        /// </summary>
        public String MainWindowLeft { get; set; }

        /// <summary>
        /// 메신저 TOP 위치
        /// </summary>
        public String MainWindowTop { get; set; }

        /// <summary>
        /// 자리비움 기능 사용여부
        /// </summary>
        public String AwayUse { get; set; }

        /// <summary>
        /// 메신저 잠금기능 활성화(윈도우 잠금해제까지 알림유지) 여부 
        /// </summary>
        public String LockMessenger { get; set; }
        /// <summary>
        /// 쪽지 보기 시 WPFChromium 으로 호출하는 기능 사용여부
        /// </summary>
        public String NoteMailWPFChromiumUse { get; set; }

        /// <summary>
        /// 직통번호 표시 여부
        /// </summary>
        public String ViewDirectTel { get; set; }

        /// <summary>
        /// 휴대폰번호 표시 여부
        /// </summary>
        public String ViewMobileNumber { get; set; }

        /// <summary>
        /// 마지막 선택 했던 탭
        /// </summary>
        public String LaskTabIndex { get; set; }

        /// <summary>
        /// 회사개별설정값
        /// </summary>
        public List<CompanyConfigInfo> CompanyConfigInfos { get; set; }

        /// <summary>
        /// 오늘업무 SEQUENCE
        /// 키 : 회사ID, 값 : 오늘업무 SEQUENCE
        /// </summary>
        public Dictionary<String, String> TodaySequence { get; set; }

        /// <summary>
        /// SMTP Host
        /// </summary>
        public String SmtpHost { get; set; }

        /// <summary>
        /// SMTP Port
        /// </summary>
        public String SmtpPort { get; set; }

        /// <summary>
        /// XMPP host
        /// </summary>
        public String XmppHost { get; set; }

        /// <summary>
        /// 부서정보 동기화용 REV 넘버
        /// </summary>
        public String OrgDeptsRevNum { get; set; }

        /// <summary>
        /// 사용자정보 동기화용 REV 넘버
        /// </summary>
        public String OrgUsersRevNum { get; set; }

        /// <summary>
        /// 조직정보 동기화용 REV 넘버
        /// </summary>
        public String OrgRelationRevNum { get; set; }

        /// <summary>
        /// HARDWARE_ACCEL - 하드웨어 가속 사용
        /// </summary>
        public String HardwareAccel { get; set; }

        /// <summary>
        /// 최초 실행 여부
        /// </summary>
        public String FirstExecute { get; set; }

        /// <summary>
        /// 최초 실행 여부 - 구버젼(최초기동시에만 회사정보를 내려줌) - 회사단위 입/퇴사 설정변경전까지는 지속
        /// </summary>
        public String FirstCompanyLevelExecute { get; set; }

        /// <summary>
        /// Fills the properties from config.xml as soon as the object is built; if the file is
        /// missing, the exception is logged and every property stays null, so getters with a
        /// fallback return their defaults.
        /// </summary>
        public ApplicationConfigXml()
        {
            // Only the file name is passed: LoadConfigXml adds the application data path, and the
            // name also decides whether the config2.xml fallback may still be tried.
            this.LoadConfigXml("config.xml");
        }

        /// <summary>
        /// Serializes the whole object each time rather than patching one element: the root
        /// &lt;config&gt; gets one child per public property, named after it. String values become
        /// element text, with null written as an empty element, so after a reload a setting that
        /// was null comes back as "". Getters with a fallback treat both alike; getters without
        /// one, such as GetHost, then return "" instead of null. Exceptions are logged and not
        /// rethrown, so callers of the Set methods never see a failed save.
        /// </summary>
        private void SaveConfigXml()
        {
            // Every Set method reaches this lock, so two threads saving at once write the file one
            // after the other.
            lock (lockThis)
            {
                try
                {
                    // The writer creates or overwrites config.xml in the folder given by
                    // FileUtil.GetApplicationDataPath, encoded as UTF-8.
                    XmlTextWriter writer = new XmlTextWriter(FileUtil.GetApplicationDataPath() + "\\config.xml", Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;

                    writer.WriteStartDocument();

                    writer.WriteStartElement("config");

                    // GetProperties with no arguments returns public properties, which here is
                    // every property of the class; element order is whatever order reflection
                    // returns.
                    PropertyInfo[] properties = this.GetType().GetProperties();
                    foreach (PropertyInfo propertyInfo in properties)
                    {
                        if (propertyInfo.Name != null && !propertyInfo.Name.Equals(""))
                        {
                            writer.WriteStartElement(propertyInfo.Name);
                            // Only String properties are written directly. A non-string property
                            // other than the two named below would still get an element, but an
                            // empty one, and LoadConfigXml would ignore it.
                            if (propertyInfo.PropertyType == typeof(String)) writer.WriteString(((propertyInfo.GetValue(this, null) == null) ? "" : propertyInfo.GetValue(this, null).ToString()));
                            //회사개별설정값
                            else if (propertyInfo.Name.Equals("CompanyConfigInfos")) SaveCompanyConfigInfosItem(writer, (List<CompanyConfigInfo>)propertyInfo.GetValue(this, null));
                            //회사별 오늘업무 SEQUENCE
                            else if (propertyInfo.Name.Equals("TodaySequence")) SaveTodaySequenceItem(writer, (Dictionary<String, String>)propertyInfo.GetValue(this, null));
                            // Closes the per-property element, so the helper methods write their
                            // items as children of <CompanyConfigInfos> or <TodaySequence>.
                            writer.WriteEndElement();
                        }
                    }
                
                    writer.WriteEndElement();

                    writer.WriteEndDocument();

                    writer.Close();
                }
                catch (Exception ex)
                {
                    // Only logged, so the in-memory value stays as the Set method left it even
                    // though the file was not updated; the next successful save writes all values
                    // again.
                    Logger.writeError("ApplicationConfigXml/SaveConfigXml Exception " + ex.Message);
                }

            }
        }

        /// <summary>
        /// Writes one &lt;CompaniseRevision&gt; element per list entry, each with five child
        /// elements in a fixed order. LoadCompanyConfigInfosItem looks for these exact names,
        /// including the spelling CompaniseRevision, so a name changed here without changing it
        /// there makes those entries or fields be skipped on load.
        /// </summary>
        private void SaveCompanyConfigInfosItem(XmlTextWriter writer, List<CompanyConfigInfo> objs)
        {
            // A null list leaves an empty <CompanyConfigInfos> element, which loads back as an
            // empty list rather than null.
            if (objs == null) return;

            foreach (CompanyConfigInfo obj in objs)
            {
                writer.WriteStartElement("CompaniseRevision");

                writer.WriteStartElement("CompanyId");
                writer.WriteString(obj.CompanyId);
                writer.WriteEndElement();

                writer.WriteStartElement("SortFlag");
                writer.WriteString(obj.SortFlag);
                writer.WriteEndElement();

                writer.WriteStartElement("ProfileVisibleItems");
                writer.WriteString(obj.ProfileVisibleItems);
                writer.WriteEndElement();

                writer.WriteStartElement("DeptOrderConfigUse");
                writer.WriteString(obj.DeptOrderConfigUse);
                writer.WriteEndElement();

                writer.WriteStartElement("DeptOrderConfigByString");
                writer.WriteString(obj.DeptOrderConfigByString);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes each dictionary entry as &lt;Company&gt; with &lt;CompanyId&gt; holding the key
        /// and &lt;TodaySeq&gt; the value; LoadTodaySequenceItem reverses this mapping.
        /// </summary>
        private void SaveTodaySequenceItem(XmlTextWriter writer, Dictionary<String, String> objs)
        {
            // As with the company list, null leaves an empty <TodaySequence> element, which loads
            // back as an empty dictionary.
            if (objs == null) return;

            foreach (KeyValuePair<String, String> iter in objs)
            {
                writer.WriteStartElement("Company");

                writer.WriteStartElement("CompanyId");
                writer.WriteString(iter.Key);
                writer.WriteEndElement();

                writer.WriteStartElement("TodaySeq");
                writer.WriteString(iter.Value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the named file from the application data folder and copies each child element of
        /// the root into the property of the same name. Load parses the whole document before any
        /// property is touched, so a malformed file raises XmlException without changing any value.
        /// In that case config.xml is renamed to config.xml_bak and config2.xml is read instead; a
        /// missing file or any other error is only logged.
        /// </summary>
        private void LoadConfigXml(String filename)
        {
            // C# locks are re-entrant for the owning thread, so the recursive call for config2.xml
            // inside this block does not deadlock.
            lock (lockThis)
            {
                try
                {
                    XmlDocument xd = new XmlDocument();
                    // With no resolver, external DTDs or entities referenced by the file are not
                    // fetched.
                    xd.XmlResolver = null;
                    xd.Load(FileUtil.GetApplicationDataPath() + "\\" + filename);
                    XmlElement element = xd.DocumentElement;
                    XmlNodeList nodes = element.ChildNodes;

                    foreach (XmlNode node in nodes)
                    {
                        // Matching is by exact, case-sensitive name. An element with no matching
                        // property gives an empty list and falls through to the checks below,
                        // which ignore every name except the two collection elements.
                        List<PropertyInfo> propertyInfos = GetType().GetProperties().Where(p => p.Name == node.Name).ToList();
                        // InnerText joins all text inside the element, so <Host>a</Host> sets Host
                        // to "a" and an empty element sets "". CompanyConfigInfos and
                        // TodaySequence also match by name but are not String, so they reach the
                        // branches below.
                        if (propertyInfos.Count() > 0 && propertyInfos.ElementAt(0).PropertyType == typeof(String)) propertyInfos.ElementAt(0).SetValue(this, node.InnerText, null);
                        //회사개별설정값
                        else if (node.Name.Equals("CompanyConfigInfos")) LoadCompanyConfigInfosItem(node.ChildNodes);
                        //회사별 오늘업무 SEQUENCE
                        else if (node.Name.Equals("TodaySequence")) LoadTodaySequenceItem(node.ChildNodes);
                        
                    }
                }
                catch (XmlException e)
                {
                    Console.WriteLine(e.ToString());

                    try
                    {
                        // Renames config.xml to config.xml_bak; File.Move throws when the target
                        // already exists, and that failure is only printed, so loading still goes
                        // on to config2.xml.
                        File.Move(FileUtil.GetApplicationDataPath() + "\\config.xml", FileUtil.GetApplicationDataPath() + "\\config.xml_bak");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }

                    // config2.xml 도 잘못된 XML 이면 다시 읽지 않는다
                    if (!filename.Equals("config2.xml"))
                    {
                        // Falls back to config2.xml in the same folder. The filename test stops
                        // the recursion: if config2.xml is malformed too, this catch runs again
                        // but does not call LoadConfigXml a third time, and the properties stay
                        // null.
                        this.LoadConfigXml("config2.xml");
                    }
                }
                catch (Exception ex)
                {
                    // Other failures, such as a missing file or an exception thrown by the
                    // collection readers, end the load here; properties already assigned keep
                    // their values and later elements are not read.
                    Logger.writeError("ApplicationConfigXml/LoadConfigXml Exception " + ex.Message);
                }

            }
        }

        /// <summary>
        /// Rebuilds CompanyConfigInfos from the &lt;CompaniseRevision&gt; children: an existing
        /// list is cleared rather than replaced, and children with any other name are skipped.
        /// </summary>
        private void LoadCompanyConfigInfosItem(XmlNodeList nodes)
        {
            if (this.CompanyConfigInfos == null) this.CompanyConfigInfos = new List<CompanyConfigInfo>();
            else this.CompanyConfigInfos.Clear();

            CompanyConfigInfo info;

            foreach (XmlNode node in nodes)
            {
                if (node.Name.Equals("CompaniseRevision"))
                {
                    // A fresh record starts with the constructor's defaults, SortFlag "0",
                    // DeptOrderConfigUse "0" and the other two strings empty; a child missing from
                    // the file keeps that default, while CompanyId stays null.
                    info = new CompanyConfigInfo();
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name.Equals("CompanyId")) info.CompanyId = childNode.InnerText;
                        else if (childNode.Name.Equals("SortFlag")) info.SortFlag = childNode.InnerText;
                        else if (childNode.Name.Equals("ProfileVisibleItems")) info.ProfileVisibleItems = childNode.InnerText;
                        else if (childNode.Name.Equals("DeptOrderConfigUse")) info.DeptOrderConfigUse = childNode.InnerText;
                        else if (childNode.Name.Equals("DeptOrderConfigByString")) info.DeptOrderConfigByString = childNode.InnerText;
                    }
                    // Entries are added in document order, and the save writes them in list order,
                    // so the order survives a save and reload.
                    this.CompanyConfigInfos.Add(info);
                }
            }
        }

        /// <summary>
        /// Rebuilds TodaySequence from the &lt;Company&gt; children, clearing an existing
        /// dictionary and skipping children with other names.
        /// </summary>
        private void LoadTodaySequenceItem(XmlNodeList nodes)
        {
            if (this.TodaySequence == null) this.TodaySequence = new Dictionary<String, String>();
            else this.TodaySequence.Clear();

            foreach (XmlNode node in nodes)
            {
                if (node.Name.Equals("Company"))
                {
                    // Both start empty, so a <Company> lacking <CompanyId> or <TodaySeq> is stored
                    // with "" for the missing part; if a child appears twice, the later one wins.
                    String companyId = "";
                    String todaySeq = "";
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name.Equals("CompanyId")) companyId = childNode.InnerText;
                        else if (childNode.Name.Equals("TodaySeq")) todaySeq = childNode.InnerText;
                    }
                    // Add throws ArgumentException when two <Company> elements carry the same
                    // CompanyId; the general catch in LoadConfigXml logs it and the remaining root
                    // elements go unread. Example: two entries with CompanyId "A" keep the first
                    // value and stop the load there.
                    this.TodaySequence.Add(companyId, todaySeq);
                }
            }
        }

        #region Public Method
        /// <summary>
        /// Every Set method follows this pattern of assigning and then rewriting the whole file
        /// through SaveConfigXml, so setting several values in a row writes config.xml once per
        /// call.
        /// </summary>
        public void SetInitProtocal(String protocal)
        {
            this.InitProtocal = protocal;
            this.SaveConfigXml();
        }

        public String GetInitProtocal()
        {
            return this.InitProtocal;
        }

        public void SetHost(String host)
        {
            this.Host = host;
            this.SaveConfigXml();
        }

        public String GetHost()
        {
            return this.Host;
        }

        public void SetSmtpHost(String host)
        {
            this.SmtpHost = host;
            this.SaveConfigXml();
        }

        public String GetSmtpHost()
        {
            return this.SmtpHost;
        }

        public void SetSmtpPort(String port)
        {
            this.SmtpPort = port;
            this.SaveConfigXml();
        }

        /// <summary>
        /// Returns "25", the standard SMTP port, when StringUtil.isEmpty reports no stored value;
        /// otherwise the stored text is returned without checking that it is a number.
        /// </summary>
        public String GetSmtpPort()
        {
            if (StringUtil.isEmpty(this.SmtpPort))
            {
                return "25";
            }
            return this.SmtpPort;
        }

        public void SetHostContext(String context)
        {
            this.HostContext = context;
            this.SaveConfigXml();
        }
        
        public String GetHostContext()
        {
            return this.HostContext;
        }

        public void SetCompanyID(String companyId)
        {
            this.CompanyID = companyId;
            this.SaveConfigXml();
        }
        
        public String GetCompanyID()
        {
            return this.CompanyID;
        }

        public void SetCompanyName(String companyName)
        {
            this.CompanyName = companyName;
            this.SaveConfigXml();
        }
        
        public String GetCompanyName()
        {
            return this.CompanyName;
        }

        public void SetCompanyDomain(String companyDomain)
        {
            this.CompanyDomain = companyDomain;
            this.SaveConfigXml();
        }

        public String GetCompanyDomain()
        {
            return this.CompanyDomain;
        }

        public void SetCompanyLoginMode(String companyLoginMode)
        {
            this.CompanyLoginMode = companyLoginMode;
            this.SaveConfigXml();
        }
        
        public String GetCompanyLoginMode()
        {
            return this.CompanyLoginMode;
        }

        public void SetUserID(String userID)
        {
            this.UserID = userID;
            this.SaveConfigXml();
        }
        
        public String GetUserID()
        {
            return this.UserID;
        }

        public void SetPassword(String password)
        {
            this.Password = password;
            this.SaveConfigXml();
        }
        
        public String GetPassword()
        {
            return this.Password;
        }

        /// <summary>
        /// Getters with a fallback treat null (never loaded or set) and "" (an empty element in the
        /// file) the same way; here both give "N". The fallback is only returned, not stored or
        /// saved.
        /// </summary>
        public String GetAutoLogin()
        {
            if (this.AutoLogin == null || this.AutoLogin.Equals(""))
            {
                return "N";
            }
            return this.AutoLogin;
        }

        public void SetAutoLogin(String autoLogin)
        {
            this.AutoLogin = autoLogin;
            this.SaveConfigXml();
        }

        public String GetAutoExecute()
        {
            if (this.AutoExecute == null || this.AutoExecute.Equals(""))
            {
                return "Y";
            }
            return this.AutoExecute;
        }

        public void SetAutoExecute(String autoExecute)
        {
            this.AutoExecute = autoExecute;
            this.SaveConfigXml();
        }

        /// <summary>
        /// Unlike GetAutoLogin, this getter has no fallback and can return null or "".
        /// </summary>
        public String GetNoteMailAutoOpen()
        {
            return this.NoteMailAutoOpen;
        }

        public void SetNoteMailAutoOpen(String noteMailAutoOpen)
        {
            this.NoteMailAutoOpen = noteMailAutoOpen;
            this.SaveConfigXml();
        }

        public void SetSavePass(String savePass)
        {
            this.SavePass = savePass;
            this.SaveConfigXml();
        }
        
        public String GetSavePass()
        {
            if (this.SavePass == null || this.SavePass.Equals(""))
            {
                return "N";
            }
            return this.SavePass;
        }

        public void SetAlimPopup(String alimPopup)
        {
            this.AlimPopup = alimPopup;
            this.SaveConfigXml();
        }
        
        public String GetAlimPopup()
        {
            return this.AlimPopup;
        }

        public void SetAlimSound(String alimSound)
        {
            this.AlimSound = alimSound;
            this.SaveConfigXml();
        }
        
        public String GetAlimSound()
        {
            return this.AlimSound;
        }

        public void SetAlimAutoChatWindow(String autoChatWindow)
        {
            this.AutoChatWindow = autoChatWindow;
            this.SaveConfigXml();
        }
        
        public String GetAlimAutoChatWindow()
        {
            if (this.AutoChatWindow == null || this.AutoChatWindow.Equals(""))
            {
                return "N";
            }
            return this.AutoChatWindow;
        }

        public void SetPcConMobileAlim(String pcConMobileAlim)
        {
            this.PcConMobileAlim = pcConMobileAlim;
            this.SaveConfigXml();
        }
        
        public String GetPcConMobileAlim()
        {
            if (this.PcConMobileAlim == null || this.PcConMobileAlim.Equals(""))
            {
                return "N";
            }
            return this.PcConMobileAlim;
        }

        public void SetMobileAlimIdleMin(String mobileAlimIdleMin)
        {
            this.MobileAlimIdleMin = mobileAlimIdleMin;
            this.SaveConfigXml();
        }
        
        public String GetMobileAlimIdleMin()
        {
            if (this.MobileAlimIdleMin == null || this.MobileAlimIdleMin.Equals(""))
            {
                // Fallback of "5" when nothing is stored; the value is returned as text, not
                // parsed.
                return "5";
            }
            return this.MobileAlimIdleMin;
        }

        public void SetDownloadPath(String downloadPath)
        {
            this.DownloadPath = downloadPath;
            this.SaveConfigXml();
        }

        public String GetDownloadPath()
        {
            return this.DownloadPath;
        }

        public void SetXmppPort(String xmppPort)
        {
            this.XmppPort = xmppPort;
            this.SaveConfigXml();
        }

        public String GetXmppPort()
        {
            if (this.XmppPort == null || this.XmppPort.Equals(""))
            {
                // 5222 is the standard XMPP client port, used when no port is stored.
                return "5222";
            }
            return this.XmppPort;
        }

        #region Today

        public void SetTodayMailBox(String todayMailBox)
        {
            this.TodayMailBoxVal = todayMailBox;
            this.SaveConfigXml();
        }

        public String GetTodayMailBox()
        {
            if (this.TodayMailBoxVal == null || this.TodayMailBoxVal.Equals(""))
            {
                // Enum ToString yields the member name, so the fallback is the text "ALL"; a
                // stored value is returned as is, even if it names no TodayMailBox member.
                return TodayMailBox.ALL.ToString();
            }
            return this.TodayMailBoxVal;
        }

        public void SetTodayMailTerm(String todayTerm)
        {
            this.TodayMailTermVal = todayTerm;
            this.SaveConfigXml();
        }

        public String GetTodayMailTerm()
        {
            if (this.TodayMailTermVal == null || this.TodayMailTermVal.Equals(""))
            {
                return TodayMailTerm.ALLDAY.ToString();
            }
            return this.TodayMailTermVal;
        }

        public void SetTodayMailIsRead(String todayMailIsRead)
        {
            this.TodayMailIsReadVal = todayMailIsRead;
            this.SaveConfigXml();
        }

        public String GetTodayMailIsRead()
        {
            if (this.TodayMailIsReadVal == null || this.TodayMailIsReadVal.Equals(""))
            {
                return TodayMailIsRead.UNREAD.ToString();
            }
            return this.TodayMailIsReadVal;
        }

        public void SetTodayAutoRefresh(String todayAutoRefresh)
        {
            this.TodayAutoRefresh = todayAutoRefresh;
            this.SaveConfigXml();
        }

        public String GetTodayAutoRefresh()
        {
            if (this.TodayAutoRefresh == null || this.TodayAutoRefresh.Equals(""))
            {
                return "N";
            }
            return this.TodayAutoRefresh;
        }

        public void SetTodayAutoRefreshPeriod(String minutes)
        {
            this.TodayAutoRefreshPeriod = minutes;
            this.SaveConfigXml();
        }

        public String GetTodayAutoRefreshPeriod()
        {
            if (this.TodayAutoRefreshPeriod == null || this.TodayAutoRefreshPeriod.Equals(""))
            {
                return "60";
            }
            return this.TodayAutoRefreshPeriod;
        }
        #endregion

        #region 즐겨찾기 액션 리비전 넘버
        /// <summary>
        /// 서버의 즐겨찾기 최근 액션 넘버
        /// </summary>
        /// <param name="favoriteRevNum">최근 즐겨찾기 액션 넘버</param>
        public void SetFavoriteRevNum(String favoriteRevNum)
        {
            this.FavoriteRevNum = favoriteRevNum;
            this.SaveConfigXml();
        }

        /// <summary>
        /// 서버의 즐겨찾기 최근 액션 넘버
        /// </summary>
        /// <returns>최근 즐겨찾기 액션 넘버</returns>
        public String GetFavoriteRevNum()
        {
            return this.FavoriteRevNum;
        }
        #endregion

        #region 로컬디비버전
        /// <summary>
        /// Stores the version without comparing it to the previous one; GetDatabaseVersion returns
        /// "0" until a value is set.
        /// </summary>
        public void SetDatabaseVersion(String databaseVersion)
        {
            
            this.DatabaseVersion = databaseVersion;
            this.SaveConfigXml();
        }
        #endregion

        #region 메인윈도우 left/top 위치
        public void SetMainWindowLeft(String mainWindowLeft)
        {
            this.MainWindowLeft = mainWindowLeft;
            this.SaveConfigXml();
        }

        public void SetMainWindowTop(String mainWindowTop)
        {
            this.MainWindowTop = mainWindowTop;
            this.SaveConfigXml();
        }

        public String GetDatabaseVersion()
        {
            if (this.DatabaseVersion == null || this.DatabaseVersion.Equals(""))
            {
                return "0";
            }
            return this.DatabaseVersion;
        }

        public String GetMainWindowLeft()
        {
            if (this.MainWindowLeft == null || this.MainWindowLeft.Equals(""))
            {
                // "-1" is returned when no position is stored; the setters keep whatever text the
                // caller passes.
                return "-1";
            }
            return this.MainWindowLeft;
        }

        public String GetMainWindowTop()
        {
            if (this.MainWindowTop == null || this.MainWindowTop.Equals(""))
            {
                return "-1";
            }
            return this.MainWindowTop;
        }
        #endregion

        #region 메뉴 OPEN 상태값
        public void SetLinkMenuOpenState(String state)
        {
            this.LinkMenuOpenState = state;
            this.SaveConfigXml();
        }

        public String GetLinkMenuOpenState()
        {
            if (this.LinkMenuOpenState == null || this.LinkMenuOpenState.Equals(""))
            {
                return "OPEN";
            }
            return this.LinkMenuOpenState;
        }
        #endregion

        #region 회사 개별설정값
        public void SetCompanyConfigInfos(List<CompanyConfigInfo> infos)
        {
            // Keeps the caller's list itself, not a copy, so later changes to that list show up
            // here and are written by the next save of any setting.
            this.CompanyConfigInfos = infos;
            this.SaveConfigXml();
        }

        public List<CompanyConfigInfo> GetCompanyConfigInfos()
        {
            // Returns the live list, which is null if neither the file nor a setter supplied one.
            return this.CompanyConfigInfos;
        }
        #endregion

        #region 자리비움 기능 사용 여부
        public String GetAwayUse()
        {
            if (this.AwayUse == null || this.AwayUse.Equals(""))
            {
                return "N";
            }
            return this.AwayUse;
        }

        public void SetAwayUse(String awayUse)
        {
            this.AwayUse = awayUse;
            this.SaveConfigXml();
        }
        #endregion

        #region 메신저 잠금기능 활성화(윈도우 잠금해제까지 알림유지) 여부 
        public String GetLockMessenger()
        {
            if (this.LockMessenger == null || this.LockMessenger.Equals(""))
            {
                return "Y";
            }
            return this.LockMessenger;
        }
        public void SetLockMessenger(String lockMessenger)
        {
            this.LockMessenger = lockMessenger;
            this.SaveConfigXml();
        }
        #endregion
        #region 쪽지 보기 시 WPFChromium 으로 호출하는 기능 사용여부
        public String GetNoteMailWPFChromiumUse()
        {
            if (this.NoteMailWPFChromiumUse == null || this.NoteMailWPFChromiumUse.Equals(""))
            {
                return "N";
            }
            return this.NoteMailWPFChromiumUse;
        }
        public void SetNoteMailWPFChromiumUse(String value)
        {
            this.NoteMailWPFChromiumUse = value;
            this.SaveConfigXml();
        }
        #endregion

        public String GetLaskTabIndex()
        {
            if (this.LaskTabIndex == null || this.LaskTabIndex.Equals(""))
            {
                // The fallback is the member name of TabType.TODAY, via enum ToString.
                return TabType.TODAY.ToString();
            }
            return this.LaskTabIndex;
        }

        public void SetLaskTabIndex(String index)
        {
            this.LaskTabIndex = index;
            this.SaveConfigXml();
        }


        /// <summary>
        /// As with SetCompanyConfigInfos, the caller's dictionary is kept by reference, so its
        /// later changes are saved with the next write.
        /// </summary>
        public void SetTodaySequence(Dictionary<String, String> d)
        {
            this.TodaySequence = d;
            SaveConfigXml();
        }

        public Dictionary<String, String> GetTodaySequence()
        {
            // Creates an empty dictionary on first use so callers never get null, but does not
            // save it; because the live dictionary is returned, a caller's changes reach the file
            // only when some Set method next calls SaveConfigXml.
            if (this.TodaySequence == null) this.TodaySequence = new Dictionary<string, string>();
            return this.TodaySequence;
        }

        #region 최초 실행 여부
        public String GetFirstExecute()
        {
            if (this.FirstExecute == null || this.FirstExecute.Equals(""))
            {
                // "Y" is returned until a value is stored, including when config.xml was missing
                // or unreadable at construction.
                return "Y";
            }
            return this.FirstExecute;
        }

        public void SetFirstExecute(String firstExecute)
        {
            this.FirstExecute = firstExecute;
            this.SaveConfigXml();
        }

        #endregion

        public String GetFirstCompanyLevelExecute()
        {
            if (this.FirstCompanyLevelExecute == null || this.FirstCompanyLevelExecute.Equals(""))
            {
                return "Y";
            }
            return this.FirstCompanyLevelExecute;
        }

        public void SetFirstCompanyLevelExecute(String firstCompanyLevelExecute)
        {
            this.FirstCompanyLevelExecute = firstCompanyLevelExecute;
            this.SaveConfigXml();
        }


        public String GetXmppHost()
        {
            return this.XmppHost;
        }

        public void SetXmppHost(String xmppHost)
        {
            this.XmppHost = xmppHost;
            this.SaveConfigXml();
        }


        #region 부서정보 동기화용 REV 넘버
        public void SetOrgDeptsRevNum(String orgDeptsRevNum)
        {
            this.OrgDeptsRevNum = orgDeptsRevNum;
            this.SaveConfigXml();
        }

        public String GetOrgDeptsRevNum()
        {
            return this.OrgDeptsRevNum;
        }
        #endregion

        #region 사용자정보 동기화용 REV 넘버
        public void SetOrgUsersRevNum(String orgUsersRevNum)
        {
            this.OrgUsersRevNum = orgUsersRevNum;
            this.SaveConfigXml();
        }

        public String GetOrgUsersRevNum()
        {
            return this.OrgUsersRevNum;
        }
        #endregion

        #region 조직정보 동기화용 REV 넘버
        public void SetOrgRelationRevNum(String orgRelationRevNum)
        {
            this.OrgRelationRevNum = orgRelationRevNum;
            this.SaveConfigXml();
        }

        public String GetOrgRelationRevNum()
        {
            return this.OrgRelationRevNum;
        }
        #endregion

        #region HARDWARE_ACCEL - 하드웨어 가속 사용
        public String GetHardwareAccel()
        {
            // Only the exact, case-sensitive text "N" turns the setting off; null, "", "n" or any
            // other value gives "Y".
            if(this.HardwareAccel != null && this.HardwareAccel.Equals("N")) return "N";  
            return "Y";
        }

        public void SetHardwareAccel(String value)
        {
            // Stores the raw value; the mapping to "Y" or "N" happens only in GetHardwareAccel, so
            // the file keeps whatever was passed.
            this.HardwareAccel = value;
            this.SaveConfigXml();
        }
        #endregion

        #endregion
        
    }
}
