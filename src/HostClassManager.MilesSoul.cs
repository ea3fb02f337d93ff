/*
 * Host-side logic for the MilesSoul class, covering gem pickups, gem uses, petrify reductions and
 * a periodic nearby-stamina bonus. A player's first pickup of each gem lowers their curse, and
 * completing all four gems grants a one-off bonus. Gem uses reach OnMilesGemUsed from three
 * places: item hooks, a petrify-jump poll on remote characters, and client events from players
 * whose own game handles the effects. Uses are deduplicated, classified as self use or feeding,
 * applied as hunger, petrify and stamina changes, and counted. Per-player state lives in
 * dictionaries keyed by the ledger id, and TickMilesSoul drives the periodic work in a fixed
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RollOfTheScout.Shared;
using Zorro.Core;
using Zorro.Core.Serizalization;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using static CharacterAfflictions;
namespace RollOfTheScout
{
    using Player = Photon.Realtime.Player;
    public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
    {
        /// <summary>
        /// Coroutine that waits for the spawned object's PhotonView, then warps it to pos on all
        /// clients and points it at the target. It retries up to 12 times, one
        /// MilesZeroPetrifySendInterval apart, and stops quietly if the object is destroyed, the
        /// view never appears, or the target has no view.
        /// </summary>
        private IEnumerator InitMilesScoutmaster(GameObject go, Character target, Vector3 pos, float chase)
        {
            PhotonView photonView = go.GetComponent<PhotonView>();
            for (int i = 0; i < 12 && photonView == null; i++)
            {
                yield return new WaitForSeconds(MilesZeroPetrifySendInterval);
                if (go == null) yield break;
                photonView = go.GetComponent<PhotonView>();
            }
            if (photonView == null || target == null || target.photonView == null) yield break;
            photonView.RPC("WarpPlayerRPC", RpcTarget.All, new object[] { pos, false });
            // The target RPC is sent only for a positive ViewID, so a view without an assigned id
            // receives only the warp.
            if (target.photonView.ViewID > 0)
                photonView.RPC("RPCA_SetCurrentTarget", RpcTarget.All, new object[] { target.photonView.ViewID, chase });
        }
        /// <summary>
        /// First-pick tracking uses two sets: _milesGemPicked for the whole room and a per-player
        /// set keyed by ledger id. When the id is empty, the room-wide result decides instead.
        /// Example: A picks Amulet_Clone and gets the CloneFirstCurse reduction. B's later pick of
        /// the same gem is not first in the room but is first for B, so B is also rewarded. A
        /// second pick by A returns at the first-pick check.
        /// </summary>
        public void OnMilesGemPicked(Character character, string gemName)
        {
            if (!_inRun) return;
            if (character == null || string.IsNullOrEmpty(gemName)) return;
            if (_ledger.GetClass(character) != ClassType.MilesSoul) return;
            if (!MilesGemItems.Contains(gemName)) return;
            bool firstInRoom = _milesGemPicked.Add(gemName);
            string id = _ledger.IdOf(character);
            HashSet<string> playerGems;
            if (string.IsNullOrEmpty(id)) playerGems = null;
            else if (!_milesGemsByPlayer.TryGetValue(id, out playerGems)) { playerGems = new HashSet<string>(); _milesGemsByPlayer[id] = playerGems; }
            // With an id, "first" means first for this player. Without one, it falls back to first
            // in the room.
            bool first = playerGems != null ? playerGems.Add(gemName) : firstInRoom;
            if (!first) return;
            float cost = GemFirstPickCurse(gemName);
            // Only a positive configured cost reduces the curse. Zero or negative costs, including
            // unknown names mapped to 0, are only logged.
            if (cost > 0f) ReduceMilesCurse(character, cost, "\u5c01\u5370\u4e4b\u529b\u00b7" + gemName + "\u9996\u62fe");
            else Plugin.Log.LogInfo("[RollOfTheScout] \u5c01\u5370\u4e4b\u529b\uff1a" + Nick(character) + " \u9996\u6b21\u62fe\u53d6 " + gemName + "\uff08\u9996\u62fe\u8bc5\u5496\u4e3a 0\uff09\u3002");
            // The set check runs only after a genuine first pick. The bonus therefore fires on the
            // pick that completes the four gems and never on repeat pickups.
            bool hasAllGems = playerGems != null
                ? playerGems.Contains("Amulet_Healing") && playerGems.Contains("Amulet_SuperJump") && playerGems.Contains("Amulet_Clone") && playerGems.Contains("Amulet_InfiniteStamina")
                : _milesGemPicked.Contains("Amulet_Healing") && _milesGemPicked.Contains("Amulet_SuperJump") && _milesGemPicked.Contains("Amulet_Clone") && _milesGemPicked.Contains("Amulet_InfiniteStamina");
            if (!hasAllGems) return;
            // The configured curse reduction is optional. The status clear, milk, sprint and toast
            // below always follow once the set is complete.
            float bonus = ModConfig.MilesSoul.PowerCurse.Value;
            if (bonus > 0f) ReduceMilesCurse(character, bonus, "\u7ae5\u519b\u7684\u529b\u91cf");
            HostApi.ClearNegativeStatuses(character, true, false);
            FeedTransientItem(character, "FortifiedMilk", "\u7ae5\u519b\u7684\u529b\u91cf");
            GrantSprint(character, "\u7ae5\u519b\u7684\u529b\u91cf", true, -1f);
            ShowToast("MilesSoul " + Nick(character) + " has collected all Scout Gems and received the \u3010Scout's Power\u3011 inspiration.\n\u6b8b\u9b42 " + Nick(character) + " \u5df2\u96c6\u9f50\u7ae5\u519b\u5b9d\u77f3\uff0c\u83b7\u5f97\u3010\u7ae5\u519b\u7684\u529b\u91cf\u3011\u6fc0\u52b1\u3002");
            Plugin.Log.LogInfo("[RollOfTheScout] \u7ae5\u519b\u7684\u529b\u91cf\uff1a" + Nick(character) + " \u5df2\u96c6\u9f50\u56db\u79cd\u7ae5\u519b\u5b9d\u77f3\uff0c\u6e05\u9664\u975e\u8bc5\u5496\u7684\u5168\u90e8\u8d1f\u9762\u72b6\u6001\uff08\u542b\u77f3\u5316\uff09\uff0c\u5e76\u83b7\u5f97\u65e0\u654c + \u52a0\u901f\u3002");
        }

        /// <summary>
        /// Maps a gem prefab name to its configured first-pick curse reduction. Any other name
        /// yields 0.
        /// </summary>
        private static float GemFirstPickCurse(string gemName) => gemName switch
        {
            "Amulet_Healing" => ModConfig.MilesSoul.HealingFirstCurse.Value,
            "Amulet_SuperJump" => ModConfig.MilesSoul.SuperJumpFirstCurse.Value,
            "Amulet_Clone" => ModConfig.MilesSoul.CloneFirstCurse.Value,
            "Amulet_InfiniteStamina" => ModConfig.MilesSoul.AmbitionFirstCurse.Value,
            _ => 0f,
        };
        /// <summary>
        /// Item hooks report the live item, so its itemID is resolved to the database prefab, whose
        /// object name is what MilesGemItems holds. The use is forwarded as SelfUse with no petrify
        /// snapshot (-1), and OnMilesGemUsed then applies the run and gem checks.
        /// </summary>
        private void OnMilesGemConsumed(Item item, Character character)
        {
            if (_ledger.GetClass(character) != ClassType.MilesSoul) return;
            if (!ItemDatabase.TryGetItem(item.itemID, out Item prefab) || prefab == null) return;
            OnMilesGemUsed(character, prefab.gameObject.name, false, -1, MilesGemUsage.SelfUse);
        }

        /// <summary>
        /// Public entry for use reports carrying an explicit usage. The default Unknown lets
        /// ResolveMilesGemUsage infer feeding from a recorded feed intent.
        /// </summary>
        public void NotifyMilesGemUsed(Item item, Character holder, MilesGemUsage usage = MilesGemUsage.Unknown)
        {
            if (!_inRun) return;
            if (item == null || holder == null) return;
            if (_ledger.GetClass(holder) != ClassType.MilesSoul) return;
            if (!ItemDatabase.TryGetItem(item.itemID, out Item prefab) || prefab == null) return;
            OnMilesGemUsed(holder, prefab.gameObject.name, false, -1, usage);
        }

        /// <summary>
        /// An actor counts as a local client only if it sent a heartbeat within
        /// MilesLocalClientTimeout and is still in the current room.
        /// </summary>
        private bool IsMilesLocalActor(int actorNumber)
            => _milesLocalClients.TryGetValue(actorNumber, out float seen)
               && Time.time - seen <= MilesLocalClientTimeout
               && PhotonNetwork.CurrentRoom?.GetPlayer(actorNumber) != null;

        /// <summary>
        /// Ready additionally requires a ready acknowledgement that is also within the timeout.
        /// </summary>
        private bool IsMilesLocalReady(int actorNumber)
            => IsMilesLocalActor(actorNumber)
               && _milesLocalReady.TryGetValue(actorNumber, out float seen)
               && Time.time - seen <= MilesLocalClientTimeout;

        /// <summary>
        /// True only on the master client, for a character owned by another player whose client is
        /// live and ready. The host then leaves gem effects to that client, both in OnMilesGemUsed
        /// and in the petrify poll.
        /// </summary>
        private bool IsMilesHandledLocally(Character character)
            => PhotonNetwork.IsMasterClient
               && character != null
               && character.photonView != null
               && !character.photonView.IsMine
               && character.photonView.Owner is Player owner
               && IsMilesLocalReady(owner.ActorNumber);

        /// <summary>
        /// Linear scan returning the first character whose PhotonView owner has this actor number,
        /// or null when none matches.
        /// </summary>
        private Character FindCharacterByActor(int actorNumber)
        {
            List<Character> all = Character.AllCharacters;
            if (all == null) return null;
            for (int i = 0; i < all.Count; i++)
            {
                Character character = all[i];
                if (character != null && character.photonView != null && character.photonView.Owner is Player owner && owner.ActorNumber == actorNumber)
                    return character;
            }
            return null;
        }

        /// <summary>
        /// Drops actors that no longer pass IsMilesLocalActor from both the heartbeat map and the
        /// ready map.
        /// </summary>
        private void PruneMilesLocalClients()
        {
            if (_milesLocalClients.Count == 0) return;
            List<int> stale = null;
            foreach (var entry in _milesLocalClients)
            {
                // Stale keys are collected first and removed after the loop, so the dictionary is
                // not changed while it is being enumerated.
                if (!IsMilesLocalActor(entry.Key))
                    (stale ?? (stale = new List<int>())).Add(entry.Key);
            }
            if (stale == null) return;
            foreach (int actorNumber in stale)
            {
                _milesLocalClients.Remove(actorNumber);
                _milesLocalReady.Remove(actorNumber);
            }
        }

        /// <summary>
        /// Sends the actor its class number followed by "|" and the config string. A missing
        /// character counts as class 0, and any non-MilesSoul result clears the actor's readiness
        /// and sends nothing.
        /// </summary>
        private void PublishMilesGameplayState(int actorNumber)
        {
            Character target = FindCharacterByActor(actorNumber);
            int classType = target != null ? (int) _ledger.GetClass(target) : 0;
            if (classType != (int)ClassType.MilesSoul)
            {
                _milesLocalReady.Remove(actorNumber);
                return;
            }
            ClassDisplayNet.SendMilesGameplayState(actorNumber, classType.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + MilesGameplayConfigCached());
        }

        /// <summary>
        /// Reads twelve config floats into a reused scratch array and compares them, together with
        /// the rule-zero flag, against the last values. Output order is v[0] to v[10], then the
        /// flag as "1" or "0", then v[11], for thirteen fields. Floats use the round-trip "R"
        /// format with invariant culture, so 0.25 is always written "0.25" with a dot, never a
        /// comma.
        /// </summary>
        private string MilesGameplayConfigCached()
        {
            // rebuilt only when a value changes.
            string F(float value) => value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            float[] v = _milesCfgScratch;
            v[0] = ModConfig.MilesSoul.HealingPetrify.Value;
            v[1] = ModConfig.MilesSoul.HealingHunger.Value;
            v[2] = ModConfig.MilesSoul.SuperJumpPetrify.Value;
            v[3] = ModConfig.MilesSoul.SuperJumpHunger.Value;
            v[4] = ModConfig.MilesSoul.SuperJumpExtraStamina.Value;
            v[5] = ModConfig.MilesSoul.ClonePetrify.Value;
            v[6] = ModConfig.MilesSoul.CloneHunger.Value;
            v[7] = ModConfig.MilesSoul.CloneExtraStamina.Value;
            v[8] = ModConfig.MilesSoul.AmbitionPetrify.Value;
            v[9] = ModConfig.MilesSoul.AmbitionHunger.Value;
            v[10] = ModConfig.MilesSoul.AmbitionExtraStamina.Value;
            v[11] = ModConfig.MilesSoul.RuleZeroHealAssistExtraStamina.Value;
            bool ruleZero = ModConfig.MilesSoul.RuleZeroHealAssist.Value;
            // The first call has no cached string and always builds one.
            if (_milesCfgString != null && ruleZero == _milesCfgRuleZeroLast)
            {
                bool same = true;
                for (int i = 0; i < v.Length; i++)
                    if (v[i] != _milesCfgLast[i]) { same = false; break; }
                if (same) return _milesCfgString;
            }
            // The snapshot is taken before building, so the next call compares against exactly
            // what was serialized.
            System.Array.Copy(v, _milesCfgLast, v.Length);
            _milesCfgRuleZeroLast = ruleZero;
            _milesCfgString = string.Join("|",
                F(v[0]), F(v[1]), F(v[2]), F(v[3]), F(v[4]), F(v[5]), F(v[6]), F(v[7]), F(v[8]), F(v[9]), F(v[10]),
                ruleZero ? "1" : "0",
                F(v[11]));
            return _milesCfgString;
        }

        /// <summary>
        /// Custom events must carry an object[] of at least three items: the mod identifier string,
        /// a type byte and a string payload. Type 7 registers or refreshes the sender and replies
        /// with gameplay state. Type 10 marks the sender ready. Type 9 is a usage report. Any other
        /// type is ignored. Conversion or parse exceptions are caught and logged as a warning.
        /// </summary>
        private void OnMilesClientEvent(EventData photonEvent)
        {
            try
            {
                if (!(photonEvent.CustomData is object[] data) || data.Length < 3) return;
                if (!(data[0] is string clientMagic) || clientMagic != "com.zenredor.RollOfTheScout") return;
                int sender = photonEvent.Sender;
                Player hostPlayer = PhotonNetwork.MasterClient;
                // Events from the master client itself are ignored, as are all events when no
                // master is known.
                if (hostPlayer == null || sender == hostPlayer.ActorNumber) return;
                // Convert.ToByte throws on values outside 0–255 or values that cannot be
                // converted, and the catch below handles that.
                byte clientType = Convert.ToByte(data[1]);
                string clientPayload = data[2] as string;
                if (clientType == 7)
                {
                    // On a first heartbeat, any leftover ready mark is cleared, so a returning
                    // actor must acknowledge again before its reports are accepted.
                    bool firstSeen = !_milesLocalClients.ContainsKey(sender);
                    _milesLocalClients[sender] = Time.time;
                    if (firstSeen) _milesLocalReady.Remove(sender);
                    // A reply goes out on every heartbeat, so config changes reach the client on
                    // its next heartbeat through the cached string.
                    PublishMilesGameplayState(sender);
                    return;
                }
                if (clientType == 10)
                {
                    // The acknowledgement counts only from a registered, unexpired sender and only
                    // with the exact payload "26".
                    if (!IsMilesLocalActor(sender) || clientPayload != "26") return;
                    Character readyCharacter = FindCharacterByActor(sender);
                    if (readyCharacter == null || _ledger.GetClass(readyCharacter) != ClassType.MilesSoul)
                    {
                        _milesLocalReady.Remove(sender);
                        return;
                    }
                    _milesLocalReady[sender] = Time.time;
                    return;
                }
                // Reports are taken only from ready clients. A parsed report refreshes both
                // timestamps. Every use except the downed-feed heal with rule zero is counted, and
                // no effect is applied from it.
                if (clientType != 9 || !IsMilesLocalReady(sender)) return;
                // Unparseable reports are dropped before any timestamps are refreshed.
                if (!MilesSoulLocal.TryParseUsageReport(clientPayload, out string gemName, out int usageType)) return;
                _milesLocalClients[sender] = Time.time;
                _milesLocalReady[sender] = Time.time;
                Character character = FindCharacterByActor(sender);
                if (character == null || _ledger.GetClass(character) != ClassType.MilesSoul) return;
                // The int is cast without a range check. A value that is not FeedDowned simply
                // gets counted.
                MilesGemUsage usage = (MilesGemUsage)usageType;
                if (!(gemName == "Amulet_Healing" && usage == MilesGemUsage.FeedDowned && ModConfig.MilesSoul.RuleZeroHealAssist.Value))
                    CountMilesGemUse(character);
            }
            catch (Exception ex)
            {
                Plugin.Log.LogWarning("[RollOfTheScout] \u5904\u7406\u6b8b\u9b42\u672c\u673a\u4e8b\u4ef6\u65f6\u5f02\u5e38\uff1a" + ex.Message);
            }
        }
        /// <summary>
        /// Main use handler. After the run, class, gem and local-handling checks, it drops a repeat
        /// of the same player and gem within MilesUseDedupWindow, so a use reported by more than
        /// one caller is applied once. Remote characters also face the configured cooldown. The
        /// usage is then resolved and per-gem effects are applied. Every use is counted except a
        /// rule-zero feed to a downed player.
        /// </summary>
        public void OnMilesGemUsed(Character character, string gemName, bool cloneSuccess = false, int preUsePetrify = -1, MilesGemUsage usage = MilesGemUsage.Unknown)
        {
            if (!_inRun) return;
            if (character == null || string.IsNullOrEmpty(gemName)) return;
            if (_ledger.GetClass(character) != ClassType.MilesSoul) return;
            if (!MilesGemItems.Contains(gemName)) return;
            if (IsMilesHandledLocally(character)) return;
            // Clone effects and counting require cloneSuccess to be true. Every call made in this
            // file passes false.
            if (gemName == "Amulet_Clone" && !cloneSuccess) return;
            string playerId = _ledger.IdOf(character);
            string useKey = playerId + "|" + gemName;
            // With an empty player id there is no dedup guard. The guard is set here even if the
            // cooldown check below then rejects the use.
            if (!string.IsNullOrEmpty(playerId))
            {
                if (_milesUseGuardUntil.TryGetValue(useKey, out float guardUntil) && Time.time < guardUntil) return;
                _milesUseGuardUntil[useKey] = Time.time + MilesUseDedupWindow;
            }
            PhotonView remoteView = character.photonView;
            if (remoteView != null && !remoteView.IsMine && !string.IsNullOrEmpty(playerId))
            {
                // Applies only to characters owned by another client. A cooldown of zero or less
                // disables it. Example: a cooldown of 5 and a use at t=10 set the limit to 15, so
                // a second use at t=12 returns.
                float cooldown = Mathf.Max(0f, ModConfig.MilesSoul.RemoteGemUseCooldown.Value);
                string remoteKey = playerId + "|" + gemName;
                if (cooldown > 0f && _milesRemoteUseCooldownUntil.TryGetValue(remoteKey, out float until) && Time.time < until) return;
                if (cooldown > 0f) _milesRemoteUseCooldownUntil[remoteKey] = Time.time + cooldown;
            }
            // Without a supplied baseline, the pre-use snapshot is taken here. The result is -1 if
            // none was recorded or it is older than MilesPreUsePetrifyLifetime.
            if (preUsePetrify < 0) preUsePetrify = TakeMilesPreUsePetrify(character);
            usage = ResolveMilesGemUsage(character, gemName, usage);
            if (gemName == "Amulet_Healing")
            {
                float petrify = ModConfig.MilesSoul.HealingPetrify.Value;
                float hunger = ModConfig.MilesSoul.HealingHunger.Value;
                // Feeding a player who is not downed has no class effect and is only logged. It is
                // still counted below.
                if (usage == MilesGemUsage.FeedNormal)
                {
                    Plugin.Log.LogInfo("[RollOfTheScout] \u7ae5\u519b\u7684\u6bc5\u529b\uff1a" + Nick(character) + " \u559e\u7ed9\u672a\u6635\u8ff7\u7684\u961f\u53cb\uff0c\u65e0\u804c\u4e1a\u6548\u679c\uff08\u539f\u7248\u77f3\u5316\u7167\u5e38\uff09\u3002");
                }
                else if (usage == MilesGemUsage.FeedDowned && ModConfig.MilesSoul.RuleZeroHealAssist.Value)
                {
                    // Rule zero needs the pre-use petrify. Without it, a warning is logged and
                    // nothing is cancelled.
                    if (preUsePetrify < 0)
                        Plugin.Log.LogWarning("[RollOfTheScout] 零号守则：" + Nick(character) + " 喂给昏迷队友，但未记录到「使用前」石化值，本次无法等量清除（请检查宝石动作 / 喂食前缀补丁是否生效）。");
                    else
                    {
                        float extra = ModConfig.MilesSoul.RuleZeroHealAssistExtraStamina.Value;
                        // A class reduction of 0 makes the cancel target the pre-use petrify
                        // itself, clamped to 0–100. The configured extra stamina is stored
                        // alongside it.
                        RegisterMilesZeroPetrifyCancel(character, 0f, preUsePetrify, extra);
                        Plugin.Log.LogInfo("[RollOfTheScout] \u7ae5\u519b\u7684\u6bc5\u529b\uff1a" + Nick(character) + " \u559e\u7ed9\u6635\u8ff7\u961f\u53cb \u2192 \u96f6\u53f7\u5b88\u5219\uff1a\u77f3\u5316\u62b5\u6d88\u81f3 " + Mathf.Clamp(preUsePetrify, 0, 100) + "\uff08\u7b49\u91cf\u6e05\u9664\u672c\u6b21\u8ffd\u52a0\u3001\u4e0d\u8ba1\u5165\u4f17\u9b42\u963b\u6270\uff1b\u4f7f\u7528\u524d\u57fa\u51c6 " + preUsePetrify + "\uff09\uff0c\u62b5\u6d88\u540e\u989d\u5916\u4f53\u529b+" + (extra * 100f).ToString("0.#") + "\u3002");
                    }
                }
                else
                {
                    // Hunger is lowered by applying a negative amount. The petrify reduction is
                    // queued rather than applied immediately.
                    if (hunger > 0f) HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Hunger, -hunger);
                    ReduceMilesPetrifyDelayed(character, petrify);
                    Plugin.Log.LogInfo($"[RollOfTheScout] 童军的毅力：{Nick(character)} 自用，饥饿-{hunger * 100f:0.#}、石化-{petrify * 100f:0.#}");
                }
            }
            else if (gemName == "Amulet_SuperJump")
            {
                // Same pattern as self-use healing, plus extra stamina whenever the configured
                // value is non-zero, including negative values.
                float petrify = ModConfig.MilesSoul.SuperJumpPetrify.Value;
                float hunger = ModConfig.MilesSoul.SuperJumpHunger.Value;
                float extra = ModConfig.MilesSoul.SuperJumpExtraStamina.Value;
                if (hunger > 0f) HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Hunger, -hunger);
                ReduceMilesPetrifyDelayed(character, petrify);
                if (extra != 0f) HostApi.BoostExtraStamina(character, extra);
                Plugin.Log.LogInfo($"[RollOfTheScout] 童军的进取：{Nick(character)} 使用，饥饿-{hunger * 100f:0.#}、石化-{petrify * 100f:0.#}、额外体力+{extra * 100f:0.#}");
            }
            else if (gemName == "Amulet_Clone")
            {
                // Reached only when cloneSuccess is true. Its effects match the SuperJump branch,
                // using the Clone settings.
                float petrify = ModConfig.MilesSoul.ClonePetrify.Value;
                float hunger = ModConfig.MilesSoul.CloneHunger.Value;
                float extra = ModConfig.MilesSoul.CloneExtraStamina.Value;
                if (hunger > 0f) HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Hunger, -hunger);
                ReduceMilesPetrifyDelayed(character, petrify);
                if (extra != 0f) HostApi.BoostExtraStamina(character, extra);
                Plugin.Log.LogInfo($"[RollOfTheScout] 童军的盛情：{Nick(character)} 成功复制物品，饥饿-{hunger * 100f:0.#}、石化-{petrify * 100f:0.#}、额外体力+{extra * 100f:0.#}");
            }
            else if (gemName == "Amulet_InfiniteStamina")
            {
                // Same pattern again, using the Ambition settings.
                float petrify = ModConfig.MilesSoul.AmbitionPetrify.Value;
                float hunger = ModConfig.MilesSoul.AmbitionHunger.Value;
                float extra = ModConfig.MilesSoul.AmbitionExtraStamina.Value;
                if (hunger > 0f) HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Hunger, -hunger);
                ReduceMilesPetrifyDelayed(character, petrify);
                if (extra != 0f) HostApi.BoostExtraStamina(character, extra);
                Plugin.Log.LogInfo($"[RollOfTheScout] 童军的野心：{Nick(character)} 使用，饥饿-{hunger * 100f:0.#}、石化-{petrify * 100f:0.#}、额外体力+{extra * 100f:0.#}");
            }
            // This exclusion mirrors the one in OnMilesClientEvent, so rule-zero feeds are never
            // counted, whichever path reports them.
            if (!(gemName == "Amulet_Healing" && usage == MilesGemUsage.FeedDowned && ModConfig.MilesSoul.RuleZeroHealAssist.Value))
                CountMilesGemUse(character);
        }

        /// <summary>
        /// Converts a fraction to whole petrify points, for example 0.15 to 15. Negative input
        /// clamps to 0 and is ignored. Amounts accumulate per player, and each new call pushes
        /// FireAt back while FirstQueuedAt keeps the first queue time. Example: 0.1 then 0.2 leaves
        /// 30 pending.
        /// </summary>
        private void ReduceMilesPetrifyDelayed(Character character, float amountFraction)
        {
            int amount = Mathf.RoundToInt(Mathf.Max(0f, amountFraction) * 100f);
            if (amount <= 0 || character == null) return;
            string playerId = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(playerId)) return;
            if (!_milesPetrifyReduce.TryGetValue(playerId, out MilesPetrifyReduce pending))
            {
                pending = new MilesPetrifyReduce { FirstQueuedAt = Time.time };
                _milesPetrifyReduce[playerId] = pending;
            }
            pending.Amount += amount;
            pending.FireAt = Time.time + MilesPetrifyReduceDelay;
        }

        /// <summary>
        /// Settles queued reductions for characters in the list. A truly dead player's entry is
        /// discarded without effect. Otherwise the subtraction waits for FireAt, then is applied
        /// with a clamp to 0–100. Examples: 60 with 30 pending becomes 30, and 20 with 30 pending
        /// becomes 0. Settled players also lose their last-increase time.
        /// </summary>
        private void TickMilesPetrifyReduce(List<Character> characters)
        {
            if (_milesPetrifyReduce.Count == 0) return;
            List<string> fired = null;
            foreach (Character character in characters)
            {
                string playerId = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(playerId) || !_milesPetrifyReduce.TryGetValue(playerId, out MilesPetrifyReduce pending)) continue;
                if (IsTrueDead(character)) { (fired ?? (fired = new List<string>())).Add(playerId); continue; }
                if (Time.time < pending.FireAt) continue;
                // Defers while a petrify rise was seen within MilesPetrifyQuietWindow, but never
                // beyond MilesPetrifyMaxDefer after the first queued amount.
                if (_milesPetrifyLastIncrease.TryGetValue(playerId, out float increaseAt) && Time.time - increaseAt < MilesPetrifyQuietWindow && Time.time - pending.FirstQueuedAt < MilesPetrifyMaxDefer) continue;
                int before = HostApi.GetPetrify(character);
                int after = Mathf.Clamp(before - pending.Amount, 0, 100);
                HostApi.SetPetrify(character, after);
                if (after != before) Plugin.Log.LogInfo($"[RollOfTheScout] 封印之力：{Nick(character)} 宝石减石化结算，石化 {before} → {after}。");
                (fired ?? (fired = new List<string>())).Add(playerId);
            }
            // Removal happens after the loop. Entries for players absent from the list stay
            // queued.
            if (fired != null) foreach (string playerId in fired) { _milesPetrifyReduce.Remove(playerId); _milesPetrifyLastIncrease.Remove(playerId); }
        }
        /// <summary>
        /// Stores a petrify target of the baseline minus the class reduction in points, clamped to
        /// 0–100. Example: baseline 40 and reduction 0.1 give 30. It also stores a 3-second window,
        /// a fire time one MilesPetrifyReduceDelay ahead, and the assist stamina. Each call
        /// replaces the player's earlier registration and clears the applied and next-send markers.
        /// </summary>
        private void RegisterMilesZeroPetrifyCancel(Character character, float classPetrifyReduction, int baselinePetrify, float assistStamina)
        {
            string playerId = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(playerId)) return;
            int classPetrifyAmount = Mathf.RoundToInt(Mathf.Max(0f, classPetrifyReduction) * 100f);
            _milesZeroPetrifyTarget[playerId] = Mathf.Clamp(baselinePetrify - classPetrifyAmount, 0, 100);
            _milesZeroPetrifyUntil[playerId] = Time.time + 3f;
            _milesZeroPetrifyFireAt[playerId] = Time.time + MilesPetrifyReduceDelay;
            _milesZeroExtraStamina[playerId] = assistStamina;
            _milesZeroExtraStaminaApplied.Remove(playerId);
            _milesZeroPetrifyNextSend.Remove(playerId);
        }

        /// <summary>
        /// Records the current petrify and time for a MilesSoul player. A snapshot younger than 0.5
        /// s is kept, so repeated calls preserve the earliest value. Example: 20 recorded at t=10
        /// is not replaced by a 35 at t=10.3.
        /// </summary>
        public void SnapshotMilesPreUsePetrify(Character character)
        {
            if (!_inRun || character == null) return;
            if (_ledger.GetClass(character) != ClassType.MilesSoul) return;
            string playerId = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(playerId)) return;
            if (_milesPreUsePetrify.TryGetValue(playerId, out var existing) && Time.time - existing.Value < 0.5f) return;
            _milesPreUsePetrify[playerId] = new KeyValuePair<int, float>(HostApi.GetPetrify(character), Time.time);
        }

        /// <summary>
        /// One-shot read: the snapshot is removed whether or not it is still fresh, and it is
        /// returned only within MilesPreUsePetrifyLifetime. Otherwise the result is -1.
        /// </summary>
        private int TakeMilesPreUsePetrify(Character character)
        {
            string playerId = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(playerId)) return -1;
            if (!_milesPreUsePetrify.TryGetValue(playerId, out var snapshot)) return -1;
            _milesPreUsePetrify.Remove(playerId);
            return Time.time - snapshot.Value <= MilesPreUsePetrifyLifetime ? snapshot.Key : -1;
        }

        /// <summary>
        /// Records the giver's feed intent: whether the receiver was downed when feeding began,
        /// which gem, and an expiry of the using time plus 1.5 s. A new feed overwrites the
        /// previous one.
        /// </summary>
        public void OnMilesFeedStarted(Character giver, Character receiver, string gemName, float totalUsingTime)
        {
            if (!_inRun || giver == null || receiver == null) return;
            if (_ledger.GetClass(giver) != ClassType.MilesSoul) return;
            if (!MilesGemItems.Contains(gemName)) return;
            string id = _ledger.IdOf(giver);
            if (string.IsNullOrEmpty(id)) return;
            if (!_milesFeedIntent.TryGetValue(id, out var intent)) { intent = new MilesFeedIntent(); _milesFeedIntent[id] = intent; }
            intent.Downed = IsDowned(receiver);
            intent.Gem = gemName;
            intent.Until = Time.time + Mathf.Max(0f, totalUsingTime) + 1.5f;
        }

        /// <summary>
        /// An explicit usage wins. Otherwise an unexpired intent for the same gem is consumed and
        /// decides between FeedDowned and FeedNormal. An expired intent is discarded, and a live
        /// intent for another gem is kept. Every remaining case counts as SelfUse.
        /// </summary>
        private MilesGemUsage ResolveMilesGemUsage(Character character, string gemName, MilesGemUsage usage)
        {
            if (usage != MilesGemUsage.Unknown) return usage;
            string id = _ledger.IdOf(character);
            if (!string.IsNullOrEmpty(id) && _milesFeedIntent.TryGetValue(id, out var intent))
            {
                if (Time.time <= intent.Until && intent.Gem == gemName)
                {
                    _milesFeedIntent.Remove(id);
                    return intent.Downed ? MilesGemUsage.FeedDowned : MilesGemUsage.FeedNormal;
                }
                if (Time.time > intent.Until) _milesFeedIntent.Remove(id);
            }
            return MilesGemUsage.SelfUse;
        }

        /// <summary>
        /// Rule zero counts as unlocked once anyone in the room has picked up Amulet_Healing, since
        /// the check uses the room-wide set.
        /// </summary>
        private bool MilesRuleZeroUnlocked() => _milesGemPicked.Contains("Amulet_Healing");

        /// <summary>
        /// Runs only while a MilesSoul is in the room. The remote poll runs before the petrify
        /// settlement, so last-increase times recorded this frame already influence the deferral.
        /// </summary>
        private void TickMilesSoul(List<Character> characters)
        {
            if (!_ledger.HasClassInRoom(ClassType.MilesSoul)) return;
            PollMilesCurse(characters);
            PollMilesRemoteGemUse(characters);
            PollMilesRuleZero(characters);
            TickMilesZeroPetrify(characters);
            TickMilesPetrifyReduce(characters);
            TickMilesNearbyStamina(characters);
        }

        /// <summary>
        /// Every interval seconds, each living MilesSoul gains extra stamina equal to the
        /// per-player value times the number of other living characters within the radius. Example:
        /// 0.02 with three players nearby gives 0.06, logged as 6. An interval of zero or less
        /// disables this and resets the timer.
        /// </summary>
        private void TickMilesNearbyStamina(List<Character> characters)
        {
            float interval = ModConfig.MilesSoul.RuleZeroNearbyInterval.Value;
            if (interval <= 0f) { _milesNearbyTimer = 0f; return; }
            // After the interval is lowered, an overgrown timer is clamped, and it fires on this
            // frame.
            if (_milesNearbyTimer > interval) _milesNearbyTimer = interval;
            _milesNearbyTimer += Time.deltaTime;
            if (_milesNearbyTimer < interval) return;
            _milesNearbyTimer = 0f;
            float per = ModConfig.MilesSoul.RuleZeroNearbyStamina.Value;
            // The timer has already reset, so a zero per-player value just skips the whole cycle.
            if (per == 0f) return;
            float radius = Mathf.Max(0f, ModConfig.MilesSoul.RuleZeroNearbyRadius.Value);
            foreach (Character miles in characters)
            {
                if (_ledger.GetClass(miles) != ClassType.MilesSoul || IsDead(miles)) continue;
                int nearby = 0;
                foreach (Character other in HostApi.GetCharactersInRadius(miles.Center, radius))
                {
                    if (other == null || other == miles || IsDead(other)) continue;
                    nearby++;
                }
                if (nearby <= 0) continue;
                HostApi.BoostExtraStamina(miles, per * nearby);
                Plugin.Log.LogInfo($"[RollOfTheScout] 零号守则：{Nick(miles)} 半径 {radius:0.#} 米内有 {nearby} 名玩家，额外体力+{per * nearby * 100f:0.#}");
            }
        }

        /// <summary>
        /// Polls remote MilesSoul characters not handled by their own client. Each poll compares
        /// petrify with the previous reading and seeds the first one. Any rise records its time,
        /// which feeds the settlement deferral. A rise above the threshold while holding a gem is
        /// treated as a use, with the previous reading as the pre-use baseline. Example: threshold
        /// 5, readings 20 then 32, so delta 12 counts as a use with baseline 20.
        /// </summary>
        private void PollMilesRemoteGemUse(List<Character> characters)
        {
            float threshold = ModConfig.MilesSoul.RemoteGemPetrifyThreshold.Value;
            // A threshold of zero or less disables polling and clears both maps, which also ends
            // any deferral in TickMilesPetrifyReduce.
            if (threshold <= 0f) { _milesPetrifySnapshot.Clear(); _milesPetrifyLastIncrease.Clear(); return; }
            // One shared timer gates all characters, and the interval is never below 0.2 s.
            float interval = Mathf.Max(0.2f, ModConfig.MilesSoul.RemoteGemCheckInterval.Value);
            _milesPetrifyTimer += Time.deltaTime;
            if (_milesPetrifyTimer < interval) return;
            _milesPetrifyTimer = 0f;
            foreach (Character character in characters)
            {
                if (_ledger.GetClass(character) != ClassType.MilesSoul) continue;
                PhotonView targetView = character.photonView;
                if (targetView == null || targetView.IsMine || IsMilesHandledLocally(character)) continue;
                if (character.data == null) continue;
                string playerId = _ledger.IdOf(character);
                if (string.IsNullOrEmpty(playerId)) continue;

                float current = Mathf.Clamp(character.data.petrifyAmount, 0f, 100f);
                if (!_milesPetrifySnapshot.TryGetValue(playerId, out float previous)) { _milesPetrifySnapshot[playerId] = current; continue; }
                _milesPetrifySnapshot[playerId] = current;
                float delta = current - previous;
                if (delta > 0f) _milesPetrifyLastIncrease[playerId] = Time.time;
                if (delta <= threshold) continue;

                string gemName = FindHeldGemName(character);
                if (gemName == null) continue;
                Plugin.Log.LogInfo($"[RollOfTheScout] 封印之力：{Nick(character)} 手执 {gemName} 且石化 +{delta:0.#}（>{threshold:0.#}），判定为使用该宝石。");
                OnMilesGemUsed(character, gemName, false, Mathf.RoundToInt(previous), MilesGemUsage.Unknown);
            }
        }

        /// <summary>
        /// Returns the held item's prefab name when it is one of the MilesSoul gems. It returns
        /// null when the item cannot be resolved or is not a gem.
        /// </summary>
        private static string FindHeldGemName(Character character)
        {
            if (character == null || character.data == null) return null;
            Item held = character.data.currentItem;
            if (held == null) return null;
            if (!ItemDatabase.TryGetItem(held.itemID, out Item prefab) || prefab == null) return null;
            string name = prefab.gameObject.name;
            return MilesGemItems.Contains(name) ? name : null;
        }

    }
}
