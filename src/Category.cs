/*
 * Loads and saves the category tree: an index file lists category names and their files, each
 * category file lists group names and their files, and each group file lists part names. Loading
 * goes top-down, from LoadAllCats through the Category and Group constructors, and hands the
 * shared part lookup list down so each part name becomes a PartRef. Saving walks the same tree but
 * builds every file name from the current names instead of reusing the names read at load time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace PartGroupsEditor
{
    public class Category : ConfigItem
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

        public ObservableCollection<Group> Groups { get; private set; }

        public Category(string name)
        {
            Name = name;
            Groups = new ObservableCollection<Group>();
        }

        public Category(string name, string rootPath, string file, ObservableCollection<Part> lut) 
            : this(name)
        {
            // Each pair is group name = group file, e.g. "Large = Fuel_Tanks__Large.grp"; group
            // file paths are resolved against rootPath, not against this file's folder.
            List<KeyValuePair<string, string>> groups = ConfigParser.ReadAsKeyValueList(Path.Combine(rootPath, file));
            foreach (var grp in groups)
            {
                Groups.Add(new Group(grp.Key, rootPath, grp.Value, this, lut));
            }
        }

        public static List<Category> LoadAllCats(string rootPath, string file, ObservableCollection<Part> lut)
        {
            var cats = new List<Category>();

            // A missing or unreadable index is only logged by ConfigParser, so this returns an
            // empty list rather than throwing.
            List<KeyValuePair<string, string>> categories = ConfigParser.ReadAsKeyValueList(Path.Combine(rootPath, file));
            foreach (var cat in categories)
            {
                cats.Add(new Category(cat.Key, rootPath, cat.Value, lut));
            }

            return cats;
        }

        public static void SaveAllCats(string rootPath, string file, IEnumerable<Category> cats)
        {
            try
            {
                var allCats = new List<KeyValuePair<string, string>>();
                string catFile;
                foreach (var cat in cats)
                {
                    // Spaces become underscores, e.g. "Fuel Tanks" saves as "Fuel_Tanks.cat".
                    catFile = cat.Name.Replace(" ", "_") + ".cat";

                    // Each category's files are written before the index, so the index only names
                    // files that have already been saved.
                    SaveCat(rootPath, catFile, cat);

                    allCats.Add(new KeyValuePair<string, string>(cat.Name, catFile));
                }

                ConfigParser.Write(Path.Combine(rootPath, file), allCats);
            }
            catch (Exception e)
            {
                Log.WriteLine("Error saving all cats!\n" + e.ToString());
                // The error is logged and rethrown, so the index is not rewritten after a failure,
                // although category files saved earlier stay on disk.
                throw;
            }
        }

        public static void SaveCat(string rootPath, string file, Category cat)
        {
            var allGroups = new List<KeyValuePair<string, string>>();
            string groupFile;
            foreach (var grp in cat.Groups)
            {
                // Prefixing the category name keeps group files apart when two categories hold
                // groups of the same name, e.g. category "Fuel Tanks" with group "Large" gives
                // "Fuel_Tanks__Large.grp".
                groupFile = cat.Name.Replace(" ", "_") + "__" + grp.Name.Replace(" ", "_") + ".grp";

                SaveGroup(rootPath, groupFile, grp);

                allGroups.Add(new KeyValuePair<string, string>(grp.Name, groupFile));
            }

            ConfigParser.Write(Path.Combine(rootPath, file), allGroups);
        }

        public static void SaveGroup(string rootPath, string file, Group group)
        {
            var allParts = new List<string>();
            foreach (var part in group.Parts)
            {
                // Only the name is stored, so a PartRef whose part is not installed is saved
                // unchanged.
                allParts.Add(part.Name);
            }

            ConfigParser.Write(Path.Combine(rootPath, file), allParts);
        }
    }
}
