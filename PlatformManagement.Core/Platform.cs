/*
 * Represents one platform folder and reads its name, version and revision from the properties file
 * in the constructor, so each instance holds a snapshot taken at that moment.
 */
using System.IO;

namespace PlatformManagement.Core
{
    /// <summary>
    /// 平台仓库中的一个平台，即含有platform.properties文件的子目录
    /// </summary>
    public class Platform
    {
        internal const string PropertiesFileName = "platform.properties";

        internal Platform(DirectoryInfo platformDirectory, bool isDefault)
        {
            PlatformDirectory = platformDirectory;
            IsDefault = isDefault;

            // 读取key=value格式的属性，忽略其他行
            foreach (var line in File.ReadAllLines(Path.Combine(platformDirectory.FullName, PropertiesFileName)))
            {
                // Splitting at the first '=' lets a value itself contain '='; a key repeated later
                // overwrites the earlier value, and a key that never appears leaves its property
                // null.
                int index = line.IndexOf('=');
                if (index < 0)
                {
                    continue;
                }

                string value = line.Substring(index + 1).Trim();
                // Keys match case-sensitively after trimming; a line starting with '=' gives an
                // empty key and is ignored.
                switch (line.Substring(0, index).Trim())
                {
                    case "name":
                        Name = value;
                        break;
                    case "version":
                        Version = value;
                        break;
                    case "revision":
                        Revision = value;
                        break;
                }
            }
        }

        public string Name { get; private set; }

        public string Version { get; private set; }

        public string Revision { get; private set; }

        public bool IsDefault { get; private set; }

        public DirectoryInfo PlatformDirectory { get; private set; }

        public string DirectoryPath
        {
            get { return PlatformDirectory.FullName; }
        }
    }
}
