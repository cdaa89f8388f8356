/*
 * Edits which profile items appear for the current company, using two lists. The constructor puts
 * the saved items in the visible list in saved order and the remaining allowed items in the
 * possible list. Add and Remove move the selected entry between the lists, and Confirm saves the
 * visible values in list order. Cancel and Esc set DialogResult false without saving anything.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Config.Model;

namespace GroupOffice.Config
{
    /// <summary>
    /// 조직도 툴팁에 보일 프로필 항목 선택 (현재 회사). 확인하면 저장하고 DialogResult = true
    /// </summary>
    public partial class ProfileVisibleConfigWindow : BaseWindow
    {
        // 고를 수 있는 항목 (ProfileVisibleItem) / 고른 항목 (ProfileVisibleTargetItem)
        private ProfileVisibleItemModel mPossibleItems = new ProfileVisibleItemModel();
        private ProfileVisibleItemModel mVisibleItems = new ProfileVisibleItemModel();

        public ProfileVisibleConfigWindow()
        {
            InitializeComponent();

            // GetVisibleItems keeps only items that GetPossibleItems also returns, so with the
            // Contains check below each allowed item lands in exactly one list.
            List<string> visibleItems = ProfileVisibleItemManager.GetVisibleItems(ApplicationCommonData.data.CurruntCompany.CompanyId);
            foreach (string item in visibleItems)
            {
                // GetItemName returns a display name, or the raw value for a key it does not know.
                mVisibleItems.items.Add(new ProfileVisibleTargetItem() { name = ProfileVisibleItemManager.GetItemName(item), value = item });
            }
            foreach (string item in ProfileVisibleItemManager.GetPossibleItems(ApplicationCommonData.data.CurruntCompany.CompanyId))
            {
                if (!visibleItems.Contains(item))
                {
                    mPossibleItems.items.Add(new ProfileVisibleItem() { name = ProfileVisibleItemManager.GetItemName(item), value = item });
                }
            }
            _PossibleList.ItemsSource = mPossibleItems.items;
            _VisibleList.ItemsSource = mVisibleItems.items;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            DisableMaximizeButton();
            SetParentWindowCenterPosition();
        }

        protected override void SetOnTitleLeft(ContentPresenter presenter)
        {
            SetTitleText("Profile items", presenter);
        }

        private void _AddButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the cast yields null and the click does nothing.
            ProfileVisibleItem item = _PossibleList.SelectedItem as ProfileVisibleItem;
            if (item != null)
            {
                mPossibleItems.items.Remove(item);
                mVisibleItems.items.Add(item.convertTargetItem());
            }
        }

        private void _RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            ProfileVisibleTargetItem item = _VisibleList.SelectedItem as ProfileVisibleTargetItem;
            if (item != null)
            {
                mVisibleItems.items.Remove(item);
                // A new ProfileVisibleItem is appended to the end of the possible list, not at the
                // item's former position.
                mPossibleItems.items.Add(new ProfileVisibleItem() { name = item.name, value = item.value });
            }
        }

        private void _ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            List<string> items = new List<string>();
            // List order becomes saved order: for example, grade then job is saved as "grade,job"
            // by SetVisibleItems.
            foreach (ProfileVisibleTargetItem item in mVisibleItems.items)
            {
                items.Add(item.value);
            }
            ProfileVisibleItemManager.SetVisibleItems(ApplicationCommonData.data.CurruntCompany.CompanyId, items);
            // Setting DialogResult closes the window, and ShowDialog returns true to the caller.
            DialogResult = true;
        }

        private void _CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        protected override void EscCloseEvent(object sender, KeyEventArgs e)
        {
            // Esc behaves like Cancel, so nothing is saved.
            DialogResult = false;
        }
    }
}
