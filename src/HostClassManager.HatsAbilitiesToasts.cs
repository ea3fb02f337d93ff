/*
 * Manages the host-side Halloween pumpkin hat, several class abilities, the on-screen toast queue
 * and the class-list key. ForcePumpkinHat records each player's own hat in a snapshot keyed by
 * HalloweenKeyOf, then writes the pumpkin hat. OnHalloweenShrugEmote later swaps between the
 * pumpkin and that recorded hat. RevertHalloweenHats puts the recorded hats back, patches stored
 * avatar data, and then clears every per-player Halloween collection. The ability methods gather
 * characters in a radius through HostApi, filter them by class, death or immunity, and apply
 * statuses, stamina or items. Toasts are held in two parallel lists that share indices: text and
 * expiry time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zorro.Core;

namespace RollOfTheScout;
using Player = Photon.Realtime.Player;

public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
{
    /// <summary>
    /// Returns 1 only when this call saved the pumpkin hat, and 0 in every other case. The original
    /// hat is learned while the snapshot is unfrozen. It freezes once the grace window has passed,
    /// so the pumpkin hat it writes afterwards is never taken as the original.
    /// </summary>
    private int ForcePumpkinHat(PersistentPlayerDataService service, Player player, string key)
	{
		if (player == null || service == null || string.IsNullOrEmpty(key))
			return 0;
		PersistentPlayerData data = service.GetPlayerData(player);
		if (data == null)
			return 0;
		if (data.customizationData == null)
			data.customizationData = new CharacterCustomizationData();
		CharacterCustomizationData d = data.customizationData;
		if (!_halloweenHatSnapshots.TryGetValue(key, out var snap))
		{
			// A new key starts its grace window at the current time.
			snap = new HalloweenHatSnapshot
			{
				Player = player,
				FirstSeenAt = Time.time
			};
			_halloweenHatSnapshots[key] = snap;
		}
		else if (snap.Player == null || snap.Player.ActorNumber != player.ActorNumber)
		{
			snap.Player = player;
			_halloweenHatShowingOriginal.Remove(key);
			_halloweenHatShrugCooldownUntil.Remove(key);
			if (snap.Hat < 0)
			{
				snap.FirstSeenAt = Time.time;
				snap.Frozen = false;
			}
			else
			{
				snap.Frozen = true;
			}
		}
		if (!snap.Frozen)
		{
			// During the grace window the latest non-pumpkin hat overwrites the record. Example:
			// with FirstSeenAt 10 and a 2-second grace, calls before time 12 only record and
			// return 0; the first call at 12 or later freezes the snapshot.
			if (d.currentHat != HalloweenPumpkinHatId)
				snap.Hat = d.currentHat;
			if (Time.time < snap.FirstSeenAt + HalloweenHatRecordGraceSeconds)
				return 0;
			snap.Frozen = true;
		}
		// Frozen with no recorded hat. If the player already wears the pumpkin, the original can't
		// be learned, so nothing is done; otherwise the current hat is recorded now.
		if (snap.Hat < 0)
		{
			if (d.currentHat == HalloweenPumpkinHatId)
				return 0;
			snap.Hat = d.currentHat;
		}
		if (d.currentHat == HalloweenPumpkinHatId)
			return 0;
		// CorrectValues may change the id. If it no longer equals the pumpkin id afterwards, the
		// data is not saved and the player is skipped with a warning.
		d.currentHat = HalloweenPumpkinHatId;
		d.CorrectValues();
		if (d.currentHat != HalloweenPumpkinHatId)
		{
			Plugin.Log.LogWarning($"[{"RollOfTheScout"}] \u4e07\u5723\u8282\uff1a\u5e3d\u5b50\u7f16\u53f7 {HalloweenPumpkinHatId} \u8d85\u51fa\u539f\u7248\u8303\u56f4\uff0c\u5df2\u8df3\u8fc7 {player.NickName}\u3002");
			return 0;
		}
		// The data is saved before the notice is sent, so the toast follows a real change.
		service.SetPlayerData(player, data);
		NotifyHalloweenHat(player, key);
		return 1;
	}

	private void NotifyHalloweenHat(Player player, string key)
	{
		// HashSet.Add returns false for a key already present, so each key gets at most one notice
		// until the snapshots are reset.
		if (player == null || string.IsNullOrEmpty(key) || !_halloweenHatNotified.Add(key))
			return;
		// The local player gets the toast straight into this client's queue. Anyone else gets it
		// through a targeted broadcast by actor number.
		if (PhotonNetwork.LocalPlayer != null && player.ActorNumber == PhotonNetwork.LocalPlayer.ActorNumber)
		{
			PushLocalToast("Happy Halloween!\n万圣节快乐！");
		}
		else
		{
			ClassDisplayNet.BroadcastTargetedToast(player.ActorNumber, "Happy Halloween!\n万圣节快乐！");
		}
	}

	/// <summary>
	/// Prefers UserId, which stays the same across rejoins. Otherwise it uses "#" plus the actor
	/// number, e.g. actor 5 gives "#5". PruneHalloweenHatEntries relies on that prefix.
	/// </summary>
	private static string HalloweenKeyOf(Player player)
	{
		if (player == null)
			return null;
		if (!string.IsNullOrEmpty(player.UserId))
			return player.UserId;
		return "#" + player.ActorNumber;
	}

	/// <summary>
	/// Clears the active flag, then restores the recorded hat for each player who is still in the
	/// room and whose current hat differs. SyncAvatarHatAfterHalloween must run before
	/// ResetHalloweenHatSnapshots, because it reads the snapshots that the reset clears.
	/// </summary>
	private void RevertHalloweenHats()
	{
		PersistentPlayerDataService service = GameHandler.GetService<PersistentPlayerDataService>();
		_halloweenHatActive = false;
		if (service != null && _halloweenHatSnapshots.Count > 0)
		{
			int restored = 0;
			foreach (KeyValuePair<string, HalloweenHatSnapshot> kv in _halloweenHatSnapshots)
			{
				HalloweenHatSnapshot snap = kv.Value;
				if (snap == null || snap.Player == null || snap.Hat < 0 || !IsPlayerStillInRoom(snap.Player))
					continue;
				PersistentPlayerData data = service.GetPlayerData(snap.Player);
				if (data == null)
					continue;
				if (data.customizationData == null)
					data.customizationData = new CharacterCustomizationData();
				if (data.customizationData.currentHat != snap.Hat)
				{
					data.customizationData.currentHat = snap.Hat;
					data.customizationData.CorrectValues();
					service.SetPlayerData(snap.Player, data);
					restored++;
				}
			}
			Plugin.Log.LogInfo($"[{"RollOfTheScout"}] \u4e07\u5723\u8282\uff1a\u5357\u74dc\u5934\u5df2\u5173\u95ed\uff0c\u5df2\u6062\u590d {restored} \u540d\u73a9\u5bb6\u7684\u539f\u672c\u5934\u9970\u3002");
		}
		SyncAvatarHatAfterHalloween();
		ResetHalloweenHatSnapshots();
	}

	/// <summary>
	/// For each stored avatar whose owner has a recorded hat, writes that hat into the avatar data
	/// and nulls Applied. It then empties _avatarApplied and _avatarNextCheck. It does nothing if
	/// either dictionary is empty.
	/// </summary>
	private void SyncAvatarHatAfterHalloween()
	{
		if (_avatarOriginals.Count == 0 || _halloweenHatSnapshots.Count == 0)
			return;
		foreach (KeyValuePair<string, AvatarSnapshot> pair in _avatarOriginals)
		{
			AvatarSnapshot snap = pair.Value;
			if (snap == null || snap.Player == null)
				continue;
			string key = HalloweenKeyOf(snap.Player);
			if (key != null && _halloweenHatSnapshots.TryGetValue(key, out var hatSnap) && hatSnap != null && hatSnap.Hat >= 0)
			{
				if (snap.Data != null)
					snap.Data.currentHat = hatSnap.Hat;
				snap.Applied = null;
			}
		}
		_avatarApplied.Clear();
		_avatarNextCheck.Clear();
	}

	private void PruneHalloweenHatEntries()
	{
		if (_halloweenHatSnapshots.Count > 0)
		{
			_halloweenHatStaleKeys.Clear();
			// Only "#"-prefixed keys missing from _halloweenHatSeenKeys are removed; UserId keys
			// are kept. The keys are collected first because a Dictionary cannot be changed while
			// it is being enumerated.
			foreach (KeyValuePair<string, HalloweenHatSnapshot> kv in _halloweenHatSnapshots)
			{
				if (kv.Key.Length > 0 && kv.Key[0] == '#' && !_halloweenHatSeenKeys.Contains(kv.Key))
					_halloweenHatStaleKeys.Add(kv.Key);
			}
			for (int i = 0; i < _halloweenHatStaleKeys.Count; i++)
				_halloweenHatSnapshots.Remove(_halloweenHatStaleKeys[i]);
		}
		_halloweenHatStaleKeys.Clear();
	}

	private static bool IsPlayerStillInRoom(Player player)
	{
		if (player == null)
			return false;
		Room room = PhotonNetwork.CurrentRoom;
		// Membership is checked by actor number, so a player who rejoined under a new actor number
		// counts as gone.
		return room != null && room.Players != null && room.Players.ContainsKey(player.ActorNumber);
	}

	/// <summary>
	/// Only acts while the pumpkin hat is active. The emote name must equal EmoteShrug, or
	/// normalize to "shrug", ignoring case.
	/// </summary>
	private void OnHalloweenShrugEmote(Character character, string emoteName)
	{
		if (!_halloweenHatActive)
			return;
		if (string.IsNullOrEmpty(emoteName))
			return;
		if (!string.Equals(emoteName, EmoteShrug, StringComparison.OrdinalIgnoreCase) && !string.Equals(NormalizeEmoteName(emoteName), "shrug", StringComparison.OrdinalIgnoreCase))
			return;
		if (character == null || character.photonView == null || character.photonView.Owner == null)
			return;
		string key = HalloweenKeyOf(character.photonView.Owner);
		if (key == null)
			return;
		// Per-key cooldown. Shrugs before the stored time are ignored.
		if (_halloweenHatShrugCooldownUntil.TryGetValue(key, out var cooldownUntil) && Time.time < cooldownUntil)
			return;
		if (!_halloweenHatSnapshots.TryGetValue(key, out var snap) || snap == null)
			return;
		PersistentPlayerDataService service = GameHandler.GetService<PersistentPlayerDataService>();
		if (service == null || snap.Player == null)
			return;
		PersistentPlayerData data = service.GetPlayerData(snap.Player);
		if (data == null)
			return;
		if (data.customizationData == null)
			data.customizationData = new CharacterCustomizationData();
		CharacterCustomizationData d = data.customizationData;
		// Presence in _halloweenHatShowingOriginal means the original hat is currently shown, so
		// the next shrug goes back to the pumpkin. With no recorded hat the method returns before
		// any cooldown is set.
		bool showingOriginal = _halloweenHatShowingOriginal.Contains(key);
		int next;
		if (showingOriginal)
		{
			next = HalloweenPumpkinHatId;
			_halloweenHatShowingOriginal.Remove(key);
		}
		else
		{
			if (snap.Hat < 0)
				return;
			next = snap.Hat;
			_halloweenHatShowingOriginal.Add(key);
		}
		// Saves only when the hat actually changes, but the cooldown below is set either way.
		if (d.currentHat != next)
		{
			d.currentHat = next;
			d.CorrectValues();
			service.SetPlayerData(snap.Player, data);
		}
		_halloweenHatShrugCooldownUntil[key] = Time.time + HalloweenHatShrugCooldownSeconds;
		Plugin.Log.LogInfo("[RollOfTheScout] \u4e07\u5723\u8282\uff1a" + Nick(character) + " \u505a\u4e86\u803d\u80a9\u8868\u60c5\uff0c\u5934\u9970\u5df2\u5207\u6362\u4e3a" + (showingOriginal ? $"\u5357\u74dc\u5934\uff08{HalloweenPumpkinHatId}\uff09\u3002" : $"\u539f\u672c\u5e3d\u5b50\uff08{next}\uff09\u3002"));
	}

	/// <summary>
	/// Excludes bots and characters with no owning Photon player.
	/// </summary>
	private static bool CanUseHalloweenHatTarget(Character c)
	{
		if (c == null || c.isBot)
			return false;
		if (c.photonView == null || c.photonView.Owner == null)
			return false;
		return true;
	}

	/// <summary>
	/// Clears only the per-player collections; the flags and timers are left alone.
	/// </summary>
	private void ResetHalloweenHatSnapshots()
	{
		_halloweenHatSnapshots.Clear();
		_halloweenHatNotified.Clear();
		_halloweenHatShowingOriginal.Clear();
		_halloweenHatShrugCooldownUntil.Clear();
		_halloweenHatSeenKeys.Clear();
		_halloweenHatStaleKeys.Clear();
	}

	/// <summary>
	/// Full reset: the collections plus the active flag, the last desired state and both scheduling
	/// times.
	/// </summary>
	private void ResetHalloweenHatState()
	{
		ResetHalloweenHatSnapshots();
		_halloweenHatActive = false;
		_halloweenHatLastDesired = false;
		_halloweenHatNextToggleAt = 0f;
		_halloweenHatNextCheck = 0f;
	}

	/// <summary>
	/// Sends a stop RPC to all clients for each climbing mode the target is in, and returns true if
	/// any was sent. An exception is logged and the value gathered so far is returned.
	/// </summary>
	private static bool InterruptClimbing(Character target)
	{
		if (target == null || target.photonView == null || target.data == null)
			return false;
		bool pulled = false;
		try
		{
			if (target.data.isClimbing)
			{
				target.photonView.RPC("StopClimbingRpc", RpcTarget.All, 0f);
				pulled = true;
			}
			if (target.data.isRopeClimbing)
			{
				target.photonView.RPC("StopRopeClimbingRpc", RpcTarget.All, false);
				pulled = true;
			}
			if (target.data.isVineClimbing)
			{
				target.photonView.RPC("StopVineClimbingRpc", RpcTarget.All, false);
				pulled = true;
			}
		}
		catch (Exception ex)
		{
			Plugin.Log.LogWarning("[RollOfTheScout] \u6253\u65ad\u6500\u722c\u65f6\u5f02\u5e38\uff1a" + ex.Message);
		}
		return pulled;
	}

	/// <summary>
	/// Returns 2 as soon as any other living Scout or Leader is within radius, 1 if only other
	/// living characters are there, and 0 if none. Example: a living Doctor plus a dead Scout
	/// nearby gives 1.
	/// </summary>
	private int ScoutCompanyTier(Character scout, float radius)
	{
		if (scout == null)
			return 0;
		List<Character> chars = HostApi.GetCharactersInRadius(scout.Center, radius);
		bool nearby = false;
		foreach (Character c in chars)
		{
			if (c == null || c == scout || IsDead(c))
				continue;
			ClassType cls = _ledger.GetClass(c);
			if (cls == ClassType.Scout || cls == ClassType.Leader)
				return 2;
			nearby = true;
		}
		return nearby ? 1 : 0;
	}

	/// <summary>
	/// The timer is kept by the caller through ref and gains deltaTime each call. When it reaches
	/// the interval it is reset to 0, dropping any overshoot. Example: interval 5 at 50 fps fires
	/// about every 250 frames. Only living Scouts whose tier equals the requested tier are
	/// affected.
	/// </summary>
	private void FireScoutTierStatus(List<Character> characters, ref float timer, float interval, int tier, float radius, CharacterAfflictions.STATUSTYPE type, float amount)
	{
		if (interval <= 0f || amount == 0f)
			return;
		timer += Time.deltaTime;
		if (timer < interval)
			return;
		timer = 0f;
		foreach (Character c in characters)
		{
			if (_ledger.GetClass(c) != ClassType.Scout || IsDead(c))
				continue;
			if (ScoutCompanyTier(c, radius) == tier)
				HostApi.ApplyStatus(c, type, amount);
		}
	}

	/// <summary>
	/// Same timing and tier filter as FireScoutTierStatus, but it boosts extra stamina instead of
	/// applying a status.
	/// </summary>
	private void FireScoutTierStamina(List<Character> characters, ref float timer, float interval, int tier, float radius, float amount)
	{
		if (interval <= 0f || amount == 0f)
			return;
		timer += Time.deltaTime;
		if (timer < interval)
			return;
		timer = 0f;
		foreach (Character c in characters)
		{
			if (_ledger.GetClass(c) != ClassType.Scout || IsDead(c))
				continue;
			if (ScoutCompanyTier(c, radius) == tier)
				HostApi.BoostExtraStamina(c, amount);
		}
	}

	/// <summary>
	/// Skips only when both amounts are zero. Both statuses go in one ApplyStatusPair call.
	/// </summary>
	private void FireScoutTierPair(List<Character> characters, ref float timer, float interval, int tier, float radius, CharacterAfflictions.STATUSTYPE typeA, float amountA, CharacterAfflictions.STATUSTYPE typeB, float amountB)
	{
		if (interval <= 0f || (amountA == 0f && amountB == 0f))
			return;
		timer += Time.deltaTime;
		if (timer < interval)
			return;
		timer = 0f;
		foreach (Character c in characters)
		{
			if (_ledger.GetClass(c) != ClassType.Scout || IsDead(c))
				continue;
			if (ScoutCompanyTier(c, radius) == tier)
				HostApi.ApplyStatusPair(c, typeA, amountA, typeB, amountB);
		}
	}

	/// <summary>
	/// Counts living characters of class Daihao within radius, excluding daihao itself. daihao must
	/// not be null, since its Center is read directly.
	/// </summary>
	private int CountOtherDaihaoInRadius(Character daihao, float radius)
	{
		int n = 0;
		List<Character> chars = HostApi.GetCharactersInRadius(daihao.Center, radius);
		foreach (Character c in chars)
		{
			if (c == null || c == daihao || _ledger.GetClass(c) != ClassType.Daihao || IsDead(c))
				continue;
			n++;
		}
		return n;
	}

	/// <summary>
	/// Checks run in this order: transcendent, Pandora-immune, Miles-immune. Each skip is logged,
	/// and the first matching reason wins. The caster is included only when BoxIncludeSelf is set.
	/// </summary>
	private void DoPandora(Character pandora)
	{
		float radius = ModConfig.Pandora.BoxRadius.Value;
		bool includeSelf = ModConfig.Pandora.BoxIncludeSelf.Value;
		List<Character> targets = HostApi.GetCharactersInRadius(pandora.Center, radius);
		int affected = 0;
		foreach (Character c in targets)
		{
			if (c == null || (!includeSelf && c == pandora) || IsDead(c))
				continue;
			if (IsTranscendent(c))
			{
				Plugin.Log.LogInfo("[RollOfTheScout] \u8d85\u7136\u7269\u5916\uff1a" + Nick(c) + " \u514d\u75ab\u6f58\u591a\u62c9\u9b54\u76d2\u3002");
				continue;
			}
			if (IsPandoraImmune(c))
			{
				Plugin.Log.LogInfo("[RollOfTheScout] \u9876\u7ea7\u73a9\u5bb6\uff1a" + Nick(c) + " \u514d\u75ab\u6f58\u591a\u62c9\u9b54\u76d2\u3002");
				continue;
			}
			if (IsMilesPandoraImmune(c))
			{
				Plugin.Log.LogInfo("[RollOfTheScout] \u53d7\u8bc5\u6b8b\u9b42\uff1a" + Nick(c) + " \u514d\u75ab\u6f58\u591a\u62c9\u9b54\u76d2\u3002");
				continue;
			}
			GrantPandoraBox(c);
			affected++;
		}
		string selfNote = includeSelf ? "\u542b\u81ea\u8eab" : "\u4e0d\u542b\u81ea\u5df1";
		Plugin.Log.LogInfo($"[{"RollOfTheScout"}] \u6f58\u591a\u62c9\uff1a{Nick(pandora)} \u5bf9\u534a\u5f84 {radius:0.#} \u7c73\u5185\u7684 {affected} \u540d\u73a9\u5bb6\u65bd\u52a0\u4e86\u6f58\u591a\u62c9\u9b54\u76d2\uff08{selfNote}\uff09\u3002");
	}

	private void GrantPandoraBox(Character character)
	{
		EnqueueTransientFeed(character, "PandorasBox", "潘多拉", TransientKind.PandoraBox, -1f);
	}

	/// <summary>
	/// Affects every character the radius query returns, with no dead or self check. Hunger and
	/// Injury are lowered by the configured amounts because they are negated.
	/// </summary>
	private void DoInspire(Character leader)
	{
		float radius = ModConfig.Leader.InspireRadius.Value;
		float extraStamina = ModConfig.Leader.InspireExtraStamina.Value;
		float hunger = ModConfig.Leader.InspireHungerAmount.Value;
		float heal = ModConfig.Leader.InspireHealAmount.Value;
		List<Character> targets = HostApi.GetCharactersInRadius(leader.Center, radius);
		foreach (Character c in targets)
		{
			if (extraStamina != 0f)
				HostApi.BoostExtraStamina(c, extraStamina);
			HostApi.ApplyStatusPair(c, CharacterAfflictions.STATUSTYPE.Hunger, -hunger, CharacterAfflictions.STATUSTYPE.Injury, -heal);
		}
		Plugin.Log.LogInfo(string.Format("[{0}] \u9886\u88c5\u53f7\u53ec\uff1a{1} \u5f71\u54cd\u4e86 {2} \u540d\u89d2\u8272\u3002", "RollOfTheScout", leader.photonView.Owner.NickName, targets.Count));
	}

	private void DoInspireDrowsy(Character leader)
	{
		float radius = ModConfig.Leader.InspireDrowsyRadius.Value;
		float clear = ModConfig.Leader.InspireDrowsyClearAmount.Value;
		// A non-positive clear amount disables the effect. The log multiplies by 100, so 0.25
		// shows as 25.
		if (clear <= 0f)
			return;
		List<Character> targets = HostApi.GetCharactersInRadius(leader.Center, radius);
		foreach (Character c in targets)
			HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Drowsy, -clear);
		Plugin.Log.LogInfo(string.Format("[{0}] \u9886\u88c5\u53f7\u53ec\u00b7\u6e05\u9192\uff1a{1} \u4e3a {2} \u540d\u89d2\u8272\u6e05\u9664\u56f0\u5026 {3:0.#} \u70b9\u3002", "RollOfTheScout", leader.photonView.Owner.NickName, targets.Count, clear * 100f));
	}

	private void DoAirdrop(Character logistician)
	{
		// At least one item is attempted even if AirdropCount is 0 or negative. The loop stops as
		// soon as the inventory has no empty slot. A null pick still uses up one attempt.
		int count = Mathf.Max(1, ModConfig.Logistician.AirdropCount.Value);
		string owner = ((logistician.photonView != null && logistician.photonView.Owner != null) ? logistician.photonView.Owner.NickName : "?");
		for (int i = 0; i < count; i++)
		{
			if (!HostApi.HasEmptyItemSlot(logistician))
			{
				Plugin.Log.LogInfo("[RollOfTheScout] \u7d27\u6025\u7a7a\u6295\uff1a" + owner + " \u7684 3 \u4e2a\u7269\u54c1\u680f\u5df2\u6ee1\uff0c\u672c\u6b21\u4e0d\u53d1\u653e\u3002");
				break;
			}
			string pick = PickAirdropItem();
			if (!string.IsNullOrEmpty(pick))
			{
				if (HostApi.GiveItemToInventorySlots(logistician, pick, out var _))
				{
					Plugin.Log.LogInfo("[RollOfTheScout] \u7d27\u6025\u7a7a\u6295\uff1a" + owner + " \u7684\u7269\u54c1\u680f\u83b7\u5f97 " + pick);
				}
			}
		}
	}

	private static string PickAirdropItem()
	{
		List<string> blacklist = WeightedPicker.ParseList(ModConfig.Logistician.AirdropBlacklist.Value);
		List<string> pool = WeightedPicker.ParseList(ModConfig.Logistician.AirdropPool.Value);
		// With an empty configured pool, every item name in ItemDatabase becomes a candidate.
		if (pool.Count == 0)
		{
			ItemDatabase db = SingletonAsset<ItemDatabase>.Instance;
			if (db != null && db.Objects != null)
			{
				foreach (Item it in db.Objects)
				{
					if (it != null)
						pool.Add(it.name);
				}
			}
		}
		List<string> filtered = new List<string>();
		foreach (string p in pool)
		{
			// The blacklist is matched with List.Contains, so it is exact and case-sensitive.
			if (!blacklist.Contains(p))
				filtered.Add(p);
		}
		if (filtered.Count == 0)
			return null;
		// Random.Range on ints excludes the maximum, so any index from 0 to Count-1 can be picked.
		return filtered[UnityEngine.Random.Range(0, filtered.Count)];
	}

	private void DoPoisonReduce(Character doctor)
	{
		float radius = ModConfig.Doctor.PoisonReduceRadius.Value;
		float ally = ModConfig.Doctor.PoisonReduceAlly.Value;
		float mult = ModConfig.Doctor.PoisonReduceSelfMultiplier.Value;
		List<Character> targets = HostApi.GetCharactersInRadius(doctor.Center, radius);
		foreach (Character c in targets)
		{
			bool self = c == doctor;
			// The doctor gets the ally amount times the self multiplier. Example: ally 0.1 and
			// multiplier 0.5 give the doctor 0.05. A non-positive result applies nothing, and
			// Poison and Spores are lowered by the same amount.
			float poisonAmount = ally * (self ? mult : 1f);
			if (!(poisonAmount <= 0f))
				HostApi.ApplyStatusPair(c, CharacterAfflictions.STATUSTYPE.Poison, -poisonAmount, CharacterAfflictions.STATUSTYPE.Spores, -poisonAmount);
		}
	}

	private void DoNursing(Character doctor)
	{
		float radius = ModConfig.Doctor.NursingRadius.Value;
		float ally = ModConfig.Doctor.NursingAlly.Value;
		float mult = ModConfig.Doctor.NursingSelfMultiplier.Value;
		List<Character> targets = HostApi.GetCharactersInRadius(doctor.Center, radius);
		foreach (Character c in targets)
		{
			bool self = c == doctor;
			// Same self-multiplier rule as DoPoisonReduce, applied to Injury only.
			float injureHeal = ally * (self ? mult : 1f);
			if (!(injureHeal <= 0f))
				HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Injury, -injureHeal);
		}
	}

	/// <summary>
	/// Skeletons in the radius gain stamina. Other characters gain Poison unless transcendent. The
	/// necromancer and the dead are skipped, and a zero radius or both amounts zero disables the
	/// aura.
	/// </summary>
	private void DoNecromancerAura(Character necromancer)
	{
		float radius = ModConfig.Necromancer.AuraRadius.Value;
		if (radius <= 0f)
			return;
		float humanPoison = ModConfig.Necromancer.AuraHumanPoison.Value;
		float skeletonStamina = ModConfig.Necromancer.AuraSkeletonStamina.Value;
		if (humanPoison == 0f && skeletonStamina == 0f)
			return;
		List<Character> targets = HostApi.GetCharactersInRadius(necromancer.Center, radius);
		foreach (Character c in targets)
		{
			if (c == null || c == necromancer || IsDead(c))
				continue;
			if (IsSkeleton(c))
			{
				if (skeletonStamina != 0f)
					HostApi.BoostExtraStamina(c, skeletonStamina);
				continue;
			}
			if (humanPoison == 0f)
				continue;
			if (IsTranscendent(c))
			{
				Plugin.Log.LogInfo("[RollOfTheScout] \u8d85\u7136\u7269\u5916\uff1a" + Nick(c) + " \u514d\u75ab\u4ea1\u7075\u5149\u73af\u4e2d\u6bd2\u3002");
				continue;
			}
			HostApi.ApplyStatus(c, CharacterAfflictions.STATUSTYPE.Poison, humanPoison);
		}
	}

	/// <summary>
	/// Feeds FortifiedMilk to each living skeleton in radius other than the necromancer. It logs
	/// only when at least one skeleton was fed.
	/// </summary>
	private void GrantNecromancerAuraInvincibility(Character necromancer)
	{
		float radius = ModConfig.Necromancer.AuraRadius.Value;
		if (radius <= 0f)
			return;
		List<Character> targets = HostApi.GetCharactersInRadius(necromancer.Center, radius);
		int n = 0;
		foreach (Character c in targets)
		{
			if (c == null || c.photonView == null || c == necromancer || IsDead(c))
				continue;
			if (!IsSkeleton(c))
				continue;
			FeedTransientItem(c, "FortifiedMilk", "\u4ea1\u7075\u5149\u73af");
			n++;
		}
		if (n > 0)
		{
			Plugin.Log.LogInfo(string.Format("[{0}] \u4ea1\u7075\uff1a{1} \u7684\u5149\u73af\u4e3a\u534a\u5f84 {2:0.#} \u7c73\u5185 {3} \u540d\u9ab7\u9ac5\u73a9\u5bb6\u65bd\u52a0\u4e86\u65e0\u654c\uff08\u5976\u767d\u91d1\uff09\u3002", "RollOfTheScout", Nick(necromancer), radius, n));
		}
	}

	/// <summary>
	/// Adds Injury to a living Challenger who hooked someone. A non-positive configured amount
	/// disables it.
	/// </summary>
	public void OnChallengerHookedCharacter(Character holder)
	{
		if (holder == null)
			return;
		if (_ledger.GetClass(holder) != ClassType.Challenger)
			return;
		float injure = ModConfig.Challenger.DisdainInjury.Value;
		if (injure <= 0f)
			return;
		if (IsDead(holder))
			return;
		HostApi.ApplyStatus(holder, CharacterAfflictions.STATUSTYPE.Injury, injure);
		Plugin.Log.LogInfo(string.Format("[{0}] 不屑：{1} 用抓钩钩到了玩家，自身损伤 +{2:0.#}。", "RollOfTheScout", Nick(holder), injure * 100f));
	}

	/// <summary>
	/// Shows the toast on this client and broadcasts it to the others.
	/// </summary>
	private void ShowToast(string text)
	{
		if (string.IsNullOrEmpty(text))
			return;
		PushLocalToast(text);
		ClassDisplayNet.BroadcastToast(text);
	}

	private void ShowToastTargeted(Character target, string text)
	{
		if (target == null || string.IsNullOrEmpty(text))
			return;
		// Without an owner the broadcast goes out with actor -1. A local copy is pushed only when
		// the target is this client's character.
		int targetActor = ((target.photonView != null && target.photonView.Owner != null) ? target.photonView.Owner.ActorNumber : (-1));
		if (Character.localCharacter == target)
			PushLocalToast(text);
		ClassDisplayNet.BroadcastTargetedToast(targetActor, text);
	}

	/// <summary>
	/// This client always gets the notice. The trickster and the victim each get a targeted copy if
	/// they have a valid owner.
	/// </summary>
	private void ShowTricksterNotice(Character trickster, Character victim, string text)
	{
		if (string.IsNullOrEmpty(text))
			return;
		PushLocalToast(text);
		BroadcastTargetedToastTo(trickster, text);
		BroadcastTargetedToastTo(victim, text);
	}

	private static void BroadcastTargetedToastTo(Character character, string text)
	{
		if (character == null || string.IsNullOrEmpty(text))
			return;
		Player owner = ((character.photonView != null) ? character.photonView.Owner : null);
		// Actor numbers of 0 or below are not sent.
		if (owner == null || owner.ActorNumber <= 0)
			return;
		ClassDisplayNet.BroadcastTargetedToast(owner.ActorNumber, text);
	}

	/// <summary>
	/// Three foods use fixed English and Chinese names. Others use the UI item name, or the prefab
	/// name, for English. Chinese comes from the "NAME_" localization key, falling back to GetName
	/// and then to the prefab name, and exceptions are swallowed at each step.
	/// </summary>
	private static void TricksterItemNames(Item prefab, string prefabName, out string english, out string chinese)
	{
		if (string.Equals(prefabName, "TrailMix", StringComparison.OrdinalIgnoreCase))
		{
			english = "mixed nuts";
			chinese = "混合坚果";
			return;
		}
		if (string.Equals(prefabName, "Marshmallow", StringComparison.OrdinalIgnoreCase))
		{
			english = "marshmallow";
			chinese = "棉花糖";
			return;
		}
		if (string.Equals(prefabName, "Lollipop", StringComparison.OrdinalIgnoreCase))
		{
			english = "big lollipop";
			chinese = "大棒棒糖";
			return;
		}
		english = ((prefab != null && prefab.UIData != null && !string.IsNullOrEmpty(prefab.UIData.itemName)) ? prefab.UIData.itemName : prefabName);
		chinese = null;
		if (prefab != null && prefab.UIData != null && !string.IsNullOrEmpty(prefab.UIData.itemName))
		{
			try
			{
				chinese = LocalizedText.GetText("NAME_" + prefab.UIData.itemName, LocalizedText.Language.SimplifiedChinese);
			}
			catch (Exception)
			{
				chinese = null;
			}
		}
		if (string.IsNullOrEmpty(chinese))
		{
			try
			{
				chinese = ((prefab != null) ? prefab.GetName() : prefabName);
			}
			catch (Exception)
			{
				chinese = prefabName;
			}
		}
	}

	private void PushLocalToast(string text)
	{
		if (string.IsNullOrEmpty(text))
			return;
		// The queue is bounded: at capacity the oldest entry is removed from both lists, keeping
		// text and expiry aligned by index. _toastVersion rises on every change.
		if (_toasts.Count >= ToastMaxCount)
		{
			_toasts.RemoveAt(0);
			_toastExpiries.RemoveAt(0);
		}
		_toasts.Add(text);
		_toastExpiries.Add(Time.time + ToastDuration);
		_toastVersion++;
	}

	private void ExpireToasts()
	{
		if (_toasts.Count == 0)
			return;
		float now = Time.time;
		// Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
		for (int i = _toasts.Count - 1; i >= 0; i--)
		{
			if (now >= _toastExpiries[i])
			{
				_toasts.RemoveAt(i);
				_toastExpiries.RemoveAt(i);
				_toastVersion++;
			}
		}
	}

	private void UpdateClassListInput()
	{
		RefreshClassListInputCache();
		KeyCode key = _classListKeyParsed;
		bool down = Input.GetKeyDown(key);
		bool held = Input.GetKey(key);
		// Mode 1 shows the list while the key is held, mode 3 flips it on each press, and any
		// other mode shows it for ClassListPressDuration after a press.
		if (_classListModeKind == 1)
		{
			_classListHeld = held;
		}
		else if (_classListModeKind == 3)
		{
			if (down)
				_classListToggled = !_classListToggled;
		}
		else if (down)
		{
			_classListPressUntil = Time.time + ClassListPressDuration;
		}
	}

	private void RefreshClassListInputCache()
	{
		string keyRaw = ModConfig.General.ClassListKey.Value;
		// The key and mode are parsed again only when their config strings change.
		if (!string.Equals(_classListKeyRaw, keyRaw))
		{
			_classListKeyRaw = keyRaw;
			_classListKeyParsed = ParseKey(keyRaw);
		}
		string modeRaw = ModConfig.General.ClassListMode.Value ?? string.Empty;
		if (!string.Equals(_classListModeRaw, modeRaw))
		{
			_classListModeRaw = modeRaw;
			string lower = modeRaw.ToLowerInvariant();
			int kind;
			// Hold is tested first, so a value containing both "hold" and "toggle" becomes 1.
			// Example: "Toggle" lowercases to "toggle" and gives 3. Anything unmatched gives 2.
			if (modeRaw.Trim() == "1" || modeRaw.Contains("按住") || lower.Contains("hold"))
				kind = 1;
			else if (modeRaw.Trim() == "3" || modeRaw.Contains("切换") || lower.Contains("toggle"))
				kind = 3;
			else
				kind = 2;
			_classListModeKind = kind;
		}
	}

	private static KeyCode ParseKey(string text)
	{
		// An empty or unparsable key name falls back to Tab.
		if (!string.IsNullOrEmpty(text) && Enum.TryParse<KeyCode>(text.Trim(), ignoreCase: true, out var key))
			return key;
		return KeyCode.Tab;
	}

	private bool ClassListVisible()
	{
		RefreshClassListInputCache();
		int kind = _classListModeKind;
		if (kind == 1)
			return _classListHeld;
		if (kind == 3)
			return _classListToggled;
		return Time.time < _classListPressUntil;
	}

	/// <summary>
	/// The master client reads the ledger directly. Other clients use _remoteClassMap by owner
	/// actor number, and an unknown owner gives 0.
	/// </summary>
	private int GetLocalClassCode(Character character)
	{
		if (PhotonNetwork.IsMasterClient)
			return (int)_ledger.GetClass(character);
		Player owner = ((character != null && character.photonView != null) ? character.photonView.Owner : null);
		if (owner != null && _remoteClassMap.TryGetValue(owner.ActorNumber, out var code))
			return code;
		return 0;
	}

	public int GetLocalClassCodeByActor(int actor)
	{
		if (PhotonNetwork.IsMasterClient)
		{
			// Linear scan that returns the class of the first character owned by actor, or 0 when
			// none is found.
			List<Character> all = Character.AllCharacters;
			if (all != null)
			{
				for (int i = 0; i < all.Count; i++)
				{
					Character c = all[i];
					if (c == null || c.photonView == null || c.photonView.Owner == null || c.photonView.Owner.ActorNumber != actor)
						continue;
					return (int)_ledger.GetClass(c);
				}
			}
			return 0;
		}
		if (!_remoteClassMap.TryGetValue(actor, out var code))
			return 0;
		return code;
	}
}
