/*
 * Tests the editor's model against real files. Each test writes part and category configs into a
 * fresh temporary folder shaped like a game install, then loads them with Part.LoadAllParts or
 * Category.LoadAllCats, or saves them with SaveAllCats, and checks both the results and the shared
 * Log. xUnit builds a new instance for every test, so each test gets its own root, and Dispose
 * deletes it afterwards. Log keeps lines from earlier tests, so a search of it can also match text
 * that another test logged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PartGroupsEditor;
using Xunit;

namespace PartGroupsEditor.Tests
{
    // One class, so that the tests, which share the static Log, run one after another.
    public class ModelTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" format is 32 hex digits with no hyphens, so each instance gets a
        /// distinct root.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "pge-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Legacy parts live in root/KSP/Parts, one level above this GameData folder.
        /// </summary>
        private string GameData { get { return Path.Combine(root, "KSP", "GameData"); } }
        private string PluginData { get { return Path.Combine(GameData, "PartGroupsFilter", "Plugins", "PluginData", "PartGroupsFilter"); } }

        public void Dispose()
        {
            // Some tests never create root, for example the missing-folder save test, so the check
            // stops Delete from throwing.
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        private string Write(string path, params string[] lines)
        {
            // Creates every missing parent folder, so nested paths such as Parts/Engine/lv909.cfg
            // can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return path;
        }

        private void WritePart(string addonDir, string file, string name)
        {
            // Title and description are built from the name, e.g. "engine" gives "engine title"
            // and "engine text", which the tooltip checks rely on.
            Write(Path.Combine(addonDir, "Parts", file), "PART", "{", "    name = " + name, "    module = Part",
                "    title = " + name + " title", "    description = " + name + " text", "}");
        }

        private ObservableCollection<Part> LoadParts(params string[] names)
        {
            foreach (var name in names)
            {
                WritePart(Path.Combine(GameData, "Squad"), name + ".cfg", name);
            }
            // Every part written here is under the Squad addon, so its label reads "Squad:name".
            return new ObservableCollection<Part>(Part.LoadAllParts(GameData));
        }

        private bool Logged(string text)
        {
            // Substring match over the whole shared log.
            return Log.Lines.Any(l => l.Contains(text));
        }

        [Fact]
        public void LoadAllPartsReadsAddonsAndLegacyParts()
        {
            // A file one folder below Parts shows that the search goes into subfolders.
            WritePart(Path.Combine(GameData, "Squad"), Path.Combine("Engine", "lv909.cfg"), "liquidEngine3");
            // Parts in root/KSP/Parts get the addon "<legacy>".
            WritePart(Path.Combine(root, "KSP"), "old.cfg", "oldPart");
            // An addon folder with no Parts folder adds nothing.
            Directory.CreateDirectory(Path.Combine(GameData, "NoParts"));

            // Sorted by name because load order is not part of the contract: "liquidEngine3" comes
            // before "oldPart".
            var parts = Part.LoadAllParts(GameData).OrderBy(p => p.Name).ToList();

            Assert.Equal(new[] { "Squad:liquidEngine3", "<legacy>:oldPart" }, parts.Select(p => p.Addon + ":" + p.Name));
            Assert.Equal("liquidEngine3 title", parts[0].Title);
            Assert.Equal("liquidEngine3 text", parts[0].Description);
            Assert.EndsWith(Path.Combine("Squad", "Parts", "Engine", "lv909.cfg"), parts[0].CfgPath);
            // Tooltip is the title, a blank line, the description, a dashed line, then the cfg
            // path.
            Assert.Equal("liquidEngine3 title\n\nliquidEngine3 text\n-----\n" + parts[0].CfgPath, parts[0].Tooltip);
        }

        [Fact]
        public void LoadAllPartsSkipsRedefinedAndBrokenParts()
        {
            // The same part name in two addons must yield a single part.
            WritePart(Path.Combine(GameData, "A"), "a.cfg", "twice");
            WritePart(Path.Combine(GameData, "B"), "b.cfg", "twice");
            WritePart(Path.Combine(GameData, "B"), "ok.cfg", "fine");
            // A name key with no value makes this node fail to load; the error names the file
            // path.
            string bad = Write(Path.Combine(GameData, "B", "Parts", "bad.cfg"), "PART", "{", "name", "}");

            var parts = Part.LoadAllParts(GameData);

            Assert.Equal(new[] { "fine", "twice" }, parts.Select(p => p.Name).OrderBy(n => n));
            Assert.True(Logged("Error loading part '" + bad + "'"));
        }

        [Fact]
        public void LoadAllCatsBuildsTheTreeInFileOrder()
        {
            var parts = LoadParts("engine");
            // The comment line, the blank line and the line without an equals sign do not stop
            // loading, and at least one of them is logged as a parse error.
            string cats = Write(Path.Combine(PluginData, "cats.cfg"), "// categories", "Engines = Engines.cat", "", "no equals sign", "Empty = Empty.cat");
            Write(Path.Combine(PluginData, "Engines.cat"), "Liquid = Engines__Liquid.grp", "Solid = Engines__Solid.grp");
            // An empty .cat file still gives a category, one with no groups.
            Write(Path.Combine(PluginData, "Empty.cat"));
            // The commented line is skipped, and the unknown name stays as a reference with the
            // "<???>" addon.
            Write(Path.Combine(PluginData, "Engines__Liquid.grp"), "engine", "// gone", "missing");
            Write(Path.Combine(PluginData, "Engines__Solid.grp"));

            var tree = Category.LoadAllCats(PluginData, "cats.cfg", parts);

            // Categories keep their order in cats.cfg rather than being sorted: Engines, then
            // Empty.
            Assert.Equal(new[] { "Engines", "Empty" }, tree.Select(c => c.Name));
            Assert.Equal(new[] { "Liquid", "Solid" }, tree[0].Groups.Select(g => g.Name));
            var refs = tree[0].Groups[0].Parts;
            Assert.Equal(new[] { "Squad:engine", "<???>:missing" }, refs.Select(r => r.Label));
            Assert.Equal(parts[0].Tooltip, refs[0].Tooltip);
            Assert.Equal("Part not installed?", refs[1].Tooltip);
            Assert.Same(tree[0].Groups[0], refs[0].Parent);
            Assert.True(Logged("Error parsing '" + cats + "'"));
        }

        [Fact]
        public void LoadAllCatsWithoutCatsCfgGivesNoCategories()
        {
            Directory.CreateDirectory(PluginData);

            // A missing cats.cfg is logged and gives an empty list instead of an exception.
            Assert.Empty(Category.LoadAllCats(PluginData, "cats.cfg", new ObservableCollection<Part>()));
            Assert.True(Logged("Error reading '" + Path.Combine(PluginData, "cats.cfg") + "'"));
        }

        [Fact]
        public void SaveAllCatsWritesTheEditedTreeBack()
        {
            var parts = LoadParts("engine", "tank");
            var cat = new Category("Big Rockets");
            var group = new Group("New group", cat);
            cat.Groups.Add(group);
            group.Parts.Add(new PartRef("tank", group, parts));
            group.Parts.Add(new PartRef("typo", group, parts));
            // The group and a part are renamed after being added, so the saved files must use the
            // current names.
            group.Name = "Liquid Fuel";
            group.Parts[1].Rename("engine", parts);
            Directory.CreateDirectory(PluginData);

            Category.SaveAllCats(PluginData, "cats.cfg", new List<Category> { cat });

            // File names are the names with spaces turned into underscores: "Big Rockets" becomes
            // Big_Rockets.cat, and its group "Liquid Fuel" becomes Big_Rockets__Liquid_Fuel.grp.
            Assert.Equal(new[] { "Big Rockets = Big_Rockets.cat" }, File.ReadAllLines(Path.Combine(PluginData, "cats.cfg")));
            Assert.Equal(new[] { "Liquid Fuel = Big_Rockets__Liquid_Fuel.grp" }, File.ReadAllLines(Path.Combine(PluginData, "Big_Rockets.cat")));
            Assert.Equal(new[] { "tank", "engine" }, File.ReadAllLines(Path.Combine(PluginData, "Big_Rockets__Liquid_Fuel.grp")));
            // Loads the saved files again to check that the round trip keeps names, order and how
            // each part resolves.
            var loaded = Category.LoadAllCats(PluginData, "cats.cfg", parts).Single();
            Assert.Equal("Big Rockets", loaded.Name);
            Assert.Equal("Liquid Fuel", loaded.Groups.Single().Name);
            Assert.Equal(new[] { "Squad:tank", "Squad:engine" }, loaded.Groups.Single().Parts.Select(r => r.Label));
        }

        [Fact]
        public void SaveAllCatsIntoAMissingFolderThrowsAndLogs()
        {
            // The log count is taken first so that only this test's lines are checked.
            int before = Log.Lines.Count;
            var cats = new List<Category> { new Category("Engines") };

            // Unlike loading, a failed save throws after logging.
            Assert.Throws<DirectoryNotFoundException>(() => Category.SaveAllCats(Path.Combine(root, "nowhere"), "cats.cfg", cats));
            Assert.StartsWith("Error saving all cats!", Log.Lines.Skip(before).Single());
        }

        [Fact]
        public void DropReplacesReferencesOfTheDroppedNames()
        {
            var parts = LoadParts("a", "b", "c");
            var group = new Group("G", new Category("C"));
            // "b" is added three times to check that all of its copies are replaced.
            foreach (var name in new[] { "a", "b", "b", "c", "b" })
            {
                group.Parts.Add(new PartRef(name, group, parts));
            }
            var dropped = parts.Where(p => p.Name == "b").ToList();

            // As MainWindow.OnCatTreeDrop does it.
            group.Parts.RemoveAll(pr => dropped.FindIndex(p => p.Name == pr.Name) != -1);
            foreach (Part p in dropped)
            {
                group.Parts.Add(new PartRef(p.Name, group, parts));
            }

            // "a" and "c" keep their order, and "b" comes back once at the end, since only one
            // part has that name.
            Assert.Equal(new[] { "a", "c", "b" }, group.Parts.Select(r => r.Name));
        }
    }
}
