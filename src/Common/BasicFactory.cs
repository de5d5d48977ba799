using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Names a class for a BasicFactory; the factory registers the class under this name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class BasicFactoryProduct : Attribute
    {
        public string name { get; private set; }

        public BasicFactoryProduct(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// Makes objects of T by registered names.
    /// </summary>
    public class BasicFactory<T> where T : class
    {
        protected readonly Dictionary<string, Type> _registeredTypes = new Dictionary<string, Type>();

        public void registerType(string name, Type type)
        {
            _registeredTypes[name] = type;
        }

        /// <summary>
        /// Registers every class of the assembly of typeInAssembly that carries the attribute,
        /// under the attribute's name.
        /// </summary>
        public void registerTypesByAttribute<TAttribute>(Type typeInAssembly) where TAttribute : BasicFactoryProduct
        {
            foreach (var type in typeInAssembly.Assembly.GetTypes())
                foreach (TAttribute attribute in type.GetCustomAttributes(typeof(TAttribute), false))
                    registerType(attribute.name, type);
        }

        /// <summary>
        /// Null for an unknown name.
        /// </summary>
        public virtual T create(string name)
        {
            Type type;
            return name != null && _registeredTypes.TryGetValue(name, out type) ? Activator.CreateInstance(type) as T : null;
        }
    }
}
