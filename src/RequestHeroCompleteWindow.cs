/*
 * Dialog shown when a hero request is fulfilled. It shows the requested hero's card and the total
 * received against the goal, with a button that raises onShowDonators and a continue button that
 * closes it.
 */
using System;
using Data.GameObjects.Clan;
using UnityEngine.UI;
using GameGUI;
using Data;
using Data.GameObjects;
using Platform;
using TMPro;
using UnityEngine;


public class RequestHeroCompleteWindow : GUIDialog
{
    #region FIELDS

    [SerializeField] private RequestCard _requestCard;
    [SerializeField] private TextMeshProUGUI _labelComplete;
    
    [SerializeField] private Button _showDonatorsBtn;
    [SerializeField] private Button _continueBtn;

    private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
    #endregion

    #region EVENTS

    public event Action onShowDonators;

    #endregion

    #region BEHAVIOUR

    protected override void Awake()
    {
        base.Awake();

        _showDonatorsBtn.onClick.RemoveAllListeners();
        _showDonatorsBtn.onClick.AddListener(() => { onShowDonators?.Invoke(); });
        _continueBtn.onClick.AddListener(() => {close();});
    }

    #endregion

    #region METHODS

    public void show(RequestData requestData)
    {
        var reqCount = 0;
        // Sums the counts in info: entries 2 and 3 give reqCount 5, and with goal 10 a label text
        // of '{0}/{1}' becomes '5/10'.
        foreach (var index in requestData.info)
        {
            reqCount += index.Value;
        }
        
        _labelComplete.text = string.Format(_labelComplete.text, reqCount, requestData.goal);

        show();
    }

    public void setRequestCard(PlayerHero hero)
    {
        _requestCard.Init(hero);
    }

    #endregion
}
