/*
 * Sums stat boosts over a set of consumable ids, reading each id's statBoost object from the
 * merged inventory config, and rebuilds the whole rate table whenever the set changes.
 * GetPlayerStats builds one from the active boosters, or returns null when there are none.
 */
using System.Collections.Generic;
using LitJson;
    public class ConsumableStats {
      private Dictionary<HeroStatId, float> _rates;
      private List<string> _consumables = new List<string>();

      public ConsumableStats(params string[] consumableIds) {
        if (consumableIds != null) {
          _consumables = new List<string>(consumableIds);
          // A call with no arguments passes an empty array, so rates becomes an empty table; only
          // an explicit null leaves rates null.
          CalcRates();
        }
      }

      public List<string> consumables {
        get { return _consumables; }
      }

      public Dictionary<HeroStatId, float> rates {
        get { return _rates; }
      }

      public void AddConsumable(string consumableId) {
        if (!_consumables.Contains(consumableId)) {
          _consumables.Add(consumableId);
        }
        CalcRates();
      }

      private void CalcRates() {
        // The table is rebuilt from scratch each time, so boosts are never counted twice; two
        // consumables that each give attack 0.1 yield attack 0.2.
        _rates = new Dictionary<HeroStatId, float>();
        foreach (var consumableId in _consumables) {
          JsonData inventoryInfo = ConfigManager.mergedInventoryConfig[consumableId];
          if (inventoryInfo.ContainsKey("statBoost")) {
            JsonData statBoosts = inventoryInfo["statBoost"];
            for (int i = 0; i < statBoosts.Count; i++) {
              var key = (HeroStatId)System.Enum.Parse(typeof(HeroStatId), statBoosts.GetKeyByIndex(i));
              if (!_rates.ContainsKey(key)) {
                _rates.Add(key, statBoosts[i].ToFloat());
              } else {
                _rates[key] += statBoosts[i].ToFloat();
              }
            }
          }
        }
      }

      public float GetAddedValue(HeroStatId statId, float oriValue) {
        // Looks up the summed boost directly, so statId must already be a key in rates.
        return _rates[statId];
      }

      public static ConsumableStats GetPlayerStats() {
        var tmp = ConfigManager.GetActiveBoosters();
        if (tmp != null && tmp.Length > 0) {
          return new ConsumableStats(tmp);
        }

        return null;
      }              
    }
