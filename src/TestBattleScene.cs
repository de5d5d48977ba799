/*
 * Editor screen for setting up test battles. It loads saved settings, fills the arena,
 * modification, attack probability and hero row controls from them, and writes every change back
 * through listeners. Fight starts one battle through a GUIEditorMediator. Auto-fight runs
 * attemptCount battles one after another, counting wins and updating the progress bar. Both
 * buttons save the settings before or while starting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Battle;
using Game.Battle.Modification;
using HeroData = Game.Battle.TestBattle.HeroData;
using GameGUI;
using Game;

public class TestBattleScene : GUIScreen
{
  private const string BattleSettingsFileName = "TestBattleSettings";
  
  public TestBattle testBattle;
  public Dropdown arenaDropDown;
  public Dropdown modificationDropDown;
  public Slider attackProbabilitySlider;
  public InputField attackProbabilityValue;
  public Text alliesWeight;
  public Text enemiesWeight;
  
  
  public HeroSettings[] playerHeroes;
  public HeroSettings[] enemyHeroes;

  public Slider autobattleProgress;
  public InputField attemptCountText;
  public Text battleCountText;
  public Text winCountText;
  
  
  public Button fightButton;
  public Button autoFightButton;

  private int attempt;
  private int attemptCount;
  private int winCount;


  private readonly LazyInjection<IGameModel>      _gameModel = new LazyInjection<IGameModel>();
  private readonly LazyInjection<IGUIManager>    _guiManager = new LazyInjection<IGUIManager>();
  private readonly LazyInjection<IGOHeroFactory> _goHeroFactory = new LazyInjection<IGOHeroFactory>();

  private List<string> _heroesName;

  protected override void Start()
  {
    base.Start();

    testBattle.battleSettings = _gameModel.instance.localLoad<TestBattle.BattleSettings>(BattleSettingsFileName);
    // Nothing saved yet yields null, so defaults are created.
    if (testBattle.battleSettings == null)
    {
      testBattle.battleSettings = new TestBattle.BattleSettings();
    }
    
    _heroesName = getHeroesName();

    arenaDropDown.AddOptions(new List<string>(Enum.GetNames(typeof(BattleArena))));
    // FindIndex gives -1 when the saved name is not among the options.
    arenaDropDown.value = arenaDropDown.options.FindIndex(option => option.text == testBattle.battleSettings.arena);
    arenaDropDown.onValueChanged.AddListener(value =>
    {
      testBattle.battleSettings.arena = arenaDropDown.options[value].text;
    });
    
    
    var modificationLibrary = TheGame.ioc.instantiateWithDependencies<ModificationLibrary>();
    modificationLibrary.update();
    var modificationKeys = new List<string>(modificationLibrary.keys);
    // "none" sits at index 0, so option indexes are one above the library key positions.
    modificationKeys.Insert(0, "none");
    modificationDropDown.AddOptions(modificationKeys);
    modificationDropDown.value = modificationDropDown.options.FindIndex(option => option.text == testBattle.battleSettings.modification);
    modificationDropDown.onValueChanged.AddListener(value =>
    {
      testBattle.battleSettings.modification = modificationDropDown.options[value].text;
    });
    
    
    attackProbabilitySlider.value = testBattle.battleSettings.attackProbability;
    attackProbabilityValue.text   = attackProbabilitySlider.value.ToString();

    attackProbabilitySlider.onValueChanged.AddListener(value =>
    {
      attackProbabilityValue.text = value.ToString();
      testBattle.battleSettings.attackProbability = (int)value;
    });
    
    // Unparseable text becomes 0. Setting the slider routes the value through its clamp and, when
    // it changes, through the slider listener, which updates the text and settings.
    attackProbabilityValue.onEndEdit.AddListener(value =>
    {
      int val = 0;
      int.TryParse(value, out val);
      attackProbabilitySlider.value = val;
    });
    
    // Rows and settings are matched by index, so each list needs at least as many entries as there
    // are rows.
    prepareHeroes(playerHeroes, testBattle.battleSettings.allies);
    prepareHeroes(enemyHeroes, testBattle.battleSettings.enemies);
    
    updateWeights();

    fightButton.onClick.AddListener(() =>
    {
      var mediator = IoCHelper.instantiate<GUIEditorMediator>();
      mediator.init(new BattleFlowParameters
      {
        isShowEndSequence = true,
        isShowStartSequence = true,
        battleArena = testBattle.battleSettings.arena,
        isReturnOnPreviousScreen = true
      }, testBattle.battleSettings, testBattle.battleSettings.modification);
      _gameModel.instance.localSave(testBattle.battleSettings, BattleSettingsFileName);
    });

    autoFightButton.onClick.AddListener(() =>
    {
      attempt = 0;
      // Int32.Parse throws if the field is not a whole number.
      attemptCount = Int32.Parse(attemptCountText.text);
      winCount = 0;
      _gameModel.instance.localSave(testBattle.battleSettings, BattleSettingsFileName);
      autoBattle();
    });
  }

  /// <summary>
  /// Each finished battle calls back into this method through battleEnd, and the chain stops once
  /// attempt reaches attemptCount.
  /// </summary>
  private void autoBattle()
  {
    if (attempt >= attemptCount)
      return;

    var mediator = IoCHelper.instantiate<GUIEditorMediator>();
    mediator.init(new BattleFlowParameters
    {
      isShowEndSequence = true,
      isShowStartSequence = true,
      battleArena = testBattle.battleSettings.arena,
      isReturnOnPreviousScreen   = true
    }, testBattle.battleSettings, testBattle.battleSettings.modification);
    // Removing before adding keeps battleEnd subscribed only once.
    mediator.onBattleEnded -= battleEnd;
    mediator.onBattleEnded += battleEnd;
    mediator.startAutoBattle();
  }

  private void battleEnd(bool isWin)
  {
    StartCoroutine(battleEndEnumerator(isWin));
  }

  private IEnumerator battleEndEnumerator(bool isWin)
  {
    // With attemptCount 4, the bar goes 0.25, 0.5, 0.75 and 1.
    attempt++;
    if(isWin)
      winCount++;

    battleCountText.text = attempt.ToString();
    winCountText.text = winCount.ToString();
    autobattleProgress.value = (float)attempt / (float)attemptCount;
    // Waiting a frame starts the next battle outside the onBattleEnded callback.
    yield return null;
    autoBattle();
  }

  private void prepareHeroes(HeroSettings[] heroesSettings, List<HeroData> heroesData)
  {
    for (int i = 0; i < heroesSettings.Length; ++i)
    {
      // The lambdas capture this per-iteration copy; capturing the loop variable i would give them
      // all its final value.
      var id = i;
      heroesSettings[i].heroesList.AddOptions(_heroesName);
      heroesSettings[i].heroesList.value = heroesSettings[i].heroesList.options.FindIndex(option => option.text == heroesData[i].heroName);
      heroesSettings[i].heroesList.onValueChanged.AddListener(value =>
      {
        heroesData[id].heroName = heroesSettings[id].heroesList.options[value].text;
        updateWeights();
      });
      
      heroesSettings[i].level.text = heroesData[i].heroLevel.ToString();
      heroesSettings[i].level.onEndEdit.AddListener(value =>
      {
        // Int32.Parse throws on bad input, while getHeroesWeight reads the same field with
        // TryParse and falls back to 0.
        heroesData[id].heroLevel = Int32.Parse(value);
        updateWeights();
      });

      heroesSettings[i].enhance.value = heroesData[i].heroEnhanceLevel;
      heroesSettings[i].enhanceText.text = heroesData[i].heroEnhanceLevel.ToString();
      heroesSettings[i].enhance.onValueChanged.AddListener(value =>
      {
        heroesData[id].heroEnhanceLevel = (int)value;
        heroesSettings[id].enhanceText.text = value.ToString();
        updateWeights();
      });
    }
  }

  private List<string> getHeroesName()
  {
    var heroesLibrary = TheGame.ioc.getClass<IHeroesLibrary>(false);
    heroesLibrary.update();
    // The as cast yields null if heroKeys is not a List<string>.
    return heroesLibrary.heroKeys as List<string>;
  }

  private void updateWeights()
  {
    alliesWeight.text = $"({getHeroesWeight(playerHeroes)})";
    enemiesWeight.text = $"({getHeroesWeight(enemyHeroes)})";
  }
  
  private int getHeroesWeight(HeroSettings[] heroesSettings)
  {
    // Rows with the first option selected are skipped. Weights of 12.2 and 30.5 sum to 42.7, which
    // rounds up to 43.
    double weight = 0;
    
    foreach (var CurHeroSettings in heroesSettings)
    {
      if (CurHeroSettings.heroesList.value == 0)
        continue;
      
      int level = 0;
      int.TryParse(CurHeroSettings.level.text, out level);
      var name = CurHeroSettings.heroesList.options[CurHeroSettings.heroesList.value].text;
      var hero = _goHeroFactory.instance.getHero(name, level, (int)CurHeroSettings.enhance.value);

      weight += hero.Weight;
    }
    
    return Mathf.CeilToInt(Common.Utils.roundDoubleToFloat(weight));
  }

  [Serializable]
  public class HeroSettings 
  {
    public Dropdown heroesList;
    public InputField level;
    public Slider enhance;
    public Text enhanceText;
  }
}
