using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using Common;

namespace Core {
	/// <summary>
	/// Marks that attached property needs to be injected.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectionPropertyAttribute : Attribute {
		/// <summary>
		/// Initializes a new instance of the <see cref="InjectionPropertyAttribute"/> class.
		/// </summary>
		public InjectionPropertyAttribute() {
		}
	}
	
	
	/// <summary>
	/// Simplified Inversion of Control container.
	/// </summary>
	public class IoC : IEnumerable, IIoC{
		
		#region Attributes
		private const string LogTag = "IoC";

		/// <summary>
		/// Storage of class factories by their types.
		/// </summary>
		protected readonly Dictionary<Type, object> 
			_factories = new Dictionary<Type, object>();
		
		/// <summary>
		/// Storage of instatiated class instances by their types.
		/// </summary>
		protected readonly Dictionary<Type, object> _instances = 
			new Dictionary<Type, object>();
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Adds custom factory producing object of the interface class
		/// </summary>
		/// <param name="factory">Factory.</param>
		/// <typeparam name="T">The type of interface</typeparam>
		public void register<T>(IClassFactory<T> factory)
			where T:class{
			// Dictionary.Add throws ArgumentException if this type already has a factory, so each
			// type can be registered only once.
			_factories.Add( typeof( T ), factory );
		}
		
		/// <summary>
		/// The SmartFactory reflects on Class now, so a Class with more than one public constructor
		/// throws at registration.
		/// </summary>
		public void register<Interface, Class>() where Interface : class where Class : Interface {
			register<Interface>(new SmartFactory<Interface, Class>(this));
		}
		
		public void Add<T>( IClassFactory<T> factory ) where T:class {
			register<T>( factory );	
		}
		
		public void Add<T>( ISmartFactory<T> factory ) where T:class {
			register<T>( factory );	
		}
		
		/// <summary>
		/// Gets object of the requested class as the Instance.
		/// If there is no instance in the storage, it will be created and put there (like the Singleton pattern).
		/// But instances are stored not statically and don't check for the multiple instance creation func ion calls.
		/// </summary>
		/// <returns>The class.</returns>
		/// <typeparam name="T">The class type</typeparam>
		public T getClass<T>(bool silent = false)
			where T : class {
			return getClass(typeof(T), silent) as T;
		}
		
		/// <summary>
		/// Gets object of the requested class as class with its type defined dynamically
		/// </summary>
		/// <returns>The class of the requested class.</returns>
		/// <param name="type">Type.</param>
		public virtual object getClass( Type type, bool silent = false) {
			// The container resolves itself, which lets classes take IIoC as a constructor
			// dependency.
			if (type == typeof(IIoC)) {
				return this;
			}
			if ( _instances.ContainsKey( type ) ) {
				return _instances[type];
			}
			
			// A null result for an unresolved type is cached as well. Later calls return null
			// without logging, even if a factory is registered afterwards.
			object result = createClass(type, silent);
			
			lock(_instances) {
				_instances.Add( type, result );
			}
			
			return result;
		}
		
		public void forAll<Interface>(Action<Interface> action) where Interface:class {
			Type t = typeof(Interface);
			
			// Keys are copied first so the action may add or remove instances. The match uses the
			// registered key type, not the runtime type of the instance.
			List<Type> keys = new List<Type>(_instances.Keys);
			int size = keys.Count;
			for(int i=0; i<size; i++) {
				Type type = keys[i];
				if (t.IsAssignableFrom(type)) {
					action( _instances[type] as Interface);
				}
			}
			
		}
		
		public void remove<Interface>() where Interface:class {
			Type type = typeof(Interface);
			if (_instances.ContainsKey( type )) {
				object instance = _instances[type];
				// Server models get Dispose before they are dropped. Other instances are just
				// released, and the next getClass builds a new one.
				if (typeof(Game.IServerModel).IsAssignableFrom(type)) {
					((Game.IServerModel)instance).Dispose();
				}
				lock(_instances) {
					_instances.Remove(type);
				}
			}
		}
		
		/// <summary>
		/// Creates an object of the requested class.
		/// But this return new object every time ignoring if the field "instantiate" is true or false.
		/// </summary>
		/// <returns>The class.</returns>
		/// <typeparam name="T">The class type</typeparam>
		public T createClass<T>()
			where T : class {
			return createClass(typeof(T), false) as T;
		}

		public object create( Type type ) { return createClass( type ); }
		
		/// <summary>
		/// Like the createClass<T>() but with dynamically set class type
		/// </summary>
		/// <returns>The class.</returns>
		/// <param name="type">Type.</param>
		public object createClass( Type type, bool silent = false ) {
			if ( !_factories.ContainsKey( type ) ) {
				// Logs only if an ILog factory exists. This also keeps a missing ILog from trying
				// to log about itself.
				if (!silent && _factories.ContainsKey(typeof(ILog)))
				{
					ILog log = getClass<ILog>(false);
					log.LogError(LogTag, "Unresolved dependency: " + type.FullName, false);
				}
				return null;
			}
			
			IClassFactory factory = _factories[type] as IClassFactory;
			
			return factory.create();
		}
		
		public System.Collections.IEnumerator GetEnumerator() {
			return _factories.GetEnumerator();
		}
		#endregion
	}
	
	//--------------------------
	//
	//--------------------------
	
	/// <summary>
	/// Default type factory for creating new object or the desired type.
	/// </summary>
	public class DefaultFactory<Interface, T> : IClassFactory<Interface> 
		where Interface : class 
		where T : Interface, new() {
		
		public object create() {
			return new T();
		}
	}
	
	/// <summary>
	/// Smart type factory - instantiates the desired class injectin all it's dependencies using its single public constructor.
	/// It also support the same-named Property injection for all properties marked with [InjectionProperty] attributes.
	/// </summary>
	/// <typeparam name="Interface">The 1st type parameter.</typeparam>
	/// <typeparam name="T">The 2nd type parameter.</typeparam>
	public class SmartFactory<Interface, T> : ISmartFactory<Interface> 
		where Interface : class 
			where T : Interface {
	
		private IIoC _ioc;
		private List<Type> _injections;
		private ConstructorInfo _constructor;
		private List<PropertyInfo> _properties;
			
		/// <summary>
		/// Initializes a new instance of the <see cref="SmartFactory`2"/> class.
		/// </summary>
		/// <param name="ioc">Container.</param>
		public SmartFactory( IIoC ioc ) {
			_ioc = ioc;
				
			Type t = typeof(T);
			
			var constructors = t.GetConstructors();
			if( constructors.Length == 1 ) {
				_constructor = constructors[0];
			} else {
				// A class with no public constructor, or with several, is rejected here, when the
				// factory is built, not when an instance is created.
				throw new System.Exception( "SmartFactory could only instantinate the class with a single constructor!" );
			}
			
			var pars = _constructor.GetParameters();
			_injections = new List<Type>();
			foreach( var p in pars ) {
				_injections.Add( p.ParameterType );
			}
			
			// Static properties are included, so marking one [InjectionProperty] sets it for every
			// instance.
			var allProperties = t.GetProperties( BindingFlags.Public|BindingFlags.Instance|BindingFlags.Static);
			var result = new List<PropertyInfo>();
			foreach( var property in allProperties ) {
				if( ReflectionUtility.containsAttribute<InjectionPropertyAttribute>(property) ) {
					result.Add( property );
				}
			}
			_properties = result;
		}
			
		/// <summary>
		/// Create object of requested class
		/// </summary>
		/// <returns>Returns object of requested type.</returns>
		public object create() {
			object[] constructorParams = new object[_injections.Count];
			for( int i=0; i < constructorParams.Length; i++ ) {
				// Dependencies come from getClass, so they are the container's shared instances.
				// An unresolved one is passed as null.
				constructorParams[i] = _ioc.getClass( _injections[i] );
			}
				
			object instance = _constructor.Invoke( constructorParams );
				
			// Properties are set after the constructor returns, so the constructor cannot use
			// injected properties yet.
			for( int k=0; k < _properties.Count; k++ ) {
				var property = _properties[k];
				object propertyParam = _ioc.getClass( property.PropertyType );
					
				property.SetValue( instance, propertyParam, null );
			}
			
			return instance;
		}
	}
		
	/// <summary>
	/// Conventional IoC helper
	/// </summary>
	public static class IoCHelper {
	
		/// <summary>
		/// Instantiate object of requested class with all its dependencies automatically injected.
		/// </summary>
		/// <returns>The object instantiated.</returns>
		/// <typeparam name="T">The requested type</typeparam>
		public static T instantiate<T>() where T : class {
			return instantiate<T>( TheGame.ioc );
		}
			
		/// <summary>
		/// Instantiate object of requested class with all its dependencies automatically injected.
		/// </summary>
		/// <returns>The object instantiated.</returns>
		/// <typeparam name="T">The requested type</typeparam>
		public static T instantiate<T>( IoC ioc ) where T : class {
			// A new factory, and so new reflection, on every call. The result is not stored in the
			// container.
			SmartFactory<object,T> factory = new SmartFactory<object, T>( ioc );
			return factory.create() as T;
		}
	}
}
