/*
 * Rates how hard a battle is from hero weights. calculateWeights splits the heroes by side and,
 * for each side against the other, sums a base weight and a faction-adjusted hate weight.
 * getBattleDifficulty divides the player's hate weight by the opponent's base weight and maps that
 * ratio to a battle difficulty. After a random shift, it maps the ratio to an environment
 * difficulty, logs the figures and returns them with the unshifted ratio.
 */
namespace Game.Battle
{
    using Common;
    using System;
    using System.Collections.Generic;
    using Data.GameObjects;

    public struct BattleDifficultyResult
    {
        public readonly BattleDifficulty battleDifficulty;
        public readonly BattleDifficulty environmentDifficulty;
        public readonly double weightRatio;
        public readonly double playerWeight;

        public BattleDifficultyResult(BattleDifficulty battleDifficulty, double weightRatio, double playerWeight, BattleDifficulty environmentDifficulty)
        {
            this.weightRatio = weightRatio;
            this.playerWeight = playerWeight;
            this.battleDifficulty = battleDifficulty;
            this.environmentDifficulty = environmentDifficulty;
        }
    }

    public static class BattleUtility
    {
        const string DefaultArena = "Ship";

        public static BattleDifficultyResult getBattleDifficulty(IList<GOHero> allHeroes)
        {

            var bw = calculateWeights(allHeroes);

            var playerWeight = bw.player.hatew;
            var ratio = playerWeight / bw.opponent.basew;
            const int maxRange = 20;
            // Seeded from the current millisecond. Next excludes its upper bound, so rEnv is a
            // whole hundredth from -0.20 to 0.19.
            var rEnv = (new Random(DateTime.Now.Millisecond).Next(-(maxRange), maxRange)) / 100.0;
            // When the opponent's base weight is not above float.Epsilon, the ratio means nothing
            // and the difficulty falls back to Normal.
            var battleDifficulty = getBattleDifficulty(ratio, bw.opponent.basew > float.Epsilon);
            // Only the environment uses the shifted ratio: ratio 1.0 gives a Normal battle, but
            // with rEnv -0.15 the environment sees 0.85 and is Hard.
            var environmentDifficulty = getEnvironmentDifficulty(ratio + rEnv);
            // Logging happens only when the container hands back a logger.
            var log = TheGame.ioc.getClass<ILog>(false);
            if (log != null)
            {
                log.LogFormat(
                        "BattleDifficulty",
                        "Party weights: player {0}, opponent {1}, original ratio {2}, rEnv {3}, battle difficulty {4}, environment difficulty {5}",
                        bw.player.hatew,
                        bw.opponent.basew,
                        ratio,
                        rEnv,
                        battleDifficulty,
                        environmentDifficulty);
            }
            return new BattleDifficultyResult(battleDifficulty, ratio, playerWeight, environmentDifficulty);
        }

        private static BattleDifficulty getBattleDifficulty(double ratio, bool hasOpponent)
        {
            if (!hasOpponent)
            {
                return BattleDifficulty.Normal;
            }

            // A ratio at or below 0.8 means the player is outweighed and gets Hard; a ratio above
            // the Normal band gets Easy.
            if (ratio <= 0.8)
            {
                return BattleDifficulty.Hard;
            }
            if (ratio.InRange(0.8, 1.3))
            {
                return BattleDifficulty.Normal;
            }

            return BattleDifficulty.Easy;
        }

        private static BattleDifficulty getEnvironmentDifficulty(double ratio)
        {
            // The environment bands sit higher: at or below 0.9 is Hard, and above the 0.9 to 1.5
            // band is Easy.
            if (ratio <= 0.9)
            {
                return BattleDifficulty.Hard;
            }
            if (ratio.InRange(0.9, 1.5))
            {
                return BattleDifficulty.Normal;
            }

            return BattleDifficulty.Easy;
        }

        public struct BattleWeights
        {
            public Weight player;
            public Weight opponent;

            public BattleWeights(Weight player, Weight opponent)
            {
                this.player = player;
                this.opponent = opponent;
            }
        }

        public struct Weight
        {
            public double basew;
            public double hatew;
        }

        public static BattleWeights calculateWeights(IList<GOHero> allHeroes)
        {

            var selfHeroes = new List<GOHero>();
            var enemyHeroes = new List<GOHero>();
            for (var i = 0; i < allHeroes.Count; i++)
            {
                var hero = allHeroes[i];
                // Any hero not on the Player side counts as the opponent.
                if (hero.Side == HeroSide.Player)
                {
                    selfHeroes.Add(hero);
                }
                else
                {
                    enemyHeroes.Add(hero);
                }
            }

            var player = calculateHateWeights(selfHeroes, enemyHeroes);
            var opponent = calculateHateWeights(enemyHeroes, selfHeroes);
            return new BattleWeights(player, opponent);
        }

        public static GOHeroAbility getAbility(this GOHero hero, AbilityType abilityType)
        {
            // The weight code treats a null result as the hero having no ability of that type.
            return hero.HeroAbilities.Find(heroAbility => heroAbility.AbilityType == abilityType);
        }

        private static Weight calculateHateWeights(IList<GOHero> selfHeroes, IList<GOHero> enemyHeroes)
        {
            double basew = 0;
            double hatew = 0;
            
            var enemyHeroesCount = enemyHeroes.Count;
            // With no enemies to hit, faction bonuses cannot apply, so the hate weight equals the
            // plain sum of weights.
            if (enemyHeroesCount == 0)
            {
                for (var i = 0; i < selfHeroes.Count; i++)
                {
                    basew += selfHeroes[i].Weight;
                }

                hatew = basew;
            }
            else
            {
                for (var i = 0; i < selfHeroes.Count; i++)
                {
                    var selfHero = selfHeroes[i];
                    // Heroes without abilities are left out of both weights.
                    if (selfHero.HeroAbilities.Count == 0)
                    {
                        continue;
                    }

                    basew += selfHero.Weight;
                    float selfHits = 0;
                    var faction = getAbility(selfHero, AbilityType.Faction);
                    // selfHits counts the enemies of the faction this hero's Faction ability
                    // targets; heroes without that ability score none.
                    for (var j = 0; j < enemyHeroesCount; j++)
                    {
                        if (faction != null && faction.target_faction == enemyHeroes[j].Faction)
                        {
                            selfHits++;
                        }
                    }

                    float enemyHits = 0;
                    // enemyHits counts the enemies with abilities whose Faction ability targets
                    // this hero's faction.
                    for (var j = 0; j < enemyHeroesCount; j++)
                    {
                        var enemyFaction = getAbility(enemyHeroes[j], AbilityType.Faction);
                        if (enemyHeroes[j].HeroAbilities.Count > 0
                            && enemyFaction != null
                            && enemyFaction.target_faction == selfHero.Faction)
                        {
                            enemyHits++;
                        }
                    }

                    var damageCoef = faction != null ? faction.damage_coef : 0;
                    // The exponent is the net hit share. Weight 10, damage_coef 0.5 and two
                    // enemies with selfHits 2 and enemyHits 0 give 10 × 1.5^1 = 15; the reverse
                    // case gives 10 / 1.5 ≈ 6.67.
                    hatew += selfHero.Weight * (float)Math.Pow(1 + damageCoef, (selfHits - enemyHits) / enemyHeroesCount);
                }
            }

            return new Weight()
            {
                basew = basew,
                hatew = hatew
            };
        }
    }
}
