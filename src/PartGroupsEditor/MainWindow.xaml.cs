/*
 * Lists every part found under the game data folder in a sortable, filterable grid, and edits a
 * tree of categories, groups and part references that is read from and written to cats.cfg in the
 * plugin data folder. The constructor loads parts before categories, sets itself as DataContext so
 * XAML bindings see Parts and Cats, then attaches the text filter to the grid's default collection
 * view. Parts are assigned to groups by dragging them from the grid onto the tree. The tree's
 * context menu and the Delete key add, rename and remove entries. Reload rebuilds both collections
 * from disk, and Save writes only the categories back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Shapes;

using System.IO;

namespace PartGroupsEditor
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Every grid column defined in XAML, kept in their original order; UpdatePartViewColumns
		/// reads indexes 0 to 4, so the XAML must define at least five columns in that order.
		/// </summary>
		private GridViewColumn[] columns;

		/// <summary>
		/// Relative to the current working directory, not the executable; the separator is swapped
		/// so the same literal works on any platform.
		/// </summary>
		public static String pluginData = "../Plugins/PluginData/PartGroupsFilter".Replace('/', System.IO.Path.DirectorySeparatorChar);
		public static String gameData = "../..".Replace('/', System.IO.Path.DirectorySeparatorChar);

		/// <summary>
		/// Sort state used to toggle direction when the same header is clicked twice and to clear
		/// the arrow from the previous header.
		/// </summary>
		private GridViewColumnHeader _lastHeaderClicked = null;
		private ListSortDirection _lastDirection = ListSortDirection.Ascending;

		public ObservableCollection<Part> Parts { get; private set; }
		public ObservableCollection<Category> Cats { get; private set; }

		private LogWindow logWindow;

		public MainWindow()
		{
			if (Parts == null || Cats == null)
			{
				Parts = new ObservableCollection<Part>();
				Cats = new ObservableCollection<Category>();
			}

			// Parts must be loaded first because LoadCats hands the loaded Parts to
			// Category.LoadAllCats.
			LoadParts();
			LoadCats();

			// Set before InitializeComponent so bindings created while the XAML loads already find
			// Parts and Cats.
			DataContext = this;

			InitializeComponent();
			// partView exists only after InitializeComponent; the default view returned here is
			// the same one that Sort and OnFilterBoxTextChanged later fetch, so the filter and the
			// sort apply to one view.
			ICollectionView view = CollectionViewSource.GetDefaultView(partView.ItemsSource);
			view.Filter = FilterPartEntry;

			// Save columns to an array so we can manage which columns go into the view later
			columns = new GridViewColumn[partViewGrid.Columns.Count];
			// Copied before UpdatePartViewColumns clears partViewGrid.Columns, so hidden columns
			// can be added back later.
			for (Int32 i = 0; i < partViewGrid.Columns.Count; ++i)
			{
				columns[i] = partViewGrid.Columns[i];
			}
			UpdatePartViewColumns();
		}

		public void LoadParts()
		{
			Parts.Clear();
			Parts.AddRange(Part.LoadAllParts(System.IO.Path.Combine(Directory.GetCurrentDirectory(), gameData)));
		}

		public void LoadCats()
		{
			Cats.Clear();
			// The current Parts are passed in, so categories are built against whatever parts were
			// loaded just before.
			Cats.AddRange(Category.LoadAllCats(System.IO.Path.Combine(Directory.GetCurrentDirectory(), pluginData), "cats.cfg", Parts));
		}

		private void OnPartViewHeaderClicked(object sender, RoutedEventArgs e)
		{
			GridViewColumnHeader currentHeader = e.OriginalSource as GridViewColumnHeader;
			if (currentHeader == null)
			{
				return;
			}

			// The padding header fills the space past the last column and has no column to sort
			// by.
			if (currentHeader.Role != GridViewColumnHeaderRole.Padding)
			{
				ListSortDirection direction;
				// Example: clicking Name sorts ascending, clicking Name again sorts descending,
				// and then clicking Title sorts Title ascending and removes the arrow from Name.
				if (currentHeader != _lastHeaderClicked)
				{
					direction = ListSortDirection.Ascending;
				}
				else
				{
					if (_lastDirection == ListSortDirection.Ascending)
					{
						direction = ListSortDirection.Descending;
					}
					else
					{
						direction = ListSortDirection.Ascending;
					}
				}
				// The header text is used as the property path of the sort, so column headers must
				// match Part property names.
				String sortBy = currentHeader.Column.Header as String;
				Sort(sortBy, direction);

				if (direction == ListSortDirection.Ascending)
				{
					currentHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
				}
				else
				{
					currentHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
				}

				// Remove arrow from previously sorted header
				if (_lastHeaderClicked != null && _lastHeaderClicked != currentHeader)
				{
					_lastHeaderClicked.Column.HeaderTemplate = null;
				}

				_lastHeaderClicked = currentHeader;
				_lastDirection = direction;
			}
		}

		private void Sort(String sortBy, ListSortDirection direction)
		{
			ICollectionView dataView = CollectionViewSource.GetDefaultView(partView.ItemsSource);
			// Cleared first so that only one column is ever a sort key.
			dataView.SortDescriptions.Clear();
			SortDescription sd = new SortDescription(sortBy, direction);
			dataView.SortDescriptions.Add(sd);
			dataView.Refresh();
		}

		private void OnFilterBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			ICollectionView dataView = CollectionViewSource.GetDefaultView(partView.ItemsSource);
			// Refresh runs FilterPartEntry again for every part with the new text.
			dataView.Refresh();
		}

		private void OnSelectAllClick(object sender, RoutedEventArgs e)
		{
			partView.SelectAll();
		}

		private void OnSelectNoneClick(object sender, RoutedEventArgs e)
		{
			partView.SelectedItems.Clear();
		}

		private Boolean FilterPartEntry(object obj)
		{
			Part part = obj as Part;
			if (part == null)
			{
				return false;
			}

			// The text is lowercased but not trimmed, so " wing" only matches fields that contain
			// the space; text that is all whitespace shows every part.
			String text = filterBox.Text.ToLower();
			if (text.Trim().Length == 0)
			{
				return true;
			}

			return (part.Name.ToLower().Contains(text) || part.Title.ToLower().Contains(text) || 
				part.Description.ToLower().Contains(text) || part.CfgPath.ToLower().Contains(text));
		}

		private void OnCatTreeDragOver(object sender, DragEventArgs e)
		{
			// Leaves the effects untouched when the data carries parts, and blocks the drop
			// otherwise.
			if (!e.Data.GetFormats().Contains("PartPayloadFormat") && !e.Data.GetDataPresent(typeof(List<Part>)))
			{
				e.Effects = DragDropEffects.None;
			}
		}

		private void OnCatTreeDrop(object sender, DragEventArgs e)
		{
			TextBlock item = e.OriginalSource as TextBlock;
			// Only the named payload format is read here, even though DragOver also admits a
			// List<Part> stored under its type.
			List<Part> parts = e.Data.GetData("PartPayloadFormat") as List<Part>;
			if (item == null || parts == null)
			{
				return;
			}

			Group group;
			// Dropping onto a part reference adds the parts to that reference's group.
			if (item.DataContext.GetType() == typeof(Group))
			{
				group = item.DataContext as Group;
			}
			else if (item.DataContext.GetType() == typeof(PartRef))
			{
				group = (item.DataContext as PartRef).Parent;
			}
			else
			{
				return;
			}

			// Existing references with the same names are removed before adding, so there are no
			// duplicates; a group A, B that receives B, C ends up as A, B, C.
			group.Parts.RemoveAll((pr) =>
			{
				return (parts.FindIndex((p) => { return p.Name == pr.Name; }) != -1);
			});

			foreach (Part p in parts)
			{
				group.Parts.Add(new PartRef(p.Name, group, Parts));
			}
		}

		private void OnCatTreeKeyDown(object sender, KeyEventArgs e)
		{
			// The tree item's Header holds the bound data object, and its exact type picks which
			// removal runs.
			TreeViewItem item = e.OriginalSource as TreeViewItem;
			if (item == null || e.Key != Key.Delete)
			{
				return;
			}

			if (item.Header.GetType() == typeof(PartRef))
			{
				RemovePart(item.Header as PartRef);
			}
			else if (item.Header.GetType() == typeof(Group))
			{
				RemoveGroup(item.Header as Group);
			}
			else if (item.Header.GetType() == typeof(Category))
			{
				RemoveCat(item.Header as Category);
			}
		}

		private void OnCatTreeAddClick(object sender, RoutedEventArgs e)
		{
			MenuItem item = sender as MenuItem;
			// Collects the names already used at the level where the new entry will go: parts of a
			// group, groups of a category, or all categories when the root (a String) was clicked.
			List<String> taken = new List<String>();

			if (item.DataContext.GetType() == typeof(Group))
			{
				foreach (PartRef ep in (item.DataContext as Group).Parts)
				{
					taken.Add(ep.Name);
				}
			}
			else if (item.DataContext.GetType() == typeof(Category))
			{
				foreach (Group eg in (item.DataContext as Category).Groups)
				{
					taken.Add(eg.Name);
				}
			}
			else if (item.DataContext.GetType() == typeof(String))
			{
				foreach (Category ec in Cats)
				{
					taken.Add(ec.Name);
				}
			}
			else
			{
				return;
			}

			InputDialog d = new InputDialog(this, "", taken);
			d.Title = "Add new";

			// ShowDialog returns bool?, so a null result is treated like a cancel.
			if (d.ShowDialog() != true)
			{
				return;
			}

			if (item.DataContext.GetType() == typeof(Group))
			{
				Group g = item.DataContext as Group;
				g.Parts.Add(new PartRef(d.nameBox.Text.Trim(), g, Parts));
			}
			else if (item.DataContext.GetType() == typeof(Category))
			{
				Category c = item.DataContext as Category;
				c.Groups.Add(new Group(d.nameBox.Text.Trim(), c));
			}
			else
			{
				Cats.Add(new Category(d.nameBox.Text.Trim()));
			}
		}

		private void OnCatTreeRenameClick(object sender, RoutedEventArgs e)
		{
			MenuItem item = sender as MenuItem;
			List<String> taken = new List<String>();
			String oldName;

			if (item.DataContext.GetType() == typeof(Group))
			{
				Group group = item.DataContext as Group;
				oldName = group.Name;
				foreach (Group eg in group.Parent.Groups)
				{
					taken.Add(eg.Name);
				}
			}
			else if (item.DataContext.GetType() == typeof(Category))
			{
				Category cat = item.DataContext as Category;
				oldName = cat.Name;
				foreach (Category ec in Cats)
				{
					taken.Add(ec.Name);
				}
			}
			else if (item.DataContext.GetType() == typeof(PartRef))
			{
				PartRef part = item.DataContext as PartRef;
				oldName = part.Name;
				foreach (PartRef ep in part.Parent.Parts)
				{
					taken.Add(ep.Name);
				}
			}
			else
			{
				return;
			}
			// The current name is dropped from the taken list so that keeping it unchanged is not
			// seen as a clash; List.Remove drops only the first match.
			taken.Remove(oldName);

			InputDialog d = new InputDialog(this, oldName, taken);
			d.Title = "Rename";

			if (d.ShowDialog() != true)
			{
				return;
			}

			if (item.DataContext.GetType() == typeof(Group))
			{
				Group group = item.DataContext as Group;
				group.Name = d.nameBox.Text.Trim();
			}
			else if (item.DataContext.GetType() == typeof(Category))
			{
				Category cat = item.DataContext as Category;
				cat.Name = d.nameBox.Text.Trim();
			}
			else
			{
				PartRef part = item.DataContext as PartRef;
				// Part references are renamed through Rename with the part list instead of a plain
				// Name assignment.
				part.Rename(d.nameBox.Text.Trim(), Parts);
			}
		}

		private void OnCatTreeRemoveClick(object sender, RoutedEventArgs e)
		{
			MenuItem item = sender as MenuItem;

			if (item.DataContext.GetType() == typeof(PartRef))
			{
				RemovePart(item.DataContext as PartRef);
			}
			else if (item.DataContext.GetType() == typeof(Group))
			{
				RemoveGroup(item.DataContext as Group);
			}
			else if (item.DataContext.GetType() == typeof(Category))
			{
				RemoveCat(item.DataContext as Category);
			}
		}

		private void OnCatTreeContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			TreeViewItem item = e.Source as TreeViewItem;
			TextBlock text = e.OriginalSource as TextBlock;
			if (item == null || text == null)
			{
				return;
			}

			ContextMenu menu = item.ContextMenu;
			// The handlers read the clicked item from the MenuItem's DataContext, which comes from
			// the menu's DataContext set here; index 0 is the add entry, per the root case.
			menu.DataContext = text.DataContext;

			if (text.DataContext.GetType() == typeof(String)) // Root, can only add to it
			{
				(menu.Items[0] as MenuItem).IsEnabled = true;
				(menu.Items[1] as MenuItem).IsEnabled = false;
				(menu.Items[2] as MenuItem).IsEnabled = false;
			}
			else if (text.DataContext.GetType() == typeof(PartRef)) // Part
			{
				(menu.Items[0] as MenuItem).IsEnabled = false;
				(menu.Items[1] as MenuItem).IsEnabled = true;
				(menu.Items[2] as MenuItem).IsEnabled = true;
			}
			else if (text.DataContext.GetType() == typeof(Group)) // Group
			{
				(menu.Items[0] as MenuItem).IsEnabled = true;
				(menu.Items[1] as MenuItem).IsEnabled = true;
				(menu.Items[2] as MenuItem).IsEnabled = true;
			}
			else if (text.DataContext.GetType() == typeof(Category)) // Category
			{
				(menu.Items[0] as MenuItem).IsEnabled = true;
				(menu.Items[1] as MenuItem).IsEnabled = true;
				(menu.Items[2] as MenuItem).IsEnabled = true;
			}
		}

		private void RemovePart(PartRef part)
		{
			part.Parent.Parts.Remove(part);
		}

		private void RemoveGroup(Group group)
		{
			// Empty groups are removed without asking.
			if (group.Parts.Count > 0)
			{
				MessageBoxResult answer = MessageBox.Show(this, "Removing a group will also remove all its parts. Do you want to continue?", 
					"Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
				if (answer == MessageBoxResult.No)
				{
					return;
				}
			}
			group.Parent.Groups.Remove(group);
		}

		private void RemoveCat(Category cat)
		{
			if (cat.Groups.Count > 0)
			{
				MessageBoxResult answer = MessageBox.Show(this, "Removing a category will also remove all its groups and associated parts. Do you really want to continue?", 
					"Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
				if (answer == MessageBoxResult.No)
				{
					return;
				}
			}
			Cats.Remove(cat);
		}

		private void UpdatePartViewColumns()
		{
			// Returns early while partViewGrid is not yet set.
			if (partViewGrid == null)
			{
				return;
			}

			// Rebuilt from the saved array in fixed order, so columns keep their original order
			// whichever ones are toggled.
			partViewGrid.Columns.Clear();
			if (viewAddonItem.IsChecked == true)
			{
				partViewGrid.Columns.Add(columns[0]);
			}
			if (viewNameItem.IsChecked == true)
			{
				partViewGrid.Columns.Add(columns[1]);
			}
			if (viewTitleItem.IsChecked == true)
			{
				partViewGrid.Columns.Add(columns[2]);
			}
			if (viewPathItem.IsChecked == true)
			{
				partViewGrid.Columns.Add(columns[3]);
			}
			if (viewDescrItem.IsChecked == true)
			{
				partViewGrid.Columns.Add(columns[4]);
			}
		}

		private void OnReloadClick(object sender, RoutedEventArgs e)
		{
			MessageBoxResult answer = MessageBox.Show(this, "Any unsaved changes will be lost. Proceed?", "Confirmation", 
				MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
			if (answer == MessageBoxResult.No)
			{
				return;
			}

			Cats.Clear();
			Parts.Clear();
			// Parts are reloaded before categories, for the same reason as in the constructor.
			LoadParts();
			LoadCats();
		}

		private void OnSaveClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Any exception is reduced to one generic message; nothing else about the failure
				// is shown.
				Category.SaveAllCats(System.IO.Path.Combine(Directory.GetCurrentDirectory(), pluginData), "cats.cfg", Cats);
			}
			catch
			{
				MessageBox.Show(this, "Error saving configuration!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void OnViewFilterChecked(object sender, RoutedEventArgs e)
		{
			UpdatePartViewColumns();
		}

		private void OnViewLogClick(object sender, RoutedEventArgs e)
		{
			// A new log window is opened if none exists or the last one is no longer visible;
			// otherwise the open one is focused.
			if (logWindow == null || !logWindow.IsVisible)
			{
				logWindow = new LogWindow();
				logWindow.Show();
			}
			else
			{
				logWindow.Focus();
			}
		}

		private void OnHelpClick(object sender, RoutedEventArgs e)
		{
			String text = "How to use:\r\n\r\n" +
				"Left panel show all available parts, right panel shows filter groups and structure. Use the context menu on the right panel to create, rename " +
				" and remove elements and drag and drop one or more parts from left to right to assign them to particular group.\r\n\r\nSave and have fun.";
			MessageBox.Show(this, text, "Help", MessageBoxButton.OK, MessageBoxImage.Information);
		}
	}
}
