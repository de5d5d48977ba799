using System;

namespace Platform
{
    //Do not use this class for RefCountedObjects!!!
    public class WeakReference<T> where T : class
    {
        private WeakReference _instance;

        public WeakReference()
        {
        }

        public WeakReference(T value)
        {
            instance = value;
        }

        public T instance
        {
            get
            {
                if (_instance == null || !_instance.IsAlive)
                {
                    return null;
                }

                T result = _instance.Target as T;

                //This check is for unity objects only, because they could be destroyed
                //but IsAlive can return true
                UnityEngine.Object unityObject = result as UnityEngine.Object;
                // A destroyed Unity object compares equal to null through the overloaded ==, while
                // ReferenceEquals still sees a live reference.
                if (!ReferenceEquals(unityObject, null) && unityObject == null)
                {
                    return null;
                }

                return result;
            }
            set
            {
                // Always wraps the value in a new weak reference, even when the value is null. In
                // that case instance reads as null and available is false.
                _instance = new WeakReference(value);
            }
        }

        public bool available
        {
            get
            {
                return instance != null;
            }
        }
    }
}
