/*
 * Collects the recipients of a notice and sends it, either to the whole company or to a set of
 * target entries minus exception entries, each kept by its own CircleCollectionManager. Entries
 * come from three places: the profile window through AddCircleFromModel, drops onto either list,
 * or the code combo. The combo holds position, grade and duty codes from the local database and
 * user groups from the server. All entries must belong to one company, held in circleCompanyId;
 * the first added entry fixes it, or the current company at load if nothing was added yet. That
 * same id selects which codes load and which of my accounts sends. Send_Click converts both lists
 * to CircleData and hands them to AlimTalkWorker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GroupOffice.AlimTalk.TransObject;
using GroupOffice.AlimTalk.Worker;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Common.Sqlite;
using GroupOffice.Config;
using GroupOffice.Organization;
using GroupOffice.Organization.Data;
using GroupOffice.Organization.Model;

namespace GroupOffice.AlimTalk
{
    /// <summary>
    /// 공지 쓰기: 회사 전체, 또는 공지 대상 (부서, 사람, 직위/직급/직책, 사용자 그룹) 에서 제외 대상을 뺀 사람들에게 보낸다.
    /// 부서와 사람은 프로필 창 (AddCircleFromModel) 이나 조직도에서 끌어 놓아 더한다. 공지 대상은 한 회사의 것만
    /// </summary>
    public partial class AlimTalkWriteWindow : BaseWindow
    {
        /// <summary>
        /// Code types queried one by one from the local database in LoadCodeItems; each combo item
        /// keeps its type so AddCode can tell the entry kind later.
        /// </summary>
        private static readonly string[] DOMAIN_CODE_TYPES = { "POSITION", "GRADE", "DUTY" };

        /// <summary>
        /// Target entries; in circle mode an empty target list blocks sending.
        /// </summary>
        private readonly CircleCollectionManager targetCircleManager = new CircleCollectionManager();
        /// <summary>
        /// Exception entries, sent as the exception target of a circle send; this list may stay
        /// empty.
        /// </summary>
        private readonly CircleCollectionManager exceptionCircleManager = new CircleCollectionManager();
        /// <summary>
        /// Combo items for AddCode. Domain codes arrive per type through the Dispatcher and user
        /// groups through the worker callback, so their order follows which answer comes first.
        /// </summary>
        private readonly ObservableCollection<CircleDomainCodeViewModel> codeItems = new ObservableCollection<CircleDomainCodeViewModel>();

        // 공지 대상의 회사: 처음 더한 것의 회사, 없으면 현재 회사
        private string circleCompanyId;

        public AlimTalkWriteWindow(object arg)
        {
            InitializeComponent();
            baseArgs = arg;
            // Both lists bind to their manager's item source; Send_Click reads the same target
            // source to count entries.
            _TargetList.ItemsSource = targetCircleManager.GetItemsSource();
            _ExceptionList.ItemsSource = exceptionCircleManager.GetItemsSource();
            _CodeCombo.ItemsSource = codeItems;
        }

        /// <summary>
        /// 사람들을 공지 대상에 더한다. 다른 회사 사람이 섞여 있으면 더하지 않고 false
        /// </summary>
        public bool AddCircleFromModel(List<OrgaPersonViewModel> members)
        {
            // Persons from outside go through the same company check as dropped persons.
            return AddPersons(targetCircleManager, members);
        }

        public void AddCircleFromModel(OrgaDepartmentViewModel department, bool isSubInclude)
        {
            AddDepartment(targetCircleManager, department, isSubInclude);
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            // A profile call before loading may already have fixed the company; only when nothing
            // was added does the current company apply, so codes load for the company the targets
            // belong to.
            if (circleCompanyId == null)
            {
                circleCompanyId = ApplicationCommonData.data.CurruntCompany.CompanyId;
            }
            // Runs after circleCompanyId is set, because every query and the user group filter use
            // it.
            LoadCodeItems();
        }

        protected override void SetOnTitleCenter(ContentPresenter presenter)
        {
            SetTitleText(Properties.Resources.PUBSUB_TALK, presenter);
        }

        // 그 회사의 직위, 직급, 직책 (로컬 DB) 과 사용자 그룹 (서버)
        private void LoadCodeItems()
        {
            foreach (string codeType in DOMAIN_CODE_TYPES)
            {
                // Copy of the loop variable so each callback records its own code type.
                string type = codeType;
                OrganizationSqliteTask task = new OrganizationSqliteTask();
                task.delegateTaskComplete += delegate (object obj)
                {
                    SqliteResultTO result = obj as SqliteResultTO;
                    // A missing result or a payload that is not a code list adds nothing for that
                    // type.
                    List<DomainCodeViewModel> codes = result == null ? null : result.obj as List<DomainCodeViewModel>;
                    if (codes == null)
                        return;
                    // The combo's bound collection is changed on the window's Dispatcher.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        foreach (DomainCodeViewModel code in codes)
                        {
                            codeItems.Add(new CircleDomainCodeViewModel() { codeType = type, id = code.id, name = code.name });
                        }
                    }));
                };
                task.GetDomainCodes(type, circleCompanyId);
            }

            AlimTalkWorker worker = new AlimTalkWorker();
            worker.CommandComplete += result =>
            {
                if (!GOExCode.SUCCESS.Equals(result.code))
                    return;
                // The server list can hold groups of several companies; only those of the circle
                // company are offered.
                foreach (UserGroupData group in ((UserGroupListTO)result.obj).data.Where(g => g.companyId == circleCompanyId))
                {
                    codeItems.Add(new CircleDomainCodeViewModel() { codeType = CircleData.CODETYPE_USERGROUP, id = group.id, name = group.name });
                }
            };
            worker.GetUserGroupListCommand();
        }

        // 공지 대상의 회사가 아니면 false (아직 없으면 그 회사로 정한다)
        private bool IsCircleCompany(string companyId)
        {
            // The first caller fixes the company and later entries from another company are
            // refused. Example: with no company set, a department of company A sets A and passes;
            // a person of company B then returns false.
            if (circleCompanyId == null)
            {
                circleCompanyId = companyId;
            }
            return circleCompanyId == companyId;
        }

        private bool AddPersons(CircleCollectionManager manager, List<OrgaPersonViewModel> members)
        {
            // An empty list takes the circle company, so it passes, adds nothing and still checks
            // the radio button. Otherwise every member must share the first member's company and
            // that must be the circle company; one mismatch rejects the whole list with nothing
            // added.
            string companyId = members.Count == 0 ? circleCompanyId : members[0].UserInfo.CompanyId;
            if (members.Any(m => m.UserInfo.CompanyId != companyId) || !IsCircleCompany(companyId))
                return false;

            foreach (OrgaPersonViewModel member in members)
            {
                manager.AddCircleFromModel(member);
            }
            // Adding anything switches the send mode to the circle list.
            _CircleRadio.IsChecked = true;
            return true;
        }

        private bool AddDepartment(CircleCollectionManager manager, OrgaDepartmentViewModel department, bool isSubInclude)
        {
            if (!IsCircleCompany(department.CompanyId))
                return false;

            manager.AddCircleFromModel(department, isSubInclude);
            _CircleRadio.IsChecked = true;
            return true;
        }

        // 조직도 (OrgDragNDrop) 에서 끌어 온 사람, 부서 또는 여러 사람
        private void CircleList_Drop(object sender, DragEventArgs e)
        {
            // The drop target picks the list; anything other than the exception list fills the
            // targets.
            CircleCollectionManager manager = sender == _ExceptionList ? exceptionCircleManager : targetCircleManager;
            object dropped = e.Data.GetData(typeof(OrgaPersonViewModel));
            // Starts true so data of another kind is ignored without a message.
            bool added = true;
            if (dropped is OrgaDepartmentViewModel)
            {
                // Whether sub-departments are included follows the checkbox at drop time.
                added = AddDepartment(manager, (OrgaDepartmentViewModel)dropped, _SubIncludeCheck.IsChecked == true);
            }
            else if (dropped is OrgaPersonViewModel)
            {
                added = AddPersons(manager, new List<OrgaPersonViewModel>() { (OrgaPersonViewModel)dropped });
            }
            else if (e.Data.GetDataPresent(typeof(List<OrgaPersonViewModel>)))
            {
                added = AddPersons(manager, (List<OrgaPersonViewModel>)e.Data.GetData(typeof(List<OrgaPersonViewModel>)));
            }
            if (!added)
            {
                GOMsgBox.Show(Properties.Resources.PUBSUB_CROSS_COMPANY_MSG, this);
            }
        }

        private void AddTarget_Click(object sender, RoutedEventArgs e)
        {
            AddCode(targetCircleManager);
        }

        private void AddException_Click(object sender, RoutedEventArgs e)
        {
            AddCode(exceptionCircleManager);
        }

        private void AddCode(CircleCollectionManager manager)
        {
            CircleDomainCodeViewModel item = _CodeCombo.SelectedItem as CircleDomainCodeViewModel;
            if (item == null)
                return;
            // A new DomainCodeViewModel is built from the combo item and the code type is passed
            // alongside, which CircleData later uses to split user groups from domain codes.
            manager.AddCircleFromModel(new DomainCodeViewModel() { id = item.id, name = item.name }, item.codeType);
            _CircleRadio.IsChecked = true;
        }

        private void RemoveCircle_Click(object sender, RoutedEventArgs e)
        {
            // Each list loses its own selected entry, so one click can remove from both.
            targetCircleManager.RemoveCircle(_TargetList.SelectedItem);
            exceptionCircleManager.RemoveCircle(_ExceptionList.SelectedItem);
        }

        // 보내는 사람: 공지 대상 회사의 내 계정
        private string GetSenderSeq()
        {
            // The sender is my account in the circle company; without a company id or its info it
            // falls back to my main user id.
            CompanyInfo company = circleCompanyId == null ? null : ApplicationCommonData.data.GroupCompany.GetCompanyInfo(circleCompanyId);
            return company == null ? ApplicationCommonData.data.My.UserId : company.UserId;
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            string message = _MessageBox.Text.Trim();
            bool isCircle = _CircleRadio.IsChecked == true;
            // An empty message, or circle mode with no targets, does nothing.
            if (message.Length == 0 || (isCircle && targetCircleManager.GetItemsSource().Count == 0))
                return;

            // Disabled until the answer arrives so one click sends once; it is enabled again on
            // success as well, just before Close.
            _SendButton.IsEnabled = false;
            AlimTalkWorker worker = new AlimTalkWorker();
            worker.CommandComplete += result =>
            {
                _SendButton.IsEnabled = true;
                if (!GOExCode.SUCCESS.Equals(result.code))
                {
                    GOMsgBox.Show(result, this);
                    return;
                }
                Close();
            };
            if (isCircle)
            {
                // Both lists are converted at send time, and the sender account follows the circle
                // company.
                worker.SendPubsubCircleCommand(GetSenderSeq(), message, targetCircleManager.GetConvertCircleData(), exceptionCircleManager.GetConvertCircleData());
            }
            else
            {
                worker.SendPubsubCompanyCommand(GetSenderSeq(), message);
            }
        }
    }
}
