/*
 * Reflection helpers that scan an assembly for matching classes or static methods. With no
 * assembly given, the one holding ReflectionUtility is used. instantinateAll and forAllTypes apply
 * the same filter, non-abstract classes assignable to T, and create each match with its
 * parameterless constructor. The first collects the instances; the second passes each one to a
 * callback as it is made. There are also attribute lookups on members and helpers for generic list
 * types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Common
{
	public static class ReflectionUtility
	{
		public static Type[] getAllTypes(Assembly assembly = null)
		{
			Assembly assm = assembly ?? typeof(ReflectionUtility).Assembly;
			// Assembly.GetTypes throws ReflectionTypeLoadException when any type in the assembly
			// fails to load.
			return assm.GetTypes();
		}

		public static List<T> instantinateAll<T>(Assembly assembly = null) where T : class
		{
			List<T> items = new List<T>();
			var interfaceType = typeof(T);
		    Type[] allTypes = getAllTypes(assembly);
		    foreach (Type type in allTypes)
			{
				// Only non-abstract classes implementing or deriving from T pass.
				if (!type.IsClass || type.IsAbstract || interfaceType.IsAssignableFrom(type) == false)
				{
					continue;
				}

				// Activator.CreateInstance needs a parameterless constructor and throws without
				// one. Instances come in the order GetTypes returns.
				T var = Activator.CreateInstance(type) as T;
				items.Add(var);
			}

			return items;
		}

		public static void forAllTypes<T>(Action<T> callback, Assembly assembly = null) where T : class
		{
			var interfaceType = typeof(T);
		    Type[] allTypes = getAllTypes(assembly);
		    foreach (Type type in allTypes)
			{
				if (!type.IsClass || type.IsAbstract || interfaceType.IsAssignableFrom(type) == false)
				{
					continue;
				}

				T var = Activator.CreateInstance(type) as T;
				callback(var);
			}
		}

		/// <summary>
		/// Inherited attributes are included in the search because of the true argument. Only the
		/// first attribute whose exact runtime type is T is returned; otherwise the result is null.
		/// </summary>
		public static Attribute getAttribute<T>(this MemberInfo member)
		{
			var attrs = member.GetCustomAttributes(true);
			foreach (var attr in attrs)
			{
				//beware that this will not detect attributes that inherit from t
				if (attr.GetType() == typeof(T))
				{
					return (attr as Attribute);
				}
			}
			return null;
		}

		public static bool containsAttribute<T>(this MemberInfo member)
		{
			return getAttribute<T>(member) != null;
		}

		/// <summary>
		/// Both conditions must hold: List&lt;int&gt; passes, but int[] fails because arrays are
		/// not generic types.
		/// </summary>
		public static bool isGenericList(this Type type)
		{
			return typeof(System.Collections.IList).IsAssignableFrom(type) && type.IsGenericType;
		}

		/// <summary>
		/// Only the first generic argument is returned, so Dictionary&lt;K,V&gt; yields K. A
		/// non-generic type yields null.
		/// </summary>
		public static Type listUnderlyingType(this Type listType)
		{
			var args = listType.GetGenericArguments();
			if (args.Length == 0)
			{
				return null;
			}
			return args[0];
		}

		/// <summary>
		/// Each matching static method, public or not, is invoked with no arguments and no target,
		/// so it must take no parameters. The exact-type match in getAttribute means attributes
		/// derived from T do not count.
		/// </summary>
		public static void executeAllStaticWithAttribute<T>(Assembly assembly = null) where T : Attribute
		{
		    Type[] allTypes = getAllTypes(assembly);
		    foreach (Type type in allTypes)
			{
				MethodInfo[] methods = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				foreach (MethodInfo method in methods)
				{
					if (method.getAttribute<T>() != null)
					{
						method.Invoke(null, null);
					}
				}
			}
		}
	}
}
