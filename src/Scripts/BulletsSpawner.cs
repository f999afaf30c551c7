/*
 * When the owning client right-clicks, it sends a server RPC. The server then creates the prefab
 * at this object's position and rotation, spawns it on the network, and sets its Rigidbody
 * velocity along this object's forward axis times speed.
 */
using UnityEngine;
using Unity.Netcode;

public class BulletsSpawner : NetworkBehaviour
{
    [SerializeField] private GameObject BullerPrefab;
    [SerializeField]
    private float speed = 1f;

    private void Update()
    {
        if (!IsOwner)
        {
            return;
        }
        if (Input.GetMouseButtonDown(1))
        {
            ShootServerRpc();
        }
        
    }

    [ServerRpc]
    private void ShootServerRpc()
    {
        GameObject bullet = Instantiate(BullerPrefab, transform.position, transform.rotation);
        bullet.GetComponent<NetworkObject>().Spawn();
        bullet.GetComponent<Rigidbody>().velocity = transform.forward * speed;
    }
}
