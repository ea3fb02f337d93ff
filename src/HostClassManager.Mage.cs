/*
 * Runs the host-side magic scroll for characters the ledger records as Mage. When such a character
 * consumes the configured scroll item, a human gets petrify and then one weighted random effect,
 * either at once or after a delay. A skeleton gets curse and starts a chain: each step draws an
 * effect not yet used in that chain, applies it, and rolls a chance to schedule the next step.
 * Deferred steps go into _magePending and timed area effects into _mageContinuous, both keyed to
 * Time.time. Weight pools are rebuilt from config on every draw, so config edits apply on the next
 * step.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace RollOfTheScout
{
    public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
    {
        /// <summary>
        /// 本地【主机】消费了魔法卷轴的事件处理。
        /// </summary>
        private void OnMageScrollConsumed(Character character, Item item)
        {
            // Guards run in order: outside a run, null inputs, and non-Mage characters all exit
            // before any config or item lookup.
            if (!_inRun) return;
            if (character == null || item == null) return;
            if (_ledger.GetClass(character) != ClassType.Mage) return;

            string scrollName = ModConfig.Mage.ScrollItem.Value;
            // An empty configured scroll name turns the whole feature off, because no item name
            // can match it.
            if (string.IsNullOrEmpty(scrollName)) return;

            // 仅处理目标卷轴;用 TryGetItem 避免无效 itemID 时打印错误。
            if (!ItemDatabase.TryGetItem(item.itemID, out Item prefab) || prefab == null) return;
            // The consumed item is matched by the database prefab's GameObject name, not by the
            // item instance, so the config value must equal that prefab name.
            if (prefab.gameObject.name != scrollName) return;

            // The branch is chosen once, at consumption time; later chain steps never re-check
            // IsSkeleton.
            if (IsSkeleton(character))
            {
                // 骷髅版:诅咒 +X% + 立即首次效果 + 进入待触发队列(每步之后按概率继续)
                float curse = ModConfig.Mage.SkeletonCurse.Value;
                // A zero value skips the call entirely, while a negative configured value is
                // passed through unchanged.
                if (curse != 0f)
                    HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Curse, curse);
                // A fresh Used list starts the chain's record of drawn effects, and ApplyAt of now
                // makes the first step due at once. Every later step of this chain shares the same
                // list instance.
                _magePending.Add(new MagePending
                {
                    Mage = character,
                    ApplyAt = Time.time, // 立即(下一帧)执行第 1 次,之后按概率排下一次
                    Skeleton = true,
                    Used = new List<string>()
                });
                // Config fractions are logged as percentages, e.g. curse 0.25 prints "25" and
                // ChainChance 0.3 prints "30".
                Plugin.Log.LogInfo("[RollOfTheScout] 黑魔法：骷髅法师 " + Nick(character) + $" 打开卷轴，诅咒+{curse * 100f:0.#}，" +
                    $"开始连锁触发（继续概率 {ModConfig.Mage.ChainChance.Value * 100f:0.#}%，" +
                    $"间隔 {ModConfig.Mage.ChainIntervalSeconds.Value:0.#} 秒）。");
            }
            else
            {
                // 人类版:石化 +X% + 延迟设定时长后触发随机效果
                float petrify = ModConfig.Mage.HumanPetrify.Value;
                if (petrify != 0f)
                    HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Petrify, petrify);
                // Negative delays clamp to zero, e.g. -3 becomes 0 and takes the immediate branch
                // below.
                float delay = Mathf.Max(0f, ModConfig.Mage.HumanDelaySeconds.Value);
                if (delay <= 0f)
                {
                    // With no delay the effect is applied inside this handler, after the petrify
                    // status above.
                    ApplyMageHumanEffect(character);
                }
                else
                {
                    // Human entries leave Skeleton false and Used null, which is how they differ
                    // from chain entries.
                    _magePending.Add(new MagePending
                    {
                        Mage = character,
                        ApplyAt = Time.time + delay
                    });
                }
                // The logged delay is the clamped value, so a negative config prints "0".
                Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴：{Nick(character)} 打开卷轴，石化+{petrify * 100f:0.#}，" +
                    $"{delay:0.#} 秒后触发随机效果。");
            }
        }

        // —— 魔法卷轴·权重抽池(随时读 config,主机独立、改了立即生效,不同步)——
        //
        // 设计要点:
        // 1) 人类版:卷轴使用后按设定时长排一次待触发,到点再抽效果执行;
        // 2) 骷髅版:立即第 1 次 + 每次触发后按概率 P 继续,间隔固定秒数执行下一次;
        //    抽样扣除本次连锁已触发过的效果(以效果名记录)。

        private static List<WeightedItem> BuildMageHumanPool() => new List<WeightedItem>
        {
            new WeightedItem("强化", ModConfig.Mage.WeightBuff.Value),
            new WeightedItem("激化", ModConfig.Mage.WeightStamina.Value),
            new WeightedItem("固化", ModConfig.Mage.WeightInvincible.Value),
            new WeightedItem("点化", ModConfig.Mage.WeightEnlighten.Value),
            new WeightedItem("净化", ModConfig.Mage.WeightCleanse.Value),
            new WeightedItem("治愈", ModConfig.Mage.WeightHeal.Value),
            new WeightedItem("反重", ModConfig.Mage.WeightAntiGrav.Value),
            new WeightedItem("传送", ModConfig.Mage.WeightTeleport.Value),
            new WeightedItem("苏生", ModConfig.Mage.WeightRevive.Value),
        };
        /// <summary>
        /// Both pools are rebuilt on every call from current config weights. Names here must match
        /// the switch labels in ApplyMageSkeletonEffect, and in ApplyMageHumanEffect for the human
        /// pool, or a draw does nothing.
        /// </summary>
        private static List<WeightedItem> BuildMageSkeletonPool() => new List<WeightedItem>
        {
            new WeightedItem("血祭", ModConfig.Mage.WeightBlood.Value),
            new WeightedItem("献祭", ModConfig.Mage.WeightSacrifice.Value),
            new WeightedItem("易位", ModConfig.Mage.WeightSwap.Value),
            new WeightedItem("天灾", ModConfig.Mage.WeightDisaster.Value),
            new WeightedItem("虫灾", ModConfig.Mage.WeightPlague.Value),
            new WeightedItem("尸变", ModConfig.Mage.WeightCorpse.Value),
            new WeightedItem("还魂", ModConfig.Mage.WeightRevenant.Value),
            new WeightedItem("反噬", ModConfig.Mage.WeightBacklash.Value),
        };

        /// <summary>骷髅版:执行一次连锁步骤 ——抽一个本次连锁未触发过的效果、发通知、执行、概率判定是否排下一次。</summary>
        private void ApplyMageSkeletonChainStep(MagePending pending)
        {
            // The pending entry's mage reference is rechecked because the character may have left
            // or died since the step was queued.
            Character mage = pending.Mage;
            if (mage == null || mage.photonView == null || IsDead(mage)) return; // 施法者离场或死亡则中止连锁
            List<WeightedItem> pool = BuildMageSkeletonPool();
            // Zero and negative weights are dropped first, so a disabled effect is never drawn
            // even on the first step.
            pool.RemoveAll(w => w.Weight <= 0);
            if (pending.Used != null && pending.Used.Count > 0)
                pool.RemoveAll(w => pending.Used.Contains(w.PrefabName));
            // An exhausted pool ends the chain without scheduling another step.
            if (pool.Count == 0)
            {
                Plugin.Log.LogInfo("[RollOfTheScout] 黑魔法：" + Nick(mage) + " 无更多可触发效果，连锁结束。");
                return;
            }
            string effect = WeightedPicker.Pick(pool);
            if (string.IsNullOrEmpty(effect)) return;
            // A null Used list is created here so the count below still works for an entry built
            // without one.
            if (pending.Used == null) pending.Used = new List<string>();
            pending.Used.Add(effect);
            // n is the 1-based step number: the first step leaves Used with one name and reports
            // #1.
            int n = pending.Used.Count;
            Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法：{Nick(mage)} 触发第 {n} 个效果【{effect}】。");
            if (ModConfig.General.MageEffectNotify.Value)
                ShowToast($"Mage · Black Magic: {Nick(mage)} triggered #{n} 【{effect}】\n" +
                    $"法师·黑魔法：{Nick(mage)} 触发第 {n} 个【{effect}】");
            ApplyMageSkeletonEffect(mage, effect);
            // Chance is clamped to 0..1, so 0 never continues and 1 continues until the pool runs
            // out. With chance 0.3, a Random.value of 0.2 schedules another step and 0.5 ends the
            // chain.
            float chance = Mathf.Clamp01(ModConfig.Mage.ChainChance.Value);
            if (chance > 0f && UnityEngine.Random.value < chance)
            {
                // The interval is floored at zero, and the effect has already run before this
                // roll.
                float interval = Mathf.Max(0f, ModConfig.Mage.ChainIntervalSeconds.Value);
                // The same Used list is passed on, so the next step sees every effect drawn so far
                // in this chain.
                _magePending.Add(new MagePending
                {
                    Mage = mage,
                    ApplyAt = Time.time + interval,
                    Skeleton = true,
                    Used = pending.Used
                });
                Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法：{Nick(mage)} 判定继续连锁（概率 {chance * 100f:0.#}%），{interval:0.#} 秒后触发下一个。");
            }
            else
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法：{Nick(mage)} 连锁结束（本次共触发 {n} 个效果）。");
            }
        }

        /// <summary>人类版:抽一个权重>0 的效果执行。</summary>
        private void ApplyMageHumanEffect(Character mage)
        {
            // The photonView check covers a caster who left while this effect was pending.
            if (mage == null || mage.photonView == null) return; // 施放者玩家已离场则中止
            if (IsDead(mage)) return; // 死亡中不执行
            List<WeightedItem> pool = BuildMageHumanPool();
            // The pool drops non-positive weights, and all nine at zero logs a warning instead of
            // drawing.
            pool.RemoveAll(w => w.Weight <= 0);
            if (pool.Count == 0)
            {
                Plugin.Log.LogWarning("[RollOfTheScout] 魔法卷轴：9 种效果权重全为 0，本次不触发任何效果。");
                return;
            }
            // The drawn name selects the effect through the switch below; a name with no matching
            // label is logged and toasted but changes nothing.
            string effect = WeightedPicker.Pick(pool);
            Plugin.Log.LogInfo("[RollOfTheScout] 魔法卷轴：" + Nick(mage) + " 触发【" + effect + "】。");
            // The toast shows the English label on the first line and the pool name on the second.
            if (ModConfig.General.MageEffectNotify.Value)
                ShowToast(
                    "Mage · Scroll: " + Nick(mage) + " triggered 【" + MageEffectEnglish(effect) + "】\n" +
                    "法师·魔法卷轴：" + Nick(mage) + " 触发【" + effect + "】");
            switch (effect)
            {
                case "强化": DoMageBuff(mage); break;
                case "激化": DoMageStamina(mage); break;
                case "固化": DoMageInvincible(mage); break;
                case "点化": DoMageEnlighten(mage); break;
                case "净化": DoMageCleanse(mage); break;
                case "治愈": DoMageHeal(mage); break;
                case "反重": DoMageAntiGrav(mage); break;
                case "传送": DoMageTeleport(mage); break;
                case "苏生": DoMageRevive(mage); break;
            }
        }

        /// <summary>
        /// Maps human pool names to English toast labels; any name not listed, including skeleton
        /// effect names, is returned unchanged.
        /// </summary>
        private static string MageEffectEnglish(string name)
        {
            switch (name)
            {
                case "强化": return "Enhance";
                case "激化": return "Intensify";
                case "固化": return "Solidify";
                case "点化": return "Enlighten";
                case "净化": return "Cleanse";
                case "治愈": return "Heal";
                case "反重": return "Anti-Gravity";
                case "传送": return "Teleport";
                case "苏生": return "Revive";
                default: return name;
            }
        }

        // —— 魔法卷轴 · 人类版 9 种具体效果 ——

        /// <summary>强化:半径内(含施法者自己)存活玩家获得加速。</summary>
        private void DoMageBuff(Character mage)
        {
            // Radius is read on each call, and every living character the radius query returns
            // gets the sprint grant.
            float radius = ModConfig.Mage.BuffRadius.Value;
            int hit = 0;
            // The mage's center is the query origin, so whether the caster is counted depends on
            // what GetCharactersInRadius returns.
            foreach (Character ch in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (ch == null || ch.photonView == null || IsDead(ch)) continue;
                // hit counts only characters that passed the null, view and death filters, and
                // feeds the log below.
                GrantSprint(ch, "魔法卷轴·强化", true, -1f); hit++;
            }
            Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·强化：{Nick(mage)} 为半径 {radius:0.#} 米内 {hit} 名玩家施加加速。");
        }

        /// <summary>激化:半径内(含施法者自己)存活玩家获得无限体力。</summary>
        private void DoMageStamina(Character mage)
        {
            float radius = ModConfig.Mage.StaminaRadius.Value;
            int hit = 0;
            foreach (Character ch in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (ch == null || ch.photonView == null || IsDead(ch)) continue;
                GrantInfiniteStamina(ch, "魔法卷轴·激化"); hit++;
            }
            Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·激化：{Nick(mage)} 为半径 {radius:0.#} 米内 {hit} 名玩家施加无限体力。");
        }

        /// <summary>固化:半径内(含施法者自己)存活玩家获得无敌。</summary>
        private void DoMageInvincible(Character mage)
        {
            float radius = ModConfig.Mage.InvincibleRadius.Value;
            int hit = 0;
            foreach (Character ch in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (ch == null || ch.photonView == null || IsDead(ch)) continue;
                // Invincibility is granted by feeding each target the FortifiedMilk item through
                // FeedTransientItem.
                FeedTransientItem(ch, "FortifiedMilk", "魔法卷轴·固化"); hit++;
            }
            Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·固化：{Nick(mage)} 为半径 {radius:0.#} 米内 {hit} 名玩家施加无敌。");
        }

        /// <summary>点化:半径内(不含施法者自己)存活玩家各自获得 +X% 额外体力。</summary>
        private void DoMageEnlighten(Character mage)
        {
            float radius = ModConfig.Mage.EnlightenRadius.Value;
            float amt = ModConfig.Mage.EnlightenStamina.Value;
            // A zero amount exits before the scan, so nothing is logged for it.
            if (amt == 0f) return;
            int hit = 0;
            foreach (Character ch in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (ch == null || ch.photonView == null) continue;
                // The caster is excluded here, unlike the other area effects in this group.
                if (ch == mage) continue;
                if (IsDead(ch)) continue;
                HostApi.BoostExtraStamina(ch, amt);
                hit++;
            }
            Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·点化：{Nick(mage)} 为半径 {radius:0.#} 米内 {hit} 名玩家额外体力+{amt * 100f:0.#}。");
        }

        /// <summary>净化:登记一个持续效果,持续期内每秒为施法者及半径内玩家清除负面状态。</summary>
        private void DoMageCleanse(Character mage)
        {
            float duration = ModConfig.Mage.CleanseDuration.Value;
            float perSec = ModConfig.Mage.CleansePerSecond.Value;
            // A non-positive duration or per-second amount registers nothing.
            if (duration <= 0f || perSec <= 0f) return;
            // The entry carries a radius, an amount per tick and a one-second interval. Because
            // NextTickAt equals now, the first tick is already due when the entry is added. With
            // duration 5, EndAt is five seconds after registration.
            _mageContinuous.Add(new MageContinuous
            {
                Mage = mage,
                Kind = "净化",
                Radius = ModConfig.Mage.CleanseRadius.Value,
                IncludeSelf = true,
                Amount = perSec,
                Interval = 1f,
                NextTickAt = Time.time, // 立刻排第 1 刻
                EndAt = Time.time + duration
            });
            Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·净化：{Nick(mage)} 触发持续 {duration:0.#} 秒的净化（每秒 -{perSec * 100f:0.#}）。");
        }

        /// <summary>治愈:登记一个持续效果,持续期内每秒为施法者及半径内玩家治疗。</summary>
        private void DoMageHeal(Character mage)
        {
            float duration = ModConfig.Mage.HealDuration.Value;
            float perSec = ModConfig.Mage.HealPerSecond.Value;
            // Same guard as cleanse: a non-positive duration or heal rate registers nothing.
            if (duration <= 0f || perSec <= 0f) return;
            // Built like the cleanse entry, with the HealRadius and HealPerSecond values in place
            // of the cleanse ones.
            _mageContinuous.Add(new MageContinuous
            {
                Mage = mage,
                Kind = "治愈",
                Radius = ModConfig.Mage.HealRadius.Value,
                IncludeSelf = true,
                Amount = perSec,
                Interval = 1f,
                NextTickAt = Time.time,
                EndAt = Time.time + duration
            });
            Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·治愈：{Nick(mage)} 触发持续 {duration:0.#} 秒的治愈（每秒 -{perSec * 100f:0.#}）。");
        }

        /// <summary>反重:登记一个持续效果,持续期内每 interval 秒在施法者周围生成反重力场。</summary>
        private void DoMageAntiGrav(Character mage)
        {
            float duration = ModConfig.Mage.AntiGravDuration.Value;
            float interval = ModConfig.Mage.AntiGravInterval.Value;
            string prefab = ModConfig.Mage.AntiGravPrefab.Value;
            // A missing prefab name, or a non-positive duration or interval, cancels the effect.
            if (duration <= 0f || interval <= 0f || string.IsNullOrEmpty(prefab)) return;
            // Amount is left at its default, while Item carries the prefab name and Interval the
            // config spacing between fields.
            _mageContinuous.Add(new MageContinuous
            {
                Mage = mage,
                Kind = "反重",
                Radius = ModConfig.Mage.AntiGravRadius.Value,
                IncludeSelf = true,
                Interval = interval,
                Item = prefab,
                NextTickAt = Time.time, // 立刻排第 1 个反重力场
                EndAt = Time.time + duration
            });
            Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·反重：{Nick(mage)} 触发持续 {duration:0.#} 秒、每 {interval:0.#} 秒生成反重力场（{prefab}）。");
        }

        /// <summary>传送:随机挑 1 名离施法者超过最小距离的玩家(无则不传送)
        /// → 施法者周围设定半径内的所有存活玩家(含自己)传送到该玩家位置。</summary>
        private void DoMageTeleport(Character mage)
        {
            float radius = ModConfig.Mage.TeleportRadius.Value;
            float targetMin = ModConfig.Mage.TeleportMinDistance.Value;
            // The target is drawn from all active characters beyond targetMin of the caster, not
            // only from those inside the teleport radius.
            Character target = PickRandomFarPlayer(mage, targetMin);
            if (target == null)
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·传送：{Nick(mage)} 附近没有 {targetMin:0.#} 米外的玩家，本次不传送。");
                return;
            }
            // The destination is captured once, so every warped character receives the same point.
            Vector3 dest = target.Center;
            int hit = 0;
            foreach (Character ch in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (ch == null || ch.photonView == null || IsDead(ch)) continue;
                // Each warp is an RPC to all clients on that character's view, carrying the
                // destination and a true flag.
                ch.photonView.RPC("WarpPlayerRPC", RpcTarget.All, dest, true);
                hit++;
            }
            Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·传送：{Nick(mage)} 将半径 {radius:0.#} 米内 {hit} 名玩家传送至 {Nick(target)} 处。");
        }

        /// <summary>苏生:随机复活 1 名已死亡玩家到施法者附近;无可复活则清除施法者全部负面状态(不屈)。</summary>
        private void DoMageRevive(Character mage)
        {
            // Only characters that IsDead reports are candidates, and the caster is never one.
            List<Character> deads = CollectRevivable(mage);
            if (deads.Count == 0)
            {
                // With nobody to revive, the effect instead clears all negative statuses from the
                // caster.
                HostApi.ClearAllNegativeStatuses(mage);
                Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·苏生：{Nick(mage)} 没有可复活的玩家，改为清除自身全部负面状态（不屈）。");
                return;
            }
            // Random.Range with an int upper bound excludes that bound, so every index in the list
            // is reachable.
            Character target = deads[UnityEngine.Random.Range(0, deads.Count)];
            // false revives the target as they were, without making them a skeleton.
            ReviveNear(mage, target, false);
            Plugin.Log.LogInfo($"[RollOfTheScout] 魔法卷轴·苏生：{Nick(mage)} 复活了 {Nick(target)}。");
        }

        // —— 魔法卷轴 · 骷髅版 8 种具体效果 ——

        private void ApplyMageSkeletonEffect(Character mage, string effect)
        {
            // Unknown names fall through without effect, so this switch must stay in step with
            // BuildMageSkeletonPool.
            switch (effect)
            {
                case "血祭": DoMageBlood(mage); break;
                case "献祭": DoMageSacrifice(mage); break;
                case "易位": DoMageSwap(mage); break;
                case "天灾": DoMageDisaster(mage); break;
                case "虫灾": DoMagePlague(mage); break;
                case "尸变": DoMageCorpse(mage); break;
                case "还魂": DoMageRevenant(mage); break;
                case "反噬": DoMageBacklash(mage); break;
            }
        }

        /// <summary>血祭:半径内每名存活人类玩家受伤 +X%、额外体力 +Y%、获得加速;
        /// 施法者按影响人数受诅咒并获得额外体力,另获得加速与无敌。</summary>
        private void DoMageBlood(Character mage)
        {
            float radius = ModConfig.Mage.BloodRadius.Value;
            float injury = ModConfig.Mage.BloodInjury.Value;
            float stamAmt = ModConfig.Mage.BloodStamina.Value;
            int hit = 0;
            foreach (Character ch in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (ch == null || ch.photonView == null) continue;
                // Skeleton characters are skipped, which also skips the caster while it still
                // counts as a skeleton.
                if (IsSkeleton(ch)) continue;
                if (IsDead(ch)) continue;
                if (injury != 0f) HostApi.ApplyStatus(ch, CharacterAfflictions.STATUSTYPE.Injury, injury);
                if (stamAmt != 0f) HostApi.BoostExtraStamina(ch, stamAmt);
                GrantSprint(ch, "黑魔法·血祭", false, -1f);
                hit++;
            }
            // Self costs scale with the number affected, e.g. a per-target curse of 0.05 with
            // three hits gives 0.15. With zero hits both values are 0 and their calls are skipped.
            float selfCurse = ModConfig.Mage.BloodSelfCursePerTarget.Value * hit;
            float selfStamina = ModConfig.Mage.BloodSelfStaminaPerTarget.Value * hit;

            if (selfCurse != 0f) HostApi.ApplyStatus(mage, CharacterAfflictions.STATUSTYPE.Curse, selfCurse);
            if (selfStamina != 0f) HostApi.BoostExtraStamina(mage, selfStamina);
            // Sprint and the FortifiedMilk feed reach the caster even when no one was hit.
            GrantSprint(mage, "黑魔法·血祭", false, -1f);

            FeedTransientItem(mage, "FortifiedMilk", "黑魔法·血祭");
            Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·血祭：{Nick(mage)} 影响 {hit} 名人类玩家，自身诅咒+{selfCurse * 100f:0.#}、体力+{selfStamina * 100f:0.#}。");
        }

        /// <summary>献祭:半径内随机 1 名其他存活玩家被使用设定物品;施法者获得加速、无限体力、无敌并受诅咒。</summary>
        private void DoMageSacrifice(Character mage)
        {
            float radius = ModConfig.Mage.SacrificeRadius.Value;
            string sacrificeItem = ModConfig.Mage.SacrificeItem.Value;
            float selfCurse = ModConfig.Mage.SacrificeSelfCurse.Value;
            List<Character> cands = new List<Character>();
            foreach (Character ch in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (ch == null || ch.photonView == null) continue;
                if (ch == mage) continue;
                // 排除已死亡目标
                if (IsDead(ch)) continue;
                cands.Add(ch);
            }
            // A target is chosen only when there is a candidate and a configured item; otherwise
            // the no-target line is logged.
            if (cands.Count > 0 && !string.IsNullOrEmpty(sacrificeItem))
            {
                Character target = cands[UnityEngine.Random.Range(0, cands.Count)];
                FeedTransientItem(target, sacrificeItem, "黑魔法·献祭");
                Plugin.Log.LogInfo("[RollOfTheScout] 黑魔法·献祭：" + Nick(mage) + " 使 " + Nick(target) + " 被使用 " + sacrificeItem + "。");
            }
            else
            {
                Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·献祭：{Nick(mage)} 半径 {radius:0.#} 米内没有可献祭的玩家。");
            }

            // The caster's rewards and curse apply whether or not anyone was sacrificed.
            GrantSprint(mage, "黑魔法·献祭", false, -1f);
            GrantInfiniteStamina(mage, "黑魔法·献祭");
            FeedTransientItem(mage, "FortifiedMilk", "黑魔法·献祭");
            if (selfCurse != 0f) HostApi.ApplyStatus(mage, CharacterAfflictions.STATUSTYPE.Curse, selfCurse);
        }

        /// <summary>易位:随机挑 1 名离施法者超过设定距离的玩家 → 与其互相 RPC 传送;无候选则发 1 个曲迁菇。</summary>
        private void DoMageSwap(Character mage)
        {
            float minDistance = ModConfig.Mage.SwapMinDistance.Value;
            Character pick = PickRandomFarPlayer(mage, minDistance);
            // With no character beyond the distance, the caster gets one WarpFungus item instead
            // of a swap.
            if (pick == null)
            {
                GiveMageItem(mage, "WarpFungus");
                Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·易位：{Nick(mage)} 附近没有 {minDistance:0.#} 米外的玩家，改为获得 1 个曲迁菇。");
                return;
            }
            // Both positions are read before either RPC, so the second warp sends the target to
            // the caster's original spot.
            Vector3 a = mage.Center, b = pick.Center;
            mage.photonView.RPC("WarpPlayerRPC", RpcTarget.All, b, true);
            pick.photonView.RPC("WarpPlayerRPC", RpcTarget.All, a, true);
            Plugin.Log.LogInfo("[RollOfTheScout] 黑魔法·易位：" + Nick(mage) + " 与 " + Nick(pick) + " 互换位置。");
        }

        /// <summary>天灾:在全场随机一名存活玩家处(无则施法者自己)召唤龙卷风,施法者获得无敌并绑上 2 束气球。</summary>
        private void DoMageDisaster(Character mage)
        {
            // 全场随机抽取一名存活玩家的当前位置;池为空则退回施法者自己脚下
            List<Character> actives = new List<Character>();
            // The caster is not excluded here, so the tornado may be placed on the caster.
            foreach (Character x in HostApi.GetActiveCharacters())
            {
                if (x == null || x.photonView == null) continue;
                if (IsDead(x)) continue;
                actives.Add(x);
            }
            Character randomAlive = null;
            if (actives.Count > 0)
                randomAlive = actives[UnityEngine.Random.Range(0, actives.Count)];
            // The caster's position is used only when no living active character was found.
            Vector3 spawnPos = randomAlive != null ? randomAlive.Center : mage.Center;

            // A failed spawn is only logged; the milk feed and the balloons below still happen.
            if (SpawnMageTornado(spawnPos))
                Plugin.Log.LogInfo(randomAlive != null
                    ? "[RollOfTheScout] 黑魔法·天灾：" + Nick(mage) + " 在 " + Nick(randomAlive) + " 处生成龙卷风。"
                    : "[RollOfTheScout] 黑魔法·天灾：" + Nick(mage) + " 场上无其他存活玩家，在自己脚下生成龙卷风。");
            else
                Plugin.Log.LogWarning("[RollOfTheScout] 黑魔法·天灾：" + Nick(mage) + " 龙卷风生成失败。");

            FeedTransientItem(mage, "FortifiedMilk", "黑魔法·天灾");
            // 施法者身上绑 2 束气球
            TieBalloonBunches(mage, 2);
        }

        /// <summary>往指定角色身上绑设定束数的气球(每束 3 个)。</summary>
        private void TieBalloonBunches(Character character, int bunches)
        {
            // Characters without a balloon component are skipped silently.
            if (character == null || character.refs == null || character.refs.balloons == null) return;
            // Each bunch makes three TieNewBalloon calls with arguments 0, 2 and 4, so two bunches
            // make six calls.
            for (int i = 0; i < bunches; i++)
            {
                character.refs.balloons.TieNewBalloon(0);
                character.refs.balloons.TieNewBalloon(2);
                character.refs.balloons.TieNewBalloon(4);
            }
            Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·天灾：{Nick(character)} 身上绑了 {bunches} 束气球（每束 3 个）。");
        }

        /// <summary>虫灾:半径内每名存活玩家(含施法者)生成甲虫 + 施法者自己额外获得 1 个蜂巢。</summary>
        private void DoMagePlague(Character mage)
        {
            float radius = ModConfig.Mage.PlagueRadius.Value;
            int hit = 0;
            foreach (Character ch in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (ch == null || ch.photonView == null) continue;
                if (IsDead(ch)) continue;
                // One beetle is spawned per living character in range.
                SpawnMageBeetle(ch);
                hit++;
            }
            // The caster gets one Beehive item regardless of how many beetles were spawned.
            GiveMageItem(mage, "Beehive");
            Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·虫灾：{Nick(mage)} 为半径 {radius:0.#} 米内 {hit} 名玩家（含自己）头顶生成甲虫，自身获得 1 个蜂巢。");
        }

        /// <summary>尸变:半径内随机 1 名其他存活人类玩家孢子 +X%;施法者获得 1 个曼德拉草并受诅咒;无人可命中则在设定距离外生成 1 只僵尸。</summary>
        private void DoMageCorpse(Character mage)
        {
            float radius = ModConfig.Mage.CorpseRadius.Value;
            float spores = ModConfig.Mage.CorpseSpores.Value;
            float selfCurse = ModConfig.Mage.CorpseSelfCurse.Value;
            List<Character> cands = new List<Character>();
            foreach (Character c in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (c == null || c.photonView == null) continue;
                if (c == mage) continue;
                // Only living human characters other than the caster qualify.
                if (IsSkeleton(c)) continue;
                if (IsDead(c)) continue;
                cands.Add(c);
            }
            // hitAny depends only on candidates existing: with candidates but zero spores, neither
            // the spores nor the zombie happen.
            bool hitAny = cands.Count > 0;
            if (hitAny && spores != 0f)
            {
                Character target = cands[UnityEngine.Random.Range(0, cands.Count)];
                HostApi.ApplyStatus(target, CharacterAfflictions.STATUSTYPE.Spores, spores);
                Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·尸变：{Nick(mage)} 使 {Nick(target)} 孢子 +{spores * 100f:0.#}。");
            }
            // The Mandrake item and the self-curse apply on every path.
            GiveMageItem(mage, "Mandrake");
            if (selfCurse != 0f) HostApi.ApplyStatus(mage, CharacterAfflictions.STATUSTYPE.Curse, selfCurse);
            // The zombie fallback runs only when no human qualified.
            if (!hitAny)
            {
                float dist = ModConfig.Mage.CorpseZombieDistance.Value;
                SpawnMageZombie(mage, dist);
                Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·尸变：{Nick(mage)} 半径 {radius:0.#} 米内没有符合条件的人类玩家，改为在 {dist:0.#} 米外生成 1 只僵尸。");
            }
        }

        /// <summary>还魂:随机复活 1 名已死亡玩家到施法者附近并变为骷髅;无可复活则召唤 1 名童军领队。</summary>
        private void DoMageRevenant(Character mage)
        {
            List<Character> deads = CollectRevivable(mage);
            if (deads.Count == 0)
            {
                // With nobody to revive, a Scoutmaster is spawned instead.
                SpawnMageScoutmaster(mage);
                Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·还魂：{Nick(mage)} 没有可复活的玩家，改为在半径 {ModConfig.Mage.RevenantDistance.Value:0.#} 米外召唤 1 名童军领队" +
                    $"（强制追击 {ModConfig.Mage.RevenantChaseTime.Value:0.#} 秒，随后按原版喇叭机制停止追击离去）。");
            }
            else
            {
                Character target = deads[UnityEngine.Random.Range(0, deads.Count)];
                // true makes the revived target a skeleton after the revive RPC.
                ReviveNear(mage, target, true);
                Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·还魂：{Nick(mage)} 复活了 {Nick(target)} 并使其变为骷髅。");
            }
        }

        /// <summary>反噬:半径内每名存活玩家 = 诅咒 +X% + 石化 +Y%。</summary>
        private void DoMageBacklash(Character mage)
        {
            float radius = ModConfig.Mage.BacklashRadius.Value;
            float curse = ModConfig.Mage.BacklashCurse.Value;
            float petrify = ModConfig.Mage.BacklashPetrify.Value;
            int hit = 0;
            foreach (Character ch in HostApi.GetCharactersInRadius(mage.Center, radius))
            {
                if (ch == null || ch.photonView == null) continue;
                if (IsDead(ch)) continue;
                // Both statuses go through one paired call and are passed even when zero, unlike
                // the zero checks in other effects.
                HostApi.ApplyStatusPair(ch,
                    CharacterAfflictions.STATUSTYPE.Curse, curse,
                    CharacterAfflictions.STATUSTYPE.Petrify, petrify);
                hit++;
            }
            Plugin.Log.LogInfo($"[RollOfTheScout] 黑魔法·反噬：{Nick(mage)} 使半径 {radius:0.#} 米内 {hit} 名玩家诅咒+{curse * 100f:0.#}、石化+{petrify * 100f:0.#}。");
        }

        // —— 魔法卷轴 · 辅助 ——

        /// <summary>收集场上已死亡的其他玩家。</summary>
        private static List<Character> CollectRevivable(Character mage)
        {
            // Builds a fresh list on each call, of active characters other than the mage that
            // IsDead reports, possibly empty.
            List<Character> res = new List<Character>();
            foreach (Character ch in HostApi.GetActiveCharacters())
            {
                if (ch == null || ch.photonView == null) continue;
                if (ch == mage) continue;
                if (!IsDead(ch)) continue; // 仅已死亡的玩家才能被复活/还魂
                res.Add(ch);
            }
            return res;
        }

        /// <summary>随机挑 1 名距离超过 minDist 的其他玩家(非施法者、非真正死亡),挑不到返回 null。</summary>
        private static Character PickRandomFarPlayer(Character mage, float minDist)
        {
            List<Character> cands = new List<Character>();
            foreach (Character ch in HostApi.GetActiveCharacters())
            {
                // This filter uses IsTrueDead rather than IsDead, so a character IsDead reports
                // but IsTrueDead does not is still a candidate.
                if (ch == mage) continue;
                if (IsTrueDead(ch)) continue;
                // The distance must be strictly greater than minDist, so a character exactly at
                // minDist is excluded.
                if (Vector3.Distance(mage.Center, ch.Center) <= minDist) continue;
                cands.Add(ch);
            }
            // Returns null for an empty pool, which sends the callers to their fallbacks.
            if (cands.Count == 0) return null;
            return cands[UnityEngine.Random.Range(0, cands.Count)];
        }

        /// <summary>在施法者附近复活死亡目标(RPCA_ReviveAtPosition),需要时再将其设为骷髅。</summary>
        private void ReviveNear(Character mage, Character target, bool asSkeleton)
        {
            Vector3 pos = MageRevivePosition(mage);
            // The revive RPC goes to all clients with the computed position, false and -1.
            target.photonView.RPC("RPCA_ReviveAtPosition", RpcTarget.All, pos, false, -1);
            // The skeleton flag is set on the host's copy after the RPC is sent.
            if (asSkeleton) target.data.SetSkeleton(true);
        }

        /// <summary>施法者附近的随机复活点(XZ 圆周上设定距离处,Y = 施法者 +0.5),避免与施法者重叠。</summary>
        private static Vector3 MageRevivePosition(Character mage)
        {
            // Distance is floored at 0.5 so the point never lies on the caster.
            float dist = Mathf.Max(0.5f, ModConfig.Mage.ReviveDistance.Value);
            Vector2 circle = UnityEngine.Random.insideUnitCircle;
            // A near-zero sample would normalize badly, so it is replaced with the +X direction.
            if (circle.sqrMagnitude < 0.0001f) circle = Vector2.right;
            // Normalizing puts the point on the circle rim: ReviveDistance 2 with a sample of
            // (0.3, 0.4) gives (0.6, 0.8) and then (1.2, 1.6).
            circle = circle.normalized * dist;
            // The circle's y becomes world Z, so that example returns the caster's center plus
            // (1.2, 0.5, 1.6).
            return mage.Center + new Vector3(circle.x, 0f, circle.y) + Vector3.up * 0.5f;
        }
    }
}
