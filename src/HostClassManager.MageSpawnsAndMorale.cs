using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Zorro.Core;

namespace RollOfTheScout;

/// <summary>
/// 主机端的职业驱动，全部经由本局权威（游戏自带的 RPC 与控制）来完成，
/// 不会在各客户端之间分叉。
/// </summary>
public sealed partial class HostClassManager : UnityEngine.MonoBehaviour, Photon.Realtime.IOnEventCallback
{
    private void GiveMageItem(Character mage, string prefabName)
    {
        if (mage == null || mage.photonView == null) return;
        if (string.IsNullOrEmpty(prefabName)) return;
        // When the inventory is full the item is spawned at the mage's feet. If that also fails,
        // nothing is logged.
        if (!HostApi.GiveItemToInventorySlots(mage, prefabName, out _))
            // 物品栏已满：改在脚下生成。
            if (HostApi.SpawnItemAtFeet(mage, prefabName) != null)
                Plugin.Log.LogInfo($"[RollOfTheScout] 法师：{Nick(mage)} 物品栏已满，{prefabName} 改在脚下生成。");
    }

    private bool SpawnMageTornado(Vector3 position)
    {
        PhotonView spawnerView = ResolveMageTornadoInitView();
        GameObject tornado =
            PhotonNetwork.Instantiate("Tornado", position, Quaternion.identity);
        if (tornado == null) return false;

        PhotonView tornView = tornado.GetComponent<PhotonView>();
        if (tornView == null)
        {
            // The tornado is removed when it has no PhotonView, since it could then neither be
            // initialised nor handed to DestroyAfter.
            PhotonNetwork.Destroy(tornado);
            return false;
        }

        // RPCA_InitTornado 需要的是生成器的 ViewID，而不是龙卷风自己的。
        if (spawnerView != null)
            tornView.RPC("RPCA_InitTornado", RpcTarget.All, spawnerView.ViewID);
        else
            Plugin.Log.LogInfo("[RollOfTheScout] 黑魔法·天灾：关卡内无 TornadoSpawner，龙卷风将在原地停留而非漂移。");

        // The lifetime is at least 1 second, whatever the config says.
        float life = Mathf.Max(1f, ModConfig.Mage.DisasterLifetime.Value);
        StartCoroutine(DestroyAfter(tornado, life));
        return true;
    }

