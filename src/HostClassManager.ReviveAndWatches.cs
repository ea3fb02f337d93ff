/*
 * Keeps host-side status corrections and timed-effect watches for characters, keyed by ledger id.
 * When some classes die or are about to be revived, their curse and petrify are recorded. On
 * revive, curse is set back at once and a petrify target is queued for repeated rechecks.
 * RevertMorale turns recorded morale targets into revert jobs. TickMoraleReverts then removes, in
 * whole increments, only the penalty that shows above each pre-penalty baseline, and lowers the
 * stored death values to match. Sprint and stamina watches track affliction presence frame by
 * frame, clear drowsiness when the effect ends, and give up on timeouts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using HarmonyLib;
using Peak.Afflictions;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;

namespace RollOfTheScout;

public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
{
    /// <summary>
    /// Builds one revert job per active character found in _moraleTargets. The curse amount comes
    /// straight from config. The petrify amount is a fraction scaled to whole points, so 0.05
    /// becomes 5. A kind is reverted for a player only when its config amount is positive and a
    /// pre-penalty baseline was recorded for that player.
    /// </summary>
    private void RevertMorale(Character leader)
    {
        // Nothing is recorded since the last revive. The clears at the end of this method make a
        // repeated call land here.
        if (_moraleTargets.Count == 0)
        {
            return;
        }

        float applied = ModConfig.Leader.MoraleCurseAmount.Value;
        float petrifyApplied = ModConfig.Leader.MoralePetrifyAmount.Value;
        int petrifyPoints = Mathf.RoundToInt(petrifyApplied * 100f);
        float now = Time.time;
        int queued = 0;
        foreach (Character target in HostApi.GetActiveCharacters())
        {
            string id = _ledger.IdOf(target);
            if (string.IsNullOrEmpty(id) || !_moraleTargets.Contains(id))
            {
                continue;
            }

            float before = 0f;
            int petrifyBefore = 0;
            float curseRemaining = 0f;
            int petrifyRemaining = 0;
            // On a failed lookup TryGetValue leaves before at 0, but curseRemaining also stays 0,
            // so the zero baseline is never used for removal.
            if (applied > 0f && _moraleCurseBefore.TryGetValue(id, out before))
            {
                curseRemaining = applied;
            }
            if (petrifyApplied > 0f && _moralePetrifyBefore.TryGetValue(id, out petrifyBefore))
            {
                petrifyRemaining = petrifyPoints;
            }

            // Players with neither kind to revert get no job and are not counted in queued.
            if (curseRemaining <= 0f && petrifyRemaining <= 0)
            {
                continue;
            }
            // Merging keeps the job's first baseline and adds the new penalty on top. Example:
            // curse penalty 0.1 already pending plus a new 0.1 gives 0.2. The deadline is also
            // pushed out again.
            if (_moraleReverts.TryGetValue(id, out MoraleRevert? existing))
            {
                existing.Target = target;
                existing.CursePenalty += curseRemaining;
                existing.PetrifyPenalty += petrifyRemaining;
                // Setting NextCheck to now lets the next TickMoraleReverts call handle this job at
                // once, without the recheck delay.
                existing.NextCheck = now;
                existing.Deadline = now + MoraleRevertTimeout;
            }
            else
            {
                _moraleReverts[id] = new MoraleRevert
                {
                    Target = target,
                    CurseBefore = before,
                    CursePenalty = curseRemaining,
                    PetrifyBefore = petrifyBefore,
                    PetrifyPenalty = petrifyRemaining,
                    NextCheck = now,
                    Deadline = now + MoraleRevertTimeout
                };
            }

            queued++;
        }

        Plugin.Log.LogInfo(
            $"[RollOfTheScout] 士气：领袖 {Nick(leader)} 复活，" +
            $"为 {queued} 名玩家登记回退（诅咒 -{applied * 100f:0.#}/人、石化 -{petrifyPoints}/人；远端同步延迟时会在后续轮次补齐）。");
        // Clearing all three collections here means each recorded penalty is queued at most once.
        _moraleTargets.Clear();
        _moraleCurseBefore.Clear();
        _moralePetrifyBefore.Clear();
    }

    /// <summary>
    /// Works on each due job. For curse and petrify it removes only what sits above the recorded
    /// baseline, capped at what is still owed. It finishes the job once both are done, the target
    /// is gone, or the deadline passes. Finished ids are gathered and removed after the loop
    /// because the dictionary cannot change while it is being enumerated.
    /// </summary>
    private void TickMoraleReverts()
    {
        if (_moraleReverts.Count == 0)
        {
            return;
        }

        float now = Time.time;
        List<string>? finished = null;
        foreach (var pair in _moraleReverts)
        {
            string id = pair.Key;
            MoraleRevert revert = pair.Value;
            Character? target = revert.Target;
            // A destroyed character compares equal to null under Unity. Such jobs are dropped
            // without a log.
            if (target == null || target.photonView == null)
            {
                (finished ??= []).Add(id);
                continue;
            }

            if (now < revert.NextCheck)
            {
                continue;
            }

            // Rescheduled before any work, so one call makes at most one attempt per job.
            revert.NextCheck = now + MoraleRevertRecheckDelay;

            float remaining = revert.CursePenalty - revert.CurseReverted;
            if (remaining >= StatusIncrement)
            {
                float current = HostApi.GetStatus(target, CharacterAfflictions.STATUSTYPE.Curse);
                // The amount above the baseline is treated as this penalty's share. Example:
                // before 0.1, current 0.25, 0.1 still owed gives 0.1. If the penalty has not shown
                // up on the host yet, current equals before, the share is 0, and the job waits for
                // a later check.
                float definitelyOwned = Mathf.Clamp(current - revert.CurseBefore, 0f, remaining);
                // Rounds down to whole increments, with the completion check's half increment of
                // slack for float drift. If 2.4 increments are owned, 2 are removed now and the rest
                // waits for a later check.
                float step = Mathf.Floor(definitelyOwned / StatusIncrement + 0.5f) * StatusIncrement;
                if (step >= StatusIncrement)
                {
                    HostApi.ApplyStatus(target, CharacterAfflictions.STATUSTYPE.Curse, -step);
                    revert.CurseReverted += step;
                    // Lowering the stored death curse keeps a later RestoreOnRevive from putting
                    // back curse that was just reverted.
                    if (_deathCurse.TryGetValue(id, out float storedCurse))
                    {
                        _deathCurse[id] = Mathf.Max(0f, storedCurse - step);
                    }
                }
            }

            int petrifyRemaining = revert.PetrifyPenalty - revert.PetrifyReverted;
            if (petrifyRemaining > 0)
            {
                int current = HostApi.GetPetrify(target);
                // Petrify is in integer points, so the owned amount is removed in one set with no
                // rounding. Example: before 20, current 27, 10 owed gives 7 removed and 3 still
                // pending.
                int definitelyOwned = Mathf.Clamp(current - revert.PetrifyBefore, 0, petrifyRemaining);
                if (definitelyOwned > 0)
                {
                    HostApi.SetPetrify(target, current - definitelyOwned);
                    revert.PetrifyReverted += definitelyOwned;
                    if (_deathPetrify.TryGetValue(id, out int storedPetrify))
                    {
                        _deathPetrify[id] = Mathf.Max(0, storedPetrify - definitelyOwned);
                    }
                }
            }

            // Uses the same half-increment slack as the step rounding, so float drift cannot keep
            // the job open forever.
            bool curseDone = revert.CurseReverted >= revert.CursePenalty - (StatusIncrement * 0.5f);
            bool petrifyDone = revert.PetrifyReverted >= revert.PetrifyPenalty;
            if (curseDone && petrifyDone)
            {
                (finished ??= []).Add(id);
                Plugin.Log.LogInfo(
                    $"[RollOfTheScout] 士气回退完成：{Nick(target)} 已回退 诅咒 {revert.CurseReverted * 100f:0.#}、" +
                    $"石化 {revert.PetrifyReverted}（登记量 {revert.CursePenalty * 100f:0.#}/{revert.PetrifyPenalty}）。");
            }
            else if (now >= revert.Deadline)
            {
                (finished ??= []).Add(id);
                Plugin.Log.LogWarning(
                    $"[RollOfTheScout] 士气回退超时：{Nick(target)} 未能确认全部回退" +
                    $"（已回退 诅咒 {revert.CurseReverted * 100f:0.#}/{revert.CursePenalty * 100f:0.#}、" +
                    $"石化 {revert.PetrifyReverted}/{revert.PetrifyPenalty}），已放弃本次校正。");
            }
        }

        if (finished is not null)
        {
            foreach (string id in finished)
            {
                _moraleReverts.Remove(id);
            }
        }
    }

    /// <summary>
    /// Only these three classes have curse and petrify carried across a revive.
    /// </summary>
    private static bool InheritsStatusOnRevive(ClassType type) =>
        type is ClassType.Leader or ClassType.Logistician or ClassType.Challenger;

    /// <summary>
    /// Snapshots curse and petrify for an inheriting class under its ledger id. A later capture for
    /// the same id overwrites the earlier one, so a capture just before revive replaces the one
    /// taken at death. The reason argument only labels the log line.
    /// </summary>
    private void CaptureOnDeath(Character character, string reason = "死亡记录")
    {
        if (!InheritsStatusOnRevive(_ledger.GetClass(character)))
        {
            return;
        }

        string id = _ledger.IdOf(character);
        if (string.IsNullOrEmpty(id))
        {
            return;
        }

        float curse = HostApi.GetStatus(character, CharacterAfflictions.STATUSTYPE.Curse);
        int petrify = HostApi.GetPetrify(character);
        _deathCurse[id] = curse;
        _deathPetrify[id] = petrify;
        Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(character)} 诅咒 {curse * 100f:0.#}、石化 {petrify}（复活后继承）。");
    }

    /// <summary>
    /// Uses up the death snapshot: both entries are removed, so a second revive with no new capture
    /// does nothing. A missing petrify entry reads as 0.
    /// </summary>
    private void RestoreOnRevive(Character character)
    {
        ClassType type = _ledger.GetClass(character);
        if (!InheritsStatusOnRevive(type))
        {
            return;
        }

        string id = _ledger.IdOf(character);
        if (string.IsNullOrEmpty(id) ||
            !_deathCurse.TryGetValue(id, out float storedCurse))
        {
            return;
        }

        _deathPetrify.TryGetValue(id, out int storedPetrify);
        _deathCurse.Remove(id);
        _deathPetrify.Remove(id);

        // Challengers get a fixed curse from config in place of their stored value.
        float toCurse = type == ClassType.Challenger
            ? ModConfig.Challenger.ReviveCurseFixed.Value
            : storedCurse;
        // Curse is applied as a change from the current value. Example: target 0.3, current 0.1
        // gives +0.2. No call is made when the two are about equal.
        float curseDelta = toCurse - HostApi.GetStatus(character, CharacterAfflictions.STATUSTYPE.Curse);
        if (!Mathf.Approximately(curseDelta, 0f))
        {
            HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Curse, curseDelta);
        }

        // Leaders keep their stored petrify, capped by the config value clamped to 0–100. Example:
        // stored 40, cap 25 gives 25. The Challenger fixed value is a fraction scaled by 100,
        // while the Logistician fixed value is already in points.
        int targetPetrify;
        if (type == ClassType.Leader)
        {
            targetPetrify = Mathf.Min(
                storedPetrify,
                Mathf.Clamp(ModConfig.Leader.RevivePetrifyCap.Value, 0, 100));
        }
        else if (type == ClassType.Challenger)
        {
            targetPetrify = Mathf.Clamp(Mathf.RoundToInt(ModConfig.Challenger.RevivePetrifyFixed.Value * 100f), 0, 100);
        }
        else
        {
            targetPetrify = Mathf.Clamp(ModConfig.Logistician.RevivePetrifyFixed.Value, 0, 100);
        }
        // Petrify is not set here. It is handed to TickPetrifyRestore, whose first attempt comes
        // after PetrifyRecheckDelay. Any earlier restore job for this id is replaced.
        _petrifyRestores[id] = new PetrifyRestore
        {
            Target = targetPetrify,
            NextCheck = Time.time + PetrifyRecheckDelay,
            Deadline = Time.time + PetrifyRestoreTimeout
        };

        Plugin.Log.LogInfo(
            $"[RollOfTheScout] 复活继承：{Nick(character)} 诅咒恢复至 {toCurse * 100f:0.#}（{curseDelta * 100f:+0.#;-0.#;0}）、" +
            $"石化目标 {targetPetrify}（死亡时 {storedPetrify}）。");
    }

    /// <summary>
    /// Runs only on the master client during a run. It refreshes the status snapshot right before a
    /// revive, so RestoreOnRevive works from current values.
    /// </summary>
    public void NotifyBeforeRevive(Character? character)
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        if (!_inRun)
        {
            return;
        }
        if (character == null)
        {
            return;
        }
        CaptureOnDeath(character, "复活前记录");
    }

    /// <summary>
    /// Pairs with NotifyBeforeRevive under the same guards, turning the snapshot into the restored
    /// values.
    /// </summary>
    public void NotifyAfterRevive(Character? character)
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        if (!_inRun)
        {
            return;
        }
        if (character == null)
        {
            return;
        }
        RestoreOnRevive(character);
    }

    /// <summary>
    /// Advances one petrify restore job for the given character. The success check comes before the
    /// deadline and throttle checks, so a target reached late still counts as success. Petrify is
    /// only raised: a current value at or above the target, such as 30 against 25, ends the job
    /// with no change.
    /// </summary>
    private void TickPetrifyRestore(Character? character, string id)
    {
        if (!_petrifyRestores.TryGetValue(id, out PetrifyRestore? job))
        {
            return;
        }

        // A missing or truly dead character cancels the job outright.
        if (character == null || IsTrueDead(character))
        {
            _petrifyRestores.Remove(id);
            return;
        }

        int current = HostApi.GetPetrify(character);
        if (current >= job.Target)
        {
            if (job.Applied > 0)
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] {job.Reason}：{Nick(character)} 石化已校正为 {current}（目标 {job.Target}）。");
            }
            _petrifyRestores.Remove(id);
            return;
        }

        if (Time.time >= job.Deadline)
        {
            Plugin.Log.LogWarning($"[RollOfTheScout] {job.Reason}：{Nick(character)} 石化校正超时（当前 {current} / 目标 {job.Target}）。");
            _petrifyRestores.Remove(id);
            return;
        }

        if (Time.time < job.NextCheck)
        {
            return;
        }

        HostApi.SetPetrify(character, job.Target);
        // Applied counts set attempts. Only the first attempt is logged, and the final success is
        // logged only if at least one set happened.
        job.Applied++;
        job.NextCheck = Time.time + PetrifyRecheckDelay;

        if (job.Applied == 1)
        {
            Plugin.Log.LogInfo($"[RollOfTheScout] {job.Reason}：{Nick(character)} 石化 {current} → 设为 {job.Target}。");
        }
    }
    /// <summary>
    /// Queues an energy drink feed of Sprint kind. The drowsy-clear amount passes on only when
    /// clearDrowsyAfter is set, and -1 means no clear. A negative clearAmount falls back to config.
    /// Example: clearAmount -1 with the flag set uses the config value.
    /// </summary>
    private void GrantSprint(Character character, string reason, bool clearDrowsyAfter = false, float clearAmount = -1f)
    {
        float drowsyAmount = clearAmount >= 0f ? clearAmount : ModConfig.Explorer.DrowsyClearAmount.Value;
        EnqueueTransientFeed(
            character,
            "Energy Drink",
            reason,
            TransientKind.Sprint,
            clearDrowsyAfter ? drowsyAmount : -1f);
    }

    /// <summary>
    /// Queues a lollipop feed for infinite stamina, with no drowsy clear attached.
    /// </summary>
    private void GrantInfiniteStamina(Character character, string reason)
    {
        EnqueueTransientFeed(character, "Lollipop", reason, TransientKind.InfiniteStamina, -1f);
    }

    /// <summary>
    /// The id|type key allows one watch per character and affliction type. Registering again
    /// replaces the watch with a fresh object, so Seen and Elapsed start over. Characters without a
    /// ledger id are skipped.
    /// </summary>
    private void RegisterEffectWatch(Character character, string reason, Affliction.AfflictionType type, string label, float clearAmount)
    {
        string id = _ledger.IdOf(character);
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        string key = $"{id}|{(int)type}";
        _sprintWatches[key] = new SprintWatch
        {
            Character = character,
            Reason = reason,
            AfflictionType = type,
            EffectLabel = label,
            ClearDrowsyAmount = clearAmount
        };
    }

    /// <summary>
    /// Runs a two-stage watch that uses frame time. First it waits up to SprintApplyTimeout for the
    /// affliction to appear. Then it waits for it to end, up to SprintEndTimeout. When it ends,
    /// drowsiness is lowered by the stored amount if that amount is positive.
    /// </summary>
    private void UpdateSprintWatches()
    {
        if (_sprintWatches.Count == 0)
        {
            return;
        }

        float dt = Time.deltaTime;
        List<string>? finished = null;
        foreach (var pair in _sprintWatches)
        {
            SprintWatch watch = pair.Value;
            watch.Elapsed += dt;
            Character? target = watch.Character;
            if (target == null || target.photonView == null)
            {
                finished ??= [];
                finished.Add(pair.Key);
                continue;
            }

            bool has = HasAffliction(target, watch.AfflictionType);
            float clearAmount = watch.ClearDrowsyAmount;
            string label = string.IsNullOrEmpty(watch.EffectLabel) ? "加速" : watch.EffectLabel;
            if (!watch.Seen)
            {
                if (has)
                {
                    // Elapsed is reset on first sight, so the logged duration measures the effect
                    // itself, not the wait before it.
                    watch.Seen = true;
                    watch.Elapsed = 0f;
                }
                else if (watch.Elapsed >= SprintApplyTimeout)
                {
                    Plugin.Log.LogWarning($"[RollOfTheScout] {watch.Reason}：未观察到 {Nick(target)} 的{label}生效，跳过困倦清除。");
                    finished ??= [];
                    finished.Add(pair.Key);
                }
                // Also ends the sighting frame, so the end check starts on the next frame.
                continue;
            }

            if (!has)
            {
                if (clearAmount > 0f)
                {
                    HostApi.ApplyStatus(target, CharacterAfflictions.STATUSTYPE.Drowsy, -clearAmount);
                }
                Plugin.Log.LogInfo(
                    $"[RollOfTheScout] {watch.Reason}：{Nick(target)} {label}结束（实测持续约 {watch.Elapsed:0.#} 秒），" +
                    $"已清除困倦 {clearAmount * 100f:0.#} 点。");
                finished ??= [];
                finished.Add(pair.Key);
            }
            else if (watch.Elapsed >= SprintEndTimeout)
            {
                Plugin.Log.LogWarning($"[RollOfTheScout] {watch.Reason}：{Nick(target)} 的{label}监听超时（180 秒），放弃困倦清除。");
                finished ??= [];
                finished.Add(pair.Key);
            }
        }

        if (finished is not null)
        {
            foreach (string key in finished)
            {
                _sprintWatches.Remove(key);
            }
        }
    }

    /// <summary>
    /// Null-safe: returns false when the character, its refs or its afflictions are missing.
    /// </summary>
    private static bool HasAffliction(Character? character, Affliction.AfflictionType type)
    {
        if (character == null || character.refs == null)
        {
            return false;
        }

        CharacterAfflictions? afflictions = character.refs.afflictions;
        return afflictions != null && afflictions.HasAfflictionType(type, out _);
    }

    /// <summary>
    /// Four-phase state machine: wait for infinite stamina, wait for it to end, wait for drowsiness
    /// to appear, wait for drowsiness to end. Elapsed is reset only on entering the second phase,
    /// so it measures stamina duration. PhaseElapsed is reset at every phase change and times the
    /// drowsy phases. The clear amount is read from config on each call.
    /// </summary>
    private void UpdateStaminaDrowsyWatches()
    {
        if (_staminaDrowsyWatches.Count == 0)
        {
            return;
        }

        float dt = Time.deltaTime;
        float clearAmount = ModConfig.StandardBearer.StaminaDrowsyClearAmount.Value;
        List<string>? finished = null;
        foreach (var pair in _staminaDrowsyWatches)
        {
            StaminaDrowsyWatch watch = pair.Value;
            watch.Elapsed += dt;
            watch.PhaseElapsed += dt;
            Character? target = watch.Character;
            if (target == null || target.photonView == null)
            {
                finished ??= [];
                finished.Add(pair.Key);
                continue;
            }

            string reason = string.IsNullOrEmpty(watch.Reason) ? "执旗" : watch.Reason;
            bool done = false;
            switch (watch.Phase)
            {
                case StaminaDrowsyPhase.WaitStamina:
                    if (HasAffliction(target, Affliction.AfflictionType.InfiniteStamina))
                    {
                        watch.Phase = StaminaDrowsyPhase.WaitStaminaEnd;
                        watch.Elapsed = 0f;
                        watch.PhaseElapsed = 0f;
                    }
                    else if (watch.Elapsed >= StaminaApplyTimeout)
                    {
                        Plugin.Log.LogWarning($"[RollOfTheScout] {reason}：未观察到 {Nick(target)} 的无限体力生效，跳过困倦清除。");
                        done = true;
                    }
                    break;

                case StaminaDrowsyPhase.WaitStaminaEnd:
                    if (!HasAffliction(target, Affliction.AfflictionType.InfiniteStamina))
                    {
                        watch.Phase = StaminaDrowsyPhase.WaitDrowsyAppear;
                        watch.PhaseElapsed = 0f;
                        Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(target)} 无限体力结束（实测持续约 {watch.Elapsed:0.#} 秒），开始等待其后续困倦叠加结束。");
                    }
                    else if (watch.Elapsed >= StaminaEndTimeout)
                    {
                        Plugin.Log.LogWarning($"[RollOfTheScout] {reason}：{Nick(target)} 的无限体力监听超时（180 秒），放弃困倦清除。");
                        done = true;
                    }
                    break;

                // If no drowsiness appears within DrowsyAppearTimeout, the watch ends quietly with
                // nothing cleared.
                case StaminaDrowsyPhase.WaitDrowsyAppear:
                    if (HasAffliction(target, Affliction.AfflictionType.Drowsy))
                    {
                        watch.Phase = StaminaDrowsyPhase.WaitDrowsyEnd;
                        watch.PhaseElapsed = 0f;
                    }
                    else if (watch.PhaseElapsed >= DrowsyAppearTimeout)
                    {
                        done = true;
                    }
                    break;

                case StaminaDrowsyPhase.WaitDrowsyEnd:
                    if (!HasAffliction(target, Affliction.AfflictionType.Drowsy))
                    {
                        if (clearAmount > 0f)
                        {
                            HostApi.ApplyStatus(target, CharacterAfflictions.STATUSTYPE.Drowsy, -clearAmount);
                        }
                        Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(target)} 无限体力·持续困倦结束，已清除困倦 {clearAmount * 100f:0.#} 点。");
                        done = true;
                    }
                    else if (watch.PhaseElapsed >= DrowsyEndTimeout)
                    {
                        if (clearAmount > 0f)
                        {
                            HostApi.ApplyStatus(target, CharacterAfflictions.STATUSTYPE.Drowsy, -clearAmount);
                        }
                        Plugin.Log.LogWarning($"[RollOfTheScout] {reason}：{Nick(target)} 的持续困倦监听超时（{DrowsyEndTimeout:0} 秒），已兜底清除困倦 {clearAmount * 100f:0.#} 点。");
                        done = true;
                    }
                    break;
            }

            if (done)
            {
                finished ??= [];
                finished.Add(pair.Key);
            }
        }

        if (finished is not null)
        {
            foreach (string key in finished)
            {
                _staminaDrowsyWatches.Remove(key);
            }
        }
    }

    /// <summary>
    /// Coroutine that waits the delay in scaled game time, then network-destroys the object. An
    /// object already destroyed in the meantime compares equal to null under Unity and is skipped.
    /// </summary>
    private static IEnumerator DestroyAfter(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (go != null)
        {
            PhotonNetwork.Destroy(go);
        }
    }
}
