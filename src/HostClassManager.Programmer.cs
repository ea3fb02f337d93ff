/*
 * Runs the host-side cheat behaviour for players whose ledger class is Programmer, using per-frame
 * ticks that accumulate dt against configured intervals. TickProgrammerClean periodically takes
 * part of one random configured status off a Programmer who has no other player within a radius.
 * TickProgrammerCopy drops all existing copies each cycle. It then gives each eligible Programmer
 * one random effect borrowed from another living player's class, and records what was granted in a
 * ProgrammerCopy keyed by ledger id so that CleanupProgrammerCopy can undo it.
 * TickProgrammerCopyRefresh and TickProgrammerCopyTimers reapply the stored copies on time-based
 * schedules until the next cycle replaces them or the target stops qualifying.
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
		/// Each call adds dt to a shared timer; once the timer reaches the interval, every living
		/// Programmer with no other player inside the radius loses the configured amount from one
		/// randomly chosen status that is currently above zero.
		/// </summary>
		private void TickProgrammerClean(List<Character> characters, float dt)
		{
			// A disabled feature also resets the timer, so re-enabling it starts a full interval
			// instead of firing at once.
			if (!ModConfig.Programmer.CheatEnabled.Value)
			{
				this._programmerCleanTimer = 0f;
				return;
			}
			float interval = ModConfig.Programmer.CheatCleanIntervalSeconds.Value;
			// Abs makes a negative configured amount still reduce the status, because the value
			// applied below is always -amount.
			float amount = Mathf.Abs(ModConfig.Programmer.CheatCleanAmount.Value);
			// A zero or negative interval or amount turns the feature off in the same way as the
			// enabled flag, including the timer reset.
			if (interval <= 0f || amount <= 0f)
			{
				this._programmerCleanTimer = 0f;
				return;
			}
			// With interval 10 and dt 0.02, the timer reaches 10 after 500 calls. It then returns
			// to 0, so any overshoot is discarded rather than carried into the next cycle.
			this._programmerCleanTimer += dt;
			if (this._programmerCleanTimer < interval)
			{
				return;
			}
			this._programmerCleanTimer = 0f;
			// A negative radius is treated as 0, so the proximity check still runs with a valid
			// range.
			float radius = Mathf.Max(0f, ModConfig.Programmer.CheatSoloRadius.Value);
			List<CharacterAfflictions.STATUSTYPE> programmerStatusTypes = this.GetProgrammerStatusTypes();
			// If no configured token parsed to a status type, there is nothing to clean. The timer
			// has already been reset, so the next attempt waits a full interval.
			if (programmerStatusTypes.Count == 0)
			{
				return;
			}
			foreach (Character character in characters)
			{
				if (this._ledger.GetClass(character) == ClassType.Programmer)
				{
					if (!HostClassManager.IsDead(character))
					{
						if (!HasOtherPlayerWithin(character, radius))
						{
							// Only statuses with a value above zero go into the candidate list, so
							// the random pick below never lands on a status that is already empty.
							List<CharacterAfflictions.STATUSTYPE> present = new List<CharacterAfflictions.STATUSTYPE>();
							foreach (CharacterAfflictions.STATUSTYPE type in programmerStatusTypes)
							{
								if (HostApi.GetStatus(character, type) > 0f)
								{
									present.Add(type);
								}
							}
							if (present.Count != 0)
							{
								// Each present type is equally likely; with Injury and Hunger both
								// above zero, each has a one-in-two chance.
								CharacterAfflictions.STATUSTYPE picked = present[UnityEngine.Random.Range(0, present.Count)];
								HostApi.ApplyStatus(character, picked, -amount);
								// The log multiplies the amount by 100, so a configured 0.05 is
								// reported as 5 points.
								Plugin.Log.LogInfo(string.Format("[RollOfTheScout] 开挂·无队友：{0} 半径 {1:0.#} 米内无其他玩家，随机削减「{2}」{3:0.#} 点。", new object[]
								{
									HostClassManager.Nick(character),
									radius,
									picked,
									amount * 100f
								}));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Each interval, all existing copies are dropped first. Then every living Programmer with
		/// a ledger id, no positive configured status and no configured insect item copies one
		/// random effect from a random other living player whose class has a non-empty effect pool.
		/// </summary>
		private void TickProgrammerCopy(List<Character> characters, float dt)
		{
			// Turning either flag off removes live copies at once, so granted items and status
			// changes do not outlast the feature.
			if (!ModConfig.Programmer.CheatEnabled.Value || !ModConfig.Programmer.CheatCopyEnabled.Value)
			{
				if (this._programmerCopies.Count > 0)
				{
					this.ClearProgrammerCopies("开挂·复制已关闭");
				}
				this._programmerCopyTimer = 0f;
				return;
			}
			float interval = ModConfig.Programmer.CheatCopyIntervalSeconds.Value;
			// A non-positive interval counts as disabled and goes through the same cleanup.
			if (interval <= 0f)
			{
				if (this._programmerCopies.Count > 0)
				{
					this.ClearProgrammerCopies("开挂·复制已关闭");
				}
				this._programmerCopyTimer = 0f;
				return;
			}
			this._programmerCopyTimer += dt;
			if (this._programmerCopyTimer < interval)
			{
				return;
			}
			this._programmerCopyTimer = 0f;
			// Clearing before re-picking means each Programmer holds at most one copy, and
			// anything granted in the previous cycle is taken back before a new effect is given.
			this.ClearProgrammerCopies("开挂·复制·下一次检测");
			// When the configured list is empty, HasAnyNegativeStatus returns false for everyone,
			// so no Programmer is excluded on status grounds.
			List<CharacterAfflictions.STATUSTYPE> programmerStatusTypes = this.GetProgrammerStatusTypes();
			foreach (Character character in characters)
			{
				if (this._ledger.GetClass(character) == ClassType.Programmer)
				{
					if (!HostClassManager.IsDead(character))
					{
						// The ledger id is the dictionary key; a Programmer without one cannot
						// have a record and is skipped.
						string id = this._ledger.IdOf(character);
						if (!string.IsNullOrEmpty(id))
						{
							if (!this.HasAnyNegativeStatus(character, programmerStatusTypes))
							{
								// The insect check comes after the status check, so it is logged
								// only for Programmers who would otherwise qualify.
								if (this.HasProgrammerInsect(character))
								{
									Plugin.Log.LogInfo("[RollOfTheScout] 开挂·复制：" + HostClassManager.Nick(character) + " 物品栏中仍持有昆虫，本周期不复制职业效果。");
								}
								else
								{
									// Candidate sources must be alive, have a photonView, and hold
									// a class other than None or Programmer whose pool is
									// non-empty, so the pick below always has an effect to return.
									List<Character> sources = new List<Character>();
									foreach (Character other in characters)
									{
										if (other != null && other != character && other.photonView != null && !HostClassManager.IsDead(other))
										{
											ClassType classType = this._ledger.GetClass(other);
											if (classType != ClassType.None && classType != ClassType.Programmer)
											{
												if (HostClassManager.HasObtainableProgrammerCopyEffect(classType))
												{
													sources.Add(other);
												}
											}
										}
									}
									if (sources.Count != 0)
									{
										// Picking the player and then the effect is two-stage:
										// with a one-effect Leader and a two-effect Explorer as
										// sources, each Explorer effect has a one-in-four chance
										// and the Leader effect one-in-two.
										Character source = sources[UnityEngine.Random.Range(0, sources.Count)];
										ClassType sourceClass = this._ledger.GetClass(source);
										if (sourceClass != ClassType.None)
										{
											string effect = HostClassManager.PickProgrammerCopyEffect(sourceClass);
											if (!string.IsNullOrEmpty(effect))
											{
												// A non-null refresh kind makes
												// TickProgrammerCopyRefresh reapply the effect and
												// stops TickProgrammerCopyTimers from ticking it, so
												// each record is driven by at most one of the two
												// schedulers.
												string refreshKind = HostClassManager.ProgrammerCopyRefreshKind(sourceClass, effect);
												float duration = Mathf.Max(0f, ModConfig.Programmer.CheatCopyDurationSeconds.Value);
												float timerInterval = HostClassManager.ProgrammerCopyTimerInterval(sourceClass, effect);
												// float.MaxValue for NextTickAt keeps a record
												// without a timer from ever being due. A
												// RefreshUntil of -1 when the duration is 0 fails
												// the RefreshUntil check in the refresh tick, so
												// reapplying is disabled.
												HostClassManager.ProgrammerCopy programmerCopy = new HostClassManager.ProgrammerCopy
												{
													SourceClass = sourceClass,
													Effect = effect,
													Target = character,
													Interval = timerInterval,
													NextTickAt = ((timerInterval > 0f) ? (Time.time + timerInterval) : float.MaxValue),
													RefreshUntil = ((duration > 0f) ? (Time.time + duration) : -1f),
													RefreshKind = refreshKind,
													NextReapplyAt = Time.time + HostClassManager.ProgrammerCopyRefreshCadence(refreshKind)
												};
												// The record is stored before the effect is applied,
												// so GetActiveProgrammerCopy can find it while items
												// are handed out and can attach ground spawns and
												// the backpack flag for later cleanup.
												this._programmerCopies[id] = programmerCopy;
												this.ApplyProgrammerCopyEffect(character, programmerCopy);
												Plugin.Log.LogInfo(string.Concat(new string[]
												{
													"[RollOfTheScout] 开挂·复制：",
													HostClassManager.Nick(character),
													" 无任何负面状态，复制在场玩家 ",
													HostClassManager.Nick(source),
													" 的职业「",
													ClassLedger.Describe(sourceClass),
													"」随机效果【",
													effect,
													"】，立即给予并持续到下一次检测。"
												}));
												if (ModConfig.Programmer.CheatCopyNotify.Value)
												{
													this.ShowToast(string.Concat(new string[]
													{
														"【Cheat 开挂】: Programmer ",
														HostClassManager.Nick(character),
														" copied \"",
														ClassLedger.DescribeEnglish(sourceClass),
														"\" 【",
														effect,
														"】\n【开挂】：程序员 ",
														HostClassManager.Nick(character),
														" 获得“",
														ClassLedger.Describe(sourceClass),
														"”【",
														effect,
														"】效果"
													}));
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Cleans up and drops records whose target is gone, dead or no longer a Programmer. Live
		/// records are reapplied whenever their refresh cadence comes due, until RefreshUntil
		/// passes.
		/// </summary>
		private void TickProgrammerCopyRefresh()
		{
			if (this._programmerCopies.Count == 0)
			{
				return;
			}
			float time = Time.time;
			List<string> stale = null;
			foreach (KeyValuePair<string, HostClassManager.ProgrammerCopy> pair in this._programmerCopies)
			{
				HostClassManager.ProgrammerCopy rec = pair.Value;
				Character target = rec.Target;
				// The class check means a player whose class changes loses the copy on the next
				// call, even before the copy cycle ends.
				if (target == null || target.photonView == null || this._ledger.GetClass(target) != ClassType.Programmer || HostClassManager.IsDead(target))
				{
					this.CleanupProgrammerCopy(rec, "目标失效");
					if (stale == null)
					{
						stale = new List<string>();
					}
					stale.Add(pair.Key);
				}
				else if (rec.RefreshKind != null && !(rec.RefreshUntil <= 0f) && !(time >= rec.RefreshUntil) && !(time < rec.NextReapplyAt))
				{
					// The next reapply time is counted from now, not from the missed deadline, so
					// a late frame moves the schedule later instead of causing catch-up
					// applications.
					rec.NextReapplyAt = time + HostClassManager.ProgrammerCopyRefreshCadence(rec.RefreshKind);
					this.ApplyProgrammerCopyEffect(target, rec);
				}
			}
			// Keys are removed only after enumeration ends, because removing entries from a
			// Dictionary while iterating it throws InvalidOperationException.
			if (stale != null)
			{
				foreach (string key in stale)
				{
					this._programmerCopies.Remove(key);
				}
			}
		}

		/// <summary>
		/// Drives timer-based copies, meaning a positive Interval and no refresh kind. Each one is
		/// reapplied once its NextTickAt is reached, and the next tick is counted from the current
		/// time.
		/// </summary>
		private void TickProgrammerCopyTimers()
		{
			if (this._programmerCopies.Count == 0)
			{
				return;
			}
			float time = Time.time;
			foreach (KeyValuePair<string, HostClassManager.ProgrammerCopy> pair in this._programmerCopies)
			{
				HostClassManager.ProgrammerCopy rec = pair.Value;
				// This check does not look at death or class; invalid targets are removed by
				// TickProgrammerCopyRefresh instead.
				if (!(rec.Interval <= 0f) && rec.RefreshKind == null)
				{
					Character target = rec.Target;
					if (target != null && target.photonView != null && !(time < rec.NextTickAt))
					{
						// With Interval 5, the tick made at creation through
						// ApplyProgrammerCopyEffect is followed by one roughly every 5 seconds. A
						// long frame pushes later ticks back rather than firing twice.
						rec.NextTickAt = time + rec.Interval;
						this.ApplyProgrammerCopyEffect(target, rec);
					}
				}
			}
		}

		/// <summary>
		/// Undoes every record and then empties the dictionary, so a record is never undone twice.
		/// </summary>
		private void ClearProgrammerCopies(string reason)
		{
			if (this._programmerCopies.Count == 0)
			{
				return;
			}
			foreach (KeyValuePair<string, HostClassManager.ProgrammerCopy> pair in this._programmerCopies)
			{
				this.CleanupProgrammerCopy(pair.Value, reason);
			}
			this._programmerCopies.Clear();
		}

		/// <summary>
		/// Reverses a record: it removes named inventory items, destroys tracked ground spawns,
		/// removes an equipped backpack, negates recorded status and stamina changes, and sets
		/// petrify back to its saved absolute value.
		/// </summary>
		private void CleanupProgrammerCopy(HostClassManager.ProgrammerCopy rec, string reason)
		{
			if (rec == null)
			{
				return;
			}
			Character target = rec.Target;
			// With no live target, nothing is undone, and callers still drop the record.
			if (target == null || target.photonView == null)
			{
				return;
			}
			// Items are removed by prefab name, so matching items the player already held may be
			// affected as well.
			if (!string.IsNullOrEmpty(rec.Item1))
			{
				HostApi.RemoveItemsFromInventorySlots(target, rec.Item1);
			}
			if (!string.IsNullOrEmpty(rec.Item2))
			{
				HostApi.RemoveItemsFromInventorySlots(target, rec.Item2);
			}
			// The list is cleared after the destroy calls so that a second cleanup of the same
			// record finds nothing left to destroy.
			if (rec.GroundItems != null)
			{
				foreach (GameObject groundItem in rec.GroundItems)
				{
					if (groundItem != null)
					{
						PhotonNetwork.Destroy(groundItem);
					}
				}
				rec.GroundItems.Clear();
			}
			// This is set only when GiveProgrammerCopyBackpack equipped a backpack into an empty
			// slot, never when the player already wore one.
			if (rec.RemoveBackpack)
			{
				HostApi.RemoveBackpack(target);
			}
			// The undo applies the negated amount. A lowering copy records only what it could take
			// away: a Doctor copy on 0.03 Injury records -0.03 and is undone with +0.03.
			if (rec.Status1 != null)
			{
				HostApi.ApplyStatus(target, rec.Status1.Value, -rec.Status1Amount);
			}
			if (rec.Status2 != null)
			{
				HostApi.ApplyStatus(target, rec.Status2.Value, -rec.Status2Amount);
			}
			// A stamina grant is undone by boosting by the negated recorded amount, so 0.05
			// granted is matched by -0.05.
			if (rec.StaminaUndo != 0f)
			{
				HostApi.BoostExtraStamina(target, -rec.StaminaUndo);
			}
			// Petrify is restored as an absolute value rather than a delta. A negative
			// PetrifyRestore means there is nothing to restore.
			if (rec.PetrifyRestore >= 0)
			{
				HostApi.SetPetrify(target, rec.PetrifyRestore);
			}
			Plugin.Log.LogInfo(string.Concat(new string[]
			{
				"[RollOfTheScout] 开挂·复制清理（",
				reason,
				"）：",
				HostClassManager.Nick(target),
				" 撤销【",
				ClassLedger.Describe(rec.SourceClass),
				"·",
				rec.Effect,
				"】",
				rec.StopRefreshOnly ? "（加速 / 无限体力无法远端移除，已停止续发）" : "。"
			}));
		}

		/// <summary>
		/// Returns at the first listed status that is above zero; an empty list yields false.
		/// </summary>
		private bool HasAnyNegativeStatus(Character p, List<CharacterAfflictions.STATUSTYPE> types)
		{
			foreach (CharacterAfflictions.STATUSTYPE type in types)
			{
				if (HostApi.GetStatus(p, type) > 0f)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True if any of the three configured insect item names counts above zero in the player's
		/// inventory.
		/// </summary>
		private bool HasProgrammerInsect(Character p)
		{
			return CountItemInInventory(p, ModConfig.Programmer.BugTickItem.Value) > 0 || CountItemInInventory(p, ModConfig.Programmer.BugScorpionItem.Value) > 0 || CountItemInInventory(p, ModConfig.Programmer.BugWormItem.Value) > 0;
		}

		/// <summary>
		/// Source classes are limited to those with a non-null, non-empty pool, which keeps
		/// PickProgrammerCopyEffect from returning null for a chosen source.
		/// </summary>
		private static bool HasObtainableProgrammerCopyEffect(ClassType cls)
		{
			string[] pool = HostClassManager.ProgrammerCopyEffectPool(cls);
			return pool != null && pool.Length != 0;
		}

		/// <summary>
		/// Parses the configured status list into distinct, defined enum values and caches them
		/// against the raw string.
		/// </summary>
		private List<CharacterAfflictions.STATUSTYPE> GetProgrammerStatusTypes()
		{
			string raw = ModConfig.Programmer.CheatCleanTypes.Value;
			// The cache is used only when the raw text is unchanged and the parsed list is
			// non-empty, so a config that parses to nothing is parsed again on every call.
			if (raw == this._programmerStatusTypesRaw && this._programmerStatusTypes.Count > 0)
			{
				return this._programmerStatusTypes;
			}
			this._programmerStatusTypesRaw = raw;
			this._programmerStatusTypes.Clear();
			foreach (string token in WeightedPicker.ParseList(raw))
			{
				CharacterAfflictions.STATUSTYPE type;
				// TryParse also accepts numeric strings, so IsDefined rejects numbers that match
				// no enum member. Contains drops repeated tokens.
				if (Enum.TryParse<CharacterAfflictions.STATUSTYPE>(token, out type) && Enum.IsDefined(typeof(CharacterAfflictions.STATUSTYPE), type) && !this._programmerStatusTypes.Contains(type))
				{
					this._programmerStatusTypes.Add(type);
				}
			}
			return this._programmerStatusTypes;
		}

		/// <summary>
		/// Lists the effect names a Programmer can copy from each class; classes not listed return
		/// null and can never be a copy source.
		/// </summary>
		private static string[] ProgrammerCopyEffectPool(ClassType cls)
		{
			switch (cls)
			{
			case ClassType.Explorer:
				return new string[]
				{
					"开路",
					"高代谢"
				};
			case ClassType.Leader:
				return new string[]
				{
					"号召"
				};
			case ClassType.Logistician:
				return new string[]
				{
					"备战充分"
				};
			case ClassType.Doctor:
				return new string[]
				{
					"护理学",
					"毒理学"
				};
			case ClassType.Assassin:
				return new string[]
				{
					"刺杀"
				};
			case ClassType.Cook:
				return new string[]
				{
					"后勤保障"
				};
			case ClassType.M:
				return new string[]
				{
					"享受",
					"耐受"
				};
			case ClassType.Savage:
				return new string[]
				{
					"不拿拿",
					"自然韧性"
				};
			case ClassType.Scout:
				return new string[]
				{
					"集体"
				};
			case ClassType.StandardBearer:
				return new string[]
				{
					"执旗"
				};
			case ClassType.Daihao:
				return new string[]
				{
					"生产",
					"我们全都是"
				};
			case ClassType.Saint:
				return new string[]
				{
					"辟谷养生",
					"完美主义"
				};
			case ClassType.Mage:
				return new string[]
				{
					"魔法卷轴"
				};
			case ClassType.Challenger:
				return new string[]
				{
					"顶级玩家"
				};
			case ClassType.MasterChef:
				return new string[]
				{
					"自带厨具",
					"破坏大师"
				};
			case ClassType.Hamster:
				return new string[]
				{
					"我全都要"
				};
			case ClassType.Firefighter:
				return new string[]
				{
					"火线救援"
				};
			case ClassType.Narcissist:
				return new string[]
				{
					"化妆盒"
				};
			case ClassType.Gunner:
				return new string[]
				{
					"开炮"
				};
			case ClassType.Band:
				return new string[]
				{
					"乐器"
				};
			case ClassType.MilesSoul:
				return new string[]
				{
					"封印解放"
				};
			case ClassType.Qu:
				return new string[]
				{
					"好多区",
					"区块链"
				};
			case ClassType.Astronaut:
				return new string[]
				{
					"NASA",
					"轻飘飘"
				};
			case ClassType.Langwang:
				return new string[]
				{
					"精品大果"
				};
			default:
				return null;
			}
		}

		/// <summary>
		/// Picks uniformly from the class pool, returning null for classes without one.
		/// </summary>
		private static string PickProgrammerCopyEffect(ClassType cls)
		{
			string[] pool = HostClassManager.ProgrammerCopyEffectPool(cls);
			if (pool == null || pool.Length == 0)
			{
				return null;
			}
			return pool[UnityEngine.Random.Range(0, pool.Length)];
		}

		/// <summary>
		/// Grants the copied effect to p and stores in rec what was given, so cleanup can reverse
		/// it. Timer-based effects go through the timer path only, and the per-class switch handles
		/// one-shot effects.
		/// </summary>
		private void ApplyProgrammerCopyEffect(Character p, HostClassManager.ProgrammerCopy rec)
		{
			// For a timed effect, the item names are recorded before the first immediate tick, so
			// cleanup knows what to remove even when later ticks give more.
			if (rec.Interval > 0f)
			{
				this.RegisterProgrammerCopyTimerItem(rec);
				this.ProgrammerCopyTimerTick(p, rec);
				return;
			}
			switch (rec.SourceClass)
			{
			case ClassType.Explorer:
				rec.Item1 = "ClimbingSpike";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·开路");
				return;
			case ClassType.Leader:
				rec.Status1 = CharacterAfflictions.STATUSTYPE.Curse;
				rec.Status1Amount = ModConfig.Leader.InitCurseAmount.Value;
				rec.StaminaUndo = ModConfig.Leader.InitExtraStamina.Value;
				// The current petrify is saved before the change, so cleanup can set this exact
				// value back.
				rec.PetrifyRestore = HostApi.GetPetrify(p);
				HostApi.ApplyStatus(p, rec.Status1.Value, rec.Status1Amount);
				// With current petrify 30 and a configured amount of 0.25, the new value is 30 +
				// 25 = 55, clamped to the range 0 to 100.
				HostApi.SetPetrify(p, Mathf.Clamp(rec.PetrifyRestore + Mathf.RoundToInt(ModConfig.Leader.InitPetrifyAmount.Value * 100f), 0, 100));
				HostApi.BoostExtraStamina(p, rec.StaminaUndo);
				return;
			case ClassType.Logistician:
				// Each option has an even chance. The chosen name is also recorded in Item1, so it
				// can be removed from inventory slots during cleanup.
				rec.Item1 = ((UnityEngine.Random.value < 0.5f) ? "Backpack" : "Jetpack");
				this.GiveProgrammerCopyBackpack(p, rec.Item1, "开挂·备战充分");
				return;
			case ClassType.Doctor:
				rec.Status1 = CharacterAfflictions.STATUSTYPE.Injury;
				rec.Status1Amount = -Mathf.Min(0.05f, HostApi.GetStatus(p, rec.Status1.Value));
				HostApi.ApplyStatus(p, rec.Status1.Value, rec.Status1Amount);
				return;
			case ClassType.Assassin:
				rec.Item1 = "RitualDagger";
				rec.Item2 = "HealingDart Variant";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·刺杀");
				this.GiveProgrammerCopyItem(p, rec.Item2, "开挂·刺杀");
				return;
			case ClassType.Pandora:
				rec.Item1 = "PandorasBox";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·潘多拉");
				return;
			case ClassType.Necromancer:
				rec.Item1 = "BookOfBones";
				rec.Status1 = CharacterAfflictions.STATUSTYPE.Curse;
				rec.Status1Amount = ModConfig.Necromancer.InitCurseAmount.Value;
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·骸骨");
				HostApi.ApplyStatus(p, rec.Status1.Value, rec.Status1Amount);
				return;
			case ClassType.M:
				rec.StaminaUndo = 0.05f;
				HostApi.BoostExtraStamina(p, rec.StaminaUndo);
				return;
			case ClassType.Savage:
				rec.Item1 = "Berrynana Pink";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·不拿拿");
				return;
			case ClassType.Scout:
				rec.Status1 = CharacterAfflictions.STATUSTYPE.Injury;
				// Each status is lowered by at most 0.025 and only by what is present, so a status
				// at 0.01 records -0.01.
				rec.Status1Amount = -Mathf.Min(0.025f, HostApi.GetStatus(p, rec.Status1.Value));
				rec.Status2 = CharacterAfflictions.STATUSTYPE.Hunger;
				rec.Status2Amount = -Mathf.Min(0.025f, HostApi.GetStatus(p, rec.Status2.Value));
				HostApi.ApplyStatusPair(p, rec.Status1.Value, rec.Status1Amount, rec.Status2.Value, rec.Status2Amount);
				return;
			case ClassType.StandardBearer:
				rec.Item1 = "Flag_Plantable_Checkpoint";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·执旗");
				return;
			case ClassType.Dancer:
				rec.StaminaUndo = 0.05f;
				HostApi.BoostExtraStamina(p, rec.StaminaUndo);
				return;
			case ClassType.Daihao:
				rec.Item1 = "NestEgg";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·生产");
				return;
			case ClassType.Saint:
				rec.Status1 = CharacterAfflictions.STATUSTYPE.Hunger;
				// Hunger is lowered by up to 1, which takes all current hunger up to that amount;
				// only the removed part is recorded for undo.
				rec.Status1Amount = -Mathf.Min(1f, HostApi.GetStatus(p, rec.Status1.Value));
				HostApi.ApplyStatus(p, rec.Status1.Value, rec.Status1Amount);
				return;
			case ClassType.Mage:
				rec.Item1 = "GuidebookPageScroll Variant";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·魔法卷轴");
				return;
			case ClassType.Challenger:
				// The effect name decides between the item grant and the curse-and-petrify branch
				// below.
				if (rec.Effect == "顶级玩家")
				{
					rec.Item1 = "RescueHook_Infinite";
					rec.Item2 = "Glider";
					this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·顶级玩家");
					this.GiveProgrammerCopyItem(p, rec.Item2, "开挂·顶级玩家");
					return;
				}
				rec.Status1 = CharacterAfflictions.STATUSTYPE.Curse;
				rec.Status1Amount = ModConfig.Challenger.InitCurseAmount.Value;
				rec.PetrifyRestore = HostApi.GetPetrify(p);
				HostApi.ApplyStatus(p, rec.Status1.Value, rec.Status1Amount);
				HostApi.SetPetrify(p, Mathf.Clamp(rec.PetrifyRestore + Mathf.RoundToInt(ModConfig.Challenger.InitPetrifyAmount.Value * 100f), 0, 100));
				return;
			case ClassType.MasterChef:
				rec.Item1 = "PortableStovetopItem";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·自带厨具");
				return;
			case ClassType.Cook:
				rec.Item1 = "PortableStovetopItem";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·后勤保障");
				return;
			case ClassType.Pacifist:
				rec.Status1 = CharacterAfflictions.STATUSTYPE.Curse;
				rec.Status1Amount = ModConfig.Pacifist.InitCurseAmount.Value;
				HostApi.ApplyStatus(p, rec.Status1.Value, rec.Status1Amount);
				return;
			case ClassType.Hamster:
				rec.Item1 = "Backpack";
				this.GiveProgrammerCopyBackpack(p, "Backpack", "开挂·我全都要");
				return;
			case ClassType.Firefighter:
				// Sprint cannot be recorded for undo here; the flag only changes the wording of
				// the cleanup log.
				rec.StopRefreshOnly = true;
				this.GrantSprint(p, "开挂·火线救援", true, -1f);
				return;
			case ClassType.Narcissist:
				rec.Item1 = "Sunscreen";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·化妆盒");
				return;
			case ClassType.LoneWolf:
				rec.StaminaUndo = 0.05f;
				HostApi.BoostExtraStamina(p, rec.StaminaUndo);
				return;
			case ClassType.Gunner:
				rec.Item1 = "ScoutCannonItem";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·开炮");
				return;
			case ClassType.Band:
				rec.Item1 = "Bugle";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·乐器");
				return;
			case ClassType.MilesSoul:
				rec.StopRefreshOnly = true;
				this.GrantInfiniteStamina(p, "开挂·封印解放");
				return;
			case ClassType.Qu:
				rec.Item1 = "EarlyWorm";
				this.GiveProgrammerCopyItem(p, rec.Item1, "开挂·好多区");
				return;
			case ClassType.Astronaut:
				rec.Status1 = CharacterAfflictions.STATUSTYPE.Hot;
				rec.Status1Amount = -Mathf.Min(0.05f, HostApi.GetStatus(p, rec.Status1.Value));
				rec.Status2 = CharacterAfflictions.STATUSTYPE.Cold;
				rec.Status2Amount = -Mathf.Min(0.05f, HostApi.GetStatus(p, rec.Status2.Value));
				HostApi.ApplyStatusPair(p, rec.Status1.Value, rec.Status1Amount, rec.Status2.Value, rec.Status2Amount);
				return;
			case ClassType.Langwang:
			{
				// Both configured berries are weighted by their configured weights, and entries
				// with a blank prefab name are removed first.
				List<WeightedItem> pool = new List<WeightedItem>
				{
					new WeightedItem(ModConfig.Langwang.GreenBerryItem.Value, ModConfig.Langwang.GreenBerryWeight.Value),
					new WeightedItem(ModConfig.Langwang.PurpleBerryItem.Value, ModConfig.Langwang.PurpleBerryWeight.Value)
				};
				pool.RemoveAll((WeightedItem item) => string.IsNullOrWhiteSpace(item.PrefabName));
				string picked = WeightedPicker.Pick(pool);
				// When no entry survives, nothing is given and Item1 stays empty, so cleanup has
				// no item to remove.
				if (string.IsNullOrEmpty(picked))
				{
					return;
				}
				rec.Item1 = picked;
				this.GiveProgrammerCopyItem(p, picked, "开挂·精品大果");
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// Tries to put the item into an empty inventory slot first. If that fails, it spawns the
		/// item at the player's feet and attaches it to the active copy record so cleanup can
		/// destroy it over the network.
		/// </summary>
		private void GiveProgrammerCopyItem(Character p, string prefabName, string reason)
		{
			if (string.IsNullOrEmpty(prefabName))
			{
				return;
			}
			ItemSlot itemSlot;
			if (HostApi.GiveItemToInventorySlots(p, prefabName, out itemSlot))
			{
				Plugin.Log.LogInfo(string.Concat(new string[]
				{
					"[RollOfTheScout] ",
					reason,
					"：",
					HostClassManager.Nick(p),
					" 获得 1 个 ",
					prefabName,
					"（放入空物品栏）。"
				}));
				return;
			}
			GameObject spawned = HostApi.SpawnItemAtFeet(p, prefabName);
			if (spawned == null)
			{
				Plugin.Log.LogWarning(string.Concat(new string[]
				{
					"[RollOfTheScout] ",
					reason,
					"：",
					HostClassManager.Nick(p),
					" 物品栏已满且脚下生成失败，",
					prefabName,
					" 未能发放。"
				}));
				return;
			}
			// A spawn without an active record, such as when no record is stored for this player,
			// is not tracked and is left alone by cleanup.
			HostClassManager.ProgrammerCopy activeProgrammerCopy = this.GetActiveProgrammerCopy(p);
			if (activeProgrammerCopy != null)
			{
				if (activeProgrammerCopy.GroundItems == null)
				{
					activeProgrammerCopy.GroundItems = new List<GameObject>();
				}
				activeProgrammerCopy.GroundItems.Add(spawned);
			}
			Plugin.Log.LogInfo(string.Concat(new string[]
			{
				"[RollOfTheScout] ",
				reason,
				"：",
				HostClassManager.Nick(p),
				" 物品栏已满，",
				prefabName,
				" 已在脚下生成。"
			}));
		}

		/// <summary>
		/// Equips the backpack only into an empty backpack slot. A player who already wears one
		/// gets it as an ordinary item instead, so the worn backpack is never replaced.
		/// </summary>
		private void GiveProgrammerCopyBackpack(Character p, string backpackPrefab, string reason)
		{
			if (string.IsNullOrEmpty(backpackPrefab))
			{
				return;
			}
			// This path does not set RemoveBackpack, so cleanup will not unequip the player's own
			// backpack.
			if (HostApi.HasBackpack(p))
			{
				Plugin.Log.LogInfo(string.Concat(new string[]
				{
					"[RollOfTheScout] ",
					reason,
					"：",
					HostClassManager.Nick(p),
					" 已装备背包 → ",
					backpackPrefab,
					" 按普通物品发放（不放入 / 不覆盖已装备背包）。"
				}));
				this.GiveProgrammerCopyItem(p, backpackPrefab, reason);
				return;
			}
			// RemoveBackpack is set only after a successful equip, so cleanup removes only a
			// backpack this code put on.
			if (HostApi.EquipBackpack(p, backpackPrefab, null))
			{
				HostClassManager.ProgrammerCopy activeProgrammerCopy = this.GetActiveProgrammerCopy(p);
				if (activeProgrammerCopy != null)
				{
					activeProgrammerCopy.RemoveBackpack = true;
				}
				Plugin.Log.LogInfo(string.Concat(new string[]
				{
					"[RollOfTheScout] ",
					reason,
					"：",
					HostClassManager.Nick(p),
					" 未装备背包 → 已装备 1 个 ",
					backpackPrefab,
					"（空背包）。"
				}));
				return;
			}
			Plugin.Log.LogWarning(string.Concat(new string[]
			{
				"[RollOfTheScout] ",
				reason,
				"：",
				HostClassManager.Nick(p),
				" 装备 ",
				backpackPrefab,
				" 失败（背包槽未就绪）。"
			}));
		}

		/// <summary>
		/// Looks up the current record through the player's ledger id, returning null for a null
		/// player, a missing id or no stored record.
		/// </summary>
		private HostClassManager.ProgrammerCopy GetActiveProgrammerCopy(Character p)
		{
			if (p == null)
			{
				return null;
			}
			string id = this._ledger.IdOf(p);
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			HostClassManager.ProgrammerCopy result;
			this._programmerCopies.TryGetValue(id, out result);
			return result;
		}

		/// <summary>
		/// Returns the tick period in seconds for effects that repeat, and 0 for one-shot effects.
		/// For example, a Doctor copy of "护理学" ticks every 8 seconds and "毒理学" every 3. Some
		/// classes return the same period whatever the effect.
		/// </summary>
		private static float ProgrammerCopyTimerInterval(ClassType cls, string effect)
		{
			switch (cls)
			{
			case ClassType.Explorer:
				if (effect != "高代谢")
				{
					return 0f;
				}
				return 40f;
			case ClassType.Leader:
				if (effect != "号召")
				{
					return 0f;
				}
				return 180f;
			case ClassType.Doctor:
				if (effect != "护理学")
				{
					if (effect != "毒理学")
					{
						return 0f;
					}
					return 3f;
				}
				else
				{
					return 8f;
				}
			case ClassType.Pandora:
				return 5f;
			case ClassType.Necromancer:
				if (effect != "亡灵")
				{
					return 0f;
				}
				return 5f;
			case ClassType.M:
				if (effect != "耐受")
				{
					return 0f;
				}
				return 10f;
			case ClassType.Savage:
				if (effect != "自然韧性")
				{
					if (effect != "不拿拿")
					{
						return 0f;
					}
					return 60f;
				}
				else
				{
					return 5f;
				}
			case ClassType.Dancer:
				return 60f;
			case ClassType.Daihao:
				if (effect != "脚滑")
				{
					if (effect != "我们全都是")
					{
						if (effect != "生产")
						{
							return 0f;
						}
						return 60f;
					}
					else
					{
						return 30f;
					}
				}
				else
				{
					return 150f;
				}
			case ClassType.Saint:
				if (effect != "教诲")
				{
					if (effect != "完美主义")
					{
						return 0f;
					}
					return 60f;
				}
				else
				{
					return 10f;
				}
			case ClassType.MasterChef:
				if (effect != "手暖炉")
				{
					if (effect != "破坏大师")
					{
						return 0f;
					}
					return 60f;
				}
				else
				{
					return 1f;
				}
			case ClassType.Qu:
				if (effect != "区块链")
				{
					if (effect != "好多区")
					{
						return 0f;
					}
					return 60f;
				}
				else
				{
					return 7f;
				}
			case ClassType.Astronaut:
				if (effect != "NASA")
				{
					if (effect != "轻飘飘")
					{
						return 0f;
					}
					return 120f;
				}
				else
				{
					return 5f;
				}
			case ClassType.LoneWolf:
				return 15f;
			case ClassType.Gunner:
				return 120f;
			case ClassType.Cook:
				return 180f;
			case ClassType.Mage:
				return 180f;
			case ClassType.Langwang:
				return 100f;
			default:
				return 0f;
			}
		}

		/// <summary>
		/// Records only the item names a timed effect hands out, so cleanup can remove them from
		/// inventory; it gives nothing itself. Langwang records both berry names because either one
		/// may be granted.
		/// </summary>
		private void RegisterProgrammerCopyTimerItem(HostClassManager.ProgrammerCopy rec)
		{
			switch (rec.SourceClass)
			{
			case ClassType.Savage:
				rec.Item1 = "Berrynana Pink";
				return;
			case ClassType.Daihao:
				rec.Item1 = "NestEgg";
				return;
			case ClassType.Mage:
				rec.Item1 = "GuidebookPageScroll Variant";
				return;
			case ClassType.Cook:
				rec.Item1 = "PortableStovetopItem";
				return;
			case ClassType.Gunner:
				rec.Item1 = "ScoutCannonItem";
				return;
			case ClassType.Langwang:
				rec.Item1 = ModConfig.Langwang.GreenBerryItem.Value;
				rec.Item2 = ModConfig.Langwang.PurpleBerryItem.Value;
				return;
			default:
				return;
			}
		}
	}
}