    /// <summary>
    /// This prefers the TornadoSpawner's PhotonView. Otherwise it falls back to any PhotonView,
    /// inactive ones included, that has a direct child named TornadoPoints. Null means the tornado
    /// gets no init RPC.
    /// </summary>
    private static PhotonView ResolveMageTornadoInitView()
    {
        TornadoSpawner spawner = UnityEngine.Object.FindFirstObjectByType<TornadoSpawner>();
        if (spawner != null)
        {
            PhotonView spawnerView = spawner.GetComponent<PhotonView>();
            if (spawnerView != null) return spawnerView;
        }

        foreach (PhotonView pv in UnityEngine.Object.FindObjectsByType<PhotonView>(
                     FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            if (pv == null) continue;
            if (pv.transform.Find("TornadoPoints") != null)
                return pv;
        }

        return null;
    }

    // 依次尝试候选预制体名，返回第一个生成成功的实体。
    private static GameObject SpawnMagePrefab(string[] candidates, Vector3 pos, Quaternion rot)
    {
        if (candidates == null) return null;
        foreach (string name in candidates)
        {
            if (string.IsNullOrEmpty(name)) continue;
            // A throw is logged and a null result is skipped; either way the next candidate name
            // is tried. A null or empty array returns null.
            try
            {
                GameObject go = PhotonNetwork.Instantiate(name, pos, rot);
                if (go != null)
                {
                    go.SetActive(true);
                    return go;
                }
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning($"[RollOfTheScout] 法师：生成实体预制体 {name} 失败：{e.Message}");
            }
        }
        return null;
    }

    private void SpawnMageAntiSphere(Vector3 position)
    {
        List<string> candidates = new List<string>();
        string resolved = ResolveMageAntiSpherePrefab();
        // The name resolved from the game comes first, then the fixed fallbacks in order.
        if (!string.IsNullOrEmpty(resolved)) candidates.Add(resolved);
        candidates.Add("AntiSphere");
        candidates.Add("0_Items/AntiSphere");
        candidates.Add("AntigravSphere");
        candidates.Add("AntiGravSphere");
        candidates.Add("AntiGravBubble");
        if (SpawnMagePrefab(candidates.ToArray(), position, Quaternion.identity) == null)
            Plugin.Log.LogWarning("[RollOfTheScout] 魔法卷轴·反重：反重力场生成失败（找不到已注册的 AntiSphere 预制体）。");
    }

    // 从会生成 AntiSphere 的原版动作组件中解析预制体名，解析成功后缓存。
    private static string ResolveMageAntiSpherePrefab()
    {
        // Only a successful resolve is cached. A failed one returns null and scans again on the
        // next call.
        if (!string.IsNullOrEmpty(_mageAntiSpherePrefab)) return _mageAntiSpherePrefab;
        try
        {
            foreach (Peak.Action_RaycastSpawnSomething action in
                     Resources.FindObjectsOfTypeAll<Peak.Action_RaycastSpawnSomething>())
            {
                if (action == null || action.prefabToSpawn == null) continue;
                // A prefab qualifies when AntiSphere sits on its root or on any child, inactive
                // ones included.
                if (action.prefabToSpawn.GetComponent<Peak.AntiSphere>() == null &&
                    action.prefabToSpawn.GetComponentInChildren<Peak.AntiSphere>(true) == null) continue;
                _mageAntiSpherePrefab = action.prefabToSpawn.gameObject.name;
                Plugin.Log.LogInfo($"[RollOfTheScout] 反重力场：已解析预制体名 {_mageAntiSpherePrefab}。");
                return _mageAntiSpherePrefab;
            }
        }
        catch (Exception e)
        {
            Plugin.Log.LogWarning($"[RollOfTheScout] 反重力场：预制体名解析失败：{e.Message}");
        }
        return null;
    }

    // 虫灾：甲虫在目标头顶生成，随后强制仇恨目标。
    private void SpawnMageBeetle(Character target)
    {
        if (target == null || target.photonView == null) return;
        // The beetle spawns at least 0.5 units above the target's Center.
        float height = Mathf.Max(0.5f, ModConfig.Mage.PlagueHeight.Value);
        Vector3 at = target.Center + Vector3.up * height;
        GameObject go = SpawnMagePrefab(new[] { "0_Items/Beetle", "Beetle" }, at, UnityEngine.Random.rotation);
        if (go == null)
        {
            Plugin.Log.LogWarning("[RollOfTheScout] 黑魔法·虫灾：甲虫生成失败（找不到已注册的 Beetle 预制体）。");
            return;
        }
        StartCoroutine(AggroMageBeetle(go, target));
    }

    private IEnumerator AggroMageBeetle(GameObject go, Character target)
    {
        // Aggro is re-applied four times at 0.4 s intervals after a 0.3 s delay, covering about
        // 1.5 s. It stops as soon as the beetle or the target is gone.
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < 4; i++)
        {
            if (go == null || target == null || target.photonView == null) yield break;
            ForceMageMobAggro(go, target);
            yield return new WaitForSeconds(0.4f);
        }
    }

