/*
 * Holds one group of parts inside a category, with a link back to its owning Category. The file
 * constructor treats every non-blank, non-comment line as a part name and resolves it against the
 * part lookup list; names with no matching part are kept as unresolved PartRefs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace PartGroupsEditor
{
    public class Group : ConfigItem
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public ObservableCollection<PartRef> Parts { get; private set; }
        public Category Parent { get; private set; }

        public Group(string name, Category parent)
        {
            Name = name;
            Parts = new ObservableCollection<PartRef>();
            Parent = parent;
        }

        public Group(string name, string rootPath, string file, Category parent, ObservableCollection<Part> lut)
            : this(name, parent)
        {
            List<string> parts = ConfigParser.ReadAsList(Path.Combine(rootPath, file));
            foreach (var part in parts)
            {
                // Each PartRef gets this group as its parent, so a part reference can always reach
                // its group and, through it, its category.
                Parts.Add(new PartRef(part, this, lut));
            }
        }
    }
}
