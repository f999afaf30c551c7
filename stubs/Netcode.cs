// Stand-in for Netcode for GameObjects: this process is the whole network, and owns all it spawns.
using UnityEngine;

namespace Unity.Netcode;

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Singleton { get; private set; }
    public GameObject PlayerPrefab;
    public bool IsHost { get; private set; }
    public bool IsClient { get; private set; }

    private void Awake() => Singleton = this;
    public void StartHost() => Launch(true);
    public void StartClient() => Launch(false);
    public void Shutdown() => IsHost = IsClient = false;

    // Does nothing while a host or client already runs.
    private void Launch(bool host)
    {
        if (IsClient)
        {
            return;
        }
        (IsHost, IsClient) = (host, true);
        Instantiate(PlayerPrefab, null).GetComponent<NetworkObject>().Spawn();
    }
}

public class NetworkObject : MonoBehaviour
{
    public bool IsSpawned { get; private set; }

    public void Spawn() => IsSpawned = true;

    public void Despawn(bool destroy)
    {
        IsSpawned = false;
        if (destroy)
        {
            Destroy(gameObject);
        }
    }
}

public class NetworkBehaviour : MonoBehaviour
{
    /// <summary>
    /// Here ownership is just being spawned; Netcode checks the owner client id.
    /// </summary>
    public bool IsOwner => GetComponent<NetworkObject>().IsSpawned;
}

public class ServerRpcAttribute : Attribute
{
}
