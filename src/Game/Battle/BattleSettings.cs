/*
 * Plain field bag holding one battle's arena name and the options enabled for it.
 */
namespace Game.Battle
{
    public class BattleSettings
    {
       public string  arenaName;
       public int  attackProbability;
       public  bool  isUseTactics;
       public  bool  isUseFatality;
       public  bool canSurrend;
    }
}
