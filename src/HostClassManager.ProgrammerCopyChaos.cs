/*
 * Runs the host's per-class timed effects for the Programmer's copied abilities, the Programmer's
 * extra-stamina overflow wrap, and the Chaos Enderman class. ProgrammerCopyTimerTick dispatches on
 * the copied source class and applies radius effects, self effects or item grants through HostApi.
 * TickChaosEnderman keeps one ChaosEndermanState per ledger id, holding timer deadlines, a watched
 * status index and a status baseline; each due check compares the watched status with that
 * baseline to choose between a position swap and a warp-fungus grant. The pickup, consume and drop
 * hooks act only during a run and only for Chaos Enderman players. Dropped warp fungus is queued
 * and later destroyed by ProcessChaosPendingDropClears.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace RollOfTheScout;

/// <summary>
/// Host-authoritative class system.
/// </summary>
public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
{
    /// <summary>
    /// Applies one timer tick of whatever ability p copied, chosen by rec.SourceClass and, for
    /// several classes, by rec.Effect. Source classes with no case do nothing here. Radius queries
    /// are centred on p.Center, and each loop skips null and dead characters before acting.
    /// </summary>
    private void ProgrammerCopyTimerTick(Character p, ProgrammerCopy rec)
    {
        switch (rec.SourceClass)
        {
            case ClassType.Explorer:
                GrantSprint(p, "开挂·高代谢", true, -1f);
                break;
            case ClassType.Leader:
            {
                int n = 0;
                // This query does not exclude p, so whenever the radius query returns p, the
                // Leader copy also buffs the Programmer.
                foreach (Character character in HostApi.GetCharactersInRadius(p.Center, 30f))
                {
                    if (character != null && !IsDead(character))
                    {
                        HostApi.BoostExtraStamina(character, 0.25f);
                        HostApi.ApplyStatusPair(character, CharacterAfflictions.STATUSTYPE.Injury, -0.05f,
                            CharacterAfflictions.STATUSTYPE.Hunger, -0.1f);
                        n++;
                    }
                }

                Plugin.Log.LogInfo(
                    $"[RollOfTheScout] 开挂·号召：{Nick(p)} 对半径 {30f:0.#} 米内 {n} 名玩家 +额外体力 / −饥饿 / −损伤。");
                break;
            }
            case ClassType.Doctor:
            {
                // Any other effect name falls to the injury-only branch, so an unrecognised Doctor
                // effect still heals injury.
                bool toxicity = rec.Effect == "毒理学";
                int affected = 0;
                foreach (Character character in HostApi.GetCharactersInRadius(p.Center, 5f))
                {
                    if (character != null && !IsDead(character))
                    {
                        if (toxicity)
                        {
                            HostApi.ApplyStatusPair(character, CharacterAfflictions.STATUSTYPE.Injury, -0.025f,
                                CharacterAfflictions.STATUSTYPE.Poison, -0.025f);
                        }
                        else
                        {
                            HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Injury, -0.025f);
                        }

                        affected++;
                    }
                }

                Plugin.Log.LogInfo(
                    $"[RollOfTheScout] 开挂·{rec.Effect}：{Nick(p)} 为半径 {5f:0.#} 米内 {affected} 名玩家削减负面状态。");
                break;
            }
            case ClassType.Pandora:
            {
                int pandoraHits = 0;
                foreach (Character character in HostApi.GetCharactersInRadius(p.Center, 5f))
                {
                    // Unlike the heal branches, this skips p itself and any target that is
                    // transcendent or immune to either pandora check, so only other vulnerable
                    // players are counted in the log.
                    if (character != null && character != p && !IsDead(character) && !IsTranscendent(character) &&
                        !IsPandoraImmune(character) && !IsMilesPandoraImmune(character))
                    {
                        GrantPandoraBox(character);
                        pandoraHits++;
                    }
                }

                Plugin.Log.LogInfo(
                    $"[RollOfTheScout] 开挂·潘多拉：{Nick(p)} 对半径 {5f:0.#} 米内 {pandoraHits} 名其他玩家施加潘多拉魔盒。");
                break;
            }
            case ClassType.Necromancer:
            {
                int n = 0;
                foreach (Character character in HostApi.GetCharactersInRadius(p.Center, 15f))
                {
                    if (character != null && character != p && !IsDead(character))
                    {
                        // Skeleton characters gain stamina instead of poison. Both kinds count
                        // toward n.
                        if (character.data != null && character.data.isSkeleton)
                            HostApi.BoostExtraStamina(character, 0.025f);
                        else
                            HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Poison, 0.025f);
                        n++;
                    }
                }

                Plugin.Log.LogInfo(
                    $"[RollOfTheScout] 开挂·亡灵：{Nick(p)} 光环影响半径 {15f:0.#} 米内 {n} 名玩家。");
                break;
            }
            // Self-only cleanse of 0.05 from each of five statuses: injury, poison, spores, hot
            // and cold.
            case ClassType.M:
                HostApi.ApplyStatusPair(p, CharacterAfflictions.STATUSTYPE.Injury, -0.05f,
                    CharacterAfflictions.STATUSTYPE.Poison, -0.05f);
                HostApi.ApplyStatusPair(p, CharacterAfflictions.STATUSTYPE.Spores, -0.05f,
                    CharacterAfflictions.STATUSTYPE.Hot, -0.05f);
                HostApi.ApplyStatus(p, CharacterAfflictions.STATUSTYPE.Cold, -0.05f);
                break;
            case ClassType.Savage:
                // Every effect other than the one compared here gives the item instead of the
                // poison/spore cleanse.
                if (rec.Effect == "自然韧性")
                    HostApi.ApplyStatusPair(p, CharacterAfflictions.STATUSTYPE.Poison, -0.025f,
                        CharacterAfflictions.STATUSTYPE.Spores, -0.025f);
                else
                    GiveProgrammerCopyItem(p, "Berrynana Pink", "开挂·不拿拿");
                break;
            case ClassType.Dancer:
                ForceBackflip(p, "开挂·狂热舞者");
                break;
            case ClassType.Daihao:
            {
                // The two named effects return early. Any other Daihao effect runs the
                // nearby-Daihao count below.
                if (rec.Effect == "脚滑")
                {
                    ForceBackflip(p, "开挂·脚滑");
                    break;
                }

                if (rec.Effect == "生产")
                {
                    GiveProgrammerCopyItem(p, "NestEgg", "开挂·生产");
                    break;
                }

                // n counts other living Daihao players within 50; p is excluded. Example: n = 3
                // gives injury −0.075, logged as 7.5.
                int n = 0;
                foreach (Character character in HostApi.GetCharactersInRadius(p.Center, 50f))
                {
                    if (character != null && character != p && !IsDead(character) && _ledger.GetClass(character) == ClassType.Daihao)
                        n++;
                }

                if (n > 0)
                {
                    // The reduction grows linearly with n and has no cap here.
                    HostApi.ApplyStatus(p, CharacterAfflictions.STATUSTYPE.Injury, -0.025f * n);
                    Plugin.Log.LogInfo(
                        $"[RollOfTheScout] 开挂·我们全都是：{Nick(p)} 半径 {50f:0.#} 米内有 {n} 名待皓，损伤-{0.025f * n * 100f:0.#}"
                    );
                }

                break;
            }
            case ClassType.Saint:
            {
                // This effect gives the Programmer a flat 1.0 extra stamina. Otherwise nearby
                // players, excluding p, get stamina plus drowsiness.
                if (rec.Effect == "完美主义")
                {
                    HostApi.BoostExtraStamina(p, 1f);
                    break;
                }

                int n = 0;
                foreach (Character character in HostApi.GetCharactersInRadius(p.Center, 10f))
                {
                    if (character != null && character != p && !IsDead(character))
                    {
                        HostApi.BoostExtraStamina(character, 0.025f);
                        HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Drowsy, 0.1f);
                        n++;
                    }
                }

                Plugin.Log.LogInfo(
                    $"[RollOfTheScout] 开挂·教诲：{Nick(p)} 对半径 {10f:0.#} 米内 {n} 名玩家 +额外体力 / +困倦。");
                break;
            }
            case ClassType.MasterChef:
                // Any effect other than the named one falls back to +0.1 extra stamina.
                if (rec.Effect == "手暖炉")
                    HostApi.ApplyStatus(p, CharacterAfflictions.STATUSTYPE.Hot, StatusIncrement);
                else
                    HostApi.BoostExtraStamina(p, 0.1f);
                break;
            case ClassType.Qu:
            {
                if (rec.Effect == "区块链")
                {
                    HostApi.ApplyStatus(p, CharacterAfflictions.STATUSTYPE.Spores, -1f);
                    break;
                }

                // Layers combine the EarlyWorm items carried with the other living Qu players
                // within 30 units.
                int worms = CountItemInInventory(p, "EarlyWorm");
                int nearbyQu = 0;
                foreach (Character character in HostApi.GetCharactersInRadius(p.Center, 30f))
                {
                    if (character != null && character != p && !IsDead(character) && _ledger.GetClass(character) == ClassType.Qu)
                        nearbyQu++;
                }

                // Capped at 4 layers. Example: 2 worms + 3 nearby Qu = 5, clamped to 4, so hunger
                // −0.1 and stamina +0.1. Zero layers does nothing and logs nothing.
                int finalLayers = Mathf.Min(4, worms + nearbyQu);
                if (finalLayers <= 0)
                    break;

                HostApi.ApplyStatus(p, CharacterAfflictions.STATUSTYPE.Hunger, -0.025f * finalLayers);
                HostApi.BoostExtraStamina(p, 0.025f * finalLayers);
                Plugin.Log.LogInfo(
                    $"[RollOfTheScout] 开挂·好多区：{Nick(p)} 层数 {finalLayers}（虫儿 {worms} + 附近区 {nearbyQu}），饥饿-{0.025f * finalLayers * 100f:0.#}、额外体力+{0.025f * finalLayers * 100f:0.#}"
                );
                break;
            }
            case ClassType.Astronaut:
                if (rec.Effect == "NASA")
                    HostApi.ApplyStatusPair(p, CharacterAfflictions.STATUSTYPE.Hot, -0.05f,
                        CharacterAfflictions.STATUSTYPE.Cold, -0.05f);
                else
                    TieBalloons(p, 2, "开挂·轻飘飘");
                break;
            case ClassType.LoneWolf:
                // Drowsiness when any other player is within 15 units, stamina when alone.
                if (HasOtherPlayerWithin(p, 15f))
                    HostApi.ApplyStatus(p, CharacterAfflictions.STATUSTYPE.Drowsy, 0.1f);
                else
                    HostApi.BoostExtraStamina(p, 0.05f);
                break;
            case ClassType.Gunner:
                GiveProgrammerCopyItem(p, "ScoutCannonItem", "开挂·开炮");
                break;
            case ClassType.Cook:
                GiveProgrammerCopyItem(p, "PortableStovetopItem", "开挂·后勤保障");
                break;
            case ClassType.Mage:
                GiveProgrammerCopyItem(p, "GuidebookPageScroll Variant", "开挂·魔法卷轴");
                break;
            case ClassType.Langwang:
            {
                // Both prefab names and weights are read from config on every tick, so edits apply
                // on the next tick.
                var pool = new List<WeightedItem>
                {
                    new WeightedItem(ModConfig.Langwang.GreenBerryItem.Value, ModConfig.Langwang.GreenBerryWeight.Value),
                    new WeightedItem(ModConfig.Langwang.PurpleBerryItem.Value, ModConfig.Langwang.PurpleBerryWeight.Value)
                };
                // Blank prefab names are dropped so they can never be picked.
                pool.RemoveAll(w => string.IsNullOrWhiteSpace(w.PrefabName));
                var picked = WeightedPicker.Pick(pool);
                // If the picker yields null or empty, the tick gives nothing.
                if (!string.IsNullOrEmpty(picked))
                    GiveProgrammerCopyItem(p, picked, "开挂·精品大果");
                break;
            }
        }
    }

    /// <summary>
    /// Maps a class and effect pair to a refresh kind. Every pair not listed returns null.
    /// </summary>
    private static string ProgrammerCopyRefreshKind(ClassType cls, string effect)
    {
        if (cls == ClassType.Firefighter && effect == "火线救援") return "Sprint";
        if (cls == ClassType.MilesSoul && effect == "封印解放") return "Infinite";
        if (cls == ClassType.Programmer && effect == "熬夜") return "Sprint";
        return null;
    }

    /// <summary>
    /// "Sprint" gives 9; every other kind, including "Infinite" and null, gives 20.
    /// </summary>
    private static float ProgrammerCopyRefreshCadence(string kind)
        => kind == "Sprint" ? 9f : 20f;

    /// <summary>
    /// Programmer's "Overflow" feature: any extra stamina the Programmer himself gains
    /// beyond the configured limit is wrapped back to the start of the range instead of
    /// being clamped.
    /// </summary>
    private float AdjustProgrammerOverflow(Character target, float amount)
    {
        // Non-positive amounts pass through unchanged, so only gains can wrap.
        if (target == null || amount <= 0f) return amount;
        if (!ModConfig.Programmer.OverflowEnabled.Value) return amount;
        if (_ledger.GetClass(target) != ClassType.Programmer) return amount;

        // The limit is configured in percent.
        float span = ModConfig.Programmer.OverflowLimit.Value / 100f;
        // A limit of 0 or below turns wrapping off rather than wrapping into an empty range.
        if (span <= 0f) return amount; // no limit: leave the amount unchanged

        // Without character data the current extra stamina counts as 0.
        float before = target.data != null ? target.data.extraStamina : 0f;
        float total = before + amount;
        // A total at or below the limit needs no wrapping.
        if (total <= span) return amount;

        // Repeat(t, length) = t - length * floor(t / length) lands inside [0, span).
        float wrapped = Mathf.Repeat(total, span); // effective extra stamina after wrapping
        // This can be negative. Example: limit 100 gives span 1; before 0.8 plus amount 0.5 gives
        // total 1.3, which wraps to 0.3, so the method returns −0.5 and the stamina drops from 0.8
        // to 0.3.
        return wrapped - before; // what the caller adds
    }

    // --- Chaos Enderman: status watcher + item-consumption penalty ---------------

    /// <summary>
    /// Config "状态池" parsing with a one-time WARN for invalid entries.
    ///
    /// The cache keys on the raw string so this re-parses only when the user actually changes
    /// the pool. An empty or fully invalid pool falls back to the default statuses.
    /// </summary>
    private List<CharacterAfflictions.STATUSTYPE> ChaosStatusPool()
    {
        // Read on every call; comparing it with the cached raw string decides whether to re-parse.
        string raw = ModConfig.ChaosEnderman.TeleportStatusPool.Value;
        // The Count check forces a re-parse whenever the cache is empty, even if the string is
        // unchanged.
        if (raw == _chaosStatusPoolRaw && _chaosStatusPool.Count > 0)
            return _chaosStatusPool;

        _chaosStatusPoolRaw = raw;
        _chaosStatusPool.Clear();
        List<string> bad = new List<string>();
        foreach (string token in WeightedPicker.ParseList(raw))
        {
            // Enum.TryParse also accepts numeric strings. The IsDefined check rejects numbers that
            // match no named status. Matching ignores case.
            if (Enum.TryParse(token, true, out CharacterAfflictions.STATUSTYPE type) && Enum.IsDefined(typeof(CharacterAfflictions.STATUSTYPE), type))
            {
                // Duplicates are skipped, so listing a status twice does not raise its chance of
                // being picked.
                if (!_chaosStatusPool.Contains(type))
                    _chaosStatusPool.Add(type);
            }
            else
            {
                bad.Add(token);
            }
        }

        // The unknown-name warning is logged once per distinct raw string, not once per parse.
        if (bad.Count > 0 && raw != _chaosStatusPoolWarnedRaw)
        {
            _chaosStatusPoolWarnedRaw = raw;
            Plugin.Log.LogWarning(
                $"[RollOfTheScout] 混乱传送：状态池中有 {bad.Count} 个无法识别的名字已跳过：{string.Join(", ", bad)}"
            );
        }

        // When every token is invalid, the defaults are used, so later callers get a non-empty
        // list as long as the defaults themselves are non-empty.
        if (_chaosStatusPool.Count == 0)
        {
            _chaosStatusPool.AddRange(ChaosDefaultStatusPool);
            Plugin.Log.LogWarning("[RollOfTheScout] 混乱传送：状态池为空或全部无效，已退回默认 10 种状态。");
        }

        return _chaosStatusPool;
    }

    /// <summary>
    /// Random index into the status pool, optionally excluding the previous one so a rotation
    /// never re-picks the status it just dropped. Falls back to 0 for a one-entry pool that
    /// would otherwise have nothing to choose between.
    /// </summary>
    private static int PickChaosStatusIndex(int count, int avoid)
    {
        // Empty and one-entry pools both return 0. Callers must check pool.Count before using the
        // index.
        if (count <= 0) return 0;
        if (count == 1) return 0;
        // An out-of-range avoid, such as −1 for a fresh state, means no exclusion.
        if (avoid < 0 || avoid >= count) return UnityEngine.Random.Range(0, count);
        // Draws from count − 1 slots and shifts draws at or above avoid up by one. Example: count
        // 4, avoid 2 draws from {0,1,2}, and 2 becomes 3, so the result is 0, 1 or 3, each equally
        // likely.
        int idx = UnityEngine.Random.Range(0, count - 1);
        return idx >= avoid ? idx + 1 : idx;
    }

    private static string ChaosDisplayName(Character character)
    {
        if (character == null) return "?";
        // Prefers the Photon owner's nickname, then the character name, then "?".
        Photon.Realtime.Player owner = character.photonView != null ? character.photonView.Owner : null;
        if (owner != null && !string.IsNullOrEmpty(owner.NickName))
            return owner.NickName;
        if (!string.IsNullOrEmpty(character.characterName))
            return character.characterName;
        return "?";
    }

    /// <summary>
    /// Chinese display names for the ten statuses handled here. Any other status falls back to its
    /// enum name.
    /// </summary>
    private static string ChaosStatusNameZh(CharacterAfflictions.STATUSTYPE type)
    {
        switch (type)
        {
            case CharacterAfflictions.STATUSTYPE.Injury: return "损伤";
            case CharacterAfflictions.STATUSTYPE.Hot: return "炎热";
            case CharacterAfflictions.STATUSTYPE.Cold: return "寒冷";
            case CharacterAfflictions.STATUSTYPE.Poison: return "中毒";
            case CharacterAfflictions.STATUSTYPE.Spores: return "孢子";
            case CharacterAfflictions.STATUSTYPE.Thorns: return "荆棘";
            case CharacterAfflictions.STATUSTYPE.Drowsy: return "困倦";
            case CharacterAfflictions.STATUSTYPE.Curse: return "诅咒";
            case CharacterAfflictions.STATUSTYPE.Petrify: return "石化";
            case CharacterAfflictions.STATUSTYPE.Arrow: return "箭";
            default: return type.ToString();
        }
    }

    /// <summary>
    /// Sample the watched statuses and run the timed checks for every active Chaos
    /// Enderman: status rotation, the teleport check and the ender-water check.
    /// Timers use real seconds via Time.time.
    /// </summary>
    private void TickChaosEnderman(List<Character> characters)
    {
        if (!ModConfig.ChaosEnderman.Enabled.Value) return;
        // Skip entirely when no one in the room plays this class.
        if (!_ledger.HasClassInRoom(ClassType.ChaosEnderman)) return;

        // Negative configured intervals are treated as 0, which disables that timer.
        float teleportInterval = Mathf.Max(0f, ModConfig.ChaosEnderman.TeleportIntervalSeconds.Value);
        float rotateInterval = Mathf.Max(0f, ModConfig.ChaosEnderman.TeleportRotateSeconds.Value);
        float enderWaterInterval = Mathf.Max(0f, ModConfig.ChaosEnderman.EnderWaterIntervalSeconds.Value);
        List<CharacterAfflictions.STATUSTYPE> pool = ChaosStatusPool();

        foreach (Character character in characters)
        {
            if (character == null) continue;
            if (character.photonView == null) continue;
            if (_ledger.GetClass(character) != ClassType.ChaosEnderman) continue;
            string id = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(id)) continue;

            // State is keyed by ledger id rather than by Character, so it survives as long as the
            // id does.
            if (!_chaosStates.TryGetValue(id, out ChaosEndermanState state))
            {
                state = new ChaosEndermanState
                {
                    NextTeleportCheckAt = Time.time + (teleportInterval > 0f ? teleportInterval : float.MaxValue),
                    NextRotateAt = Time.time + (rotateInterval > 0f ? rotateInterval : float.MaxValue),
                    NextWaterCheckAt = Time.time + (enderWaterInterval > 0f ? enderWaterInterval : float.MaxValue),
                    StatusIndex = PickChaosStatusIndex(pool.Count, -1)
                };
                _chaosStates[id] = state;
            }

            // Clearing the baseline means the first teleport check after death has nothing to
            // compare against, so it cannot swap. It takes the fungus branch instead.
            if (IsDead(character))
            {
                // Re-arm only the watcher baseline. Timer deadlines and the current status
                // index persist across deaths.
                state.Baseline.Clear();
                continue;
            }

            // Periodically rotate the watched status (independent of the teleport timer; may fire alone).
            // Picks uniformly from the configured pool and never repeats the previous pick.
            if (pool.Count > 1 && rotateInterval > 0f && Time.time >= state.NextRotateAt)
            {
                // The next deadline is measured from now, not from the missed deadline, so late
                // ticks do not queue extra rotations.
                state.NextRotateAt = Time.time + rotateInterval;
                state.StatusIndex = PickChaosStatusIndex(pool.Count, state.StatusIndex);
                CharacterAfflictions.STATUSTYPE rotated = pool[state.StatusIndex];
                Plugin.Log.LogInfo($"[RollOfTheScout] 混乱传送：{Nick(character)} 改为检测 {rotated}（随机抽取）。");
                string chaosName = ChaosDisplayName(character);
                ShowToastTargeted(
                    character,
                    $"Chaos Enderman {chaosName} [Teleport] Checked status updated to: {ChaosStatusNameEn(rotated)}" +
                    "\n" +
                    $"混沌末影人 {chaosName}【传送】检测状态更新为：{ChaosStatusNameZh(rotated)}"
                );
            }

            // Clamp a stale index (e.g. config changed during a run) before any lookup.
            if (state.StatusIndex < 0 || state.StatusIndex >= pool.Count)
                state.StatusIndex = PickChaosStatusIndex(pool.Count, -1);

            // Teleport check.
            if (teleportInterval > 0f && Time.time >= state.NextTeleportCheckAt)
            {
                // The deadline advances before the empty-pool continue. An empty pool therefore
                // also skips this character's ender-water check on that tick.
                state.NextTeleportCheckAt = Time.time + teleportInterval;

                // An empty pool is an empty check: only the teleport deadline above advances.
                if (pool.Count == 0) continue;

                // By this point the clamp above has put the index inside the non-empty pool.
                CharacterAfflictions.STATUSTYPE watched = pool[state.StatusIndex];
                string chaosName = ChaosDisplayName(character);
                ShowToastTargeted(
                    character,
                    $"Chaos Enderman {chaosName} [Teleport] Checked status this round: {ChaosStatusNameEn(watched)}" +
                    "\n" +
                    $"混沌末影人 {chaosName}【传送】本轮判定检测状态：{ChaosStatusNameZh(watched)}"
                );
                float current = GetChaosStatusValue(character, watched);
                // Increased only if a baseline for this status exists and the value rose by more
                // than ChaosStatusEpsilon. Example: baseline 0.10, current 0.20 triggers a swap.
                // The first check after spawn or death never does.
                bool increased = state.Baseline.TryGetValue(watched, out float baseline) && current > baseline + ChaosStatusEpsilon;

                // Always re-snapshot every watched status as the new baseline.
                for (int i = 0; i < pool.Count; i++)
                    state.Baseline[pool[i]] = GetChaosStatusValue(character, pool[i]);

                // Every pool status was just re-snapshotted, so a status the rotation picks next
                // already has a baseline from this check.
                if (increased)
                {
                    Plugin.Log.LogInfo($"[RollOfTheScout] 混乱传送：{Nick(character)} 的 {watched} 由 {baseline:0.###} 上升到 {current:0.###}，触发位置互换。");
                    ChaosSwapWithRandomPlayer(character);
                }
                else if (ModConfig.ChaosEnderman.TeleportGrantFungus.Value)
                {
                    // A check that does not swap grants a warp fungus instead.
                    GrantChaosWarpFungus(character, "混乱传送");
                }
            }

            // Ender-water check.
            if (enderWaterInterval > 0f && Time.time >= state.NextWaterCheckAt)
            {
                // Runs on its own deadline, separate from the teleport and rotation timers.
                state.NextWaterCheckAt = Time.time + enderWaterInterval;
                ChaosEndermanWaterCheck(character);
            }
        }
    }

    /// <summary>
    /// Watcher "swap positions" action: exchange world positions with one living teammate
    /// chosen at random.
    /// </summary>
    private void ChaosSwapWithRandomPlayer(Character self)
    {
        // Candidates are every other active, living character that has a photonView. Their class
        // does not matter.
        var others = new List<Character>();
        foreach (Character c in HostApi.GetActiveCharacters())
        {
            if (c == null) continue;
            if (c == self) continue;
            if (c.photonView == null) continue;
            if (IsDead(c)) continue;
            others.Add(c);
        }
        if (others.Count == 0)
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] 混乱传送：{Nick(self)} 触发互换，但场上没有其他存活玩家，本次不传送。");
            return;
        }

        // UnityEngine.Random.Range with ints excludes the max, so every index in the list can be
        // picked.
        Character target = others[UnityEngine.Random.Range(0, others.Count)];
        // Both positions are captured before either RPC, so the second warp uses the target's
        // original spot and not the position after the first warp.
        Vector3 selfPos = self.Center;
        Vector3 targetPos = target.Center;

        // RpcTarget.All runs each warp on every client, the host included.
        self.photonView.RPC(nameof(Character.WarpPlayerRPC), RpcTarget.All, targetPos, true);
        target.photonView.RPC(nameof(Character.WarpPlayerRPC), RpcTarget.All, selfPos, true);

        Plugin.Log.LogInfo($"[RollOfTheScout] 混乱传送：{Nick(self)} 与 {Nick(target)} 互换位置。");
    }

    /// <summary>
    /// One-way random teleport: the chaos-enderman's own body is warped onto a randomly
    /// chosen living teammate. No reverse leg — only the enderman moves.
    /// </summary>
    private void ChaosTeleportToRandomPlayer(Character self)
    {
        var others = new List<Character>();
        foreach (Character c in HostApi.GetActiveCharacters())
        {
            if (c == null) continue;
            if (c == self) continue;
            if (c.photonView == null) continue;
            if (IsDead(c)) continue;
            others.Add(c);
        }
        if (others.Count == 0)
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] 末影：{Nick(self)} 处于水中，但场上没有其他存活玩家可传送。");
            return;
        }

        Character target = others[UnityEngine.Random.Range(0, others.Count)];
        // Only self is warped. The target stays where it is, and self lands on the target's
        // centre.
        self.photonView.RPC(nameof(Character.WarpPlayerRPC), RpcTarget.All, target.Center, true);
        Plugin.Log.LogInfo($"[RollOfTheScout] 末影：{Nick(self)} 处于水中，被传送到 {Nick(target)} 处。");
    }

    /// <summary>
    /// Ender-water check, run once per EnderWaterIntervalSeconds.
    ///
    /// Water: a player in water takes EnderWaterInjury and is optionally warped to a random
    /// living teammate. Fungus count: carrying more warp fungus (inventory + backpack) than
    /// the threshold adds EnderFungusDrowsy once per check.
    /// </summary>
    private void ChaosEndermanWaterCheck(Character character)
    {
        // Water injury and the fungus-count penalty below are independent, so one check can apply
        // both.
        if (IsChaosInWater(character))
        {
            // A non-positive configured injury is skipped. The log line below still reports it
            // when teleport is off.
            float injury = ModConfig.ChaosEnderman.EnderWaterInjury.Value;
            if (injury > 0f)
                HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Injury, injury);
            if (ModConfig.ChaosEnderman.EnderWaterTeleport.Value)
            {
                // The teleport method writes its own log line, so this branch does not log the
                // injury.
                ChaosTeleportToRandomPlayer(character);
            }
            else
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 末影：{Nick(character)} 处于水体，损伤 +{injury * 100f:0.#}。");
            }
        }

        float drowsy = ModConfig.ChaosEnderman.EnderFungusDrowsy.Value;
        if (drowsy <= 0f) return;
        // The comparison is strictly greater. Example: threshold 3 with 4 fungus carried adds
        // drowsiness; exactly 3 does not.
        int threshold = ModConfig.ChaosEnderman.EnderFungusDrowsyThreshold.Value;
        int count = CountChaosWarpFungus(character);
        if (count <= threshold) return;
        HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Drowsy, drowsy);
        Plugin.Log.LogInfo($"[RollOfTheScout] 末影：{Nick(character)} 携带 {count} 个曲迁菇（>{threshold}），困倦 +{drowsy * 100f:0.#}。");
    }

    /// <summary>
    /// Death hook: drops one warp-fungus item at the character's feet when the config is
    /// enabled and the prefab resolves; a failed spawn is only logged.
    /// </summary>
    private void SpawnChaosEndermanCorpseFungus(Character character)
    {
        // Called on death; does nothing if the feature is off or no prefab name is configured.
        if (!ModConfig.ChaosEnderman.EnderDeathFungus.Value) return;
        string prefabName = ModConfig.ChaosEnderman.WarpFungusItem.Value;
        if (string.IsNullOrEmpty(prefabName)) return;
        // Spawned at the character's feet, which is where the body lies at death.
        var spawned = HostApi.SpawnItemAtFeet(character, prefabName);
        if (spawned == null)
        {
            Plugin.Log.LogWarning($"[RollOfTheScout] 末影：{Nick(character)} 死亡，但尸体处生成 {prefabName} 失败。");
            return;
        }
        Plugin.Log.LogInfo($"[RollOfTheScout] 末影：{Nick(character)} 死亡，尸体处生成 1 个 {prefabName}。");
    }

    /// <summary>
    /// Chaos Enderman pickup hook. With the configured chance a picked-up item that is not
    /// blacklisted vanishes (returns true) and the picker is given a pandora box instead.
    /// </summary>
    public bool OnChaosEndermanPickup(Item item, Character character)
    {
        // Returning false leaves the pickup to proceed normally.
        if (!_inRun) return false;
        if (item == null || character == null) return false;
        if (_ledger.GetClass(character) != ClassType.ChaosEnderman) return false;

        // The chance is clamped to [0,1], so values above 1 behave as certain and values of 0 or
        // below disable the effect.
        float chance = Mathf.Clamp01(ModConfig.ChaosEnderman.ChaosPickupVanishChance.Value);
        if (chance <= 0f) return false;
        string prefabName = PrefabNameOf(item);
        // Blacklisted prefabs are exempt before any roll is made.
        if (IsChaosPickupBlacklisted(prefabName))
            return false;

        // Random.value is in [0,1]. Example: chance 0.25 vanishes the item on rolls below 0.25.
        if (UnityEngine.Random.value >= chance) return false;

        GrantPandoraBox(character);
        Plugin.Log.LogInfo($"[RollOfTheScout] 混乱：{Nick(character)} 拾取的 {prefabName} 直接消失，并被强制使用一次潘多拉餐盒。");
        return true;
    }

    /// <summary>
    /// Item consume hook: a Chaos Enderman consuming a penalty drink gains EnderDrinkInjury
    /// Injury.
    /// </summary>
    public void OnChaosEndermanItemConsumed(Item item, Character character)
    {
        // Checks run from cheapest to most specific, and the guard window is stamped only after
        // every other check passes.
        if (!_inRun) return;
        if (item == null || character == null) return;
        if (_ledger.GetClass(character) != ClassType.ChaosEnderman) return;

        float injury = ModConfig.ChaosEnderman.EnderDrinkInjury.Value;
        if (injury <= 0f) return;

        string prefabName = PrefabNameOf(item);
        // Only configured penalty drinks are punished. Other food is ignored here.
        if (!IsChaosPenaltyDrink(prefabName)) return;

        // Guard against double-application: a single logical consume may be reported more
        // than once. The guard window is short enough to allow rapid repeated drinks but long
        // enough to collapse repeated reports of the same consume.
        string id = _ledger.IdOf(character);
        if (!string.IsNullOrEmpty(id))
        {
            // Repeat reports inside the window are dropped. When the character has no id, no dedup
            // applies and every report injures.
            if (_chaosEatGuardUntil.TryGetValue(id, out float until) && Time.time < until)
                return;
            // Each counted consume starts a new window of ChaosEatDedupWindow seconds.
            _chaosEatGuardUntil[id] = Time.time + ChaosEatDedupWindow;
        }

        HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Injury, injury);
        Plugin.Log.LogInfo($"[RollOfTheScout] 末影：{Nick(character)} 食用了 {prefabName}，损伤 +{injury * 100f:0.#}。");
    }

    /// <summary>
    /// Give one warp-fungus item straight into the character's inventory slots.
    /// </summary>
    private void GrantChaosWarpFungus(Character character, string reason)
    {
        // Nothing is granted when no prefab name is configured.
        string prefabName = ModConfig.ChaosEnderman.WarpFungusItem.Value;
        if (string.IsNullOrEmpty(prefabName)) return;

        // Goes only into the inventory slots. If they are full, the item is skipped and only
        // logged.
        if (HostApi.GiveItemToInventorySlots(character, prefabName, out var slot))
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 获得 1 个 {prefabName}。");
        }
        else
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 物品栏已满，本次不获得 {prefabName}。");
        }
    }

    /// <summary>
    /// Item drop hook: only acts on an immediate / uncharged release. Charge beyond
    /// ChaosChargedThrowThreshold is passed through untouched. A dropped warp fungus is
    /// queued for network destruction.
    /// </summary>
    public void OnChaosEndermanItemDropped(Item item, Character character, float thrownAmount)
    {
        // Besides the charge threshold, it needs an active run, non-null arguments and a Chaos
        // Enderman dropper.
        if (!_inRun || item == null || character == null) return;
        if (_ledger.GetClass(character) != ClassType.ChaosEnderman) return;
        // A charged throw above ChaosChargedThrowThreshold keeps the fungus in the world. Only a
        // plain or weak release is cleared.
        if (thrownAmount > ChaosChargedThrowThreshold) return;

        // Compares item ids, so any instance of the configured fungus prefab matches.
        if (!TryGetChaosFungusId(out ushort fungusId)) return;
        if (item.itemID != fungusId) return;

        // Queue the dropped instance for destruction later instead of destroying it
        // during the drop itself.
        if (item.photonView == null) return;
        // The Contains check stops repeated drop reports from queueing the same view twice.
        if (!_chaosPendingDropClears.Contains(item.photonView))
            _chaosPendingDropClears.Add(item.photonView);

        Plugin.Log.LogInfo($"[RollOfTheScout] 末影：{Nick(character)} 直接丢弃 1 个曲迁菇，将在下一帧清除。");
    }

    /// <summary>
    /// Drains the queue filled by OnChaosEndermanItemDropped, destroying each queued object across
    /// the network, then empties the list.
    /// </summary>
    private void ProcessChaosPendingDropClears()
    {
        if (_chaosPendingDropClears.Count == 0) return;
        for (int i = 0; i < _chaosPendingDropClears.Count; i++)
        {
            PhotonView view = _chaosPendingDropClears[i];
            // Unity's null check also catches views or objects that were destroyed after being
            // queued.
            if (view == null) continue;
            GameObject go = view.gameObject;
            if (go == null) continue;
            PhotonNetwork.Destroy(go);
        }
        // The queue is cleared even for skipped entries, so nothing is retried on a later call.
        _chaosPendingDropClears.Clear();
    }

    /// <summary>
    /// The id is resolved from config on every call, so changing the fungus prefab takes effect
    /// immediately. On failure the id is 0 and the result is false.
    /// </summary>
    private static bool TryGetChaosFungusId(out ushort itemId)
    {
        itemId = 0;
        string name = ModConfig.ChaosEnderman.WarpFungusItem.Value;
        if (string.IsNullOrEmpty(name)) return false;
        // An unknown prefab name or a null prefab means no fungus id, so the callers count nothing
        // or ignore the drop.
        if (!ItemDatabase.TryGetItem(name, out var prefab) || prefab == null) return false;
        itemId = prefab.itemID;
        return true;
    }

    /// <summary>
    /// Count every warp-fungus item the player currently owns: the inventory slots and any
    /// backpack contents whose prefab id matches the configured warp-fungus item.
    /// </summary>
    private int CountChaosWarpFungus(Character character)
    {
        // No player object or no resolvable fungus id gives 0.
        if (character == null || character.player == null) return 0;
        if (!TryGetChaosFungusId(out ushort fungusId)) return 0;

        int count = 0;
        // Counts matching slots, one per slot, in the player's own inventory first.
        ItemSlot[] slots = character.player.itemSlots;
        if (slots != null)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                ItemSlot slot = slots[i];
                if (slot == null || slot.IsEmpty()) continue;
                if (slot.prefab == null) continue;
                if (slot.prefab.itemID == fungusId) count++;
            }
        }
        // The backpack counts only when it holds backpack data with item slots.
        BackpackSlot backpack = character.player.backpackSlot;
        if (backpack != null && !backpack.IsEmpty() && backpack.data != null &&
            backpack.data.TryGetDataEntry(DataEntryKey.BackpackData, out BackpackData backpackData) &&
            backpackData != null && backpackData.itemSlots != null)
        {
            for (int i = 0; i < backpackData.itemSlots.Length; i++)
            {
                ItemSlot slot = backpackData.itemSlots[i];
                if (slot == null || slot.IsEmpty()) continue;
                if (slot.prefab == null) continue;
                // Backpack slots are counted with the same rules as the inventory slots, so the
                // total spans both.
                if (slot.prefab.itemID == fungusId) count++;
            }
        }

        return count;
    }
}
