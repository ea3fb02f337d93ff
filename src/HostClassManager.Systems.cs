/*
 * Runs the host-side class mechanics of a partial manager: alchemist zombie spawning and pickup
 * conversion, the trickster's candy rounds, tricks, pickup swaps and cavities, the saint's
 * teaching and fall penalty, and the lost-soul class's curse bookkeeping and scoutmaster spawns.
 * Pickup hooks return a result enum plus an out prefab name, and the caller carries out the keep,
 * vanish, give or replace. Per-frame tick methods take the current character list and drain
 * time-ordered pending lists that the trickster methods fill. The curse record, pending-reduction
 * and fix-state dictionaries keyed by ledger id are shared by RecordMilesCurse, ReduceMilesCurse
 * and OnMilesSoulNewLevel. Every class check goes through _ledger first.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Zorro.Core;

namespace RollOfTheScout;

/// <summary>HostClassManager 的题材机制部分：禁忌炼成的僵尸生成与拾取处理、捣蛋鬼发糖 / 捣蛋 / 拾取变糖 / 蛀牙、
/// 圣人君子教诲 / 跌落神坛、众魂阻挠的诅咒记录与童军领队生成。</summary>
public sealed partial class HostClassManager
{
    // ================ 禁忌炼成：生成蘑菇僵尸 ================
    /// <summary>
    /// 生成一只立即活动的蘑菇僵尸：依次尝试配置的僵尸物品名与内置的蘑菇僵尸预制体名；
    /// 生成物不是僵尸则销毁，否则清零醒来时间并直接切到 Chasing。
    /// </summary>
    private void SpawnAlchemistZombieAt(Vector3 position)
    {
        // 名字候选（按优先级挨个试）：显式配置的禁止物品名 → 内置的蘑菇僵尸预制体名。
        var candidates = new List<string>();
        // An empty or null configured name is skipped, so only the built-in prefab names are
        // tried.
        var forbidden = ModConfig.Alchemist.ForbiddenZombieItem.Value;
        if (!string.IsNullOrEmpty(forbidden))
        {
            candidates.Add(forbidden);
        }
        candidates.Add("MushroomZombie");
        candidates.Add("MushroomZombie_Player");
        candidates.Add("0_Items/MushroomZombie");
        // The candidate array is ordered by priority; a null result means none of the names
        // produced an object.
        var go = SpawnMagePrefab(candidates.ToArray(), position, UnityEngine.Random.rotation);
        if (go == null)
        {
            Plugin.Log.LogWarning($"[RollOfTheScout] 禁忌炼成：僵尸生成失败（找不到已注册的僵尸预制体）。");
            return;
        }
        var mz = go.GetComponent<MushroomZombie>();
        if (mz == null)
        {
            // 不是僵尸预制体：直接销毁
            Photon.Pun.PhotonNetwork.Destroy(go);
            return;
        }
        // 清零醒来时间，确保落地的当帧即活动
        mz.initialWakeUpTime = 0f;
        // 预制体带 Character 组件时：清掉跌落 / 布娃娃状态，交给僵尸自身驱动
        var character = go.GetComponent<Character>();
        if (character != null)
        {
            // Falling and ragdoll control are cleared so the zombie's own state machine drives the
            // body instead of physics.
            character.data.fallSeconds = 0f;
            character.data.currentRagdollControll = 0f;
            character.refs.animations.ResetForceSpeed();
            character.refs.ragdoll.ToggleKinematic(false);
        }
        // Forcing Chasing skips any waiting or wake-up state, so the zombie pursues on the frame
        // it appears.
        mz.currentState = MushroomZombie.State.Chasing;
    }

    // ================ 炼金术士：可食用物品消除 / 等价交换 ================
    //
    // 规则（玩家拾取时立刻处理）：
    //   1) 可食用物品（非工具、不在豁免名单）：受 DrainCooldownSeconds 冷却控制，消除后物品消失。
    //   2) 工具：受 EquivCooldownSeconds 冷却控制，先随机施加状态，再等价交换为配置的转化目标；
    //      转化目标为 Stone 时累计计数，达到 SageThreshold 改为贤者之石抽取。
    public AlchemistPickupResult OnAlchemistPickup(Item item, Character character, out string givePrefab)
    {
        // The out value is only set on the Give paths; every Keep and Vanish return leaves it
        // null.
        givePrefab = null;
        // Guards run from cheapest to most specific; any failure means the item is left on the
        // ground untouched.
        if (!_inRun) return AlchemistPickupResult.Keep;
        if (!ModConfig.General.Enabled.Value || !ModConfig.Alchemist.Enabled.Value) return AlchemistPickupResult.Keep;
        if (item == null || character == null || IsDead(character)) return AlchemistPickupResult.Keep;
        if (_ledger.GetClass(character) != ClassType.Alchemist) return AlchemistPickupResult.Keep;
        var playerId = _ledger.IdOf(character);
        if (string.IsNullOrEmpty(playerId)) return AlchemistPickupResult.Keep;

        var prefab = PrefabNameOf(item);
        if (string.IsNullOrEmpty(prefab)) return AlchemistPickupResult.Keep;

        var state = GetOrCreateAlchemistState(playerId);

        // 有空物品栏才拾取：满物品无法放下则 Keep，保留地面。
        if (!HostApi.CanAcceptPickup(character)) return AlchemistPickupResult.Keep;

        var isTool = IsAlchemistTool(prefab);
        // 工具在等价交换冷却中：保持原样
        if (isTool && state.NextEquivAt > Time.time) return AlchemistPickupResult.Keep;

        // 可食用物品消除：受消除冷却控制，成功后物品消失
        var isEdible = IsEdibleItem(item)
                       || NameListContains(ModConfig.Alchemist.DrainExtraEdibleItems.Value, ref _alchemistExtraEdibleRaw, _alchemistExtraEdible, prefab);
        // Tools are excluded even if they are also edible, so an item takes at most one of the two
        // branches.
        var drainable = !isTool && isEdible && !NameListContains(ModConfig.Alchemist.DrainExemptItems.Value, ref _alchemistExemptRaw, _alchemistExempt, prefab);
        if (drainable)
        {
            if (state.NextDrainAt > Time.time) return AlchemistPickupResult.Keep;
            // The drain cooldown is stamped before the drain runs; a negative configured value is
            // clamped to zero, meaning no cooldown.
            state.NextDrainAt = Time.time + Mathf.Max(0f, ModConfig.Alchemist.DrainCooldownSeconds.Value);
            DoAlchemistDrain(character, prefab, state);
            return AlchemistPickupResult.Vanish;
        }

        // A non-tool that is not drainable, or an edible item on the exempt list, falls through to
        // here and is kept.
        if (!isTool) return AlchemistPickupResult.Keep;

        // 等价交换冷却（AlchemistEquivCooldownSeconds）
        if (state.NextEquivAt > Time.time) return AlchemistPickupResult.Keep;
        // The exchange cooldown is stamped before the target is resolved, so a failed or same-item
        // resolution below still uses up the cooldown and the random status has already been
        // applied.
        state.NextEquivAt = Time.time + Mathf.Max(0f, ModConfig.Alchemist.EquivCooldownSeconds.Value);

        // 等价交换前先随机施加状态
        ApplyAlchemistRandomStatus(character);

        var target = PickAlchemistConversionTarget();
        if (string.IsNullOrEmpty(target))
        {
            Plugin.Log.LogWarning($"[RollOfTheScout] 等价交换：{Nick(character)} 拾取的 {prefab} 未能解析出转化目标（检查转换物品配置），保持原样。");
            return AlchemistPickupResult.Keep;
        }
        // Converting an item into itself is treated as no conversion, so the pickup is kept rather
        // than replaced by an identical copy.
        if (string.Equals(target, prefab, StringComparison.OrdinalIgnoreCase))
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] 等价交换：{Nick(character)} 拾取的 {prefab} 转化结果与本身相同，保持原样。");
            return AlchemistPickupResult.Keep;
        }

        // 贤者之石：转化目标为 Stone 时累计，到阈值则改为贤者之石抽取
        var sageThreshold = ModConfig.Alchemist.SageThreshold.Value;
        // A threshold of zero or less turns the sage counter off entirely. Example with a
        // threshold of 3: the first two Stone results give Stone normally, and the third resets
        // the count to 0 and returns the sage roll result instead.
        if (sageThreshold > 0 && string.Equals(target, "Stone", StringComparison.OrdinalIgnoreCase))
        {
            state.StoneCount++;
            if (state.StoneCount >= sageThreshold)
            {
                state.StoneCount = 0;
                // DoAlchemistSageRoll 通过 givePrefab 输出实际给出的物品
                return DoAlchemistSageRoll(character, out givePrefab);
            }
        }

        // The caller is expected to give this prefab in place of the picked-up tool when the
        // result is Give.
        givePrefab = target;

        Plugin.Log.LogInfo($"[RollOfTheScout] 等价交换：{Nick(character)} 拾取的 {prefab} 被转化为 {target}。");
        return AlchemistPickupResult.Give;
    }

    // ================ 捣蛋鬼：发糖 / 捣蛋 / 拾取变糖 / 蛀牙 ================
    //
    // Tick（Host 侧主循环，每帧调用）：
    //   1) 推进额外潘多拉延迟队列 / 串行转移队列（TrickTransferIntervalSeconds）；
    //   2) 房间里没有捣蛋鬼时不发糖；
    //   3) 每 SugarIntervalSeconds 秒一轮，对每个捣蛋鬼半径内的其他存活玩家：
    //        · 有空物品栏 → 发放配置池里一个随机糖果，捣蛋鬼按发出的份数获得 SugarSelfStaminaPerPlayer 额外体力；
    //        · 物品栏满 → 捣蛋：目标受 TrickDrowsy 困倦，捣蛋鬼自己受 TrickSelfDrowsy 困倦，
    //          按 TrickTransferChance 转移一个随机物品，否则排入一串潘多拉。
    // ================================================================

    void TickTrickster(List<Character> characters)
    {
        // The pending queues are advanced only while both switches are on, so disabling the class
        // freezes queued transfers and Pandora boxes until it is enabled again.
        if (!ModConfig.General.Enabled.Value || !ModConfig.Trickster.Enabled.Value) return;

        TickTricksterPendingPandora();
        TickTricksterPendingTransfers();

        // The queues drain before this check, so tricks already queued still resolve after the
        // last trickster leaves the room.
        if (!_ledger.HasClassInRoom(ClassType.Trickster)) return;
        var interval = ModConfig.Trickster.SugarIntervalSeconds.Value;
        // 间隔 ≤ 0：关闭发糖循环并清零计时器
        if (interval <= 0f)
        {
            _tricksterSugarTimer = 0f;
            return;
        }

        // The timer is reset to zero instead of having the interval subtracted, so overshoot is
        // dropped. With a 10 s interval, a frame that lands on 10.03 starts the next round from 0.
        _tricksterSugarTimer += Time.deltaTime;
        if (_tricksterSugarTimer < interval) return;
        _tricksterSugarTimer = 0f;

        // Every living trickster in the list runs its own round on the same tick.
        foreach (var c in characters)
        {
            if (_ledger.GetClass(c) != ClassType.Trickster) continue;
            if (IsDead(c)) continue;
            DoTricksterSugar(c);
        }
    }

    /// <summary>
    /// 一轮「半径内小吃」：对捣蛋鬼半径内所有非自己的存活玩家依次结算：
    /// 物品栏有空位 → 塞糖 + 自己额外体力 +N×（按实际发出的糖果数）；
    /// 满了 → 捣蛋（双方困倦 + 概率转移物品，否则潘多拉）。
    /// </summary>
    void DoTricksterSugar(Character trickster)
    {
        var radius = Mathf.Max(0f, ModConfig.Trickster.SugarRadius.Value);
        var sugarPerPlayer = ModConfig.Trickster.SugarSelfStaminaPerPlayer.Value;
        var drowsyOnVictim = ModConfig.Trickster.TrickDrowsy.Value;
        var drowsyOnSelf = ModConfig.Trickster.TrickSelfDrowsy.Value;

        // The radius is clamped to zero or more; the trickster's own entry in the result is
        // skipped below.
        var nearby = HostApi.GetCharactersInRadius(trickster.Center, radius);
        int sugared = 0;
        int tricked = 0;
        foreach (var victim in nearby)
        {
            if (victim == null) continue;
            if (victim == trickster) continue;            // 不作用到自己
            if (IsDead(victim)) continue;                 // 死亡玩家无效

            // The branch depends only on a free slot. A failed candy give is logged and skipped
            // rather than turned into a trick, so it counts as neither sugared nor tricked.
            if (HostApi.HasEmptyItemSlot(victim))
            {
                // —— 物品栏有空：发糖果 ——
                var candy = PickTricksterCandy();
                if (!string.IsNullOrEmpty(candy) && HostApi.GiveItemToInventorySlots(victim, candy, out _))
                {
                    sugared++;
                }
                else
                {
                    Plugin.Log.LogWarning($"[RollOfTheScout] 发糖：{Nick(victim)} 有空物品栏但糖果发放失败，本次跳过（不转为捣蛋）。");
                }
            }
            else
            {
                // —— 物品栏满：捣蛋（双方困倦 + 概率转移 / 潘多拉） ——
                tricked++;
                // Drowsiness is applied to both sides per tricked player, so the trickster's own
                // drowsiness stacks with each full-inventory victim in the round.
                if (drowsyOnVictim > 0f)
                {
                    HostApi.ApplyStatus(victim, CharacterAfflictions.STATUSTYPE.Drowsy, drowsyOnVictim);
                }
                if (drowsyOnSelf > 0f)
                {
                    HostApi.ApplyStatus(trickster, CharacterAfflictions.STATUSTYPE.Drowsy, drowsyOnSelf);
                }

                DoTricksterTrick(trickster, victim);
            }
        }

        // 按实际发出的糖果数给捣蛋鬼加额外体力
        if (sugarPerPlayer > 0f && sugared > 0)
        {
            // One boost for the whole round. With 0.05 per player and 3 candies given, the
            // trickster gets 0.15.
            HostApi.BoostExtraStamina(trickster, sugarPerPlayer * sugared);
        }

        // Rounds that touched nobody are not logged; the logged self-drowsiness is the per-victim
        // value times the tricked count.
        if (sugared == 0 && tricked == 0) return;
        Plugin.Log.LogInfo($"[RollOfTheScout] 发糖：{Nick(trickster)} 半径 {radius:0.#} 米内发放糖果 {sugared} 人、" +
                           $"捣蛋 {tricked} 人（自身困倦 +{drowsyOnSelf * tricked * 100f:0.#}）。");
    }

    /// <summary>
    /// 捣蛋（某玩家物品栏已排满时触发）：
    /// 按 <see cref="ModConfig.Trickster.TrickTransferChance"/> 的概率把 victim 身上一个随机物品排入转移队列，
    /// 与上一次转移至少相隔 <see cref="ModConfig.Trickster.TrickTransferIntervalSeconds"/> 秒；
    /// 否则给 victim 排入 <see cref="ModConfig.Trickster.TrickPandoraCount"/> 个潘多拉，
    /// 间隔 <see cref="ModConfig.Trickster.TrickPandoraIntervalSeconds"/> 秒，并发出提示。
    /// </summary>
    void DoTricksterTrick(Character trickster, Character victim)
    {
        // Each trick rolls once: below the clamped chance it queues an item transfer, otherwise a
        // Pandora series.
        var transferChance = Mathf.Clamp01(ModConfig.Trickster.TrickTransferChance.Value);
        if (UnityEngine.Random.value < transferChance)
        {
            var interval = Mathf.Max(0f, ModConfig.Trickster.TrickTransferIntervalSeconds.Value);
            // Transfers are spaced from the later of now and the last scheduled slot. With a 2 s
            // interval, three tricks at time 10 get ApplyAt 10, 12 and 14, so ApplyAt never
            // decreases along the list.
            var nextAt = Mathf.Max(Time.time, _tricksterNextTransferAt);
            _tricksterNextTransferAt = nextAt + interval;
            _tricksterTransferPending.Add(new TricksterTransferPending
            {
                From = victim, To = trickster, ApplyAt = nextAt
            });
            // A transfer trick shows no notice here; the notice comes from TransferOneRandomItem
            // when the item actually moves.
            return;
        }

        // A count of zero or less makes the non-transfer outcome do nothing, with no notice shown.
        var pandoraCount = ModConfig.Trickster.TrickPandoraCount.Value;
        if (pandoraCount <= 0) return;
        var pandoraInterval = Mathf.Max(0f, ModConfig.Trickster.TrickPandoraIntervalSeconds.Value);
        for (int i = 0; i < pandoraCount; i++)
        {
            // With 3 boxes and a 1.5 s interval, ApplyAt is now, now+1.5 and now+3; the first is
            // delivered on the next queue tick.
            _tricksterPandoraPending.Add(new TricksterPandoraPending { Target = victim, ApplyAt = Time.time + i * pandoraInterval });
        }
            
        ShowTricksterNotice(trickster, victim, $"Trickster {Nick(trickster)} hit {Nick(victim)} with a super Pandora trick!\n捣蛋鬼 {Nick(trickster)} 对 {Nick(victim)} 施加了超级潘多拉捣蛋！");
    }

    /// <summary>推进捣蛋鬼延时转移队列（串行，TrickTransferIntervalSeconds）：到期逐个执行 victim→trickster 的物品转移，避免插队。</summary>
    void TickTricksterPendingTransfers()
    {
        // Because DoTricksterTrick appends in non-decreasing ApplyAt order, only the head needs
        // checking, and the loop stops at the first entry that is not yet due.
        if (_tricksterTransferPending.Count == 0) return;
        var now = Time.time;
        while (_tricksterTransferPending.Count > 0 && now >= _tricksterTransferPending[0].ApplyAt)
        {
            var p = _tricksterTransferPending[0];
            _tricksterTransferPending.RemoveAt(0);
            // Entries whose characters have gone null are dropped without delaying the rest of the
            // queue.
            if (p == null || p.From == null || p.To == null) continue;
            TransferOneRandomItem(p.From, p.To);
        }
    }

    /// <summary>推进捣蛋鬼额外潘多拉延迟队列（每次间隔 TrickPandoraIntervalSeconds 秒的队列）。</summary>
    void TickTricksterPendingPandora()
    {
        // Unlike the transfer queue this list is not assumed to be sorted, so every entry is
        // checked each tick.
        if (_tricksterPandoraPending.Count == 0) return;
        var now = Time.time;
        // Iterating backward lets RemoveAt drop entries without skipping the next index; due
        // entries from the same tick are delivered last-added first.
        for (int i = _tricksterPandoraPending.Count - 1; i >= 0; i--)
        {
            var p = _tricksterPandoraPending[i];
            if (p == null || p.Target == null) { _tricksterPandoraPending.RemoveAt(i); continue; }  // 目标离线 / 为 null：丢弃条目
            if (now < p.ApplyAt) continue;
            GrantPandoraBox(p.Target);
            _tricksterPandoraPending.RemoveAt(i);                                             // 潘多拉送达后移除条目
        }
    }

    /// <summary>
    /// 把 <paramref name="from"/> 物品栏（只扫前 3 格）随机取一个非空物品，转移给 <paramref name="to"/>
    /// （物品栏优先，其次背包，最后生成在其脚下）。
    /// </summary>
    void TransferOneRandomItem(Character from, Character to)
    {
        if (from == null || to == null) return;
        var p = from.player;
        if (p == null || p.itemSlots == null) return;

        // Only the first three slots are considered, or fewer if the array is shorter.
        var slotCount = Mathf.Min(3, p.itemSlots.Length);
        // 蓄水池抽样选一个非空槽
        int picked = -1, nonEmpty = 0;
        for (int i = 0; i < slotCount; i++)
        {
            var s = p.itemSlots[i];
            if (s == null || s.IsEmpty()) continue;
            nonEmpty++;
            // Reservoir sampling gives each non-empty slot an equal chance in one pass. With two
            // filled slots, the first is picked, then replaced with probability 1/2.
            if (UnityEngine.Random.Range(0, nonEmpty) == 0) picked = i;
        }
        // Only empty or null slots were seen, so nothing is removed.
        if (picked < 0)
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] 捣蛋·转移：{Nick(from)} 的物品栏没有可转移的物品。");
            return;
        }
        var item = p.itemSlots[picked].prefab;

        var prefab = PrefabNameOf(item);
        // The name is resolved before the slot is emptied, so an unnamed item is never taken from
        // the victim.
        if (string.IsNullOrEmpty(prefab)) return;

        // 先移除对方的物品
        p.EmptySlot(Optionable<byte>.Some((byte)picked), true);

        // 优先给予目标的物品栏，否则放入背包，最后生成在目标脚下
        if (HostApi.GiveItemToInventorySlots(to, prefab, out _))
        {
            // Inventory slots, then backpack, then the ground: the item is placed on one of the
            // three paths, so it is not lost once removed.
            Plugin.Log.LogInfo($"[RollOfTheScout] 捣蛋·转移：{Nick(from)} 的物品 {prefab} 被转交给 {Nick(to)}。");
        }
        else if (HostApi.TryGiveItemToBackpack(to, prefab))
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] 捣蛋·转移：{Nick(from)} 的物品 {prefab} 转交 {Nick(to)} 时物品栏已满，已放入其背包。");
        }
        else
        {
            // 物品栏与背包都放不下：生成在其脚下
            HostApi.SpawnItemAtFeet(to, prefab);
            Plugin.Log.LogInfo($"[RollOfTheScout] 捣蛋·转移：{Nick(from)} 的物品 {prefab} 转交 {Nick(to)} 时物品栏与背包均已满，改为生成在其脚下。");
        }

        // 提示：「捣蛋鬼 X 抢走了 Y 的 Z！」
        TricksterItemNames(item, prefab, out var itemNameEn, out var itemNameZh);
        // The notice treats the receiving trickster as the actor and the victim as the target,
        // matching DoTricksterTrick's notice argument order.
        ShowTricksterNotice(to, from, $"Trickster {Nick(to)} stole {Nick(from)}'s {itemNameEn}!\n捣蛋鬼 {Nick(to)} 抢走了 {Nick(from)} 的 {itemNameZh}！");
    }

    /// <summary>按权重随机出一个糖果预制体名（配置池 × 各权重；权重 ≤ 0 的不进池，池空则回退默认糖果）。</summary>
    string PickTricksterCandy()
    {
        // The name list is reparsed only when the config string changes; the weighted pool is
        // rebuilt on every call so weight edits apply immediately.
        RefreshTricksterCandyNames();

        _tricksterCandyPool.Clear();
        foreach (var c in _tricksterCandyNames)
        {
            // Only the three built-in candy names have configurable weights; any other configured
            // name gets weight 1.
            int weight =
                string.Equals(c, "TrailMix", StringComparison.OrdinalIgnoreCase)
                    ? ModConfig.Trickster.CandyWeightTrailMix.Value
                :
                string.Equals(c, "Marshmallow", StringComparison.OrdinalIgnoreCase)
                    ? ModConfig.Trickster.CandyWeightMarshmallow.Value
                :
                string.Equals(c, "Lollipop", StringComparison.OrdinalIgnoreCase)
                    ? ModConfig.Trickster.CandyWeightLollipop.Value
                : 1;
            if (weight > 0) _tricksterCandyPool.Add(new WeightedItem(c, weight));
        }
        // When every weight is zero or negative, the three defaults come back with weights forced
        // to at least 1, so a pick always has something to choose.
        if (_tricksterCandyPool.Count == 0)
        {
            // 池空 / 全 0：兜底默认糖果（保持发糖循环不停）
            _tricksterCandyPool.Add(new WeightedItem("TrailMix", Mathf.Max(1, ModConfig.Trickster.CandyWeightTrailMix.Value)));
            _tricksterCandyPool.Add(new WeightedItem("Marshmallow", Mathf.Max(1, ModConfig.Trickster.CandyWeightMarshmallow.Value)));
            _tricksterCandyPool.Add(new WeightedItem("Lollipop", Mathf.Max(1, ModConfig.Trickster.CandyWeightLollipop.Value)));
        }

        return WeightedPicker.Pick(_tricksterCandyPool);
    }

    /// <summary>配置串变化时重新解析糖果池名单；解析为空则使用默认三种糖果。</summary>
    void RefreshTricksterCandyNames()
    {
        var raw = ModConfig.Trickster.CandyPool.Value;
        // The raw string is cached, and an unchanged value skips parsing and the list rebuild.
        if (raw == _tricksterCandyNamesRaw) return;
        _tricksterCandyNamesRaw = raw;
        _tricksterCandyNames.Clear();
        var names = WeightedPicker.ParseList(raw);
        // An empty or unparsable pool setting falls back to the three default candies, so the name
        // list is never empty after a refresh.
        if (names.Count == 0)
        {
            names.Add("TrailMix");
            names.Add("Marshmallow");
            names.Add("Lollipop");
        }
        _tricksterCandyNames.AddRange(names);
    }

    /// <summary>
    /// 捣蛋鬼拾取可食用物品时，按 PickupCandyChance 的概率替换为随机糖果（黑名单内的物品不替换）。
    /// </summary>
    public TricksterPickupResult OnTricksterPickup(Item item, Character character, out string candyPrefab)
    {
        candyPrefab = null;
        if (!_inRun) return TricksterPickupResult.Keep;
        if (!ModConfig.General.Enabled.Value || !ModConfig.Trickster.Enabled.Value) return TricksterPickupResult.Keep;
        if (item == null || character == null || IsDead(character)) return TricksterPickupResult.Keep;
        if (_ledger.GetClass(character) != ClassType.Trickster) return TricksterPickupResult.Keep;

        // A chance of zero, or a negative value after clamping, disables the swap before any item
        // inspection.
        var chance = Mathf.Clamp01(ModConfig.Trickster.PickupCandyChance.Value);
        if (chance <= 0f) return TricksterPickupResult.Keep;

        var prefab = PrefabNameOf(item);
        if (string.IsNullOrEmpty(prefab)) return TricksterPickupResult.Keep;
        if (!IsTricksterEdibleItem(item)) return TricksterPickupResult.Keep;
        if (NameListContains(ModConfig.Trickster.PickupCandyBlacklist.Value, ref _tricksterPickupBlacklistRaw, _tricksterPickupBlacklist, prefab))
            return TricksterPickupResult.Keep;
        // The random roll comes before the capacity check, so a full inventory still keeps the
        // item even when the roll succeeds.
        if (UnityEngine.Random.value >= chance) return TricksterPickupResult.Keep;
        if (!HostApi.CanAcceptPickup(character)) return TricksterPickupResult.Keep;

        var candy = PickTricksterCandy();
        if (string.IsNullOrEmpty(candy)) return TricksterPickupResult.Keep;

        // The caller is expected to give this candy in place of the picked-up item when the result
        // is Replace.
        candyPrefab = candy;
        Plugin.Log.LogInfo($"[RollOfTheScout] 拾取变糖：{Nick(character)} 拾取的可食用物品 {prefab} 被替换为 {candy}。");
        return TricksterPickupResult.Replace;
    }

    /// <summary>
    /// 捣蛋鬼吃下蛀牙名单里的食物：追加 CavityInjury 损伤（同一玩家 0.5 秒内只结算一次）。
    /// </summary>
    public void OnTricksterItemConsumed(Item item, Character character)
    {
        if (!_inRun) return;
        if (item == null || character == null) return;
        // Unlike the pickup hook, this does not check the class or global enabled switches or
        // whether the eater is dead.
        if (_ledger.GetClass(character) != ClassType.Trickster) return;

        var injury = ModConfig.Trickster.CavityInjury.Value;
        if (injury <= 0f) return;

        var prefab = PrefabNameOf(item);
        if (string.IsNullOrEmpty(prefab)) return;
        if (!NameListContains(ModConfig.Trickster.CavityItems.Value, ref _tricksterCavityRaw, _tricksterCavity, prefab)) return;

        var playerId = _ledger.IdOf(character);
        if (!string.IsNullOrEmpty(playerId))
        {
            // The guard is keyed by ledger id, so duplicate consume events inside the dedup window
            // add injury only once. Players with no id skip the guard and are never deduplicated.
            if (_tricksterEatGuardUntil.TryGetValue(playerId, out var guardUntil) && Time.time < guardUntil) return;
            _tricksterEatGuardUntil[playerId] = Time.time + TricksterEatDedupWindow;
        }

        HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Injury, injury);
        Plugin.Log.LogInfo($"[RollOfTheScout] 蛀牙：{Nick(character)} 食用了 {prefab}，损伤+{injury * 100f:0.#}");
    }

    // ================ 圣人君子：教诲 / 跌落神坛 ================

    /// <summary>教诲：给圣人半径内其他存活玩家加额外体力与困倦（两项都为 0 时不做）。</summary>
    void DoSaintTeach(Character saint)
    {
        var stamina = ModConfig.Saint.TeachStamina.Value;
        var drowsy = ModConfig.Saint.TeachDrowsy.Value;
        // The two values are compared with != 0 rather than > 0, so negative settings pass through
        // and reduce stamina or drowsiness.
        if (stamina == 0f && drowsy == 0f) return;

        var radius = Mathf.Max(0f, ModConfig.Saint.TeachRadius.Value);
        var nearby = HostApi.GetCharactersInRadius(saint.Center, radius);
        int taught = 0;
        foreach (var other in nearby)
        {
            if (other == null) continue;
            if (other == saint) continue;
            if (IsDead(other)) continue;
            if (stamina != 0f)
            {
                HostApi.BoostExtraStamina(other, stamina);
            }
            if (drowsy != 0f)
            {
                HostApi.ApplyStatus(other, CharacterAfflictions.STATUSTYPE.Drowsy, drowsy);
            }
            // A player counts as taught whenever they are in range, even if only one of the two
            // effects is non-zero.
            taught++;
        }

        if (taught > 0)
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] 教诲：{Nick(saint)} 对半径 {radius:0.#} 米内的 {taught} 名玩家 " +
                               $"额外体力+{stamina * 100f:0.#}、困倦+{drowsy * 100f:0.#}");
        }
    }

    /// <summary>跌落神坛：圣人损伤上升时追加 FallInjury 损伤；死亡期间只更新快照。</summary>
    void PollSaintFall(List<Character> characters)
    {
        var extraInjury = ModConfig.Saint.FallInjury.Value;
        // The snapshot dictionary is not updated while the penalty is zero, so the first poll
        // after it is enabled can compare against an old value.
        if (extraInjury == 0f) return;

        foreach (var c in characters)
        {
            if (_ledger.GetClass(c) != ClassType.Saint) continue;
            var playerId = _ledger.IdOf(c);
            if (string.IsNullOrEmpty(playerId)) continue;

            var current = HostApi.GetStatus(c, CharacterAfflictions.STATUSTYPE.Injury);
            if (IsDead(c))
            {
                // While dead the snapshot tracks the current value, so injury changes on death or
                // revival are not later read as a fall.
                _saintFallSnapshot[playerId] = current;
                continue;
            }
            // The first observation of a saint only seeds the snapshot; no penalty is applied.
            if (!_saintFallSnapshot.TryGetValue(playerId, out var previous))
            {
                _saintFallSnapshot[playerId] = current;
            }
            else if (current - previous > 0.0001f)
            {
                HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Injury, extraInjury);
                // The snapshot already includes the added injury, capped at 1, so the penalty
                // itself is not read as a new rise on the next poll.
                _saintFallSnapshot[playerId] = Mathf.Min(current + extraInjury, 1f);
                Plugin.Log.LogInfo($"[RollOfTheScout] 跌落神坛：{Nick(c)} 受到损伤（{previous * 100f:0.#} → {current * 100f:0.#}），" +
                                   $"追加损伤+{extraInjury * 100f:0.#}");
            }
            else
            {
                _saintFallSnapshot[playerId] = current;
            }
        }
    }

    /// <summary>超凡：开关开启时圣人君子视为超凡。</summary>
    bool IsTranscendent(Character character)
    {
        // Only the switch and the saint class decide this; no other status is checked.
        if (!ModConfig.Saint.TranscendentEnabled.Value) return false;
        if (character == null) return false;
        return _ledger.GetClass(character) == ClassType.Saint;
    }

    /// <summary>挑战者是否免疫潘多拉（按配置）。</summary>
    bool IsPandoraImmune(Character character)
    {
        if (character == null) return false;
        if (_ledger.GetClass(character) != ClassType.Challenger) return false;
        // The immunity applies to every challenger while the setting is on, regardless of
        // standing.
        return ModConfig.Challenger.TopPlayerPandoraImmune.Value;
    }

    /// <summary>众魂阻挠是否免疫潘多拉（按配置）。</summary>
    bool IsMilesPandoraImmune(Character character)
    {
        if (character == null) return false;
        if (_ledger.GetClass(character) != ClassType.MilesSoul) return false;
        return ModConfig.MilesSoul.PandoraImmune.Value;
    }

    // ================ 众魂阻挠：诅咒记录 / 童军领队 ================

    /// <summary>当前关卡不加诅咒：天底激活或身处顶峰。</summary>
    private static bool MilesNoCurseLevel()
    {
        // Each lookup has its own try, so a failing void check still lets the biome check run; any
        // failure in the biome lookup means a curse is allowed.
        try
        {
            if (Peak.VoidBiome.VoidBiomeActive) return true;
        }
        catch { }
        try
        {
            var map = Singleton<MapHandler>.Instance;
            return map != null && map.GetCurrentBiome() == Biome.BiomeType.Peak;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>是否已离开海滩关卡。</summary>
    public static bool MilesPastBeach()
    {
        try
        {
            // A missing map handler or any exception counts as still on the beach.
            var map = Singleton<MapHandler>.Instance;
            if (map == null) return false;
            return map.GetCurrentBiome() != Biome.BiomeType.Shore;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>记录合法的诅咒水平，并清除降低待定状态与回补状态。</summary>
    void RecordMilesCurse(Character character, float value)
    {
        if (character == null) return;
        var playerId = _ledger.IdOf(character);
        if (string.IsNullOrEmpty(playerId)) return;
        // The stored level is clamped to 0–1. Recording it ends any pending self-reduction and
        // resets the retry state for this player.
        _milesCurseRecord[playerId] = Mathf.Clamp01(value);
        _milesCurseReducePending.Remove(playerId);
        _milesCurseReduceLastObserved.Remove(playerId);
        ResetMilesCurseFixState(playerId);
    }

    /// <summary>清除回补计时与次数。</summary>
    void ResetMilesCurseFixState(string id)
    {
        if (string.IsNullOrEmpty(id)) return;
        _milesCurseFixNext.Remove(id);
        _milesCurseFixTries.Remove(id);
    }

    /// <summary>按当前实际诅咒值记录合法水平。</summary>
    void RecordMilesCurse(Character character)
    {
        if (character == null) return;
        // Uses the live curse value as the new legitimate level.
        RecordMilesCurse(character, HostApi.GetStatus(character, CharacterAfflictions.STATUSTYPE.Curse));
    }

    /// <summary>
    /// 职业效果自身降低诅咒：扣减诅咒并同步下调初始诅咒目标与保护基准，
    /// 标记降低待定，并在 3 秒内把诅咒减少视为合法。
    /// </summary>
    void ReduceMilesCurse(Character character, float amount, string reason)
    {
        if (character == null || amount <= 0f) return;
        // The curse is lowered even for characters without a ledger id; only the bookkeeping below
        // is skipped for them.
        HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Curse, -amount);
        var playerId = _ledger.IdOf(character);
        if (string.IsNullOrEmpty(playerId)) return;

        // Lowering the initial-curse target keeps that grant from re-adding the amount that was
        // just removed.
        if (_initialCurse.TryGetValue(playerId, out var grant))
        {
            grant.Target = Mathf.Max(0f, grant.Target - amount);
        }

        var current = HostApi.GetStatus(character, CharacterAfflictions.STATUSTYPE.Curse);
        var pending = _milesCurseReducePending.Contains(playerId);
        var baseline = _milesCurseRecord.TryGetValue(playerId, out var recorded) ? recorded : current;
        // With no reduction pending, a live value above the record is adopted first. Example:
        // record 0.3, current 0.35, amount 0.1 gives baseline 0.35 and a new record of 0.25. While
        // a reduction is pending, the old record is kept as the baseline.
        if (!pending && current > baseline)
        {
            baseline = current;
        }
        _milesCurseRecord[playerId] = Mathf.Max(0f, baseline - amount);
        _milesCurseReducePending.Add(playerId);

        _milesCurseReduceLastObserved.TryGetValue(playerId, out var lastObserved);
        // Keeps the highest curse seen during the pending reduction; the stored value only rises.
        _milesCurseReduceLastObserved[playerId] = Mathf.Max(lastObserved, current);

        _milesCurseAllowUntil.TryGetValue(playerId, out var allowUntil);
        // The allowance window only ever moves later, so overlapping reductions keep the longest
        // window.
        _milesCurseAllowUntil[playerId] = Mathf.Max(allowUntil, Time.time + 3f);

        ResetMilesCurseFixState(playerId);
        Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 诅咒-{amount * 100f:0.#}（自身职业效果，保护基准同步下调）。");
    }

    /// <summary>
    /// 进入新关卡：给每个众魂阻挠加 CursePerLevel 诅咒（顶峰 / 天底不加；已计入本层加成的跳过），
    /// 然后清空已计入名单。
    /// </summary>
    void OnMilesSoulNewLevel(List<Character> characters)
    {
        if (characters == null) return;
        var cursePerLevel = ModConfig.MilesSoul.CursePerLevel.Value;
        var noCurse = MilesNoCurseLevel();

        foreach (var c in characters)
        {
            if (_ledger.GetClass(c) != ClassType.MilesSoul) continue;
            var playerId = _ledger.IdOf(c);
            // Remove returns true only if the player was marked, so a level bonus that was already
            // counted is skipped once and consumed.
            if (!string.IsNullOrEmpty(playerId) && _milesLevelBonusIncluded.Remove(playerId)) continue;

            if (noCurse)
            {
                // On no-curse levels and when the per-level value is zero or less, only the
                // current value is recorded, so it becomes the new legitimate level.
                RecordMilesCurse(c);
                Plugin.Log.LogInfo($"[RollOfTheScout] 众魂阻挠：{Nick(c)} 已进入顶峰 / 天底，本层不再增加诅咒。");
            }
            else if (cursePerLevel <= 0f)
            {
                RecordMilesCurse(c);
            }
            else
            {
                var current = HostApi.GetStatus(c, CharacterAfflictions.STATUSTYPE.Curse);
                // The stored record is trusted unless the live value exceeds it by more than
                // 0.0125. Example: record 0.2, current 0.21, +0.1 records 0.3; with current 0.25
                // the baseline becomes 0.25 and 0.35 is recorded.
                if (string.IsNullOrEmpty(playerId) || !_milesCurseRecord.TryGetValue(playerId, out var baseline) || current > baseline + 0.0125f)
                {
                    baseline = current;
                }
                if (baseline < 0f) baseline = 0f;
                HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Curse, cursePerLevel);
                RecordMilesCurse(c, Mathf.Clamp01(baseline + cursePerLevel));
                Plugin.Log.LogInfo($"[RollOfTheScout] 众魂阻挠：{Nick(c)} 进入新关卡 诅咒+{cursePerLevel * 100f:0.#}。");
            }
        }

        // Marks apply only to the level transition that follows them; any left unconsumed are
        // discarded here.
        _milesLevelBonusIncluded.Clear();
    }

    /// <summary>统计场上存活的童军领队数。</summary>
    private static int CountLivingScoutmasters()
    {
        // Scans every character in the scene rather than the tick's list, and counts only living
        // scoutmasters.
        var all = Character.AllCharacters;
        int count = 0;
        for (int i = 0; i < all.Count; i++)
        {
            var c = all[i];
            if (c == null || c.data == null) continue;
            if (c.data.isScoutmaster && !c.data.dead) count++;
        }
        return count;
    }

    /// <summary>宝石使用计数：每达到 GemUsesPerScoutmaster 次生成一名童军领队（场上最多 4 名）。</summary>
    void CountMilesGemUse(Character character)
    {
        var threshold = ModConfig.MilesSoul.GemUsesPerScoutmaster.Value;
        // A threshold of zero or less disables both counting and spawning.
        if (threshold <= 0) return;
        var playerId = _ledger.IdOf(character);
        if (string.IsNullOrEmpty(playerId)) return;

        _milesGemUseCount.TryGetValue(playerId, out var count);
        count++;
        if (count >= threshold)
        {
            // The remainder carries over. With a threshold of 3, the third use resets the count to
            // 0 and attempts a spawn, and the count resets even when the living cap blocks the
            // spawn.
            count -= threshold;
            if (CountLivingScoutmasters() < MilesScoutmasterMaxAlive)
            {
                SpawnMilesScoutmaster(character);
            }
            else
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 众魂阻挠：场上童军领队已达上限（{MilesScoutmasterMaxAlive} 名），本次不生成。");
            }
        }
        _milesGemUseCount[playerId] = count;
    }

    /// <summary>在玩家周围随机方向 ScoutmasterSpawnDistance 米处生成童军领队，并启动追击初始化。</summary>
    void SpawnMilesScoutmaster(Character character)
    {
        if (character == null || character.photonView == null) return;

        // Distance and chase time are floored at 1, so misconfigured zeros still place the
        // scoutmaster away from the player.
        var distance = Mathf.Max(1f, ModConfig.MilesSoul.ScoutmasterSpawnDistance.Value);
        var chaseTime = Mathf.Max(1f, ModConfig.MilesSoul.ScoutmasterChaseTime.Value);
        var offset = UnityEngine.Random.insideUnitCircle;
        // A near-zero sample would normalize to zero and spawn on the player, so it is replaced by
        // a fixed direction.
        if (offset.sqrMagnitude < 0.0001f)
        {
            offset = Vector2.right;
        }
        offset = offset.normalized * distance;
        // The offset lies in the horizontal plane at the player's center height.
        var spawnPos = character.Center + new Vector3(offset.x, 0f, offset.y);

        GameObject scoutmaster;
        try
        {
            // Spawned as a Photon room object rather than a player-owned one; a throw is logged
            // and aborts the spawn.
            scoutmaster = PhotonNetwork.InstantiateRoomObject("Character_Scoutmaster", spawnPos, Quaternion.identity, 0, null);
        }
        catch (Exception e)
        {
            Plugin.Log.LogWarning($"[RollOfTheScout] 众魂阻挠：童军领队生成失败：{e.Message}");
            return;
        }
        if (scoutmaster == null) return;

        // The coroutine receives the target player, spawn position and chase time to finish
        // setting up the new scoutmaster.
        StartCoroutine(InitMilesScoutmaster(scoutmaster, character, spawnPos, chaseTime));
        Plugin.Log.LogInfo($"[RollOfTheScout] 众魂阻挠：{Nick(character)} 使用童军宝石达阈值，在 {distance:0.#} 米外生成童军领队（追击 {chaseTime:0.#}s）。");
    }
}
