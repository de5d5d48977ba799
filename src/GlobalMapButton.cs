/*
 * Switches the back button's label and icon between a global form and a region form, based on the
 * screen stack. It recomputes after each screen opens. If the button is inactive at that moment,
 * it marks itself dirty and recomputes when next enabled.
 */
using GameGUI;
using UnityEngine;
using UnityEngine.UI;

public class GlobalMapButton : MonoBehaviour
{
	[SerializeField] GUILocalized localization;
	[SerializeField] Text backButtonText;
	[SerializeField] Image icon;

	bool isDirty;

	readonly LazyInjection<IGUIManager> _guiManager = new LazyInjection<IGUIManager>();

	void Start()
	{
		_guiManager.instance.onAfterScreenOpened += onAfterScreenOpened;
		changeButton();
	}

	void OnEnable()
	{
		if(isDirty)
		{
			changeButton();
		}
	}

	void onAfterScreenOpened()
	{
		if(this.gameObject.activeInHierarchy)
		{
			changeButton();
		}
		else
		{
			isDirty = true;
		}
	}

	void changeButton()
	{
		var isGlobal = true;
		// The region form applies only when the current screen is a ShipBattle and the screen just
		// below it on the stack is a mission. Every other case stays global.
		if(_guiManager.instance.currentScreen != null && _guiManager.instance.currentScreen is ShipBattle)
		{
			var list = _guiManager.instance.screenNamesStack;
			if(list.Count > 1 && ScreenNames.isMission(list[list.Count - 2]))
			{
				isGlobal = false;
			}
		}

		localization.translate(isGlobal ? "global" : "region", backButtonText);
		icon.gameObject.SetActive(isGlobal);
		isDirty = false;
	}

	void OnDestroy()
	{
		// The handler is removed only while the GUI manager still resolves, which keeps teardown
		// from touching a missing manager.
		if(_guiManager.instance != null)
		{
			_guiManager.instance.onAfterScreenOpened -= onAfterScreenOpened;
		}
	}
}
