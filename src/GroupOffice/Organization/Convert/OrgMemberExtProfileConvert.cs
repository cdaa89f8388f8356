/*
 * Builds the extra profile line shown for a member in the organisation tree and decides whether
 * its tooltip is enabled. GetMemberExtProfile reads the member's company config and keeps each
 * listed item that ProfileVisibleItemManager allows. It maps each kept item to a user-info field
 * through convertItemValueToViewName and joins the non-empty results with " | ". The tooltip
 * converter calls the same method and enables the tooltip only when that line is non-empty. Duty
 * comes from the department the member is shown under, given by parentDeptId.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using GroupOffice.Util;
using GroupOffice.Common;
using GroupOffice.Config;
using GroupOffice.Organization.Model;

namespace GroupOffice.Organization.Convert
{
    class OrgMemberExtProfileTooltipEnableConvert : IValueConverter
    {
        /// <summary>
        /// Any exception while building the profile, such as a value that is not an
        /// OrgaPersonViewModel, is logged and yields false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            try
            {
                string extProfile = OrgMemberExtProfileConvert.GetMemberExtProfile(value as OrgaPersonViewModel);
                if (extProfile.Length > 0)
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                Logger.writeError("OrgMemberExtProfileTooltipEnableConvert ex=" + e.Message);
                result = false;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    
    class OrgMemberExtProfileConvert : IValueConverter
    {
        /// <summary>
        /// Returns null rather than an empty string when building the profile throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return GetMemberExtProfile(value as OrgaPersonViewModel);
            }
            catch (Exception e)
            {
                Logger.writeError("OrgMemberExtProfileConvert Exception-", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Example: ProfileVisibleItems "grade,mobileNo,fax" with grade "Senior", an empty mobile
        /// number and fax "0200" gives "Senior | 0200". A null or empty setting returns the empty
        /// string.
        /// </summary>
        public static String GetMemberExtProfile(OrgaPersonViewModel pmodel)
        {
            UserInfoModel model = pmodel.UserInfo;

            StringBuilder sbuf = new StringBuilder();

            if (ApplicationConfigData.GetConfig().GetCompanyConfig(model.CompanyId).ProfileVisibleItems != null && !ApplicationConfigData.GetConfig().GetCompanyConfig(model.CompanyId).ProfileVisibleItems.Equals(""))
            {
                string[] visibleItems = ApplicationConfigData.GetConfig().GetCompanyConfig(model.CompanyId).ProfileVisibleItems.Split(',');
                // Items are compared exactly as split, with no trimming, so " fax" with a leading
                // space is not found in the allowed list and is skipped.
                foreach (string item in visibleItems)
                {
                    if (Array.IndexOf(ProfileVisibleItemManager.POSSBLE_VISIBLE_ITEMS, item) > -1)
                    {
                        string itemViewString = convertItemValueToViewName(model, item,pmodel.parentDeptId);
                        // Empty fields are skipped, so no doubled separators appear.
                        if (itemViewString != null && !itemViewString.Equals(""))
                        {
                            if (sbuf.Length == 0)
                            {
                                sbuf.Append(itemViewString);
                            }
                            else
                            {
                                sbuf.Append(" | ").Append(itemViewString);
                            }
                        }
                    }
                }
            }
            return sbuf.ToString();
        }

        /// <summary>
        /// Unknown item names fall through and return the empty string.
        /// </summary>
        private static string convertItemValueToViewName(UserInfoModel model, string value, string deptId )
        {
            string returnString = "";

            if (value.Equals("grade"))
            {
                returnString = model.Grade;
            }
            else if (value.Equals("duty"))
            {
                // Only the first department whose id equals deptId supplies the duty; if none
                // matches, duty stays empty.
                foreach (UserInfoDeptsModel um in model.Depts)
                {
                    if (um.DepartmentId.Equals(deptId))
                    {
                        returnString = um.DutyName;
                        break;
                    }
                }
            }
            else if (value.Equals("position"))
            {
                returnString = model.Position;
            }
            else if (value.Equals("job"))
            {
                returnString = model.Job;
            }
            else if (value.Equals("directTel"))
            {
                returnString = model.DirectTel;
            }
            else if (value.Equals("mobileNo"))
            {
                returnString = model.MobileNo;
            }
            else if (value.Equals("repTel"))
            {
                returnString = model.RepTel;
            }
            else if (value.Equals("fax"))
            {
                returnString = model.Fax;
            }
            else if (value.Equals("selfInfo"))
            {
                returnString = model.SelfInfo;
            }
            else if (value.Equals("birthday"))
            {
                returnString = model.Birthday;
            }
            else if (value.Equals("anniversary"))
            {
                returnString = model.Anniversary;
            }
            return returnString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
