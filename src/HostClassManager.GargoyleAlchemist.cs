/*
 * Runs host-side effects for two classes. A Gargoyle carries a petrify value that rises while it
 * stands still and falls while it moves; several of the writes clamp it to 0–100. An Alchemist's
 * drains, stone rolls and carried players trigger random outcomes. Petrify, read and written
 * through HostApi, is the shared state: the move check changes it, and the status-benefit, light,
 * guard, shell and pickup methods each compare it against their own configured thresholds. Pickup
 * rolls return a result enum that the caller acts on, while the code here only applies statuses,
 * buffs and log lines. Per-player GargoyleState and AlchemistState, keyed by ledger id, hold the
 * last position, last drained item, drain count and last carried player between calls.
 */
using HarmonyLib;
using Peak.Afflictions;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RollOfTheScout
{
    /// <summary>
    /// HOST-authoritative executor for class effects.
    /// </summary>
    public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
    {
        /// <summary>Host: standing still raises petrify up to the cap, moving lowers it.</summary>
        private void DoGargoyleMoveCheck(Character gargoyle)
        {
            // Null characters and characters without a ledger id are ignored before any state is
            // created, because state is stored under that id.
            if (gargoyle == null) return;
            string gargoyleId = _ledger.IdOf(gargoyle);
            if (string.IsNullOrEmpty(gargoyleId)) return;
            // A dead Gargoyle forgets its last position, so the first check after it comes back
            // only records a fresh position instead of measuring the distance from where it died.
            if (IsDead(gargoyle))
            {
                GetOrCreateGargoyleState(gargoyleId).HasLastCenter = false;
                return;
            }

            GargoyleState state = GetOrCreateGargoyleState(gargoyleId);
            Vector3 center = gargoyle.Center;
            // Movement is measured between two consecutive calls, so the distance threshold
            // applies per call interval. The very first call only records a position, which means
            // petrify changes start on the second call.
            if (state.HasLastCenter)
            {
                float moved = Vector3.Distance(center, state.LastCenter);
                int petrify = HostApi.GetPetrify(gargoyle);
                // Example: with a threshold of 0.1 m, a Gargoyle that moved 0.05 m counts as
                // standing still. A negative threshold becomes 0, and since a distance is never
                // below 0, every call then counts as moving.
                if (moved < Mathf.Max(0f, ModConfig.Gargoyle.MoveThresholdMeters.Value))
                {
                    // Example: with cap 60, gain 5 and petrify 58, petrify is set to 60 rather
                    // than 63. If petrify is already above the cap, this branch leaves it
                    // unchanged instead of lowering it.
                    int cap = Mathf.Clamp(ModConfig.Gargoyle.PetrifyCap.Value, 0, 100);
                    int gain = Mathf.Max(0, ModConfig.Gargoyle.StationaryPetrifyGain.Value);
                    if (gain > 0 && petrify < cap)
                        HostApi.SetPetrify(gargoyle, Mathf.Min(petrify + gain, cap));
                }
                else
                {
                    // Example: with loss 3 and petrify 2, petrify becomes 0, never negative. A
                    // loss configured at 0 or below disables the decay.
                    int loss = Mathf.Max(0, ModConfig.Gargoyle.MovingPetrifyLoss.Value);
                    if (loss > 0 && petrify > 0)
                        HostApi.SetPetrify(gargoyle, Mathf.Max(0, petrify - loss));
                }
            }
            // The position is stored after either branch runs, so the next call measures from
            // here.
            state.LastCenter = center;
            state.HasLastCenter = true;
        }

        /// <summary>Host: petrify thresholds unlock status relief for the Gargoyle.</summary>
        private void DoGargoyleStatusBenefits(Character gargoyle)
        {
            // Each unlock is checked on its own, so a high petrify earns every unlocked effect in
            // the same call. Thresholds are fractions scaled to petrify units: 0.4 becomes 40, and
            // petrify 40 already qualifies.
            int petrify = HostApi.GetPetrify(gargoyle);

            int drowsyAt = Mathf.RoundToInt(ModConfig.Gargoyle.DrowsyThreshold.Value * 100f);
            if (petrify >= drowsyAt)
            {
                // Reductions are passed to ApplyStatus as negative amounts. A value configured at
                // 0 or below skips the call.
                float drowsyReduce = Mathf.Max(0f, ModConfig.Gargoyle.DrowsyReduce.Value);
                if (drowsyReduce > 0f)
                    HostApi.ApplyStatus(gargoyle, CharacterAfflictions.STATUSTYPE.Drowsy, -drowsyReduce);
            }

            int staminaAt = Mathf.RoundToInt(ModConfig.Gargoyle.StaminaThreshold.Value * 100f);
            if (petrify >= staminaAt)
            {
                // Stamina is not clamped here, so a negative configured value is passed on as is.
                // Only exactly 0 skips it.
                float stamina = ModConfig.Gargoyle.StaminaGain.Value;
                if (stamina != 0f) HostApi.BoostExtraStamina(gargoyle, stamina);
                float poisonReduce = Mathf.Max(0f, ModConfig.Gargoyle.PoisonReduce.Value);
                float sporesReduce = Mathf.Max(0f, ModConfig.Gargoyle.SporesReduce.Value);
                // Both statuses go out in one call whenever either is positive, so the other may
                // be sent as a zero delta.
                if (poisonReduce > 0f || sporesReduce > 0f)
                    HostApi.ApplyStatusPair(gargoyle, CharacterAfflictions.STATUSTYPE.Poison, -poisonReduce,
                                            CharacterAfflictions.STATUSTYPE.Spores, -sporesReduce);
            }

            int hungerAt = Mathf.RoundToInt(ModConfig.Gargoyle.HungerThreshold.Value * 100f);
            if (petrify >= hungerAt)
            {
                float hungerReduce = Mathf.Max(0f, ModConfig.Gargoyle.HungerReduce.Value);
                float coldReduce = Mathf.Max(0f, ModConfig.Gargoyle.ColdReduce.Value);
                float hotReduce = Mathf.Max(0f, ModConfig.Gargoyle.HotReduce.Value);
                if (hungerReduce > 0f || coldReduce > 0f || hotReduce > 0f)
                    HostApi.ApplyStatuses(gargoyle, CharacterAfflictions.STATUSTYPE.Hunger, -hungerReduce,
                                          CharacterAfflictions.STATUSTYPE.Cold, -coldReduce,
                                          CharacterAfflictions.STATUSTYPE.Hot, -hotReduce);
            }

            int invincibleAt = Mathf.RoundToInt(ModConfig.Gargoyle.InvincibleThreshold.Value * 100f);
            // The item is fed only while the Fortified affliction is absent, so an active buff is
            // not re-fed on every call.
            if (ModConfig.Gargoyle.InvincibleEnabled.Value && petrify >= invincibleAt
                && !HasAffliction(gargoyle, Affliction.AfflictionType.Fortified))
            {
                FeedTransientItem(gargoyle, "FortifiedMilk", "石躯");
            }
        }

        /// <summary>Host: daylight makes a lightly petrified Gargoyle drowsy; heavy drowsiness hurts
        /// and petrifies it further.</summary>
        private void DoGargoyleLightShy(Character gargoyle)
        {
            // This threshold is compared against petrify directly, without the ×100 scaling used
            // in the status benefits.
            int petrify = HostApi.GetPetrify(gargoyle);
            DayNightManager dayNight = DayNightManager.instance;
            // A missing DayNightManager counts as daytime, as does any isDay value of 0.5 or more.
            if ((dayNight == null || dayNight.isDay >= 0.5f)
                && petrify < ModConfig.Gargoyle.LightLowPetrifyThreshold.Value)
            {
                float dayDrowsy = ModConfig.Gargoyle.LightDayDrowsy.Value;
                if (dayDrowsy > 0f)
                    HostApi.ApplyStatus(gargoyle, CharacterAfflictions.STATUSTYPE.Drowsy, dayDrowsy);
            }

            // Drowsy is read after the daytime dose has been added, so that dose can push it over
            // the threshold in the same call. A threshold of 0 or below disables the penalty.
            float drowsyAt = ModConfig.Gargoyle.LightDrowsyThreshold.Value;
            if (drowsyAt > 0f && HostApi.GetStatus(gargoyle, CharacterAfflictions.STATUSTYPE.Drowsy) >= drowsyAt)
            {
                float injury = Mathf.Max(0f, ModConfig.Gargoyle.LightDrowsyInjury.Value);
                if (injury > 0f)
                    HostApi.ApplyStatus(gargoyle, CharacterAfflictions.STATUSTYPE.Injury, injury);
                // The gain is added to a fresh read of petrify and is not clamped at this point.
                int petrifyGain = Mathf.Max(0, ModConfig.Gargoyle.LightDrowsyPetrify.Value);
                if (petrifyGain > 0)
                    HostApi.SetPetrify(gargoyle, HostApi.GetPetrify(gargoyle) + petrifyGain);
            }
        }

        /// <summary>Host: a sufficiently petrified Gargoyle shields the players around it.</summary>
        private void DoGargoyleGuard(Character gargoyle)
        {
            // Two checks come before any player is touched: petrify is compared against the raw
            // integer threshold, and a radius of 0 or below turns the guard off.
            if (HostApi.GetPetrify(gargoyle) < ModConfig.Gargoyle.GuardPetrifyThreshold.Value) return;
            float radius = Mathf.Max(0f, ModConfig.Gargoyle.GuardRadius.Value);
            if (radius <= 0f) return;

            float injuryReduce = Mathf.Max(0f, ModConfig.Gargoyle.GuardInjuryReduce.Value);
            bool invincible = ModConfig.Gargoyle.GuardInvincible.Value;
            foreach (Character other in HostApi.GetCharactersInRadius(gargoyle.Center, radius))
            {
                // The Gargoyle never guards itself, and dead players are skipped.
                if (other == null || other == gargoyle || IsDead(other)) continue;
                if (injuryReduce > 0f)
                    HostApi.ApplyStatus(other, CharacterAfflictions.STATUSTYPE.Injury, -injuryReduce);
                // Each nearby player is fed the item only if they lack Fortified, so the same
                // player is not re-fed while it lasts.
                if (invincible && !HasAffliction(other, Affliction.AfflictionType.Fortified))
                    FeedTransientItem(other, "FortifiedMilk", "守护");
            }
        }

        /// <summary>Host: above the shell threshold the Gargoyle breaks out of its shell, sheds petrify,
        /// gains buffs and refreshes the players around it. Returns whether it broke.</summary>
        private bool DoGargoyleShellBreak(Character gargoyle)
        {
            // Petrify must be strictly above the threshold; a value equal to it does not break the
            // shell.
            int petrify = HostApi.GetPetrify(gargoyle);
            if (petrify <= ModConfig.Gargoyle.ShellPetrifyThreshold.Value) return false;

            // Example: with petrify 90 and a clear of 30, the result is 60; with a clear of 100 it
            // clamps to 0.
            HostApi.SetPetrify(gargoyle,
                Mathf.Clamp(petrify - Mathf.Max(0, ModConfig.Gargoyle.ShellPetrifyClear.Value), 0, 100));
            // Each self-buff is granted only if its affliction is not already active.
            if (ModConfig.Gargoyle.ShellInvincible.Value
                && !HasAffliction(gargoyle, Affliction.AfflictionType.Fortified))
                FeedTransientItem(gargoyle, "FortifiedMilk", "破壳");
            if (ModConfig.Gargoyle.ShellSprint.Value
                && !HasAffliction(gargoyle, Affliction.AfflictionType.FasterBoi))
                GrantSprint(gargoyle, "破壳", false, -1f);
            if (ModConfig.Gargoyle.ShellInfiniteStamina.Value
                && !HasAffliction(gargoyle, Affliction.AfflictionType.InfiniteStamina))
                GrantInfiniteStamina(gargoyle, "破壳");

            // The Gargoyle's own buffs above are already applied, so with a radius of 0 or below
            // the break still counts and returns true.
            float radius = Mathf.Max(0f, ModConfig.Gargoyle.ShellRadius.Value);
            float drowsyReduce = Mathf.Max(0f, ModConfig.Gargoyle.ShellDrowsyReduce.Value);
            float stamina = ModConfig.Gargoyle.ShellStaminaGain.Value;
            if (radius <= 0f) return true;

            // Unlike the guard, this loop does not skip the Gargoyle, so if the radius query
            // returns it, it also gets the drowsy relief and stamina.
            foreach (Character other in HostApi.GetCharactersInRadius(gargoyle.Center, radius))
            {
                if (other == null || IsDead(other)) continue;
                if (drowsyReduce > 0f)
                    HostApi.ApplyStatus(other, CharacterAfflictions.STATUSTYPE.Drowsy, -drowsyReduce);
                if (stamina != 0f)
                    HostApi.BoostExtraStamina(other, stamina);
            }
            // The logged value is the petrify read before the clear.
            Plugin.Log.LogInfo($"[RollOfTheScout] 破壳：{Nick(gargoyle)} 石化 {petrify} → 0，范围内玩家清困倦 / 回体力。");
            return true;
        }

        /// <summary>Host: the Gargoyle just picked up an item. Returns what happens to it.</summary>
        public GargoylePickupResult OnGargoylePickup(Item item, Character character)
        {
            // Every failed gate returns Keep, so an item is only changed for a live Gargoyle,
            // during a run, with both toggles on.
            if (!_inRun) return GargoylePickupResult.Keep;
            if (!ModConfig.General.Enabled.Value || !ModConfig.Gargoyle.Enabled.Value) return GargoylePickupResult.Keep;
            if (item == null || character == null || IsDead(character)) return GargoylePickupResult.Keep;
            if (_ledger.GetClass(character) != ClassType.Gargoyle) return GargoylePickupResult.Keep;

            string prefab = PrefabNameOf(item);
            // Petrify is read once, and every branch below works from this value.
            int petrify = HostApi.GetPetrify(character);

            // ── Food-to-stone branch ──
            // At or above the food threshold, picking up food (not in the exempt list) turns it into a Stone.
            if (petrify >= ModConfig.Gargoyle.FoodPetrifyThreshold.Value
                && IsEdibleItem(item)
                && !NameListContains(ModConfig.Gargoyle.FoodExemptItems.Value, ref _gargoyleExemptRaw,
                                     _gargoyleExempt, prefab))
            {
                // A full inventory leaves the food as an ordinary pickup rather than losing it.
                if (!HostApi.CanAcceptPickup(character)) return GargoylePickupResult.Keep;   // inventory full
                // GiveStone is returned only when the configured prefab name resolves; otherwise
                // the food is kept unchanged.
                Item foodStone = ResolveGargoylePrefab(ModConfig.Gargoyle.FoodToStoneItem.Value,
                    ref _gargoyleStoneItemName, ref _gargoyleStonePrefab);
                if (foodStone != null)
                {
                    Plugin.Log.LogInfo($"[RollOfTheScout] 石化：{Nick(character)} 的 "
                                       + $"{prefab} 被石化成 {foodStone.gameObject.name}（石化 {petrify}）。");
                    return GargoylePickupResult.GiveStone;
                }
                return GargoylePickupResult.Keep;
            }

            // The Gargoyle's own Stone?
            Item stonePrefab = ResolveGargoylePrefab(ModConfig.Gargoyle.StoneItem.Value,
                ref _gargoyleStoneItemName, ref _gargoyleStonePrefab);
            // Only an item whose itemID matches the resolved Stone prefab enters the roll. An
            // unresolved name keeps every item.
            if (stonePrefab == null || stonePrefab.itemID != item.itemID) return GargoylePickupResult.Keep;
            // Inventory gate: with a full inventory the Stone is kept without a roll.
            if (!HostApi.CanAcceptPickup(character)) return GargoylePickupResult.Keep;

            // ── Stone-branch roll: cumulative thresholds, each capped at 1 ──
            float noChangeAt = Mathf.Clamp01(ModConfig.Gargoyle.StoneNoChangeChance.Value);
            // Example: chances of 0.3, 0.2, 0.2, 0.2 and 0.2 give bounds 0.3, 0.5, 0.7, 0.9 and
            // 1.0, and a roll of 0.62 lands in the hunger-and-sprint band. When the chances sum
            // above 1, the later bands shrink to zero width; for example, 0.9 + 0.3 caps at 1.0.
            float petrifyStaminaAt = Mathf.Min(1f, noChangeAt + Mathf.Clamp01(ModConfig.Gargoyle.StonePetrifyStaminaChance.Value));
            float hungerSprintAt = Mathf.Min(1f, petrifyStaminaAt + Mathf.Clamp01(ModConfig.Gargoyle.StoneHungerSprintChance.Value));
            float cleanseAt = Mathf.Min(1f, hungerSprintAt + Mathf.Clamp01(ModConfig.Gargoyle.StoneCleanseChance.Value));
            float statueAt = Mathf.Min(1f, cleanseAt + Mathf.Clamp01(ModConfig.Gargoyle.StoneStatueChance.Value));
            // Each band below is tested with a strict less-than against its cumulative bound, in
            // order.
            float roll = UnityEngine.Random.value;
            if (roll < noChangeAt) return GargoylePickupResult.Keep;                    // stone unchanged
            if (roll < petrifyStaminaAt)                                                // petrify + stamina
            {
                // The gain is added to the petrify read at the start and clamped to 0–100, so 95 +
                // 10 becomes 100.
                int petrifyGain = Mathf.Max(0, ModConfig.Gargoyle.StonePetrifyGain.Value);
                if (petrifyGain > 0)
                    HostApi.SetPetrify(character, Mathf.Clamp(petrify + petrifyGain, 0, 100));
                // Injury is reduced by a fractional amount; the log shows it ×100.
                float injuryReduce = Mathf.Max(0f, ModConfig.Gargoyle.StoneInjuryReduce.Value);
                if (injuryReduce > 0f) HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Injury, -injuryReduce);
                float stamina = ModConfig.Gargoyle.StoneStaminaGain.Value;
                if (stamina != 0f) HostApi.BoostExtraStamina(character, stamina);
                Plugin.Log.LogInfo($"[RollOfTheScout] 石化·石头：{Nick(character)} +{petrifyGain} "
                                   + $"石化、-{injuryReduce * 100f:0.#} 损伤、+{stamina} 体力（石头消失）。");
                return GargoylePickupResult.Vanish;
            }
            if (roll < hungerSprintAt)                                                  // petrify + hunger + sprint
            {
                // This uses the same petrify gain as the stamina band, but it trades the injury
                // and stamina effects for hunger relief and a sprint.
                int petrifyGain = Mathf.Max(0, ModConfig.Gargoyle.StonePetrifyGain.Value);
                if (petrifyGain > 0)
                    HostApi.SetPetrify(character, Mathf.Clamp(petrify + petrifyGain, 0, 100));
                float hungerReduce = Mathf.Max(0f, ModConfig.Gargoyle.StoneHungerReduce.Value);
                if (hungerReduce > 0f)
                    HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Hunger, -hungerReduce);
                // The sprint depends only on its own toggle, not on whether any hunger was
                // removed.
                if (ModConfig.Gargoyle.StoneSprintEnabled.Value)
                    GrantSprint(character, "石化·解饿", false, -1f);
                Plugin.Log.LogInfo($"[RollOfTheScout] 石化·解饿：{Nick(character)} +{petrifyGain} 石化、"
                                   + $"-{hungerReduce * 100f:0.#} 饥饿并获得一次加速（石头消失）。");
                return GargoylePickupResult.Vanish;
            }
            if (roll < cleanseAt)                                                       // cleanse
            {
                HostApi.ClearNegativeStatuses(character, true, true);   // everything but curse + petrify
                // The invincibility item is added on top of the cleanse only when enabled and
                // Fortified is not already active.
                if (ModConfig.Gargoyle.StoneCleanseInvincible.Value
                    && !HasAffliction(character, Affliction.AfflictionType.Fortified))
                {
                    FeedTransientItem(character, "FortifiedMilk", "石化·清负");
                }
                Plugin.Log.LogInfo($"[RollOfTheScout] 石化·清负：{Nick(character)} 清除负面状态"
                                   + $"（诅咒与石化除外，石头消失）。");
                return GargoylePickupResult.Vanish;
            }
            if (roll < statueAt)                                                        // statue or curse
            {
                // Example: with high 80, low 40 and a clear of 100, petrify 85 gives a statue and
                // drops to 0; petrify 50 also adds curse before giving the statue; petrify 30
                // keeps the Stone. The high bound is checked first, so if low exceeds high, the
                // low band is unreachable.
                int highThreshold = ModConfig.Gargoyle.StoneStatueHighThreshold.Value;
                int lowThreshold = ModConfig.Gargoyle.StoneStatueLowThreshold.Value;
                int petrifyClear = Mathf.Max(0, ModConfig.Gargoyle.StoneStatuePetrifyClear.Value);
                if (petrify >= highThreshold)
                {
                    HostApi.SetPetrify(character, Mathf.Clamp(petrify - petrifyClear, 0, 100));
                    Plugin.Log.LogInfo($"[RollOfTheScout] 石化·雕像：{Nick(character)} 石化 "
                        + $"{petrify} 清零，石头化为 {ModConfig.Gargoyle.StatueItem.Value}。");
                    return GargoylePickupResult.GiveStatue;
                }
                if (petrify >= lowThreshold)
                {
                    // The curse is applied before petrify is lowered; the curse branch returns the
                    // same GiveStatue result as the high branch.
                    float curse = Mathf.Max(0f, ModConfig.Gargoyle.StoneStatueCurse.Value);
                    if (curse > 0f) HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Curse, curse);
                    HostApi.SetPetrify(character, Mathf.Clamp(petrify - petrifyClear, 0, 100));
                    Plugin.Log.LogInfo($"[RollOfTheScout] 石化·雕像：{Nick(character)} +"
                        + $"{curse * 100f:0.#} 诅咒、石化 {petrify} 清零，"
                        + $"石头化为 {ModConfig.Gargoyle.StatueItem.Value}。");
                    return GargoylePickupResult.GiveStatue;
                }
                // Below the low threshold: no effect, the Stone is kept.
                Plugin.Log.LogInfo($"[RollOfTheScout] 石化·雕像：{Nick(character)} 石化 "
                    + $"{petrify} 未达到 {lowThreshold}，本次无效果（石头保留）。");
                return GargoylePickupResult.Keep;
            }
            // Reached when the bands sum below 1, or on a roll of exactly 1.0 when statueAt is 1.
            return GargoylePickupResult.Keep;
        }

        /// <summary>Resolves a Gargoyle item by prefab, caching against the configured name.</summary>
        private static Item ResolveGargoylePrefab(string configuredName, ref string cachedName,
                                                  ref Item cachedPrefab)
        {
            // A null name becomes empty, and the name is trimmed before the case-insensitive cache
            // comparison.
            string name = configuredName != null ? configuredName.Trim() : string.Empty;
            // An empty cached name never counts as a hit, so an empty configuration resolves again
            // on every call and returns null.
            if (!string.IsNullOrEmpty(cachedName)
                && string.Equals(cachedName, name, StringComparison.OrdinalIgnoreCase))
            {
                return cachedPrefab;
            }
            // One name and prefab pair is cached, so a different name replaces the previous entry.
            cachedName = name;
            cachedPrefab = null;
            // A failed lookup stores null under the new name, so the miss is remembered until the
            // name changes.
            if (!string.IsNullOrEmpty(name) && ItemDatabase.TryGetItem(name, out Item prefab))
                cachedPrefab = prefab;
            return cachedPrefab;
        }

        /// <summary>
        /// Creates the state on first use and returns the same instance afterwards, so changes made
        /// to it persist across calls for that id.
        /// </summary>
        private AlchemistState GetOrCreateAlchemistState(string id)
        {
            if (!_alchemistStates.TryGetValue(id, out AlchemistState state))
            {
                state = new AlchemistState();
                _alchemistStates[id] = state;
            }
            return state;
        }

        /// <summary>Whether the prefab is in the configured Alchemist tool list (re-parsed on change).</summary>
        private bool IsAlchemistTool(string prefabName)
        {
            if (string.IsNullOrEmpty(prefabName)) return false;
            string raw = ModConfig.Alchemist.EquivToolItems.Value;
            // The set is rebuilt only when the configured text differs from the text last parsed.
            if (raw != _alchemistToolRaw)
            {
                _alchemistToolRaw = raw;
                _alchemistTools.Clear();
                foreach (string name in WeightedPicker.ParseList(raw))
                    _alchemistTools.Add(name);
            }
            return _alchemistTools.Contains(prefabName);
        }

        /// <summary>The configured status pool; unknown names are skipped and warned about once per value.</summary>
        private List<CharacterAfflictions.STATUSTYPE> AlchemistStatusPool()
        {
            string raw = ModConfig.Alchemist.EquivStatusPool.Value;
            // A cache hit needs a non-empty pool, so a configuration with no valid names is parsed
            // again on every call. The warning below has its own guard.
            if (raw == _alchemistStatusPoolRaw && _alchemistStatusPool.Count > 0) return _alchemistStatusPool;

            _alchemistStatusPoolRaw = raw;
            _alchemistStatusPool.Clear();
            List<string> unknown = new List<string>();
            foreach (string name in WeightedPicker.ParseList(raw))
            {
                // Enum.TryParse also accepts numeric text and ignores case. IsDefined rejects
                // numbers outside the defined members, and duplicate names are added once.
                if (Enum.TryParse(name, true, out CharacterAfflictions.STATUSTYPE status)
                    && Enum.IsDefined(typeof(CharacterAfflictions.STATUSTYPE), status))
                {
                    if (!_alchemistStatusPool.Contains(status)) _alchemistStatusPool.Add(status);
                }
                else
                {
                    unknown.Add(name);
                }
            }
            // The warning is tied to the raw text, so each distinct configuration value is
            // reported only once.
            if (unknown.Count > 0 && raw != _alchemistStatusPoolWarnedRaw)
            {
                _alchemistStatusPoolWarnedRaw = raw;
                Plugin.Log.LogWarning($"[RollOfTheScout] 等价交换：状态池中有 {unknown.Count} 个无法识别的名字已跳过："
                                      + string.Join(", ", unknown));
            }
            return _alchemistStatusPool;
        }

        /// <summary>
        /// Picks one status from the pool uniformly and applies the configured amount. An amount of
        /// 0 or below, or an empty pool, does nothing.
        /// </summary>
        private void ApplyAlchemistRandomStatus(Character character)
        {
            float amount = ModConfig.Alchemist.EquivStatusAmount.Value;
            if (amount <= 0f) return;
            List<CharacterAfflictions.STATUSTYPE> pool = AlchemistStatusPool();
            if (pool.Count == 0) return;
            // The upper bound of the integer Random.Range is exclusive, so every pool index is
            // reachable.
            CharacterAfflictions.STATUSTYPE status = pool[UnityEngine.Random.Range(0, pool.Count)];
            HostApi.ApplyStatus(character, status, amount);
            Plugin.Log.LogInfo($"[RollOfTheScout] 等价交换：{Nick(character)} 随机负面状态 {status} +{amount * 100f:0.#}。");
        }

        /// <summary>Weighted pick of a conversion category, then a random prefab from its list;
        /// null when all weights are zero or the picked list is empty.</summary>
        private string PickAlchemistConversionTarget()
        {
            float[] weights =
            {
                ModConfig.Alchemist.ConvertStoneStickChance.Value,
                ModConfig.Alchemist.ConvertRootBeanChance.Value,
                ModConfig.Alchemist.ConvertRopeDrinkChance.Value,
                ModConfig.Alchemist.ConvertClimbToolChance.Value,
                ModConfig.Alchemist.ConvertBalloonChance.Value,
                ModConfig.Alchemist.ConvertAntiGravityChance.Value,
                ModConfig.Alchemist.ConvertPandoraChance.Value,
                ModConfig.Alchemist.ConvertExplosiveChance.Value,
                ModConfig.Alchemist.ConvertStatueChance.Value,
                ModConfig.Alchemist.ConvertDollChance.Value,
            };
            string[] lists =
            {
                ModConfig.Alchemist.ConvertStoneStickItems.Value,
                ModConfig.Alchemist.ConvertRootBeanItems.Value,
                ModConfig.Alchemist.ConvertRopeDrinkItems.Value,
                ModConfig.Alchemist.ConvertClimbToolItems.Value,
                ModConfig.Alchemist.ConvertBalloonItems.Value,
                ModConfig.Alchemist.ConvertAntiGravityItems.Value,
                ModConfig.Alchemist.ConvertPandoraItems.Value,
                ModConfig.Alchemist.ConvertExplosiveItems.Value,
                ModConfig.Alchemist.ConvertStatueItems.Value,
                ModConfig.Alchemist.ConvertDollItems.Value,
            };

            float total = 0f;
            // Negative weights count as 0; if no weight is positive, there is nothing to pick.
            for (int i = 0; i < weights.Length; i++) total += Mathf.Max(0f, weights[i]);
            if (total <= 0f) return null;

            // Example: weights 1, 0 and 3 (the rest 0) give a total of 4; a roll of 2.5 passes
            // running sums 1, 1 and 4 and picks index 2. A zero weight never adds to the sum, so
            // it can only be picked through the default below.
            float roll = UnityEngine.Random.value * total;
            float acc = 0f;
            // The default covers a roll equal to the total, which Random.value can produce at 1.0
            // and which the strict comparison never catches.
            int picked = weights.Length - 1;
            for (int i = 0; i < weights.Length; i++)
            {
                acc += Mathf.Max(0f, weights[i]);
                if (roll < acc)
                {
                    picked = i;
                    break;
                }
            }

            // The picked list is parsed on every call; an empty list returns null even though a
            // category was chosen.
            List<string> names = WeightedPicker.ParseList(lists[picked]);
            if (names.Count == 0) return null;
            return names[UnityEngine.Random.Range(0, names.Count)];
        }

        /// <summary>Host: a drained item relieves negatives / petrify and grants stamina; every Nth
        /// distinct drain gives a reward (repeating the last item does not count).</summary>
        private void DoAlchemistDrain(Character character, string itemName, AlchemistState state)
        {
            float statusReduce = ModConfig.Alchemist.DrainStatusReduce.Value;
            int petrifyReduce = Mathf.Max(0, ModConfig.Alchemist.DrainPetrifyReduce.Value);
            bool petrifyReduced = false;
            // A status reduction of 0 or below skips the generic reduction, and the whole send is
            // skipped when neither reduction applies.
            if (statusReduce > 0f || petrifyReduce > 0)
            {
                // All deltas are built into one array and sent in a single call; slots left at 0
                // are unchanged.
                float[] deltas = new float[HostApi.StatusArrayLength];
                const int petrifyIndex = 13;
                // The petrify slot is left out of the generic reduction even if listed, so it only
                // receives the scaled petrify amount below.
                foreach (int index in MageCurableIndices)
                {
                    if (index != petrifyIndex && statusReduce > 0f)
                        deltas[index] = -statusReduce;
                }
                if (petrifyReduce > 0)
                {
                    // Petrify is configured in integer units and sent as a fraction: 20 becomes
                    // −0.2.
                    deltas[petrifyIndex] = -petrifyReduce / 100f;
                    petrifyReduced = true;
                }
                HostApi.SendStatuses(character, deltas);
            }

            float stamina = ModConfig.Alchemist.DrainStamina.Value;
            if (stamina != 0f) HostApi.BoostExtraStamina(character, stamina);

            // The comparison ignores case, and an empty last item never matches, so the first
            // drain always counts.
            bool sameAsLast = !string.IsNullOrEmpty(state.LastDrainItem)
                              && string.Equals(state.LastDrainItem, itemName, StringComparison.OrdinalIgnoreCase);
            state.LastDrainItem = itemName;
            // Example: with every = 3, draining A, B, B, C gives counts 1, 2, 2, 3; the third
            // distinct drain earns a reward and resets the count to 0.
            if (!sameAsLast) state.DrainCount++;

            int every = ModConfig.Alchemist.DrainRewardEvery.Value;
            // With every at 0 or below there is no reward and the count keeps growing.
            bool reward = every > 0 && state.DrainCount >= every;
            if (reward) state.DrainCount = 0;

            string note = sameAsLast ? "；与上次同类物品相同，本次不计数" : string.Empty;
            Plugin.Log.LogInfo($"[RollOfTheScout] 能量汲取：{Nick(character)} 拾取的 {itemName} 被销毁，"
                               + $"负面 -{statusReduce * 100f:0.#}、石化 -{(petrifyReduced ? petrifyReduce : 0)}、额外体力 +{stamina}"
                               + $"（累计 {state.DrainCount}/{every}{note}）。");
            // The reward is given after the log line, so the logged count already shows the reset.
            if (reward) GiveAlchemistDrainReward(character);
        }

        /// <summary>
        /// Picks one reward with chances treated as relative weights: clamped chances of 0.1, 0.1
        /// and 0 each give a one-in-two pick between the first two.
        /// </summary>
        private void GiveAlchemistDrainReward(Character character)
        {
            float cureAll = Mathf.Clamp01(ModConfig.Alchemist.DrainCureAllChance.Value);
            float pandora = Mathf.Clamp01(ModConfig.Alchemist.DrainPandoraChance.Value);
            float dynamite = Mathf.Clamp01(ModConfig.Alchemist.DrainDynamiteChance.Value);
            float total = cureAll + pandora + dynamite;
            if (total <= 0f) return;

            // Example: chances 0.2, 0.3 and 0.5 give a total of 1, and a roll of 0.4 falls between
            // 0.2 and 0.5, so the pandora reward is chosen. A roll equal to the total lands in the
            // last branch.
            float roll = UnityEngine.Random.value * total;
            string prefab;
            string label;
            if (roll < cureAll)
            {
                prefab = ModConfig.Alchemist.DrainCureAllItem.Value;
                label = "万灵药";
            }
            else if (roll < cureAll + pandora)
            {
                prefab = ModConfig.Alchemist.DrainPandoraItem.Value;
                label = "潘多拉餐盒";
            }
            else
            {
                prefab = ModConfig.Alchemist.DrainDynamiteItem.Value;
                label = "炸药";
            }
            // An empty configured prefab gives nothing, without a warning.
            if (string.IsNullOrEmpty(prefab)) return;

            // A failed grant is only logged; there is no retry and the drain count stays reset.
            if (HostApi.GiveItemForceHold(character, prefab, out ItemSlot _))
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 能量汲取：{Nick(character)} 额外奖励 {label}（{prefab}）。");
                return;
            }
            Plugin.Log.LogWarning($"[RollOfTheScout] 能量汲取：{Nick(character)} 的额外奖励 {prefab} 发放失败。");
        }

        /// <summary>Host: philosopher's-stone roll - statue, doll, gem, or (fallback) a full cleanse.</summary>
        private AlchemistPickupResult DoAlchemistSageRoll(Character character, out string givePrefab)
        {
            givePrefab = null;
            // Unlike the Gargoyle roll, these bounds are not capped at 1. Example: 0.1, 0.1 and
            // 0.1 give 0.1, 0.2 and 0.3; a roll of 0.25 gives a gem and a roll of 0.5 reaches the
            // cleanse fallback.
            float statueAt = Mathf.Clamp01(ModConfig.Alchemist.SageStatueChance.Value);
            float dollAt = statueAt + Mathf.Clamp01(ModConfig.Alchemist.SageDollChance.Value);
            float gemAt = dollAt + Mathf.Clamp01(ModConfig.Alchemist.SageGemChance.Value);
            float roll = UnityEngine.Random.value;

            if (roll < statueAt)
            {
                givePrefab = ModConfig.Alchemist.SageStatueItem.Value;
                Plugin.Log.LogInfo($"[RollOfTheScout] 贤者之石：{Nick(character)} 的石头化为童军雕像（{givePrefab}）。");
                return AlchemistPickupResult.Give;
            }
            if (roll < dollAt)
            {
                givePrefab = ModConfig.Alchemist.SageDollItem.Value;
                Plugin.Log.LogInfo($"[RollOfTheScout] 贤者之石：{Nick(character)} 的石头化为古老玩偶（{givePrefab}）。");
                return AlchemistPickupResult.Give;
            }
            if (roll < gemAt)
            {
                List<string> gems = WeightedPicker.ParseList(ModConfig.Alchemist.SageGemItems.Value);
                // An empty gem list falls through to the cleanse fallback instead of giving
                // nothing.
                if (gems.Count > 0)
                {
                    givePrefab = gems[UnityEngine.Random.Range(0, gems.Count)];
                    Plugin.Log.LogInfo($"[RollOfTheScout] 贤者之石：{Nick(character)} 的石头化为童军宝石 {givePrefab}。");
                    return AlchemistPickupResult.Give;
                }
            }

            // With the cleanse turned off, the roll returns Give with a Stone prefab, so the
            // caller hands back a Stone instead of making it vanish.
            if (!ModConfig.Alchemist.SageCleanseEnabled.Value)
            {
                givePrefab = "Stone";
                Plugin.Log.LogInfo($"[RollOfTheScout] 贤者之石：清负分支已关闭，{Nick(character)} 的石头保留。");
                return AlchemistPickupResult.Give;
            }

            // Unlike the Gargoyle cleanse, this uses the clear-all call, with no exclusion flags
            // passed.
            HostApi.ClearAllNegativeStatuses(character);
            float stamina = ModConfig.Alchemist.SageCleanseStamina.Value;
            if (stamina != 0f) HostApi.BoostExtraStamina(character, stamina);
            if (ModConfig.Alchemist.SageCleanseInvincible.Value
                && !HasAffliction(character, Affliction.AfflictionType.Fortified))
                FeedTransientItem(character, "FortifiedMilk", "贤者之石");
            Plugin.Log.LogInfo($"[RollOfTheScout] 贤者之石：{Nick(character)} 的石头消失，清除所有负面、额外体力 +{stamina}、获得一次无敌。");
            return AlchemistPickupResult.Vanish;
        }

        /// <summary>Host: on each interval, an Alchemist that starts carrying a new (not truly dead)
        /// player triggers the forbidden transmutation on them.</summary>
        private void TickAlchemist(List<Character> characters)
        {
            if (!ModConfig.General.Enabled.Value || !ModConfig.Alchemist.Enabled.Value) return;
            if (!_ledger.HasClassInRoom(ClassType.Alchemist)) return;
            // An interval of 0 or below turns the forbidden transmutation off.
            float interval = ModConfig.Alchemist.ForbiddenIntervalSeconds.Value;
            if (interval <= 0f) return;

            // One timer is shared by every Alchemist, and each tick examines them all. Time beyond
            // the interval is discarded on reset, and a carry that starts and ends between two
            // ticks is never seen.
            _alchemistCarryTimer += Time.deltaTime;
            if (_alchemistCarryTimer < interval) return;
            _alchemistCarryTimer = 0f;

            foreach (Character alchemist in characters)
            {
                if (_ledger.GetClass(alchemist) != ClassType.Alchemist || IsDead(alchemist)) continue;
                string alchemistId = _ledger.IdOf(alchemist);
                if (string.IsNullOrEmpty(alchemistId)) continue;

                AlchemistState state = GetOrCreateAlchemistState(alchemistId);
                Character carried = alchemist.data != null ? alchemist.data.carriedPlayer : null;
                // When not carrying anyone, the Alchemist's memory is cleared, so carrying the
                // same player again later triggers again.
                if (carried == null || carried.photonView == null)
                {
                    state.LastCarriedId = null;
                    continue;
                }
                string carriedId = _ledger.IdOf(carried);
                // The same carried id as at the last tick is skipped, so one continuous carry
                // triggers only once.
                if (string.IsNullOrEmpty(carriedId)
                    || string.Equals(state.LastCarriedId, carriedId, StringComparison.Ordinal))
                    continue;
                // The id is recorded before the death check, so a truly dead carried player is not
                // checked again while the carry lasts.
                state.LastCarriedId = carriedId;
                if (!IsTrueDead(carried))
                    DoAlchemistForbidden(alchemist, carried);
            }
        }

        /// <summary>Host: either turns the carried player into a skeleton (curse on the Alchemist),
        /// or makes them use the skull item and spawns a zombie at their spot.</summary>
        private void DoAlchemistForbidden(Character alchemist, Character carried)
        {
            // Example: a chance of 0.3 sends about 30% of carries to the skeleton branch and the
            // rest to the skull-and-zombie path.
            float skeletonChance = Mathf.Clamp01(ModConfig.Alchemist.ForbiddenSkeletonChance.Value);
            if (UnityEngine.Random.value < skeletonChance)
            {
                // A player who is already a skeleton ends the call without curse and without
                // falling through to the skull path.
                if (carried.data != null && carried.data.isSkeleton)
                {
                    Plugin.Log.LogInfo($"[RollOfTheScout] 禁忌炼成：{Nick(carried)} 已经是骷髅，本次不重复转化。");
                    return;
                }
                carried.data.SetSkeleton(true);
                // The curse is applied to the Alchemist, not the carried player; a value of 0 or
                // below skips it.
                float curse = Mathf.Max(0f, ModConfig.Alchemist.ForbiddenSelfCurse.Value);
                if (curse > 0f)
                    HostApi.ApplyStatus(alchemist, CharacterAfflictions.STATUSTYPE.Curse, curse);
                Plugin.Log.LogInfo($"[RollOfTheScout] 禁忌炼成：{Nick(alchemist)} 背起 {Nick(carried)}，"
                                   + $"将其变为骷髅，自身诅咒 +{curse * 100f:0.#}。");
                return;
            }

            // An empty skull name skips feeding, but the zombie is still spawned at the carried
            // player's position.
            string skull = ModConfig.Alchemist.ForbiddenSkullItem.Value;
            if (!string.IsNullOrEmpty(skull))
                FeedTransientItem(carried, skull, "禁忌炼成");
            SpawnAlchemistZombieAt(carried.Center);
            Plugin.Log.LogInfo($"[RollOfTheScout] 禁忌炼成：{Nick(alchemist)} 背起 {Nick(carried)}，"
                               + $"使其被使用 {skull}，并在原地生成 1 个僵尸。");
        }
    }
}
