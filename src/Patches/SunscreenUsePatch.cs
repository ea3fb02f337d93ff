using System;
using HarmonyLib;
using Photon.Pun;

namespace RollOfTheScout.Patches
{
    /// <summary>
    /// 自恋狂·精致 / 化学中毒：防晒喷雾用完最后一次时，主机通知 HostClassManager。
    /// 与食用事件通道并存，OnNarcissistSunscreenUsedUp 的 1.5 秒窗口把两者合并为一次。
    /// </summary>
    public static class SunscreenUsePatch
    {
        public static void Postfix(Action_ReduceUses __instance)
        {
            try
            {
                if (!PhotonNetwork.IsMasterClient) { return; }
                if (__instance == null || HostClassManager.Instance == null) { return; }
                if (!ModConfig.General.Enabled.Value || !ModConfig.Narcissist.Enabled.Value) { return; }

                // The action sits on the spray item; whoever holds it used it.
                Item item = __instance.GetComponent<Item>();
                if (item == null || item.holderCharacter == null) { return; }

                string sunscreen = ModConfig.Narcissist.SunscreenItem.Value;
                if (string.IsNullOrEmpty(sunscreen)) { return; }
                Item templateItem;
                if (!ItemDatabase.TryGetItem(item.itemID, out templateItem) || templateItem == null) { return; }
                if (templateItem.gameObject.name != sunscreen) { return; }

                // Only the use that reaches the spray's total uses counts as a bottle used up.
                IntItemData used = item.GetData<IntItemData>(DataEntryKey.ItemUses);
                if (used == null || used.Value < __instance.totalUses) { return; }

                HostClassManager.Instance.OnNarcissistSunscreenUsedUp(item.holderCharacter);
            }
            catch (Exception e) { Plugin.Log.LogError("[RollOfTheScout] 精致·处理防晒喷雾使用时异常：" + e.Message); }
        }
    }
}
