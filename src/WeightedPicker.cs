using System;
using System.Collections.Generic;
using UnityEngine;

namespace RollOfTheScout
{
    // One candidate: the prefab name, plus its draw weight.
    public struct WeightedItem
    {
        public string PrefabName;
        public int Weight;

        public WeightedItem(string prefabName, int weight)
        {
            PrefabName = prefabName;
            Weight = weight;
        }
    }

    public static class WeightedPicker
    {
        // Separators accepted by the config list: half/full width comma, ideographic comma, semicolon, newline.
        private static readonly char[] ListSeparators = { ',', '，', '、', ';', '；', '\n', '\r' };

        // Roll one item. Entries whose weight is <=0 stay in the pool but can never be picked.
        // If every entry is weightless we fall back to uniform.
        public static string Pick(IList<WeightedItem> pool)
        {
            if (pool == null || pool.Count == 0) return null;

            int total = 0;
            for (int i = 0; i < pool.Count; i++)
                if (pool[i].Weight > 0) total += pool[i].Weight;

            if (total <= 0)
                return pool[UnityEngine.Random.Range(0, pool.Count)].PrefabName;

            // Random.Range with ints excludes the maximum, so roll is 0..total-1. Example: weights
            // A=2, B=0, C=3 give total 5; rolls 0-1 pick A, rolls 2-4 pick C, and B is never
            // picked.
            int roll = UnityEngine.Random.Range(0, total);
            int acc = 0;
            for (int i = 0; i < pool.Count; i++)
            {
                if (pool[i].Weight <= 0) continue;
                acc += pool[i].Weight;
                if (roll < acc) return pool[i].PrefabName;
            }
            return pool[pool.Count - 1].PrefabName;
        }

        // Roll N items as a batch. Each pick is drawn independently (so the same item can appear twice),
        // which keeps per-item weights honest - "X is weight 2" means exactly 2/total per slot.
        public static List<string> PickMany(IList<WeightedItem> pool, int count)
        {
            var result = new List<string>();
            if (pool == null || pool.Count == 0 || count <= 0) return result;
            for (int i = 0; i < count; i++)
            {
                var name = Pick(pool);
                if (name == null) break;
                result.Add(name);
            }
            return result;
        }

        // "Gun, Flare; Molotov" -> ["Gun","Flare","Molotov"]. Trims, drops empties, keeps order.
        public static List<string> ParseList(string raw)
        {
            var result = new List<string>();
            if (string.IsNullOrWhiteSpace(raw)) return result;
            // RemoveEmptyEntries drops the empty piece between "\r" and "\n", but a piece of only
            // spaces survives the split and is dropped after Trim.
            foreach (var part in raw.Split(ListSeparators, StringSplitOptions.RemoveEmptyEntries))
            {
                var trimmed = part.Trim();
                if (trimmed.Length > 0) result.Add(trimmed);
            }
            return result;
        }

        // Pick up to count distinct names via a Fisher-Yates shuffle.
        public static List<string> PickUnique(IList<string> names, int count)
        {
            var result = new List<string>();
            if (names == null || names.Count == 0 || count <= 0) return result;

            // The shuffle works on a copy so the caller's list keeps its order.
            var copy = new List<string>(names);
            for (int i = copy.Count - 1; i > 0; i--)
            {
                // Range excludes its maximum, so i + 1 lets j equal i and an element can stay in
                // place.
                int j = UnityEngine.Random.Range(0, i + 1);
                var tmp = copy[i]; copy[i] = copy[j]; copy[j] = tmp;
            }
            // A count above the list size returns every entry, shuffled. Duplicate names in the
            // input are separate entries and can both be returned.
            int n = count < copy.Count ? count : copy.Count;
            for (int i = 0; i < n; i++) result.Add(copy[i]);
            return result;
        }
    }
}
