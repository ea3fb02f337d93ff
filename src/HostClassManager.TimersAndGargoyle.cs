/*
 * Runs every class's periodic effects on the host. TickTimers gets the character list once per
 * call and adds Time.deltaTime to many independent timer fields. When a timer reaches its
 * configured interval, it resets to zero and applies one effect to each character whose ledger
 * class matches. Most blocks ignore the general Enabled switch, but TickGargoyle at the end checks
 * both General.Enabled and Gargoyle.Enabled first. Per-character state is kept in dictionaries
 * keyed by the ledger id: the hamster sprint guard times and the gargoyle state objects. After the
 * timed blocks, the same list is passed to the other class Tick methods in a fixed order.
 */
using System.Collections.Generic;
using Peak.Afflictions;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScout
{
    public sealed partial class HostClassManager
    {
        

        // ---------- 周期任务 ----------

        private void TickTimers(List<Character> characters)
        {
            // Frame time is read once and added to every timer below, so all timers advance
            // together. A 1-second timer fires on the first call where the summed frame times
            // reach 1, which is roughly the 60th call at 60 fps. Each timer is reset to 0 rather
            // than reduced by its interval, so any overshoot past the interval is dropped.
            float dt = Time.deltaTime;

            // Pending chaos drop clears are handled before any class effect in this call.
            ProcessChaosPendingDropClears();

            // 探险家
            if (_ledger.HasClassInRoom(ClassType.Explorer))
            {
                // The Explorer unbroken check has no timer and runs on every call for each
                // explorer, but only when the ledger reports an explorer in the room.
                foreach (Character ch in characters)
                {
                    // Characters of any other class are skipped; this same filter opens every
                    // per-class loop in this method.
                    if (_ledger.GetClass(ch) != ClassType.Explorer) continue;
                    string id = _ledger.IdOf(ch);
                    // TryUnbroken needs the ledger id, so a character the ledger cannot name is
                    // skipped rather than passed an empty id.
                    if (string.IsNullOrEmpty(id)) continue;

                    TryUnbroken(ch, id);
                }
            }

            // 探险家：基础饥饿 + 高代谢（独立于 Enabled）
            _explorerHungerTimer += dt;
            // The interval is clamped to at least 1 second, so a config value of 0 or a negative
            // value (or 0.2) becomes 1 instead of firing every frame.
            float hungerInterval = Mathf.Max(1f, ModConfig.Explorer.HungerIntervalSeconds.Value);
            if (_explorerHungerTimer >= hungerInterval)
            {
                // The timer resets even when nothing is applied below, because hunger is off or no
                // explorer is present. Turning the effect on later therefore waits for the next
                // full interval.
                _explorerHungerTimer = 0f;
                float hungerPer = ModConfig.Explorer.HungerPerTick.Value;
                // A hunger amount of 0 or less disables the effect without stopping the timer.
                if (hungerPer > 0f && _ledger.HasClassInRoom(ClassType.Explorer))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Explorer) continue;
                        if (IsDead(ch)) continue;
                        // A positive amount is added as Hunger on each living explorer every
                        // interval.
                        HostApi.ApplyStatus(ch, CharacterAfflictions.STATUSTYPE.Hunger, hungerPer);
                    }
                }
            }

            // Sprint runs on its own timer and interval, so it is not in step with the hunger tick
            // even when both intervals are equal in config.
            _explorerSprintTimer += dt;
            float sprintInterval = Mathf.Max(1f, ModConfig.Explorer.SprintIntervalSeconds.Value);
            if (_explorerSprintTimer >= sprintInterval)
            {
                _explorerSprintTimer = 0f;
                if (_ledger.HasClassInRoom(ClassType.Explorer))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Explorer) continue;
                        if (IsDead(ch)) continue;
                        // Unlike the hamster path, which passes a configured drowsy-clear amount
                        // as the last argument, this passes -1.
                        GrantSprint(ch, "高代谢", true, -1f);
                    }
                }
            }

            // 领导者：随从士气（独立于 Enabled）
            _inspireTimer += dt;
            // Leader inspire uses the same clamp-to-1-second pattern as the explorer timers.
            float inspireInterval = Mathf.Max(1f, ModConfig.Leader.InspireIntervalSeconds.Value);
            if (_inspireTimer >= inspireInterval)
            {
                _inspireTimer = 0f;
                if (_ledger.HasClassInRoom(ClassType.Leader))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Leader) continue;
                        // This loop has no IsDead filter, so dead leaders also reach DoInspire;
                        // any liveness check is left to that method.
                        DoInspire(ch);
                    }
                }
            }

            // 让我打瞌睡啊们（独立于 Enabled）
            _inspireDrowsyTimer += dt;
            // The drowsy inspire timer fires whether or not a leader is present, and loops over
            // everyone without a HasClassInRoom shortcut.
            float drowsyInterval = Mathf.Max(1f, ModConfig.Leader.InspireDrowsyIntervalSeconds.Value);
            if (_inspireDrowsyTimer >= drowsyInterval)
            {
                _inspireDrowsyTimer = 0f;
                foreach (Character ch in characters)
                {
                    if (_ledger.GetClass(ch) != ClassType.Leader) continue;
                    DoInspireDrowsy(ch);
                }
            }

            // 后勤官：空投战备物资（独立于 Enabled）
            _airdropTimer += dt;
            // Airdrop follows the same pattern. It has no room check and no IsDead filter, so
            // DoAirdrop receives every logistician, living or not.
            float airdropInterval = Mathf.Max(1f, ModConfig.Logistician.AirdropIntervalSeconds.Value);
            if (_airdropTimer >= airdropInterval)
            {
                _airdropTimer = 0f;
                foreach (Character ch in characters)
                {
                    if (_ledger.GetClass(ch) != ClassType.Logistician) continue;
                    DoAirdrop(ch);
                }
            }

            // 医生：毒药/护理周期恢复（独立于 Enabled）
            _poisonTimer += dt;
            // Doctor intervals are clamped to at least 0.5 seconds instead of the 1 second used
            // elsewhere, so the doctor effects can run twice as often.
            float poisonInterval = Mathf.Max(0.5f, ModConfig.Doctor.PoisonReduceInterval.Value);
            if (_poisonTimer >= poisonInterval)
            {
                _poisonTimer = 0f;
                if (_ledger.HasClassInRoom(ClassType.Doctor))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Doctor) continue;
                        DoPoisonReduce(ch);
                    }
                }
            }

            // Nursing has its own timer and interval, so it is not tied to the poison reduction
            // tick.
            _nursingTimer += dt;
            float nursingInterval = Mathf.Max(0.5f, ModConfig.Doctor.NursingInterval.Value);
            if (_nursingTimer >= nursingInterval)
            {
                _nursingTimer = 0f;
                if (_ledger.HasClassInRoom(ClassType.Doctor))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Doctor) continue;
                        DoNursing(ch);
                    }
                }
            }

            // 潘多拉（独立于 Enabled）
            _pandoraTimer += dt;
            // Only living Pandora characters receive a box at each interval.
            float pandoraInterval = Mathf.Max(1f, ModConfig.Pandora.BoxIntervalSeconds.Value);
            if (_pandoraTimer >= pandoraInterval)
            {
                _pandoraTimer = 0f;
                if (_ledger.HasClassInRoom(ClassType.Pandora))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Pandora) continue;
                        if (IsDead(ch)) continue;
                        DoPandora(ch);
                    }
                }
            }

            // The self-curse timer is separate from the box timer, so the two effects can run at
            // different rates.
            _pandoraCurseTimer += dt;
            float curseInterval = Mathf.Max(1f, ModConfig.Pandora.CurseIntervalSeconds.Value);
            if (_pandoraCurseTimer >= curseInterval)
            {
                _pandoraCurseTimer = 0f;
                float perCurse = ModConfig.Pandora.CurseAmount.Value;
                // A curse amount of 0 or less skips the whole block, including the log line.
                if (perCurse > 0f)
                {
                    int pandoraCount = 0;
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Pandora) continue;
                        if (IsDead(ch)) continue;
                        HostApi.ApplyStatus(ch, CharacterAfflictions.STATUSTYPE.Curse, perCurse);
                        pandoraCount++;
                    }
                    // The count is logged even when it is 0, and the amount is shown scaled by
                    // 100; for example, 0.05 is logged as 5.
                    Plugin.Log.LogInfo($"[RollOfTheScout] 潘多拉：为 {pandoraCount} 名潘多拉之子自身叠加诅咒 {perCurse * 100f:0.#} 点。");
                }
            }

            // 死灵法师：按场上骷髅数量扣除体力（独立于 Enabled）
            _necSkeletonStaminaTimer += dt;
            // Necromancer intervals are not clamped. A value of 0 or less disables the effect and
            // holds its timer at 0, so re-enabling it waits a full interval instead of firing at
            // once.
            float necStaInterval = ModConfig.Necromancer.SkeletonStaminaIntervalSeconds.Value;
            if (necStaInterval <= 0f)
            {
                _necSkeletonStaminaTimer = 0f;
            }
            else if (_necSkeletonStaminaTimer >= necStaInterval)
            {
                _necSkeletonStaminaTimer = 0f;
                // Skeleton players are counted once per firing, and the total is shared by all
                // necromancers. For example, 3 skeletons with perSkeleton 0.02 gives a delta of
                // 0.06 for each living necromancer, logged as +6.
                int skelCount = CountSkeletonPlayers(characters);
                float perSkeleton = ModConfig.Necromancer.SkeletonStaminaPer.Value;
                // Only a zero perSkeleton is rejected; a negative value passes through, and its
                // sign carries into the stamina delta.
                if (skelCount > 0 && perSkeleton != 0f)
                {
                    float delta = perSkeleton * skelCount;
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Necromancer) continue;
                        if (IsDead(ch)) continue;
                        HostApi.BoostExtraStamina(ch, delta);
                    }
                    Plugin.Log.LogInfo($"[RollOfTheScout] 亡灵：场上 {skelCount} 名骷髅玩家，为死灵法师各 +{delta * 100f:0.#} 额外体力。");
                }
            }

            // 死灵法师：按场上骷髅数量自身叠加诅咒（独立于 Enabled）
            _necSkeletonCurseTimer += dt;
            // The curse uses the same disabled-at-or-below-zero rule and per-skeleton scaling as
            // the stamina block above, but keeps its own timer.
            float necCurseInterval = ModConfig.Necromancer.SkeletonCurseIntervalSeconds.Value;
            if (necCurseInterval <= 0f)
            {
                _necSkeletonCurseTimer = 0f;
            }
            else if (_necSkeletonCurseTimer >= necCurseInterval)
            {
                _necSkeletonCurseTimer = 0f;
                int skelCount = CountSkeletonPlayers(characters);
                float perCurse = ModConfig.Necromancer.SkeletonCursePer.Value;
                if (skelCount > 0 && perCurse != 0f)
                {
                    float delta = perCurse * skelCount;
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Necromancer) continue;
                        if (IsDead(ch)) continue;
                        HostApi.ApplyStatus(ch, CharacterAfflictions.STATUSTYPE.Curse, delta);
                    }
                    // The signed format string prints a leading + or - depending on the sign of
                    // delta, so a negative setting that lifts curse is logged correctly.
                    Plugin.Log.LogInfo($"[RollOfTheScout] 亡灵：场上 {skelCount} 名骷髅玩家，为死灵法师各 {delta * 100f:+0.#;-0.#;0} 诅咒。");
                }
            }

            // 死灵法师：周围/半径内骷髅玩家诅咒（独立于 Enabled）
            _necAuraTimer += dt;
            // The aura has its own timer, so its interval can differ from both skeleton-count
            // effects.
            float auraInterval = ModConfig.Necromancer.AuraIntervalSeconds.Value;
            if (auraInterval <= 0f)
            {
                _necAuraTimer = 0f;
            }
            else if (_necAuraTimer >= auraInterval)
            {
                _necAuraTimer = 0f;
                if (_ledger.HasClassInRoom(ClassType.Necromancer))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Necromancer) continue;
                        if (IsDead(ch)) continue;
                        DoNecromancerAura(ch);
                    }
                }
            }

            // 死灵法师：周围/半径内骷髅玩家无敌（独立计时）
            _necAuraInvincibleTimer += dt;
            // Invincibility runs on a timer separate from the curse aura, so the two can tick at
            // different rates.
            float invincibleInterval = ModConfig.Necromancer.AuraSkeletonInvincibleIntervalSeconds.Value;
            if (invincibleInterval <= 0f)
            {
                _necAuraInvincibleTimer = 0f;
            }
            else if (_necAuraInvincibleTimer >= invincibleInterval)
            {
                _necAuraInvincibleTimer = 0f;
                if (_ledger.HasClassInRoom(ClassType.Necromancer))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Necromancer) continue;
                        if (IsDead(ch)) continue;
                        GrantNecromancerAuraInvincibility(ch);
                    }
                }
            }

            // 蛮人：毒气/蘑菇孢子抵消（独立于 Enabled）
            _savageCleanseTimer += dt;
            // The cleanse interval is clamped to at least 1 second, like the other clamped timers.
            float cleanseInterval = Mathf.Max(1f, ModConfig.Savage.CleanseIntervalSeconds.Value);
            if (_savageCleanseTimer >= cleanseInterval)
            {
                _savageCleanseTimer = 0f;
                float poison   = ModConfig.Savage.CleansePoison.Value;
                float spores   = ModConfig.Savage.CleanseSpores.Value;
                // The block runs if either amount is positive. An amount of 0 or less becomes a
                // delta of 0 instead of being negated. For example, poison 0.1 and spores 0 gives
                // the pair (-0.1, 0).
                if (poison > 0f || spores > 0f)
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Savage) continue;
                        if (IsDead(ch)) continue;
                        var poisonDelta = poison > 0f ? -poison : 0f;
                        var sporesDelta = spores > 0f ? -spores : 0f;
                        // Both reductions are sent in one call as a pair, not as two separate
                        // ApplyStatus calls.
                        HostApi.ApplyStatusPair(ch,
                            CharacterAfflictions.STATUSTYPE.Poison, poisonDelta,
                            CharacterAfflictions.STATUSTYPE.Spores,  sporesDelta);
                    }
                }
            }

            // 蛮人送香蕉（独立计时）
            _savageBananaTimer += dt;
            float bananaInterval = Mathf.Max(1f, ModConfig.Savage.BananaIntervalSeconds.Value);
            if (_savageBananaTimer >= bananaInterval)
            {
                _savageBananaTimer = 0f;
                // A negative banana count is clamped to 0, which then skips the grant, as an empty
                // item name also does.
                int bananaCount = Mathf.Max(0, ModConfig.Savage.BananaCount.Value);
                string bananaItem = ModConfig.Savage.BananaItem.Value;
                if (bananaCount > 0 && !string.IsNullOrEmpty(bananaItem))
                {
                    if (_ledger.HasClassInRoom(ClassType.Savage))
                    {
                        foreach (Character ch in characters)
                        {
                            if (_ledger.GetClass(ch) != ClassType.Savage) continue;
                            if (IsDead(ch)) continue;
                            GrantSavageBananas(ch, bananaItem, bananaCount);
                        }
                    }
                }
            }

            // 享受（M）：按间隔检测，无任何特定负面状态时失去额外体力（独立于 Enabled）
            _mDrainTimer += dt;
            // Both values are read on every call. The timer is reset only when the block fires, so
            // while either value is 0 or less the timer keeps growing. Once both become positive,
            // the check fires on the very next call.
            float cleanInterval = ModConfig.M.CleanIntervalSeconds.Value;
            float deduct        = ModConfig.M.CleanDeduct.Value;

            if (cleanInterval > 0f && deduct > 0f && _mDrainTimer >= cleanInterval)
            {
                _mDrainTimer = 0f;

                foreach (Character ch in characters)
                {
                    if (_ledger.GetClass(ch) != ClassType.M) continue;
                    if (IsDead(ch)) continue;
                    // Only a living M character with none of the SufferTypes statuses loses
                    // stamina; having any one of them spares the character for that interval.
                    if (HasAnyStatus(ch, SufferTypes)) continue;

                    // The configured deduction is passed as a negative extra-stamina boost; for
                    // example, 0.1 is logged as -10.
                    HostApi.BoostExtraStamina(ch, -deduct);
                    Plugin.Log.LogInfo($"[RollOfTheScout] 享受：{Nick(ch)} 检测时无任何特定负面状态，额外体力-{deduct * 100f:0.#}");
                }
            }

            // 享受（M）：全程周期递减负面状态（独立于 Enabled）
            _mToleranceTimer += dt;
            float tolInterval = ModConfig.M.ToleranceIntervalSeconds.Value;
            float tolReduce   = ModConfig.M.ToleranceReduce.Value;
            // Tolerance adds its own enabled switch to the same read-every-call rule. While it is
            // off, its timer also keeps accumulating until it next fires.
            if (ModConfig.M.ToleranceEnabled.Value && tolInterval > 0f && tolReduce > 0f && _mToleranceTimer >= tolInterval)
            {
                _mToleranceTimer = 0f;

                foreach (Character ch in characters)
                {
                    if (_ledger.GetClass(ch) != ClassType.M) continue;
                    if (IsDead(ch)) continue;

                    // Each status in ToleranceTypes is reduced by the same tolReduce amount on
                    // each interval.
                    foreach (var st in ToleranceTypes)
                    {
                        if (st == CharacterAfflictions.STATUSTYPE.Thorns)
                        {
                            // Thorns is reduced through TrySubtractStatusLocalOnly instead of a
                            // negative ApplyStatus.
                            HostApi.TrySubtractStatusLocalOnly(ch, st, tolReduce);
                            // The continue keeps Thorns from also receiving the negative
                            // ApplyStatus below.
                            continue;
                        }
                        HostApi.ApplyStatus(ch, st, -tolReduce);
                    }
                    Plugin.Log.LogInfo($"[RollOfTheScout] 耐受：{Nick(ch)} 特定负面状态-{tolReduce * 100f:0.#}");
                }
            }

            // 侦察兵：群体增益，四档独立计时器（独立于 Enabled）
            float groupRadius = Mathf.Max(0f, ModConfig.Scout.GroupRadius.Value);
            // The scout tiers take their timers by ref, so the helpers advance and reset these
            // fields. The integer argument 0, 1 or 2 selects the tier. The solo pair passes its
            // config values unchanged, while the other tiers pass their reductions negated.
            FireScoutTierPair(characters, ref _scoutSoloTimer,
                ModConfig.Scout.SoloIntervalSeconds.Value, 0, groupRadius,
                CharacterAfflictions.STATUSTYPE.Injury, ModConfig.Scout.SoloInjury.Value,
                CharacterAfflictions.STATUSTYPE.Hunger, ModConfig.Scout.SoloHunger.Value);
            // The peer tier splits injury and hunger into two helper calls, each with its own
            // timer and interval.
            FireScoutTierStatus(characters, ref _scoutPeerInjuryTimer,
                ModConfig.Scout.PeerInjuryIntervalSeconds.Value, 1, groupRadius,
                CharacterAfflictions.STATUSTYPE.Injury, -ModConfig.Scout.PeerInjuryReduce.Value);
            FireScoutTierStatus(characters, ref _scoutPeerHungerTimer,
                ModConfig.Scout.PeerHungerIntervalSeconds.Value, 1, groupRadius,
                CharacterAfflictions.STATUSTYPE.Hunger, -ModConfig.Scout.PeerHungerReduce.Value);
            // The ally tier follows the same split as the peer tier, using tier index 2.
            FireScoutTierStatus(characters, ref _scoutAllyInjuryTimer,
                ModConfig.Scout.AllyInjuryIntervalSeconds.Value, 2, groupRadius,
                CharacterAfflictions.STATUSTYPE.Injury, -ModConfig.Scout.AllyInjuryReduce.Value);
            FireScoutTierStatus(characters, ref _scoutAllyHungerTimer,
                ModConfig.Scout.AllyHungerIntervalSeconds.Value, 2, groupRadius,
                CharacterAfflictions.STATUSTYPE.Hunger, -ModConfig.Scout.AllyHungerReduce.Value);
            // The stamina tier has its own timer field but reads the ally hunger interval setting.
            FireScoutTierStamina(characters, ref _scoutAllyStaminaTimer,
                ModConfig.Scout.AllyHungerIntervalSeconds.Value, 2, groupRadius,
                ModConfig.Scout.AllyExtraStamina.Value);

            // 舞者（独立于 Enabled）
            _dancerDanceTimer += dt;
            // The dancer interval is not clamped. At 0 or less the block is skipped, but the timer
            // still accumulates.
            float dancerFrenzyInterval = ModConfig.Dancer.FrenzyIntervalSeconds.Value;
            // The warning is sent once per cycle, when the time left drops to
            // BackflipWarnLeadSeconds or less. With an interval of 30 and a lead of 3, it fires
            // when the timer reaches 27. If the interval is at or below the lead, the warning
            // comes on the first call after each reset.
            if (dancerFrenzyInterval > 0f && !_dancerFrenzyWarned
                && dancerFrenzyInterval - _dancerDanceTimer <= BackflipWarnLeadSeconds)
            {
                // The flag is set even if no dancer is in the room, so the warning is not retried
                // later in the same cycle.
                _dancerFrenzyWarned = true;
                if (_ledger.HasClassInRoom(ClassType.Dancer))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Dancer) continue;
                        if (IsDead(ch)) continue;
                        ShowToastTargeted(ch, BackflipWarnText);
                    }
                }
            }
            // The warned flag is cleared only here, when the cycle completes, so the next cycle
            // can warn again.
            if (dancerFrenzyInterval > 0f && _dancerDanceTimer >= dancerFrenzyInterval)
            {
                _dancerDanceTimer = 0f;
                _dancerFrenzyWarned = false;
                if (_ledger.HasClassInRoom(ClassType.Dancer))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Dancer) continue;
                        if (IsDead(ch)) continue;
                        ForceBackflip(ch, "狂热舞者");
                    }
                }
            }

            // 待皓（独立于 Enabled）
            _daihaoVoiceTimer += dt;
            float daihaoVoiceInterval = ModConfig.Daihao.VoiceIntervalSeconds.Value;
            // Voice stamina is disabled by an interval of 0 or less, and its timer still
            // accumulates meanwhile.
            if (daihaoVoiceInterval > 0f && _daihaoVoiceTimer >= daihaoVoiceInterval)
            {
                _daihaoVoiceTimer = 0f;
                float voiceStamina = ModConfig.Daihao.VoiceStamina.Value;
                if (voiceStamina > 0f)
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Daihao) continue;
                        if (IsDead(ch)) continue;
                        // Only a living Daihao character who is speaking at the moment of the tick
                        // gains stamina; speech between ticks does not count.
                        if (!IsActuallySpeaking(ch)) continue;
                        HostApi.BoostExtraStamina(ch, voiceStamina);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 喂喂喂：{Nick(ch)} 正在讲话，+{voiceStamina * 100f:0.#} 额外体力。");
                    }
                }
            }

            _daihaoSlipTimer += dt;
            float daihaoSlipInterval = ModConfig.Daihao.SlipIntervalSeconds.Value;
            // The slip warning uses the same warn-once-then-fire pattern as the dancer, with its
            // own flag and timer.
            if (daihaoSlipInterval > 0f && !_daihaoSlipWarned
                && daihaoSlipInterval - _daihaoSlipTimer <= BackflipWarnLeadSeconds)
            {
                _daihaoSlipWarned = true;
                if (_ledger.HasClassInRoom(ClassType.Daihao))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Daihao) continue;
                        if (IsDead(ch)) continue;
                        ShowToastTargeted(ch, BackflipWarnText);
                    }
                }
            }
            // The slip flag is reset together with the timer so the next slip cycle can warn
            // again.
            if (daihaoSlipInterval > 0f && _daihaoSlipTimer >= daihaoSlipInterval)
            {
                _daihaoSlipTimer = 0f;
                _daihaoSlipWarned = false;
                if (_ledger.HasClassInRoom(ClassType.Daihao))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Daihao) continue;
                        if (IsDead(ch)) continue;
                        ForceBackflip(ch, "脚滑");
                    }
                }
            }

            _daihaoEggTimer += dt;
            float daihaoEggInterval = ModConfig.Daihao.ProductionEggIntervalSeconds.Value;
            // An empty ProductionItem setting skips the grant, but the egg timer is still reset.
            if (daihaoEggInterval > 0f && _daihaoEggTimer >= daihaoEggInterval)
            {
                _daihaoEggTimer = 0f;
                string eggItem = ModConfig.Daihao.ProductionItem.Value;
                if (!string.IsNullOrEmpty(eggItem))
                {
                    if (_ledger.HasClassInRoom(ClassType.Daihao))
                    {
                        foreach (Character ch in characters)
                        {
                            if (_ledger.GetClass(ch) != ClassType.Daihao) continue;
                            if (IsDead(ch)) continue;
                            GrantDaihaoEgg(ch, eggItem);
                        }
                    }
                }
            }

            _daihaoEggStaminaTimer += dt;
            float daihaoEggStaminaInterval = ModConfig.Daihao.ProductionStaminaIntervalSeconds.Value;
            // This block reads the same ProductionItem setting as the egg grant. Stamina is given
            // only to a Daihao character whose inventory holds that item at the moment of the
            // check.
            if (daihaoEggStaminaInterval > 0f && _daihaoEggStaminaTimer >= daihaoEggStaminaInterval)
            {
                _daihaoEggStaminaTimer = 0f;
                float eggStamina = ModConfig.Daihao.ProductionStamina.Value;
                string eggItem = ModConfig.Daihao.ProductionItem.Value;
                if (eggStamina > 0f && !string.IsNullOrEmpty(eggItem))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Daihao) continue;
                        if (IsDead(ch)) continue;
                        if (!HasItemInInventory(ch, eggItem)) continue;
                        HostApi.BoostExtraStamina(ch, eggStamina);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 生产：{Nick(ch)} 物品栏中有{eggItem}，+{eggStamina * 100f:0.#} 额外体力。");
                    }
                }
            }

            // 我们全都是（独立于 Enabled）
            _daihaoAllSameTimer += dt;
            float daihaoAllInterval = ModConfig.Daihao.AllSameIntervalSeconds.Value;
            if (daihaoAllInterval > 0f && _daihaoAllSameTimer >= daihaoAllInterval)
            {
                _daihaoAllSameTimer = 0f;
                float allSameReduce = ModConfig.Daihao.AllSameInjuryReduce.Value;
                float allSameRadius = ModConfig.Daihao.AllSameRadius.Value;
                // Both the reduction and the radius must be positive; a radius of 0 or less
                // disables the effect.
                if (allSameReduce > 0f && allSameRadius > 0f && _ledger.HasClassInRoom(ClassType.Daihao))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Daihao) continue;
                        if (IsDead(ch)) continue;
                        // Only other Daihao characters inside the radius are counted, and the
                        // reduction scales with that count.
                        int others = CountOtherDaihaoInRadius(ch, allSameRadius);
                        if (others > 0)
                        {
                            // For example, a reduction of 0.05 with 2 others nearby removes 0.1
                            // Injury, logged as -10.
                            float total = allSameReduce * others;
                            HostApi.ApplyStatus(ch, CharacterAfflictions.STATUSTYPE.Injury, -total);
                            Plugin.Log.LogInfo($"[RollOfTheScout] 我们全都是：{Nick(ch)} 半径 {allSameRadius:0.#} 米内有 {others} 名其他待皓，"
                                + $"-{total * 100f:0.#} 损伤。");
                        }
                    }
                }
            }

            // 圣人：教大家（独立于 Enabled）
            _saintTeachTimer += dt;
            // Saint teach is clamped to at least 1 second and runs only for living saints.
            float saintTeachInterval = Mathf.Max(1f, ModConfig.Saint.TeachIntervalSeconds.Value);
            if (_saintTeachTimer >= saintTeachInterval)
            {
                _saintTeachTimer = 0f;
                if (_ledger.HasClassInRoom(ClassType.Saint))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Saint) continue;
                        if (IsDead(ch)) continue;
                        DoSaintTeach(ch);
                    }
                }
            }

            // 完美主义（独立于 Enabled）
            _saintPerfectionTimer += dt;
            float saintPerfInterval = Mathf.Max(1f, ModConfig.Saint.PerfectionIntervalSeconds.Value);
            if (_saintPerfectionTimer >= saintPerfInterval)
            {
                _saintPerfectionTimer = 0f;
                float saintPerfSta = ModConfig.Saint.PerfectionStamina.Value;
                // Only a zero perfection amount is rejected, so a negative setting reaches
                // BoostExtraStamina unchanged.
                if (saintPerfSta != 0f)
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Saint) continue;
                        if (IsDead(ch)) continue;
                        HostApi.BoostExtraStamina(ch, saintPerfSta);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 完美主义：{Nick(ch)} 额外体力+{saintPerfSta * 100f:0.#}");
                    }
                }
            }

            // 圣人：就这？（独立于 Enabled）
            _saintFallTimer += dt;
            float saintFallInterval = ModConfig.Saint.FallIntervalSeconds.Value;
            // The fall poll is disabled by an interval of 0 or less. PollSaintFall receives the
            // whole character list rather than one saint at a time.
            if (saintFallInterval > 0f && _saintFallTimer >= saintFallInterval)
            {
                _saintFallTimer = 0f;
                PollSaintFall(characters);
            }

            // 大厨/伙夫：炉灶 + 暖手（独立于 Enabled）
            _chefStoveTimer += dt;
            float chefStoveInterval = ModConfig.MasterChef.StoveIntervalSeconds.Value;
            if (chefStoveInterval > 0f && _chefStoveTimer >= chefStoveInterval)
            {
                _chefStoveTimer = 0f;
                // The stove count is clamped to at least 1, so a setting of 0 or less still grants
                // one stove per interval.
                int chefStoveCount = Mathf.Max(1, ModConfig.MasterChef.StoveCountPerInterval.Value);
                foreach (Character ch in characters)
                {
                    if (_ledger.GetClass(ch) != ClassType.MasterChef) continue;
                    if (IsDead(ch)) continue;
                    // GrantStove is called once per counted stove. With a count of 3, a chef
                    // receives three separate grants each interval.
                    for (int _ = 0; _ < chefStoveCount; _++)
                        GrantStove(ch, "自带厨具");
                }
            }
            _chefHeatTimer += dt;
            float chefHeatInterval = ModConfig.MasterChef.HandWarmerIntervalSeconds.Value;
            if (chefHeatInterval > 0f && _chefHeatTimer >= chefHeatInterval)
            {
                _chefHeatTimer = 0f;
                float chefHot = ModConfig.MasterChef.HandWarmerHot.Value;
                if (chefHot > 0f)
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.MasterChef) continue;
                        if (IsDead(ch)) continue;
                        // Hot is applied only while the chef is holding a stove at the moment of
                        // the tick.
                        if (!IsHoldingStove(ch)) continue;
                        HostApi.ApplyStatus(ch, CharacterAfflictions.STATUSTYPE.Hot, chefHot);
                    }
                }
            }

            // 厨娘：炉灶 + 食物补给 + 解压（独立于 Enabled）
            _cookStoveTimer += dt;
            float cookStoveInterval = ModConfig.Cook.StoveIntervalSeconds.Value;
            if (cookStoveInterval > 0f && _cookStoveTimer >= cookStoveInterval)
            {
                _cookStoveTimer = 0f;
                // The cook's stove count follows the same at-least-one clamp as the chef's.
                int cookStoveCount = Mathf.Max(1, ModConfig.Cook.StoveCountPerInterval.Value);
                foreach (Character ch in characters)
                {
                    if (_ledger.GetClass(ch) != ClassType.Cook) continue;
                    if (IsDead(ch)) continue;
                    for (int _ = 0; _ < cookStoveCount; _++)
                        GrantStove(ch, "后勤保障");
                }
            }
            _cookFoodTimer += dt;
            float cookFoodInterval = ModConfig.Cook.FoodIntervalSeconds.Value;
            if (cookFoodInterval > 0f && _cookFoodTimer >= cookFoodInterval)
            {
                _cookFoodTimer = 0f;
                // The support radius is not clamped; the cook gets food only when
                // HasLogisticianNearby finds a logistician within it.
                float cookRadius = ModConfig.Cook.SupportRadius.Value;
                foreach (Character ch in characters)
                {
                    if (_ledger.GetClass(ch) != ClassType.Cook) continue;
                    if (IsDead(ch)) continue;
                    if (!HasLogisticianNearby(ch, cookRadius)) continue;
                    // The slot check comes before a food is picked, so a full inventory skips the
                    // pick entirely and logs the reason.
                    if (!HostApi.HasEmptyItemSlot(ch))
                    {
                        Plugin.Log.LogInfo($"[RollOfTheScout] 后勤保障：{Nick(ch)} 的 3 个物品栏已满，本次不发放食物。");
                        continue;
                    }
                    string foodId = PickRandomFood();
                    // A food is logged only when PickRandomFood returns a non-empty id and the
                    // give call reports success; the out value is discarded.
                    if (!string.IsNullOrEmpty(foodId) && HostApi.GiveItemToInventorySlots(ch, foodId, out _))
                        Plugin.Log.LogInfo($"[RollOfTheScout] 后勤保障：{Nick(ch)} 物品栏获得随机食物 {foodId}。");
                }
            }
            _cookStressTimer += dt;
            float cookStressInterval = ModConfig.Cook.StressIntervalSeconds.Value;
            if (cookStressInterval > 0f && _cookStressTimer >= cookStressInterval)
            {
                _cookStressTimer = 0f;
                float stressDrowsy    = ModConfig.Cook.StressDrowsyPerTick.Value;
                float stressRadius    = ModConfig.Cook.StressRadius.Value;
                float stressHungerThr = ModConfig.Cook.StressHungerThreshold.Value;
                if (stressDrowsy > 0f && _ledger.HasClassInRoom(ClassType.Cook))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Cook) continue;
                        if (IsDead(ch)) continue;
                        // Drowsy stress applies only when HasHungryPlayerNearby finds someone
                        // within the radius whose hunger is at the threshold.
                        if (!HasHungryPlayerNearby(ch, stressRadius, stressHungerThr)) continue;
                        HostApi.ApplyStatus(ch, CharacterAfflictions.STATUSTYPE.Drowsy, stressDrowsy);
                    }
                }
            }

            // 仓鼠（独立于 Enabled）
            float hamSprInt = ModConfig.Hamster.SprintIntervalSeconds.Value;
            // The hamster sprint has no shared timer and runs on every call. Its rate is limited
            // by a per-id guard window instead.
            if (hamSprInt > 0f)
            {
                float weightThr = ModConfig.Hamster.WeightThreshold.Value;
                // The guard window is the sprint interval clamped to at least 1 second.
                float guardSec  = Mathf.Max(1f, hamSprInt);
                foreach (Character ch in characters)
                {
                    if (_ledger.GetClass(ch) != ClassType.Hamster) continue;
                    if (IsDead(ch)) continue;
                    float currentWeight = HostApi.GetStatus(ch, CharacterAfflictions.STATUSTYPE.Weight);
                    // The 0.0125 margin lets a weight just under the threshold count. With a
                    // threshold of 0.5, a weight of 0.49 passes (0.5025), but 0.48 is skipped
                    // (0.4925).
                    if (currentWeight + 0.0125f < weightThr) continue;   // 容差：HUD 百分比显示会四舍五入

                    string hamId = _ledger.IdOf(ch);
                    if (string.IsNullOrEmpty(hamId)) continue;

                    // 防重保护：防重窗口未结束则跳过。
                    float guardUntil;
                    // A missing entry, or a guard time already in the past, lets the character
                    // through.
                    if (_hamsterSprintGuardUntil.TryGetValue(hamId, out guardUntil)
                        && Time.time < guardUntil)
                    {
                        continue;
                    }

                    // An existing FasterBoi affliction skips the grant without setting the guard,
                    // so this character is checked again on the next call.
                    if (HasAffliction(ch, Affliction.AfflictionType.FasterBoi))
                    {
                        continue;
                    }

                    // 负重 ≥ 阈值期间周期性续发加速，防重窗口 = INTERVAL 秒。
                    _hamsterSprintGuardUntil[hamId] = Time.time + guardSec;
                    GrantSprint(ch, "我全都要", true,
                        ModConfig.Hamster.SprintDrowsyClearAmount.Value);
                    Plugin.Log.LogInfo($"[RollOfTheScout] 我全都要：{Nick(ch)} 负重 {currentWeight * 100f:0.#} ≥ {weightThr * 100f:0.#}，续发一次加速。");
                }
            }

            // 仓鼠额外体力（独立于 Enabled，与 sprint 同条件，独立计时）
            _hamsterExtraTimer += dt;
            // Extra stamina uses the same weight threshold and margin as the sprint, but on a
            // normal interval timer.
            float hamExtraInt = ModConfig.Hamster.ExtraStaminaIntervalSeconds.Value;
            if (hamExtraInt > 0f && _hamsterExtraTimer >= hamExtraInt)
            {
                _hamsterExtraTimer = 0f;
                float weightThr = ModConfig.Hamster.WeightThreshold.Value;
                float extraSta  = ModConfig.Hamster.ExtraStamina.Value;
                // Only a zero amount is rejected, so a negative ExtraStamina setting drains
                // stamina while the hamster is heavy.
                if (extraSta != 0f && _ledger.HasClassInRoom(ClassType.Hamster))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Hamster) continue;
                        if (IsDead(ch)) continue;
                        float currentWeight = HostApi.GetStatus(ch, CharacterAfflictions.STATUSTYPE.Weight);
                        if (currentWeight + 0.0125f < weightThr) continue;
                        HostApi.BoostExtraStamina(ch, extraSta);
                        Plugin.Log.LogInfo($"[RollOfTheScout] 我全都要：{Nick(ch)} 负重 {currentWeight * 100f:0.#} ≥ {weightThr * 100f:0.#}，额外体力+{extraSta * 100f:0.#}。");
                    }
                }
            }

            // 消防员（独立于 Enabled）
            _firefighterHealTimer += dt;
            float firefighterHealInterval = ModConfig.Firefighter.WarmIntervalSeconds.Value;
            // The firefighter warm-shoulder effect is disabled by an interval of 0 or less and
            // runs only for living firefighters.
            if (firefighterHealInterval > 0f && _firefighterHealTimer >= firefighterHealInterval)
            {
                _firefighterHealTimer = 0f;
                if (_ledger.HasClassInRoom(ClassType.Firefighter))
                {
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Firefighter) continue;
                        if (IsDead(ch)) continue;
                        DoFirefighterWarmShoulder(ch);
                    }
                }
            }

            // These polls run after all timed blocks on the same list. Downed transitions are
            // polled before TickRescue, which runs next.
            PollDownedTransitions(characters);
            TickRescue(characters);
            TickLoneWolf(characters);

            // The class ticks below each receive the same character list in this fixed order.
            TickGunnerCannon(characters);
            TickBand(characters);
            TickAstronaut(characters);
            TickLangwang(characters);
            TickProgrammer(characters);

            // TickGargoyle, defined below, is called here after TickChaosEnderman and before
            // TickAlchemist and TickTrickster.
            TickChaosEnderman(characters);
            TickGargoyle(characters);
            TickAlchemist(characters);
            TickTrickster(characters);
        }

        #region Gargoyle

        private void TickGargoyle(List<Character> characters)
        {
            // Unlike the blocks above, every gargoyle effect is switched off by either enabled
            // flag. While off, and whenever no gargoyle is in the room, none of the gargoyle
            // timers advance, so they pause instead of building up.
            if (!ModConfig.General.Enabled.Value || !ModConfig.Gargoyle.Enabled.Value) return;
            if (!_ledger.HasClassInRoom(ClassType.Gargoyle)) return;

            float dt = Time.deltaTime;

            // 停步逻辑
            float moveInterval = ModConfig.Gargoyle.MoveCheckIntervalSeconds.Value;
            // An interval of 0 or less disables the check, and the timer is only advanced inside
            // this branch. A disabled gargoyle timer therefore stays where it was.
            if (moveInterval > 0f)
            {
                _gargoyleMoveTimer += dt;
                if (_gargoyleMoveTimer >= moveInterval)
                {
                    _gargoyleMoveTimer = 0f;
                    // The move check has no IsDead filter, so dead gargoyles also reach
                    // DoGargoyleMoveCheck.
                    foreach (Character ch in characters)
                        if (_ledger.GetClass(ch) == ClassType.Gargoyle) DoGargoyleMoveCheck(ch);
                }
            }

            // 负面状态免疫与平静
            float statusInterval = ModConfig.Gargoyle.StatusCheckIntervalSeconds.Value;
            if (statusInterval > 0f)
            {
                _gargoyleStatusTimer += dt;
                if (_gargoyleStatusTimer >= statusInterval)
                {
                    _gargoyleStatusTimer = 0f;
                    // Status benefits, light and guard each have their own timer and skip dead
                    // gargoyles.
                    foreach (Character ch in characters)
                        if (_ledger.GetClass(ch) == ClassType.Gargoyle && !IsDead(ch))
                            DoGargoyleStatusBenefits(ch);
                }
            }

            // 光照
            float lightInterval = ModConfig.Gargoyle.LightIntervalSeconds.Value;
            if (lightInterval > 0f)
            {
                _gargoyleLightTimer += dt;
                if (_gargoyleLightTimer >= lightInterval)
                {
                    _gargoyleLightTimer = 0f;
                    foreach (Character ch in characters)
                        if (_ledger.GetClass(ch) == ClassType.Gargoyle && !IsDead(ch))
                            DoGargoyleLightShy(ch);
                }
            }

            // 保卫护持
            float guardInterval = ModConfig.Gargoyle.GuardIntervalSeconds.Value;
            if (guardInterval > 0f)
            {
                _gargoyleGuardTimer += dt;
                if (_gargoyleGuardTimer >= guardInterval)
                {
                    _gargoyleGuardTimer = 0f;
                    foreach (Character ch in characters)
                        if (_ledger.GetClass(ch) == ClassType.Gargoyle && !IsDead(ch))
                            DoGargoyleGuard(ch);
                }
            }

            // 破壳状态
            float shellInterval = ModConfig.Gargoyle.ShellIntervalSeconds.Value;
            if (shellInterval > 0f)
            {
                _gargoyleShellTimer += dt;
                if (_gargoyleShellTimer >= shellInterval)
                {
                    _gargoyleShellTimer = 0f;
                    // A negative cooldown is clamped to 0, which means no cooldown after a shell
                    // break.
                    float cooldown = Mathf.Max(0f, ModConfig.Gargoyle.ShellCooldownSeconds.Value);
                    float now      = Time.time;
                    foreach (Character ch in characters)
                    {
                        if (_ledger.GetClass(ch) != ClassType.Gargoyle || IsDead(ch)) continue;
                        string cid = _ledger.IdOf(ch);
                        // Gargoyle state is keyed by ledger id, so a character without an id is
                        // skipped rather than given a state under an empty key.
                        if (string.IsNullOrEmpty(cid)) continue;
                        var gs = GetOrCreateGargoyleState(cid);
                        // A NextShellCheckAt of 0 never blocks, since Time.time is not negative.
                        // The cooldown therefore only gates a character after a successful break.
                        if (now < gs.NextShellCheckAt) continue;
                        bool ok = DoGargoyleShellBreak(ch);
                        // After a success with cooldown 20 at time 100, the character is skipped
                        // until 120, but the retry still waits for the first shell tick at or
                        // after 120. A failed break resets to 0, so it retries on the next shell
                        // tick.
                        gs.NextShellCheckAt = ok && cooldown > 0f ? now + cooldown : 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Lazily creates a state for an id and stores it. Later calls return the same instance, so
        /// changes such as NextShellCheckAt persist between ticks.
        /// </summary>
        private GargoyleState GetOrCreateGargoyleState(string id)
        {
            if (!_gargoyleStates.TryGetValue(id, out var state))
            {
                state = new GargoyleState();
                _gargoyleStates[id] = state;
            }
            return state;
        }

        #endregion
    }
}
