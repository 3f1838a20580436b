/*
 * Loads the nhibernateSettings configuration section once, when the profile is built, and creates
 * a map from each mapping assembly name to the name of the configuration entry that lists it. The
 * properties pass settings straight through. GetNameFromAssembly is how a broker finds which
 * database entry serves an entity's assembly.
 */
using System.Collections.Generic;
using Obvovia.Config;

namespace Obvovia.Orm.EntityBroker.Config
{
    internal class NHibernateProfile
    {
        #region static value
        private readonly string NHIBERNATE_SECTION_NAME = "nhibernateSettings";
        #endregion

        #region private value
        private NHibernateSettings _settings = null;
        private Dictionary<string, string> _assemblyDict = null;
        #endregion

        #region construct
        public NHibernateProfile()
        {
            _settings = ConfigHelper<NHibernateSettings>.GetSection(NHIBERNATE_SECTION_NAME);

            _assemblyDict = new Dictionary<string, string>();
            foreach (NHibernateData itemData in _settings.NHibernates)
            {
                foreach (MappingData subItemData in itemData.Mappings)
                {
                    // Add throws if one assembly is listed under two entries, so each assembly
                    // must belong to exactly one entry, and construction fails otherwise.
                    _assemblyDict.Add(subItemData.Assembly, itemData.Name);
                }
            }
        }
        #endregion

        #region public method
        public bool HttpModuleEnable
        {
            get { return _settings.HttpModuleEnable; }
        }

        public bool UseSingletonSession
        {
            get { return _settings.UseSingletonSession; }
        }

        public GenericConfigurationElementCollection<NHibernateData> NHibernates
        {
            get { return _settings.NHibernates; }
        }

        public string GetNameFromAssembly(string assembly)
        {
            // The indexer throws KeyNotFoundException when no entry lists the assembly.
            return _assemblyDict[assembly];
        }
        #endregion
    }
}
