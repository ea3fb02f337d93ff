/*
 * Sends class-display data and a few control messages over a single Photon custom event, code 197,
 * whose content is always an object array of the tag, a type byte and a text. Display messages go
 * through Broadcast, which sends nothing when display sync is off. The gameplay message and
 * messages to the host go straight to Raise. Lists of (number, text) pairs are packed by Join into
 * one length-prefixed string and read back by ParseClassNames, and ParseSnapshot adds integer
 * parsing on top of it for the class snapshot.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;

namespace RollOfTheScout
{
    /// <summary>
    /// 职业显示的网络半边：Photon 自定义事件 197，内容为 { 标记, 类型, 文本 }。
    /// 主机 → 客机：1 职业快照、2 提示、3 职业名、4 关键词、5 简介、6 定向提示、8 残魂玩法参数；
    /// 客机 → 主机：7 问候、9 宝石使用上报、10 就绪（见 Shared.MilesSoulLocal）。
    /// </summary>
    internal static class ClassDisplayNet
    {
        internal const byte EventCode = 197;
        internal const string Tag = Plugin.Guid;

        /// <summary>
        /// These two option objects are created once and reused for every send. Others leaves out
        /// the sending client, and MasterClient reaches only the current master client.
        /// </summary>
        private static readonly RaiseEventOptions ToOthers = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        private static readonly RaiseEventOptions ToHost = new RaiseEventOptions { Receivers = ReceiverGroup.MasterClient };

        public static void BroadcastClassSnapshot(List<KeyValuePair<int, int>> snapshot)
        {
            // Class codes become invariant-culture digits, so the snapshot travels in the same
            // Join format as the text lists and parses back the same way on any locale.
            var pairs = new List<KeyValuePair<int, string>>(snapshot.Count);
            foreach (KeyValuePair<int, int> pair in snapshot)
                pairs.Add(new KeyValuePair<int, string>(pair.Key, pair.Value.ToString(CultureInfo.InvariantCulture)));
            Broadcast(1, Join(pairs));
        }

        public static void BroadcastToast(string text) => Broadcast(2, text);

        public static void BroadcastClassNames(List<KeyValuePair<int, string>> classNames) => Broadcast(3, Join(classNames));

        public static void BroadcastClassKeywords(List<KeyValuePair<int, string>> keywords) => Broadcast(4, Join(keywords));

        public static void BroadcastClassIntro(List<KeyValuePair<int, string>> intros) => Broadcast(5, Join(intros));

        /// <summary>
        /// Goes only to that actor, and the receiver checks the number in the text as well.
        /// </summary>
        public static void BroadcastTargetedToast(int actorNumber, string text)
        {
            if (!ModConfig.General.DisplaySync.Value) return;
            // The text is prefixed with the actor number and a tab, so actor 4 and "hi" give
            // "4\thi". A new options object is built on each call because the target actor differs
            // each time.
            Raise(6, actorNumber.ToString(CultureInfo.InvariantCulture) + "\t" + text, new RaiseEventOptions { TargetActors = new[] { actorNumber } });
        }

        /// <summary>
        /// Gameplay, not display: DisplaySync does not stop it.
        /// </summary>
        public static void SendMilesGameplayState(int actorNumber, string payload)
            => Raise(8, payload, new RaiseEventOptions { TargetActors = new[] { actorNumber } });

        internal static void SendToHost(byte type, string data) => Raise(type, data, ToHost);

        // 开关「职业显示-网络同步」关闭时不广播任何显示内容。
        private static void Broadcast(byte type, string data)
        {
            if (!ModConfig.General.DisplaySync.Value) return;
            Raise(type, data, ToOthers);
        }

        private static void Raise(byte type, string data, RaiseEventOptions options)
            => PhotonNetwork.RaiseEvent(EventCode, new object[] { Tag, type, data }, options, SendOptions.SendReliable);

        /// <summary>
        /// Each pair is written as "key:length:text", so the text may hold any character. Example:
        /// (3, "a:b") and (26, "") give "3:3:a:b26:0:".
        /// </summary>
        private static string Join(List<KeyValuePair<int, string>> pairs)
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<int, string> pair in pairs)
            {
                // A null text is written with length 0 and comes back from parsing as an empty
                // string, not as null.
                string text = pair.Value ?? string.Empty;
                // The length counts UTF-16 chars, which is the same unit Substring uses when
                // ParseClassNames reads the text back.
                sb.Append(pair.Key.ToString(CultureInfo.InvariantCulture)).Append(':')
                  .Append(text.Length.ToString(CultureInfo.InvariantCulture)).Append(':').Append(text);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads what Join wrote and stops at the first malformed pair, keeping those before it.
        /// </summary>
        public static IEnumerable<KeyValuePair<int, string>> ParseClassNames(string data)
        {
            var result = new List<KeyValuePair<int, string>>();
            int i = 0;
            // An empty data gives an empty list. A null data throws on Length.
            while (i < data.Length)
            {
                int keyEnd = data.IndexOf(':', i);
                int lengthEnd = keyEnd < 0 ? -1 : data.IndexOf(':', keyEnd + 1);
                // Each round finds the key colon, then the length colon after it. A missing colon
                // ends the parse. The key is parsed with Integer, so it may carry a minus sign, as
                // Join writes for negative keys. The length is parsed with None, so it must be
                // plain digits. A length that runs past the end of data also ends the parse.
                if (lengthEnd < 0
                    || !int.TryParse(data.Substring(i, keyEnd - i), NumberStyles.Integer, CultureInfo.InvariantCulture, out int key)
                    || !int.TryParse(data.Substring(keyEnd + 1, lengthEnd - keyEnd - 1), NumberStyles.None, CultureInfo.InvariantCulture, out int length)
                    || length > data.Length - lengthEnd - 1)
                    break;
                result.Add(new KeyValuePair<int, string>(key, data.Substring(lengthEnd + 1, length)));
                // Tracing "3:3:a:b26:0:": key 3, length 3, text "a:b", and i becomes 7. Next comes
                // key 26, length 0, text "", and i becomes 12, which equals Length and ends the
                // loop.
                i = lengthEnd + 1 + length;
            }
            return result;
        }

        public static IEnumerable<KeyValuePair<int, int>> ParseSnapshot(string data)
        {
            var result = new List<KeyValuePair<int, int>>();
            foreach (KeyValuePair<int, string> pair in ParseClassNames(data))
            {
                // A pair whose text is not an integer is skipped and the rest are kept. A
                // malformed frame, by contrast, stops the whole parse.
                if (int.TryParse(pair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int code))
                    result.Add(new KeyValuePair<int, int>(pair.Key, code));
            }
            return result;
        }
    }
}
