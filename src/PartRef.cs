/*
 * Binds a part name in a group to an installed Part looked up by name. When no part matches, the
 * name is kept, Part stays null, and the label and tooltip show a placeholder.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace PartGroupsEditor
{
    public class PartRef : ConfigItem
    {
        public string Name { get; private set; }
        public Part Part { get; private set; }
        public Group Parent { get; private set; }
        public string Label
        {
            // For example "Squad:fuelTank" when resolved, "<???>:fuelTank" when not.
            get { return Part == null ? "<???>:" + Name : string.Format("{0}:{1}", Part.Addon, Name); }
            set
            {
                // Here to shut up the complaints about missing binding targets.
            }
        }
        public string Tooltip
        {
            get { return Part == null ? "Part not installed?" : Part.Tooltip; }
        }

        public PartRef(string name, Group parent, ObservableCollection<Part> lut)
        {
            Parent = parent;
            Rename(name, lut);
        }

        /// <summary>
        /// Resets Part before the lookup, so a new name that matches nothing leaves Part at null.
        /// </summary>
        public void Rename(string name, ObservableCollection<Part> lut)
        {
            Name = name;
            Part = null;
            try
            {
                // First takes the earliest match; it throws when nothing matches, and the catch
                // below turns that into a null Part.
                Part = lut.First(p => p.Name == name);
            }
            catch
            {
                // Ignore if LUT does not have the part, Part may be null.
            }
            // Raised after both fields are set, so bound views read the new name and label
            // together.
            OnPropertyChanged("Name");
            OnPropertyChanged("Label");
        }
    }
}
