/*
 * Keeps the ConfigStoreReader passed to the constructor and exposes it read-only through Reader.
 */
using Melmevan.Redistributables.Exceptions;
using Gurock.SmartInspect;


namespace Melmevan.FileIO
{
    public class BaseConfigParser
    {

        public ConfigStoreReader Reader { get; private set; }

        public BaseConfigParser(ConfigStoreReader reader)
        {
            Reader = reader;
        }                
    }
}
