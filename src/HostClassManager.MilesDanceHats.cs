/*
 * Applies per-character class effects and cosmetic overrides from a list of characters, keeping
 * per-character state in dictionaries and sets keyed by the ledger id so it survives across
 * frames. The Poll and Tick methods are meant to run repeatedly: several gate themselves with
 * Time.deltaTime or Time.time timers and compare each new reading against what they stored before.
 * OnEmotePlayed is the entry point for emote reactions, which route through dance detection, area
 * effects and forced emotes. ForceDance and ForceBackflip save and restore _forcedEmoteViewId and
 * _forcedEmoteName around each forced RPC. The avatar and Halloween hat code runs only on the
 * Photon master client and writes through PersistentPlayerDataService, keeping snapshots so
 * changes can be undone.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace RollOfTheScout
{
    using Player = Photon.Realtime.Player;
    public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
    {
        /// <summary>
        /// Keeps each MilesSoul character's Curse status from being lowered by outside effects. It
        /// tracks a recorded value per id that follows rises and authorised reductions, and writes
        /// the record back when the observed status drops more than 0.0125 below it. The check runs
        /// at most once per configured interval, not every frame.
        /// </summary>
        private void PollMilesCurse(List<Character> characters)
        {
            // The interval is floored at 0.2 seconds, so a zero or negative config value cannot
            // make this run every frame.
            float interval = Mathf.Max(0.2f, ModConfig.MilesSoul.CurseCheckInterval.Value);
            _milesCurseTimer += Time.deltaTime;
            if (_milesCurseTimer < interval)
            {
                return;
            }

            // The timer is reset to zero rather than reduced by the interval, so any overshoot
            // past the interval is discarded.
            _milesCurseTimer = 0f;
            if (!ModConfig.MilesSoul.CurseProtectEnabled.Value)
            {
                return;
            }

            for (int i = 0; i < characters.Count; i++)
            {
                Character character = characters[i];
                if (_ledger.GetClass(character) != ClassType.MilesSoul)
                {
                    continue;
                }

                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                float status = HostApi.GetStatus(character, CharacterAfflictions.STATUSTYPE.Curse);
                float record;
                // The first sighting of an id only seeds the record with the current status;
                // nothing can be restored until a record exists.
                if (!_milesCurseRecord.TryGetValue(id, out record))
                {
                    _milesCurseRecord[id] = status;
                    continue;
                }

                float allowUntil;
                // A pending authorised reduction takes priority over the time window and the rise
                // and drop checks below.
                if (_milesCurseReducePending.Contains(id))
                {
                    // 已授权的降低：记录跟随下降；观察值高于上次观察时，按差值抬高记录。
                    float lastObserved;
                    // If no last-observed value is stored, TryGetValue leaves lastObserved at 0,
                    // so any status above 0.0125 counts as a rise here.
                    _milesCurseReduceLastObserved.TryGetValue(id, out lastObserved);
                    // Example: record 0.50, lastObserved 0.40, status 0.45. Since 0.45 > 0.4125,
                    // the record rises by 0.05 to 0.55. Then 0.45 <= 0.5625, so the record becomes
                    // 0.45 and the pending entry is cleared.
                    if (status > lastObserved + 0.0125f)
                    {
                        _milesCurseRecord[id] = Mathf.Clamp01(record + (status - lastObserved));
                        record = _milesCurseRecord[id];
                    }
                    if (status <= record + 0.0125f)
                    {
                        _milesCurseRecord[id] = status;
                        _milesCurseReducePending.Remove(id);
                        _milesCurseReduceLastObserved.Remove(id);
                    }
                    else
                    {
                        _milesCurseReduceLastObserved[id] = status;
                    }
                    // Any pending retry count and retry time from earlier forced restores are
                    // cleared, because the record has just been reconciled.
                    ResetMilesCurseFixState(id);
                }
                else if (_milesCurseAllowUntil.TryGetValue(id, out allowUntil) && Time.time < allowUntil)
                {
                    // 授权窗口内：记录只跟随降低。
                    if (status <= record + 0.0125f) _milesCurseRecord[id] = status;
                    // Inside the allow window the record only follows the status down, so a
                    // reduction during the window becomes the new value to defend.
                    ResetMilesCurseFixState(id);
                }
                else if (status > record + 0.0125f)
                {
                    // 诅咒上升：记录跟随到新值，后续外部降低即可恢复到该值。
                    _milesCurseRecord[id] = status;
                    // Once the record follows a rise, a later drop below the new value counts as
                    // an outside reduction and is undone.
                    ResetMilesCurseFixState(id);
                }
                else if (status < record - 0.0125f)
                {
                    float retryAt;
                    // While a retry time is set and not yet reached, this id gets no further
                    // restore attempts, so the status is not rewritten every check.
                    if (_milesCurseFixNext.TryGetValue(id, out retryAt) && Time.time < retryAt)
                    {
                        continue;
                    }

                    // Writes the recorded value back as an absolute status, not as a difference.
                    // Example: status 0.20 with record 0.30 sets Curse to 0.30.
                    HostApi.SetStatusAbsolute(character, CharacterAfflictions.STATUSTYPE.Curse, record);
                    int tries;
                    _milesCurseFixTries.TryGetValue(id, out tries);
                    tries++;
                    _milesCurseFixTries[id] = tries;
                    // The first MilesCurseFastRetryCount attempts wait MilesCurseFastRetrySeconds
                    // before the next try; later attempts wait MilesCurseSlowRetrySeconds.
                    _milesCurseFixNext[id] = Time.time + (tries <= MilesCurseFastRetryCount ? MilesCurseFastRetrySeconds : MilesCurseSlowRetrySeconds);
                    // Logs on attempts 1, 2, 4, 8, 12 and so on, so a repeatedly undone reduction
                    // does not write a log line every check.
                    if (tries <= 2 || (tries % 4) == 0)
                    {
                        Plugin.Log.LogInfo(string.Format(
                            "[RollOfTheScout] 受诅残魂：{0} 诅咒被外部降低（{1:0.#} → 目标 {2:0.#}），已强制恢复。",
                            Nick(character),
                            status * 100f,
                            record * 100f));
                    }
                }
            }
        }

        /// <summary>
        /// Detects characters that move from not downed to downed, and for each one sends every
        /// living MilesSoul character (unless it is on cooldown) an optional configured item plus a
        /// warp to the downed character's center.
        /// </summary>
        private void PollMilesRuleZero(List<Character> characters)
        {
            // Nothing here runs, and no downed state is tracked, until MilesRuleZeroUnlocked
            // returns true.
            if (!MilesRuleZeroUnlocked())
            {
                return;
            }

            _milesRuleZeroPollTimer += Time.deltaTime;
            if (_milesRuleZeroPollTimer < DownedPollInterval)
            {
                return;
            }
            _milesRuleZeroPollTimer = 0f;

            // Allocated only when a new transition is found, so polls that find none allocate
            // nothing and return early.
            List<Character> newlyDown = null;
            for (int i = 0; i < characters.Count; i++)
            {
                Character character = characters[i];
                PhotonView pv = character.photonView;
                if (pv == null || pv.Owner == null)
                {
                    continue;
                }
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                bool downed = IsDowned(character);
                bool was;
                if (_milesWasDowned.TryGetValue(id, out was))
                {
                    if (was != downed)
                    {
                        _milesWasDowned[id] = downed;
                        // Only the false-to-true change triggers; getting back up just updates the
                        // stored flag.
                        if (!was && downed)
                        {
                            if (newlyDown == null) newlyDown = new List<Character>();
                            newlyDown.Add(character);
                        }
                    }
                }
                else
                {
                    // The first sighting only stores the state, so a character who is already
                    // downed when tracking starts does not trigger a warp.
                    _milesWasDowned[id] = downed;
                }
            }

            if (newlyDown == null)
            {
                return;
            }

            // Negative cooldowns are clamped to 0, and a cooldown of 0 turns off cooldown tracking
            // in the checks below.
            float cooldown = Mathf.Max(0f, ModConfig.MilesSoul.RuleZeroTeleportCooldown.Value);
            for (int d = 0; d < newlyDown.Count; d++)
            {
                Character downed = newlyDown[d];
                for (int m = 0; m < characters.Count; m++)
                {
                    Character miles = characters[m];
                    // Dead MilesSoul characters are skipped, but downed ones are not.
                    if (_ledger.GetClass(miles) != ClassType.MilesSoul || IsDead(miles))
                    {
                        continue;
                    }
                    string milesId = _ledger.IdOf(miles);
                    if (string.IsNullOrEmpty(milesId))
                    {
                        continue;
                    }
                    float until;
                    if (cooldown > 0f && _milesRuleZeroCooldownUntil.TryGetValue(milesId, out until) && Time.time < until)
                    {
                        continue;
                    }
                    // The cooldown is set before the item and the warp, so it is used up even if
                    // those calls fail.
                    if (cooldown > 0f)
                    {
                        _milesRuleZeroCooldownUntil[milesId] = Time.time + cooldown;
                    }

                    string invincibleItem = ModConfig.MilesSoul.RuleZeroInvincibleItem.Value;
                    if (!string.IsNullOrEmpty(invincibleItem))
                    {
                        // An empty item name skips the item but still performs the warp.
                        FeedTransientItem(miles, invincibleItem, "零号守则");
                    }
                    // The RPC goes out through the MilesSoul character's own PhotonView to all
                    // clients, with the downed character's Center as the destination.
                    miles.photonView.RPC("WarpPlayerRPC", RpcTarget.All, downed.Center, false);
                    Plugin.Log.LogInfo("[RollOfTheScout] 零号守则：" + Nick(downed) + " 昏迷，" + Nick(miles) + " 获得无敌并传送至其身边。");
                }
            }
        }

        /// <summary>
        /// For each id in _milesZeroPetrifyTarget, holds petrify at a stored baseline until that
        /// id's end time, and grants the stored extra stamina once. The grant happens either when
        /// petrify is seen at or below the baseline, or as a fallback when the window ends; after
        /// that all six per-id entries are removed.
        /// </summary>
        private void TickMilesZeroPetrify(List<Character> characters)
        {
            if (_milesZeroPetrifyTarget.Count == 0)
            {
                return;
            }

            List<string> remove = null;
            for (int c = 0; c < characters.Count; c++)
            {
                Character character = characters[c];
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                int baseline;
                if (!_milesZeroPetrifyTarget.TryGetValue(id, out baseline))
                {
                    continue;
                }
                float until;
                // Missing end or fire times default to 0, so such an entry is handled immediately
                // and expires on this same tick.
                until = _milesZeroPetrifyUntil.TryGetValue(id, out until) ? until : 0f;
                float fireAt;
                fireAt = _milesZeroPetrifyFireAt.TryGetValue(id, out fireAt) ? fireAt : 0f;
                // Until the fire time, the entry is neither corrected nor expired.
                if (Time.time < fireAt)
                {
                    continue;
                }
                // Petrify is read once, before any correction, so a reset made on this tick is
                // only seen as at the baseline on a later tick.
                int petrify = HostApi.GetPetrify(character);
                if (petrify > baseline)
                {
                    float next;
                    // Resets are spaced by MilesZeroPetrifySendInterval, so a value that stays
                    // high is not rewritten every frame.
                    if (Time.time >= (_milesZeroPetrifyNextSend.TryGetValue(id, out next) ? next : 0f))
                    {
                        _milesZeroPetrifyNextSend[id] = Time.time + MilesZeroPetrifySendInterval;
                        HostApi.SetPetrify(character, baseline);
                        Plugin.Log.LogInfo(string.Format(
                            "[RollOfTheScout] 零号守则：{0} 毅力助人，石化 {1} → 抵消为 {2}。",
                            Nick(character), petrify, baseline));
                    }
                }
                // The applied set makes the stamina grant happen once per entry. An extra stamina
                // value of 0 still marks the grant as done, without boosting.
                if (petrify <= baseline && !_milesZeroExtraStaminaApplied.Contains(id))
                {
                    float extraStamina;
                    extraStamina = _milesZeroExtraStamina.TryGetValue(id, out extraStamina) ? extraStamina : 0f;
                    if (extraStamina != 0f)
                    {
                        HostApi.BoostExtraStamina(character, extraStamina);
                    }
                    _milesZeroExtraStaminaApplied.Add(id);
                    Plugin.Log.LogInfo(string.Format(
                        "[RollOfTheScout] 零号守则：{0} 石化抵消已完成，额外体力+{1:0.#}。",
                        Nick(character), extraStamina * 100f));
                }
                // When the window ends, the fallback grant happens if petrify never reached the
                // baseline, and the id is queued for removal.
                if (Time.time >= until)
                {
                    if (!_milesZeroExtraStaminaApplied.Contains(id))
                    {
                        float extraStamina;
                        extraStamina = _milesZeroExtraStamina.TryGetValue(id, out extraStamina) ? extraStamina : 0f;
                        if (extraStamina != 0f)
                        {
                            HostApi.BoostExtraStamina(character, extraStamina);
                        }
                        _milesZeroExtraStaminaApplied.Add(id);
                        Plugin.Log.LogWarning(string.Format(
                            "[RollOfTheScout] 零号守则：{0} 石化未在 3 秒窗口内回到使用前基准（当前 {1} > 基准 {2}），", Nick(character), petrify, baseline)
                            + string.Format("已在窗口结束时兜底发放额外体力+{0:0.#}（可能受石化上限影响）。", extraStamina * 100f));
                    }
                    (remove ?? (remove = new List<string>())).Add(id);
                }
            }

            // Removal happens after the loop; ids of characters missing from the passed list are
            // not visited, so they stay until a later tick sees them.
            if (remove != null)
            {
                for (int i = 0; i < remove.Count; i++)
                {
                    string id = remove[i];
                    _milesZeroPetrifyTarget.Remove(id);
                    _milesZeroPetrifyUntil.Remove(id);
                    _milesZeroPetrifyNextSend.Remove(id);
                    _milesZeroPetrifyFireAt.Remove(id);
                    _milesZeroExtraStamina.Remove(id);
                    _milesZeroExtraStaminaApplied.Remove(id);
                }
            }
        }

        /// <summary>
        /// Handles every played emote. It checks the mod switch, then the Halloween shrug handler,
        /// then whether a run is active. It logs each emote the first time it is seen and hands it
        /// to reclassing. Dance emotes then trigger the cheer and the stamina boost, but only when
        /// some Dancer class is in the room.
        /// </summary>
        public void OnEmotePlayed(Character dancer, string emoteName)
        {
            if (dancer == null || string.IsNullOrEmpty(emoteName))
            {
                return;
            }
            // 万圣节耸肩的处理须先于舞王与表情转职的门控，否则会被提前 return 吞掉。
            if (!ModConfig.General.Enabled.Value)
            {
                return;
            }
            // This call runs even outside a run; only the mod enable switch gates it.
            OnHalloweenShrugEmote(dancer, emoteName);
            if (!_inRun)
            {
                return;
            }
            // Skips work only when all three hold, so the first sighting of any emote name still
            // reaches the log below.
            if (!_ledger.HasClassInRoom(ClassType.Dancer)
                && !ModConfig.General.ReclassEmoteEnabled.Value
                && _observedEmotes.Contains(emoteName))
            {
                return;
            }

            bool isDance = IsDanceEmote(emoteName);
            LogObservedEmote(dancer, emoteName, isDance);
            // Reclass handling receives non-dance emotes too, before the dance filter.
            OnReclassEmotePlayed(dancer, emoteName);
            if (!isDance)
            {
                return;
            }

            if (!_ledger.HasClassInRoom(ClassType.Dancer))
            {
                return;
            }

            // 仅当跳舞的人自身就是舞王时，才以其为中心强制欢呼；
            // 由被强制者跳舞触发的事件不再强制，避免无限连锁。
            if (_ledger.GetClass(dancer) == ClassType.Dancer && dancer.photonView.ViewID != _forcedEmoteViewId)
            {
                ForceNearbyPlayersToDance(dancer);
            }

            // Runs for any dancing character once a Dancer is in the room, including forced
            // dancers; its own cooldown and radius checks limit the effect.
            ApplyDanceYouth(dancer);
        }

        /// <summary>
        /// An emote counts as a dance if it matches a configured dance name, ignoring case, or else
        /// if its name contains "dance" in any letter case.
        /// </summary>
        private bool IsDanceEmote(string emoteName)
        {
            if (string.IsNullOrEmpty(emoteName))
            {
                return false;
            }
            // Refreshes the cached name list before it is read here and in FirstDanceEmoteName.
            RefreshDanceNames();
            for (int i = 0; i < _danceNames.Count; i++)
            {
                if (string.Equals(_danceNames[i], emoteName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return emoteName.IndexOf("dance", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private string FirstDanceEmoteName()
        {
            RefreshDanceNames();
            return _danceFirstName;
        }

        private void LogObservedEmote(Character dancer, string emoteName, bool isDance)
        {
            // HashSet.Add returns false for a name already seen, so each distinct emote name is
            // logged once per lifetime of the set.
            if (!_observedEmotes.Add(emoteName))
            {
                return;
            }
            string reclassNote = ModConfig.General.ReclassEmoteEnabled.Value
                ? "；转职表情配置「" + ModConfig.General.ReclassEmoteName.Value + "」→ " + (IsReclassEmote(emoteName) ? "匹配" : "不匹配")
                : "；表情转职未启用";
            Plugin.Log.LogInfo("[RollOfTheScout] 舞王·观测到表情「" + emoteName + "」（" + Nick(dancer) + " 播放，" + (isDance ? "已判定为跳舞" : "非跳舞") + reclassNote + "）。若跳舞判定有误，请据此修改配置「舞王-跳舞动作名」。");
        }

        /// <summary>
        /// Gives the configured youth extra stamina to every Dancer-class character within the
        /// radius of the dancer, and to the dancer too. The cooldown is keyed by the dancer's id
        /// and is used only when at least one Dancer-class character is in range.
        /// </summary>
        private void ApplyDanceYouth(Character dancer)
        {
            // A youth value of zero or below turns the feature off before any cooldown is read or
            // used.
            float youth = ModConfig.Dancer.YouthStamina.Value;
            if (youth <= 0f)
            {
                return;
            }

            float radius = Mathf.Max(0f, ModConfig.Dancer.YouthRadius.Value);
            float cooldown = Mathf.Max(0f, ModConfig.Dancer.YouthCooldownSeconds.Value);
            string dancerId = _ledger.IdOf(dancer);
            float until;
            // A dancer with no ledger id bypasses the cooldown entirely, because both the check
            // and the write need an id.
            if (!string.IsNullOrEmpty(dancerId) && _dancerYouthCooldownUntil.TryGetValue(dancerId, out until) && Time.time < until)
            {
                return;
            }

            var benefited = new List<Character>();
            var all = HostApi.GetActiveCharacters();
            for (int i = 0; i < all.Count; i++)
            {
                Character character = all[i];
                if (character == null || character.photonView == null)
                {
                    continue;
                }
                if (_ledger.GetClass(character) != ClassType.Dancer)
                {
                    continue;
                }
                // Distance is measured between Center points; a Dancer-class dancer is at distance
                // 0 from itself, so it always counts when present in the active list.
                if (Vector3.Distance(character.Center, dancer.Center) > radius)
                {
                    continue;
                }
                benefited.Add(character);
            }

            if (benefited.Count == 0)
            {
                return; // 范围内无舞王玩家：无效果、冷却不消耗。
            }

            if (!string.IsNullOrEmpty(dancerId))
            {
                _dancerYouthCooldownUntil[dancerId] = Time.time + cooldown;
            }

            // The dancer is added even if it is not a Dancer itself, which is why the log says the
            // count includes the dancer.
            if (!benefited.Contains(dancer)) { benefited.Add(dancer); }
            for (int i = 0; i < benefited.Count; i++)
            {
                HostApi.BoostExtraStamina(benefited[i], youth);
            }
            // Values are shown times 100; for example youth 0.1 logs as +10.
            Plugin.Log.LogInfo(string.Format(
                "[RollOfTheScout] 舞动青春：{0} 跳舞，半径 {1:0.#} 米内 {2} 名玩家",
                Nick(dancer), radius, benefited.Count)
                + string.Format("（含跳舞玩家本人）各 +{0:0.#} 额外体力。", youth * 100f));
        }

        /// <summary>
        /// Forces every living, non-transcendent character within the cheer radius, other than the
        /// dancer, to play the first configured dance, and logs how many forced dances succeeded.
        /// </summary>
        private void ForceNearbyPlayersToDance(Character dancer)
        {
            float radius = Mathf.Max(0f, ModConfig.Dancer.CheerRadius.Value);
            int count = 0;
            var all = Character.AllCharacters;
            // A null list yields a count of 0, so the loop does not run.
            for (int i = (all != null ? all.Count : 0) - 1; i >= 0; i--)
            {
                Character other = all[i];
                if (other == null || other == dancer)
                {
                    continue;
                }
                if (Vector3.Distance(other.Center, dancer.Center) > radius)
                {
                    continue;
                }
                // 死亡者不受全场欢呼影响。
                if (IsDead(other)) 
                {
                    continue;
                }
                if (IsTranscendent(other))
                {
                    Plugin.Log.LogInfo("[RollOfTheScout] 超然物外：" + Nick(other) + " 免疫全场欢呼的强制跟跳。");
                    continue;
                }
                // Only successful forced dances are counted; characters skipped above and failed
                // attempts do not add to the total.
                if (ForceDance(other, "全场欢呼"))
                {
                    count++;
                }
            }

            Plugin.Log.LogInfo(string.Format("[RollOfTheScout] 全场欢呼：{0} 跳舞，半径 {1:0.#} 米内 {2} 名其他玩家被强制跳舞。", Nick(dancer), radius, count));
        }

        /// <summary>
        /// Makes the target play the first configured dance emote on all clients. It interrupts
        /// climbing first, and marks the target as forced for the duration of the RPC. Returns
        /// false when the target has no PhotonView or no dance name is configured.
        /// </summary>
        private bool ForceDance(Character target, string reason)
        {
            if (target == null || target.photonView == null)
            {
                return false;
            }

            // Without a configured dance name nothing is sent, and climbing is left alone.
            string danceName = FirstDanceEmoteName();
            if (string.IsNullOrEmpty(danceName))
            {
                Plugin.Log.LogWarning("[RollOfTheScout] " + reason + "：未配置「舞王-跳舞动作名」，无法强制跳舞。");
                return false;
            }

            // Climbing is interrupted before the emote RPC is sent; the result only changes the
            // log text.
            bool interrupted = InterruptClimbing(target);

            // 强制跳舞必须绕过“舞王自身跳舞时才强制欢呼”的发起门控，否则无法真正强制。
            int prevView = _forcedEmoteViewId;
            string prevName = _forcedEmoteName;
            // While these fields hold the target's ViewID, any emote callback for the target that
            // runs during the RPC skips the Dancer cheer, so cheers do not chain.
            _forcedEmoteViewId = target.photonView.ViewID;
            _forcedEmoteName = danceName;
            try
            {
                target.photonView.RPC("RPCA_PlayRemove", RpcTarget.All, danceName, true);
            }
            finally
            {
                // The finally block restores the previous values even if the RPC throws, so nested
                // forced emotes do not leave the marker set.
                _forcedEmoteViewId = prevView;
                _forcedEmoteName = prevName;
            }
            Plugin.Log.LogInfo("[RollOfTheScout] " + reason + "：强制 " + Nick(target) + " 跳舞（" + danceName + "）" + (interrupted ? "，已先打断攀爬" : "") + "。");
            return true;
        }

        /// <summary>
        /// Same steps as ForceDance, but with the fixed backflip emote name and without a
        /// configured-name check.
        /// </summary>
        private bool ForceBackflip(Character target, string reason)
        {
            if (target == null || target.photonView == null)
            {
                return false;
            }

            bool interrupted = InterruptClimbing(target);

            // 与强制跳舞一致，强制后空翻亦绕过跳舞发起门控。
            int prevView = _forcedEmoteViewId;
            string prevName = _forcedEmoteName;
            _forcedEmoteViewId = target.photonView.ViewID;
            _forcedEmoteName = "A_Scout_Emote_BackFlip";
            try
            {
                target.photonView.RPC("RPCA_PlayRemove", RpcTarget.All, "A_Scout_Emote_BackFlip", true);
            }
            finally
            {
                _forcedEmoteViewId = prevView;
                _forcedEmoteName = prevName;
            }
            Plugin.Log.LogInfo("[RollOfTheScout] " + reason + "：强制 " + Nick(target) + " 后空翻（A_Scout_Emote_BackFlip）" + (interrupted ? "，已先打断攀爬" : "") + "。");
            return true;
        }

        /// <summary>
        /// Reports speaking only when the character has an AnimatedMouth component whose isSpeaking
        /// flag is set; a null character or missing component gives false.
        /// </summary>
        private static bool IsActuallySpeaking(Character character)
        {
            if (character == null)
            {
                return false;
            }
            AnimatedMouth mouth = character.GetComponent<AnimatedMouth>();
            return mouth != null && mouth.isSpeaking;
        }

        /// <summary>
        /// On the master client, overrides configured customization slots for Daihao characters. It
        /// saves each character's original look once, builds the target look once, and rewrites the
        /// data through the service if it differs during a short monitoring window. Characters that
        /// are no longer Daihao but still have a saved original are reverted.
        /// </summary>
        private void ApplyDaihaoAvatar(List<Character> characters)
        {
            if (!PhotonNetwork.IsMasterClient)
            {
                return;
            }
            // 房间无待皓且无待还原的记录时无需处理。
            if (!_ledger.HasClassInRoom(ClassType.Daihao) && _avatarOriginals.Count == 0)
            {
                // Keeps running after the last Daihao leaves, as long as any saved original is
                // still waiting to be reverted.
                return;
            }
            PersistentPlayerDataService service = GameHandler.GetService<PersistentPlayerDataService>();
            if (service == null)
            {
                return;
            }

            bool enabled = ModConfig.Daihao.AvatarEnabled.Value;
            int skin = ModConfig.Daihao.AvatarSkin.Value;
            int eyes = ModConfig.Daihao.AvatarEyes.Value;
            int mouth = ModConfig.Daihao.AvatarMouth.Value;
            int accessory = ModConfig.Daihao.AvatarAccessory.Value;
            int outfit = ModConfig.Daihao.AvatarOutfit.Value;
            int hat = ModConfig.Daihao.AvatarHat.Value;
            // Setting hat to -1 removes the hat slot from both overriding and matching, so the
            // pumpkin hat logic owns that slot.
            if (_halloweenHatActive)
            {
                // 万圣节南瓜头开启时，化身不接管帽子。
                hat = -1;
            }
            int sash = ModConfig.Daihao.AvatarSash.Value;
            int medal = ModConfig.Daihao.AvatarMedal.Value;
            float monitor = ModConfig.Daihao.AvatarMonitorSeconds.Value;
            // A negative config value means leave that slot alone; if all eight are negative, no
            // override happens and existing originals get reverted.
            bool any = skin >= 0 || eyes >= 0 || mouth >= 0 || accessory >= 0 || outfit >= 0 || hat >= 0 || sash >= 0 || medal >= 0;

            for (int i = 0; i < characters.Count; i++)
            {
                Character character = characters[i];
                if (character == null || character.photonView == null)
                {
                    continue;
                }
                Player owner = character.photonView.Owner;
                if (owner == null)
                {
                    continue;
                }
                string id = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                // When the feature is disabled or nothing is configured, Daihao characters fall
                // through to the revert branch.
                if (enabled && any && _ledger.GetClass(character) == ClassType.Daihao)
                {
                    PersistentPlayerData data = service.GetPlayerData(owner);
                    if (data == null)
                    {
                        continue;
                    }
                    if (data.customizationData == null)
                    {
                        data.customizationData = new CharacterCustomizationData();
                    }
                    CharacterCustomizationData cd = data.customizationData;

                    // Until an id is marked applied, its original is saved once, and the
                    // monitoring window is restarted from now on each pass.
                    if (!_avatarApplied.Contains(id))
                    {
                        if (!_avatarOriginals.ContainsKey(id))
                        {
                            _avatarOriginals[id] = new AvatarSnapshot { Player = owner, Data = CloneCustomization(cd) };
                        }
                        _avatarMonitorUntil[id] = Time.unscaledTime + Mathf.Max(0f, monitor);
                    }

                    AvatarSnapshot snapshot = _avatarOriginals[id];
                    // The target look is built once per snapshot: the current data with the
                    // configured slots replaced, then normalised by CorrectValues.
                    if (snapshot.Applied == null)
                    {
                        CharacterCustomizationData want = CloneCustomization(cd) ?? new CharacterCustomizationData();
                        if (skin >= 0) { want.currentSkin = skin; }
                        if (eyes >= 0) { want.currentEyes = eyes; }
                        if (mouth >= 0) { want.currentMouth = mouth; }
                        if (accessory >= 0) { want.currentAccessory = accessory; }
                        if (outfit >= 0) { want.currentOutfit = outfit; }
                        if (hat >= 0) { want.currentHat = hat; }
                        if (sash >= 0) { want.currentSash = sash; }
                        if (medal >= 0) { want.currentMedal = medal; }
                        want.CorrectValues();
                        snapshot.Applied = want;
                    }

                    float next;
                    // Each id is checked at most once per second of unscaled time.
                    if (_avatarNextCheck.TryGetValue(id, out next) && Time.unscaledTime < next)
                    {
                        continue;
                    }
                    _avatarNextCheck[id] = Time.unscaledTime + 1f;

                    float until;
                    // After the monitoring window ends the id is marked applied and no longer
                    // checked, so later changes made by the client stay.
                    if (!_avatarMonitorUntil.TryGetValue(id, out until) || Time.unscaledTime > until)
                    {
                        _avatarApplied.Add(id);
                        continue;
                    }

                    // Only the configured slots are compared, so differences in slots left alone
                    // do not trigger a rewrite.
                    if (AvatarMatches(cd, snapshot.Applied, skin, eyes, mouth, accessory, outfit, hat, sash, medal))
                    {
                        _avatarApplied.Add(id);
                        continue;
                    }

                    bool firstApply = !_avatarApplied.Contains(id);
                    // Only the configured slots are copied into the live data; other slots keep
                    // the player's current choices.
                    if (skin >= 0) { cd.currentSkin = snapshot.Applied.currentSkin; }
                    if (eyes >= 0) { cd.currentEyes = snapshot.Applied.currentEyes; }
                    if (mouth >= 0) { cd.currentMouth = snapshot.Applied.currentMouth; }
                    if (accessory >= 0) { cd.currentAccessory = snapshot.Applied.currentAccessory; }
                    if (outfit >= 0) { cd.currentOutfit = snapshot.Applied.currentOutfit; }
                    if (hat >= 0) { cd.currentHat = snapshot.Applied.currentHat; }
                    if (sash >= 0) { cd.currentSash = snapshot.Applied.currentSash; }
                    if (medal >= 0) { cd.currentMedal = snapshot.Applied.currentMedal; }
                    cd.CorrectValues();
                    // The changed data is written back through the service, which is how the
                    // override reaches the player's stored data.
                    service.SetPlayerData(owner, data);
                    _avatarApplied.Add(id);
                    Plugin.Log.LogInfo(
                        "[RollOfTheScout] 化身：" + Nick(character) + " " + (firstApply ? "装扮已套用为" : "装扮被客户端自身同步覆盖，已重新套用为")
                        + string.Format(" 皮肤{0} 眼睛{1} 嘴巴{2} ", cd.currentSkin, cd.currentEyes, cd.currentMouth)
                        + string.Format("饰品{0} 服装{1} 帽子{2} ", cd.currentAccessory, cd.currentOutfit, cd.currentHat)
                        + string.Format("腰带{0} 奖章{1}。", cd.currentSash, cd.currentMedal));
                }
                else if (_avatarOriginals.ContainsKey(id))
                {
                    // Uses the character's PhotonView owner, which this loop already checked is
                    // not null.
                    RevertAvatar(id, character.photonView.Owner, Nick(character), service);
                }
            }
        }

        /// <summary>
        /// Writes the saved original customization back to the player's data if possible, and then
        /// drops all four per-id avatar records whether or not the write succeeded, so a failed
        /// revert is not retried.
        /// </summary>
        private void RevertAvatar(string id, Player player, string who, PersistentPlayerDataService service)
        {
            AvatarSnapshot snapshot;
            if (!_avatarOriginals.TryGetValue(id, out snapshot))
            {
                return;
            }
            try
            {
                if (player != null && service != null && snapshot != null && snapshot.Data != null)
                {
                    PersistentPlayerData data = service.GetPlayerData(player);
                    if (data != null)
                    {
                        // Assigns the snapshot's cloned data object itself, not another copy.
                        data.customizationData = snapshot.Data;
                        service.SetPlayerData(player, data);
                        Plugin.Log.LogInfo("[RollOfTheScout] 化身：" + who + " 已不是待皓，装扮已还原为原始款式。");
                    }
                }
            }
            catch (Exception ex)
            {
                Plugin.Log.LogWarning("[RollOfTheScout] 化身：还原 " + who + " 装扮失败：" + ex.Message);
            }
            // Cleanup sits outside the try, so it also runs after an exception has been logged.
            _avatarOriginals.Remove(id);
            _avatarApplied.Remove(id);
            _avatarMonitorUntil.Remove(id);
            _avatarNextCheck.Remove(id);
        }

        /// <summary>
        /// Copies the eight slot fields into a new object, so later edits to the source do not
        /// change the snapshot; null gives null.
        /// </summary>
        private static CharacterCustomizationData CloneCustomization(CharacterCustomizationData src)
        {
            if (src == null)
            {
                return null;
            }
            return new CharacterCustomizationData
            {
                currentSkin = src.currentSkin,
                currentAccessory = src.currentAccessory,
                currentEyes = src.currentEyes,
                currentMouth = src.currentMouth,
                currentOutfit = src.currentOutfit,
                currentHat = src.currentHat,
                currentSash = src.currentSash,
                currentMedal = src.currentMedal
            };
        }

        /// <summary>
        /// Returns true only if every slot with a non-negative config value is equal in both
        /// objects; slots with a negative config value are ignored, and null on either side gives
        /// false.
        /// </summary>
        private static bool AvatarMatches(CharacterCustomizationData cur, CharacterCustomizationData exp, int skin, int eyes, int mouth, int accessory, int outfit, int hat, int sash, int medal)
        {
            if (cur == null || exp == null)
            {
                return false;
            }
            if (skin >= 0 && cur.currentSkin != exp.currentSkin) { return false; }
            if (eyes >= 0 && cur.currentEyes != exp.currentEyes) { return false; }
            if (mouth >= 0 && cur.currentMouth != exp.currentMouth) { return false; }
            if (accessory >= 0 && cur.currentAccessory != exp.currentAccessory) { return false; }
            if (outfit >= 0 && cur.currentOutfit != exp.currentOutfit) { return false; }
            if (hat >= 0 && cur.currentHat != exp.currentHat) { return false; }
            if (sash >= 0 && cur.currentSash != exp.currentSash) { return false; }
            if (medal >= 0 && cur.currentMedal != exp.currentMedal) { return false; }
            return true;
        }

        /// <summary>
        /// Reverts every saved avatar while in a room and while the service is available; otherwise
        /// the saved originals are kept for a later call.
        /// </summary>
        private void RevertAllAvatars()
        {
            if (_avatarOriginals.Count == 0)
            {
                return;
            }
            // 未在房间内时无法还原，保留记录。
            if (!PhotonNetwork.InRoom)
            {
                return;
            }
            PersistentPlayerDataService service = GameHandler.GetService<PersistentPlayerDataService>();
            if (service == null)
            {
                return;
            }
            // Iterates over a copy, because RevertAvatar removes entries from _avatarOriginals.
            foreach (KeyValuePair<string, AvatarSnapshot> kv in new List<KeyValuePair<string, AvatarSnapshot>>(_avatarOriginals))
            {
                AvatarSnapshot snap = kv.Value;
                // Falls back to the ledger id as the display name when the snapshot has no player.
                string who = snap != null && snap.Player != null ? snap.Player.NickName : kv.Key;
                RevertAvatar(kv.Key, snap != null ? snap.Player : null, who, service);
            }
        }

        /// <summary>
        /// 万圣节南瓜头的开关：仅在配置变化时切换，切换受 60 秒冷却约束；
        /// 开启期间每秒复查一次。
        /// </summary>
        private void TickHalloweenHats()
        {
            // Non-master clients never toggle or reapply hats.
            if (!PhotonNetwork.IsMasterClient)
            {
                return;
            }
            if (!ModConfig.General.Enabled.Value)
            {
                // Disabling the mod reverts active hats and resets the last desired state to
                // false, so turning the hat option back on later counts as a change.
                if (_halloweenHatActive) { RevertHalloweenHats(); _halloweenHatLastDesired = false; }
                return;
            }

            bool want = ModConfig.General.HalloweenPumpkinHat.Value;
            float now = Time.time;

            // A change is detected by comparing the config with its value from the previous tick;
            // the stored value is updated on every tick.
            bool configEdge = want != _halloweenHatLastDesired;
            _halloweenHatLastDesired = want;

            if (want != _halloweenHatActive)
            {
                if (now < _halloweenHatNextToggleAt)
                {
                    return; // 60 秒冷却中，暂不切换
                }
                if (!configEdge)
                {
                    // 仅在配置变化时切换。
                    return;
                }
                // 切换生效：冷却从此刻开始
                _halloweenHatNextToggleAt = now + HalloweenHatToggleCooldownSeconds;
                if (want)
                {
                    ApplyHalloweenHats();
                }
                else
                {
                    RevertHalloweenHats();
                }
            }
            else if (want && now >= _halloweenHatNextCheck)
            {
                // While the hats are on and no toggle is pending, everyone is re-checked at most
                // once per second.
                _halloweenHatNextCheck = now + 1f;
                // 已开启且未切换：做一次全员复查
                ReapplyHalloweenHats();
            }
        }

        /// <summary>开启一次：为全员套用南瓜头。</summary>
        private void ApplyHalloweenHats()
        {
            // If the service is missing, nothing changes, including the active flag.
            PersistentPlayerDataService service = GameHandler.GetService<PersistentPlayerDataService>();
            if (service == null)
            {
                return;
            }
            // Turning the hats on clears the notified, showing-original and shrug-cooldown state,
            // so every player starts the new round fresh.
            _halloweenHatActive = true;
            _halloweenHatNotified.Clear();
            _halloweenHatShowingOriginal.Clear();
            _halloweenHatShrugCooldownUntil.Clear(); // 每轮开启时清空耸肩冷却
            int forcedCount = 0;
            // Tracks which player keys have been handled in this pass, so a player with several
            // characters is handled once.
            _halloweenHatSeenKeys.Clear();
            List<Character> active = Character.AllCharacters;
            if (active != null)
            {
                for (int i = 0; i < active.Count; i++)
                {
                    Character c = active[i];
                    if (!CanUseHalloweenHatTarget(c))
                    {
                        continue;
                    }
                    Player p = c.photonView.Owner;
                    string k = HalloweenKeyOf(p);
                    // A null key or a key already seen in this pass is skipped.
                    if (k == null || !_halloweenHatSeenKeys.Add(k))
                    {
                        continue;
                    }
                    // ForcePumpkinHat returns a count that is summed for the log line.
                    forcedCount += ForcePumpkinHat(service, p, k);
                }
            }
            // Pruning runs after the pass, once this pass's key set is filled in.
            PruneHalloweenHatEntries();
            Plugin.Log.LogInfo("[RollOfTheScout] 万圣节：南瓜头已开启，本帧改写 " + forcedCount + " 名玩家的头饰（含机场大厅）。");
        }

        /// <summary>开启期间每秒一次：复查是否被外部覆盖。</summary>
        private void ReapplyHalloweenHats()
        {
            // Same pass as ApplyHalloweenHats, but it neither resets per-round state nor counts
            // results.
            PersistentPlayerDataService service = GameHandler.GetService<PersistentPlayerDataService>();
            if (service == null)
            {
                return;
            }
            _halloweenHatSeenKeys.Clear();
            List<Character> active = Character.AllCharacters;
            if (active != null)
            {
                for (int i = 0; i < active.Count; i++)
                {
                    Character c = active[i];
                    if (!CanUseHalloweenHatTarget(c))
                    {
                        continue;
                    }
                    Player p = c.photonView.Owner;
                    string k = HalloweenKeyOf(p);
                    if (k == null || !_halloweenHatSeenKeys.Add(k))
                    {
                        continue;
                    }
                    // Players whose key is in _halloweenHatShowingOriginal are left alone during
                    // this re-check.
                    if (_halloweenHatShowingOriginal.Contains(k))
                    {
                        continue;
                    }
                    ForcePumpkinHat(service, p, k);
                }
            }
            PruneHalloweenHatEntries();
        }
    }
}
