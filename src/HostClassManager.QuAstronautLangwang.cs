/*
 * Runs host-side class effects for the Qu, Astronaut, Langwang and Programmer classes. It covers
 * converting players into Qu or Langwang, stack-based buffs among Qu, balloon and temperature
 * effects for Astronauts, a bonus on status gains, swapping picked-up items for packs, food-based
 * poison, drowsiness and injury, and periodic item grants. Tick methods add Time.deltaTime to
 * shared timer fields and reset them to zero when they fire. Per-character state lives in
 * dictionaries keyed by the ledger id string. Config values are read on every call, and name-list
 * caches are rebuilt only when the raw config string changes.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
namespace RollOfTheScout
{
    public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
    {
        // 食物判定所用的物品标签与数据键（数值与游戏内枚举一致）。
        private const Item.ItemTags SpaceFoodTag = Item.ItemTags.PackagedFood;
        private const Item.ItemTags BerryTag = Item.ItemTags.Berry;
        private const Item.ItemTags MushroomTag = Item.ItemTags.Mushroom;
        /// <summary>
        /// Every food predicate below treats an item whose cooked amount is 1 or more as food,
        /// whatever its tags.
        /// </summary>
        private const DataEntryKey CookedAmountKey = DataEntryKey.CookedAmount;

        // NASA：体温状态增量超过此值才视为「获得」。
        private const float NasaGainThreshold = 0.0125f;

        // ---------- 区 ----------

        private bool TryQuInfect(Character target)
        {
            // Returns true only when the class actually changed. A null target, a missing ledger
            // id, a target already in Qu, or a refused ForceAssign all return false before any
            // effect or message.
            if (target == null) return false;
            var id = _ledger.IdOf(target);
            if (string.IsNullOrEmpty(id)) return false;
            // The previous class is read before reassignment so ApplyClassChange, the log and the
            // toast can all report what the target was.
            var old = _ledger.GetClass(target);
            if (old == ClassType.Qu) return false;
            if (!_ledger.ForceAssign(target, ClassType.Qu)) return false;

            ApplyClassChange(target, id, old, ClassType.Qu);
            Plugin.Log.LogInfo($"[RollOfTheScout] 区块链：{Nick(target)} 孢子过量，职业 {ClassLedger.Describe(old)} → 区。");
            ShowToast(Nick(target) + " blockchain: " + ClassLedger.DescribeEnglish(old) + " → Qu\n" +
                      Nick(target) + " 区块链：" + ClassLedger.Describe(old) + " → 区");
            return true;
        }

        /// <summary>
        /// Stacks for each living Qu equal the EarlyWorm count in its inventory plus the other
        /// living Qu within quRadius, capped by maxStacks. Example: 2 worms and 1 nearby Qu give 3;
        /// with a cap of 2 and hunger 0.05, hunger drops by 0.1.
        /// </summary>
        private void DoQuMany(List<Character> characters)
        {
            // Negative radii are clamped to zero. With a radius of 0, only characters at exactly
            // the same center still count.
            float quRadius = Mathf.Max(0f, ModConfig.Qu.ManyQuQuRadius.Value);
            float thresholdRadius = Mathf.Max(0f, ModConfig.Qu.ManyQuThresholdRadius.Value);
            float hunger = ModConfig.Qu.ManyQuHunger.Value;
            float stamina = ModConfig.Qu.ManyQuStamina.Value;
            int maxStacks = ModConfig.Qu.ManyQuMaxStacks.Value;
            int speedWormCount = ModConfig.Qu.ManyQuSpeedWormCount.Value;
            int speedQuCount = ModConfig.Qu.ManyQuSpeedQuCount.Value;
            int infiniteQuCount = ModConfig.Qu.ManyQuInfiniteQuCount.Value;

            foreach (var c in characters)
            {
                if (_ledger.GetClass(c) != ClassType.Qu || IsDead(c)) continue;

                int worms = CountItemInInventory(c, "EarlyWorm");
                int nearbyQu = CountAliveQuWithin(c, characters, quRadius, true);
                int stacks = worms + nearbyQu;
                // A maxStacks of zero or less means no cap is applied.
                if (maxStacks > 0 && stacks > maxStacks) stacks = maxStacks;

                if (stacks > 0)
                {
                    // A hunger or stamina setting of zero or less skips that effect, even when
                    // stacks are positive.
                    if (hunger > 0f)
                        HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Hunger, -hunger * stacks);
                    if (stamina > 0f)
                        HostApi.BoostExtraStamina(c, stamina * stacks);
                }

                // This count includes the Qu itself, so a lone Qu counts as 1, and a speedQuCount
                // of 1 grants sprint to any living Qu.
                int thresholdQu = CountAliveQuWithin(c, characters, thresholdRadius, false);
                // Either condition alone grants sprint. A configured count of zero or less
                // disables that condition.
                if ((speedWormCount > 0 && worms >= speedWormCount) || (speedQuCount > 0 && thresholdQu >= speedQuCount))
                    GrantSprint(c, "好多区", true);
                if (infiniteQuCount > 0 && thresholdQu >= infiniteQuCount)
                    GrantInfiniteStamina(c, "好多区");

                Plugin.Log.LogInfo($"[RollOfTheScout] 好多区：{Nick(c)} 物品栏虫儿 {worms} 只、附近区 {nearbyQu} 名、判定区 {thresholdQu} 名（含自己）→ " +
                                   $"层数 {stacks}（上限 {maxStacks}）、饥饿-{hunger * stacks * 100f:0.#}、额外体力+{stamina * stacks * 100f:0.#}。");
            }
        }

        /// <summary>
        /// Counts living Qu whose centers are within radius of self, optionally leaving self out. A
        /// negative radius would turn the distance check off, but both callers here pass values
        /// clamped to zero or more.
        /// </summary>
        private int CountAliveQuWithin(Character self, List<Character> characters, float radius, bool excludeSelf)
        {
            int count = 0;
            if (self == null || characters == null) return 0;
            foreach (var c in characters)
            {
                if (c == null) continue;
                if (excludeSelf && c == self) continue;
                if (_ledger.GetClass(c) != ClassType.Qu || IsDead(c)) continue;
                if (radius >= 0f && Vector3.Distance(c.Center, self.Center) > radius) continue;
                count++;
            }
            return count;
        }

        /// <summary>
        /// Drops an EarlyWorm at the dead Qu's feet and marks it cooked. If the cooked mark fails,
        /// the spawned worm stays and only a warning is logged.
        /// </summary>
        private void SpawnQuCookedWorm(Character qu)
        {
            if (!ModConfig.Qu.DeathWormEnabled.Value) return;
            if (qu == null) return;

            GameObject spawned = HostApi.SpawnItemAtFeet(qu, "EarlyWorm");
            if (spawned == null)
            {
                Plugin.Log.LogWarning($"[RollOfTheScout] 区区？！：{Nick(qu)} 死亡后生成早起虫儿失败（位置未就绪或预制体缺失）。");
                return;
            }

            var item = spawned.GetComponent<Item>();
            if (item != null)
            {
                try
                {
                    // RpcTarget.All runs the RPC on every client, the host included, so every copy
                    // of the worm carries a cooked amount of 1. That value makes the food
                    // predicates below accept it.
                    item.photonView.RPC("SetCookedAmountRPC", RpcTarget.All, 1);
                }
                catch (Exception e)
                {
                    Plugin.Log.LogWarning("[RollOfTheScout] 区区？！：把虫儿标记为「烤熟」时异常：" + e.Message);
                }
            }
            Plugin.Log.LogInfo($"[RollOfTheScout] 区区？！：{Nick(qu)} 死亡，尸体处生成了一只烤熟的早起虫儿。");
        }

        // ---------- 宇航工 ----------

        private void TieBalloons(Character character, int count, string reason)
        {
            // Does nothing without the balloon component or with a count of zero or less.
            if (character == null || character.refs == null || character.refs.balloons == null) return;
            if (count <= 0) return;

            Material[] colors = character.refs.balloons.balloonColors;
            // Falls back to five color indices when no color array is set. Random.Range with ints
            // excludes the upper bound, so indices run from 0 to colorCount - 1.
            int colorCount = colors != null && colors.Length != 0 ? colors.Length : 5;
            for (int i = 0; i < count; i++)
                character.refs.balloons.TieNewBalloon(UnityEngine.Random.Range(0, colorCount));
            Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 身上绑了 {count} 只气球。");
        }

        /// <summary>
        /// Gives each Astronaut id its starting balloons once, tracked in
        /// _astronautInitialBalloons. Dead Astronauts are skipped without being recorded, so they
        /// receive the balloons on a later call once alive.
        /// </summary>
        private void EnsureAstronautBalloons(List<Character> characters)
        {
            if (!_ledger.HasClassInRoom(ClassType.Astronaut)) return;
            int initial = Mathf.Max(0, ModConfig.Astronaut.FloatInitialBalloons.Value);
            if (initial == 0) return;

            foreach (var c in characters)
            {
                if (_ledger.GetClass(c) != ClassType.Astronaut) continue;
                var id = _ledger.IdOf(c);
                if (string.IsNullOrEmpty(id) || _astronautInitialBalloons.Contains(id) || IsDead(c)) continue;
                TieBalloons(c, initial, "轻飘飘·开局");
                _astronautInitialBalloons.Add(id);
            }
        }

        /// <summary>
        /// Runs two independent timers, one for periodic balloons and one for the hot/cold
        /// reduction, each with its own interval.
        /// </summary>
        private void TickAstronaut(List<Character> characters)
        {
            float dt = Time.deltaTime;
            // The timer keeps accumulating even while the balloon feature is off. Turning it on
            // later can therefore fire on the very next call.
            _astronautBalloonTimer += dt;

            float balloonInterval = ModConfig.Astronaut.FloatIntervalSeconds.Value;
            int balloonsPerTick = Mathf.Max(0, ModConfig.Astronaut.FloatBalloonsPerTick.Value);
            if (balloonInterval > 0f && balloonsPerTick > 0 && _astronautBalloonTimer >= balloonInterval)
            {
                // Reset to zero rather than reduced by the interval, so any overshoot past the
                // interval is dropped.
                _astronautBalloonTimer = 0f;
                foreach (var c in characters)
                {
                    if (_ledger.GetClass(c) != ClassType.Astronaut || IsDead(c)) continue;
                    TieBalloons(c, balloonsPerTick, "轻飘飘");
                }
            }

            _nasaTimer += dt;
            float nasaInterval = ModConfig.Astronaut.NasaIntervalSeconds.Value;
            if (nasaInterval > 0f && _nasaTimer >= nasaInterval)
            {
                _nasaTimer = 0f;
                float hotReduce = ModConfig.Astronaut.NasaHotReduce.Value;
                float coldReduce = ModConfig.Astronaut.NasaColdReduce.Value;
                if (hotReduce != 0f || coldReduce != 0f)
                {
                    foreach (var c in characters)
                    {
                        if (_ledger.GetClass(c) != ClassType.Astronaut || IsDead(c)) continue;
                        // Mathf.Abs makes both changes reductions whatever sign is configured. For
                        // example, a hotReduce of -0.1 still lowers Hot by 0.1.
                        HostApi.ApplyStatusPair(c,
                            CharacterAfflictions.STATUSTYPE.Hot, -Mathf.Abs(hotReduce),
                            CharacterAfflictions.STATUSTYPE.Cold, -Mathf.Abs(coldReduce));
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a baseline per status type for every character, not only Astronauts. A character
        /// who later becomes an Astronaut already has a baseline, so earlier values are not counted
        /// as a gain.
        /// </summary>
        private void PollAstronautExtraStatus(List<Character> characters)
        {
            float bonus = ModConfig.Astronaut.NasaExtraBonus.Value;
            if (bonus <= 0f) return;
            float cooldown = ModConfig.Astronaut.NasaExtraCooldownSeconds.Value;
            float now = Time.time;

            foreach (var c in characters)
            {
                if (c == null) continue;
                var id = _ledger.IdOf(c);
                if (string.IsNullOrEmpty(id)) continue;
                bool isAstronaut = _ledger.GetClass(c) == ClassType.Astronaut;

                // On first sight, or when the stored array length no longer matches
                // NasaBonusTypes, the baseline is rebuilt, cooldowns are cleared, and this
                // character is skipped for this pass.
                if (!_nasaBonusSnapshot.TryGetValue(id, out var snapshot) || snapshot == null || snapshot.Length != NasaBonusTypes.Length)
                {
                    // 首次见到：只记录当前值，不追加。
                    snapshot = new float[NasaBonusTypes.Length];
                    for (int i = 0; i < NasaBonusTypes.Length; i++)
                        snapshot[i] = HostApi.GetStatus(c, NasaBonusTypes[i]);
                    _nasaBonusSnapshot[id] = snapshot;
                    _nasaBonusCooldownUntil[id] = new float[NasaBonusTypes.Length];
                    continue;
                }

                // Rebuilds a missing or wrong-sized cooldown array so the indexing below stays in
                // range.
                if (!_nasaBonusCooldownUntil.TryGetValue(id, out var cooldownUntil) || cooldownUntil == null || cooldownUntil.Length != NasaBonusTypes.Length)
                {
                    cooldownUntil = new float[NasaBonusTypes.Length];
                    _nasaBonusCooldownUntil[id] = cooldownUntil;
                }

                for (int i = 0; i < NasaBonusTypes.Length; i++)
                {
                    float current = HostApi.GetStatus(c, NasaBonusTypes[i]);
                    float gained = current - snapshot[i];
                    // A cooldown of zero or less means a bonus can follow every qualifying gain.
                    bool coolingDown = cooldown > 0f && now < cooldownUntil[i];
                    if (isAstronaut && !coolingDown && gained > NasaGainThreshold)
                    {
                        HostApi.ApplyStatus(c, NasaBonusTypes[i], bonus);
                        // Example: snapshot 0.20, current 0.25, gain 0.05 and bonus 0.1. The bonus
                        // is applied and the snapshot becomes 0.35, so the next poll does not read
                        // the bonus as a new gain.
                        snapshot[i] = current + bonus;
                        if (cooldown > 0f) cooldownUntil[i] = now + cooldown;
                        Plugin.Log.LogInfo($"[RollOfTheScout] NASA：{Nick(c)} 获得「{NasaBonusTypes[i]}」{gained * 100f:0.#} 点，" +
                                           $"额外追加 {bonus * 100f:0.#} 点。");
                    }
                    else if (coolingDown)
                    {
                        // 冷却中只跟随上升，避免把追加的部分当成新获得。
                        if (current > snapshot[i]) snapshot[i] = current;
                    }
                    else
                    {
                        // Outside cooldown, the baseline follows the current value up or down. A
                        // drop therefore lowers the point from which the next gain is measured.
                        snapshot[i] = current;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true in exactly two cases: a balloon pickup that is set to disappear, or a
        /// successful Rocketpack/Jetpack spawn at the feet. Every other path returns false.
        /// </summary>
        public bool OnAstronautPickup(Item item, Character character)
        {
            if (!_inRun) return false;
            if (item == null || character == null) return false;
            if (_ledger.GetClass(character) != ClassType.Astronaut) return false;

            var prefabName = PrefabNameOf(item);
            if (ModConfig.Astronaut.FloatPickupDisappear.Value && (prefabName == "Balloon" || prefabName == "BalloonBunch"))
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 轻飘飘：{Nick(character)} 拾取的 {prefabName} 直接消失。");
                return true;
            }

            if (!ModConfig.Astronaut.FlyEnabled.Value) return false;
            if (IsFlyBlacklisted(prefabName)) return false;
            if (!ModConfig.Astronaut.FlyIncludeFood.Value && IsFoodItem(item)) return false;

            float rocketChance = Mathf.Clamp01(ModConfig.Astronaut.FlyRocketpackChance.Value);
            float jetChance = Mathf.Clamp01(ModConfig.Astronaut.FlyJetpackChance.Value);
            if (rocketChance <= 0f && jetChance <= 0f) return false;

            // Example with rocket 0.2 and jet 0.3: a roll below 0.2 gives Rocketpack, 0.2 up to
            // 0.5 gives Jetpack, and 0.5 or more changes nothing. If the two chances add up to
            // more than 1, the jet share is cut short.
            float roll = UnityEngine.Random.value;
            string replacement;
            if (rocketChance > 0f && roll < rocketChance) replacement = "Rocketpack";
            else if (jetChance > 0f && roll < rocketChance + jetChance) replacement = "Jetpack";
            else return false;

            // When the spawn fails, the method returns false and the picked-up item is left as it
            // was.
            if (HostApi.SpawnItemAtFeet(character, replacement) == null)
            {
                Plugin.Log.LogWarning($"[RollOfTheScout] 飞起来：{Nick(character)} 拾取的 {prefabName} 本应变为 {replacement}，但脚下生成失败，保持原样。");
                return false;
            }
            Plugin.Log.LogInfo($"[RollOfTheScout] 飞起来：{Nick(character)} 拾取的 {prefabName} 变为 {replacement}，已在脚下生成。");
            return true;
        }

        private bool IsFlyBlacklisted(string prefabName)
        {
            // An unknown or empty prefab name counts as blacklisted, so it is never replaced.
            if (string.IsNullOrEmpty(prefabName)) return true;
            string raw = ModConfig.Astronaut.FlyBlacklist.Value;
            // Comparing the raw string avoids re-parsing the list on every pickup. The set is
            // rebuilt only when the config text changes.
            if (raw != _flyBlacklistRaw)
            {
                _flyBlacklistRaw = raw;
                _flyBlacklist.Clear();
                foreach (string s in WeightedPicker.ParseList(raw))
                    _flyBlacklist.Add(s);
            }
            return _flyBlacklist.Contains(prefabName);
        }

        /// <summary>
        /// Shared cache helper: the caller passes its own raw-string field by ref and its own set.
        /// An empty raw list returns false without touching the cache.
        /// </summary>
        private static bool NameListContains(string raw, ref string cacheRaw, HashSet<string> cacheSet, string prefabName)
        {
            if (string.IsNullOrEmpty(prefabName)) return false;
            if (string.IsNullOrEmpty(raw)) return false;
            if (raw != cacheRaw)
            {
                cacheRaw = raw;
                cacheSet.Clear();
                foreach (string s in WeightedPicker.ParseList(raw))
                    cacheSet.Add(s);
            }
            return cacheSet.Contains(prefabName);
        }

        /// <summary>
        /// Prefers the database prefab name looked up by itemID. It falls back to the instance's
        /// GameObject name when the lookup misses, returns null or throws.
        /// </summary>
        private static string PrefabNameOf(Item item)
        {
            if (item == null) return null;
            try
            {
                if (ItemDatabase.TryGetItem(item.itemID, out Item prefab) && prefab != null)
                    return prefab.gameObject.name;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 读取物品预制体名时异常：" + e.Message);
            }
            return item.gameObject.name;
        }

        /// <summary>
        /// Matches berry, mushroom or packaged-food tags, or a cooked amount of 1 or more. Any
        /// exception is logged and the item is treated as not food.
        /// </summary>
        private static bool IsFoodItem(Item item)
        {
            if (item == null) return false;
            try
            {
                var tags = item.itemTags;
                if (tags.HasFlag(BerryTag) || tags.HasFlag(MushroomTag) || tags.HasFlag(SpaceFoodTag)) return true;
                var data = item.GetData<IntItemData>(CookedAmountKey);
                if (data != null && data.Value >= 1) return true;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 飞起来·读取物品标签时异常：" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Broader than IsFoodItem: it also accepts any item with a hunger-restoring action, and
        /// AloeVera matched by name without regard to case.
        /// </summary>
        private static bool IsEdibleItem(Item item)
        {
            if (item == null) return false;
            try
            {
                if (item.GetComponent<Action_RestoreHunger>() != null) return true;
                if (string.Equals(PrefabNameOf(item), "AloeVera", StringComparison.OrdinalIgnoreCase)) return true;
                var tags = item.itemTags;
                if (tags.HasFlag(BerryTag) || tags.HasFlag(MushroomTag) || tags.HasFlag(SpaceFoodTag)) return true;
                var data = item.GetData<IntItemData>(CookedAmountKey);
                if (data != null && data.Value >= 1) return true;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 石化·读取可食用物品时异常：" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Same checks as IsEdibleItem except the AloeVera name match.
        /// </summary>
        private static bool IsTricksterEdibleItem(Item item)
        {
            if (item == null) return false;
            try
            {
                if (item.GetComponent<Action_RestoreHunger>() != null) return true;
                var tags = item.itemTags;
                if (tags.HasFlag(BerryTag) || tags.HasFlag(MushroomTag) || tags.HasFlag(SpaceFoodTag)) return true;
                var data = item.GetData<IntItemData>(CookedAmountKey);
                if (data != null && data.Value >= 1) return true;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 拾取变糖·读取可食用物品时异常：" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Accepts only packaged-food tags or cooked items. An uncooked berry or mushroom fails
        /// this check.
        /// </summary>
        private static bool IsAllowedSpaceFood(Item item)
        {
            if (item == null) return false;
            try
            {
                if (item.itemTags.HasFlag(SpaceFoodTag)) return true;
                var data = item.GetData<IntItemData>(CookedAmountKey);
                if (data != null && data.Value >= 1) return true;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 太空食品安全·读取物品标签时异常：" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Poisons an Astronaut who eats something that is neither blacklisted nor allowed space
        /// food. A poison setting of zero or less turns the feature off.
        /// </summary>
        public void OnAstronautItemConsumed(Item item, Character character)
        {
            if (!_inRun) return;
            if (item == null || character == null) return;
            if (_ledger.GetClass(character) != ClassType.Astronaut) return;

            float poison = ModConfig.Astronaut.FoodSafetyPoison.Value;
            if (poison <= 0f) return;

            var prefabName = PrefabNameOf(item);
            // Names on this list are exempt from poison, and the check runs before the food-type
            // test.
            if (NameListContains(ModConfig.Astronaut.FoodSafetyBlacklist.Value, ref _spaceFoodBlacklistRaw, _spaceFoodBlacklist, prefabName))
                return;
            if (IsAllowedSpaceFood(item)) return;

            // Consume events for the same id within AstronautEatDedupWindow seconds apply poison
            // only once. Characters without a ledger id are never deduplicated.
            var id = _ledger.IdOf(character);
            if (!string.IsNullOrEmpty(id))
            {
                if (_astronautEatGuardUntil.TryGetValue(id, out var until) && Time.time < until)
                    return;
                _astronautEatGuardUntil[id] = Time.time + AstronautEatDedupWindow;
            }

            HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Poison, poison);
            Plugin.Log.LogInfo($"[RollOfTheScout] 太空食品安全：{Nick(character)} 食用了不符合条件的食物（{prefabName}），中毒+{poison * 100f:0.#}");
        }

        // ---------- 榔王 ----------

        private bool IsLiBerry(string prefabName)
        {
            // Empty names are never berries. The parsed BerryItems set is cached and rebuilt only
            // when the raw config text changes.
            if (string.IsNullOrEmpty(prefabName)) return false;
            string raw = ModConfig.Langwang.BerryItems.Value;
            if (raw != _langwangBerryRaw)
            {
                _langwangBerryRaw = raw;
                _langwangBerryItems.Clear();
                foreach (string s in WeightedPicker.ParseList(raw))
                    _langwangBerryItems.Add(s);
            }
            return _langwangBerryItems.Contains(prefabName);
        }

        private void GrantLangwangBerry(Character langwang)
        {
            // Weights are clamped to zero. Entries with an empty name or zero weight are left out,
            // and nothing is granted when both are left out.
            var items = new List<WeightedItem>(2);
            string green = ModConfig.Langwang.GreenBerryItem.Value;
            string purple = ModConfig.Langwang.PurpleBerryItem.Value;
            int greenWeight = Mathf.Max(0, ModConfig.Langwang.GreenBerryWeight.Value);
            int purpleWeight = Mathf.Max(0, ModConfig.Langwang.PurpleBerryWeight.Value);
            if (!string.IsNullOrEmpty(green) && greenWeight > 0)
                items.Add(new WeightedItem(green, greenWeight));
            if (!string.IsNullOrEmpty(purple) && purpleWeight > 0)
                items.Add(new WeightedItem(purple, purpleWeight));
            if (items.Count == 0) return;

            string picked = WeightedPicker.Pick(items);
            if (string.IsNullOrEmpty(picked)) return;

            // Tries the inventory first and spawns the item at the feet only when that fails.
            if (HostApi.GiveItemToInventorySlots(langwang, picked, out _))
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 精品大果：{Nick(langwang)} 获得 1 个 {picked}。");
                return;
            }
            HostApi.SpawnItemAtFeet(langwang, picked);
            Plugin.Log.LogInfo($"[RollOfTheScout] 精品大果：{Nick(langwang)} 物品栏已满，{picked} 改在脚下生成。");
        }

        /// <summary>
        /// Two independent timers: one grants berries to each living Langwang, the other applies
        /// drowsiness to those who have gone too long without a berry.
        /// </summary>
        private void TickLangwang(List<Character> characters)
        {
            float dt = Time.deltaTime;
            _langwangBerryTimer += dt;

            float berryInterval = ModConfig.Langwang.BerryIntervalSeconds.Value;
            if (berryInterval > 0f && _langwangBerryTimer >= berryInterval)
            {
                _langwangBerryTimer = 0f;
                foreach (var c in characters)
                {
                    if (_ledger.GetClass(c) != ClassType.Langwang || IsDead(c)) continue;
                    GrantLangwangBerry(c);
                }
            }

            _langwangAddictionTimer += dt;
            float addTick = ModConfig.Langwang.AddictionTickInterval.Value;
            float noBerry = ModConfig.Langwang.AddictionNoBerryInterval.Value;
            float drowsyPerTick = ModConfig.Langwang.AddictionDrowsyPerTick.Value;
            if (addTick > 0f && noBerry > 0f && drowsyPerTick > 0f && _langwangAddictionTimer >= addTick)
            {
                _langwangAddictionTimer = 0f;
                foreach (var c in characters)
                {
                    if (_ledger.GetClass(c) != ClassType.Langwang || IsDead(c)) continue;
                    var id = _ledger.IdOf(c);
                    if (string.IsNullOrEmpty(id)) continue;
                    // The first addiction tick after someone becomes Langwang only records the
                    // current time, so there is no immediate penalty.
                    if (!_langwangLastBerryAt.TryGetValue(id, out var last))
                    {
                        // 首次进入榔王：不补偿，从现在起算。
                        _langwangLastBerryAt[id] = Time.time;
                        continue;
                    }
                    // Example with noBerry 60 and the last berry at 100: at time 150 the character
                    // is skipped; at 170 drowsiness is added on every addiction tick until a berry
                    // is eaten.
                    if (Time.time - last < noBerry) continue;
                    HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Drowsy, drowsyPerTick);
                    Plugin.Log.LogInfo($"[RollOfTheScout] 上瘾：{Nick(c)} 已 {Time.time - last:0.#} 秒未食用荔莓，困倦+{drowsyPerTick * 100f:0.#}");
                }
            }
        }

        // Langwang · 吃东西分发
        public void OnLangwangItemConsumed(Item item, Character character)
        {
            // Runs for every class. Langwang characters get berry buffs, withdrawal and fibrosis;
            // everyone else has their berry streak tracked toward conversion.
            if (!_inRun) return;
            if (item == null || character == null) return;
            var cls = _ledger.GetClass(character);
            var id = _ledger.IdOf(character);
            var prefabName = PrefabNameOf(item);
            bool isBerry = IsLiBerry(prefabName);

            // The dedup guard runs before the class branch. A second event within
            // LangwangEatDedupWindow is ignored entirely, streak counting included.
            if (!string.IsNullOrEmpty(id))
            {
                if (_langwangEatGuardUntil.TryGetValue(id, out var until) && Time.time < until)
                    return;
                _langwangEatGuardUntil[id] = Time.time + LangwangEatDedupWindow;
            }

            if (cls == ClassType.Langwang)
            {
                // 榔王：按荔莓类型发放精品 buff，非荔莓触发上瘾
                if (isBerry)
                {
                    if (!string.IsNullOrEmpty(id))
                        _langwangLastBerryAt[id] = Time.time;
                    // The prefab is matched against the configured green and purple names. A
                    // listed berry that matches neither still updates the last-berry time but
                    // grants no buff.
                    if (prefabName == ModConfig.Langwang.GreenBerryItem.Value)
                        GrantSprint(character, "精品大果·青荔莓");
                    else if (prefabName == ModConfig.Langwang.PurpleBerryItem.Value)
                        GrantInfiniteStamina(character, "精品大果·紫荔莓");
                }
                else
                {
                    // 吃非荔莓 → +困倦
                    float withdraw = ModConfig.Langwang.AddictionDrowsyPerEat.Value;
                    if (withdraw > 0f)
                    {
                        HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Drowsy, withdraw);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 上瘾：{Nick(character)} 食用非荔莓食物（{prefabName}），困倦+{withdraw * 100f:0.#}");
                    }
                }

                // 纤维化：所有食用（黑名单除外）
                float fibPerEat = ModConfig.Langwang.FibrosisInjuryPerEat.Value;
                if (fibPerEat > 0f)
                {
                    // Fibrosis applies on every eat, berry or not, unless the prefab is on the
                    // fibrosis blacklist.
                    bool blacklisted = NameListContains(ModConfig.Langwang.FibrosisBlacklist.Value, ref _fibrosisBlacklistRaw, _fibrosisBlacklist, prefabName);
                    if (!blacklisted)
                    {
                        HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Injury, fibPerEat);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 纤维化：{Nick(character)} 食用物品（{prefabName}），损伤+{fibPerEat * 100f:0.#}");
                    }
                }
                return;
            }

            // 非榔王
            if (string.IsNullOrEmpty(id)) return;

            // Counts consecutive berries for non-Langwang characters; any other food resets the
            // count to 0. Characters without an id are not tracked at all.
            if (isBerry)
            {
                // 吃荔莓 → 计数器 +1 → 转换检查
                _langwangBerryStreak.TryGetValue(id, out int cur);
                cur++;
                _langwangBerryStreak[id] = cur;
                TryLangwangConversion(character, id, cur);
            }
            else
            {
                _langwangBerryStreak[id] = 0;
            }
        }

        /// <summary>
        /// 转换条件：功能开启 + 连续食用荔莓次数 &gt; ConvertStreak + 目标非榔王 + 榔王在场。
        /// </summary>
        private void TryLangwangConversion(Character target, string id, int streak)
        {
            if (!ModConfig.Langwang.ConvertEnabled.Value) return;
            int need = ModConfig.Langwang.ConvertStreak.Value;
            if (need <= 0) return;
            // Example with ConvertStreak 3: the fourth consecutive berry converts, because the
            // streak must be strictly greater than the setting.
            if (streak <= need) return;
            if (_ledger.GetClass(target) == ClassType.Langwang) return;
            if (!_ledger.HasClassInRoom(ClassType.Langwang)) return;

            var old = _ledger.GetClass(target);
            if (!_ledger.ForceAssign(target, ClassType.Langwang)) return;
            // The streak is cleared once the class change is accepted, so a later change away from
            // Langwang starts counting again from zero.
            _langwangBerryStreak[id] = 0;
            ApplyClassChange(target, id, old, ClassType.Langwang);
            Plugin.Log.LogInfo($"[RollOfTheScout] 没吃的赶紧戒：{Nick(target)} 连续食用荔莓 {streak} 次（>{need}），" +
                               $"职业 {ClassLedger.Describe(old)} → 榔王。");
            ShowToast(Nick(target) + " quit-or-die: " + ClassLedger.DescribeEnglish(old) + " → Langwang\n" +
                      Nick(target) + " 没吃的赶紧戒：" + ClassLedger.Describe(old) + " → 榔王");
        }

        // ---------- 程序员 ----------

        private void TickProgrammer(List<Character> characters)
        {
            // One deltaTime is read here and shared by every sub-tick, so all Programmer timers
            // advance by the same amount in a frame.
            float dt = Time.deltaTime;
            TickProgrammerBug(characters, dt);
            TickProgrammerNight(characters, dt);
            TickProgrammerClean(characters, dt);
            TickProgrammerCopy(characters, dt);
            TickProgrammerCopyRefresh();
            TickProgrammerCopyTimers();
        }

        private void TickProgrammerBug(List<Character> characters, float dt)
        {
            float interval = ModConfig.Programmer.BugIntervalSeconds.Value;
            // Unlike the Astronaut timers, this timer is zeroed while disabled, so turning it back
            // on waits a full interval.
            if (interval <= 0f) { _programmerBugTimer = 0f; return; }

            _programmerBugTimer += dt;
            if (_programmerBugTimer < interval) return;
            _programmerBugTimer = 0f;

            foreach (var c in characters)
            {
                if (_ledger.GetClass(c) != ClassType.Programmer || IsDead(c)) continue;
                GrantProgrammerBug(c);
            }
        }


        private void GrantProgrammerBug(Character programmer)
        {
            string tick = ModConfig.Programmer.BugTickItem.Value;
            string scorpion = ModConfig.Programmer.BugScorpionItem.Value;
            string worm = ModConfig.Programmer.BugWormItem.Value;

            // Weights are passed to WeightedPicker.Pick as configured, without clamping. Names
            // that are empty or whitespace are left out.
            var items = new List<WeightedItem>(3);
            if (!string.IsNullOrWhiteSpace(tick))
                items.Add(new WeightedItem(tick, ModConfig.Programmer.BugTickWeight.Value));
            if (!string.IsNullOrWhiteSpace(scorpion))
                items.Add(new WeightedItem(scorpion, ModConfig.Programmer.BugScorpionWeight.Value));
            if (!string.IsNullOrWhiteSpace(worm))
                items.Add(new WeightedItem(worm, ModConfig.Programmer.BugWormWeight.Value));

            string picked = WeightedPicker.Pick(items);
            if (string.IsNullOrEmpty(picked)) return;

            // With a full inventory the bug is skipped, not spawned at the feet, unlike the
            // Langwang berry grant.
            if (!HostApi.HasEmptyItemSlot(programmer))
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] BUG：{Nick(programmer)} 物品栏已满，本次昆虫（{picked}）不发放。");
                return;
            }
            if (!HostApi.GiveItemToInventorySlots(programmer, picked, out _))
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] BUG：{Nick(programmer)} 发放 {picked} 失败。");
                return;
            }

            float spawnPoison = 0f;
            // Poison is chosen by comparing names. If the tick and scorpion names are the same,
            // the tick's poison applies; the worm adds no poison.
            if (picked == tick) spawnPoison = ModConfig.Programmer.BugTickPoison.Value;
            else if (picked == scorpion) spawnPoison = ModConfig.Programmer.BugScorpionPoison.Value;
            if (spawnPoison != 0f) HostApi.ApplyStatus(programmer, CharacterAfflictions.STATUSTYPE.Poison, spawnPoison);
            Plugin.Log.LogInfo($"[RollOfTheScout] BUG：{Nick(programmer)} 获得 {picked}{(spawnPoison != 0f ? $"，中毒+{spawnPoison * 100f:0.#}" : "")}");
        }

        private void TickProgrammerNight(List<Character> characters, float dt)
        {
            // Both the disabled path and a non-positive interval zero the timer, so enabling the
            // feature starts a fresh interval.
            if (!ModConfig.Programmer.NightOwlEnabled.Value) { _programmerNightTimer = 0f; return; }

            float interval = ModConfig.Programmer.NightOwlIntervalSeconds.Value;
            if (interval <= 0f) { _programmerNightTimer = 0f; return; }

            _programmerNightTimer += dt;
            if (_programmerNightTimer < interval) return;
            _programmerNightTimer = 0f;

            var day = DayNightManager.instance;
            // The timer has already been reset, so a tick that lands in daytime (isDay at 0.5 or
            // more) is used up without any grant.
            if (day == null || day.isDay >= 0.5f) return; // 白天不触发

            foreach (var c in characters)
            {
                if (_ledger.GetClass(c) != ClassType.Programmer || IsDead(c)) continue;
                GrantSprint(c, "熬夜");
            }
        }
    }
}
