using System;
using System.Collections.Generic;
using Game.Auxiliary;

// ReSharper disable CheckNamespace
namespace Game.Battle
{
	/// <summary>
	/// Nullable fields keep an absent value distinct from zero. successZones starts empty, never
	/// null.
	/// </summary>
	public class GestureSettings
    {
        public float? duration;
        public int? accelerationPow;
        public float? increaseValue;
        public float? decreaseValue;
        public List<SuccessZones> successZones = new List<SuccessZones>();
    }

	public class BattleParametersData
    {
        /// <summary>
        /// Random hero battle
        /// </summary>
        public float randomHeroChance;

        /// <summary>
        /// Attack Probability
        /// </summary>
        public float attackProbability;

        public float maxProbability;

        /// <summary>
        /// Random ability battle
        /// </summary>
        public float randomAbilityChance;

        /// <summary>
        /// Количество геров для получения аое абилити
        /// </summary>
        public int heroesCountForAOEAbility;

        /// <summary>
        /// Вероятность получения Single AOE вместо AOE
        /// </summary>
        public float probAoeSingle;
     

        /// <summary>
        /// Вероятность получения Buff вместо Attack
        /// </summary>
        public float probBuffAttack;

        /// <summary>
        /// Минимальная вероятность что нажмется QTE кнопка не свою абилку
        /// </summary>
        public float QTEminChance;

        /// <summary>
        /// Максимальная вероятность что нажмется QTE кнопка
        /// </summary>
        public float QTEmaxChance;

        /// <summary>
        /// Минимальная вероятность что нажмется QTE кнопка на атаку
        /// </summary>
        public float QTEminChanceFreeAttack;

        /// <summary>
        /// Максимальная вероятность что нажмется QTE кнопка на атаку
        /// </summary>
        public float QTEmaxChanceFreeAttack;

        /// <summary>
        /// Вероятность что нажмется кнопка для еще не нажатой абилки
        /// </summary>
        public float randomRepeatAbilityChance;

        public float rageConst;

        public float rageIncrFactor;

        public float rageDamageFactor;

        public float qteRage;

        public float attackRage;

        public float fatalityRage;

        public float fatalityChance;

        /// <summary>
        /// Starts empty, never null.
        /// </summary>
        public List<float> rageRarityFactor = new List<float>();

        /// <summary>
        /// Percent of guaranteed victorious sequences
        /// </summary>
        public float neutralSequencePercent;

        public float dmg_dispersion;
        /// <summary>
        /// Initialisers are the defaults when BattleParameters finds no file.
        /// </summary>
        public float SuccessEVCoef1 = 0.35f;
        public float SuccessEVCoef2 = 65f;
        public float SuccessEVCoef3 = 0.365f;
        /// <summary>
        /// With these defaults, 1.15 - 1.00 = 0.15, which is 15 increments of 0.01.
        /// </summary>
        public float startBattleTimescale = 1.00f;
        public float endBattleTimescale = 1.15f;
        public float battleTimescaleStep = 0.01f;

        /// <summary>
        /// Starts empty, never null. A lookup for a missing key throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, GestureSettings> gestures = new Dictionary<string, GestureSettings>();
        public RecompenseHelper autoBattlePrice;
    }
}
