/*
 * Loads UI prefabs through the resource manager, clones them and attaches them under a parent
 * transform. The generic panel, dialog and widget loaders pass through loadUI, which picks a
 * default parent and takes the prefab name from the component class's name. loadUI then calls load
 * by UI type, which maps the type to its folder and hides non-widgets, and that calls load by
 * path, which fetches and instantiates. A missing resource is logged, and null is returned all the
 * way up.
 */
using GameGUI.UniversalText;
using Platform;
using UnityEngine;
using Platform.Storage;

namespace GameGUI
{
	public class GUILoader : IGUILoader
	{
		private const string LogTag = "GUILoader";

		public const string guiPanelsPath = "GUI/Panels";
		public const string guiDialogsPath = "GUI/Dialogs";
		public const string guiWidgetsPath = "GUI/Widgets";

		private readonly ILog _log;

		private readonly IPlatformStuff _platform;

		private readonly IResourceManager _resourceManager;

		public GUILoader(ILog log, IPlatformStuff platform, IResourceManager resourceManager)
		{
			_log = log;
			_platform = platform;
			_resourceManager = resourceManager;
		}

		public T loadPanel<T>(Transform parent = null) where T : class
		{
			return loadUI<T>(parent, UIType.Panel);
		}

		public T loadDialog<T>(Transform parent = null) where T : class
		{
			return loadUI<T>(parent, UIType.Dialog);
		}

		public T loadWidget<T>(Transform parent = null, bool ignoreParent = false) where T : class
		{
			return loadUI<T>(parent, UIType.Widget, ignoreParent);
		}

		private T loadUI<T>(Transform parent, UIType type, bool ignoreParent = false) where T : class
		{
			// With no parent given, the clone goes under the global canvas if one exists; a widget
			// with ignoreParent set stays unparented.
			if(!parent && GUICanvasGlobalContainer.globalCanvas && !ignoreParent)
			{
				parent = GUICanvasGlobalContainer.globalCanvas.transform;
			}
			// The prefab file must carry exactly the requested component class's name.
			string widgetName = typeof(T).Name;
			GameObject go = load(widgetName, type, parent);
			if (go == null)
			{
				return null;
			}
			// Null if the prefab lacks a T component, though the clone has already been created.
			return go.GetComponent<T>();
		}

		public GameObject load(string uiName, UIType type, Transform parent)
		{
			GameObject returnResult = load(uiName, pathForType(type), parent);
			// Panels and dialogs start hidden, so the caller decides when to show them; widgets
			// stay active.
			if(returnResult != null && type != UIType.Widget)
			{
				returnResult.SetActive(false);
			}
			return returnResult;
		}


		public GameObject load(string uiName, string path, Transform parent)
		{
			path = FileUtility.appendToPath(path, uiName);
			var resource = _resourceManager.getResource<GameObject>(path);
			if (!resource)
			{
				_log.LogErrorFormat(LogTag, "resource at path '{0}' is missing!", path);
				return null;
			}

			var go = Object.Instantiate(resource);
			// Passing false keeps the prefab's local layout relative to the new parent instead of
			// preserving world position.
			go.transform.SetParent(parent, false);
			// Drops the "(Clone)" suffix that Instantiate appends.
			go.name = uiName;
			return go;
		}

		/// <summary>
		/// Any other enum value yields a null folder.
		/// </summary>
		private string pathForType(UIType type)
		{
			string path = null;
			switch (type)
			{
			case UIType.Dialog:
				path = guiDialogsPath;
				break;
			case UIType.Panel:
				path = guiPanelsPath;
				break;
			case UIType.Widget:
				path = guiWidgetsPath;
				break;
			}
			return path;
		}
	}
}
