/*
 * Implements a set of host-side class behaviours that the manager's per-frame work drives:
 * firefighter rescue, starting statuses, per-level grants, and reactions to cooking. Rescue is a
 * small state machine over id-keyed tables. PollDownedTransitions spots players who have just gone
 * down, and OnPlayerDowned queues a task for each free firefighter. TickRescue then warps each
 * firefighter when the delay ends and waits for them to carry that target before rewarding them.
 * Level grants mark each served player in _levelGranted, and they use attempt counters and a
 * partial-count table so that failed grants are retried on later calls. Starting curse and petrify
 * values are set once and then rechecked, so a value the host does not yet see can be applied
 * again.
 */
using BepInEx;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RollOfTheScout
{
    /// <summary>
    /// 主机端职业系统：倒地检测与火线救援、开局状态、每关卡物品发放、烹饪事件处理。
    /// </summary>
    public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
    {
        // 冷却表：key=消防员UserID，value=冷却解除时刻
        private readonly Dictionary<string, float> _rescueCooldownUntil = new Dictionary<string, float>();

        // ================= 倒地检测与火线救援 =================
        private void OnPlayerDowned(List<Character> characters, Character downedTarget)
        {
            // A downed player without a stable id cannot be tracked, because tasks store the
            // target by id and look it up again later.
            if (downedTarget == null) return;
            string targetId = _ledger.IdOf(downedTarget);
            if (string.IsNullOrEmpty(targetId)) return;

            // Negative config values are clamped to 0. A delay of 0 makes the warp due on the next
            // tick, and a cooldown of 0 turns cooldown tracking off.
            float delay = Mathf.Max(0f, ModConfig.Firefighter.RescueDelaySeconds.Value);
            float cooldown = Mathf.Max(0f, ModConfig.Firefighter.RescueCooldownSeconds.Value);

            // Every eligible firefighter gets a task, so several firefighters can be sent to the
            // same downed player.
            foreach (Character c in characters)
            {
                if (_ledger.GetClass(c) != ClassType.Firefighter) continue;
                if (IsDead(c)) continue;
                // 正背着玩家时跳过
                if (c.data != null && c.data.carriedPlayer != null) continue;

                string ffId = _ledger.IdOf(c);
                if (string.IsNullOrEmpty(ffId)) continue;

                // 冷却中的消防员无法接新任务
                if (cooldown > 0f && _rescueCooldownUntil.TryGetValue(ffId, out float until) && Time.time < until)
                {
                    Plugin.Log.LogInfo("[RollOfTheScout] 火线救援：" + Nick(c) + " 冷却未结束，跳过对 " + Nick(downedTarget) + " 的救援。");
                    continue;
                }

                // This overwrites any task the firefighter still had pending, so the newest downed
                // player takes over. Example with delay 3 and cooldown 30, and a target going down
                // at t=100: the warp is due at 103, and this firefighter ignores further downings
                // until 130.
                _rescuePending[ffId] = new RescueTask { TargetId = targetId, FireAt = Time.time + delay };
                // 冷却从发起任务时开始
                if (cooldown > 0f)
                {
                    _rescueCooldownUntil[ffId] = Time.time + cooldown;
                }

                Plugin.Log.LogInfo(string.Format(
                    "[RollOfTheScout] 火线救援：{0} 将在 {1:0.#} 秒后前往救援昏迷的 {2}。",
                    Nick(c), delay, Nick(downedTarget)));
            }
        }

        /// <summary>
        /// 火线救援状态推进：
        /// 1) 倒计时满后传送到目标身边（WarpPlayerRPC），可选先喂一次短时无敌物品；
        /// 2) 待消防员背起目标后奖励一次加速与额外体力。
        /// 目标或消防员失效则静默放弃。
        /// </summary>
        private void TickRescue(List<Character> characters)
        {
            // === 阶段1：倒计时到时安全传送 ===
            if (_rescuePending.Count > 0)
            {
                // Finished ids are gathered here and removed after the pass over characters. The
                // list is only allocated when something finishes.
                List<string> doneTasks = null;
                foreach (Character c in characters)
                {
                    // A task is only looked at while its firefighter is in the character list and
                    // still holds the class.
                    if (_ledger.GetClass(c) != ClassType.Firefighter) continue;
                    string ffId = _ledger.IdOf(c);
                    if (string.IsNullOrEmpty(ffId) || !_rescuePending.TryGetValue(ffId, out var task)) continue;
                    // 已死亡：任务作废
                    if (IsDead(c))
                    {
                        (doneTasks ??= new List<string>()).Add(ffId);
                        continue;
                    }
                    // Until FireAt, the task stays queued and is checked again on the next tick.
                    if (Time.time < task.FireAt) continue;

                    // 倒计时满：按UID找回目标并复验是否仍倒地；找不到/已失效则静默放弃
                    Character target = FindCharacterById(characters, task.TargetId);
                    // The target is looked up by its stored id on every check. A target who is
                    // gone, dead or no longer passed out cancels the task silently.
                    if (target == null || !IsDowned(target)) { (doneTasks ??= new List<string>()).Add(ffId); continue; }
                    // 消防员正背着玩家时放弃本次延迟任务（不再传送）
                    if (c.data != null && c.data.carriedPlayer != null)
                    { (doneTasks ??= new List<string>()).Add(ffId);
                        Plugin.Log.LogInfo("[RollOfTheScout] 火线救援：" + Nick(c) + " 正背着玩家，放弃对 " + Nick(target) + " 的延迟救援（不再传送）。");
                        continue; }

                    // 传送瞬间无敌（短时食物）
                    string invItem = ModConfig.Firefighter.RescueInvincibleItem.Value;
                    // The invincibility item is fed before the warp is sent. An empty item setting
                    // skips it.
                    if (!string.IsNullOrEmpty(invItem)) FeedTransientItem(c, invItem, "火线救援");
                    // The warp is an RPC on the firefighter's view, sent to all clients, with the
                    // target's Center as the destination.
                    c.photonView.RPC("WarpPlayerRPC", RpcTarget.All, target.Center, false);
                    // The firefighter now waits in the carry table for this same target id.
                    // Because the pending task is removed right after, each task warps at most
                    // once.
                    _rescueAwaitCarry[ffId] = task.TargetId;
                    (doneTasks ??= new List<string>()).Add(ffId);
                    Plugin.Log.LogInfo("[RollOfTheScout] 火线救援：" + Nick(c) + " 传送到昏迷的 " + Nick(target) + " 处，等待背起。");
                }
                if (doneTasks != null) foreach (string d in doneTasks) _rescuePending.Remove(d);
            }

            // === 阶段2：消防员背起指定目标后结算奖励 ===
            // 目标或消防员失效则静默放弃
            if (_rescueAwaitCarry.Count > 0)
            {
                List<string> doneCarry = null;
                foreach (Character c in characters)
                {
                    if (_ledger.GetClass(c) != ClassType.Firefighter) continue;
                    string ffId = _ledger.IdOf(c);
                    // An entry added by phase 1 earlier in this tick is already checked here in
                    // the same tick.
                    if (string.IsNullOrEmpty(ffId) || !_rescueAwaitCarry.TryGetValue(ffId, out string awaitId)) continue;
                    // 等待背起期间死亡则放弃奖励
                    if (IsDead(c)) { (doneCarry ??= new List<string>()).Add(ffId); continue; }
                    Character carried = c.data != null ? c.data.carriedPlayer : null;
                    // Only carrying the awaited player counts. Carrying anyone else leaves the
                    // reward pending for as long as the target stays down.
                    if (carried != null && _ledger.IdOf(carried) == awaitId)
                    {
                        GrantSprint(c, "火线救援", true, ModConfig.Firefighter.RescueSprintDrowsyClearAmount.Value);
                        // 额外体力
                        float extraStam = ModConfig.Firefighter.RescueExtraStamina.Value;
                        // Extra stamina is a fraction, shown multiplied by 100 in the log. It is
                        // skipped only when it is exactly 0.
                        if (extraStam != 0f) HostApi.BoostExtraStamina(c, extraStam);
                        (doneCarry ??= new List<string>()).Add(ffId);
                        Plugin.Log.LogInfo(string.Format(
                            "[RollOfTheScout] 火线救援：{0} 背起昏迷的 {1}，获得一次加速与额外体力+{2:0.#}。",
                            Nick(c), Nick(carried), extraStam * 100));
                        continue;
                    }

                    // 未背起目标：确认目标是否仍处于昏迷状态；昏迷状态结束则放弃
                    Character target = FindCharacterById(characters, awaitId);
                    // While the target is still downed the entry stays, so the firefighter can
                    // pick them up on a later tick.
                    if (target == null || !IsDowned(target))
                        (doneCarry ??= new List<string>()).Add(ffId);
                }
                if (doneCarry != null) foreach (string d in doneCarry) _rescueAwaitCarry.Remove(d);
            }
        }

        /// <summary>
        /// 在玩家列表中按UID查找角色。
        /// </summary>
        private Character FindCharacterById(List<Character> characters, string id)
        {
            // A null or empty id never matches, and null entries in the list are skipped. The scan
            // is linear and returns the first match.
            if (string.IsNullOrEmpty(id) || characters == null) return null;
            foreach (Character c in characters)
            {
                if (c == null) continue;
                if (_ledger.IdOf(c) == id) return c;
            }
            return null;
        }

        /// <summary>
        /// 判定角色是否处于「倒地」状态。
        /// 使用 data.fullyPassedOut && !data.dead（dead优先视为死亡）。
        /// </summary>
        public static bool IsDowned(Character character)
        {
            // A character that is both passed out and dead counts as dead, not downed. Rescue
            // tasks for a player who has died are therefore dropped.
            return character != null
                && character.data != null
                && character.data.fullyPassedOut
                && !character.data.dead;
        }

        // ===================== 温暖臂膀 =====================
        /// <summary>
        /// 消防员背起其他玩家时，为双方各减少损伤。
        /// </summary>
        private void DoFirefighterWarmShoulder(Character firefighter)
        {
            if (firefighter == null || firefighter.data == null) return;
            Character carried = firefighter.data.carriedPlayer;
            if (carried == null) return;

            // A heal of 0 or less does nothing. The heal is applied as a negative injury change,
            // so 0.1 appears in the log as -10.
            float heal = ModConfig.Firefighter.WarmHealInjury.Value;
            if (heal <= 0f) return;

            int count = 0;
            // 消防员侧
            if (!IsTrueDead(firefighter))
            {
                // Each side is healed only when IsTrueDead says it is not dead, so one side can be
                // healed alone. count records how many were healed, for the log.
                HostApi.ApplyStatus(firefighter, CharacterAfflictions.STATUSTYPE.Injury, -heal);
                count++;
            }
            // 被背者侧
            if (!IsTrueDead(carried))
            {
                HostApi.ApplyStatus(carried, CharacterAfflictions.STATUSTYPE.Injury, -heal);
                count++;
            }
            if (count > 0)
            {
                Plugin.Log.LogInfo(string.Format(
                    "[RollOfTheScout] 温暖臂膀：{0} 背起 {1}，为 {2} 人各 -{3:0.#} 损伤。",
                    Nick(firefighter), Nick(carried), count, heal * 100));
            }
        }

        /// <summary>
        /// 倒地转换轮询：在 Tick 中以 0.15s 间隔扫描，检测 fullyPassedOut 上升沿。
        /// 房间内没有消防员时不扫描。
        /// </summary>
        private void PollDownedTransitions(List<Character> characters)
        {
            // With no firefighter in the room nothing is polled, and _wasDowned keeps the states
            // it last saw. The first poll after such a gap compares against those old states.
            if (!_ledger.HasClassInRoom(ClassType.Firefighter)) return;

            _downedPollTimer += Time.deltaTime;
            // The timer is reset to 0 rather than reduced by the interval, so any overshoot is
            // dropped and polls land at least one interval apart.
            if (_downedPollTimer < DownedPollInterval) return;
            _downedPollTimer = 0f;

            // 先收集这一帧新倒地的角色，避免 foreach 中边遍历边修改字典
            List<Character> newlyDowned = null;

            foreach (Character c in characters)
            {
                var pv = c.photonView;
                // Characters without a networked owner are skipped and not recorded.
                if (pv == null || pv.Owner == null) continue;
                string id = _ledger.IdOf(c);
                if (string.IsNullOrEmpty(id)) continue;

                bool now = IsDowned(c);
                bool was;
                // Only a change from up to down fires. A change from down to up only updates the
                // record, and a player who is already downed when first seen never fires.
                if (_wasDowned.TryGetValue(id, out was))
                {
                    if (was != now)
                    {
                        _wasDowned[id] = now;
                        if (!was && now)
                            (newlyDowned ??= new List<Character>()).Add(c); // 上一帧活着，这一帧倒地 → 上升沿
                    }
                }
                else
                {
                    _wasDowned[id] = now; // 首次记录，不触发
                }
            }

            // 逐个处理新倒地者（此时 foreach 已结束，可安全调用以 id 为键的消防员表）
            if (newlyDowned != null)
            {
                // OnPlayerDowned runs once for each new downing, and it gets the full character
                // list to search for firefighters.
                foreach (Character c in newlyDowned)
                    OnPlayerDowned(characters, c);
            }
        }

        /// <summary>
        /// Merges repeated names into one entry with a count, keeping first-seen order:
        /// ["a","a","b"] gives ["a×2","b"]. Names that appear once are left bare.
        /// </summary>
        private static List<string> ItemCounts(List<string> names)
        {
            var order = new List<string>();
            var count = new Dictionary<string, int>();
            foreach (string n in names)
            {
                if (!count.ContainsKey(n)) { count[n] = 0; order.Add(n); }
                count[n]++;
            }
            var result = new List<string>();
            foreach (string n in order)
                result.Add(count[n] > 1 ? $"{n}×{count[n]}" : n);
            return result;
        }

        // 统一的职业分配通知
        private void NotifyAssignment(Character character, ClassType type)
        {
            // The toast has the nickname and English class name on one line, then the nickname and
            // Chinese name on the next.
            ShowToast($"{Nick(character)} class: {ClassLedger.DescribeEnglish(type)}\n{Nick(character)} 的职业：{ClassLedger.Describe(type)}");
        }

        private static string Nick(Character character)
        {
            // Returns "?" when the character, its view or its owner is missing, so log lines still
            // have a name to print.
            Photon.Realtime.Player p = character != null && character.photonView != null ? character.photonView.Owner : null;
            return p == null ? "?" : p.NickName;
        }

        private void ApplyInitialStatuses(Character character, ClassType type)
        {
            // Only the listed classes get starting statuses, and every other class leaves the
            // character as it is. Values are fractions of a full bar; some logs show them
            // multiplied by 100.
            switch (type)
            {
                case ClassType.Leader:
                    {
                        float curse = ModConfig.Leader.InitCurseAmount.Value;
                        float petrify = ModConfig.Leader.InitPetrifyAmount.Value;
                        float extraStamina = ModConfig.Leader.InitExtraStamina.Value;
                        GrantInitialCurse(character, curse);
                        GrantInitialPetrify(character, petrify);
                        // The stamina boost is skipped only when the value is exactly 0.
                        if (extraStamina != 0f) HostApi.BoostExtraStamina(character, extraStamina);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 宿命：{Nick(character)} 诅咒+{curse}，石化+{petrify}，额外体力+{extraStamina}");
                        break;
                    }
                case ClassType.Logistician:
                    {
                        float curse = ModConfig.Logistician.InitCurseAmount.Value;
                        float petrify = ModConfig.Logistician.InitPetrifyAmount.Value;
                        GrantInitialCurse(character, curse);
                        GrantInitialPetrify(character, petrify);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 积损：{Nick(character)} 诅咒+{curse}，石化+{petrify}");
                        break;
                    }
                case ClassType.Necromancer:
                    {
                        float curse = ModConfig.Necromancer.InitCurseAmount.Value;
                        GrantInitialCurse(character, curse);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 骸骨：{Nick(character)} 诅咒+{curse}");
                        break;
                    }
                case ClassType.Narcissist:
                    {
                        float curse = ModConfig.Narcissist.RefinedInitCurse.Value;
                        GrantInitialCurse(character, curse);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 精致：{Nick(character)} 诅咒+{curse}");
                        break;
                    }
                case ClassType.Band:
                    {
                        float curse = ModConfig.Band.FrailInitCurse.Value;
                        GrantInitialCurse(character, curse);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 体弱：{Nick(character)} 诅咒+{curse}");
                        break;
                    }
                case ClassType.Challenger:
                    {
                        float curse = ModConfig.Challenger.InitCurseAmount.Value;
                        float petrify = ModConfig.Challenger.InitPetrifyAmount.Value;
                        GrantInitialCurse(character, curse);
                        GrantInitialPetrify(character, petrify);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 极限：{Nick(character)} 诅咒+{curse}，石化+{petrify}");
                        break;
                    }
                case ClassType.Gargoyle:
                    {
                        float petrify = ModConfig.Gargoyle.InitialPetrify.Value;
                        GrantInitialPetrify(character, petrify);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 石躯：{Nick(character)} 开局石化 {Mathf.RoundToInt(petrify * 100f)}。");
                        break;
                    }
                case ClassType.Pacifist:
                    {
                        float curse = ModConfig.Pacifist.InitCurseAmount.Value;
                        GrantInitialCurse(character, curse);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 和平？：{Nick(character)} 诅咒+{curse}");
                        break;
                    }
                case ClassType.MilesSoul:
                    {
                        float initCurse = ModConfig.MilesSoul.InitCurse.Value;
                        float perLevel = ModConfig.MilesSoul.CursePerLevel.Value;
                        // When the current level is not a no-curse level, alreadyCounted folds
                        // this level's per-level curse into the starting value. Example: InitCurse
                        // 0.2 and CursePerLevel 0.05 give a delta of 0.25. With CursePerLevel 0,
                        // the delta is just 0.2.
                        bool alreadyCounted = perLevel > 0f && !MilesNoCurseLevel();
                        float delta = alreadyCounted ? initCurse + perLevel : initCurse;
                        GrantInitialCurse(character, delta);
                        // RecordMilesCurse is given the same delta that was just applied as the
                        // starting curse.
                        RecordMilesCurse(character, delta);
                        // 本层诅咒已计入时记录该玩家，避免重复计入
                        string milesId = _ledger.IdOf(character);
                        // The id is marked only when the per-level bonus was folded in and
                        // _pendingNewLevel is set. An empty id marks nothing.
                        if (alreadyCounted && _pendingNewLevel && !string.IsNullOrEmpty(milesId))
                            _milesLevelBonusIncluded.Add(milesId);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 受诅残魂：{Nick(character)} 诅咒+{delta * 100f:0.#}" + (alreadyCounted ? $"（含本层众魂阻挠 +{perLevel * 100f:0.#}）" : string.Empty) + "（已记录为保护基准）");
                        break;
                    }
            }
        }

        // 开局诅咒：设为目标值并登记补发巡检
        private void GrantInitialCurse(Character character, float curse)
        {
            // Curse is set to the value, not added, so calling this twice leaves the same level. A
            // value of 0 or less sets nothing and registers no check.
            if (curse <= 0f || character == null) return;
            HostApi.SetStatusAbsolute(character, CharacterAfflictions.STATUSTYPE.Curse, curse);
            string id = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(id)) return;
            // This replaces any earlier grant for the id. The give-up deadline reuses
            // MilesCurseSlowRetrySeconds for every class.
            _initialCurse[id] = new InitialCurseGrant
            {
                Target = curse,
                NextCheck = Time.time + InitialCurseRecheckDelay,
                Deadline = Time.time + MilesCurseSlowRetrySeconds,
            };
        }

        // 周期巡检开局诅咒：未达目标则按间隔补发，重试用尽或超时则记录一次后收尾
        private void TickInitialCurseGrant(Character character, string id)
        {
            InitialCurseGrant grant;
            if (!_initialCurse.TryGetValue(id, out grant)) return;
            if (character == null || character.data == null)
            { _initialCurse.Remove(id); return; }
            // The checks run in a fixed order: success first, then giving up, then waiting for
            // NextCheck, and only then a reapply.
            float status = HostApi.GetStatus(character, CharacterAfflictions.STATUSTYPE.Curse);
            // 主机可见诅咒度达到目标（容差内）则结束巡检
            if (status >= grant.Target - 0.5f / 40f)
            { _initialCurse.Remove(id); return; }
            // The tolerance above is 0.5/40 = 0.0125, so a target of 0.3 counts as reached from
            // 0.2875. The check gives up, with one warning, at the retry limit or the deadline,
            // whichever comes first.
            if (grant.Retries >= InitialCurseMaxRetries || Time.time >= grant.Deadline)
            {
                Plugin.Log.LogWarning($"[RollOfTheScout] 开局诅咒校正结束：{Nick(character)} 主机可见 {status * 100f:0.#} / 目标 {grant.Target * 100f:0.#}" +
                    "（客机未把该变化同步回主机时属正常现象）。");
                _initialCurse.Remove(id);
                return;
            }
            if (Time.time < grant.NextCheck) return;
            // Each reapply sets the absolute target again and moves the next check out by the
            // recheck delay.
            HostApi.SetStatusAbsolute(character, CharacterAfflictions.STATUSTYPE.Curse, grant.Target);
            grant.Retries++;
            grant.NextCheck = Time.time + InitialCurseRecheckDelay;
            Plugin.Log.LogInfo($"[RollOfTheScout] 开局诅咒补发（第 {grant.Retries} 次）：{Nick(character)} 校正为 {grant.Target * 100f:0.#}");
        }

        private void GrantInitialPetrify(Character character, float petrifyFraction)
        {
            if (character == null || petrifyFraction <= 0f) return;
            // Fractions become whole points out of 100, clamped to 0..100: 0.25 gives 25 and 1.5
            // gives 100. A value of 0.004 rounds to 0 and is dropped.
            int petrifyPoints = Mathf.Clamp(Mathf.RoundToInt(petrifyFraction * 100f), 0, 100);
            if (petrifyPoints <= 0) return;

            HostApi.SetPetrify(character, petrifyPoints);

            string id = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(id)) return;
            // Recorded in _petrifyRestores with a recheck time, a timeout and a reason, in the
            // same way as the starting-curse check. It replaces any earlier record for this id.
            _petrifyRestores[id] = new PetrifyRestore
            {
                Target = petrifyPoints,
                NextCheck = Time.time + PetrifyRecheckDelay,
                Deadline = Time.time + PetrifyRestoreTimeout,
                Reason = "开局石化",
            };
        }

        // 探险家/医生：每关卡检测，比换关触发更可靠（覆盖掉线情况）
        private void GrantLevelItems(List<Character> characters)
        {
            // 房间内没有探险家/医生时直接返回
            if (!_ledger.HasClassInRoom(ClassType.Explorer) && !_ledger.HasClassInRoom(ClassType.Doctor)) return;

            foreach (Character c in characters)
            {
                ClassType type = _ledger.GetClass(c);
                if (type != ClassType.Explorer && type != ClassType.Doctor) continue;
                string id = _ledger.IdOf(c);
                if (string.IsNullOrEmpty(id)) continue;
                // A player marked in _levelGranted has been served this level and is skipped for
                // as long as the mark stays.
                if (_levelGranted.Contains(id)) continue;
                if (IsDead(c)) continue;
                int attempts;
                _levelGrantAttempts.TryGetValue(id, out attempts);
                if (attempts >= MaxGrantAttempts) continue;  // 连续5次失败才放弃

                // The pool and the pick are redone on every call, so a failed equip draws a fresh
                // random set on the next attempt.
                List<WeightedItem> pool = type == ClassType.Explorer ? BuildExplorerPool() : BuildDoctorPool();
                int count = type == ClassType.Explorer
                    ? ModConfig.Explorer.BackpackItemCount.Value
                    : ModConfig.Doctor.BackpackItemCount.Value;
                // The item count is clamped to 0..4, so a config value of 6 equips four items.
                count = Mathf.Clamp(count, 0, 4);
                List<string> names = WeightedPicker.PickMany(pool, count);

                // Success marks the player for this level and resets their attempts. Failure uses
                // up one attempt.
                if (HostApi.EquipBackpack(c, names))
                {
                    _levelGranted.Add(id);
                    _levelGrantAttempts.Remove(id);
                    Plugin.Log.LogInfo("[RollOfTheScout] 已为 " + Nick(c) + " 直接装备背包：" + string.Join("、", names));
                }
                else
                {
                    _levelGrantAttempts[id] = attempts + 1;
                    // Only the first failure logs a warning. Later failures count silently until
                    // MaxGrantAttempts.
                    if (attempts == 0)
                        Plugin.Log.LogWarning("[RollOfTheScout] 为 " + Nick(c) + " 装备背包失败，将在后续帧重试。");
                }
            }
        }

        // 骸骨（Necromancer）：每个新关卡逐个发放配置数量的骸骨之书（BookOfBones）。
        private void GrantNecromancerBooks(List<Character> characters)
        {
            // Book grants share _levelGranted, the attempt counters and _levelGrantGiven with the
            // other per-level grants, all keyed by the same id.
            if (!_ledger.HasClassInRoom(ClassType.Necromancer)) return;
            int want = Mathf.Max(0, ModConfig.Necromancer.BookCount.Value);
            // A want of 0 or less grants nothing and marks nobody.
            if (want == 0) return;
            foreach (Character c in characters)
            {
                if (_ledger.GetClass(c) != ClassType.Necromancer) continue;
                string id = _ledger.IdOf(c);
                if (string.IsNullOrEmpty(id) || _levelGranted.Contains(id)) continue;
                if (IsDead(c)) continue;
                // A player whose inventory is not ready is skipped without using up an attempt.
                if (!HostApi.IsInventoryReady(c)) continue;
                int attempts;
                _levelGrantAttempts.TryGetValue(id, out attempts);
                if (attempts >= MaxGrantAttempts) continue;
                // given carries the successes of earlier passes, so a retry gives only the rest.
                _levelGrantGiven.TryGetValue(id, out int given);
                // Each book tries an inventory slot first, then a spawn at the player's feet. A
                // book that fails both is not counted, and the loop moves on. Example: want 3, one
                // slot fills, then both routes fail twice. That leaves given 1 and attempts 1, and
                // the next pass tries books 2 and 3.
                for (int i = given; i < want; i++)
                {
                    if (HostApi.GiveItemToInventorySlots(c, "BookOfBones", out _)) { given++; continue; }
                    // 物品栏已满时脚下生成兜底
                    if (HostApi.SpawnItemAtFeet(c, "BookOfBones") != null)
                    {
                        given++;
                        Plugin.Log.LogInfo("[RollOfTheScout] 骸骨：" + Nick(c) + " 物品栏已满，骸骨之书改在脚下生成。");
                    }
                }
                // Reaching want clears the partial count and the attempts along with setting the
                // level mark.
                if (given >= want)
                {
                    _levelGranted.Add(id);
                    _levelGrantAttempts.Remove(id);
                    _levelGrantGiven.Remove(id);
                    Plugin.Log.LogInfo(string.Format("[RollOfTheScout] 骸骨：{0} 本层获得 {1} 本骸骨之书。", Nick(c), want));
                }
                else
                {
                    _levelGrantAttempts[id] = attempts + 1;
                    _levelGrantGiven[id] = given;
                    if (attempts == 0) Plugin.Log.LogWarning(string.Format("[RollOfTheScout] 骸骨：{0} 骸骨之书发放失败，将在后续帧重试（已发 {1}/{2}）。", Nick(c), given, want));
                }
            }
        }

        // 执旗（StandardBearer）：每个新关卡逐个发放配置数量的检查点旗标（Flag_Plantable_Checkpoint）。
        private void GrantStandardBearerFlags(List<Character> characters)
        {
            // Same structure as the book grant above, using the checkpoint flag item and
            // FlagCount.
            if (!_ledger.HasClassInRoom(ClassType.StandardBearer)) return;
            int want = Mathf.Max(0, ModConfig.StandardBearer.FlagCount.Value);
            if (want == 0) return;
            foreach (Character c in characters)
            {
                if (_ledger.GetClass(c) != ClassType.StandardBearer) continue;
                string id = _ledger.IdOf(c);
                if (string.IsNullOrEmpty(id) || _levelGranted.Contains(id)) continue;
                if (IsDead(c)) continue;
                if (!HostApi.IsInventoryReady(c)) continue;
                int attempts;
                _levelGrantAttempts.TryGetValue(id, out attempts);
                if (attempts >= MaxGrantAttempts) continue;
                // given carries the successes of earlier passes, so a retry gives only the rest.
                _levelGrantGiven.TryGetValue(id, out int given);
                for (int i = given; i < want; i++)
                {
                    if (HostApi.GiveItemToInventorySlots(c, "Flag_Plantable_Checkpoint", out _)) { given++; continue; }
                    if (HostApi.SpawnItemAtFeet(c, "Flag_Plantable_Checkpoint") != null)
                    {
                        given++;
                        Plugin.Log.LogInfo("[RollOfTheScout] 执旗：" + Nick(c) + " 物品栏已满，检查点旗标改在脚下生成。");
                    }
                }
                if (given >= want)
                {
                    _levelGranted.Add(id);
                    _levelGrantAttempts.Remove(id);
                    _levelGrantGiven.Remove(id);
                    Plugin.Log.LogInfo(string.Format("[RollOfTheScout] 执旗：{0} 本层获得 {1} 个检查点旗标。", Nick(c), want));
                }
                else
                {
                    // A pass that falls short keeps the number given so far and uses up one
                    // attempt.
                    _levelGrantAttempts[id] = attempts + 1;
                    _levelGrantGiven[id] = given;
                    if (attempts == 0) Plugin.Log.LogWarning(string.Format("[RollOfTheScout] 执旗：{0} 检查点旗标发放失败，将在后续帧重试（已发 {1}/{2}）。", Nick(c), given, want));
                }
            }
        }

        // 辟谷养生（Saint）：进入新关卡时降低饥饿，可选额外获得一次无敌（奶白金）。
        private void GrantSaintFasting(List<Character> characters)
        {
            if (!_ledger.HasClassInRoom(ClassType.Saint)) return;
            float reduce = ModConfig.Saint.FastingHunger.Value;
            // A FastingHunger of 0 or less skips the whole grant, including the optional
            // invincibility.
            if (reduce <= 0f) return;
            foreach (Character c in characters)
            {
                if (_ledger.GetClass(c) != ClassType.Saint) continue;
                string id = _ledger.IdOf(c);
                if (string.IsNullOrEmpty(id) || _levelGranted.Contains(id)) continue;
                if (IsDead(c)) continue;
                HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Hunger, -reduce);
                if (ModConfig.Saint.FastingInvincible.Value)
                    FeedTransientItem(c, "FortifiedMilk", "辟谷养生");
                // The player is marked right after a single try, so unlike the item grants there
                // are no retries.
                _levelGranted.Add(id);
                Plugin.Log.LogInfo(string.Format("[RollOfTheScout] 辟谷养生：{0} 进入新关卡，饥饿-{1:0.#}", Nick(c), reduce * 100f) + (ModConfig.Saint.FastingInvincible.Value ? "，并获得一次无敌（奶白金）" : ""));
            }
        }

        // 监听物品被烹饪完成的事件：按持有者职业分派处理
        public void OnItemCooked(ItemCooking cooking)
        {
            // Cooking is ignored outside a run, and when the cooking component, its item or the
            // holder is missing.
            if (!_inRun) return;
            if (cooking == null) return;
            Item item = cooking.item;
            if (item == null) return;
            Character holder = item.holderCharacter;
            if (holder == null) return;
            // The cooked amount read here is handed to the Cook handler, which treats 0 as food
            // that had not been cooked before.
            int cookedAmountBefore = item.GetData<IntItemData>(DataEntryKey.CookedAmount).Value;
            bool isFood = IsFoodItem(cooking);

            ClassType type = _ledger.GetClass(holder);
            // Only MasterChef and Cook react. Cooking by any other holder changes nothing here.
            if (type == ClassType.MasterChef)
                OnMasterChefCooked(holder, item, isFood);
            else if (type == ClassType.Cook)
                OnCookCooked(holder, item, cookedAmountBefore, isFood);
        }

        private static bool IsFoodItem(ItemCooking cooking)
        {
            // An item counts as food when the cooking component's object also has a
            // hunger-restoring action.
            return cooking != null && cooking.GetComponent<Action_RestoreHunger>() != null;
        }

        private void OnMasterChefCooked(Character chef, Item item, bool isFood)
        {
            // 每次烤制降低自己的饥饿
            float hungerReduce = ModConfig.MasterChef.CookHungerReduce.Value;
            // Hunger falls on every cook, food or not, whenever the setting is above 0.
            if (hungerReduce > 0f)
                HostApi.ApplyStatus(chef, CharacterAfflictions.STATUSTYPE.Hunger, -hungerReduce);

            string id = _ledger.IdOf(chef);
            string name = item.gameObject.name;

            // 煤气中毒：每累计烤制若干次，自己中毒增加
            int gasPoisonEvery = ModConfig.MasterChef.GasPoisonEveryCooks.Value;
            float gasPoisonAmount = ModConfig.MasterChef.GasPoisonAmount.Value;
            if (gasPoisonEvery > 0 && gasPoisonAmount > 0f && !string.IsNullOrEmpty(id))
            {
                int count;
                _chefCookCount.TryGetValue(id, out count);
                // The per-id count keeps growing across cooks, and poison lands on every multiple
                // of the setting. With a setting of 4, that is the 4th, 8th and 12th cook.
                count++;
                _chefCookCount[id] = count;
                if (count % gasPoisonEvery == 0)
                {
                    HostApi.ApplyStatus(chef, CharacterAfflictions.STATUSTYPE.Poison, gasPoisonAmount);
                    Plugin.Log.LogInfo(
                        $"[RollOfTheScout] 煤气中毒：{Nick(chef)} 本局已烤制 {count} 次，中毒+{gasPoisonAmount * 100f:0.#}。");
                }
            }

            // 破坏大师：烤制非食物时获得额外体力，间隔内只触发一次
            float breakerInterval = ModConfig.MasterChef.BreakerIntervalSeconds.Value;
            float breakerStamina = ModConfig.MasterChef.BreakerStamina.Value;
            // Only non-food cooks qualify, and the window starts when the bonus is given. With a
            // 10 s interval, cooks at 0, 5 and 11 s pay out at 0 and 11 s.
            if (!isFood && breakerInterval > 0f && breakerStamina > 0f && !string.IsNullOrEmpty(id))
            {
                float until;
                if (!_chefBreakerUntil.TryGetValue(id, out until) || Time.time >= until)
                {
                    _chefBreakerUntil[id] = Time.time + breakerInterval;
                    HostApi.BoostExtraStamina(chef, breakerStamina);
                    Plugin.Log.LogInfo(
                        $"[RollOfTheScout] 破坏大师：{Nick(chef)} 烤制非食物物品（{name}），额外体力+{breakerStamina * 100f:0.#}。");
                }
            }

            Plugin.Log.LogInfo(
                $"[RollOfTheScout] 烹饪：{Nick(chef)} 烤制了 {name}（{(isFood ? "食物" : "非食物")}），饥饿-{hungerReduce * 100f:0.#}。");
        }

        private void OnCookCooked(Character cook, Item item, int cookedBefore, bool isFood)
        {
            // firstCook uses the amount read before dispatch, so cooking an item that was already
            // cooked gives nothing.
            bool firstCook = cookedBefore == 0;

            // 饮食供给：仅食物且首次烤制时触发，半径内玩家降低饥饿并获得额外体力
            if (!isFood || !firstCook) return;
            float radius = ModConfig.Cook.SupplyRadius.Value;
            float reduce = ModConfig.Cook.SupplyHungerReduce.Value;
            float stamina = ModConfig.Cook.SupplyStamina.Value;
            // && binds tighter than ||. The supply is skipped when the radius is 0 or less, or
            // when both hunger reduction and stamina are 0 or less. A single positive effect is
            // enough to go ahead.
            if (radius <= 0f || reduce <= 0f && stamina <= 0f) return;

            int affected = 0;
            // Every character returned within the radius gets each positive effect once. Whether
            // the cook is among them depends on what GetCharactersInRadius returns.
            foreach (Character target in HostApi.GetCharactersInRadius(cook.Center, radius))
            {
                if (target == null) continue;
                if (reduce > 0f) HostApi.ApplyStatus(target, CharacterAfflictions.STATUSTYPE.Hunger, -reduce);
                if (stamina > 0f) HostApi.BoostExtraStamina(target, stamina);
                affected++;
            }
            Plugin.Log.LogInfo(
                "[RollOfTheScout] 饮食供给：" + Nick(cook) + " 烤制了未烤过的食物 " + item.gameObject.name + "，" +
                $"半径 {radius:0.#} 米内 {affected} 名玩家 饥饿-{reduce * 100f:0.#}、额外体力+{stamina * 100f:0.#}。");
        }
    }
}
