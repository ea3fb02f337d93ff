/*
 * Runs the host side of a run. Each frame, Update works only on the master client, in a gameplay
 * scene, with the mod enabled. It begins a run on the first frame that has characters, assigns
 * classes, and waits for mid-run joiners to settle. It then hands out start-of-run items and
 * statuses, runs the per-level grants and runs the per-class ticks. Leaving the room or entering
 * the airport scene calls EndRun, which clears the class ledger and all per-run state; BeginRun
 * resets the same timers and maps when the next run starts. Per-player state is keyed by the soul
 * id from the ledger, and the public NotifyNewLevel only raises _pendingNewLevel for Update to
 * consume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zorro.Core;

namespace RollOfTheScout;

public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
{
    /// <summary>
    /// Applies the Leader rules when the ancient statue is used. Every Leader gets curse from the
    /// dead count minus a reduction for each living player, plus petrify for each death. If
    /// everyone is alive, each Leader also gets extra mystical items. Does nothing outside a run or
    /// when no Leader is in the room.
    /// </summary>
    public void OnAncientStatueUsed(RespawnChest chest, List<Transform> spawnSpots)
    {
        if (!_inRun)
        {
            return;
        }

        if (!_ledger.HasClassInRoom(ClassType.Leader))
        {
            return;
        }

        // The dead count covers every active character, Leaders included, and is shared by all
        // Leaders in the loop below.
        var characters = HostApi.GetActiveCharacters();
        int deadCount = 0;
        foreach (var c in characters)
        {
            if (IsDead(c))
            {
                deadCount++;
            }
        }

        float cursePerDeath = ModConfig.Leader.CursePerDeath.Value;
        float petrifyPerDeath = ModConfig.Leader.PetrifyPerDeath.Value;
        float curseReducePerAlive = ModConfig.Leader.CurseReducePerAlive.Value;
        bool includeLeader = ModConfig.Leader.CurseReduceIncludeLeader.Value;

        // 圣洁：按死亡人数加诅咒 / 石化，按存活人数减诅咒。
        foreach (var leader in characters)
        {
            if (_ledger.GetClass(leader) != ClassType.Leader)
            {
                continue;
            }

            // Living players are counted again for each Leader, so that with includeLeader off
            // only that Leader is left out; other Leaders still count toward the reduction.
            int aliveCount = 0;
            foreach (var other in characters)
            {
                if (IsDead(other))
                {
                    continue;
                }

                // With includeLeader on, a living Leader counts itself and so adds one more
                // reduction to its own curse.
                if (includeLeader || other != leader)
                {
                    aliveCount++;
                }
            }

            // Example: 2 dead, 3 alive, 1 curse per death and 0.5 reduction per living player
            // gives 2 - 1.5 = +0.5 curse. With nobody dead and 3 alive the result is -1.5, and
            // that negative amount is passed to ApplyStatus as is.
            float curse = deadCount * cursePerDeath - aliveCount * curseReducePerAlive;
            float petrify = deadCount * petrifyPerDeath;
            // A curse that comes out at about zero makes no call at all, so no status is sent when
            // deaths and the living reduction cancel out.
            if (!Mathf.Approximately(curse, 0f))
            {
                HostApi.ApplyStatus(leader, CharacterAfflictions.STATUSTYPE.Curse, curse);
            }

            // Petrify is the dead count times a setting, so it is applied only when someone is
            // dead and the setting is positive.
            if (petrify > 0f)
            {
                HostApi.ApplyStatus(leader, CharacterAfflictions.STATUSTYPE.Petrify, petrify);
            }

            // The curse format always prints a sign, for example +0.5 and -1.5, and +0 for zero.
            Plugin.Log.LogInfo($"[RollOfTheScout] 圣洁：死亡 {deadCount} 人 / 存活 {aliveCount} 人（{(includeLeader ? "含" : "不含")}领袖） → " +
                               $"{Nick(leader)} 诅咒{curse:+0.###;-0.###;+0}、石化+{petrify:0.###}");
        }

        // 神启：全员存活时额外发放神秘物品，物品栏满了就固定在篝火附近。
        int extra = ModConfig.Leader.DivineExtraMystical.Value;
        // A setting of zero or less turns the bonus off. EveryoneAlive is checked once for the
        // whole group, not per Leader.
        if (extra <= 0 || !HostApi.EveryoneAlive())
        {
            return;
        }

        // Where fallback items appear: the first spawn spot, else the chest position, else the
        // world origin when both are missing.
        Vector3 spawnPos;
        if (spawnSpots != null && spawnSpots.Count > 0 && spawnSpots[0] != null)
        {
            spawnPos = spawnSpots[0].position;
        }
        else if (chest != null)
        {
            spawnPos = chest.transform.position;
        }
        else
        {
            spawnPos = Vector3.zero;
        }

        int toInventory = 0;
        int toCampfire = 0;
        // Every Leader gets the full extra count, so a setting of 2 with two Leaders means four
        // item attempts.
        foreach (var c in HostApi.GetActiveCharacters())
        {
            if (_ledger.GetClass(c) != ClassType.Leader)
            {
                continue;
            }

            for (int i = 0; i < extra; i++)
            {
                // The inventory is tried first, and a random prefab is spawned at spawnPos only
                // when that fails, so one Leader can get some items in the inventory and some by
                // the fire.
                if (HostApi.GiveRandomMysticalItemToInventory(c, out var itemName))
                {
                    toInventory++;
                    Plugin.Log.LogInfo($"[RollOfTheScout] 神启：{Nick(c)} 的物品栏获得 {itemName}");
                    continue;
                }

                var prefab = HostApi.PickRandomMysticalPrefab();
                // A failed pick or spawn is only logged. That item is not tried again and adds to
                // neither total in the summary line.
                if (prefab == null || HostApi.SpawnItemFixedNearCampfire(prefab.name, spawnPos) == null)
                {
                    Plugin.Log.LogWarning("[RollOfTheScout] 神启：无法发放额外神秘物品（物品栏已满且篝火生成失败）。");
                }
                else
                {
                    toCampfire++;
                    Plugin.Log.LogInfo($"[RollOfTheScout] 神启：{Nick(c)} 物品栏已满，{prefab.name} 已固定在篝火附近。");
                }
            }
        }

        Plugin.Log.LogInfo($"[RollOfTheScout] 神启：全员存活，额外神秘物品 塞入物品栏 {toInventory} 件 / 篝火固定 {toCampfire} 件。");
    }

    /// <summary>
    /// Marks a level change for Update to handle on a later master-client frame. Does nothing
    /// outside a run, and drops calls that arrive within NewLevelCooldown of the last accepted one.
    /// </summary>
    public void NotifyNewLevel()
    {
        if (!_inRun)
        {
            return;
        }

        // 8 秒内连续进入场景只算一关。
        if (Time.time - _lastNewLevelTime < NewLevelCooldown)
        {
            return;
        }

        // The time is stored only when a call is accepted, so a burst of calls is measured from
        // its first accepted call.
        _lastNewLevelTime = Time.time;
        _pendingNewLevel = true;
    }

    /// <summary>
    /// Runs every frame. The UI, overlay and config ticks above the room check run on every client.
    /// Run tracking and all class effects below run only on the master client, in a gameplay scene,
    /// with the mod enabled.
    /// </summary>
    private void Update()
    {
        PeakOverheadCompat.ThirdPartyOverheadNameCompat.Tick(Plugin.HarmonyInstance);
        ConfigFileOrder.Tick();
        UpdateClassListInput();
        ExpireToasts();
        PushNativeOverlay();

        // 没在房间里 → 肯定没在跑一局。
        if (!PhotonNetwork.InRoom)
        {
            // EndRun is called on every frame spent outside a room. Its display-cache reset
            // repeats each time, but the run reset happens only once because EndRun checks _inRun.
            ResetHalloweenHatState();
            EndRun();
            return;
        }

        // Returning to the airport ends any run while the hats keep ticking, so classes are
        // cleared between runs.
        if (IsInAirportScene())
        {
            TickHalloweenHats();
            EndRun();
            return;
        }

        TickHalloweenHats();

        // Turning the mod off only stops work here. It does not call EndRun, so a run in progress
        // keeps its state and _inRun flag.
        if (!ModConfig.General.Enabled.Value)
        {
            return;
        }

        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        // The event subscriptions are checked at most once every 2 seconds instead of every frame.
        if (Time.time >= _nextConsumeSubCheck)
        {
            _nextConsumeSubCheck = Time.time + 2f;
            EnsureConsumeSubscription();
        }

        if (Time.time >= _nextSoulSubCheck)
        {
            _nextSoulSubCheck = Time.time + 2f;
            EnsureSoulFreedSubscription();
        }

        // 只在游玩场景里生效。
        if (!GameHandler.IsInGameplayScene)
        {
            return;
        }

        // 本帧的瞬时特效排空。
        DrainTransientFeeds();

        // The shared list is refilled in place, so characters is the same list object on every
        // frame.
        HostApi.FillActiveCharacters(_activeCharacters);
        var characters = _activeCharacters;
        // A run never begins with no characters; BeginRun waits for the first frame with at least
        // one active character.
        if (characters.Count == 0)
        {
            return;
        }

        if (!_inRun)
        {
            // BeginRun sets _pendingNewLevel, so the new-level block below also runs in this same
            // frame.
            BeginRun(characters);
        }

        // Assignment runs before settling and before startOutputs is built. A player assigned
        // while dead is therefore already in _joinSouls and left out of this frame's start
        // effects.
        EnsureAssignments(characters);
        UpdateJoinSoulSettle(characters);

        // 职业显示快照：节流 + 脏标记。
        if (_displaySyncDirty || Time.time >= _nextDisplaySyncTime)
        {
            // A new assignment sets the dirty flag, so the snapshot is published in the same
            // frame; otherwise it is republished every 5 seconds.
            _displaySyncDirty = false;
            _nextDisplaySyncTime = Time.time + 5f;
            PublishClassSnapshot();
        }

        if (Time.time >= _nextMilesPruneTime)
        {
            _nextMilesPruneTime = Time.time + MilesLocalPruneInterval;
            PruneMilesLocalClients();
        }

        // 中途加入的玩家：结算完成前不发开局效果。
        var startOutputs = characters;
        // With no pending joiners, startOutputs is the very same list as characters; a filtered
        // copy is made only while someone is waiting. Players without a soul id stay in the list.
        if (_joinSouls.Count > 0)
        {
            startOutputs = new List<Character>(characters.Count);
            foreach (var c in characters)
            {
                var soul = _ledger.IdOf(c);
                if (string.IsNullOrEmpty(soul) || !_joinSouls.Contains(soul))
                {
                    startOutputs.Add(c);
                }
            }
        }

        // These start-of-run effects take startOutputs, so a mid-run joiner receives them on the
        // first frame after settling.
        EnsureInitialStatuses(startOutputs);
        EnsureCharacterEffects(startOutputs);
        EnsureAssassinItems(startOutputs);
        EnsureChallengerItems(startOutputs);
        EnsureMasterChefStove(startOutputs);
        EnsureHamsterBackpack(startOutputs);
        EnsureScoutLuggage(startOutputs);
        EnsureAstronautBalloons(startOutputs);

        // The per-level grant records are cleared here, before the Grant calls below, so level
        // items are handed out again in this same frame.
        if (_pendingNewLevel)
        {
            _pendingNewLevel = false;
            _levelGranted.Clear();
            _levelGrantAttempts.Clear();
            _levelGrantGiven.Clear();
            // 新关卡：清空待皓化身状态，下一轮重新套用。
            _avatarApplied.Clear();
            _avatarNextCheck.Clear();
            // This call gets every character, including joiners still settling, unlike the grants
            // below.
            OnMilesSoulNewLevel(characters);
            Plugin.Log.LogInfo("[RollOfTheScout] 进入新关卡，重新发放先驱/医生背包、死灵法师骸骨之书、旗手检查点旗标，并重新套用待皓化身。");
        }

        // Per-level grants use startOutputs, while PollClosedLoop and the tick calls after it get
        // every character.
        GrantLevelItems(startOutputs);
        GrantNecromancerBooks(startOutputs);
        GrantStandardBearerFlags(startOutputs);
        GrantSaintFasting(startOutputs);
        GrantCookStoves(startOutputs);
        GrantNarcissistSunscreens(startOutputs);
        GrantGunnerCannons(startOutputs);
        ApplyDaihaoAvatar(startOutputs);
        PollClosedLoop(characters);
        TickTimers(characters);
        TickQu(characters);
        DoNightColdOffset(characters);
        UpdateSprintWatches();
        UpdateStaminaDrowsyWatches();
        TickFlagBearerEffects();
        TickMageEffects(characters);
        TickMilesSoul(characters);
    }

    /// <summary>
    /// Starts a run. It flags a pending new level and zeroes every periodic timer and per-player
    /// map, so nothing from an earlier run carries over. The class ledger and _wasDead are not
    /// cleared here; EndRun clears them.
    /// </summary>
    private void BeginRun(List<Character> characters)
    {
        _inRun = true;
        _pendingNewLevel = true; // 开局就跑一轮"进入新关卡"的效果
        _assignErrorLogged = false;
        _pollTimer = 0f;
        _inspireTimer = 0f;
        _inspireDrowsyTimer = 0f;
        _airdropTimer = 0f;
        _poisonTimer = 0f;
        _nursingTimer = 0f;
        _explorerHungerTimer = 0f;
        _explorerSprintTimer = 0f;
        _pandoraTimer = 0f;
        _pandoraCurseTimer = 0f;
        _savageCleanseTimer = 0f;
        _savageBananaTimer = 0f;
        _mDrainTimer = 0f;
        _mToleranceTimer = 0f;
        _scoutSoloTimer = 0f;
        _scoutPeerInjuryTimer = 0f;
        _scoutPeerHungerTimer = 0f;
        _scoutAllyInjuryTimer = 0f;
        _scoutAllyHungerTimer = 0f;
        _scoutAllyStaminaTimer = 0f;
        _dancerDanceTimer = 0f;
        _daihaoVoiceTimer = 0f;
        _daihaoSlipTimer = 0f;
        _daihaoEggTimer = 0f;
        _daihaoEggStaminaTimer = 0f;
        _daihaoAllSameTimer = 0f;
        _saintTeachTimer = 0f;
        _saintPerfectionTimer = 0f;
        _saintFallTimer = 0f;
        _necSkeletonStaminaTimer = 0f;
        _necSkeletonCurseTimer = 0f;
        _necAuraTimer = 0f;
        _necAuraInvincibleTimer = 0f;
        _mageScrollTimer = 0f;
        _chefStoveTimer = 0f;
        _chefHeatTimer = 0f;
        _cookStoveTimer = 0f;
        _cookFoodTimer = 0f;
        _cookStressTimer = 0f;
        _hamsterSprintGuardUntil.Clear();
        _hamsterExtraTimer = 0f;
        _firefighterHealTimer = 0f;
        _downedPollTimer = 0f;
        _loneWolfSoloTimer = 0f;
        _loneWolfDrowsyTimer = 0f;
        _gunnerCannonTimer = 0f;
        _bandInstrumentTimer = 0f;
        _bandGroupTimer = 0f;
        _nightHeatTimer = 0f;
        _nightHeatLogged = false;
        _avatarApplied.Clear();
        _avatarOriginals.Clear();
        _avatarMonitorUntil.Clear();
        _avatarNextCheck.Clear();
        _unbrokenUsed.Clear();
        _unbrokenSkipLogged.Clear();
        _reclassUsed.Clear();
        _reclassGuardUntil.Clear();
        _savageEatGuardUntil.Clear();
        _memeGuardUntil.Clear();
        _moraleTargets.Clear();
        _moraleCurseBefore.Clear();
        _moralePetrifyBefore.Clear();
        _moraleReverts.Clear();
        _sprintWatches.Clear();
        _staminaDrowsyWatches.Clear();
        _deathCurse.Clear();
        _deathPetrify.Clear();
        _empathyCooldownUntil.Clear();
        _flagPending.Clear();
        _sufferSnapshot.Clear();
        _dancerYouthCooldownUntil.Clear();
        _saintFallSnapshot.Clear();
        _petrifyRestores.Clear();
        _initialCurse.Clear();
        _levelGranted.Clear();
        _levelGrantAttempts.Clear();
        _levelGrantGiven.Clear();
        _initialApplied.Clear();
        _initialStatusDone.Clear();
        _joinSouls.Clear();
        _joinSoulAliveSince.Clear();
        _initialAttempts.Clear();
        _initialGrantGiven.Clear();
        _initialGrantPlan.Clear();
        _magePending.Clear();
        _mageContinuous.Clear();
        _chefCookCount.Clear();
        _chefBreakerUntil.Clear();
        _pacifistKickCooldownUntil.Clear();
        _wasDowned.Clear();
        _wasSkeleton.Clear();
        _necromancerFirstHumanRevive.Clear();
        _rescuePending.Clear();
        _rescueAwaitCarry.Clear();
        _rescueCooldownUntil.Clear();
        _dutyCooldownUntil.Clear();
        _narcissistSunscreenGuardUntil.Clear();
        _narcissistStatusCooldownUntil.Clear();
        _hamsterSprintGuardUntil.Clear();
        _gunnerInjurySnapshot.Clear();
        _bandBlowCount.Clear();
        _bandBlowCooldownUntil.Clear();
        _bandRadiusBonus.Clear();
        _bandTransferStreak.Clear();
        _milesCurseRecord.Clear();
        _milesCurseAllowUntil.Clear();
        _milesCurseReducePending.Clear();
        _milesCurseReduceLastObserved.Clear();
        _milesLocalClients.Clear();
        _milesLocalReady.Clear();
        _nextMilesPruneTime = 0f;
        _milesCurseFixNext.Clear();
        _milesCurseFixTries.Clear();
        _milesLevelBonusIncluded.Clear();
        _milesCurseTimer = 0f;
        _milesGemPicked.Clear();
        _milesGemsByPlayer.Clear();
        _milesGemUseCount.Clear();
        _milesUseGuardUntil.Clear();
        _milesPetrifySnapshot.Clear();
        _milesPetrifyTimer = 0f;
        _milesRuleZeroPollTimer = 0f;
        _milesRemoteUseCooldownUntil.Clear();
        _milesPetrifyReduce.Clear();
        _milesPetrifyLastIncrease.Clear();
        _milesRuleZeroCooldownUntil.Clear();
        _milesWasDowned.Clear();
        _milesZeroPetrifyTarget.Clear();
        _milesZeroPetrifyUntil.Clear();
        _milesZeroPetrifyNextSend.Clear();
        _milesZeroPetrifyFireAt.Clear();
        _milesZeroExtraStamina.Clear();
        _milesZeroExtraStaminaApplied.Clear();
        _milesPreUsePetrify.Clear();
        _milesFeedIntent.Clear();
        _milesNearbyTimer = 0f;
        _milesSealFreedDone = false;
        _quBlockchainTimer = 0f;
        _quManyTimer = 0f;
        _quDecomposedCount.Clear();
        _quClimbDrainTimer.Clear();
        _astronautBalloonTimer = 0f;
        _nasaTimer = 0f;
        _astronautInitialBalloons.Clear();
        _nasaBonusSnapshot.Clear();
        _nasaBonusCooldownUntil.Clear();
        _astronautEatGuardUntil.Clear();
        _langwangBerryTimer = 0f;
        _langwangAddictionTimer = 0f;
        _langwangLastBerryAt.Clear();
        _langwangBerryStreak.Clear();
        _langwangEatGuardUntil.Clear();
        _transcendentBlockchainLogged.Clear();
        _programmerBugTimer = 0f;
        _programmerNightTimer = 0f;
        _programmerCleanTimer = 0f;
        _programmerCopyTimer = 0f;
        _programmerCopies.Clear();
        _chaosStates.Clear();
        _chaosEatGuardUntil.Clear();
        _chaosWaterZones.Clear();
        _chaosWaterZoneRefreshAt = 0f;
        _chaosPendingDropClears.Clear();
        _gargoyleStates.Clear();
        _gargoyleMoveTimer = 0f;
        _gargoyleStatusTimer = 0f;
        _gargoyleLightTimer = 0f;
        _gargoyleGuardTimer = 0f;
        _gargoyleShellTimer = 0f;
        _gargoyleExempt.Clear();
        _gargoyleExemptRaw = null;
        _alchemistStates.Clear();
        _alchemistCarryTimer = 0f;
        _alchemistTools.Clear();
        _alchemistToolRaw = null;
        _alchemistStatusPool.Clear();
        _alchemistStatusPoolRaw = null;
        _alchemistStatusPoolWarnedRaw = null;
        _alchemistExempt.Clear();
        _alchemistExemptRaw = null;
        _alchemistExtraEdible.Clear();
        _alchemistExtraEdibleRaw = null;
        _tricksterPandoraPending.Clear();
        _tricksterTransferPending.Clear();
        _tricksterNextTransferAt = 0f;
        _tricksterSugarTimer = 0f;
        _tricksterCandyPool.Clear();
        _tricksterCandyNames.Clear();
        _tricksterCandyNamesRaw = null;
        _tricksterPickupBlacklist.Clear();
        _tricksterPickupBlacklistRaw = null;
        _tricksterCavity.Clear();
        _tricksterCavityRaw = null;
        _tricksterEatGuardUntil.Clear();
        _toasts.Clear();
        _toastExpiries.Clear();
        // The version is increased rather than reset, so after the clear it differs from any value
        // read before.
        _toastVersion++;
        _transientFeeds.Clear();
        _classListHeld = false;         // 新一局收起列表展开
        _classListToggled = false;
        _classListPressUntil = 0f;
        _lastNewLevelTime = Time.time;  // 开局就算过了一关，避免一进场又连跑两轮
        Plugin.Log.LogInfo($"[RollOfTheScout] 检测到新的一局开始，共 {characters.Count} 名角色。");
        Plugin.Log.LogInfo($"[RollOfTheScout] 表情转职：启用 = {ModConfig.General.ReclassEmoteEnabled.Value}，" +
                           $"表情 = 「{ModConfig.General.ReclassEmoteName.Value}」" +
                           $"（转职总开关 = {ModConfig.General.ReclassEnabled.Value}，" +
                           $"次数 = {ModConfig.General.ReclassCount.Value}）。");
    }

    /// <summary>
    /// Ends a run. The remote class snapshot and the class-list caches are cleared on every call,
    /// even outside a run. The ledger, avatars and per-run maps are cleared only once, when a run
    /// was active.
    /// </summary>
    private void EndRun()
    {
        _remoteClasses.Clear();
        _remoteClassMap.Clear();
        _remoteClassKeywords.Clear();
        _remoteClassIntro.Clear();
        _hasRemoteSnapshot = false;
        _displaySyncDirty = false;
        _nextDisplaySyncTime = 0f;
        _lastClassTextHash = 0;
        _nextClassTextTime = 0f;
        _lastSnapshotActorHash = 0;
        InvalidateClassIntroCache();
        _classListSignature = int.MinValue;
        _classListLinesCache = null;

        if (!_inRun)
        {
            return;
        }

        _inRun = false;
        _pendingNewLevel = false;

        // Avatars are reverted before _avatarOriginals and the other avatar maps are cleared
        // below.
        RevertAllAvatars();
        _ledger.Clear();
        _wasDead.Clear();
        _avatarApplied.Clear();
        _avatarOriginals.Clear();
        _avatarMonitorUntil.Clear();
        _avatarNextCheck.Clear();
        _unbrokenUsed.Clear();
        _unbrokenSkipLogged.Clear();
        _reclassUsed.Clear();
        _reclassGuardUntil.Clear();
        _savageEatGuardUntil.Clear();
        _memeGuardUntil.Clear();
        _moraleTargets.Clear();
        _moraleCurseBefore.Clear();
        _moralePetrifyBefore.Clear();
        _moraleReverts.Clear();
        _sprintWatches.Clear();
        _staminaDrowsyWatches.Clear();
        _deathCurse.Clear();
        _deathPetrify.Clear();
        _empathyCooldownUntil.Clear();
        _flagPending.Clear();
        _sufferSnapshot.Clear();
        _dancerYouthCooldownUntil.Clear();
        _saintFallSnapshot.Clear();
        _petrifyRestores.Clear();
        _initialCurse.Clear();
        _levelGranted.Clear();
        _levelGrantAttempts.Clear();
        _levelGrantGiven.Clear();
        _initialApplied.Clear();
        _initialStatusDone.Clear();
        _joinSouls.Clear();
        _joinSoulAliveSince.Clear();
        _initialAttempts.Clear();
        _initialGrantGiven.Clear();
        _initialGrantPlan.Clear();
        _magePending.Clear();
        _mageContinuous.Clear();
        _chefCookCount.Clear();
        _chefBreakerUntil.Clear();
        _pacifistKickCooldownUntil.Clear();
        _wasDowned.Clear();
        _wasSkeleton.Clear();
        _necromancerFirstHumanRevive.Clear();
        _rescuePending.Clear();
        _rescueAwaitCarry.Clear();
        _rescueCooldownUntil.Clear();
        _dutyCooldownUntil.Clear();
        _narcissistSunscreenGuardUntil.Clear();
        _narcissistStatusCooldownUntil.Clear();
        _hamsterSprintGuardUntil.Clear();
        _gunnerInjurySnapshot.Clear();
        _bandBlowCount.Clear();
        _bandBlowCooldownUntil.Clear();
        _bandRadiusBonus.Clear();
        _bandTransferStreak.Clear();
        _milesCurseRecord.Clear();
        _milesCurseAllowUntil.Clear();
        _milesCurseReducePending.Clear();
        _milesCurseReduceLastObserved.Clear();
        _milesLocalClients.Clear();
        _milesLocalReady.Clear();
        _nextMilesPruneTime = 0f;
        _milesCurseFixNext.Clear();
        _milesCurseFixTries.Clear();
        _milesLevelBonusIncluded.Clear();
        _milesCurseTimer = 0f;
        _milesGemPicked.Clear();
        _milesGemsByPlayer.Clear();
        _milesGemUseCount.Clear();
        _milesUseGuardUntil.Clear();
        _milesPetrifySnapshot.Clear();
        _milesPetrifyTimer = 0f;
        _milesRuleZeroPollTimer = 0f;
        _milesRemoteUseCooldownUntil.Clear();
        _milesPetrifyReduce.Clear();
        _milesPetrifyLastIncrease.Clear();
        _milesRuleZeroCooldownUntil.Clear();
        _milesWasDowned.Clear();
        _milesZeroPetrifyTarget.Clear();
        _milesZeroPetrifyUntil.Clear();
        _milesZeroPetrifyNextSend.Clear();
        _milesZeroPetrifyFireAt.Clear();
        _milesZeroExtraStamina.Clear();
        _milesZeroExtraStaminaApplied.Clear();
        _milesPreUsePetrify.Clear();
        _milesFeedIntent.Clear();
        _milesNearbyTimer = 0f;
        _milesSealFreedDone = false;
        _quBlockchainTimer = 0f;
        _quManyTimer = 0f;
        _quDecomposedCount.Clear();
        _quClimbDrainTimer.Clear();
        _astronautBalloonTimer = 0f;
        _nasaTimer = 0f;
        _astronautInitialBalloons.Clear();
        _nasaBonusSnapshot.Clear();
        _nasaBonusCooldownUntil.Clear();
        _astronautEatGuardUntil.Clear();
        _langwangBerryTimer = 0f;
        _langwangAddictionTimer = 0f;
        _langwangLastBerryAt.Clear();
        _langwangBerryStreak.Clear();
        _langwangEatGuardUntil.Clear();
        _transcendentBlockchainLogged.Clear();
        _programmerBugTimer = 0f;
        _programmerNightTimer = 0f;
        _programmerCleanTimer = 0f;
        _programmerCopyTimer = 0f;
        // Programmer copies are removed through ClearProgrammerCopies with a reason text, rather
        // than by clearing the map directly.
        ClearProgrammerCopies("一局结束");
        _chaosStates.Clear();
        _chaosEatGuardUntil.Clear();
        _chaosWaterZones.Clear();
        _chaosWaterZoneRefreshAt = 0f;
        _chaosPendingDropClears.Clear();
        _gargoyleStates.Clear();
        _gargoyleMoveTimer = 0f;
        _gargoyleStatusTimer = 0f;
        _gargoyleLightTimer = 0f;
        _gargoyleGuardTimer = 0f;
        _gargoyleShellTimer = 0f;
        _gargoyleExempt.Clear();
        _gargoyleExemptRaw = null;
        _alchemistStates.Clear();
        _alchemistCarryTimer = 0f;
        _alchemistTools.Clear();
        _alchemistToolRaw = null;
        _alchemistStatusPool.Clear();
        _alchemistStatusPoolRaw = null;
        _alchemistStatusPoolWarnedRaw = null;
        _alchemistExempt.Clear();
        _alchemistExemptRaw = null;
        _alchemistExtraEdible.Clear();
        _alchemistExtraEdibleRaw = null;
        _tricksterPandoraPending.Clear();
        _tricksterTransferPending.Clear();
        _tricksterNextTransferAt = 0f;
        _tricksterSugarTimer = 0f;
        _tricksterEatGuardUntil.Clear();
        _toasts.Clear();
        _toastExpiries.Clear();
        _toastVersion++;
        _transientFeeds.Clear();
        _classListHeld = false;
        _classListToggled = false;
        _classListPressUntil = 0f;
        // Sets the last accepted level time far in the past; BeginRun sets it to the current time
        // when the next run starts.
        _lastNewLevelTime = -999f;
        Plugin.Log.LogInfo("[RollOfTheScout] 一局结束，职业分配已清空（下一局重新随机）。");
    }

    private static bool IsInAirportScene()
    {
        var scene = SceneManager.GetActiveScene();
        // True only for a valid active scene whose name contains "Airport"; the match is
        // case-sensitive.
        return scene.IsValid() && scene.name.Contains("Airport");
    }

    // 中途加入的玩家：必须活着且物品栏就绪满 2 秒（复活到位）才算结算完成。
    private void UpdateJoinSoulSettle(List<Character> characters)
    {
        // Each joiner needs an unbroken stretch of JoinSoulSettleSeconds alive with a ready
        // inventory. Any frame spent dead or not ready drops the start time, and the first good
        // frame only records it. Example with a 2-second wait: good from t=10, dead at 11, good
        // again from 12, settles at 14.
        if (_joinSouls.Count == 0)
        {
            return;
        }

        foreach (var c in characters)
        {
            var view = c.photonView;
            if (view == null || view.Owner == null)
            {
                continue;
            }

            var soul = _ledger.IdOf(c);
            if (string.IsNullOrEmpty(soul) || !_joinSouls.Contains(soul))
            {
                continue;
            }

            if (IsDead(c) || !HostApi.IsInventoryReady(c))
            {
                _joinSoulAliveSince.Remove(soul);
                continue;
            }

            if (!_joinSoulAliveSince.TryGetValue(soul, out var since))
            {
                _joinSoulAliveSince[soul] = Time.time;
                continue;
            }

            if (Time.time - since < JoinSoulSettleSeconds)
            {
                continue;
            }

            // Removing the soul here happens before Update builds startOutputs, so the start
            // effects follow in the same frame.
            _joinSouls.Remove(soul);
            _joinSoulAliveSince.Remove(soul);
            Plugin.Log.LogInfo($"[RollOfTheScout] 中途加入：{Nick(c)} 已复活到位，开始补发开局效果（初始物品 / 背包 / 状态）。");
        }
    }

    /// <summary>
    /// Gives a class to each owned character whose soul has none yet. The ledger's Assign picks the
    /// class; when it returns None, that player is simply tried again on the next frame.
    /// </summary>
    private void EnsureAssignments(List<Character> characters)
    {
        try
        {
            // 所有槽位都已分配 → 早退。
            if (_ledger.IsFull())
            {
                return;
            }

            foreach (var c in characters)
            {
                var view = c.photonView;
                if (view == null || view.Owner == null)
                {
                    continue;
                }

                var soul = _ledger.IdOf(c);
                // A soul already in the ledger keeps its class, so repeated frames never draw a
                // new one.
                if (string.IsNullOrEmpty(soul) || _ledger.TryGet(soul, out _))
                {
                    continue;
                }

                var cls = _ledger.Assign(c);
                if (cls == ClassType.None)
                {
                    continue;
                }

                // 记录当前真死状态，让已经倒地的玩家在复活那一刻被识别到。
                _wasDead[soul] = IsTrueDead(c);
                // 分配时已倒地的玩家记为中途加入，由 UpdateJoinSoulSettle 结算后再补发开局效果。
                if (IsDead(c))
                {
                    _joinSouls.Add(soul);
                }
                NotifyAssignment(c, cls);
                // Marks the snapshot dirty, so Update publishes it later in this same frame.
                _displaySyncDirty = true;
            }
        }
        catch (Exception e)
        {
            // An exception stops the loop for this frame, and the remaining players are tried on
            // the next frame. Only the first error of a run is logged, because BeginRun resets the
            // flag.
            if (_assignErrorLogged)
            {
                return;
            }

            _assignErrorLogged = true;
            Plugin.Log.LogError($"[RollOfTheScout] 分配职业时发生异常（本次仅提示一次）：{e}");
        }
    }

    /// <summary>
    /// Applies each classed player's initial statuses once per run. The done set is cleared only by
    /// BeginRun and EndRun, so a new level does not apply them again.
    /// </summary>
    private void EnsureInitialStatuses(List<Character> characters)
    {
        foreach (var c in characters)
        {
            var cls = _ledger.GetClass(c);
            if (cls == ClassType.None)
            {
                continue;
            }

            var soul = _ledger.IdOf(c);
            // Dead players are skipped without being marked done, so they get their statuses on
            // the first frame they are alive.
            if (string.IsNullOrEmpty(soul) || _initialStatusDone.Contains(soul) || IsDead(c))
            {
                continue;
            }

            ApplyInitialStatuses(c, cls);
            _initialStatusDone.Add(soul);
        }
    }

    /// <summary>
    /// Gives each Logistician a one-time weighted random set of items drawn from
    /// BuildLogisticianBackpackPool, retrying failed items on later frames.
    /// </summary>
    private void EnsureCharacterEffects(List<Character> characters)
    {
        if (!_ledger.HasClassInRoom(ClassType.Logistician))
        {
            return;
        }

        // Negative settings are clamped to zero, and zero turns the grant off.
        int count = Math.Max(0, ModConfig.Logistician.InitialBackpacks.Value);
        if (count == 0)
        {
            return;
        }

        foreach (var c in characters)
        {
            if (_ledger.GetClass(c) != ClassType.Logistician)
            {
                continue;
            }

            var soul = _ledger.IdOf(c);
            if (string.IsNullOrEmpty(soul) || _initialApplied.Contains(soul) || IsDead(c))
            {
                continue;
            }

            _initialAttempts.TryGetValue(soul, out int tries);
            // Once the failure count reaches MaxGrantAttempts, the player is skipped for the rest
            // of the run. The count is removed only on success or by BeginRun and EndRun.
            if (tries >= MaxGrantAttempts)
            {
                // 多次发放失败 → 放弃，别卡死整局。
                continue;
            }

            if (!_initialGrantPlan.TryGetValue(soul, out var plan))
            {
                // The plan is drawn once and stored, so retries give the same items instead of new
                // ones. An empty draw stores nothing and costs no attempt, so it is drawn again on
                // the next frame.
                plan = WeightedPicker.PickMany(BuildLogisticianBackpackPool(), count);
                if (plan.Count == 0)
                {
                    continue;
                }
                _initialGrantPlan[soul] = plan;
            }

            // Items given are moved to the front of the stored plan and counted, so a retry gives
            // only the rest.
            _initialGrantGiven.TryGetValue(soul, out int granted);
            // Example: plan [A, B, C] with none given. A fails; B succeeds and swaps to the front,
            // giving [B, A, C] and a count of 1; C succeeds, giving [B, C, A] and 2. The next
            // frame tries only A.
            for (int i = granted; i < plan.Count; i++)
            {
                if (HostApi.GiveItem(c, plan[i], out _))
                {
                    (plan[granted], plan[i]) = (plan[i], plan[granted]);
                    granted++;
                }
            }

            // On full success all retry records for the soul are dropped, and _initialApplied
            // stops any further grant for it.
            if (granted >= plan.Count)
            {
                _initialApplied.Add(soul);
                _initialAttempts.Remove(soul);
                _initialGrantGiven.Remove(soul);
                _initialGrantPlan.Remove(soul);
                Plugin.Log.LogInfo($"[RollOfTheScout] 备战充分：{Nick(c)} 开局获得 {string.Join("、", plan)}。");
                continue;
            }

            // tries counts failed frames, so the warning fires only on the first incomplete frame.
            _initialAttempts[soul] = tries + 1;
            _initialGrantGiven[soul] = granted;
            if (tries == 0)
            {
                Plugin.Log.LogWarning($"[RollOfTheScout] 备战充分：{Nick(c)} 物品发放失败，将在后续帧重试（已发 {granted}/{plan.Count}）。");
            }
        }
    }

    /// <summary>
    /// Gives each Assassin a fixed plan of RitualDagger items followed by "HealingDart Variant"
    /// items, with both counts taken from the config. It shares the retry and plan maps with the
    /// Logistician grant.
    /// </summary>
    private void EnsureAssassinItems(List<Character> characters)
    {
        if (!_ledger.HasClassInRoom(ClassType.Assassin))
        {
            return;
        }

        // Each count is clamped to zero, and the grant is off only when both counts are zero.
        int dagger = Math.Max(0, ModConfig.Assassin.InitDaggerCount.Value);
        int blowgun = Math.Max(0, ModConfig.Assassin.InitBlowgunCount.Value);
        if (dagger == 0 && blowgun == 0)
        {
            return;
        }

        foreach (var c in characters)
        {
            if (_ledger.GetClass(c) != ClassType.Assassin)
            {
                continue;
            }

            var soul = _ledger.IdOf(c);
            if (string.IsNullOrEmpty(soul) || _initialApplied.Contains(soul) || IsDead(c))
            {
                continue;
            }

            _initialAttempts.TryGetValue(soul, out int tries);
            if (tries >= MaxGrantAttempts)
            {
                continue;
            }

            if (!_initialGrantPlan.TryGetValue(soul, out var plan))
            {
                plan = new List<string>();
                for (int i = 0; i < dagger; i++)
                {
                    plan.Add("RitualDagger");
                }
                for (int i = 0; i < blowgun; i++)
                {
                    plan.Add("HealingDart Variant");
                }
                if (plan.Count == 0)
                {
                    continue;
                }
                _initialGrantPlan[soul] = plan;
            }

            _initialGrantGiven.TryGetValue(soul, out int granted);
            for (int i = granted; i < plan.Count; i++)
            {
                // Items go through GiveItemToInventorySlots here, not GiveItem as in the
                // Logistician grant.
                if (HostApi.GiveItemToInventorySlots(c, plan[i], out _))
                {
                    (plan[granted], plan[i]) = (plan[i], plan[granted]);
                    granted++;
                }
            }

            // The same retry rule as the Logistician grant applies: only the rest is given again,
            // up to 5 failed frames, with a warning only on the first.
            if (granted >= plan.Count)
            {
                _initialApplied.Add(soul);
                _initialAttempts.Remove(soul);
                _initialGrantGiven.Remove(soul);
                _initialGrantPlan.Remove(soul);
                Plugin.Log.LogInfo($"[RollOfTheScout] 刺杀：{Nick(c)} 开局获得 {string.Join("、", ItemCounts(plan))}。");
                continue;
            }

            _initialAttempts[soul] = tries + 1;
            _initialGrantGiven[soul] = granted;
            if (tries == 0)
            {
                Plugin.Log.LogWarning($"[RollOfTheScout] 刺杀：{Nick(c)} 初始物品发放失败，将在后续帧重试（已发 {granted}/{plan.Count}）。");
            }
        }
    }
}
