/*
 * Exercises PlatformManager against a fresh temp folder per test: each test writes platform
 * folders and a default file, then checks what GetPlatforms returns or what the repository monitor
 * raises. xUnit builds a new class instance for every test, so the constructor points the shared
 * static repository path at that instance's folder and Dispose removes it afterwards.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace PlatformManagement.Core.Tests
{
    /// <summary>
    /// RepositoryDirectory是静态的，所有测试放在同一个类中以免并行运行
    /// </summary>
    public class PlatformManagerTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder, so a test never sees another test's files or older
        /// leftovers.
        /// </summary>
        private readonly string _repositoryDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public PlatformManagerTests()
        {
            PlatformManager.RepositoryDirectory = _repositoryDirectory;
        }

        public void Dispose()
        {
            if (Directory.Exists(_repositoryDirectory))
            {
                Directory.Delete(_repositoryDirectory, true);
            }
        }

        private string AddPlatform(string folderName, string properties)
        {
            string directory = Path.Combine(_repositoryDirectory, folderName);
            Directory.CreateDirectory(directory);
            // A folder counts as a platform only when this file exists in it.
            File.WriteAllText(Path.Combine(directory, "platform.properties"), properties);
            return directory;
        }

        [Fact]
        public void GetPlatformsListsPlatformFoldersInOrderWithDetailsAndDefault()
        {
            string beta = AddPlatform("beta", "name=Beta\nversion=2.0\nrevision=7\n");
            // Key and value are trimmed to give "Alpha Platform"; the comment line has no '=' and
            // is skipped, and the vendor key is ignored.
            string alpha = AddPlatform("alpha", " name = Alpha Platform \n# comment\nvendor=x\nversion=1.5\nrevision=42\n");
            // This folder has no platform.properties and is left out, which is why only two
            // platforms come back.
            Directory.CreateDirectory(Path.Combine(_repositoryDirectory, "notes"));
            File.WriteAllText(Path.Combine(_repositoryDirectory, "default"), "beta\n");

            var platforms = PlatformManager.GetPlatforms();

            // Ordinal order puts alpha before beta, although beta was created first.
            Assert.Equal(2, platforms.Length);
            Assert.Equal("Alpha Platform", platforms[0].Name);
            Assert.Equal("1.5", platforms[0].Version);
            Assert.Equal("42", platforms[0].Revision);
            Assert.Equal(new DirectoryInfo(alpha).FullName, platforms[0].DirectoryPath);
            Assert.Equal(platforms[0].DirectoryPath, platforms[0].PlatformDirectory.FullName);
            Assert.False(platforms[0].IsDefault);
            Assert.Equal("Beta", platforms[1].Name);
            Assert.Equal(new DirectoryInfo(beta).FullName, platforms[1].DirectoryPath);
            Assert.True(platforms[1].IsDefault);

            // 没有default文件时没有默认平台
            File.Delete(Path.Combine(_repositoryDirectory, "default"));
            Assert.All(PlatformManager.GetPlatforms(), platform => Assert.False(platform.IsDefault));
        }

        [Fact]
        public void GetPlatformsCreatesMissingRepository()
        {
            Assert.Empty(PlatformManager.GetPlatforms());
            Assert.True(Directory.Exists(_repositoryDirectory));
        }

        [Fact]
        public void MonitorReportsAddedPlatformUntilDisposed()
        {
            var changed = new ManualResetEventSlim();
            object eventSender = null;
            var monitor = PlatformManager.GetRepositoryMonitor();
            monitor.AvailablePlatformsChanged += (sender, e) =>
            {
                eventSender = sender;
                changed.Set();
            };

            AddPlatform("gamma", "name=Gamma\n");

            // The event comes from a watcher thread, so the test waits on a signal with a timeout
            // instead of checking at once.
            Assert.True(changed.Wait(TimeSpan.FromSeconds(10)));
            // The sender is the monitor itself, not the underlying watcher.
            Assert.Same(monitor, eventSender);
            Assert.Equal("Gamma", Assert.Single(PlatformManager.GetPlatforms()).Name);

            // 释放后不再监视
            monitor.Dispose();
            // Lets events still in flight from the first write arrive before the signal is
            // cleared, so they cannot be mistaken for a report about delta.
            Thread.Sleep(500);
            changed.Reset();
            AddPlatform("delta", "name=Delta\n");
            Assert.False(changed.Wait(TimeSpan.FromSeconds(1)));
        }
    }
}
