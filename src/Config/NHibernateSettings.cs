/*
 * Maps an application config section onto typed properties: two required flags that choose how
 * sessions are handed out, and a required collection of named NHibernate entries. Each entry has a
 * setup file path and its own collection of mapping assemblies. Every property reads and writes
 * the base class indexer by attribute name, so each string key must match its
 * ConfigurationProperty name exactly.
 */
using System.Configuration;
using Obvovia.Config;
using Obvovia.Attribute;

namespace Obvovia.Orm.EntityBroker.Config
{
    public class NHibernateSettings : ConfigurationSection
    {
        /// <summary>
        /// When true, NHibernateSession caches one session per request in HttpContext.Items, as
        /// long as a request context exists.
        /// </summary>
        [ConfigurationProperty("httpModuleEnable", IsRequired = true)]
        public bool HttpModuleEnable
        {
            get { return (bool)this["httpModuleEnable"]; }
            set { this["httpModuleEnable"] = value; }
        }

        /// <summary>
        /// Only used when request caching does not apply: true shares one lazily built session,
        /// false opens a new session on each request for it.
        /// </summary>
        [ConfigurationProperty("useSingletonSession", IsRequired = true)]
        public bool UseSingletonSession
        {
            get { return (bool)this["useSingletonSession"]; }
            set { this["useSingletonSession"] = value; }
        }

        [ConfigurationProperty("nhibernates", IsRequired = true)]
        public GenericConfigurationElementCollection<NHibernateData> NHibernates
        {
            get { return (GenericConfigurationElementCollection<NHibernateData>)this["nhibernates"]; }
            set { this["nhibernates"] = value; }
        }
    }

    [ClassConfig(KeyPropertyName = "Name", AddElementName = "nhibernate")]
    public class NHibernateData : ConfigurationElement
    {
        /// <summary>
        /// Appended to "NHibernateSession_" to form the per-request Items key, so two entries with
        /// the same name would share one slot.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        /// <summary>
        /// Passed to Configuration.Configure; a missing or broken file leaves the entry without a
        /// session factory.
        /// </summary>
        [ConfigurationProperty("setupFile", IsRequired = true)]
        public string SetupFile
        {
            get { return (string)this["setupFile"]; }
            set { this["setupFile"] = value; }
        }

        /// <summary>
        /// An empty collection makes NHibernateSession skip building the factory and log an error.
        /// </summary>
        [ConfigurationProperty("mappings", IsRequired = true)]
        public GenericConfigurationElementCollection<MappingData> Mappings
        {
            get { return (GenericConfigurationElementCollection<MappingData>)this["mappings"]; }
            set { this["mappings"] = value; }
        }
    }

    [ClassConfig(KeyPropertyName = "Assembly", AddElementName = "mapping")]
    public class MappingData : ConfigurationElement
    {
        /// <summary>
        /// Each value is handed to Configuration.AddAssembly before the factory is built.
        /// </summary>
        [ConfigurationProperty("assembly", IsRequired = true)]
        public string Assembly
        {
            get { return (string)this["assembly"]; }
            set { this["assembly"] = value; }
        }
    }
}
