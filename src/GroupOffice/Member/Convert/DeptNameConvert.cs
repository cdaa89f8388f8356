/*
 * WPF binding converters for member views. DeptNameConvert joins a user's department names into
 * one comma-separated line. CompanyNameConvert returns a user's company name, and also shows or
 * hides the TextBlock that displays it depending on whether more than one company exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using GroupOffice.Common;
using GroupOffice.Organization.Model;
using GroupOffice.Util;

namespace GroupOffice.Member.Convert
{
    class DeptNameConvert:IValueConverter
    {
        /// <summary>
        /// Example: departments "Sales" and "Support" give "Sales, Support", and an empty list
        /// gives "". A value that is not a List&lt;UserInfoDeptsModel&gt; makes the loop throw; the
        /// exception is logged and the empty string is returned.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";

            try
            {
                List<UserInfoDeptsModel> userDepts = value as List<UserInfoDeptsModel>;
                foreach (UserInfoDeptsModel ud in userDepts)
                {
                    if (result.Equals(""))
                    {
                        result = ud.DepartmentName;
                    }
                    else
                    {
                        result = result + ", " + ud.DepartmentName;
                    }
                }

            }
            catch (Exception e)
            {
                Logger.writeError("DeptNameConvert Exception " + e.Message);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

    }

    class CompanyNameConvert : IMultiValueConverter
    {
        /// <summary>
        /// Expects value[0] to be the company id and value[1] the TextBlock; fewer than two values
        /// or an empty id returns "" without touching visibility.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value.Count() < 2 || value[0]== null || value[0].ToString().Equals(""))
            {
                return "";
            }

            String userCompanyId = value[0] as String;
            System.Windows.Controls.TextBlock companyNameTextBlock = value[1] as System.Windows.Controls.TextBlock;

            if (ApplicationCommonData.data.GroupCompany.GetAllCompaniesCount() > 1)
            {
                companyNameTextBlock.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                companyNameTextBlock.Visibility = System.Windows.Visibility.Collapsed;
            }

            return ApplicationCommonData.data.GroupCompany.GetCompanyInfo(userCompanyId).CompanyName;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
