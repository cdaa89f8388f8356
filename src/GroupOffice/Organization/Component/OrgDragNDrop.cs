/*
 * Starts a WPF drag-and-drop copy from the organization tree. The two preview handlers set and
 * clear a press flag, and MouseMove starts a drag only while that flag and the live left-button
 * state agree. The drag carries either the single tree item that raised the event or the parent
 * page's multi-selection. Each drag packs the typed view model and a text form, "dept=name:email"
 * or "person=id1,id2". Any exception while packaging or dragging is logged and not rethrown.
 */
using GroupOffice.Organization.Model;
using GroupOffice.Util;
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GroupOffice.Common;
using GroupOffice.Oranization;

namespace GroupOffice.Organization.Component {
  class OrgDragNDrop {
    private bool isLeftButtonPress = false;
    private GroupOffice.Oranization.OrganizationPage parent = null;

    public OrgDragNDrop(GroupOffice.Oranization.OrganizationPage parent) {
      this.parent = parent;
    }

    public void PreviewMouseLeftButtonDown(object sender, MouseEventArgs e) {
      isLeftButtonPress = true;
    }

    public void PreviewMouseLeftButtonUp(object sender, MouseEventArgs e) {
      isLeftButtonPress = false;
    }

    public void MouseMove(object sender, MouseEventArgs e) {
      Point position = e.GetPosition(parent);

      // The flag is cleared only when the pointer is both left of and above the parent's origin,
      // so no drag starts from there until the button is pressed again.
      if (position.X < 0) {
        if (e.GetPosition(parent).Y < 0) {
          isLeftButtonPress = false;
        }
      }

      try {
        if (isLeftButtonPress && e.LeftButton == MouseButtonState.Pressed) {
          // Package the data.
          var dataObject = new DataObject();
          if (parent.mMultiSelectedUser.GetItems().Count == 0) {
            TreeViewItem dragSource = sender as TreeViewItem;
            // The header goes under the person view model type even when it is a department view
            // model.
            dataObject.SetData(typeof(OrgaPersonViewModel), dragSource.Header);
            if (dragSource.Header.GetType() == typeof(OrgaDepartmentViewModel)) {
              dataObject.SetData(DataFormats.Text, "dept=" + ((OrgaDepartmentViewModel)dragSource.Header).DepartmentName + ":" + ((OrgaDepartmentViewModel)dragSource.Header).DeptEmail);
            } else {
              dataObject.SetData(DataFormats.Text, "person=" + ((OrgaPersonViewModel)dragSource.Header).UserInfo.UserId);
            }
          } else {
            dataObject.SetData(typeof(List<OrgaPersonViewModel>), parent.mMultiSelectedUser.GetItems());
            String text = null;
            // Ids are joined with commas, so ids a, b and c give the text "person=a,b,c".
            foreach (OrgaPersonViewModel item in parent.mMultiSelectedUser.GetItems()) {
              if (text == null) {
                text = item.UserInfo.UserId;
              } else {
                text += "," + item.UserInfo.UserId;
              }
            }
            dataObject.SetData(DataFormats.Text, "person=" + text);
          }
          // WPF's DoDragDrop blocks until the drop finishes or is cancelled.
          DragDrop.DoDragDrop(parent._OrganizationTree, dataObject, DragDropEffects.Copy);
        }
      } catch (Exception ex) {
        Logger.writeError("OrgDragNDrop/MouseMove Exception=" + ex);
      }
    }
  }
}
