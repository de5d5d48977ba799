/*
 * Dependency container contract: map an interface to a class or a factory, resolve by generic type
 * or Type object with an optional silent flag, apply an action through forAll, and remove a
 * registration.
 */
using System;

namespace Core
{
    public interface IIoC
    {
        void register<Interface, Class>() where Interface : class where Class : Interface;

        void register<T>(IClassFactory<T> factory) where T : class;

        T getClass<T>(bool silent = false) where T : class;
        object getClass(Type type, bool silent = false);

        void forAll<Interface>(Action<Interface> action) where Interface : class;

        void remove<Interface>() where Interface : class;
    }
}
