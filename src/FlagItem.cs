/*
 * Selectable flag tile. setFlagData assigns the sprite and id, activateItem toggles the selection
 * marker and the background colour, and a button click raises onSelectFlag with the current id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameGUI;

public class FlagItem : MonoBehaviour
{
	public FlagItem()
	{
	}
    public event Action<string> onSelectFlag;

	public Image flagImg
	{
		get
		{
            return this.flag;
        }
	}

	public bool isDeselected
	{
		get
		{
            return this.isFlagDeselected;
        }
	}

	public string flagId
	{
		get
		{
            return this.id;
        }
	}

	public void Awake()
	{
        this.button.onClick.AddListener(delegate ()
        {
            if (this.onSelectFlag != null)
            {
                // The id is read at click time, so the event carries whatever setFlagData stored
                // last, even if it was called after Awake.
                this.onSelectFlag(id);
            }
        });
    }

	public void setFlagData(string id, Sprite sprite)
	{
        this.flag.sprite = sprite;
        this.id = id;
    }

	public void activateItem(bool isActive)
	{
        this.selected.SetActive(isActive);
        this.back.color = isActive ? GUIConstant.CheckedElement : GUIConstant.UnCheckedFlag;
    }

    [SerializeField]
    private Image back;
    [SerializeField]
    private Image flag;
    [SerializeField]
    private GameObject selected;
    [SerializeField]
    private Button button;

    private string id;
    /// <summary>
    /// Serialized and exposed through isDeselected; nothing in this class changes it.
    /// </summary>
    [SerializeField]
    private bool isFlagDeselected = true;
}
