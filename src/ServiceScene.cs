/*
 * Holds inspector-assigned references for a service screen. These include input fields for
 * currency, rating, experience, hero, inventory, quest, phase and chat values, a scrollable grid
 * with a button prefab, a list of objects, and two text labels. The class itself contains no
 * logic.
 */
using UnityEngine;
using UnityEngine.UI;
using GameGUI;
using Game;
using Core;
using Game.Mission;
using Platform;

public class ServiceScene : GUIScreen
{
    private const string LogTag = "ServiceScene";

    public GameObject[] neededForStandalone;
    public InputField goldAmountInput;
    public InputField premAmountInput;
    public InputField battlePointsAmountInput;
    public InputField autoBattlePointsAmountInput;
    public InputField clanPointsAmountInput;
    public InputField stashAmountInput;
    public InputField ratingAmountInput;
    public InputField techAmountInput;
    public InputField heroIdInput;
    public InputField heroLevelInput;
    public InputField heroExpInput;
    public InputField inventoryIdInput;
    public InputField inventoryAmountInput;
    public InputField inventoryTierInput;
    public InputField questIdInput;
    public InputField nodeIdInput;
    public InputField phaseStateInput;
    public InputField serverQuestIdInput;
    public InputField expAmountInput;
    public ScrollRect selectionView;
    public GridLayoutGroup selectionPanel;
    public Button prefabButton;
    public InputField chatUserId;
    public Text groupId;
    public Text actionId;
}
