/*
 * Converts a user into a one-line search-result label of name, position and departments. It
 * accepts a UserInfoModel, or a SearchOrgaPersonViewModel whose UserInfo it unwraps. Null and any
 * other type give an empty string, and ConvertBack hands the value back unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using GroupOffice.Organization.Model;

namespace GroupOffice.Organization.Convert
{
    class SearchOrgNameTitleConvert : IValueConverter
    {
        private String getDeptUser(GroupOffice.Organization.Model.UserInfoDeptsModel d)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(d.DepartmentName);
            // The duty is added in parentheses only when it is non-empty, so department Sales with
            // duty Manager gives "Sales(Manager)".
            if (d.DutyName != null && !d.DutyName.Equals(""))
            {
                sb.Append("(").Append(d.DutyName).Append(")");
            }
            return sb.ToString();
        }

        private String getSearchNameTitle(GroupOffice.Organization.Model.UserInfoModel userInfo)
        {
          StringBuilder sb = new StringBuilder();
          if (userInfo == null)
          {
              return "";
          }

          String deptString = null;
          if (userInfo.Depts != null)
          {
              // Departments are joined with ", ", and a null Depts list leaves deptString null.
              foreach (UserInfoDeptsModel d in userInfo.Depts)
              {
                  if (deptString == null) deptString = getDeptUser(d);
                  else deptString = deptString + ", " + getDeptUser(d);
              }
          }

          // Name "A", Position "Lead" and departments Sales(Manager) and R&D give "A Lead |
          // Sales(Manager), R&D". With no departments the label is just "A Lead".
          sb.Append(userInfo.Name).Append(" ").Append(userInfo.Position);

          if (deptString != null && !deptString.Equals(""))
          {
              sb.Append(" | ").Append(deptString);
          }
          return sb.ToString();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          string nameTitle = "";
          if (value == null)
          {
              return nameTitle;
          }

          // The exact type is compared, so a subclass of either type falls through and yields an
          // empty string.
          if (value.GetType() == typeof(UserInfoModel))
          {
              nameTitle = getSearchNameTitle((UserInfoModel)value);
          }
          else if(value.GetType() == typeof(SearchOrgaPersonViewModel))
          {
            SearchOrgaPersonViewModel person = (SearchOrgaPersonViewModel)value;
            nameTitle = getSearchNameTitle(person.UserInfo);
          }
          return nameTitle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
  }
}
