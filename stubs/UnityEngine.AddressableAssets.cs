// Stand-in for the engine's Addressables: a key-to-asset table that the host fills.
using System.Collections.Generic;

namespace UnityEngine.AddressableAssets;

public static class Addressables
{
    public static readonly Dictionary<object, Object> assets = new Dictionary<object, Object>();
    public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) =>
        new AsyncOperationHandle<T> { Result = assets.GetValueOrDefault(key) is T asset ? asset : default };
}

public struct AsyncOperationHandle<T>
{
    public T Result;
    public T WaitForCompletion() => Result;
}

public class AssetReference(string guid)
{
    public object RuntimeKey = guid;
    /// <summary>
    /// Any non-empty string key passes here, whereas Addressables requires a GUID.
    /// </summary>
    public bool RuntimeKeyIsValid() => RuntimeKey is string key && key != "";
}
