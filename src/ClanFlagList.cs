/*
 * Builds a selectable list of clan flags from a template item and tracks a single selection.
 * updateFlagList clones the template once per flag id and hides the template, wiring each clone
 * back to selectFlag. selectFlag moves the highlight to the chosen item and raises onFlagSelected.
 */
using System;
using System.Collections.Generic;
using GameGUI;
using GameGUI.Widgets;
using UnityEngine;

public class ClanFlagList : MonoBehaviour
{
    #region FIELDS
    
    private const string FlagAnimatorSelected = "selected";
    
    [SerializeField] private FlagItem flag;
    
    public event Action<string>    onFlagSelected;
    
    private FlagItem _currentSelectedFlag;

    private LazyInjection<IClanHelper>    _clanHelper = new LazyInjection<IClanHelper>();
    
    /// <summary>
    /// Keyed by flag id, so Add throws on a repeated id, including an id passed in an earlier
    /// updateFlagList call.
    /// </summary>
    private Dictionary<string, FlagItem> _flags = new Dictionary<string, FlagItem>();

    #endregion

    #region PROPERTIES
    
    public string selectedFlag
    {
        get { return _currentSelectedFlag == null ? string.Empty : _currentSelectedFlag.flagId; }
    }

    #endregion

    #region METHODS

    private void OnEnable()
    {
        
    }

    public void updateFlagList(List<string> flagList)
    {
        for (int i = 0; i < flagList.Count; i++)
        {
            var newItem = flag.dupe().GetComponent<FlagItem>();
            newItem.setFlagData(flagList[i], _clanHelper.instance.getFlagSprite(flagList[i]));
            newItem.onSelectFlag += selectFlag;
            newItem.gameObject.SetActive(true);
            _flags.Add(flagList[i], newItem);
        }
        
        flag.gameObject.SetActive(false);
    }

    public void selectFlag(string flagId)
    {
        // An id that updateFlagList did not create throws KeyNotFoundException.
        FlagItem newItem = _flags[flagId];
        // Selecting the current flag again does nothing and raises no event.
        if (newItem == _currentSelectedFlag)
            return;

        newItem.activateItem(true);
        if (_currentSelectedFlag != null)
        {
            _currentSelectedFlag.activateItem(false);
        }

        _currentSelectedFlag = newItem;
        
        onFlagSelected?.Invoke(flagId);
    }
    #endregion
}
