using Game.Battle;

namespace Game.Quest
{
    /// <summary>
    /// A step that works on the running battle: battleReady runs once BattleController.instance
    /// is ready, at once if it already is.
    /// </summary>
    public abstract class BattleAction : BaseAction
    {
        protected BattleAction(ILog log) : base(log)
        {
        }

        protected override void actionStart()
        {
            base.actionStart();
            if (BattleController.instance != null && BattleController.instance.isBattleReady)
            {
                battleReady();
            }
            else
            {
                BattleController.onBattleReady += onBattleReady;
            }
        }

        private void onBattleReady()
        {
            BattleController.onBattleReady -= onBattleReady;
            battleReady();
        }

        protected virtual void battleReady()
        {
            _log.Log(LogTag, SubTag, "battle ready");
        }

        protected override void shutdownActions()
        {
            base.shutdownActions();
            BattleController.onBattleReady -= onBattleReady;
        }
    }
}
