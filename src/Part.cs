/*
 * Describes one installed part, read from a .cfg file, and finds all parts under the game data
 * folder. LoadAllParts goes through every addon folder and then the legacy folder, and LoadAddon
 * reads every .cfg file below each Parts folder into a Part. One set of names is shared across all
 * folders, so the first part loaded with a given name wins and later ones are logged and dropped.
 * Errors on a single file or folder are logged and loading goes on.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PartGroupsEditor
{
    public class Part
    {
        public string Addon { get; private set; }
        public string Name { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string CfgPath { get; private set; }
        /// <summary>
        /// Laid out as title, blank line, description, a dashed line, then the file path.
        /// </summary>
        public string Tooltip { get { return string.Format("{0}\n\n{1}\n-----\n{2}", Title, Description, CfgPath); } }

        public Part(string addon, string path)
        {
            Addon = addon;
            Name = "";
            Title = "";
            Description = "";
            CfgPath = path;

            Log.WriteLine("Loading part '{0}'", path);

            using (var sr = new StreamReader(path))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine().Trim();
                    // The whole file is scanned, and for each key the first line with a non-empty
                    // value wins.
                    if (Name == "" && line.StartsWith("name"))
                    {
                        // The text after the first '=' is trimmed, e.g. "title = Fuel Tank" gives
                        // "Fuel Tank"; a matching line with no '=' throws, and LoadAddon logs that
                        // file and skips it.
                        Name = line.Split('=')[1].Trim();
                    }
                    if (Title == "" && line.StartsWith("title"))
                    {
                        Title = line.Split('=')[1].Trim();
                    }
                    if (Description == "" && line.StartsWith("description"))
                    {
                        Description = line.Split('=')[1].Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Loads all parts known in the game data; parts in the Parts folder of each addon directory below the root path get that directory as their addon name, while parts in the Parts folder of the root's parent directory get the addon name "&lt;legacy&gt;".
        /// 
        /// Parts are indexed by their part name; a part whose name was already loaded is skipped.
        /// </summary>
        public static List<Part> LoadAllParts(string rootPath)
        {
            // Part names loaded so far, shared by every LoadAddon call so that duplicates are
            // caught across addons.
            var cache = new HashSet<string>();
            var parts = new List<Part>();
            try
            {
                foreach (string dir in Directory.GetDirectories(rootPath))
                {
                    parts.AddRange(LoadAddon(dir, Path.Combine(rootPath, dir), cache));
                }
                // The legacy folder is loaded last, so any addon part with the same name takes
                // precedence over it.
                parts.AddRange(LoadAddon("<legacy>", Path.Combine(rootPath, ".."), cache));
            }
            catch (Exception e)
            {
                // An error here is logged and the parts loaded so far are still returned.
                Log.WriteLine("Error loading parts:\n" + e.ToString());
            }
            return parts;
        }

        private static List<Part> LoadAddon(string addon, string path, HashSet<string> cache)
        {
            var parts = new List<Part>();
            // Folders without a Parts subfolder yield no parts.
            if (!Directory.Exists(Path.Combine(path, "Parts")))
            {
                Log.WriteLine("Skipping part-less addon '{0}'", addon);
                return parts;
            }

            Log.WriteLine("Loading addon: " + addon);
            try
            {
                Part part;
                // All subfolders of Parts are searched for .cfg files.
                foreach (string file in Directory.EnumerateFiles(Path.Combine(path, "Parts"), "*.cfg", SearchOption.AllDirectories))
                {
                    try
                    {
                        // Addon folders are shown by their last path segment, e.g. "root\Squad"
                        // becomes "Squad".
                        part = new Part(addon == "<legacy>" ? addon : Path.GetFileName(addon), Path.Combine(path, "Parts", file));
                        // A duplicate is found only after its file has been fully read, because
                        // the name comes from the file contents.
                        if (cache.Contains(part.Name))
                        {
                            Log.WriteLine("Redefinition of part '" + file + "'");
                            continue;
                        }
                        cache.Add(part.Name);
                        parts.Add(part);
                    }
                    catch (Exception e)
                    {
                        Log.WriteLine("Error loading part '" + file + "':\n" + e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLine("Error loading addon '" + addon + "':\n" + e.ToString());
            }

            return parts;
        }
    }
}