    private void ForceMageMobAggro(GameObject go, Character target)
    {
        Mob mob = go.GetComponent<Mob>() ?? go.GetComponentInChildren<Mob>(true);
        if (mob == null) return;
        mob.sleeping = false;
        mob.hasBrain = true;
        // The aggro distance is raised to at least 40 but never lowered.
        mob.aggroDistance = Mathf.Max(mob.aggroDistance, 40f);
        mob.SetForcedTarget(target);
        mob.UpdateSleeping();
        // This removes the target's owner from Beetle.playersIgnoredUntil.
        if (Beetle.playersIgnoredUntil != null && target.photonView.Owner != null)
            Beetle.playersIgnoredUntil.Remove(target.photonView.Owner);

        PhotonView pv = go.GetComponent<PhotonView>() ?? go.GetComponentInChildren<PhotonView>(true);
        if (pv == null) return;
        pv.RPC("RPC_SyncMobState", RpcTarget.All, 1);
        // The target RPC is sent only for an assigned, positive ViewID.
        if (target.photonView.ViewID > 0)
            pv.RPC("RPC_SyncTargetCharacter", RpcTarget.All, target.photonView.ViewID);
    }

    // 尸变：在施法者周围随机方向生成一只立即醒来的蘑菇僵尸。
    private void SpawnMageZombie(Character mage, float distance)
    {
        if (mage == null) return;
        float dist = Mathf.Max(1f, distance);
        Vector2 circle = UnityEngine.Random.insideUnitCircle;
        // A near-zero random vector cannot be normalised into a direction, so it falls back to +x.
        // After scaling, the spawn always lies exactly dist away horizontally; with dist 5 it
        // lands on a radius-5 circle at Center height.
        if (circle.sqrMagnitude < 1e-4f) circle = Vector2.right;
        circle = circle.normalized * dist;
        Vector3 at = mage.Center + new Vector3(circle.x, 0f, circle.y);
        GameObject go = SpawnMagePrefab(
            new[] { "MushroomZombie", "MushroomZombie_Player", "0_Items/MushroomZombie" },
            at, UnityEngine.Random.rotation);
        if (go == null)
        {
            Plugin.Log.LogWarning("[RollOfTheScout] 黑魔法·尸变：僵尸生成失败（找不到已注册的 MushroomZombie 预制体）。");
            return;
        }
        MushroomZombie zombie = go.GetComponent<MushroomZombie>();
        // Without a MushroomZombie component the object is destroyed rather than left
        // unconfigured.
        if (zombie == null)
        {
            PhotonNetwork.Destroy(go);
            return;
        }
        zombie.initialWakeUpTime = 0f;
        Character body = go.GetComponent<Character>();
        if (body != null)
        {
            body.data.fallSeconds = 0f;
            body.data.currentRagdollControll = 0f;
            body.refs.animations.ResetForceSpeed();
            body.refs.ragdoll.ToggleKinematic(false);
        }
        // The state is set last, after the body's fall and ragdoll values are reset, with a
        // wake-up time of zero.
        zombie.currentState = MushroomZombie.State.WakingUp;
    }

    private void SpawnMageScoutmaster(Character mage)
    {
        if (mage == null || mage.photonView == null) return;
        // The distance and chase time are each at least 1.
        float dist = Mathf.Max(1f, ModConfig.Mage.RevenantDistance.Value);
        float chase = Mathf.Max(1f, ModConfig.Mage.RevenantChaseTime.Value);
        Vector2 circle = UnityEngine.Random.insideUnitCircle;
        if (circle.sqrMagnitude < 1e-4f) circle = Vector2.right;
        circle = circle.normalized * dist;
        Vector3 at = mage.Center + new Vector3(circle.x, 0f, circle.y);
        GameObject go;
        try
        {
            // This is a room object, which PUN keeps when the creating player leaves.
            go = PhotonNetwork.InstantiateRoomObject(
                "Character_Scoutmaster", at, Quaternion.identity, 0);
        }
        catch (Exception e)
        {
            Plugin.Log.LogWarning($"[RollOfTheScout] 黑魔法·还魂：童军领队生成失败：{e.Message}");
            return;
        }
        if (go == null) return;
        StartCoroutine(InitMageScoutmaster(go, mage, at, chase));
    }

