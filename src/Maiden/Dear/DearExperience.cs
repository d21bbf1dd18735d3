/*
 * Computes the DE experience awarded for a battle result as a random base value times a multiplier
 * chosen by the talk count.
 */
using UnityEngine;
using System;

namespace Maiden.Dear {
    class DearExperience {
        public static decimal BattleResultBonusRate(int talk_count) {
            // Rises by 0.2 per talk, from 1.0 at zero to 3.0 at ten; any other count, including
            // negatives, gets 6.0.
            switch (talk_count) { // 会話回数に対するバトルリザルトのボーナス係数
            case 0:
                return 1.0m;
            case 1:
                return 1.2m;
            case 2:
                return 1.4m;
            case 3:
                return 1.6m;
            case 4:
                return 1.8m;
            case 5:
                return 2.0m;
            case 6:
                return 2.2m;
            case 7:
                return 2.4m;
            case 8:
                return 2.6m;
            case 9:
                return 2.8m;
            case 10:
                return 3.0m;
            default:
                return 6.0m;
            }
        }

        public static int BattleResultDearExperience(int talk_count = 0) { // 会話回数のボーナスを掛けたバトルリザルトのDE経験値を取得する
            int dear_experience_base = BattleResultDearExperienceBase();
            // E.g. base 107 with three talks: 1.6 × 107 = 171.2, converted to 171.
            return Convert.ToInt32(DearExperience.BattleResultBonusRate(talk_count) * dear_experience_base);
        }

        static readonly System.Random random = new System.Random();

        public static int BattleResultDearExperienceBase() { // バトルリザルトのDE経験値の基本値を取得する
            // Next(15) returns 0 to 14, so the base is 100 to 114.
            return 100 + random.Next(15);
        }
    }
}
