using System.IO;

namespace Melmevan.FileIO
{
    public static class ConfigStoreFactory
    {
        /// <summary>
        /// Gets a ConfigStore from ini files.
        /// </summary>
        public static ConfigStore ParseFiles(params string[] configFiles)
        {
            var configStore = new ConfigStore();
            configStore.Read(configFiles);

            return configStore;
        }

        /// <summary>
        /// Gets a ConfigStore from a text.
        /// </summary>
        public static ConfigStore ParseText(string configString)
        {
            var configStore = new ConfigStore();

            // A null or empty string gives an empty store instead of a load error.
            if (!string.IsNullOrEmpty(configString))
                configStore.Read(new StringReader(configString));

            return configStore;
        }
    }
}
