/*
 * Lists the platforms from the platform repository in a list box, shows the default platform's
 * name, and shows the directory and properties of the selected platform. Loading the window fills
 * the list, subscribes to a repository monitor and shows the repository directory. Each change
 * event from the monitor bumps a counter and rebuilds the list, moving the work onto the UI thread
 * when the event arrives on another thread. Closing disposes the monitor, and choosing a new
 * folder runs the close and load handlers in that order to switch repositories. Each list item
 * keeps its Platform in Tag, which the selection and context-menu handlers read back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PlatformManagement.Core;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;

namespace PlatformManager
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        // 用于监视平台仓库
        private IPlatformRepositoryMonitor _monitor;
        // 更新次数，显示在状态栏
        private int _updateCount;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 显示已存在于仓库中所有的平台
            DisplayPlatforms();

            // 监视平台仓库，当可用的平台发生变化时做出相应的响应
            _monitor = PlatformManagement.Core.PlatformManager.GetRepositoryMonitor();
            // The handler goes on a fresh monitor each time this runs; when switching repositories
            // the previous monitor was already disposed and dropped by Window_Closing.
            _monitor.AvailablePlatformsChanged += new EventHandler(AvailablePlatformsChanged);

            // 显示平台仓库的目录
            _repositoryDirectoryTextBox.Text = PlatformManagement.Core.PlatformManager.RepositoryDirectory;
        }

        private void AvailablePlatformsChanged(object sender, EventArgs e)
        {
            // 更新次数加1
            ++_updateCount;
            // The counter is incremented on the event's thread, and the label shows whatever value
            // it holds when the UI-thread call runs.
            UpdateUpdateCount();

            // 显示已存在于仓库中所有的平台
            DisplayPlatforms();
        }

        private void UpdateUpdateCount()
        {
            // 此方法会被多个线程调用，需要确定在UI线程中调用此方法
            if (_updateCountStatusBarItem.Dispatcher.Thread != Thread.CurrentThread)
            {
                // Dispatcher.Invoke is synchronous, so the event thread waits until the UI thread
                // has set the label.
                _updateCountStatusBarItem.Dispatcher.Invoke(new Action(() =>
                {
                    SafeUpdateUpdateCount();
                }));
			}
			else
			{
	            SafeUpdateUpdateCount();
			}
		}

        /// <summary>
        /// 确保在UI线程中调用此方法
        /// </summary>
        private void SafeUpdateUpdateCount()
        {
            _updateCountStatusBarItem.Content = _updateCount.ToString();
        }

        private void DisplayPlatforms()
        {
            // 此方法会被多个线程调用，需要确定在UI线程中调用此方法
            if (!_platformsListBox.Dispatcher.CheckAccess())
            {
                _platformsListBox.Dispatcher.Invoke(new Action(()=>
                {
                    SafeDisplayPlatforms();
                }));
			}
			else
			{
                SafeDisplayPlatforms();
			}
		}

        /// <summary>
        /// 确保在UI线程中调用此方法
        /// </summary>
        private void SafeDisplayPlatforms()
        {
            // 清除默认的平台
            _defaultPlatformTextBox.Text = "";

			// 清除当前所有平台
			_platformsListBox.Items.Clear();
            _platformsListBox.DisplayMemberPath = "Name";

            // 创建上下文菜单
            // 上下文菜单会被所有被添加到List Box中的List Box元素，因此只需创建一个
            ContextMenu contextMenu = new ContextMenu();
            // 创建菜单项
            MenuItem removePlatformMenuItem = new MenuItem();
            removePlatformMenuItem.Header = "删除";

            // 创建事件处理器
            removePlatformMenuItem.Click += new RoutedEventHandler(RemovePlatformMenuItemClick);

            contextMenu.Items.Add(removePlatformMenuItem);

            // 添加进List Box
            foreach (var platform in PlatformManagement.Core.PlatformManager.GetPlatforms())
            {
                ListBoxItem listBoxItem = new ListBoxItem();
                // The single menu is shared by every item, so its click handler cannot hold a
                // reference to any one platform and has to find the item at click time.
                listBoxItem.ContextMenu = contextMenu;
                listBoxItem.Content = platform.Name;
                // Tag属性用列关联目标对象
                listBoxItem.Tag = platform;
                _platformsListBox.Items.Add(listBoxItem);

                // If several platforms are marked default, the last one wins; if none is, the box
                // stays empty from the clearing above.
                if (platform.IsDefault)
                {
                    _defaultPlatformTextBox.Text = platform.Name;
				}
			}
		}

        private void RemovePlatformMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                var contextMenu = menuItem.Parent as ContextMenu;
                // PlacementTarget is the element the shared menu was opened on, which identifies
                // the right-clicked ListBoxItem; any missing link in the chain leaves platform
                // null and nothing is shown.
                var listBoxItem = contextMenu != null ? contextMenu.PlacementTarget as ListBoxItem : null;
                var platform = listBoxItem != null ? listBoxItem.Tag as Platform : null;
                if (platform != null)
                {
                    MessageBox.Show(string.Format("即将删除平台 \"{0}\"", platform.Name));
				}
			}
		}

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 停止监视平台仓库
            if (_monitor != null)
            {
                _monitor.Dispose();
                // Setting null makes a repeated call a no-op until Window_Loaded creates a new
                // monitor.
                _monitor = null;
			}
		}

        private void BrowseButtonClick(object sender, RoutedEventArgs e)
        {
            // 选择另一个平台仓库
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // The dialog opens at the current repository directory.
                dialog.SelectedPath = PlatformManagement.Core.PlatformManager.RepositoryDirectory;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The new directory must be set before the reload, because Window_Loaded reads
                    // RepositoryDirectory for the list, the monitor and the text box.
                    PlatformManagement.Core.PlatformManager.RepositoryDirectory = dialog.SelectedPath;

                    // 停止监视当前的仓库，然后显示并监视新的仓库
                    Window_Closing(sender, new CancelEventArgs());
                    // The old monitor is disposed first, then the list, monitor and directory box
                    // are rebuilt for the new path. The Cancel flag of the fresh CancelEventArgs
                    // is never read, and _updateCount is not reset.
                    Window_Loaded(sender, e);
                }
            }
        }

        private void PlatformsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 显示平台属性
            var listBoxItem = _platformsListBox.SelectedItem as ListBoxItem;
            // platform is null when nothing is selected, and DisplayPlatformDetails then just
            // blanks the details.
            var platform = listBoxItem != null ? listBoxItem.Tag as Platform : null;
            DisplayPlatformDetails(platform);
		}

        private void DisplayPlatformDetails(Platform platform)
        {
            // Clearing first means a null platform leaves empty details rather than those of the
            // previously selected platform.
            _platformDirectoryTextBox.Text = "";
            _platformPropertiesListView.Items.Clear();

            if (platform != null)
            {
                _platformDirectoryTextBox.Text = platform.DirectoryPath;
                _platformPropertiesListView.Items.Add(string.Format("名称=\"{0}\"", platform.Name));
                _platformPropertiesListView.Items.Add(string.Format("版本={0}", platform.Version));
                _platformPropertiesListView.Items.Add(string.Format("修订版={0}", platform.Revision));
                _platformPropertiesListView.Items.Add(string.Format("平台目录={0}", platform.PlatformDirectory));
			}
		}
	}
}
