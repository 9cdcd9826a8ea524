/*
 * One option in a radio group: a name, an integer value and a selection flag that raises change
 * notifications, with the name doubling as its text form.
 */
using MvvmCross.ViewModels;

namespace Velbezo.Core.Model
{
    public class RadioModel : MvxViewModel
    {
        bool _isSelected;

        public RadioModel(string name, int value, bool isSelected = false)
        {
            Name = name;
            Value = value;
            IsSelected = isSelected;
        }

        public string Name { get; set; }
        public int Value { get; set; }
        
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// Lets any control that shows items through ToString display the option's Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
