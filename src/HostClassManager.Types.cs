/*
 * Declares the nested data holders and enums that HostClassManager keeps for itself. They cover
 * timed feed requests, copied class effects, pending and continuous mage actions, rescue tasks, a
 * phase enum for stamina and drowsy waits, and public pickup-result enums. Every type here holds
 * fields or named values only; none has methods.
 */
using System.Collections.Generic;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

namespace RollOfTheScout
{
    public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback
    {
        private enum TransientKind
        {
            Generic,
            Sprint,
            InfiniteStamina,
            PandoraBox
        }

        private sealed class TransientFeed
        {
            /// <summary>
            /// Target, Prefab and Reason describe one feed, and Kind picks the special handling;
            /// SprintClearAmount is a plain float with no nullable marker, so it reads as 0 when
            /// unset.
            /// </summary>
            public Character Target;
            public string Prefab;
            public string Reason;
            public TransientKind Kind;
            public float SprintClearAmount;
        }

        /// <summary>
        /// Keep is pinned to 0, so default(TricksterPickupResult) and any unassigned field of this
        /// type mean Keep.
        /// </summary>
        public enum TricksterPickupResult
        {
            Keep = 0,
            Replace = 1
        }

        /// <summary>
        /// Keep is 0 here as well, so a default value means the item is kept rather than vanished
        /// or given.
        /// </summary>
        public enum AlchemistPickupResult
        {
            Keep = 0,
            Vanish = 1,
            Give = 2
        }

        /// <summary>
        /// Keep is 0 again, which makes Keep the default; the numbers 0 to 3 are fixed explicitly
        /// rather than left to declaration order.
        /// </summary>
        public enum GargoylePickupResult
        {
            Keep = 0,
            Vanish = 1,
            GiveStone = 2,
            GiveStatue = 3
        }

        private sealed class ProgrammerCopy
        {
            public ClassType SourceClass;
            public string Effect;
            public Character Target;
            public string Item1, Item2;
            public List<GameObject> GroundItems;
            public bool RemoveBackpack;
            /// <summary>
            /// The status slots are nullable, so an empty slot stays distinct from the enum's first
            /// member; each slot pairs with its own amount field.
            /// </summary>
            public CharacterAfflictions.STATUSTYPE? Status1, Status2;
            public float Status1Amount, Status2Amount;
            public float StaminaUndo;
            /// <summary>
            /// RefreshUntil and PetrifyRestore start at -1 rather than the numeric default 0.
            /// </summary>
            public float RefreshUntil = -1f;
            public bool StopRefreshOnly;
            public int PetrifyRestore = -1;
            public float Interval, NextTickAt;
            public string RefreshKind;
            public float NextReapplyAt;
        }

        private sealed class MagePending
        {
            public Character Mage;
            public float ApplyAt;
            public bool Skeleton;
            public List<string> Used;
        }

        private sealed class MageContinuous
        {
            public Character Mage;
            public string Kind;
            public float EndAt;
            public float NextTickAt;
            public float Interval;
            public float Radius;
            public bool IncludeSelf;
            public float Amount;
            public string Item;
        }

        /// <summary>
        /// RescueTask is a struct, so reading one out of a list or array yields a copy, and editing
        /// that copy leaves the stored entry unchanged.
        /// </summary>
        private struct RescueTask
        {
            public string TargetId;
            public float FireAt;
        }

        private enum StaminaDrowsyPhase
        {
            WaitStamina, WaitStaminaEnd, WaitDrowsyAppear, WaitDrowsyEnd
        }

        public enum MilesGemUsage
        {
            Unknown,
            SelfUse,
            FeedNormal,
            FeedDowned
        }

    }
}