    private IEnumerator InitMageScoutmaster(GameObject go, Character mage, Vector3 at, float chase)
    {
        PhotonView pv = go.GetComponent<PhotonView>();
        // It waits for a PhotonView up to 12 times at 0.25 s, about 3 s, and gives up if the
        // object is destroyed meanwhile.
        for (int i = 0; pv == null && i < 12; i++)
        {
            yield return new WaitForSeconds(0.25f);
            if (go == null) yield break;
            pv = go.GetComponent<PhotonView>();
        }
        if (pv == null || mage == null || mage.photonView == null) yield break;

        // The scoutmaster is warped on every client to the same spawn point.
        pv.RPC("WarpPlayerRPC", RpcTarget.All, at, false);
        // The chase is only started for a positive mage ViewID.
        if (mage.photonView.ViewID > 0)
            pv.RPC("RPCA_SetCurrentTarget", RpcTarget.All, mage.photonView.ViewID, chase);
    }

    private static List<WeightedItem> BuildExplorerPool()
    {
        return new List<WeightedItem>
        {
            new WeightedItem("RopeSpool", ModConfig.Explorer.RopeSpoolWeight.Value),
            new WeightedItem("ClimbingSpike", ModConfig.Explorer.ClimbingSpikeWeight.Value),
            new WeightedItem("ScoutCookies", ModConfig.Explorer.ScoutCookiesWeight.Value),
            new WeightedItem("ChainShooter", ModConfig.Explorer.ChainShooterWeight.Value),
            new WeightedItem("RescueHook", ModConfig.Explorer.RescueHookWeight.Value),
            new WeightedItem("AntiZooka", ModConfig.Explorer.AntiZookaWeight.Value),
        };
    }

    private static List<WeightedItem> BuildDoctorPool()
    {
        return new List<WeightedItem>
        {
            new WeightedItem("Bandages", ModConfig.Doctor.BandagesWeight.Value),
            new WeightedItem("MedicinalRoot", ModConfig.Doctor.MedicinalRootWeight.Value),
            new WeightedItem("FirstAidKit", ModConfig.Doctor.FirstAidKitWeight.Value),
            new WeightedItem("Cure-All", ModConfig.Doctor.CureAllWeight.Value),
            new WeightedItem("HealingPuffShroom", ModConfig.Doctor.HealingPuffShroomWeight.Value),
        };
    }

    private static List<WeightedItem> BuildLogisticianBackpackPool()
    {
        return new List<WeightedItem>
        {
            new WeightedItem("Backpack", ModConfig.Logistician.BackpackWeight.Value),
            new WeightedItem("Jetpack", ModConfig.Logistician.JetpackWeight.Value),
        };
    }

