/*
 * Turns every file-system event anywhere under the repository into one AvailablePlatformsChanged
 * event with empty arguments and the monitor as sender, so a single save can raise several events
 * and subscribers have to re-read the platform list themselves.
 */
using System;
using System.IO;

namespace PlatformManagement.Core
{
    /// <summary>
    /// 用FileSystemWatcher监视平台仓库及其子目录
    /// </summary>
    internal class PlatformRepositoryMonitor : IPlatformRepositoryMonitor
    {
        private readonly FileSystemWatcher _watcher;

        public PlatformRepositoryMonitor(string repositoryDirectory)
        {
            _watcher = new FileSystemWatcher(repositoryDirectory);
            _watcher.IncludeSubdirectories = true;
            // 仓库中的文件或目录被创建、删除、修改或重命名时，可用的平台都可能发生变化
            _watcher.Created += RepositoryChanged;
            _watcher.Deleted += RepositoryChanged;
            _watcher.Changed += RepositoryChanged;
            // Rename events carry RenamedEventArgs, which derives from FileSystemEventArgs, so one
            // handler serves all four events.
            _watcher.Renamed += RepositoryChanged;
            _watcher.EnableRaisingEvents = true;
        }

        public event EventHandler AvailablePlatformsChanged;

        private void RepositoryChanged(object sender, FileSystemEventArgs e)
        {
            AvailablePlatformsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // 停止监视平台仓库
            _watcher.Dispose();
        }
    }
}
