/*
 * Provides a dialog that either creates a new group or renames or deletes an existing one in the
 * shared ProgramData, which is bound as the DataContext. In create mode, saving can first fill the
 * group's items from Chrome, Internet Explorer or Firefox bookmarks and opens a BookmarkEditor on
 * them. The group is added to ProgramData.Groups only if that import throws nothing. ProgramData
 * is serialized when the window closes, so saves and deletes are persisted.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Collections.ObjectModel;

namespace SideBar_v2._0
{
	/// <summary>
	/// Interaction logic for GroupWindow.xaml
	/// </summary>
	public partial class GroupWindow : Window
	{
		/// <summary>
		/// Shared application state; the same instance is bound and mutated, so changes show up
		/// wherever it is used.
		/// </summary>
		ProgramData _programData;
		/// <summary>
		/// Null means create mode; the two-argument constructor sets it for edit mode.
		/// </summary>
		Group _group;
		public GroupWindow(ProgramData programData)
		{
			InitializeComponent();
			this._programData = programData;
			DataContext = _programData;
		}

		public GroupWindow(ProgramData programData, Group group)
		{
			InitializeComponent();
			this._group = group;
			this._programData = programData;
			DataContext = _programData;
			this.Title = $"Edit Group: {group.Name}";
			// Edit mode shows Delete and hides the import checkbox, since an existing group's
			// items are not re-imported here.
			btnDelete.Visibility = Visibility.Visible;
			txtGroupName.Text = group.Name;
			//Switch the visibility since the import options will not be changing.
			chkImportBookmarks.Visibility = Visibility.Hidden;
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			bool success = true;
			if (string.IsNullOrWhiteSpace(txtGroupName.Text))
			{
				MessageBox.Show("You must enter a group name.", "Required", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			if(_group == null)
			{
				// New groups go to the end, e.g. with 3 existing groups Position becomes 4;
				// Convert.ToByte throws OverflowException above 255.
				_group = new Group();
				_group.Name = txtGroupName.Text;
				_group.Position = Convert.ToByte(_programData.Groups.Count + 1);
				_group.Items = new ObservableCollection<GroupItem>();
				if(chkImportBookmarks.IsChecked.Value)
				{
					try
					{
						// Any exception from reading or parsing the browser's bookmark store
						// counts as a failed import.
						this.ImportBookmarks(_group.Items);
					}
					catch
					{
						success = false;
					}
				}

				if(success)
				{
					// Added only after a successful import, so a failed attempt leaves Groups
					// unchanged.
					_programData.Groups.Add(_group);
				}
			}
			else
			{
				_group.Name = txtGroupName.Text;
			}
			
			if (success)
			{
				this.Close();
				// OnClosed also calls Serialize, so the data is written twice on a successful
				// save.
				_programData.Serialize();
			}
			else
			{
				// Resetting to null keeps the dialog in create mode, so the next Save builds a
				// fresh group.
				_group = null;
				MessageBox.Show("Failed to import bookmarks.\nSelected browser not installed or bookmark unreadable.\nUncheck import bookmarks or select a different browser.",
					"Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void ImportBookmarks(ObservableCollection<GroupItem> groupItems)
		{
			// Dispatches on the displayed combo text; an unmatched name adds nothing, but the
			// editor still opens.
			switch(((System.Windows.Controls.ComboBoxItem)cbxBookMarks.SelectedItem).Content.ToString())
			{
				case "Google Chrome":
					this.CreateGoogleChromeBookmarks(groupItems);
					break;
				case "Internet Explorer":
					this.CreateInternetExplorerBookmarks(groupItems);
					break;
				case "Firefox":
					this.CreateFirefoxBookmarks(groupItems);
					break;
			}

			// Runs after any reader has filled the items, letting the user adjust them before the
			// group is added.
			var wnd = new BookmarkEditor(groupItems,_programData);
			wnd.ShowDialog();
		}

		private void CreateFirefoxBookmarks(ObservableCollection<GroupItem> groupItems)
		{
			string path = string.Format(@"C:\Users\{0}\AppData\Roaming\Mozilla\Firefox\Profiles", System.Environment.UserName);
			// Only the first profile directory found is read.
			path = Directory.GetDirectories(path)[0] + @"\places.sqlite";

			// create a new database connection:
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + path + ";Version=3;New=True;Compress=True;");

			// create a new SQL command:
			SQLiteCommand command = connection.CreateCommand();

			// open the connection:
			connection.Open();

			try
			{
				// Joins bookmarks to places by fk, keeping rows whose title is not the text 'null'
				// and whose URL contains "http".
				command.CommandText = "SELECT moz_bookmarks.title,moz_places.url FROM moz_bookmarks LEFT JOIN moz_places WHERE moz_bookmarks.fk = moz_places.id AND moz_bookmarks.title != 'null' AND moz_places.url LIKE '%http%';";
				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						Console.WriteLine(reader["url"]);
						groupItems.Add(new GroupItem
						{

							Name = reader["title"].ToString(),
							Path = reader["url"].ToString()
						});
					}
				}
			}
			finally
			{
				// dispose of the command and close the connection:
				command.Dispose();
				// The finally block disposes the command and closes the connection even when the
				// query or reading throws.
				connection.Close();
			}
		}

		private void CreateInternetExplorerBookmarks(ObservableCollection<GroupItem> groupItems)
		{
			List<string> favs = new List<string>();
			Environment.SpecialFolder folder = Environment.SpecialFolder.Favorites;

			// Collects every file under Favorites, including subfolders.
			favs = GetFavoriteFiles(Environment.GetFolderPath(folder), favs);

			foreach (string fav in favs)
			{
				if (fav.EndsWith(".url"))
				{
					// Individual URL file
					string urlText = System.IO.File.ReadAllText(fav);
					// The name is the file name without extension, e.g.
					// "...\Favorites\News\Site.url" gives "Site".
					string favName = fav.Substring(fav.LastIndexOf('\\') + 1,
					fav.LastIndexOf('.') - (fav.LastIndexOf('\\') + 1));
					string url = urlText.Substring(urlText.LastIndexOf("URL=") + 4);
					url = url.Substring(0, url.IndexOf("\r\n"));
					groupItems.Add(new GroupItem
					{
						Name = favName,
						Path = url
					});

				}
			}
		}

		/// <summary>
		/// Depth-first walk that appends into the list it is given and returns that same list.
		/// </summary>
		private List<string> GetFavoriteFiles(string folder, List<string> favFiles)
		{
			// Add any Favorite URL:s to the collection 
			// and inspect all subfolders 
			string[] subfilesInfos = Directory.GetFiles(folder);
			favFiles.AddRange(subfilesInfos);
			string[] subfolderInfos = Directory.GetDirectories(folder);
			if (subfolderInfos != null)
			{
				foreach (string subfolder in subfolderInfos)
				{
					favFiles = GetFavoriteFiles(subfolder, favFiles);
				}
			}
			return favFiles;
		}

		private void CreateGoogleChromeBookmarks(ObservableCollection<GroupItem> groupItems)
		{
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Bookmark_Classes.RootObject));
			Bookmark_Classes.RootObject bookmarks;
			// Reads the Default profile's JSON bookmarks file for the current user.
			using (FileStream stream = File.OpenRead(string.Format(@"C:\users\{0}\appdata\local\google\chrome\user data\default\bookmarks", System.Environment.UserName)))
				bookmarks = (Bookmark_Classes.RootObject)serializer.ReadObject(stream);

			if (bookmarks.roots != null && bookmarks.roots.bookmark_bar != null)
			{
				// Roots are imported in order: bookmark bar, other, then synced.
				if (bookmarks.roots.bookmark_bar.children != null && bookmarks.roots.bookmark_bar.children.Count > 0)
				{
					this.CreateGroupItems(bookmarks.roots.bookmark_bar.children, groupItems);
				}

				if (bookmarks.roots.other.children != null && bookmarks.roots.other.children.Count > 0)
				{
					this.CreateGroupItems(bookmarks.roots.other.children, groupItems);
				}

				if (bookmarks.roots.synced.children != null && bookmarks.roots.synced.children.Count > 0)
				{
					this.CreateGroupItems(bookmarks.roots.synced.children, groupItems);
				}
			}
		}

		private void CreateGroupItems(List<Bookmark_Classes.Child> list, ObservableCollection<GroupItem> groupItems)
		{
			foreach (Bookmark_Classes.Child bookmark in list)
			{
				// Nodes with children are treated as folders and recursed, so the folder tree
				// becomes one flat item list; only leaves of type "url" become items.
				if (bookmark.children != null && bookmark.children.Count > 0)
					this.CreateGroupItems(bookmark.children, groupItems);
				else if (bookmark.type == "url")
					groupItems.Add(new GroupItem
					{
						Name = GetTrimmedName(bookmark.name),
						Path = bookmark.url
					});
			}
		}

		private string GetTrimmedName(string name)
		{
			return name;
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			
				// Only Yes deletes; No and Cancel leave the group and window as they are.
				if (MessageBox.Show("Are you sure you want to delete this group?\nThis action cannot be undone.", "Are you sure?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					_programData.Groups.Remove(_group);
					// Closing triggers OnClosed, which persists the removal.
					this.Close();
				}
			
		}

		protected override void OnClosed(EventArgs e)
		{
			// Every close persists, including closing without saving.
			_programData.Serialize();
			base.OnClosed(e);
		}

		private void chkImportBookmarks_Click(object sender, RoutedEventArgs e)
		{
			if(chkImportBookmarks.IsChecked.Value)
			{
				cbxBookMarks.Visibility = Visibility.Visible;
			}
			else
			{
				cbxBookMarks.Visibility = Visibility.Hidden;
				// Unchecking clears the name that the combo selection had filled in.
				txtGroupName.Text = string.Empty;
			}
		}

		private void cbxBookMarks_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Suggests a name from the chosen browser, e.g. "Firefox Bookmarks".
			txtGroupName.Text = ((System.Windows.Controls.ComboBoxItem)cbxBookMarks.SelectedItem).Content.ToString() + " Bookmarks";
		}
	}
}
