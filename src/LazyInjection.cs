/*
 * instance resolves T from TheGame.ioc through singleInstance, while safeInstance returns the
 * field without resolving it.
 */
using Core;

public class LazyInjection<T> where T : class
{
    public T safeInstance {
        get{ return _instance; }
    }

    public T instance { 
        get{ return Common.Utils.singleInstance(ref _instance, () => TheGame.ioc.getClass<T>() ); }
    }
    
    private T _instance;
}
