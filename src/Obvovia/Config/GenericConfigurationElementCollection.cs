/*
 * A configuration collection for any element type T, which takes its add-element name and key
 * property from the ClassConfigAttribute on T.
 */
using System.Configuration;
using System.Reflection;
using Obvovia.Attribute;

namespace Obvovia.Config
{
    public class GenericConfigurationElementCollection<T> : ConfigurationElementCollection
        where T : ConfigurationElement, new()
    {
        #region private value
        private readonly PropertyInfo _keyProperty = null;
        #endregion

        #region construct
        public GenericConfigurationElementCollection()
        {
            ClassConfigAttribute config = typeof(T).GetCustomAttribute<ClassConfigAttribute>();
            // The key property is resolved once per collection and reused for every element.
            _keyProperty = typeof(T).GetProperty(config.KeyPropertyName);
            AddElementName = config.AddElementName;
        }
        #endregion

        #region protected method
        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is read by reflection, so two elements with equal values in that property
            // share one key.
            return _keyProperty.GetValue(element, null);
        }
        #endregion
    }
}
