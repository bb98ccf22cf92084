/*
 * Lists the platform folders of a settable repository path and hands out monitors for it, creating
 * the folder first when it is missing so neither call fails on an absent path.
 */
using System;
using System.IO;
using System.Linq;

namespace PlatformManagement.Core
{
    /// <summary>
    /// 管理平台仓库：仓库目录下的每个子目录是一个平台
    /// </summary>
    public static class PlatformManager
    {
        /// <summary>
        /// 平台仓库的目录，默认为程序目录下的Platforms目录
        /// </summary>
        public static string RepositoryDirectory { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Platforms");

        /// <summary>
        /// 返回仓库中所有的平台，按目录名排序；仓库目录不存在时先创建
        /// </summary>
        public static Platform[] GetPlatforms()
        {
            var repository = Directory.CreateDirectory(RepositoryDirectory);

            // 仓库中的default文件保存默认平台的目录名
            string defaultFile = Path.Combine(repository.FullName, "default");
            // With no default file the name is null, which no folder name equals, so no platform
            // is marked default; the match is case-sensitive.
            string defaultName = File.Exists(defaultFile) ? File.ReadAllText(defaultFile).Trim() : null;

            return repository.GetDirectories()
                .Where(directory => File.Exists(Path.Combine(directory.FullName, Platform.PropertiesFileName)))
                .OrderBy(directory => directory.Name, StringComparer.Ordinal)
                .Select(directory => new Platform(directory, directory.Name == defaultName))
                .ToArray();
        }

        /// <summary>
        /// 返回一个新的平台仓库监视器；仓库目录不存在时先创建
        /// </summary>
        public static IPlatformRepositoryMonitor GetRepositoryMonitor()
        {
            // The monitor takes the full path at this moment; changing RepositoryDirectory later
            // does not move an existing monitor.
            return new PlatformRepositoryMonitor(Directory.CreateDirectory(RepositoryDirectory).FullName);
        }
    }
}
