// Stand-in for the host game's Zorro.Core library: scene singletons, singleton assets, optional values and binary serialization.
using System.IO;
using UnityEngine;

namespace Zorro.Core
{
    /// <summary>The one live behaviour of its type in the scene.</summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T Instance => Object.FindFirstObjectByType<T>();
    }

    /// <summary>An asset the game loads once and keeps.</summary>
    public class SingletonAsset<T> : ScriptableObject where T : SingletonAsset<T>, new()
    {
        private static T _instance;
        public static T Instance => _instance ??= new T();
    }

    public struct Optionable<T>
    {
        public bool IsSome { get; private set; }
        public T Value { get; private set; }
        public static Optionable<T> None => default;
        public static Optionable<T> Some(T value) => new Optionable<T> { IsSome = true, Value = value };
    }
}

namespace Zorro.Core.Serizalization
{
    /// <summary>
    /// The game declares this as an interface with static members, which the plug-in's net472 build cannot
    /// declare; callers use only the static ToManagedArray, so an abstract class stands in for it.
    /// </summary>
    public abstract class IBinarySerializable
    {
        public abstract void Serialize(BinaryWriter writer);
        public abstract void Deserialize(BinaryReader reader);

        public static byte[] ToManagedArray<T>(T data) where T : IBinarySerializable
        {
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream)) data.Serialize(writer);
            return stream.ToArray();
        }

        public static T FromManagedArray<T>(byte[] bytes) where T : IBinarySerializable, new()
        {
            var data = new T();
            using (var reader = new BinaryReader(new MemoryStream(bytes))) data.Deserialize(reader);
            return data;
        }
    }
}
