/*
 * Loads the permanent scene additively and parents an instance of the Global_Gameobjects prefab
 * under that scene's object. refreshGlobalGameobjects can later destroy the instance and rebuild
 * it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Platform
{
	public static class PermanentGameObjects
	{
		private const string GlobalGO = "Global_Gameobjects";
		public const string PermanentGO = "PermanentGameObjects";

		[InitOnFirstStartHomeThread]
		public static void init()
		{
            SceneManager.LoadScene(PermanentGO, LoadSceneMode.Additive);
		}

		public static void createGlobalGameobjects()
		{
			var permanentGO = GameObject.Find(PermanentGO);
			var globalGO = Object.Instantiate(Resources.Load<GameObject>(GlobalGO));
			// Instantiate names the copy with a "(Clone)" suffix; renaming it lets
			// refreshGlobalGameobjects find it by name.
			globalGO.name = GlobalGO;
			globalGO.transform.SetParent(permanentGO.transform);
		}

		public static void refreshGlobalGameobjects()
		{
			var globalGO = GameObject.Find(GlobalGO); 
			if (globalGO == null)
			{
				return;
			}

			// Destroyed immediately so the old object is gone before a new one with the same name
			// is created.
			Object.DestroyImmediate(globalGO);
			createGlobalGameobjects();
		}
	}
}
