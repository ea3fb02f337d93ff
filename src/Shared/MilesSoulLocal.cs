using System;
using System.Collections.Generic;
using System.Globalization;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using MilesGemUsage = RollOfTheScout.HostClassManager.MilesGemUsage;

namespace RollOfTheScout.Shared
{
    /// <summary>
    /// 残魂本机侧：客机上的残魂玩家在自己机器上结算宝石效果，主机只计数其上报。
    /// 事件 197：客机 → 主机 7 问候、10 就绪 "26"、9 上报 "26|宝石名|用法"；
    /// 主机 → 客机 8 玩法参数 "26|v0|…|v10|零号守则 1/0|v11"，1 职业快照。主机本机不做任何事。
    /// </summary>
    public sealed class MilesSoulLocal : MonoBehaviour, IOnEventCallback
    {
        internal static MilesSoulLocal Instance;

        private const string MilesSoulCode = "26";
        // The host counts a client as handled locally for 12 s after its last hello and ready.
        private const float HelloInterval = 4f;
        // Same delay as the host's before a gem's petrify reduction lands.
        private const float PetrifyReduceDelay = 0.35f;

        private Action<string> _logInfo;
        private Action<string> _logWarning;
        private int _classCode;
        // v0..v11 as the host sends them; null until the state arrives.
        private float[] _state;
        private bool _ruleZero;
        private float _nextHello;
        private readonly Dictionary<string, float> _useGuardUntil = new Dictionary<string, float>();
        private int _preUsePetrify = -1;
        private float _preUseAt;
        private int _petrifyReduce;
        private float _petrifyReduceAt;
        private int _zeroBaseline;
        private float _zeroFireAt;
        private float _zeroUntil;
        private float _zeroStamina;

        public void Configure(Action<string> logInfo, Action<string> logWarning)
        {
            _logInfo = logInfo;
            _logWarning = logWarning;
        }

        private void Awake()
        {
            Instance = this;
            PhotonNetwork.AddCallbackTarget(this);
        }

        private void OnDestroy()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
            if (Instance == this) Instance = null;
        }

        private bool IsActive(Character local)
            => local != null && _state != null && _classCode == (int)ClassType.MilesSoul && PhotonNetwork.InRoom && !PhotonNetwork.IsMasterClient;

        private void Update()
        {
            // On the host, or outside a room, what an earlier host sent no longer holds.
            if (!PhotonNetwork.InRoom || PhotonNetwork.IsMasterClient)
            {
                _classCode = 0;
                _state = null;
                return;
            }
            Character local = Character.localCharacter;
            if (Time.time >= _nextHello)
            {
                _nextHello = Time.time + HelloInterval;
                // The host answers each hello with the state while this player is a MilesSoul,
                // and each state is answered with ready, which keeps both of its windows open.
                ClassDisplayNet.SendToHost(7, MilesSoulCode);
            }
            if (IsActive(local)) TickPetrify(local);
        }

        public void OnEvent(EventData photonEvent)
        {
            if (photonEvent == null || photonEvent.Code != ClassDisplayNet.EventCode || PhotonNetwork.IsMasterClient) return;
            Photon.Realtime.Player master = PhotonNetwork.MasterClient;
            if (master == null || photonEvent.Sender != master.ActorNumber) return;
            try
            {
                if (!(photonEvent.CustomData is object[] data) || data.Length < 3 || !(data[0] is string tag) || tag != ClassDisplayNet.Tag) return;
                byte type = Convert.ToByte(data[1]);
                string payload = data[2] as string;
                if (string.IsNullOrEmpty(payload)) return;
                if (type == 1)
                {
                    int own = PhotonNetwork.LocalPlayer != null ? PhotonNetwork.LocalPlayer.ActorNumber : 0;
                    int code = 0;
                    foreach (KeyValuePair<int, int> pair in ClassDisplayNet.ParseSnapshot(payload))
                        if (pair.Key == own) code = pair.Value;
                    _classCode = code;
                    // A MilesSoul without the settings asks for them at once; any other class drops them.
                    if (code != (int)ClassType.MilesSoul) _state = null;
                    else if (_state == null) _nextHello = 0f;
                }
                else if (type == 8 && TryParseState(payload))
                {
                    _classCode = (int)ClassType.MilesSoul;
                    if (IsActive(Character.localCharacter)) ClassDisplayNet.SendToHost(10, MilesSoulCode);
                }
            }
            catch (Exception e)
            {
                _logWarning?.Invoke("残魂本机：处理主机事件时异常：" + e.Message);
            }
        }

