/*
 * Holds a CompositeCollection for binding and two name/value item types. convertTargetItem copies
 * a ProfileVisibleItem's name and value into a new ProfileVisibleTargetItem.
 */
using System.Windows.Data;

namespace GroupOffice.Config.Model
{
    class ProfileVisibleItemModel
    {
        public CompositeCollection items { get; set; }
        public ProfileVisibleItemModel()
        {
            items = new CompositeCollection();
        }
    }

    public class ProfileVisibleTargetItem
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public class ProfileVisibleItem
    {
        /// <summary>
        /// The result is a separate object, so setting name or value on either item later does not
        /// change the other.
        /// </summary>
        public ProfileVisibleTargetItem convertTargetItem()
        {
            ProfileVisibleTargetItem profileVisibleTargetItem = new ProfileVisibleTargetItem();
            profileVisibleTargetItem.name = name;
            profileVisibleTargetItem.value = value;

            return profileVisibleTargetItem;
        }

        public string name { get; set; }
        public string value { get; set; }
    }
}
