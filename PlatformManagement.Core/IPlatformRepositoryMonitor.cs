using System;

namespace PlatformManagement.Core
{
    /// <summary>
    /// 平台仓库的监视器，释放时停止监视
    /// </summary>
    public interface IPlatformRepositoryMonitor : IDisposable
    {
        /// <summary>
        /// 可用的平台发生变化时引发，在工作线程中调用
        /// </summary>
        event EventHandler AvailablePlatformsChanged;
    }
}
