// Stand-in for the host game's own session start: a room in a level, its players and their scouts.
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Stand-in only. Start resets the engine, lays the level (a scene of that name with its map, day and night and
/// progress), joins the players (the first is the host), spawns each one's Player and Character as that player's
/// machine and leaves the host's machine running, with its interaction and name tags. Levels are named Level_N.
/// </summary>
public static class GameSession
{
    public static Photon.Realtime.Player Host { get; private set; }

    public static void Start(string sceneName, params string[] nickNames)
    {
        Engine.Reset();
        PhotonNetwork.PrefabPool = new PrefabPool();
        SceneManager.LoadScene(sceneName);
        Host = null;
        foreach (string nickName in nickNames) AddPlayer(nickName);
        Engine.Machine = Host != null ? Host.ActorNumber : 0;
        new GameObject("MapHandler").AddComponent<MapHandler>();
        new GameObject("DayNightManager").AddComponent<DayNightManager>();
        new GameObject("MountainProgressHandler").AddComponent<MountainProgressHandler>();
        new GameObject("Interaction").AddComponent<Interaction>();
        new GameObject("UIPlayerNames").AddComponent<UIPlayerNames>();
    }

    /// <summary>A player joins the room (mid-run too) and spawns its scout; returns the scout.</summary>
    public static Character AddPlayer(string nickName)
    {
        Photon.Realtime.Player player = PhotonNetwork.JoinRoom(nickName);
        Host ??= player;
        Character character = null;
        Vector3 spawn = new Vector3(2f * (player.ActorNumber - 1), 0f, 0f);
        Engine.RunAs(player.ActorNumber, () =>
        {
            PhotonNetwork.Instantiate("Player", spawn, Quaternion.identity);
            character = PhotonNetwork.Instantiate("Character", spawn, Quaternion.identity).GetComponent<Character>();
        });
        return character;
    }

    /// <summary>The player leaves the room; its own objects go with it.</summary>
    public static void RemovePlayer(Photon.Realtime.Player player)
    {
        IEnumerable<PhotonView> owned = Object.FindObjectsByType<PhotonView>(FindObjectsInactive.Include, FindObjectsSortMode.None)
            .Where(v => !v.IsRoomView && v.Owner == player);
        foreach (PhotonView view in owned.ToArray()) Object.Destroy(view.gameObject);
        Engine.RunAs(player.ActorNumber, PhotonNetwork.LeaveRoom);
    }
}
