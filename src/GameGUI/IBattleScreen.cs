/*
 * Lets the battle controller drive the hero battle screen without its concrete type. init hands
 * the screen the services it uses, and shutdown ends it. The other members set up the arena,
 * modification and portraits, toggle the autobattle and surrender controls, and show rage and
 * damage. They also run the tactic choice, while events report tactic selection, ability use,
 * unletterboxing and the screen's destruction.
 */
using System;
using Common;
using Data;
using Data.Battle;
using Data.GameObjects;
using Game;
using Game.Sequences;
using GameGUI;
using GameGUI.Animations;
using Platform;

namespace Game
{
    /// <summary>
    /// The hero battle screen as the battle controller drives it.
    /// </summary>
    public interface IBattleScreen
    {
        event Action<GUIScreen> onDestroy;
        event Action<int> onUseAbility;
        event Action onUnletterboxing;
        event Action<int, bool> onTacticSelected;

        HeroesManager heroesManager { get; }
        /// <summary>
        /// The GestureManagerView itself is exposed, so the controller loads and starts gestures
        /// through it directly.
        /// </summary>
        GestureManagerView gestureManager { get; }
        ISequenceLoader sequenceLoader { get; }
        HeroesHealthPanel initiativePanel { get; }

        void init(IScheduler scheduler, IResourceManager resourceManager, IGUIAnimation guiAnimation, IParticlePlayer particlePlayer, IPlatformStuff platform, IGameEffects gameEffects);
        void shutdown();
        void toggleUI(BattleInterface type);
        void setAutobattleButtonsActive(bool isActive);
        void setAutobattleButtonsShowed(bool isShowed);
        void setArena(string arenaName, string[] parameters);
        void setModification(string modification);
        void showModification();
        void setCanShowSurrenderButton(bool canShowSurrenderButton);
        void onBattleEnd();
        void startBattle();
        void removeAllPortraits();
        void createPortrait(int heroNum, GOHero hero, string appendId = "");
        void setRageValue(bool isPlayer, float rageValue, string rageDescription);
        void damaged();
        void unLetterboxing(Action unletterboxingAction);
        void showTactics(BattleTacticExtension[] tacticsData);
        void showCurrentTactic(BattleTacticExtension tacticData, bool isPlayer);
        void tacticsTimeout();
        void setCurrentTactic(string imageName, bool isPlayer, BattleTacticExtension tacticData);
        void removeCurrentTactic(bool hideBack = false);
    }
}
