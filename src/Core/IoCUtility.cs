/*
 * Builds a T through its only public constructor. Each parameter is first looked up in the
 * container without logging. Any parameter the container leaves null is filled from
 * otherDependencies, taken in the order given. A type with zero or several constructors, or a
 * supplied argument of the wrong type, logs an error and returns null.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Core;

namespace Core {
    public static class IoCUtility {

        public static T instantiateWithDependencies<T>(this IIoC ioc, params object[] otherDependencies) 
            where T : class 
                {
    
            Type t = typeof(T);
            
            var constructors = t.GetConstructors();
            if( constructors.Length == 1 ) {
            } else {
				ioc.getClass<ILog>().LogErrorFormat("IoCUtility", "'{0}' has more than one constructor", t.Name);
                return null;
            }
            System.Reflection.ConstructorInfo constructor = constructors[0];
            
            System.Reflection.ParameterInfo[] pars = constructor.GetParameters();
            Queue<object> otherDependencyQueue = new Queue<object>(otherDependencies);

            List<object> constructorParams = new List<object>();
            foreach( var p in pars ) {
				Type pType = p.ParameterType;

				object pValue = ioc.getClass(pType, true);

				// For example, with a constructor (ILog log, string name) and the argument "x",
				// ILog comes from the container and "x" fills name. Leftover extras are ignored,
				// and once the queue is empty any unresolved parameter is passed as null.
				if (pValue == null && otherDependencyQueue.Count > 0)
				{
					var dependency = otherDependencyQueue.Dequeue();
					if (!pType.IsInstanceOfType(dependency))
					{
						ioc.getClass<ILog>().LogErrorFormat("IoCUtility", "'{0}' not IsInstanceOfType", pType.Name);
						return null;
					}
					pValue = dependency;
				}
				constructorParams.Add(pValue);
            }

			return constructor.Invoke( constructorParams.ToArray() ) as T;
		}
    }
}
