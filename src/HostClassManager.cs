/*
 * Host-side logic that decides and applies class effects: reclassing through a configured emote or
 * item, forced reassignment to Daihao by eating a meme item, injury for Savage characters who eat
 * forbidden food, item grants that fall back to spawning at the character's feet, and a one-time
 * field-wide cleanse when a soul is freed. Awake publishes the singleton, registers for Photon
 * callbacks and subscribes at most once each to the global item-consumed and soul-freed events.
 * HandleItemConsumed then passes each consumption to the per-class handlers, and does so only on
 * the master client. Class assignments live in _ledger, keyed by the id from IdOf. Per-id
 * dictionaries hold dedup deadlines, reclass counts and setup progress, and ApplyClassChange wipes
 * these so a new class starts fresh. Config strings are re-parsed only when their raw text differs
 * from the cached copy.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace RollOfTheScout
{
    /// <summary>
    /// 全局职业大脑（房主侧）：转职、模因污染、野性未泯、封印解放等职业效果的判定与执行。
    /// </summary>
    public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
    {
        /// <summary>
        /// Set in Awake. OnDestroy clears it only if it still points at this object, so a newer
        /// instance stays published.
        /// </summary>
        public static HostClassManager Instance { get; private set; }

        /// <summary>房间内是否至少有一名角色是 Qu 职业。</summary>
        public bool HasQuInRoom => _ledger.HasClassInRoom(ClassType.Qu);

        // ---- 表情转职 ----
        private const float ReclassDedupWindow = 0.5f;
        /// <summary>
        /// This is the animation name that ResolveEmoteName substitutes for the NoNo aliases.
        /// NormalizeEmoteName reduces it to "nono".
        /// </summary>
        private const string EmoteNoNo = "A_Scout_Emote_Nono";
        private const string EmoteShrug = "A_Scout_Emote_Shrug";
        private const int HalloweenPumpkinHatId = 27;
        private const float HalloweenHatToggleCooldownSeconds = 60f;
        private const float HalloweenHatRecordGraceSeconds = 3f;
        private const float HalloweenHatShrugCooldownSeconds = 30f;
        // 效果发起者被强制播放的表情（与此一致时不触发转职）。
        private int _forcedEmoteViewId;
        private string _forcedEmoteName;

        // 配置解析缓存。
        private string _reclassEmoteWarnedRaw;
        /// <summary>
        /// Last DanceEmoteNames text parsed by RefreshDanceNames. Any ordinal difference from the
        /// current config triggers a re-parse.
        /// </summary>
        private string _danceNamesRaw;
        /// <summary>
        /// First entry of the parsed dance list, or null when the list is empty.
        /// </summary>
        private string _danceFirstName;

        // 「转职-表情」(ReclassEmoteName) 解析缓存：按配置字符串变更才重算。
        // _reclassResolved = 解析后的配置名；_reclassNormalized = 其规范形式；
        // _reclassBlocked = 是否与强制效果表情撞名（撞名则禁用）。
        private string _reclassCfgRaw;
        private string _reclassResolved;
        private string _reclassNormalized;
        private bool _reclassBlocked;

        // ---- 大道至简·模因污染 ----
        private const float MemeDedupWindow = 0.5f;
        /// <summary>
        /// Compared with the MemeItem config in IsMemeTriggerItem. Any difference rebuilds
        /// _memeItems.
        /// </summary>
        private string _memeItemRaw;

        // ---- 野性未泯 ----
        private const float SavageEatDedupWindow = 0.5f;
        /// <summary>
        /// Kept so EnsureConsumeSubscription can find this exact delegate in the event's invocation
        /// list and avoid adding it twice.
        /// </summary>
        private System.Action<Item, Character> _onItemConsumed;

        // =========================================================
        // 特殊效果
        // =========================================================
        private float _nextConsumeSubCheck;

        private const float MoraleRevertRecheckDelay = 0.6f;
        private const float MoraleRevertTimeout = 6f;
        private const float StatusIncrement = 0.025f;
        private const float StatusPresenceEpsilon = 0.0001f;
        private const float InitialCurseRecheckDelay = 2f;
        private const int InitialCurseMaxRetries = 2;
        private const float PetrifyRecheckDelay = 1.5f;
        private const float PetrifyRestoreTimeout = 12f;
        private const float SprintApplyTimeout = 10f;
        private const float SprintEndTimeout = 180f;
        private const float StaminaApplyTimeout = 10f;
        private const float StaminaEndTimeout = 180f;
        private const float DrowsyAppearTimeout = 60f;
        private const float DrowsyEndTimeout = 120f;

        // =========================================================
        // 状态
        // =========================================================
        private bool _inRun;
        private bool _pendingNewLevel;
        private float _pollTimer;
        private float _inspireTimer;
        private float _inspireDrowsyTimer;
        private float _airdropTimer;
        private float _poisonTimer;
        private float _nursingTimer;

        private float _explorerHungerTimer;
        private float _explorerSprintTimer;
        private float _pandoraTimer;
        private float _pandoraCurseTimer;
        private float _savageCleanseTimer;
        private float _savageBananaTimer;
        private float _mDrainTimer;
        private float _mToleranceTimer;
        private float _scoutSoloTimer;
        private float _scoutPeerInjuryTimer;
        private float _scoutPeerHungerTimer;
        private float _scoutAllyInjuryTimer;
        private float _scoutAllyHungerTimer;
        private float _scoutAllyStaminaTimer;
        private float _dancerDanceTimer;
        private bool _dancerFrenzyWarned;
        private bool _daihaoSlipWarned;
        private float _daihaoVoiceTimer;
        private float _daihaoSlipTimer;
        private float _daihaoEggTimer;
        private float _daihaoEggStaminaTimer;
        private float _daihaoAllSameTimer;
        private float _saintTeachTimer;
        private float _saintPerfectionTimer;
        private float _saintFallTimer;
        private float _necSkeletonStaminaTimer;
        private float _necSkeletonCurseTimer;
        private float _necAuraTimer;
        private float _necAuraInvincibleTimer;
        private float _nightHeatTimer;
        private bool _nightHeatLogged;
        private float _mageScrollTimer;
        private float _chefStoveTimer;
        private float _chefHeatTimer;
        private float _cookStoveTimer;
        private float _cookFoodTimer;
        private float _cookStressTimer;
        private float _hamsterExtraTimer;
        private float _firefighterHealTimer;
        private float _downedPollTimer;
        private const float DownedPollInterval = 0.15f;
        private const float NarcissistSunscreenDedupWindow = 1.5f;
        private float _loneWolfSoloTimer;
        private float _loneWolfDrowsyTimer;
        private float _gunnerCannonTimer;
        // ---- 童军团长 ----
        private float _bandInstrumentTimer;
        private float _bandGroupTimer;
        private float _bandTransferTimer;
        private string _bandTransferItemsRaw;

        private float _milesCurseTimer;

        // ---- 术士咒禁伴随 ----
        private const float MilesCurseFastRetrySeconds = 2.5f;
        private const float MilesCurseSlowRetrySeconds = 20f;
        private const int MilesCurseFastRetryCount = 3;
        private const float MilesUseDedupWindow = 0.3f;
        private const float MilesPetrifyQuietWindow = 0.75f;
        private const float MilesPetrifyMaxDefer = 4f;
        private float _milesPetrifyTimer;
        private float _milesNearbyTimer;

        private const float MilesPetrifyReduceDelay = 0.35f;
        private float _milesRuleZeroPollTimer;
        private const float MilesZeroPetrifySendInterval = 0.25f;
        private const float MilesPreUsePetrifyLifetime = 1.5f;
        private float _nextMilesPruneTime;
        private const float MilesLocalClientTimeout = 12f;
        private const float MilesLocalPruneInterval = 5f;
        private bool _milesCfgRuleZeroLast;
        private string _milesCfgString;

        // 封印解放：只发生一次“清空全场负面 + 续加额外体力”。
        private bool _milesSealFreedDone;

        private string _quDecomposerRaw;
        private float _quBlockchainTimer;
        private float _quManyTimer;
        private float _astronautBalloonTimer;
        private float _nasaTimer;
        private const float AstronautEatDedupWindow = 0.5f;
        private string _flyBlacklistRaw;
        private string _fibrosisBlacklistRaw;
        /// <summary>
        /// Static because the static IsSavageForbiddenFood passes it by ref to NameListContains,
        /// together with _savageEatBlacklist, as the cache key for re-parsing.
        /// </summary>
        private static string _savageEatBlacklistRaw;
        private string _cookStressBlacklistRaw;
        private string _spaceFoodBlacklistRaw;
        private string _scoutLuggagePoolRaw;
        private string _cookFoodPoolRaw;
        private float _langwangBerryTimer;
        private float _langwangAddictionTimer;
        private const float LangwangEatDedupWindow = 0.5f;
        private string _langwangBerryRaw;
        private float _programmerBugTimer;
        private float _programmerNightTimer;
        private float _programmerCleanTimer;
        private float _programmerCopyTimer;
        private string _programmerStatusTypesRaw;
        private const float ChaosEatDedupWindow = 0.5f;
        private string _chaosStatusPoolRaw;
        private string _chaosStatusPoolWarnedRaw;
        private string _chaosPickupBlacklistRaw;
        private string _chaosDrinksRaw;
        private float _chaosWaterZoneRefreshAt;
        private const float ChaosChargedThrowThreshold = 0.1f;
        private float _gargoyleMoveTimer;
        private float _gargoyleStatusTimer;
        private float _gargoyleLightTimer;
        private float _gargoyleGuardTimer;
        private float _gargoyleShellTimer;
        private string _gargoyleExemptRaw;
        private string _gargoyleStoneItemName;
        private Item _gargoyleStonePrefab;
        private float _alchemistCarryTimer;
        private string _alchemistToolRaw;
        private string _alchemistStatusPoolRaw;
        private string _alchemistStatusPoolWarnedRaw;
        private string _alchemistExemptRaw;
        private string _alchemistExtraEdibleRaw;
        private float _tricksterNextTransferAt;
        private float _tricksterSugarTimer;
        private string _tricksterCandyNamesRaw;
        private string _tricksterPickupBlacklistRaw;
        private string _tricksterCavityRaw;
        private const float TricksterEatDedupWindow = 0.5f;

        /// <summary>灵魂解放事件回调（OnMilesSoulFreed）。</summary>
        private System.Action<int> _onSoulFreed;
        private float _nextSoulSubCheck;

        private bool _halloweenHatLastDesired;
        private bool _halloweenHatActive;
        private float _halloweenHatNextToggleAt;
        private float _halloweenHatNextCheck;
        private const float NewLevelCooldown = 8f;
        private bool _assignErrorLogged;
        private const float JoinSoulSettleSeconds = 2f;
        private const int MaxGrantAttempts = 5;
        private const float ToastDuration = 8f;
        private const int ToastMaxCount = 5;
        private const float BackflipWarnLeadSeconds = 10f;
        private const string BackflipWarnText = "！即将强制后空翻！\n! Forced backflip incoming !";
        private GUIStyle _toastStyle;
        private float _imguiIntroBottom;
        private int _toastVersion;
        private bool _classListHeld;
        private bool _classListToggled;
        private float _classListPressUntil;
        private const float ClassListPressDuration = 5f;
        private GUIStyle _classListStyle;
        private GUIStyle _classListTitleStyle;
        private GUIStyle _classIntroStyle;
        private GUIStyle _classIntroTitleStyle;
        private string _classIntroCacheTitle;
        private List<string> _classIntroCacheLines;
        private int _classIntroCacheVersion;
        private string _classListKeyRaw;
        private string _classListModeRaw;
        private int _classListModeKind;
        private string _classListTitleCache;
        private string _classListTitleCacheKey;
        private float _nextDisplaySyncTime;
        /// <summary>
        /// ApplyClassChange sets this after every class change.
        /// </summary>
        private bool _displaySyncDirty;
        private int _lastClassTextHash;
        private float _nextClassTextTime;
        private int _lastSnapshotActorHash;
        private List<string> _classListLinesCache;
        private bool _hasRemoteSnapshot;
        private const int TransientFeedsPerFrame = 3;
        private const int TransientFeedQueueCap = 64;
        private static string _mageAntiSpherePrefab;
        private const int MilesScoutmasterMaxAlive = 4;
        private const float ChaosStatusEpsilon = 0.0001f;

        /// <summary>
        /// Re-parses DanceEmoteNames only when its text changes, using an ordinal compare. It
        /// clears and refills _danceNames in place, so anything holding that list sees the new
        /// entries. An empty parse leaves _danceFirstName null.
        /// </summary>
        private void RefreshDanceNames()
        {
            string raw = ModConfig.Dancer.DanceEmoteNames.Value;
            if (string.Equals(raw, _danceNamesRaw, StringComparison.Ordinal))
                return;

            _danceNamesRaw = raw;
            _danceNames.Clear();
            _danceNames.AddRange(WeightedPicker.ParseList(raw));
            _danceFirstName = _danceNames.Count > 0 ? _danceNames[0] : null;
        }

        /// <summary>
        /// Recomputes the resolved, normalized and blocked values only when the ReclassEmoteName
        /// text changes. Example: "No No" resolves to EmoteNoNo and normalizes to "nono". That name
        /// is not forced, so it stays enabled. "Backflip" normalizes to "backflip" and is blocked.
        /// </summary>
        private void RefreshReclassEmoteConfig()
        {
            string raw = ModConfig.General.ReclassEmoteName.Value;
            if (string.Equals(raw, _reclassCfgRaw, StringComparison.Ordinal))
                return;

            _reclassCfgRaw = raw;
            _reclassResolved = ResolveEmoteName(raw);
            _reclassNormalized = NormalizeEmoteName(_reclassResolved);
            // 与强制效果表情撞名 → 禁用（二者同名会误转职）；一次性日志。
            _reclassBlocked = !string.IsNullOrEmpty(_reclassResolved) && IsForcedEmoteName(_reclassResolved);
            if (_reclassBlocked)
            {
                // Comparing with _reclassEmoteWarnedRaw limits the warning to one per distinct
                // conflicting value.
                if (!string.Equals(_reclassEmoteWarnedRaw, raw))
                {
                    _reclassEmoteWarnedRaw = raw;
                    Plugin.Log.LogWarning("[RollOfTheScout] 表情转职：配置的「转职-表情」= " + raw + " 与职业效果强制播放的表情冲突，"
                        + "为免误触发转职，本次配置**不会**生效（职业效果优先）。请改填「不行不行」等非强制表情。");
                }
            }
            else
            {
                _reclassEmoteWarnedRaw = null;           // 已恢复不冲突 → 再有冲突可重新 warn
            }
        }

        /// <summary>
        /// First tries an exact case-insensitive match against the resolved name, then compares
        /// normalized forms. This way "A_Scout_Emote_Nono" and "nono" both match a config of
        /// "NoNo". The names "nono", "nope" and "no" also count as the same emote whenever both
        /// sides are among them.
        /// </summary>
        private bool IsReclassEmote(string emoteName)
        {
            RefreshReclassEmoteConfig();
            if (string.IsNullOrEmpty(_reclassResolved))
                return false;

            // 与强制效果表情撞名 → 禁用，见 RefreshReclassEmoteConfig。
            if (_reclassBlocked)
                return false;

            if (string.Equals(emoteName, _reclassResolved, StringComparison.OrdinalIgnoreCase))
                return true;

            string normalized = NormalizeEmoteName(emoteName);
            return string.Equals(normalized, _reclassNormalized, StringComparison.Ordinal)
                   || (IsNoNoEmote(normalized) && IsNoNoEmote(_reclassNormalized));
        }

        /// <summary>
        /// Keeps only letters and digits, lower-cased, then drops a leading "ascoutemote". Example:
        /// "A_Scout_Emote_Shrug" becomes "ascoutemoteshrug" and then "shrug", and "Dance 2" becomes
        /// "dance2". A string equal to the bare prefix is kept whole, because the length check
        /// needs something after the prefix. Null or empty input gives an empty string.
        /// </summary>
        private static string NormalizeEmoteName(string emoteName)
        {
            if (string.IsNullOrEmpty(emoteName))
                return string.Empty;

            var builder = new System.Text.StringBuilder(emoteName.Length);
            for (int i = 0; i < emoteName.Length; i++)
            {
                char ch = emoteName[i];
                if (char.IsLetterOrDigit(ch))
                    builder.Append(char.ToLowerInvariant(ch));
            }

            string normalized = builder.ToString();
            if (normalized.StartsWith("ascoutemote", StringComparison.Ordinal) && normalized.Length > "ascoutemote".Length)
                normalized = normalized.Substring("ascoutemote".Length);

            return normalized;
        }

        private static bool IsNoNoEmote(string normalized)
        {
            // The comparison is exact and case-sensitive, so callers must pass strings that are
            // already normalized.
            return normalized == "nono" || normalized == "nope" || normalized == "no";
        }

        /// <summary>
        /// A blank or whitespace-only config gives null, which IsReclassEmote treats as disabled.
        /// The Chinese name and "NoNo" or "No No" in any case map to the EmoteNoNo animation name.
        /// Any other value is returned trimmed, so surrounding spaces never matter.
        /// </summary>
        private static string ResolveEmoteName(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return null;

            string trimmed = raw.Trim();
            if (trimmed == "不行不行"
                || trimmed.Equals("NoNo", StringComparison.OrdinalIgnoreCase)
                || trimmed.Equals("No No", StringComparison.OrdinalIgnoreCase))
                return EmoteNoNo;

            return trimmed;
        }

        /// <summary>
        /// An empty normalized name never counts as forced.
        /// </summary>
        private bool IsForcedEmoteName(string emoteName)
        {
            string normalized = NormalizeEmoteName(emoteName);
            if (string.IsNullOrEmpty(normalized))
                return false;

            // 后空翻 / 装死 / 跳舞 的表情名视作强制效果表情，不能再作「转职-表情」。
            if (normalized == "backflip" || normalized == "playdead" || normalized == "dance" || normalized == "dance1" || normalized == "dance2")
                return true;

            // 起舞随机池的第一个名字同样是强制效果表情。
            string firstName = NormalizeEmoteName(FirstDanceEmoteName());
            // When FirstDanceEmoteName returns null or empty, the normalized form is empty and no
            // extra name is treated as forced.
            return !string.IsNullOrEmpty(firstName) && string.Equals(normalized, firstName, StringComparison.Ordinal);
        }

        /// <summary>角色播放「转职-表情」时尝试转职（被强制播放的表情不算）。</summary>
        private void OnReclassEmotePlayed(Character character, string emoteName)
        {
            // The gates require an active run, a character, a non-empty emote name, and both the
            // global switch and the emote-reclass switch turned on.
            if (!_inRun) return;
            if (character == null || string.IsNullOrEmpty(emoteName)) return;
            if (!ModConfig.General.Enabled.Value) return;
            if (!ModConfig.General.ReclassEmoteEnabled.Value) return;

            // 效果发起者本人被强制播放的表情不触发改职。
            if (_forcedEmoteViewId != 0
                && character.photonView != null
                && character.photonView.ViewID == _forcedEmoteViewId
                && string.Equals(NormalizeEmoteName(emoteName), NormalizeEmoteName(_forcedEmoteName), StringComparison.Ordinal))
                return;

            // Dead characters cannot reclass by emote. IsReclassEmote runs after this check, so
            // the config may be re-parsed at this point.
            if (IsDead(character)) return;
            if (!IsReclassEmote(emoteName)) return;

            // The raw config text, not the resolved animation name, goes into the reason string
            // passed to TryReclass.
            string emote = ModConfig.General.ReclassEmoteName.Value;
            TryReclass(character, "通过「" + emote + "」表情转职");
        }

        /// <summary>
        /// Returns the same cached list on every call and rebuilds it in place only when the
        /// FoodPool text changes. Every caller shares that instance and sees later rebuilds.
        /// </summary>
        private System.Collections.Generic.List<string> CookFoodPool()
        {
            string raw = ModConfig.Cook.FoodPool.Value;
            if (raw != _cookFoodPoolRaw)
            {
                _cookFoodPoolRaw = raw;
                _cookFoodPool.Clear();
                _cookFoodPool.AddRange(WeightedPicker.ParseList(raw));
            }
            return _cookFoodPool;
        }

        /// <summary>
        /// Null or empty names are rejected before the MilesGemItems lookup.
        /// </summary>
        public static bool IsMilesGemName(string prefabName)
        {
            return !string.IsNullOrEmpty(prefabName) && MilesGemItems.Contains(prefabName);
        }

        /// <summary>
        /// Publishes Instance, then registers with PhotonNetwork for event callbacks. It subscribes
        /// to the item-consumed and soul-freed events at most once each, and installs
        /// AdjustProgrammerOverflow as HostApi.ExtraStaminaAdjust.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            PhotonNetwork.AddCallbackTarget(this);
            EnsureConsumeSubscription();
            EnsureSoulFreedSubscription();
            HostApi.ExtraStaminaAdjust = AdjustProgrammerOverflow;
        }

        /// <summary>
        /// Unregisters from Photon callbacks and clears Instance only if it still refers to this
        /// object.
        /// </summary>
        private void OnDestroy()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
            if (Instance == this)
                Instance = null;
        }

        public ClassType GetClassOf(Character character)
        {
            return _ledger.GetClass(character);
        }

        /// <summary>
        /// Entry point for item-based reclassing. All gating, dedup and limit checks happen in
        /// TryReclass.
        /// </summary>
        public void OnReclassItemConsumed(Character character)
        {
            TryReclass(character, "食用转职物品");
        }

        /// <summary>
        /// The dedup deadline is written before the count and class checks. Any attempt that gets
        /// that far, even one refused later, blocks another for ReclassDedupWindow: a call at
        /// Time.time 10.0 sets the guard to 10.5, and a call at 10.3 returns silently. A missing
        /// _reclassUsed entry reads as 0. With ReclassCount 2, a third reclass is refused, and a
        /// limit of 0 refuses every reclass.
        /// </summary>
        private void TryReclass(Character character, string source)
        {
            if (!_inRun) return;
            if (character == null) return;
            if (!ModConfig.General.ReclassEnabled.Value) return;

            string id = _ledger.IdOf(character);
            // Characters the ledger cannot identify are ignored, because all per-character
            // bookkeeping is keyed by this id.
            if (string.IsNullOrEmpty(id)) return;

            if (_reclassGuardUntil.TryGetValue(id, out float guardUntil) && Time.time < guardUntil)
                return;
            _reclassGuardUntil[id] = Time.time + ReclassDedupWindow;

            int limit = ModConfig.General.ReclassCount.Value;
            _reclassUsed.TryGetValue(id, out int used);
            if (used >= limit)
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 转职：{Nick(character)} 本局转职次数已用尽（{used}/{limit}），本次不生效。");
                return;
            }

            ClassType oldType = _ledger.GetClass(character);
            if (oldType == ClassType.None)
            {
                Plugin.Log.LogInfo("[RollOfTheScout] 转职：" + Nick(character) + " 当前无职业，无法转职。");
                return;
            }

            // TryReassign chooses the new class. Its reassignedFrom output is not used here.
            if (!_ledger.TryReassign(character, out ClassType reassignedFrom, out ClassType newType))
            {
                Plugin.Log.LogInfo("[RollOfTheScout] 转职：" + Nick(character) + " 附近没有可转的其他职业（其余职业名额已占满），本次不生效。");
                return;
            }

            // The count goes up only after TryReassign succeeds, so refused attempts do not use up
            // the limit.
            _reclassUsed[id] = used + 1;
            ApplyClassChange(character, id, oldType, newType);
            Plugin.Log.LogInfo("[RollOfTheScout] 转职：" + Nick(character) + " " + source + "，职业 " + ClassLedger.Describe(oldType) + " → "
                + $"{ClassLedger.Describe(newType)}（本局已转职 {_reclassUsed[id]}/{limit} 次）。");
            ShowToast(Nick(character) + " reclassed: " + ClassLedger.DescribeEnglish(oldType) + " → " + ClassLedger.DescribeEnglish(newType)
                + "\n" + Nick(character) + " 转职：" + ClassLedger.Describe(oldType) + " → " + ClassLedger.Describe(newType));
        }

        /// <summary>
        /// Resets a character for a new class. It marks the class display for resync and drops the
        /// old class's initial-curse and petrify-restore entries. It clears negative statuses and
        /// removes every per-id setup, grant and class-state record, so the new class's setup runs
        /// again. _wasDead is re-seeded with the current true-death state rather than removed.
        /// </summary>
        private void ApplyClassChange(Character character, string id, ClassType oldType, ClassType newType)
        {
            _displaySyncDirty = true;
            _initialCurse.Remove(id);
            _petrifyRestores.Remove(id);
            HostApi.ClearAllNegativeStatuses(character);
            Plugin.Log.LogInfo("[RollOfTheScout] 改职：" + Nick(character) + " 已清除全部负面状态（并取消旧职业的写回校正），准备施加新职业初始状态。");

            // Leaving Challenger takes back every RescueHook_Infinite in the inventory slots. The
            // log line appears only when at least one was removed.
            if (oldType == ClassType.Challenger)
            {
                int removed = HostApi.RemoveItemsFromInventorySlots(character, "RescueHook_Infinite");
                if (removed > 0)
                    Plugin.Log.LogInfo($"[RollOfTheScout] 改职：{Nick(character)} 离开挑战者，已清除 {removed} 个黄金抓钩（RescueHook_Infinite）。");
            }

            _initialApplied.Remove(id);
            _initialAttempts.Remove(id);
            _initialGrantGiven.Remove(id);
            _initialGrantPlan.Remove(id);
            _levelGranted.Remove(id);
            _levelGrantAttempts.Remove(id);
            _levelGrantGiven.Remove(id);
            _initialStatusDone.Remove(id);
            _chaosStates.Remove(id);
            _gargoyleStates.Remove(id);
            _alchemistStates.Remove(id);
            _joinSouls.Remove(id);
            _joinSoulAliveSince.Remove(id);
            _wasDead[id] = IsTrueDead(character);
        }

        /// <summary>
        /// Acts only on the master client. The reclass item matches when the database prefab for
        /// the consumed item's ID has exactly the configured GameObject name. Each class handler
        /// then receives the item in the listed order. If one throws, only the message is logged
        /// and the handlers after it are skipped for that item.
        /// </summary>
        private void HandleItemConsumed(Item item, Character character)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) return;
                if (item == null || character == null) return;

                if (ModConfig.General.ReclassEnabled.Value)
                {
                    string reclassItem = ModConfig.General.ReclassItem.Value;
                    if (!string.IsNullOrEmpty(reclassItem)
                        && ItemDatabase.TryGetItem(item.itemID, out Item prefab)
                        && prefab != null
                        && prefab.gameObject.name == reclassItem)
                        OnReclassItemConsumed(character);
                }

                OnSavageItemConsumed(item, character);
                OnDaihaoMemeConsumed(item, character);
                OnMageScrollConsumed(character, item);
                OnCookItemConsumed(item, character);
                OnNarcissistSunscreenConsumed(item, character);
                OnMilesGemConsumed(item, character);
                OnQuItemConsumed(item, character);
                OnAstronautItemConsumed(item, character);
                OnLangwangItemConsumed(item, character);
                OnChaosEndermanItemConsumed(item, character);
                OnTricksterItemConsumed(item, character);
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 处理全局食用事件时异常：" + e.Message);
            }
        }

        /// <summary>
        /// Only Savage characters are hurt, and only when EatDamage is positive and the food counts
        /// as forbidden. The 0.5 s guard applies only when the character has an id; without one,
        /// every call deals damage. The log shows the amount times 100, so an EatDamage of 0.05
        /// prints as 5.
        /// </summary>
        public void OnSavageItemConsumed(Item item, Character character)
        {
            if (!_inRun) return;
            if (item == null || character == null) return;
            if (_ledger.GetClass(character) != ClassType.Savage) return;

            float damage = ModConfig.Savage.EatDamage.Value;
            if (damage <= 0f) return;
            if (!IsSavageForbiddenFood(item)) return;

            string id = _ledger.IdOf(character);
            if (!string.IsNullOrEmpty(id))
            {
                if (_savageEatGuardUntil.TryGetValue(id, out float guardUntil) && Time.time < guardUntil)
                    return;
                _savageEatGuardUntil[id] = Time.time + SavageEatDedupWindow;
            }

            HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Injury, damage);
            Plugin.Log.LogInfo($"[RollOfTheScout] 野性未泯：{Nick(character)} 食用了非自然食物（{item.gameObject.name}），损伤+{damage * 100f:0.#}");
        }

        /// <summary>
        /// Static, so it relies on the static blacklist cache. Any exception while reading tags or
        /// item data is logged, and the item is then treated as not forbidden.
        /// </summary>
        private static bool IsSavageForbiddenFood(Item item)
        {
            if (item == null) return false;
            if (NameListContains(ModConfig.Savage.EatBlacklist.Value, ref _savageEatBlacklistRaw, _savageEatBlacklist, PrefabNameOf(item)))
                return false;

            try
            {
                // PackagedFood always counts as forbidden. The blacklist above is checked first, so
                // a listed prefab is never forbidden whatever its tags.
                if (item.itemTags.HasFlag(Item.ItemTags.PackagedFood))
                    return true;
                // With CookedNaturalFoodTriggers off, only items carrying GourmandRequirement go on
                // to the cooked check. With it on, every item does.
                if (!ModConfig.Savage.CookedNaturalFoodTriggers.Value && !item.itemTags.HasFlag(Item.ItemTags.GourmandRequirement))
                    return false;

                // The item is forbidden once its CookedAmount data is at least 1. A missing
                // entry or a value of 0 is not forbidden.
                IntItemData cooked = item.GetData<IntItemData>(DataEntryKey.CookedAmount);
                if (cooked != null && cooked.Value >= 1)
                    return true;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 野性未泯·读取物品标签时异常：" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// For each of the count items, it first tries the inventory and falls back to spawning at
        /// the character's feet. Example: count 3 with full slots and one failed spawn gives
        /// granted 2 and a success log. The warning appears only when every attempt fails, and a
        /// count of 0 or less does nothing.
        /// </summary>
        private void GrantSavageBananas(Character savage, string itemName, int count)
        {
            if (savage == null || string.IsNullOrEmpty(itemName) || count <= 0) return;

            int granted = 0;
            for (int i = 0; i < count; i++)
            {
                if (HostApi.GiveItemToInventorySlots(savage, itemName, out ItemSlot _))
                {
                    granted++;
                }
                else if (HostApi.SpawnItemAtFeet(savage, itemName) != null)
                {
                    granted++;
                    Plugin.Log.LogInfo("[RollOfTheScout] 不拿拿：" + Nick(savage) + " 物品栏已满，" + itemName + " 改在脚下生成。");
                }
            }

            if (granted > 0)
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 不拿拿：{Nick(savage)} 获得 {granted} 个{itemName}。");
                return;
            }
            Plugin.Log.LogWarning("[RollOfTheScout] 不拿拿：" + Nick(savage) + " 的" + itemName + "发放失败（物品栏已满且脚下生成失败）。");
        }

        /// <summary>
        /// Uses the same inventory-then-feet fallback as GrantSavageBananas for a single item,
        /// logging whichever path was taken or a warning if both fail.
        /// </summary>
        private void GrantDaihaoEgg(Character daihao, string itemName)
        {
            if (daihao == null || string.IsNullOrEmpty(itemName)) return;

            if (HostApi.GiveItemToInventorySlots(daihao, itemName, out ItemSlot _))
            {
                Plugin.Log.LogInfo("[RollOfTheScout] 生产：" + Nick(daihao) + " 获得 1 个" + itemName + "。");
                return;
            }
            if (HostApi.SpawnItemAtFeet(daihao, itemName) != null)
            {
                Plugin.Log.LogInfo("[RollOfTheScout] 生产：" + Nick(daihao) + " 物品栏已满，" + itemName + " 改在脚下生成。");
                return;
            }
            Plugin.Log.LogWarning("[RollOfTheScout] 生产：" + Nick(daihao) + " 的" + itemName + "发放失败（物品栏已满且脚下生成失败）。");
        }

        /// <summary>
        /// Resolves the prefab name to an item ID and compares slot prefabs by ID, so the name only
        /// has to exist in ItemDatabase. An unknown name, a missing player or null slots all return
        /// false.
        /// </summary>
        private static bool HasItemInInventory(Character character, string prefabName)
        {
            if (character == null || character.player == null) return false;
            if (string.IsNullOrEmpty(prefabName)) return false;
            if (!ItemDatabase.TryGetItem(prefabName, out Item target) || target == null) return false;

            ItemSlot[] slots = character.player.itemSlots;
            if (slots == null) return false;

            for (int i = 0; i < slots.Length; i++)
            {
                ItemSlot slot = slots[i];
                if (slot == null || slot.IsEmpty()) continue;
                Item prefab = slot.prefab;
                if (prefab != null && prefab.itemID == target.itemID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a non-Daihao eater to Daihao when at least one Daihao is already in the room
        /// and the item is a configured meme item. Unlike TryReclass, it neither checks nor spends
        /// the reclass count. The 0.5 s guard is armed only after the item check passes.
        /// </summary>
        public void OnDaihaoMemeConsumed(Item item, Character character)
        {
            if (!_inRun) return;
            if (item == null || character == null) return;
            if (!ModConfig.Daihao.Enabled.Value) return;
            if (!ModConfig.Daihao.MemeEnabled.Value) return;
            if (_ledger.GetClass(character) == ClassType.Daihao) return;
            if (!_ledger.HasClassInRoom(ClassType.Daihao)) return;

            string id = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(id)) return;
            if (!IsMemeTriggerItem(item)) return;

            if (_memeGuardUntil.TryGetValue(id, out float guardUntil) && Time.time < guardUntil)
                return;
            _memeGuardUntil[id] = Time.time + MemeDedupWindow;

            ClassType oldType = _ledger.GetClass(character);
            // If ForceAssign refuses, no class changes, but the guard set above stays armed for
            // its window.
            if (!_ledger.ForceAssign(character, ClassType.Daihao)) return;

            ApplyClassChange(character, id, oldType, ClassType.Daihao);
            Plugin.Log.LogInfo("[RollOfTheScout] 模因污染：" + Nick(character) + " 食用了「" + item.gameObject.name + "」，职业 " + ClassLedger.Describe(oldType) + " → 待皓。");
            ShowToast(Nick(character) + " meme infection: " + ClassLedger.DescribeEnglish(oldType) + " → Daihao\n"
                + Nick(character) + " 模因污染：" + ClassLedger.Describe(oldType) + " → 待皓");
        }

        /// <summary>
        /// The name set is rebuilt only when the MemeItem text changes. Matching uses the database
        /// prefab's GameObject name, so an empty set or an unknown item ID gives false.
        /// </summary>
        private bool IsMemeTriggerItem(Item item)
        {
            if (item == null) return false;

            string raw = ModConfig.Daihao.MemeItem.Value;
            if (raw != _memeItemRaw)
            {
                _memeItemRaw = raw;
                _memeItems.Clear();
                foreach (string name in WeightedPicker.ParseList(raw))
                    _memeItems.Add(name);
            }
            if (_memeItems.Count == 0) return false;

            if (!ItemDatabase.TryGetItem(item.itemID, out Item prefab) || prefab == null) return false;
            return _memeItems.Contains(prefab.gameObject.name);
        }

        /// <summary>仅订阅一次 GlobalEvents.OnItemConsumed（逐个比对去重）。</summary>
        private void EnsureConsumeSubscription()
        {
            try
            {
                // The ??= operator keeps a single delegate instance. Delegate equality compares
                // target and method, so this object's handler is found in the invocation list and
                // is not added twice.
                _onItemConsumed ??= HandleItemConsumed;
                // A null event has no subscribers, so the scan is skipped and the handler is added
                // directly.
                var d = GlobalEvents.OnItemConsumed;
                if (d != null)
                    foreach (var existing in d.GetInvocationList())
                        if (existing.Equals(_onItemConsumed)) return;      // 已订阅过
                GlobalEvents.OnItemConsumed += _onItemConsumed;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 转职·订阅全局食用事件时异常：" + e.Message);
            }
        }

        /// <summary>仅订阅一次 GlobalEvents.OnSoulFreed（重复订阅会每次灵魂解放收两次回调；故逐个比对去重）。</summary>
        private void EnsureSoulFreedSubscription()
        {
            try
            {
                // Follows the same once-only subscribe pattern as EnsureConsumeSubscription,
                // applied to OnMilesSoulFreed.
                _onSoulFreed ??= OnMilesSoulFreed;
                var d = GlobalEvents.OnSoulFreed;
                if (d != null)
                    foreach (var existing in d.GetInvocationList())
                        if (existing.Equals(_onSoulFreed)) return;      // 已订阅过
                GlobalEvents.OnSoulFreed += _onSoulFreed;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("[RollOfTheScout] 封印解放·订阅灵魂解放事件时异常：" + e.Message);
            }
        }

        /// <summary>灵魂解放回调：清除全场负面状态 + 按配置续加额外体力；只发一次。</summary>
        private void OnMilesSoulFreed(int phase)
        {
            // The gates require an active run, the master client, the feature switch, no earlier
            // release, and a MilesSoul character in the room.
            if (!_inRun) return;
            if (!PhotonNetwork.IsMasterClient) return;
            if (!ModConfig.MilesSoul.SealReleaseEnabled.Value) return;
            if (_milesSealFreedDone) return;
            if (!_ledger.HasClassInRoom(ClassType.MilesSoul)) return;
            // 只要有任意阶段的灵魂解放即触发封印解除
            _milesSealFreedDone = true;

            // 清除在场所有玩家（含自己）的全部负面状态 + 续加额外体力。
            float extra = ModConfig.MilesSoul.SealReleaseExtraStamina.Value;
            // The done flag is already set before this loop, so a failure partway through cannot
            // let a later soul-freed event repeat the release. An extra of 0 skips the stamina
            // boost but still cleanses every active character.
            foreach (var c in HostApi.GetActiveCharacters())
            {
                if (c == null) continue;
                HostApi.ClearAllNegativeStatuses(c);
                if (extra != 0f) HostApi.BoostExtraStamina(c, extra);
            }
            // 封印解除后：每位童军领队的诅咒记录清零。
            foreach (var c in HostApi.GetActiveCharacters())
            {
                // RecordMilesCurse with 0 resets the curse record of each MilesSoul character.
                // This second pass starts only after every active character has been cleansed.
                if (_ledger.GetClass(c) == ClassType.MilesSoul) RecordMilesCurse(c, 0f);
            }

            // The extra amount is printed times 100, so a value of 0.25 shows as +25.
            Plugin.Log.LogInfo($"[RollOfTheScout] 封印解放：童军领队的灵魂已解放，清除在场所有玩家的全部负面状态并 +{extra * 100f:0.#} 额外体力。");
            ShowToast("Scoutmaster's souls freed — the whole field is purified!\n封印解放：童军领队的灵魂已解放，全场净化！");
        }

    }
}