    // 夜晚抵消寒冷：夜寒天阶的夜晚里，未到第 3 个进度点前，定时给存活玩家加炎热。
    private void DoNightColdOffset(List<Character> characters)
    {
        if (!ModConfig.General.NightHeatEnabled.Value)
        {
            _nightHeatTimer = 0f;
            _nightHeatLogged = false;
            return;
        }
        float interval = ModConfig.General.NightHeatIntervalSeconds.Value;
        float amount = ModConfig.General.NightHeatAmount.Value;
        if (interval <= 0f || amount <= 0f)
        {
            _nightHeatTimer = 0f;
            _nightHeatLogged = false;
            return;
        }
        DayNightManager dayNight = DayNightManager.instance;
        if (dayNight == null) return;
        // isDay of 0.5 or more counts as day.
        if (dayNight.isDay >= 0.5f)
        {
            _nightHeatTimer = 0f;
            _nightHeatLogged = false;
            return;
        }
        if (!Ascents.isNightCold)
        {
            _nightHeatTimer = 0f;
            _nightHeatLogged = false;
            return;
        }
        MountainProgressHandler progress = Singleton<MountainProgressHandler>.Instance;
        // With no progress handler, heat still applies; only a handler reporting point 3 or later
        // stops it.
        if (progress != null && progress.maxProgressPointReached >= 3)
        {
            _nightHeatTimer = 0f;
            _nightHeatLogged = false;
            return;
        }

        _nightHeatTimer += Time.deltaTime;
        if (_nightHeatTimer < interval) return;
        // The timer restarts at zero instead of subtracting the interval, so any overshoot is
        // dropped.
        _nightHeatTimer = 0f;

        int count = 0;
        foreach (Character c in characters)
        {
            if (c == null || c.photonView == null || IsDead(c)) continue;
            HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Hot, amount);
            count++;
        }
        if (!_nightHeatLogged)
        {
            _nightHeatLogged = true;
            // The count comes from the first tick of the night only. amount is a fraction; 0.05 is
            // logged as +5.
            Plugin.Log.LogInfo($"[RollOfTheScout] 夜晚抵消寒冷：夜晚（天阶 {Ascents.currentAscent}）开始，每 {interval:0.#} 秒为 {count} 名存活玩家 +{amount * 100f:0.#} 炎热。");
        }
    }

    // 死亡/复活沿链：定时比较每名登记角色的真实死亡与骷髅状态，在沿变时触发各职业效果。
    private void PollClosedLoop(List<Character> characters)
    {
        _pollTimer += Time.deltaTime;
        // The poll interval is at least 0.1 s.
        float interval = Mathf.Max(0.1f, ModConfig.General.PollInterval.Value);
        if (_pollTimer < interval) return;
        _pollTimer = 0f;

        // Class presence is read once per poll and used for every character in it.
        bool hasDoctor = _ledger.HasClassInRoom(ClassType.Doctor);
        bool hasNecromancer = _ledger.HasClassInRoom(ClassType.Necromancer);
        bool hasFirefighter = _ledger.HasClassInRoom(ClassType.Firefighter);
        bool hasM = _ledger.HasClassInRoom(ClassType.M);
        bool hasGunner = _ledger.HasClassInRoom(ClassType.Gunner);
        bool hasMiles = _ledger.HasClassInRoom(ClassType.MilesSoul);
        bool hasAstronaut = _ledger.HasClassInRoom(ClassType.Astronaut);

        // 先找出本轮死亡/复活的领袖（沿用上一轮的死亡记录）。
        List<Character> leadersDied = null;
        List<Character> leadersRevived = null;
        foreach (Character c in characters)
        {
            PhotonView pv = c.photonView;
            if (pv == null || pv.Owner == null) continue;
            string id = _ledger.IdOf(c);
            if (string.IsNullOrEmpty(id) || !_wasDead.TryGetValue(id, out bool wasDead)) continue;
            if (_ledger.GetClass(c) != ClassType.Leader) continue;
            bool dead = IsTrueDead(c);
            if (!wasDead && dead)
            {
                if (leadersDied == null) leadersDied = new List<Character>();
                leadersDied.Add(c);
            }
            else if (wasDead && !dead)
            {
                if (leadersRevived == null) leadersRevived = new List<Character>();
                leadersRevived.Add(c);
            }
        }
        if (leadersDied != null)
            foreach (Character leader in leadersDied)
                ApplyMorale(leader);

        foreach (Character c in characters)
        {
            PhotonView pv = c.photonView;
            if (pv == null || pv.Owner == null) continue;
            string id = _ledger.IdOf(c);
            if (string.IsNullOrEmpty(id)) continue;

            bool dead = IsTrueDead(c);
            bool wasDead = _wasDead.TryGetValue(id, out bool prevDead) && prevDead;
            bool skeleton = IsSkeleton(c);
            bool wasSkeleton = _wasSkeleton.TryGetValue(id, out bool prevSkeleton) && prevSkeleton;

            // A character seen for the first time has no entry yet, so this poll only records its
            // baseline and fires no death or revive effects. A player who is already dead when
            // first seen counts as a baseline, not a death.
            if (_wasDead.ContainsKey(id))
            {
                if (!wasDead && dead)
                {
                    if (hasDoctor) ApplyEmpathy();
                    if (hasNecromancer) ApplyNecromancerDeath();
                    // A death counts as a skeleton's if either the previous poll or this one saw a
                    // skeleton. Only human deaths petrify firefighters.
                    if (hasFirefighter) ApplyFirefighterDuty(wasSkeleton || skeleton);
                    if (hasMiles) ApplyMilesDeath();
                    if (_ledger.GetClass(c) == ClassType.Qu) SpawnQuCookedWorm(c);
                    if (_ledger.GetClass(c) == ClassType.ChaosEnderman) SpawnChaosEndermanCorpseFungus(c);
                    CaptureOnDeath(c, "死亡记录");
                }
                else if (wasDead && !dead)
                {
                    bool asSkeleton = IsSkeleton(c);
                    // HashSet.Add is true only the first time for an id. A skeleton revive
                    // short-circuits before Add, so it never uses up the one free human revive.
                    bool firstHumanRevive = !asSkeleton && _necromancerFirstHumanRevive.Add(id);
                    if (hasNecromancer)
                    {
                        if (firstHumanRevive)
                            Plugin.Log.LogInfo($"[RollOfTheScout] 亡灵：{Nick(c)} 本局首次复活为人类，不计入死灵法师诅咒增加。");
                        else
                            ApplyNecromancerRevive(asSkeleton);
                    }
                    RestoreOnRevive(c);
                }
            }

            _wasDead[id] = dead;
            _wasSkeleton[id] = skeleton;
            TickPetrifyRestore(c, id);
            TickInitialCurseGrant(c, id);
        }

        // Morale is reverted only after every baseline has been updated. A leader who died and
        // revived between two polls triggers neither list.
        if (leadersRevived != null)
            foreach (Character leader in leadersRevived)
                RevertMorale(leader);
        TickMoraleReverts();

        if (hasM) PollSuffer(characters);
        if (hasGunner) PollGunnerInjury(characters);
        if (hasAstronaut) PollAstronautExtraStatus(characters);

        // 共情：冷却期内跳过，不叠加。
        void ApplyEmpathy()
        {
            float damage = ModConfig.Doctor.EmpathyDamage.Value;
            float cooldown = ModConfig.Doctor.EmpathyCooldown.Value;
            foreach (Character doc in characters)
            {
                if (_ledger.GetClass(doc) != ClassType.Doctor) continue;
                string docId = _ledger.IdOf(doc);
                // The cooldown is tracked only when it is positive and the doctor has an id. A
                // doctor without an id takes damage on every death.
                if (cooldown > 0f && !string.IsNullOrEmpty(docId) &&
                    _empathyCooldownUntil.TryGetValue(docId, out float until) && Time.time < until)
                {
                    Plugin.Log.LogInfo($"[RollOfTheScout] 共情：{Nick(doc)} 处于冷却中（剩 {until - Time.time:0.#}s），本次不再受到损伤。");
                    continue;
                }
                HostApi.ApplyStatus(doc, CharacterAfflictions.STATUSTYPE.Injury, damage);
                if (cooldown > 0f && !string.IsNullOrEmpty(docId))
                    _empathyCooldownUntil[docId] = Time.time + cooldown;
                Plugin.Log.LogInfo($"[RollOfTheScout] 共情：{Nick(doc)} 因队友死亡 +{damage} 损伤");
            }
        }

        void ApplyNecromancerDeath()
        {
            float curseReduce = ModConfig.Necromancer.DeathCurseReduce.Value;
            float extraStamina = ModConfig.Necromancer.DeathExtraStamina.Value;
            foreach (Character necro in characters)
            {
                if (_ledger.GetClass(necro) != ClassType.Necromancer) continue;
                if (curseReduce != 0f)
                    HostApi.ApplyStatus(necro, CharacterAfflictions.STATUSTYPE.Curse, -curseReduce);
                if (extraStamina != 0f)
                    HostApi.BoostExtraStamina(necro, extraStamina);
                Plugin.Log.LogInfo($"[RollOfTheScout] 亡灵：{Nick(necro)} 因有玩家死亡 诅咒-{curseReduce * 100f:0.#}、额外体力+{extraStamina * 100f:0.#}");
            }
        }

        // 尽职尽责：只对人类玩家的死亡生效。
        void ApplyFirefighterDuty(bool deadWasSkeleton)
        {
            if (deadWasSkeleton) return;
            float petrify = ModConfig.Firefighter.DutyPetrify.Value;
            if (petrify <= 0f) return;
            float cooldown = ModConfig.Firefighter.DutyCooldownSeconds.Value;
            foreach (Character ff in characters)
            {
                if (_ledger.GetClass(ff) != ClassType.Firefighter) continue;
                string ffId = _ledger.IdOf(ff);
                if (string.IsNullOrEmpty(ffId)) continue;
                if (cooldown > 0f && _dutyCooldownUntil.TryGetValue(ffId, out float until) && Time.time < until)
                    continue;
                // The cooldown is stamped before petrify is applied; with cooldown 0 every human
                // death petrifies.
                if (cooldown > 0f)
                    _dutyCooldownUntil[ffId] = Time.time + cooldown;
                HostApi.ApplyStatus(ff, CharacterAfflictions.STATUSTYPE.Petrify, petrify);
                Plugin.Log.LogInfo($"[RollOfTheScout] 尽职尽责：{Nick(ff)} 因有人类玩家死亡 石化+{petrify * 100f:0.#}");
            }
        }

        void ApplyNecromancerRevive(bool asSkeleton)
        {
            // The curse may be negative, and the log prints its sign.
            float curse = asSkeleton
                ? ModConfig.Necromancer.ReviveSkeletonCurse.Value
                : ModConfig.Necromancer.ReviveHumanCurse.Value;
            if (curse == 0f) return;
            foreach (Character necro in characters)
            {
                if (_ledger.GetClass(necro) != ClassType.Necromancer) continue;
                HostApi.ApplyStatus(necro, CharacterAfflictions.STATUSTYPE.Curse, curse);
                Plugin.Log.LogInfo($"[RollOfTheScout] 亡灵：{Nick(necro)} 因有玩家复活为{(asSkeleton ? "骷髅" : "人类")} 诅咒{curse * 100f:+0.#;-0.#;0}");
            }
        }

        void ApplyMilesDeath()
        {
            // Nothing happens until rule zero is unlocked or while the injury is zero or less.
            if (!MilesRuleZeroUnlocked()) return;
            float injury = ModConfig.MilesSoul.RuleZeroDeathInjury.Value;
            if (injury <= 0f) return;
            foreach (Character miles in characters)
            {
                if (_ledger.GetClass(miles) != ClassType.MilesSoul) continue;
                HostApi.ApplyStatus(miles, CharacterAfflictions.STATUSTYPE.Injury, injury);
                Plugin.Log.LogInfo($"[RollOfTheScout] 零号守则：{Nick(miles)} 因有玩家死亡 损伤+{injury * 100f:0.#}");
            }
        }
    }

    private static bool HasAnyStatus(Character character, CharacterAfflictions.STATUSTYPE[] types)
    {
        if (character == null || types == null) return false;
        for (int i = 0; i < types.Length; i++)
            if (HostApi.GetStatus(character, types[i]) > StatusPresenceEpsilon)
                return true;
        return false;
    }

    // 享受：按各负面状态的增量给 M 额外体力；其他角色只更新快照。
    private void PollSuffer(List<Character> characters)
    {
        float multiplier = ModConfig.M.SufferMultiplier.Value;
        foreach (Character c in characters)
        {
            string id = _ledger.IdOf(c);
            if (string.IsNullOrEmpty(id)) continue;
            bool isM = _ledger.GetClass(c) == ClassType.M;

            // The first sighting, or a snapshot whose length no longer matches SufferTypes, only
            // records current values and gives no boost. Non-M characters are tracked too, so
            // gains are always measured from the last poll.
            if (!_sufferSnapshot.TryGetValue(id, out float[] snapshot) || snapshot == null ||
                snapshot.Length != SufferTypes.Length)
            {
                snapshot = new float[SufferTypes.Length];
                for (int i = 0; i < SufferTypes.Length; i++)
                    snapshot[i] = HostApi.GetStatus(c, SufferTypes[i]);
                _sufferSnapshot[id] = snapshot;
                continue;
            }

            float gained = 0f;
            for (int i = 0; i < SufferTypes.Length; i++)
            {
                float now = HostApi.GetStatus(c, SufferTypes[i]);
                float delta = now - snapshot[i];
                // Only increases count, but the snapshot still follows decreases. For example,
                // with one status going 0.10 to 0.25 and another 0.30 to 0.20, gained is 0.15;
                // with multiplier 2 the boost is 0.3.
                if (delta > 0f) gained += delta;
                snapshot[i] = now;
            }
            if (isM && multiplier > 0f && gained > 0f)
            {
                float boost = gained * multiplier;
                HostApi.BoostExtraStamina(c, boost);
                Plugin.Log.LogInfo($"[RollOfTheScout] 享受：{Nick(c)} 受到负面状态 额外体力+{boost * 100f:0.#}");
            }
        }
    }

    // 不屈（探险者）：昏迷（未真实死亡）时清除全部负面状态，本局限一次。
    private void TryUnbroken(Character explorer, string id)
    {
        // The skip message is logged once per id, and only while the explorer is passed out but
        // not dead.
        if (_unbrokenUsed.Contains(id))
        {
            if (explorer.data != null && explorer.data.fullyPassedOut && !explorer.data.dead &&
                _unbrokenSkipLogged.Add(id))
                Plugin.Log.LogInfo($"[RollOfTheScout] 不屈：{Nick(explorer)} 本局已用过，不再触发（[{id}]）。");
            return;
        }
        CharacterData data = explorer.data;
        if (data == null) return;
        if (data.dead) return;
        if (!data.fullyPassedOut) return;

        // The id is marked before clearing, and nothing here removes it, so this fires at most
        // once per id per _unbrokenUsed lifetime.
        _unbrokenUsed.Add(id);
        HostApi.ClearAllNegativeStatuses(explorer);
        Plugin.Log.LogInfo($"[RollOfTheScout] 不屈：{Nick(explorer)} 昏迷 → 已清除全部负面状态（本局限一次，已用掉，[{id}]）；本局已用掉不屈的玩家数：{_unbrokenUsed.Count}。");
    }

    // 士气：领袖死亡时，其余存活玩家受罚，并记下受罚前的诅咒与石化值。
    private void ApplyMorale(Character leader)
    {
        float curse = ModConfig.Leader.MoraleCurseAmount.Value;
        float extraStamina = ModConfig.Leader.MoraleExtraStamina.Value;
        float petrify = ModConfig.Leader.MoralePetrifyAmount.Value;
        // Each call replaces the previous targets and before-values, so only the last leader's
        // records survive when several leaders die in one poll.
        _moraleTargets.Clear();
        _moraleCurseBefore.Clear();
        _moralePetrifyBefore.Clear();
        foreach (Character c in HostApi.GetActiveCharacters())
        {
            if (c == leader || IsDead(c)) continue;
            string id = _ledger.IdOf(c);
            if (string.IsNullOrEmpty(id)) continue;
            // The before-values are read before the penalty is applied, and only for amounts above
            // zero.
            if (curse > 0f)
                _moraleCurseBefore[id] = HostApi.GetStatus(c, CharacterAfflictions.STATUSTYPE.Curse);
            if (petrify > 0f)
                _moralePetrifyBefore[id] = HostApi.GetPetrify(c);
            if (curse > 0f)
                HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Curse, curse);
            if (extraStamina != 0f)
                HostApi.BoostExtraStamina(c, extraStamina);
            if (petrify > 0f)
                HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Petrify, petrify);
            GrantSprint(c, "士气", true, -1f);
            _moraleTargets.Add(id);
        }
        Plugin.Log.LogInfo($"[RollOfTheScout] 士气：领袖 {Nick(leader)} 死亡，{_moraleTargets.Count} 名存活玩家受罚。");
    }
}
