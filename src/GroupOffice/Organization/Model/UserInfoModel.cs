/*
 * Bindable model of one user's directory record and live presence. It holds profile and contact
 * strings that default to empty, a list of department memberships, a favorite status, PC and
 * mobile presence, and two device tables. Only identity, display and status setters raise
 * OnPropertyChanged. CompanyId, RepId, the phone and fax numbers, Job, SelfInfo, the two date
 * strings and Depts are assigned silently, so a view bound to them does not refresh when they
 * change later. UserInfoDeptsModel describes one department membership, and all of its setters
 * raise change notices.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using GroupOffice.Common;
using GroupOffice.Define;
using GroupOffice.Service.TransObject;

namespace GroupOffice.Organization.Model
{
    public class UserInfoModel : DataContextBase
    {
        /// <summary>
        /// The department list and both device tables are created here, so a new instance never
        /// exposes them as null. The setters can still replace them with null, which is why the
        /// label converter checks Depts for null.
        /// </summary>
        public UserInfoModel()
        {
            depts = new List<UserInfoDeptsModel>();
            PCConnectDevices = new Hashtable();
            MobileConnectDevices = new Hashtable();
        }

        private String userId = "";
        public String UserId
        {
            get { return this.userId; }
            set { this.userId = value; OnPropertyChanged("UserId"); }
        }

        /// <summary>
        /// UsersInfoMap.GetRepUsers compares RepId across cached users to group them. Since the
        /// default is "", all users whose RepId was never set fall into the same group.
        /// </summary>
        private String repId = "";
        public String RepId 
        { 
            get { return this.repId; } 
            set { this.repId = value; }
        }
        
        /// <summary>
        /// The search-result converter combines Name with Position to build the label.
        /// </summary>
        private String name = "";
        public String Name 
        { 
            get { return this.name; }
            set
            {
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        private String email = "";
        public String Email 
        { 
            get { return this.email; }
            set
            {
                this.email = value;
                this.OnPropertyChanged("Email");
            }
        }
        
        private String position = "";
        public String Position 
        {
            get { return this.position; }
            set
            {
                this.position = value;
                this.OnPropertyChanged("Position");
            }
        }
        
        private String grade = "";
        public String Grade 
        {
            get { return this.grade; }
            set
            {
                this.grade = value;
                this.OnPropertyChanged("Grade");
            }
        }

        private String thumbnail = "";
        public String Thumbnail
        {
            get { return this.thumbnail; }
            set
            {
                this.thumbnail = value;
                this.OnPropertyChanged("Thumbnail");
            }
        }

        /// <summary>
        /// Setting CompanyId raises no change notice, unlike the display fields above.
        /// </summary>
        private String companyId = "";
        public String CompanyId
        {
            get { return this.companyId; }
            set
            {
                this.companyId = value;
            }
        } 

        private String directTel = "";
        public String DirectTel
        {
            get { return this.directTel; }
            set
            {
                this.directTel = value;
            }
        } 
        
        private String mobileNo = "";
        public String MobileNo
        {
            get { return this.mobileNo; }
            set
            {
                this.mobileNo = value;
            }
        }
       
        private String repTel = "";
        public String RepTel
        {
            get { return this.repTel; }
            set
            {
                this.repTel = value;
            }
        }
        
        private String fax = "";
        public String Fax
        {
            get { return this.fax; }
            set
            {
                this.fax = value;
            }
        } 

        private String job = "";
        public String Job
        {
            get { return this.job; }
            set
            {
                this.job = value;
            }
        }

        private String selfInfo = "";
        public String SelfInfo
        {
            get { return this.selfInfo; }
            set
            {
                this.selfInfo = value;
            }
        }

        private String birthday = "";
        public String Birthday
        {
            get { return this.birthday; }
            set
            {
                this.birthday = value;
            }
        }

        private String anniversary = "";
        public String Anniversary
        {
            get { return this.anniversary; }
            set
            {
                this.anniversary = value;
            }
        }

        /// <summary>
        /// Replacing the list raises no notice, and adding to a plain List raises none either, so
        /// bound views will not see department changes.
        /// </summary>
        private List<UserInfoDeptsModel> depts;
        public List<UserInfoDeptsModel> Depts 
        {
            get { return this.depts; }
            set
            {
                this.depts = value;
            }
        }

        /// <summary>
        /// This has no initializer, so it starts at the enum's default value.
        /// </summary>
        private FavoriteStatusType favoriteFlag;
        public FavoriteStatusType FavoriteFlag
        {
            get { return this.favoriteFlag; }
            set
            {
                this.favoriteFlag = value;
                this.OnPropertyChanged("FavoriteFlag");
            }
        }

        /// <summary>
        /// Both presence flags start at Offline until a setter changes them.
        /// </summary>
        private XmppPresenceType pcConnectFlag = XmppPresenceType.Offline;
        public XmppPresenceType PcConnectFlag
        {
            get { return this.pcConnectFlag; }
            set
            {
                this.pcConnectFlag = value;
                this.OnPropertyChanged("PcConnectFlag");
            }
        }

        private XmppPresenceType mobileConnectFlag = XmppPresenceType.Offline;
        public XmppPresenceType MobileConnectFlag
        {
            get { return this.mobileConnectFlag; }
            set
            {
                this.mobileConnectFlag = value;
                this.OnPropertyChanged("MobileConnectFlag");
            }
        }

        /// <summary>
        /// The constructor creates both tables. Changing their contents or replacing them raises no
        /// change notice.
        /// </summary>
        public Hashtable PCConnectDevices { get; set; }
        public Hashtable MobileConnectDevices { get; set; }

        private bool apnsFlag = false;
        public bool ApnsFlag
        {
            get { return this.apnsFlag; }
            set
            {
                this.apnsFlag = value;
                this.OnPropertyChanged("ApnsFlag");
            }
        }

        private bool roastedFlag = false;
        public bool RoastedFlag
        {
            get { return this.roastedFlag; }
            set
            {
                this.roastedFlag = value;
                this.OnPropertyChanged("RoastedFlag");
            }
        }
    }

    /// <summary>
    /// One department membership of a user. The search-result converter renders DepartmentName and,
    /// when non-empty, DutyName in parentheses.
    /// </summary>
    public class UserInfoDeptsModel : DataContextBase
    {
      private string departmentName = "";
      public string DepartmentName {
        get { return this.departmentName; }
        set {
          this.departmentName = value;
          this.OnPropertyChanged("DepartmentName");
        }
      }
      
      private string departmentId = "";
      public string DepartmentId {
        get { return this.departmentId; }
        set {
          this.departmentId = value;
          this.OnPropertyChanged("DepartmentId");
        }
      }
      
      /// <summary>
      /// The default "" makes the converter leave out the parentheses for this membership.
      /// </summary>
      private string dutyName = "";
      public string DutyName {
        get { return this.dutyName; }
        set {
          this.dutyName = value;
          this.OnPropertyChanged("DutyName");
        }
      }

      private string memberType = "";
      public string MemberType
      {
          get { return this.memberType; }
          set
          {
              this.memberType = value;
              this.OnPropertyChanged("MemberType");
          }
      }
    }
}
