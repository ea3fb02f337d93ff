// Stand-in for the host game's prefabs: what PhotonNetwork.Instantiate makes for each prefab name.
using System;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Makes, for a prefab name, a game object with a PhotonView first and then the components that name stands for:
/// "0_Items/&lt;item&gt;" for an item of the database, the player's "Player" and "Character", the bots, creatures and props.
/// An unknown name gives null.
/// </summary>
public class PrefabPool : IPunPrefabPool
{
    public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
    {
        string name = prefabId.StartsWith("0_Items/") ? prefabId.Substring("0_Items/".Length) : prefabId;
        Action<GameObject> furnish = Furnishing(prefabId, name);
        if (furnish == null) return null;
        var go = new GameObject(name + "(Clone)");
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.AddComponent<PhotonView>();
        furnish(go);
        return go;
    }

    public void Destroy(GameObject gameObject) => UnityEngine.Object.Destroy(gameObject);

    private static Action<GameObject> Furnishing(string prefabId, string name)
    {
        if (prefabId.StartsWith("0_Items/"))
            return ItemDatabase.TryGetItem(name, out Item prefab) ? go => ItemDatabase.Build(go, name, prefab.itemID) : (Action<GameObject>)null;
        switch (name)
        {
            case "Player": return go => go.AddComponent<Player>();
            case "Character": return go => go.AddComponent<Character>();
            case "Character_Scoutmaster": return go => { Bot(go).data.isScoutmaster = true; go.AddComponent<Scoutmaster>(); };
            case "MushroomZombie":
            case "MushroomZombie_Player": return go => { Bot(go); go.AddComponent<MushroomZombie>(); };
            case "Beetle": return go => go.AddComponent<Beetle>();
            case "Tornado": return go => go.AddComponent<Tornado>();
            case "AntiSphere": return go => go.AddComponent<Peak.AntiSphere>();
            case "Campfire": return go => go.AddComponent<Campfire>();
            case "RespawnChest": return go => go.AddComponent<RespawnChest>();
            case "CheckpointFlag": return go => go.AddComponent<CheckpointFlag>();
            case "TornadoSpawner": return go => TornadoPoints(go.AddComponent<TornadoSpawner>());
            default: return null;
        }
    }

    private static Character Bot(GameObject go)
    {
        Character bot = go.AddComponent<Character>();
        bot.isBot = true;
        return bot;
    }

    /// <summary>A spawner's route: three points around it under a child named TornadoPoints.</summary>
    private static void TornadoPoints(TornadoSpawner spawner)
    {
        var points = new GameObject("TornadoPoints");
        points.transform.SetParent(spawner.transform);
        for (int i = 0; i < 3; i++)
        {
            var point = new GameObject("Point" + i);
            point.transform.SetParent(points.transform);
            point.transform.position = spawner.transform.position + new Vector3(20f * (i - 1), 0f, 20f);
        }
    }
}
