/*
 * Battle controller contract plus cutscene object kinds. The controller is set up with flow
 * parameters, model, screen, settings, battle type and a result object, then starts the battle and
 * produces steps either automatically or from a float result. Its events report hero creation,
 * sequences to play, gestures, free attacks, selectors, tactics, rage changes and the battle end.
 */
using System;
using Data.GameObjects;
using Data.Battle;


namespace Game.Battle
{
    using Sequences;

    /// <summary>
    /// Kinds of cutscene objects, with QTE outcomes split into QTESuccess and QTEFail.
    /// </summary>
    public enum CutsceneObjectType
    {
        None,
        Attack,
        Crit,
        Freeattack,
        Special,
        QTESuccess,
        QTEFail
    }

    public interface IBattleController
    {
        event Action<GOHero[]>  onHeroesCreate;
        event Action<CutsceneSequence>          onPlayNextSequence;
        event Action<string> onShowGesture;
        event Action<float> onGestureComplete;
        event Action<BattleType> onBattleIsStarted;
        event Action onFreeAttack;
        event Action<bool> onSelector;
        event Action onTacticsShowed;
        event Action onTacticSelected;
        /// <summary>
        /// onTacticSet is a Func event, so with several subscribers an invocation returns only the
        /// last handler's string array.
        /// </summary>
        event Func<string[]> onTacticSet;
        /// <summary>
        /// Rage is reported here as an int, while addRageToSide takes a float.
        /// </summary>
        event Action<int> onPlayerRageChanged;
        event Action onBattleEnd;
        event Action onShowEndDialog;

        string currentArena { get; }
        bool isAutoBattle { get; }
        bool isBattleReady { get; }

        void init(BattleFlowParameters battleFlowParameters, IBattleModel battleModel, IBattleScreen battleView, BattleSettings battleSettings, BattleType battleType,
               BattleResult battleResult);
        void shutdown();

        void startBattle();
        void generateAutoBattle();
        /// <summary>
        /// The float result has the same type that onGestureComplete carries.
        /// </summary>
        void generateBattleStepWithResult(float result);

        bool tutorialLockGestureFail { get; set; }
        void showGesture(string gestureName, GestureChangedMeta meta, bool isLast);
        void changeGestureEnabled(bool enabled);
        object getLastGestureData();
        void showDamage();
        void addRageToSide(HeroSide side, float rageCount);
        void setFatalityChance(float newFatalityChance);

        void changeSequenceSet(string setName);

        void sendStat(BattleResult result, bool isBattleStart = false);
    }
}
