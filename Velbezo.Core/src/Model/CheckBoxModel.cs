/*
 * Holds one checkbox entry, such as an item for IPopupService.ShowCheckBoxPopup: a name, an
 * integer enum value and a checked flag. These are plain properties that raise no change
 * notifications.
 */
namespace Velbezo.Core.Model
{
    public class CheckBoxModel
    {
        public string Name { get; set; }
        public int EnumValue { get; set; }
        public bool IsChecked { get; set; }

        public CheckBoxModel(string name, int enumValue, bool isChecked = false)
        {
            Name = name;
            EnumValue = enumValue;
            IsChecked = isChecked;
        }
    }
}
