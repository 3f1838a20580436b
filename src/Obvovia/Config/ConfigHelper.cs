/*
 * Reads a named section from the application configuration and casts it to T.
 */
using System.Configuration;

namespace Obvovia.Config
{
    public static class ConfigHelper<T> where T : ConfigurationSection
    {
        public static T GetSection(string name)
        {
            return (T)ConfigurationManager.GetSection(name);
        }
    }
}
