/*
 * Grants class-based items at run start and on each level, and applies timed and event-driven
 * class effects through HostApi and the class ledger. The Ensure and Grant methods share per-id
 * state: an id goes into _initialApplied or _levelGranted once its grant succeeds, and while
 * grants fail the attempt and partial-progress dictionaries keep retry state so that later passes
 * resume. The Tick and Poll methods add Time.deltaTime to timer fields or compare snapshots, so
 * they expect to be called every frame. The public On methods are entry points for item and status
 * events and return early outside a run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RollOfTheScout
{
    public sealed partial class HostClassManager
    {
        // ──────────────────────────────────────────────
        //  顶级玩家（开局强制发）
        // ──────────────────────────────────────────────

        private void EnsureChallengerItems(List<Character> characters)
        {
            if (!_ledger.HasClassInRoom(ClassType.Challenger)) return;
            // Negative config values are floored to 0, so a negative count behaves like turning
            // that item off.
            int hooks = Mathf.Max(0, ModConfig.Challenger.GoldenHookCount.Value);
            int gliders = Mathf.Max(0, ModConfig.Challenger.GliderCount.Value);
            // With both counts at 0 there is nothing to plan, so the whole loop is skipped.
            if (hooks == 0 && gliders == 0) return;

            foreach (Character character in characters)
            {
                if (_ledger.GetClass(character) != ClassType.Challenger) continue;
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id)) continue;
                if (_initialApplied.Contains(id)) continue;        // 开局发放仅一次
                if (IsDead(character)) continue;

                // The plan is built once per id and cached in _initialGrantPlan, so retries reuse
                // the same list. Example: 2 hooks and 1 glider give RescueHook_Infinite,
                // RescueHook_Infinite, Glider in that order.
                if (!_initialGrantPlan.TryGetValue(id, out List<string> plan))
                {
                    plan = new List<string>();
                    for (int i = 0; i < hooks; i++) plan.Add("RescueHook_Infinite");
                    for (int i = 0; i < gliders; i++) plan.Add("Glider");
                    if (plan.Count == 0) continue;
                    _initialGrantPlan[id] = plan;
                }

                // This method does not check MaxGrantAttempts, so a failing grant is tried again
                // on every pass. The attempt counter here only decides when the warning is logged.
                if (HostApi.ForceGiveItemsToInventorySlots(character, plan))
                {
                    // Success clears all retry state for this id, and the _initialApplied entry
                    // stops later passes from giving the items again.
                    _initialApplied.Add(id);
                    _initialAttempts.Remove(id);
                    _initialGrantPlan.Remove(id);
                    Plugin.Log.LogInfo("[RollOfTheScout] 顶级玩家：" + Nick(character)
                                       + " 强制覆盖物品栏获得 " + string.Join("、", ItemCounts(plan)) + "。");
                }
                else
                {
                    // A missing entry reads as 0, so the warning is logged only on the first
                    // failure.
                    _initialAttempts.TryGetValue(id, out int attempts);
                    if (attempts == 0) Plugin.Log.LogWarning("[RollOfTheScout] 顶级玩家：" + Nick(character) + " 强制发放物品失败，将在后续帧继续重试。");
                    _initialAttempts[id] = attempts + 1;
                }
            }
        }

        // ──────────────────────────────────────────────
        //  我全都要（开局背包）
        // ──────────────────────────────────────────────

        private void EnsureHamsterBackpack(List<Character> characters)
        {
            if (!_ledger.HasClassInRoom(ClassType.Hamster)) return;
            // A count of 0 or below disables the starting backpacks.
            int count = Mathf.Max(0, ModConfig.Hamster.InitialBackpacks.Value);
            if (count == 0) return;
            foreach (Character character in characters)
            {
                if (_ledger.GetClass(character) != ClassType.Hamster) continue;
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id)) continue;
                if (_initialApplied.Contains(id)) continue;
                if (IsDead(character)) continue;
                _initialAttempts.TryGetValue(id, out int attempts);
                // After MaxGrantAttempts failed passes the id is skipped but is not marked as
                // applied, so it gets neither the success log nor any further tries.
                if (attempts >= MaxGrantAttempts) continue;
                // given carries the successes of earlier passes, so a retry equips only the rest.
                _initialGrantGiven.TryGetValue(id, out int given);
                for (int i = given; i < count; i++)
                {
                    // Each missing backpack is tried once per pass, and a failure does not stop
                    // the loop, so later backpacks can still succeed. Example: count 3 with given
                    // 1 from before and one more success now leaves given 2, and the next pass
                    // tries once more.
                    if (HostApi.EquipBackpack(character, new List<string>())) given++;
                }
                if (given >= count)
                {
                    _initialApplied.Add(id);
                    _initialAttempts.Remove(id);
                    _initialGrantGiven.Remove(id);
                    Plugin.Log.LogInfo("[RollOfTheScout] 我全都要：" + Nick(character) + " 开局装备了 " + count + " 个背包。");
                }
                else
                {
                    // Progress is saved together with the attempt count, so the next pass starts
                    // from given instead of 0.
                    _initialAttempts[id] = attempts + 1;
                    _initialGrantGiven[id] = given;
                    if (attempts == 0)
                        Plugin.Log.LogWarning("[RollOfTheScout] 我全都要：" + Nick(character) + " 背包发放失败，将在后续帧重试（已发 " + given + "/" + count + "）。");
                }
            }
        }

        // ──────────────────────────────────────────────
        //  童子军行李（开局背包 + 随机物品）
        // ──────────────────────────────────────────────

        private void EnsureScoutLuggage(List<Character> characters)
        {
            if (!_ledger.HasClassInRoom(ClassType.Scout)) return;
            if (!ModConfig.Scout.LuggageEnabled.Value) return;
            // The item count is clamped to the range 0 to 4. With 0 the backpack is still
            // equipped, but empty.
            int count = Mathf.Clamp(ModConfig.Scout.LuggageItemCount.Value, 0, 4);
            // The pool is fetched once, before the loop, and all Scouts share it in this pass.
            List<string> pool = ScoutLuggagePool();
            foreach (Character character in characters)
            {
                if (_ledger.GetClass(character) != ClassType.Scout) continue;
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id)) continue;
                if (_initialApplied.Contains(id)) continue;
                if (IsDead(character)) continue;
                _initialAttempts.TryGetValue(id, out int attempts);
                if (attempts >= MaxGrantAttempts) continue;
                // Items are picked again on every attempt, so a retry after a failed equip may
                // carry a different selection. When the pool has fewer usable entries than count,
                // fewer items come back and are sent as they are.
                List<string> items = WeightedPicker.PickUnique(pool, count);
                if (items.Count < count)
                    Plugin.Log.LogWarning("[RollOfTheScout] 行李：" + Nick(character) + " 物品池可用项不足（" + items.Count + "/" + count + "），按实际数量发放。");
                // The backpack prefab comes from config. The Hamster path passes only an item
                // list.
                if (HostApi.EquipBackpack(character, ModConfig.Scout.LuggageBackpack.Value, items))
                {
                    _initialApplied.Add(id);
                    _initialAttempts.Remove(id);
                    Plugin.Log.LogInfo("[RollOfTheScout] 行李：" + Nick(character) + " 开局装备了滑稽背包，内含 "
                                       + items.Count + " 个物品" + "（" + (items.Count > 0 ? string.Join("、", items) : "空") + "）");
                }
                else
                {
                    // No partial progress is kept here, because one equip call carries both the
                    // backpack and its items.
                    _initialAttempts[id] = attempts + 1;
                    if (attempts == 0) Plugin.Log.LogWarning("[RollOfTheScout] 行李：" + Nick(character) + " 背包发放失败，将在后续帧重试。");
                }
            }
        }

        /// <summary>
        /// Parses the configured pool again only when the raw string differs from the one last
        /// parsed, so calls with an unchanged setting return the cached list. The list returned is
        /// the shared field itself, not a copy.
        /// </summary>
        private List<string> ScoutLuggagePool()
        {
            string raw = ModConfig.Scout.LuggageItemPool.Value;
            if (raw != _scoutLuggagePoolRaw)
            {
                _scoutLuggagePoolRaw = raw;
                _scoutLuggagePool.Clear();
                _scoutLuggagePool.AddRange(WeightedPicker.ParseList(raw));
            }
            return _scoutLuggagePool;
        }

        // ──────────────────────────────────────────────
        //  化妆盒（本层防晒喷雾）
        // ──────────────────────────────────────────────

        private void GrantNarcissistSunscreens(List<Character> characters)
        {
            if (!_ledger.HasClassInRoom(ClassType.Narcissist)) return;
            int count = Mathf.Max(0, ModConfig.Narcissist.SunscreenCount.Value);
            string prefab = ModConfig.Narcissist.SunscreenItem.Value;
            // An empty prefab name or a count of 0 disables the per-level grant.
            if (count == 0 || string.IsNullOrEmpty(prefab)) return;
            foreach (Character character in characters)
            {
                if (_ledger.GetClass(character) != ClassType.Narcissist) continue;
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id)) continue;
                if (_levelGranted.Contains(id)) continue;          // 本关已发
                if (IsDead(character)) continue;
                // A character whose inventory is not ready is skipped without counting an attempt,
                // so waiting does not use up MaxGrantAttempts.
                if (!HostApi.IsInventoryReady(character)) continue;
                _levelGrantAttempts.TryGetValue(id, out int attempts);
                if (attempts >= MaxGrantAttempts) continue;
                List<string> prefabs = new List<string>();
                // All copies go into a single ForceGiveItemsToInventorySlots call. From this
                // method's view the result is all or nothing, so no partial count is kept.
                for (int i = 0; i < count; i++) prefabs.Add(prefab);
                if (HostApi.ForceGiveItemsToInventorySlots(character, prefabs))
                {
                    // _levelGranted and _levelGrantAttempts are also used by GrantGunnerCannons.
                    // Entries are keyed by id, and each method filters by class first.
                    _levelGranted.Add(id);
                    _levelGrantAttempts.Remove(id);
                    Plugin.Log.LogInfo("[RollOfTheScout] 化妆盒：" + Nick(character) + " 本层强制获得 " + count + " 个" + prefab + "（覆盖物品栏）。");
                }
                else
                {
                    _levelGrantAttempts[id] = attempts + 1;
                    if (attempts == 0) Plugin.Log.LogWarning("[RollOfTheScout] 化妆盒：" + Nick(character) + " 防晒喷雾发放失败，将在后续帧重试。");
                }
            }
        }

        // ──────────────────────────────────────────────
        //  独行长路（独处加成 + 附近困倦）
        // ──────────────────────────────────────────────

        private void TickLoneWolf(List<Character> characters)
        {
            // Both sections use the same frame delta, but each has its own timer, so their
            // intervals are independent.
            float delta = Time.deltaTime;
            // ① 独处每 N 秒额外体力
            float soloInterval = ModConfig.LoneWolf.SoloIntervalSeconds.Value;
            // The timer keeps growing even when the interval is 0 or negative. It is set back to 0
            // when it fires, so any time past the interval is dropped. Example: with an interval
            // of 5, a tick that lands at 5.02 s starts the next count from 0, not from 0.02.
            _loneWolfSoloTimer += delta;
            if (soloInterval > 0f && _loneWolfSoloTimer >= soloInterval)
            {
                _loneWolfSoloTimer = 0f;
                float extra = ModConfig.LoneWolf.SoloExtraStamina.Value;
                float soloRadius = ModConfig.LoneWolf.SoloRadius.Value;
                // The timer is reset before this check, so a zero bonus still uses up the
                // interval.
                if (extra != 0f)
                {
                    foreach (Character character in characters)
                    {
                        if (_ledger.GetClass(character) != ClassType.LoneWolf) continue;
                        if (IsDead(character)) continue;
                        // Only a LoneWolf with no living other player within soloRadius gets the
                        // bonus. The helper clamps the radius to 0.
                        if (HasOtherPlayerWithin(character, soloRadius)) continue;
                        HostApi.BoostExtraStamina(character, extra);
                        // The log multiplies the value by 100, so a config value of 0.05 is shown
                        // as 5.
                        Plugin.Log.LogInfo("[RollOfTheScout] 独行长路：" + Nick(character) + " 半径 " + soloRadius.ToString("0.#") + " 米内无人，额外体力+" + (extra * 100f).ToString("0.#"));
                    }
                }
            }
            // ② 附近玩家让自己困倦
            float drowsyInterval = ModConfig.LoneWolf.NearbyDrowsyInterval.Value;
            _loneWolfDrowsyTimer += delta;
            // This timer follows the same rules as the solo timer: it grows every frame, fires
            // only for a positive interval, and drops any overshoot.
            if (drowsyInterval > 0f && _loneWolfDrowsyTimer >= drowsyInterval)
            {
                _loneWolfDrowsyTimer = 0f;
                float drowsy = ModConfig.LoneWolf.NearbyDrowsy.Value;
                float nearbyRadius = ModConfig.LoneWolf.NearbyRadius.Value;
                if (drowsy != 0f)
                {
                    foreach (Character character in characters)
                    {
                        if (_ledger.GetClass(character) != ClassType.LoneWolf) continue;
                        if (IsDead(character)) continue;
                        // This is the reverse of the solo test: drowsiness is added only when
                        // someone is within nearbyRadius.
                        if (!HasOtherPlayerWithin(character, nearbyRadius)) continue;
                        HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Drowsy, drowsy);
                        Plugin.Log.LogInfo("[RollOfTheScout] 独行长路：" + Nick(character) + " 半径 " + nearbyRadius.ToString("0.#") + " 米内有玩家，困倦+" + (drowsy * 100f).ToString("0.#"));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on the first living character other than self within radius, whatever that
        /// character's class. A negative radius is treated as 0, and a null self gives false.
        /// </summary>
        private static bool HasOtherPlayerWithin(Character self, float radius)
        {
            if (self == null) return false;
            foreach (Character other in HostApi.GetCharactersInRadius(self.Center, Mathf.Max(0f, radius)))
            {
                if (other == null || other == self || IsDead(other)) continue;
                return true;
            }
            return false;
        }

        // ──────────────────────────────────────────────
        //  开炮（本层发放大炮）
        // ──────────────────────────────────────────────

        private void GrantGunnerCannons(List<Character> characters)
        {
            if (!_ledger.HasClassInRoom(ClassType.Gunner)) return;
            int count = Mathf.Max(0, ModConfig.Gunner.LevelCannonCount.Value);
            // A count of 0 or below disables the per-level cannons.
            if (count == 0) return;
            foreach (Character character in characters)
            {
                if (_ledger.GetClass(character) != ClassType.Gunner) continue;
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id)) continue;
                if (_levelGranted.Contains(id)) continue;          // 本层已发
                if (IsDead(character)) continue;
                if (!HostApi.IsInventoryReady(character)) continue; // 背包未就绪时等下一轮
                _levelGrantAttempts.TryGetValue(id, out int attempts);
                // Once the attempt cap is reached, the id is skipped for the rest of the level but
                // is not marked as granted.
                if (attempts >= MaxGrantAttempts) continue;

                _levelGrantGiven.TryGetValue(id, out int given);
                for (int i = given; i < count; i++)
                {
                    // The loop stops at the first failed give, and given carries the successes of
                    // earlier passes, so a retry gives only the rest.
                    if (!HostApi.GiveItemToInventorySlots(character, "ScoutCannonItem", out _)) break;
                    given++;
                }

                // Example: count 3 with only 2 free slots gives 2 cannons, stores given 2 and one
                // attempt, and the next pass tries only the third cannon.
                if (given >= count)
                {
                    _levelGranted.Add(id);
                    _levelGrantAttempts.Remove(id);
                    _levelGrantGiven.Remove(id);
                    Plugin.Log.LogInfo("[RollOfTheScout] 开炮：" + Nick(character) + " 本层获得 " + count + " 个童子军大炮 " + "ScoutCannonItem" + "。");
                }
                else
                {
                    _levelGrantAttempts[id] = attempts + 1;
                    _levelGrantGiven[id] = given;
                    // The warning is logged only on the first failed pass, not on every retry.
                    if (attempts == 0)
                    {
                        Plugin.Log.LogWarning("[RollOfTheScout] 开炮：" + Nick(character) + " 童子军大炮发放失败（物品栏无空位？），将在后续帧重试。");
                    }
                }
            }
        }

        // ──────────────────────────────────────────────
        //  定时开炮
        // ──────────────────────────────────────────────

        private void TickGunnerCannon(List<Character> characters)
        {
            float interval = ModConfig.Gunner.CannonIntervalSeconds.Value;
            int count = Mathf.Max(0, ModConfig.Gunner.CannonCount.Value);
            // A nonpositive interval or a zero count returns before the timer grows, so no time
            // builds up while the feature is off.
            if (interval <= 0f || count == 0) return;
            _gunnerCannonTimer += Time.deltaTime;
            if (_gunnerCannonTimer < interval) return;
            // One shared timer drives every Gunner, and any time past the interval is dropped.
            _gunnerCannonTimer = 0f;
            foreach (Character character in characters)
            {
                if (_ledger.GetClass(character) != ClassType.Gunner) continue;
                if (IsDead(character)) continue;
                // given starts at 0 on every interval and is not carried over, unlike
                // GrantGunnerCannons. Every give is tried even after a failure, so a full
                // inventory just gives fewer cannons.
                int given = 0;
                for (int i = 0; i < count; i++)
                {
                    if (HostApi.GiveItemToInventorySlots(character, "ScoutCannonItem", out _)) given++;
                }
                if (given > 0)
                {
                    Plugin.Log.LogInfo("[RollOfTheScout] 开炮：" + Nick(character) + " 定时获得 " + given + " 个童子军大炮 " + "ScoutCannonItem" + "。");
                }
            }
        }

        // ──────────────────────────────────────────────
        //  炸膛枪（受伤检测，每帧轮询快照）
        // ──────────────────────────────────────────────

        private void PollGunnerInjury(List<Character> characters)
        {
            // This count is read once per call. With 0 the snapshots are still updated every
            // frame, but nothing is given.
            int dynamiteCount = Mathf.Max(0, ModConfig.Gunner.ExplosiveCount.Value);
            foreach (Character character in characters)
            {
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id)) continue;
                // Snapshots are kept for every character with an id, not only for Gunners, so a
                // character who becomes a Gunner already has a baseline.
                bool isGunner = _ledger.GetClass(character) == ClassType.Gunner;
                float now = HostApi.GetStatus(character, CharacterAfflictions.STATUSTYPE.Injury);
                bool hadSnapshot = _gunnerInjurySnapshot.TryGetValue(id, out float before);
                // A first sighting, a non-Gunner or a dead character only records the current
                // value. Injury taken while dead, or before any snapshot exists, never triggers a
                // grant.
                if (!isGunner || !hadSnapshot || IsDead(character))
                {
                    _gunnerInjurySnapshot[id] = now;
                    continue;
                }
                // Only a rise of more than 0.0001 counts as damage. A drop from healing is ignored
                // but still updates the snapshot. Example: a change from 0.20 to 0.35 is a rise of
                // 0.15, which gives dynamiteCount Dynamite, each through GiveItemForceHold.
                if (now - before > 0.0001f && dynamiteCount > 0)
                {
                    int given = 0;
                    for (int i = 0; i < dynamiteCount; i++)
                    {
                        if (HostApi.GiveItemForceHold(character, "Dynamite", out _)) given++;
                    }
                    if (given > 0)
                    {
                        Plugin.Log.LogInfo("[RollOfTheScout] 炸膛：" + Nick(character) + " 受到损伤（" + (before * 100f).ToString("0.#") + " → " + (now * 100f).ToString("0.#") + "），获得炸药 " + given + " 个 " + "Dynamite" + "。");
                    }
                }
                // The snapshot is updated after the grant, so each rise triggers only once and the
                // next frame compares against the new value.
                _gunnerInjurySnapshot[id] = now;
            }
        }

        // ──────────────────────────────────────────────
        //  乐队成员（计数 + 周期 + 转职）
        // ──────────────────────────────────────────────

        private void TickBand(List<Character> characters)
        {
            // The three sections below share this delta but each keeps its own timer.
            float delta = Time.deltaTime;
            // ① 持有乐器计数（每 N 秒）
            float instrumentInterval = ModConfig.Band.InstrumentIntervalSeconds.Value;
            _bandInstrumentTimer += delta;
            // Each section fires on its own timer and drops any overshoot. A nonpositive interval
            // lets the timer grow but never fire.
            if (instrumentInterval > 0f && _bandInstrumentTimer >= instrumentInterval)
            {
                _bandInstrumentTimer = 0f;
                DoBandInstrumentBonus(characters);
            }
            // ② Band 成员共鸣（每 N 秒）
            float groupInterval = ModConfig.Band.GroupIntervalSeconds.Value;
            _bandGroupTimer += delta;
            if (groupInterval > 0f && _bandGroupTimer >= groupInterval)
            {
                _bandGroupTimer = 0f;
                DoBandResonance(characters);
            }
            // ③ 转职判定（每 N 秒）
            float transferInterval = ModConfig.Band.TransferIntervalSeconds.Value;
            _bandTransferTimer += delta;
            if (transferInterval > 0f && _bandTransferTimer >= transferInterval)
            {
                _bandTransferTimer = 0f;
                DoBandTransferChance(characters);
            }
        }

        private void DoBandInstrumentBonus(List<Character> characters)
        {
            float bugle = ModConfig.Band.BugleExtraStamina.Value;
            float scoutmaster = ModConfig.Band.ScoutmasterExtraStamina.Value;
            float magic = ModConfig.Band.MagicExtraStamina.Value;
            foreach (Character character in characters)
            {
                if (_ledger.GetClass(character) != ClassType.Band) continue;
                if (IsDead(character)) continue;
                // Counts are per filled slot, so copies of one instrument in different slots add
                // up, and each slot counts once.
                int bugleCount = CountItemInInventory(character, "Bugle");
                int scoutmasterCount = CountItemInInventory(character, "Bugle_Scoutmaster Variant");
                int magicCount = CountItemInInventory(character, "Bugle_Magic");
                // Example: 2 Bugle at 0.05 each and 1 Bugle_Magic at 0.1 give 0.05 * 2 + 0.1 =
                // 0.2, which the log shows as 20.
                float total = bugleCount * bugle + scoutmasterCount * scoutmaster + magicCount * magic;
                if (total != 0f) HostApi.BoostExtraStamina(character, total);
                // Holding at least one of each of the three instruments also calls GrantSprint on
                // this tick.
                bool allThree = bugleCount > 0 && scoutmasterCount > 0 && magicCount > 0;
                if (allThree) GrantSprint(character, "乐器", true, -1f);
                // Nothing is logged for a Band member who holds no instrument.
                if (bugleCount + scoutmasterCount + magicCount > 0)
                {
                    Plugin.Log.LogInfo("[RollOfTheScout] 乐器：" + Nick(character) + " 身背 小号×" + bugleCount + " 号角×" + scoutmasterCount + " 友谊喇叭×" + magicCount + "，" + "额外体力+" + (total * 100f).ToString("0.#") + (allThree ? "，三种齐全获得一次加速。" : "。"));
                }
            }
        }

        private void DoBandResonance(List<Character> characters)
        {
            float radius = ModConfig.Band.GroupRadius.Value;
            float stamina = ModConfig.Band.GroupExtraStamina.Value;
            float drowsy = ModConfig.Band.GroupClearDrowsy.Value;
            float perBonus = ModConfig.Band.GroupRadiusBonus.Value;
            float cap = ModConfig.Band.GroupRadiusBonusCap.Value;

            foreach (Character character in characters)
            {
                if (_ledger.GetClass(character) != ClassType.Band) continue;
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id)) continue;
                // A dead Band member keeps neighbors at 0. That still writes a 0 bonus below,
                // which clears any bonus left from earlier ticks.
                int neighbors = 0;
                if (!IsDead(character))
                {
                    List<Character> nearby = HostApi.GetCharactersInRadius(character.Center, Mathf.Max(0f, radius));
                    foreach (Character other in nearby)
                    {
                        if (other == null || other == character) continue;
                        if (IsDead(other)) continue;
                        // Only living Band members count as neighbors. Players of other classes
                        // nearby are ignored.
                        if (_ledger.GetClass(other) != ClassType.Band) continue;
                        neighbors++;
                    }
                }
                // Example: perBonus 1.5 and cap 4 with 3 neighbors give min(4.5, 4) = 4 extra
                // metres.
                float bonus = neighbors > 0 ? Mathf.Min(perBonus * neighbors, cap) : 0f;
                // BandRadiusBonusOf returns this per-id bonus, so the Bugle aura radius in
                // OnBandBlowStarted uses the value from the latest resonance tick.
                _bandRadiusBonus[id] = bonus;
                if (neighbors <= 0) continue;
                // Stamina and drowsiness clearing both grow linearly with neighbors. Drowsiness is
                // applied as a negative amount to lower the status.
                if (stamina != 0f) HostApi.BoostExtraStamina(character, stamina * neighbors);
                if (drowsy != 0f) HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Drowsy, -drowsy * neighbors);
                Plugin.Log.LogInfo("[RollOfTheScout] 乐队：" + Nick(character) + " 附近有 " + neighbors + " 名乐队成员，额外体力+"
                                   + (stamina * neighbors * 100f).ToString("0.#") + "、清除困倦"
                                   + (drowsy * neighbors * 100f).ToString("0.#") + "、演奏半径+" + bonus.ToString("0.#") + " 米。");
            }
        }

        private void DoBandTransferChance(List<Character> characters)
        {
            if (!ModConfig.Band.TransferEnabled.Value) return;
            HashSet<string> items = BandTransferItems();
            // An empty item pool disables transfers.
            if (items.Count == 0) return;
            float chance = Mathf.Clamp01(ModConfig.Band.TransferChance.Value);
            float radius = Mathf.Max(0f, ModConfig.Band.TransferRadius.Value);
            // At least one qualifying check is always required, even when the config value is 0 or
            // negative.
            int required = Mathf.Max(1, ModConfig.Band.TransferStreakRequired.Value);

            foreach (Character character in characters)
            {
                // Characters without a photonView are skipped before anything else, and their
                // streak is left unchanged.
                if (character == null || character.photonView == null) continue;
                if (IsDead(character)) continue;
                // Band members are skipped because Band is the target class.
                if (_ledger.GetClass(character) == ClassType.Band) continue;
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id)) continue;
                // A check qualifies when the character carries any listed item and a living Band
                // member other than itself is within radius.
                bool qualifies = PlayerHasAnyInventoryItem(character, items)
                                 && HasOtherBandMemberNearby(character, radius);

                if (!qualifies)
                {
                    // 条件不满足：重置计数
                    _bandTransferStreak[id] = 0;
                    continue;
                }

                // The streak counts qualifying checks in a row. A single check that fails to
                // qualify sets it back to 0.
                _bandTransferStreak.TryGetValue(id, out int streak);
                streak++;
                _bandTransferStreak[id] = streak;

                if (streak < required) continue;       // 连续次数不足
                if (chance <= 0f) continue;
                // Once the streak reaches required, a roll is made on every qualifying check until
                // one hits, and the streak keeps growing past required in the meantime. Example:
                // with required 3 and chance 0.25, checks 1 and 2 only count, and from check 3 on
                // each check has a 25% chance.
                if (UnityEngine.Random.value >= chance) continue;
                ClassType before = _ledger.GetClass(character);
                // If ForceAssign refuses, the streak is kept and the roll is tried again on the
                // next check.
                if (!_ledger.ForceAssign(character, ClassType.Band)) continue;
                // before is read ahead of ForceAssign, so ApplyClassChange and the logs receive
                // the old class.
                ApplyClassChange(character, id, before, ClassType.Band);
                _bandTransferStreak[id] = 0;           // 转职后重置
                Plugin.Log.LogInfo("[RollOfTheScout] 乐队·转职：" + Nick(character) + " 身背乐器且附近有乐队成员（已连续 " + streak + " 次检测），"
                                   + "职业 " + ClassLedger.Describe(before) + " → 乐队成员（" + (chance * 100f).ToString("0.#") + "% 判定命中）。");
                // The toast holds an English line and a Chinese line, joined by a newline.
                ShowToast(Nick(character) + " band reclass: " + ClassLedger.DescribeEnglish(before) + " → Band"
                          + "\n" + Nick(character) + " 乐队·转职：" + ClassLedger.Describe(before) + " → 乐队成员");
            }
        }

        /// <summary>
        /// Rebuilds the cached set only when the raw config string changes. Duplicate entries
        /// collapse into one.
        /// </summary>
        private HashSet<string> BandTransferItems()
        {
            string raw = ModConfig.Band.TransferItems.Value;
            if (raw != _bandTransferItemsRaw)
            {
                _bandTransferItemsRaw = raw;
                _bandTransferItems.Clear();
                foreach (string item in WeightedPicker.ParseList(raw)) _bandTransferItems.Add(item);
            }
            return _bandTransferItems;
        }

        // 判定：物品栏中是否带有转职物品池中的任一物品（按 itemID 查出预制件后比较预制件名）。
        private static bool PlayerHasAnyInventoryItem(Character character, HashSet<string> prefabNames)
        {
            if (character == null || character.player == null) return false;
            if (prefabNames == null || prefabNames.Count == 0) return false;
            ItemSlot[] slots = character.player.itemSlots;
            if (slots == null) return false;
            for (int i = 0; i < slots.Length; i++)
            {
                ItemSlot slot = slots[i];
                if (slot == null || slot.IsEmpty()) continue;
                Item prefab = slot.prefab;
                if (prefab == null) continue;
                // The name compared is that of the database item found by the slot's itemID, not
                // the slot prefab's own name. Slots whose id is not in the database are skipped.
                if (!ItemDatabase.TryGetItem(prefab.itemID, out Item master) || master == null) continue;
                if (prefabNames.Contains(master.gameObject.name)) return true;
            }
            return false;
        }

        // 附近是否有其他乐队成员。
        private bool HasOtherBandMemberNearby(Character character, float radius)
        {
            // The radius is not clamped here. DoBandTransferChance passes a value already floored
            // at 0.
            List<Character> nearby = HostApi.GetCharactersInRadius(character.Center, radius);
            foreach (Character other in nearby)
            {
                if (other == null || other == character) continue;
                if (IsDead(other)) continue;
                if (_ledger.GetClass(other) != ClassType.Band) continue;
                return true;
            }
            return false;
        }

        // ──────────────────────────────────────────────
        //  使用时效果
        // ──────────────────────────────────────────────

        public void OnBandBlowStarted(Character character, string itemName)
        {
            if (!_inRun) return;   // 大厅/Creator 试玩里的 Hook 不生效
            if (character == null) return;
            if (!ModConfig.Band.Enabled.Value) return;
            if (_ledger.GetClass(character) != ClassType.Band) return;
            if (string.IsNullOrEmpty(itemName)) return;
            // Only these three instrument names count. Any other item returns before the blow
            // counter changes.
            if (itemName != "Bugle" && itemName != "Bugle_Scoutmaster Variant" && itemName != "Bugle_Magic") return;
            string id = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(id)) return;
            // Every accepted blow of any of the three instruments raises the count, including
            // blows that the Bugle cooldown later stops.
            _bandBlowCount.TryGetValue(id, out int blows);
            blows++;
            _bandBlowCount[id] = blows;
            int window = ModConfig.Band.DrowsyEveryBlows.Value;
            float drowsy = ModConfig.Band.DrowsyPerBlows.Value;
            // Example: a window of 5 adds drowsiness on blows 5, 10, 15 and so on. A window of 0
            // or less disables it.
            if (window > 0 && drowsy != 0f && blows % window == 0)
            {
                HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Drowsy, drowsy);
                Plugin.Log.LogInfo("[RollOfTheScout] 演奏：" + Nick(character) + " 累计吹响 " + blows + " 次，自身困倦+" + (drowsy * 100f).ToString("0.#"));
            }
            // The horn's self stamina has no cooldown and applies on every horn blow.
            if (itemName == "Bugle_Scoutmaster Variant")
            {
                float self = ModConfig.Band.HornSelfExtraStamina.Value;
                if (self != 0f)
                {
                    HostApi.BoostExtraStamina(character, self);
                    Plugin.Log.LogInfo("[RollOfTheScout] 演奏：" + Nick(character) + " 吹响号角，自身额外体力+" + (self * 100f).ToString("0.#"));
                }
            }
            if (itemName != "Bugle") return;   // 号角/喇叭无冷却
            float cooldown = ModConfig.Band.BlowCooldown.Value;
            // While Time.time is before the stored end time the aura is skipped, but the blow
            // count and drowsiness above have already been applied.
            if (cooldown > 0f && _bandBlowCooldownUntil.TryGetValue(id, out float cooldownUntil)
                && Time.time < cooldownUntil) return;
            // The cooldown starts before the extra-stamina check, so a zero BlowExtraStamina still
            // starts a cooldown.
            if (cooldown > 0f) _bandBlowCooldownUntil[id] = Time.time + cooldown;
            float extra = ModConfig.Band.BlowExtraStamina.Value;
            if (extra == 0f) return;
            // Example: BlowRadius 10 plus a resonance bonus of 4 gives an aura of 14 m.
            float radius = ModConfig.Band.BlowRadius.Value + BandRadiusBonusOf(id);
            // The aura reaches every living character in range except the blower, whatever their
            // class, and adds no drowsiness.
            int affected = ApplyBandAura(character, radius, extra, 0f);
            if (affected > 0)
                Plugin.Log.LogInfo("[RollOfTheScout] 演奏：" + Nick(character) + " 吹响小号，半径 " + radius.ToString("0.#") + " 米内 " + affected + " 名玩家 额外体力+" + (extra * 100f).ToString("0.#"));
        }

        private float BandRadiusBonusOf(string id)
        {
            // An id with no resonance tick recorded yet gets no bonus.
            if (!_bandRadiusBonus.TryGetValue(id, out float bonus)) return 0f;
            return bonus;
        }

        /// <summary>
        /// Counts every living other character in range, even when stamina and drowsy are both 0. A
        /// negative radius is clamped to 0.
        /// </summary>
        private static int ApplyBandAura(Character source, float radius, float stamina, float drowsy)
        {
            if (source == null) return 0;
            List<Character> nearby = HostApi.GetCharactersInRadius(source.Center, Mathf.Max(0f, radius));
            int affected = 0;
            foreach (Character other in nearby)
            {
                if (other == null || other == source) continue;
                if (IsDead(other)) continue;
                if (stamina != 0f) HostApi.BoostExtraStamina(other, stamina);
                if (drowsy != 0f) HostApi.ApplyStatus(other, CharacterAfflictions.STATUSTYPE.Drowsy, drowsy);
                affected++;
            }
            return affected;
        }

        /// <summary>
        /// Resolves the name to its database item once, then counts slots whose prefab has that
        /// itemID. An unknown name gives 0, and each matching slot adds 1.
        /// </summary>
        private static int CountItemInInventory(Character character, string prefabName)
        {
            if (character == null || character.player == null) return 0;
            if (string.IsNullOrEmpty(prefabName)) return 0;
            if (!ItemDatabase.TryGetItem(prefabName, out Item master) || master == null) return 0;
            ItemSlot[] slots = character.player.itemSlots;
            if (slots == null) return 0;
            int count = 0;
            for (int i = 0; i < slots.Length; i++)
            {
                ItemSlot slot = slots[i];
                if (slot == null || slot.IsEmpty()) continue;
                Item prefab = slot.prefab;
                if (prefab != null && prefab.itemID == master.itemID) count++;
            }
            return count;
        }

        public void OnNarcissistSunscreenUsedUp(Character character)
        {
            if (!_inRun) return; // 大厅/Creator 试玩里的 Hook 不生效
            if (character == null) return;
            if (_ledger.GetClass(character) != ClassType.Narcissist) return;
            string id = _ledger.IdOf(character);
            // The guard blocks repeat triggers for the same id within
            // NarcissistSunscreenDedupWindow seconds of the last accepted one. Without an id there
            // is no guard, and every call applies.
            if (!string.IsNullOrEmpty(id))
            {
                if (_narcissistSunscreenGuardUntil.TryGetValue(id, out float guardUntil) && Time.time < guardUntil) return;
                _narcissistSunscreenGuardUntil[id] = Time.time + NarcissistSunscreenDedupWindow;
            }
            float refined = ModConfig.Narcissist.RefinedStamina.Value;
            // Refined stamina applies for any nonzero value, including a negative one.
            if (refined != 0f) HostApi.BoostExtraStamina(character, refined);
            float petrify = ModConfig.Narcissist.ChemicalPetrify.Value;
            // Only a positive petrify value applies petrify, while refined stamina applies
            // whenever it is nonzero.
            if (petrify > 0f) HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Petrify, petrify);
            // The log shows both values, even when one of them was not applied.
            Plugin.Log.LogInfo("[RollOfTheScout] 精致/化学中毒：" + Nick(character) + " 用完 1 瓶防晒喷雾，额外体力+" + (refined * 100f).ToString("0.#") + "、石化+" + (petrify * 100f).ToString("0.#"));
        }

        // 使用的物品是 Narcissist.SunscreenItem 时，触发用完一瓶防晒的效果。
        public void OnNarcissistSunscreenConsumed(Item item, Character character)
        {
            // Matches the database item name for the used item's itemID against the configured
            // name, then hands off to OnNarcissistSunscreenUsedUp, which makes the run, class and
            // dedupe checks.
            if (item == null || character == null) return;
            if (!ModConfig.Narcissist.Enabled.Value) return;
            string prefab = ModConfig.Narcissist.SunscreenItem.Value;
            if (string.IsNullOrEmpty(prefab)) return;
            if (!ItemDatabase.TryGetItem(item.itemID, out Item master) || master == null) return;
            if (master.gameObject.name != prefab) return;
            OnNarcissistSunscreenUsedUp(character);
        }

        // ---------- 防晒状态获得：冷却 + 额外体力 ----------
        public void OnNarcissistSunscreenStatusGained(Character character)
        {
            if (!_inRun) return; // 大厅/Creator 试玩里的 Hook 不生效
            if (character == null) return;
            if (_ledger.GetClass(character) != ClassType.Narcissist) return;
            float extra = ModConfig.Narcissist.SunscreenStatusStamina.Value;
            // A zero bonus returns before the cooldown is touched, so no cooldown starts.
            if (extra == 0f) return;
            string id = _ledger.IdOf(character);
            float cooldown = ModConfig.Narcissist.SunscreenStatusCooldown.Value;
            // The cooldown applies only when it is positive and the id is known. Otherwise every
            // status gain gives the bonus.
            if (cooldown > 0f && !string.IsNullOrEmpty(id))
            {
                if (_narcissistStatusCooldownUntil.TryGetValue(id, out float until) && Time.time < until) return;
                _narcissistStatusCooldownUntil[id] = Time.time + cooldown;
            }
            HostApi.BoostExtraStamina(character, extra);
            Plugin.Log.LogInfo("[RollOfTheScout] 精致：" + Nick(character) + " 获得防晒状态，额外体力+" + (extra * 100f).ToString("0.#"));
        }
    }
}
