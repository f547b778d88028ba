/*
 * Holds per-stat percentage multipliers for a match. The table is filled only for Galaxy games,
 * from the saved galaxyMatchBuff entry; every other game type gets an empty table, so
 * GetAddedValue adds nothing.
 */
using System.Collections.Generic;
using LitJson;
    public class BuffStats {
      private Dictionary<HeroStatId, float> _rates;      

      public BuffStats(GameType gameType = GameType.Training, bool isPlayer = false) {
        GetStageBuffStats(gameType);
      }

      public Dictionary<HeroStatId, float> rates {
        get { return _rates; }
      }

      /// <summary>
      /// The bonus is rate times base value, so a rate of 0.2 on an attack of 50 adds 10; a stat
      /// with no rate adds 0.
      /// </summary>
      public float GetAddedValue(HeroStatId statId, float oriValue) {
        if (rates.ContainsKey(statId)) {
          return rates[statId] * oriValue;
        }

        return 0;
      }

      private void GetStageBuffStats(GameType gameType) {
        JsonData galaxyMatchBuff = null;
        _rates = new Dictionary<HeroStatId, float>();

        if (gameType == GameType.Galaxy && ConfigManager.DATA_GAMESAVE.ContainsKey("galaxyMatchBuff")) {
          galaxyMatchBuff = ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"];
        }
        
        // galaxyMatchBuff { attack: percentageval }
        if (galaxyMatchBuff != null) {                
          for (int i = 0; i < galaxyMatchBuff.Count; i++) {
            float val = galaxyMatchBuff[i].ToFloat();
            // Each JSON key must match a HeroStatId name exactly, because Enum.Parse throws on a
            // name it does not know.
            HeroStatId statId = (HeroStatId) System.Enum.Parse(typeof(HeroStatId), galaxyMatchBuff.GetKeyByIndex(i));
            rates.Add(statId, val);
          }
        }
      }
    }
