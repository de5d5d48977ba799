/*
 * Holds the shared IoC container, building it on first read by running registerServices on each
 * IServiceInitializer found through reflection.
 */
using Core;
using Common;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TheGame {
	private static IoC _ioc;
	
	public static IoC ioc{
		get{
			if( _ioc == null ) {
				_ioc = produceIoC();
			}
			return _ioc;
		}
		set{
			_ioc = value;
		}
	}

	public static IoC produceIoC()
	{

		IoC ioc = new IoC();

		ReflectionUtility.forAllTypes<IServiceInitializer>((x) => { x.registerServices(ioc); }, null);
		return ioc;
	}
}