        /// <summary>
        /// Reads the host's wire order: v0..v10, the rule-zero flag, then v11.
        /// </summary>
        private bool TryParseState(string payload)
        {
            string[] parts = payload.Split('|');
            if (parts.Length != 14 || parts[0] != MilesSoulCode) return false;
            var values = new float[12];
            for (int i = 0; i < 12; i++)
            {
                string part = parts[i < 11 ? i + 1 : 13];
                if (!float.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])) return false;
            }
            _state = values;
            _ruleZero = parts[12] == "1";
            return true;
        }

        public static bool TryParseUsageReport(string payload, out string gemName, out int usageType)
        {
            gemName = null;
            usageType = 0;
            string[] parts = payload != null ? payload.Split('|') : null;
            if (parts == null || parts.Length != 3 || parts[0] != MilesSoulCode || parts[1].Length == 0) return false;
            if (!int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out usageType)) return false;
            gemName = parts[1];
            return true;
        }

        /// <summary>
        /// The gem's prefab name when the item is a Miles gem held by this machine's MilesSoul,
        /// else null.
        /// </summary>
        private string LocalGemName(Item item, Character local)
        {
            if (!IsActive(local) || item == null || item.holderCharacter != local) return null;
            if (!ItemDatabase.TryGetItem(item.itemID, out Item prefab) || prefab == null) return null;
            string name = prefab.gameObject.name;
            return HostClassManager.IsMilesGemName(name) ? name : null;
        }

        // 前缀：记下「使用前」的石化，0.5 秒内不覆盖。
        internal void SnapshotPreUse(Item item)
        {
            Character local = Character.localCharacter;
            if (LocalGemName(item, local) == null) return;
            if (_preUsePetrify >= 0 && Time.time - _preUseAt < 0.5f) return;
            _preUsePetrify = HostApi.GetPetrify(local);
            _preUseAt = Time.time;
        }

        /// <summary>
        /// Applies what the host would apply for this use, then reports it. One gem counts once
        /// within 0.3 s, and a clone counts only when it succeeded.
        /// </summary>
        internal void OnGemUsed(Item item, MilesGemUsage usage, bool cloneSuccess)
        {
            Character local = Character.localCharacter;
            string gemName = LocalGemName(item, local);
            if (gemName == null || (gemName == "Amulet_Clone" && !cloneSuccess)) return;
            if (_useGuardUntil.TryGetValue(gemName, out float until) && Time.time < until) return;
            _useGuardUntil[gemName] = Time.time + 0.3f;
            int preUse = _preUsePetrify >= 0 && Time.time - _preUseAt <= 1.5f ? _preUsePetrify : -1;
            _preUsePetrify = -1;
            Apply(local, gemName, usage, preUse);
            ClassDisplayNet.SendToHost(9, MilesSoulCode + "|" + gemName + "|" + ((int)usage).ToString(CultureInfo.InvariantCulture));
        }

        private void Apply(Character local, string gemName, MilesGemUsage usage, int preUse)
        {
            float[] v = _state;
            // Index of the gem's petrify value; hunger follows it, then extra stamina (not for healing).
            int i = gemName == "Amulet_Healing" ? 0 : gemName == "Amulet_SuperJump" ? 2 : gemName == "Amulet_Clone" ? 5 : 8;
            if (i == 0 && usage == MilesGemUsage.FeedNormal)
            {
                _logInfo?.Invoke("童军的毅力：喂给未昏迷的队友，无职业效果。");
                return;
            }
            if (i == 0 && usage == MilesGemUsage.FeedDowned && _ruleZero)
            {
                if (preUse < 0)
                {
                    _logWarning?.Invoke("零号守则：喂给昏迷队友，但未记录到「使用前」石化值，本次无法等量清除。");
                    return;
                }
                // For 3 s petrify is held at the pre-use value; the extra stamina comes once.
                _zeroBaseline = preUse;
                _zeroStamina = v[11];
                _zeroFireAt = Time.time + PetrifyReduceDelay;
                _zeroUntil = Time.time + 3f;
                _logInfo?.Invoke("零号守则：喂给昏迷队友，石化抵消至 " + preUse + "。");
                return;
            }
            float petrify = v[i], hunger = v[i + 1], extra = i == 0 ? 0f : v[i + 2];
            if (hunger > 0f) HostApi.ApplyStatus(local, CharacterAfflictions.STATUSTYPE.Hunger, -hunger);
            _petrifyReduce += Mathf.RoundToInt(Mathf.Max(0f, petrify) * 100f);
            _petrifyReduceAt = Time.time + PetrifyReduceDelay;
            if (extra != 0f) HostApi.BoostExtraStamina(local, extra);
            _logInfo?.Invoke($"残魂本机：{gemName} 使用，饥饿-{hunger * 100f:0.#}、石化-{petrify * 100f:0.#}、额外体力+{extra * 100f:0.#}");
        }

        private void TickPetrify(Character local)
        {
            // A dead character's pending changes are dropped, as on the host.
            if (local.data != null && local.data.dead)
            {
                _petrifyReduce = 0;
                _zeroUntil = 0f;
                return;
            }
            if (_petrifyReduce > 0 && Time.time >= _petrifyReduceAt)
            {
                HostApi.SetPetrify(local, HostApi.GetPetrify(local) - _petrifyReduce);
                _petrifyReduce = 0;
            }
            if (_zeroUntil > 0f && Time.time >= _zeroFireAt)
            {
                if (HostApi.GetPetrify(local) > _zeroBaseline) HostApi.SetPetrify(local, _zeroBaseline);
                if (_zeroStamina != 0f) HostApi.BoostExtraStamina(local, _zeroStamina);
                _zeroStamina = 0f;
                if (Time.time >= _zeroUntil) _zeroUntil = 0f;
            }
        }
    }
}
