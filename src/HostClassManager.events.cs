/*
 * Handles host-side reactions to class events during a run: a cook eating food, stove grants, a
 * pacifist's reach input turned into a kick, a standard bearer planting a checkpoint flag, and the
 * mage's scrolls and spells. Each event entry point checks `_inRun` and the ledger class of the
 * character, then changes statuses through HostApi and logs the result. Several features defer
 * work into shared lists or queues (`_flagPending`, `_magePending`, `_mageContinuous`,
 * `_transientFeeds`). Their tick and drain methods consume that work later by comparing Time.time
 * against stored deadlines, so deferred effects land only while those methods keep being called.
 * Stove grants keep per-player counters keyed by ledger id, so a retry on a later poll picks up
 * where a partial grant stopped.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using Peak.Afflictions;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using ExitGames.Client.Photon;
using Zorro.Core;

namespace RollOfTheScout;
using Player = Photon.Realtime.Player;

public sealed partial class HostClassManager
{
    #region Cook — food safety & injury-stress on item consumed

    /// <summary>
    /// Acts only for a Cook eating an item that has Action_RestoreHunger; the item's CookedAmount
    /// decides between a reward (less hunger and injury, extra stamina) and a penalty (injury,
    /// poison, drowsiness).
    /// </summary>
    public void OnCookItemConsumed(Item item, Character character)
    {
        if (!_inRun || item == null || character == null) return;
        if (_ledger.GetClass(character) != ClassType.Cook) return;
        if (item.GetComponent<Action_RestoreHunger>() == null)
            return;

        // An item cooked at least once counts as cooked; a CookedAmount of 0 goes to the stress
        // branch.
        bool cooked = item.GetData<IntItemData>(DataEntryKey.CookedAmount).Value >= 1;
        if (cooked)
        {
            float hungerReduce = ModConfig.Cook.SafetyHungerReduce.Value;
            float injuryReduce = ModConfig.Cook.SafetyInjuryReduce.Value;
            float stamina = ModConfig.Cook.SafetyStamina.Value;

            // Config values are treated as magnitudes: a positive setting becomes a negative
            // delta, and zero or a negative setting becomes 0. For example, SafetyHungerReduce 0.1
            // gives deltaHunger -0.1, while -0.1 gives 0.
            float deltaHunger = hungerReduce > 0f ? -hungerReduce : 0f;
            float deltaInjury = injuryReduce > 0f ? -injuryReduce : 0f;
            HostApi.ApplyStatusPair(
                character,
                CharacterAfflictions.STATUSTYPE.Hunger, deltaHunger,
                CharacterAfflictions.STATUSTYPE.Injury, deltaInjury);
            // Stamina is granted only for a positive setting, so zero or negative disables it.
            if (stamina > 0f)
                HostApi.BoostExtraStamina(character, stamina);
            // Values are multiplied by 100 for the log, so a setting of 0.15 is shown as 15.
            Plugin.Log.LogInfo($"[RollOfTheScout] 食品安全：{Nick(character)} 食用了烤熟的食物（{item.gameObject.name}），" +
                               $"饥饿-{hungerReduce * 100f:0.#}、损伤-{injuryReduce * 100f:0.#}、额外体力+{stamina * 100f:0.#}。");
        }
        else
        {
            string prefab = PrefabNameOf(item);
            // Uncooked food whose prefab name is on the configured stress blacklist returns with
            // no penalty applied.
            if (NameListContains(ModConfig.Cook.StressBlacklist.Value, ref _cookStressBlacklistRaw, _cookStressBlacklist, prefab))
                return;
            float injury = ModConfig.Cook.StressInjury.Value;
            float poison = ModConfig.Cook.StressPoison.Value;
            float drowsy = ModConfig.Cook.StressDrowsy.Value;
            // Same clamping as the cooked branch, except the positive magnitude is added rather
            // than subtracted.
            float dInjury = injury > 0f ? +injury : 0f;
            float dPoison = poison > 0f ? +poison : 0f;
            float dDrowsy = drowsy > 0f ? +drowsy : 0f;
            HostApi.ApplyStatuses(character,
                CharacterAfflictions.STATUSTYPE.Injury, dInjury,
                CharacterAfflictions.STATUSTYPE.Poison, dPoison,
                CharacterAfflictions.STATUSTYPE.Drowsy, dDrowsy);
            Plugin.Log.LogInfo($"[RollOfTheScout] 创伤应激：{Nick(character)} 食用了未烤熟的食物（{item.gameObject.name}），" +
                               $"损伤+{injury * 100f:0.#}、中毒+{poison * 100f:0.#}、困倦+{drowsy * 100f:0.#}。");
        }
    }

    #endregion

    #region Cook — per-level portable stove grant + post-level stamina/drowsy safety

    /// <summary>
    /// Tries the inventory first, then spawning on the ground. It returns true if either works, so
    /// callers count a ground spawn as a completed grant.
    /// </summary>
    private bool GrantStove(Character character, string reason)
    {
        if (HostApi.GiveItemToInventorySlots(character, "PortableStovetopItem", out _))
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 物品栏获得 1 个便携烤炉。");
            return true;
        }
        // Inventory full — fall back to spawning on the ground at the character's feet.
        if (HostApi.SpawnItemAtFeet(character, "PortableStovetopItem") != null)
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 物品栏已满，便携烤炉改在脚下生成。");
            return true;
        }
        Plugin.Log.LogWarning($"[RollOfTheScout] {reason}：{Nick(character)} 的便携烤炉发放失败（物品栏已满且脚下生成失败）。");
        return false;
    }

    /// <summary>
    /// One-time initial stove grant per MasterChef. `_initialApplied` marks players who are done,
    /// `_initialAttempts` counts failed polls, and `_initialGrantGiven` keeps partial progress.
    /// Example: perCook 2 and the first poll grants 1, giving attempts 1 and given 1; the next
    /// poll's loop starts at i=1 and grants only the remaining stove.
    /// </summary>
    private void EnsureMasterChefStove(List<Character> characters)
    {
        if (!_ledger.HasClassInRoom(ClassType.MasterChef)) return;
        // A negative config value clamps to 0, which turns the grant off.
        int perCook = Mathf.Max(0, ModConfig.MasterChef.InitialStoveCount.Value);
        if (perCook == 0) return;
        foreach (var c in characters)
        {
            if (_ledger.GetClass(c) != ClassType.MasterChef) continue;
            var id = _ledger.IdOf(c);
            // All bookkeeping is keyed by ledger id, so a character without one is skipped.
            if (string.IsNullOrEmpty(id)) continue;
            if (_initialApplied.Contains(id)) continue;
            if (IsDead(c)) continue;
            // A poll where the inventory is not ready returns before the attempt counter is
            // touched, so it does not use up a try.
            if (!HostApi.IsInventoryReady(c)) continue;
            int tries = _initialAttempts.TryGetValue(id, out var t) ? t : 0;
            // Once MaxGrantAttempts failed polls are recorded, this player is skipped on every
            // later poll while the counter remains.
            if (tries >= MaxGrantAttempts) continue;
            _initialGrantGiven.TryGetValue(id, out int granted);
            // GrantStove already falls back to the ground, so a stove is missing here only when
            // both the inventory and the ground spawn fail.
            for (int i = granted; i < perCook; i++)
                if (GrantStove(c, "自带厨具")) granted++;
            // Only a complete grant finishes. A partial one counts as a failed try, and the next
            // poll gives only the stoves still missing.
            if (granted >= perCook) { _initialApplied.Add(id); _initialAttempts.Remove(id); _initialGrantGiven.Remove(id); }
            else { _initialAttempts[id] = tries + 1; _initialGrantGiven[id] = granted; }
        }
    }

    /// <summary>
    /// Per-level counterpart of the MasterChef grant for Cooks, using `_levelGranted`,
    /// `_levelGrantAttempts` and `_levelGrantGiven` with the same partial-resume rule.
    /// </summary>
    private void GrantCookStoves(List<Character> characters)
    {
        if (!_ledger.HasClassInRoom(ClassType.Cook)) return;
        int perCook = Mathf.Max(0, ModConfig.Cook.InitialStoveCount.Value);
        if (perCook == 0) return;
        foreach (var c in characters)
        {
            if (_ledger.GetClass(c) != ClassType.Cook) continue;
            var id = _ledger.IdOf(c);
            if (string.IsNullOrEmpty(id)) continue;
            if (_levelGranted.Contains(id)) continue;
            // Skip cooks that are dead.
            if (IsDead(c)) continue;
            // Skip if the inventory isn't wired up yet; next poll retries (cap at 5).
            if (!HostApi.IsInventoryReady(c)) continue;
            int tries = _levelGrantAttempts.TryGetValue(id, out var t) ? t : 0;
            if (tries >= MaxGrantAttempts) continue;
            _levelGrantGiven.TryGetValue(id, out int granted);
            for (int i = granted; i < perCook; i++)
                if (GrantStove(c, "后勤保障")) granted++;
            if (granted >= perCook)
            {
                _levelGranted.Add(id);
                _levelGrantAttempts.Remove(id);
                _levelGrantGiven.Remove(id);
                Plugin.Log.LogInfo($"[RollOfTheScout] 后勤保障：{Nick(c)} 本层获得 {perCook} 个便携烤炉。");
            }
            else
            {
                _levelGrantAttempts[id] = tries + 1;
                _levelGrantGiven[id] = granted;
                // The warning is logged only on the first failed poll, so repeated retries do not
                // flood the log.
                if (tries == 0)
                    Plugin.Log.LogWarning($"[RollOfTheScout] 后勤保障：{Nick(c)} 便携烤炉发放失败，将在后续帧重试（已发 {granted}/{perCook}）。");
            }
        }
    }

    /// <summary>
    /// Compares the held item's itemID with the stove prefab from ItemDatabase; it returns false if
    /// that prefab cannot be found.
    /// </summary>
    private static bool IsHoldingStove(Character character)
    {
        if (character == null || character.data == null) return false;
        var held = character.data.currentItem;
        if (held == null) return false;
        if (!ItemDatabase.TryGetItem("PortableStovetopItem", out var stove) || stove == null) return false;
        return held.itemID == stove.itemID;
    }

    /// <summary>
    /// True when any character other than the cook within the radius has the Logistician class; a
    /// radius of zero or less always gives false.
    /// </summary>
    private bool HasLogisticianNearby(Character cook, float radius)
    {
        if (cook == null || radius <= 0f) return false;
        var list = HostApi.GetCharactersInRadius(cook.Center, radius);
        foreach (var c in list)
        {
            if (c == null || c == cook) continue;
            if (_ledger.GetClass(c) == ClassType.Logistician) return true;
        }
        return false;
    }

    /// <summary>
    /// True when any character in the radius, the cook included, has hunger strictly above the
    /// threshold. Unlike the Logistician check, there is no guard on the radius.
    /// </summary>
    private static bool HasHungryPlayerNearby(Character cook, float radius, float threshold)
    {
        if (cook == null) return false;
        var list = HostApi.GetCharactersInRadius(cook.Center, radius);
        foreach (var c in list)
        {
            if (c == null) continue;
            if (HostApi.GetStatus(c, CharacterAfflictions.STATUSTYPE.Hunger) > threshold) return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps the CookFoodPool names that resolve in ItemDatabase. If none resolve, it falls back to
    /// every database item with Action_RestoreHunger. It returns null when both come up empty.
    /// </summary>
    private string PickRandomFood()
    {
        var pool = CookFoodPool();
        var valid = new List<string>();
        foreach (var name in pool)
            if (ItemDatabase.TryGetItem(name, out var item) && item != null)
                valid.Add(name);
        if (valid.Count == 0)
        {
            var db = SingletonAsset<ItemDatabase>.Instance;
            if (db != null && db.Objects != null)
            {
                foreach (var item in db.Objects)
                {
                    if (item == null) continue;
                    if (item.GetComponent<Action_RestoreHunger>() == null) continue;
                    valid.Add(item.name);
                }
            }
        }
        if (valid.Count == 0) return null;
        // The integer overload of Random.Range excludes its upper bound, so each index from 0 to
        // Count-1 is equally likely.
        return valid[UnityEngine.Random.Range(0, valid.Count)];
    }

    #endregion

    #region Pacifist — Reach right-click → kick hit/miss stress

    /// <summary>
    /// Replaces the Pacifist's reach with a kick. It checks the per-id cooldown, cancels the reach
    /// on all clients, finds a victim in a forward cone, plays the impact, ragdolls the victim, and
    /// then awards a hit or miss.
    /// </summary>
    public void OnPacifistReachPressed(Character character)
    {
        if (!_inRun) return;
        if (character == null || character.photonView == null) return;
        if (!ModConfig.Pacifist.Enabled.Value) return;
        if (_ledger.GetClass(character) != ClassType.Pacifist) return;
        var id = _ledger.IdOf(character);
        var cooldown = Mathf.Max(0.2f, ModConfig.Pacifist.KickCooldown.Value);
        // The cooldown is stamped before the kick resolves, so a second press inside the window
        // returns before any RPC is sent. Because it is keyed by ledger id, it applies only when
        // the id is present.
        if (!string.IsNullOrEmpty(id))
        {
            if (_pacifistKickCooldownUntil.TryGetValue(id, out var until) && Time.time < until) return;
            _pacifistKickCooldownUntil[id] = Time.time + cooldown;
        }

        // Sent to all clients so the pull is cancelled everywhere before the kick resolves.
        character.photonView.RPC("RPCA_StopReaching", RpcTarget.All);

        float dist = Mathf.Max(0.5f, ModConfig.Pacifist.KickDistance.Value);
        // The angle is the largest allowed deviation from facing. For example, 60 gives cos 0.5,
        // so a player 45° off to the side (dot ≈ 0.71) is inside the cone and one 70° off (dot ≈
        // 0.34) is not.
        float angle = Mathf.Clamp(ModConfig.Pacifist.KickAngle.Value, 1f, 179f);
        var victim = FindPacifistKickVictim(character, dist, angle);

        // The impact RPC fires whether or not anyone is hit.
        character.photonView.RPC("RPCA_KickImpact", RpcTarget.All, character.Center);
        if (victim != null)
        {
            float fallSeconds = Mathf.Max(0f, ModConfig.Pacifist.KickRagdollSeconds.Value);
            // A configured duration of 0 skips the ragdoll, but the hit still counts.
            if (fallSeconds > 0f)
                victim.photonView.RPC("RPCA_Fall", RpcTarget.All, fallSeconds, 0f);
            AwardPacifistHit(character);
            Plugin.Log.LogInfo($"[RollOfTheScout] 和平？：{Nick(character)} 右键踢人（已取消拉人），踢中 {Nick(victim)}。");
        }
        else
        {
            AwardPacifistMiss(character);
            Plugin.Log.LogInfo($"[RollOfTheScout] 和平？：{Nick(character)} 右键踢人（已取消拉人），未踢中玩家。");
        }
    }

    /// <summary>
    /// Facing comes from the hip's forward vector, flattened to the horizontal plane. If that is
    /// nearly zero (the hip pointing straight up or down), it falls back to the transform's
    /// forward, then to world forward. The function returns the nearest living character inside the
    /// cone, comparing squared horizontal distances.
    /// </summary>
    private static Character FindPacifistKickVictim(Character pacifist, float distance, float angle)
    {
        if (pacifist == null) return null;
        var forward = pacifist.refs != null && pacifist.refs.hip != null
            ? pacifist.refs.hip.transform.forward
            : pacifist.transform.forward;
        forward.y = 0f;
        if (forward.sqrMagnitude < 0.0001f)
        {
            forward = pacifist.transform.forward;
            forward.y = 0f;
        }
        if (forward.sqrMagnitude < 0.0001f) forward = Vector3.forward;
        forward.Normalize();

        float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        var nearby = HostApi.GetCharactersInRadius(pacifist.Center, distance);
        Character best = null;
        float bestDist = float.MaxValue;
        foreach (var c in nearby)
        {
            if (c == null || c == pacifist) continue;
            if (IsDead(c)) continue;
            var dir = c.Center - pacifist.Center;
            dir.y = 0f;
            float d2 = dir.sqrMagnitude;
            // A character at nearly the same horizontal spot (d2 ≤ 0.0001) skips the cone test,
            // since no direction can be formed, and still counts as a candidate.
            if (d2 > 0.0001f && Vector3.Dot(forward, dir / Mathf.Sqrt(d2)) < cos) continue;
            if (d2 < bestDist)
            {
                bestDist = d2;
                best = c;
            }
        }
        return best;
    }

    /// <summary>
    /// Any nonzero HitStamina is applied as written, negative values included, unlike the miss path
    /// where the setting is a magnitude to subtract.
    /// </summary>
    private void AwardPacifistHit(Character pacifist)
    {
        if (pacifist == null) return;
        float stamina = ModConfig.Pacifist.HitStamina.Value;
        if (stamina != 0f) HostApi.BoostExtraStamina(pacifist, stamina);
        Plugin.Log.LogInfo($"[RollOfTheScout] 和平？：{Nick(pacifist)} 踢中玩家，额外体力+{stamina * 100f:0.#}。");
        ShowToast($"Pacifism?: {Nick(pacifist)} kicked a player\n和平？：{Nick(pacifist)} 踢中玩家");
    }

    private void AwardPacifistMiss(Character pacifist)
    {
        if (pacifist == null) return;
        float stamina = ModConfig.Pacifist.MissStamina.Value;
        float drowsy = ModConfig.Pacifist.MissDrowsy.Value;
        // MissStamina is a positive magnitude that is negated, so a zero or negative setting
        // leaves stamina alone.
        if (stamina > 0f) HostApi.BoostExtraStamina(pacifist, -stamina);
        if (drowsy > 0f) HostApi.ApplyStatus(pacifist, CharacterAfflictions.STATUSTYPE.Drowsy, drowsy);
        Plugin.Log.LogInfo($"[RollOfTheScout] 和平？：{Nick(pacifist)} 踢人未踢中玩家，额外体力-{stamina * 100f:0.#}、困倦+{drowsy * 100f:0.#}。");
        ShowToast($"Pacifism?: {Nick(pacifist)} missed the kick\n和平？：{Nick(pacifist)} 踢空");
    }

    /// <summary>
    /// Returns the first active character whose PhotonView owner is the given Photon player, or
    /// null if none matches.
    /// </summary>
    public Character FindCharacterOfPlayer(Player owner)
    {
        if (owner == null) return null;
        foreach (var c in HostApi.GetActiveCharacters())
        {
            var pv = c.photonView;
            if (pv == null) continue;
            if (pv.Owner == owner) return c;
        }
        return null;
    }

    #endregion

    #region StandardBearer — checkpoint flag plant → all-player random buffs

    /// <summary>
    /// The cleanse happens at once. The all-player buffs are queued in `_flagPending` with a due
    /// time of now plus EffectDelaySeconds, and TickFlagBearerEffects applies them later.
    /// </summary>
    public void OnCheckpointFlagPlanted(Character planter)
    {
        if (!_inRun) return;
        if (planter == null) return;
        if (_ledger.GetClass(planter) != ClassType.StandardBearer) return;
        CleanseAroundPlanter(planter);
        float delay = Mathf.Max(0f, ModConfig.StandardBearer.EffectDelaySeconds.Value);
        _flagPending.Add(new FlagBearerPending { Planter = planter, ApplyAt = Time.time + delay });
        Plugin.Log.LogInfo($"[RollOfTheScout] 执旗：{Nick(planter)} 插下检查点旗标，{delay:0.#} 秒后为全体存活玩家结算祝福。");
    }

    /// <summary>
    /// A radius of zero or less returns before both the cleanse and the petrify cost. Curse and
    /// petrify are left untouched on the cleansed players.
    /// </summary>
    private void CleanseAroundPlanter(Character planter)
    {
        float radius = Mathf.Max(0f, ModConfig.StandardBearer.CleanseRadius.Value);
        if (radius <= 0f) return;
        bool includeSelf = ModConfig.StandardBearer.CleanseIncludeSelf.Value;
        var list = HostApi.GetCharactersInRadius(planter.Center, radius);
        int touched = 0;
        foreach (var c in list)
        {
            if (c == null) continue;
            if (c.photonView == null) continue;
            if (!includeSelf && c == planter) continue;
            HostApi.ClearNegativeStatuses(c, excludeCurse: true, excludePetrify: true);
            touched++;
        }
        Plugin.Log.LogInfo($"[RollOfTheScout] 执旗：{Nick(planter)} 插旗净化，半径 {radius:0.#} 米内 {touched} 名玩家" +
                           $"（含自身：{(includeSelf ? "是" : "否")}）的负面状态已清除（不含诅咒 / 石化）。");

        // The petrify cost hits the planter whenever the radius is positive, even when
        // CleanseIncludeSelf is off or nobody was cleansed.
        float petrifyCost = ModConfig.StandardBearer.CleanseSelfPetrify.Value;
        if (petrifyCost > 0f)
        {
            HostApi.ApplyStatus(planter, CharacterAfflictions.STATUSTYPE.Petrify, petrifyCost);
            Plugin.Log.LogInfo($"[RollOfTheScout] 执旗：{Nick(planter)} 插旗净化代价，自身石化 +{petrifyCost * 100f:0.#} 点。");
        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not skip entries. A request whose planter no longer exists
    /// is dropped without effect, and a due request is removed before it is applied.
    /// </summary>
    private void TickFlagBearerEffects()
    {
        if (_flagPending.Count == 0) return;
        float now = Time.time;
        for (int i = _flagPending.Count - 1; i >= 0; i--)
        {
            var req = _flagPending[i];
            if (req.Planter == null || req.Planter.photonView == null) { _flagPending.RemoveAt(i); continue; }
            if (now < req.ApplyAt) continue;
            _flagPending.RemoveAt(i);
            ApplyFlagBearerEffects(req.Planter);
        }
    }

    /// <summary>
    /// The minimum count is at least 1 and the maximum at least the minimum. Each living character
    /// gets its own roll: with min 1 and max 3, Range(1, 4) yields 1, 2 or 3 effects.
    /// </summary>
    private void ApplyFlagBearerEffects(Character planter)
    {
        int minCount = Mathf.Max(1, ModConfig.StandardBearer.EffectCountMin.Value);
        int maxCount = Mathf.Max(minCount, ModConfig.StandardBearer.EffectCountMax.Value);
        var all = HostApi.GetActiveCharacters();
        int n = 0;
        foreach (var c in all)
        {
            if (c == null) continue;
            if (c.photonView == null) continue;
            if (IsDead(c)) continue;
            var effects = PickDistinctFlagEffects(UnityEngine.Random.Range(minCount, maxCount + 1));
            foreach (var effect in effects)
                ApplyFlagEffect(c, effect);
            n++;
        }
        Plugin.Log.LogInfo($"[RollOfTheScout] 执旗：{Nick(planter)} 的插旗祝福已结算，作用 {n} 名存活玩家" +
                           $"（每人随机 {minCount}~{maxCount} 种效果）。");
    }

    /// <summary>
    /// Builds a weighted pool of up to three effect keys and draws without replacement by removing
    /// each picked key. A request for 5 is cut to the pool size. The keys must match the cases in
    /// ApplyFlagEffect.
    /// </summary>
    private static List<string> PickDistinctFlagEffects(int count)
    {
        var result = new List<string>();
        if (count <= 0) return result;
        var pool = new List<WeightedItem>();
        if (ModConfig.StandardBearer.StaminaWeight.Value > 0)
            pool.Add(new WeightedItem("无限体力", ModConfig.StandardBearer.StaminaWeight.Value));
        if (ModConfig.StandardBearer.SprintWeight.Value > 0)
            pool.Add(new WeightedItem("加速", ModConfig.StandardBearer.SprintWeight.Value));
        if (ModConfig.StandardBearer.InvincibleWeight.Value > 0)
            pool.Add(new WeightedItem("无敌", ModConfig.StandardBearer.InvincibleWeight.Value));
        if (pool.Count == 0)
        {
            Plugin.Log.LogWarning("[RollOfTheScout] 执旗：三种祝福权重都为 0，本次不施加任何效果。");
            return result;
        }
        int max = Mathf.Min(count, pool.Count);
        for (int i = 0; i < max; i++)
        {
            var picked = WeightedPicker.Pick(pool);
            // An empty pick stops the draw early, so fewer effects than requested may be returned.
            if (string.IsNullOrEmpty(picked)) break;
            result.Add(picked);
            pool.RemoveAll(w => w.PrefabName == picked);
        }
        return result;
    }

    /// <summary>
    /// A key with no matching case does nothing.
    /// </summary>
    private void ApplyFlagEffect(Character character, string effect)
    {
        switch (effect)
        {
            case "无限体力":
                GrantInfiniteStamina(character, "执旗");
                break;
            case "加速":
                GrantSprint(character, "执旗", clearDrowsyAfter: true,
                    clearAmount: ModConfig.StandardBearer.SprintDrowsyClearAmount.Value);
                break;
            case "无敌":
                FeedTransientItem(character, "FortifiedMilk", "执旗");
                break;
        }
    }

    private void FeedTransientItem(Character character, string prefabName, string reason)
    {
        EnqueueTransientFeed(character, prefabName, reason, TransientKind.Generic);
    }

    /// <summary>
    /// The queue is bounded. Once it holds TransientFeedQueueCap requests, new ones are dropped
    /// without a log. The default sprintClearAmount of -1 fails the later greater-than-zero check,
    /// so no drowsy watch is registered.
    /// </summary>
    private void EnqueueTransientFeed(Character character, string prefabName, string reason,
        TransientKind kind, float sprintClearAmount = -1f)
    {
        if (character == null || string.IsNullOrEmpty(prefabName)) return;
        if (_transientFeeds.Count >= TransientFeedQueueCap) return;
        _transientFeeds.Enqueue(new TransientFeed
        {
            Target = character,
            Prefab = prefabName,
            Reason = reason,
            Kind = kind,
            SprintClearAmount = sprintClearAmount,
        });
    }

    /// <summary>
    /// Runs at most TransientFeedsPerFrame requests per call, spreading item spawns over several
    /// frames.
    /// </summary>
    private void DrainTransientFeeds()
    {
        for (int i = 0; i < TransientFeedsPerFrame && _transientFeeds.Count > 0; i++)
            ExecuteTransientFeed(_transientFeeds.Dequeue());
    }

    /// <summary>
    /// Spawns a transient item, feeds it to the target, and schedules its destruction. It then
    /// registers follow-up watches: a FasterBoi effect watch for sprint requests with a positive
    /// clear amount, and a StaminaDrowsyWatch for infinite-stamina requests when
    /// StaminaDrowsyClearAmount is positive.
    /// </summary>
    private void ExecuteTransientFeed(TransientFeed req)
    {
        var character = req.Target;
        if (character == null) return;
        string prefabName = req.Prefab;
        string reason = req.Reason;
        var go = HostApi.SpawnTransientItem(prefabName);
        if (go == null)
        {
            Plugin.Log.LogWarning(req.Kind == TransientKind.PandoraBox
                ? $"[RollOfTheScout] 潘多拉：生成潘多拉魔盒失败，{Nick(character)} 未受影响。"
                : $"[RollOfTheScout] {reason}：生成 {prefabName} 失败，{Nick(character)} 未获得" +
                  (req.Kind == TransientKind.Sprint ? "加速。" : req.Kind == TransientKind.InfiniteStamina ? "无限体力。" : "该效果。"));
            return;
        }
        var item = go.GetComponent<Item>();
        if (item == null)
        {
            // The spawned object cannot be fed without an Item component, so it is removed with
            // PhotonNetwork.Destroy before returning.
            PhotonNetwork.Destroy(go);
            return;
        }
        character.FeedItem(item);
        // The object is destroyed one second later by the DestroyAfter coroutine, not right after
        // feeding.
        StartCoroutine(DestroyAfter(go, 1f));
        if (req.Kind == TransientKind.Sprint && req.SprintClearAmount > 0f)
            RegisterEffectWatch(character, reason, Affliction.AfflictionType.FasterBoi, "加速", req.SprintClearAmount);
        else if (req.Kind == TransientKind.InfiniteStamina
                 && ModConfig.StandardBearer.StaminaDrowsyClearAmount.Value > 0f)
        {
            var id = _ledger.IdOf(character);
            if (!string.IsNullOrEmpty(id))
                _staminaDrowsyWatches[id] = new StaminaDrowsyWatch { Character = character, Reason = reason };
        }
        switch (req.Kind)
        {
            case TransientKind.Sprint:
                Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 获得加速（能量饮料）。");
                break;
            case TransientKind.InfiniteStamina:
                Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 获得无限体力（{prefabName}）。");
                break;
            case TransientKind.PandoraBox:
                Plugin.Log.LogInfo($"[RollOfTheScout] 潘多拉：{Nick(character)} 被施加潘多拉魔盒。");
                break;
            default:
                Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 获得 {prefabName}。");
                break;
        }
    }

    #endregion

    #region Mage — scroll timer, pending spells & continuous effects

    /// <summary>
    /// Runs three stages per call: a scroll timer that accumulates deltaTime, the pending spells
    /// whose due time has passed, and the continuous spell ticks.
    /// </summary>
    private void TickMageEffects(List<Character> characters)
    {
        float dt = Time.deltaTime;
        float scrollInterval = ModConfig.Mage.ScrollIntervalSeconds.Value;

        // --- 每 N 秒：为所有存活的魔法师发放卷轴 ---
        if (scrollInterval <= 0f)
        {
            // Resetting while disabled means re-enabling the interval starts a full countdown.
            _mageScrollTimer = 0f;
        }
        else
        {
            _mageScrollTimer += dt;
            if (_mageScrollTimer >= scrollInterval)
            {
                // The timer resets to 0 instead of subtracting the interval, so overshoot is
                // dropped. With an interval of 30, a frame that reaches 30.02 starts the next
                // count from 0. Every living Mage receives a scroll at the same moment.
                _mageScrollTimer = 0f;
                foreach (var c in characters)
                    if (_ledger.GetClass(c) == ClassType.Mage && !IsDead(c))
                        GiveMageItem(c, ModConfig.Mage.ScrollItem.Value);
            }
        }

        if (_magePending.Count > 0)
        {
            float now = Time.time;
            for (int i = _magePending.Count - 1; i >= 0; i--)
            {
                var req = _magePending[i];
                if (req.Mage == null || req.Mage.photonView == null) { _magePending.RemoveAt(i); continue; }
                if (now < req.ApplyAt) continue;
                _magePending.RemoveAt(i);
                // A due request for a dead mage is discarded, not postponed.
                if (IsDead(req.Mage)) continue;
                if (req.Skeleton)
                    ApplyMageSkeletonChainStep(req);
                else
                    ApplyMageHumanEffect(req.Mage);
            }
        }

        // --- 持续效果：净化 / 治愈 / 反重 每 Interval 秒对半径内玩家再施加一次 ---
        TickMageContinuous();
    }

    /// <summary>
    /// Drops an effect when its mage is gone or dead, or once EndAt has passed. Otherwise it fires
    /// when NextTickAt is reached.
    /// </summary>
    private void TickMageContinuous()
    {
        if (_mageContinuous.Count == 0) return;
        float now = Time.time;
        for (int i = _mageContinuous.Count - 1; i >= 0; i--)
        {
            var fx = _mageContinuous[i];
            if (fx.Mage == null || fx.Mage.photonView == null || IsDead(fx.Mage)) { _mageContinuous.RemoveAt(i); continue; }
            if (now >= fx.EndAt) { _mageContinuous.RemoveAt(i); continue; }
            if (now < fx.NextTickAt) continue;
            // The next tick is scheduled from the current time, not from the previous schedule, so
            // a late frame pushes later ticks back. The interval is floored at
            // ChaosChargedThrowThreshold.
            fx.NextTickAt = now + Mathf.Max(ChaosChargedThrowThreshold, fx.Interval);
            ApplyMageContinuousTick(fx);
        }
    }

    /// <summary>
    /// Dispatches on the effect's Kind; a kind with no matching case does nothing.
    /// </summary>
    private void ApplyMageContinuousTick(MageContinuous fx)
    {
        switch (fx.Kind)
        {
            case "净化":
            {
                // Cleanses players around the caster.
                var list = HostApi.GetCharactersInRadius(fx.Mage.Center, fx.Radius);
                int n = 0;
                // --- 命中"米尔的灵魂"的净化 → 解除对这名宿主的诅咒禁令（维持到本次持续结束后 1 秒） ---
                foreach (var c in list)
                {
                    if (c == null) continue;
                    if (c.photonView == null) continue;
                    if (!fx.IncludeSelf && c == fx.Mage) continue;
                    if (IsDead(c)) continue;
                    if (_ledger.GetClass(c) == ClassType.MilesSoul)
                    {
                        var milesId = _ledger.IdOf(c);
                        if (!string.IsNullOrEmpty(milesId))
                        {
                            float until = fx.EndAt + 1f;
                            _milesCurseAllowUntil.TryGetValue(milesId, out var currentUntil);
                            // Max keeps a longer window already granted by another cleanse from
                            // being shortened.
                            _milesCurseAllowUntil[milesId] = Mathf.Max(currentUntil, until);
                        }
                    }
                    // A fresh array holds -Amount only at MageCurableIndices and zero elsewhere,
                    // so a single SendStatuses call lowers just those statuses.
                    var cleanseDeltas = new float[HostApi.StatusArrayLength];
                    foreach (int idx in MageCurableIndices) cleanseDeltas[idx] = -fx.Amount;
                    HostApi.SendStatuses(c, cleanseDeltas);
                    n++;
                }
                Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·净化：{Nick(fx.Mage)} 为半径 {fx.Radius:0.#} 米内 {n} 名玩家清除负面状态 -{fx.Amount * 100f:0.#}。");
                break;
            }
            case "治愈":
            {
                // Reduces injury of players around the caster.
                var list = HostApi.GetCharactersInRadius(fx.Mage.Center, fx.Radius);
                int n = 0;
                foreach (var c in list)
                {
                    if (c == null) continue;
                    if (c.photonView == null) continue;
                    if (!fx.IncludeSelf && c == fx.Mage) continue;
                    if (IsDead(c)) continue;
                    HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Injury, -fx.Amount);
                    n++;
                }
                Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·治愈：{Nick(fx.Mage)} 为半径 {fx.Radius:0.#} 米内 {n} 名玩家清除损伤 -{fx.Amount * 100f:0.#}。");
                break;
            }
            case "反重":
            {
                // An empty Item setting turns the anti-gravity tick into a no-op.
                if (!string.IsNullOrEmpty(fx.Item))
                {
                    var list = HostApi.GetCharactersInRadius(fx.Mage.Center, fx.Radius);
                    int n = 0;
                    foreach (var c in list)
                    {
                        if (c == null) continue;
                        if (c.photonView == null) continue;
                        if (!fx.IncludeSelf && c == fx.Mage) continue;
                        if (IsDead(c)) continue;
                        // The field spawns 0.6 units below each target's center.
                        SpawnMageAntiSphere(c.Center + Vector3.down * 0.6f);
                        n++;
                    }
                    Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·反重：{Nick(fx.Mage)} 为半径 {fx.Radius:0.#} 米内 {n} 名玩家脚下生成反重力场（{fx.Item}）。");
                }
                break;
            }
        }
    }

    #endregion
}
