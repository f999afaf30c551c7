/*
 * On the owning instance only, counts down five seconds of frame time, then despawns the bullet
 * and destroys its object.
 */
using UnityEngine;
using Unity.Netcode;

public class BulletScript : NetworkBehaviour
{
    private float timer = 5f;

    private void Update()
    {
        if (!IsOwner)
        {
            return;
        }
        
        timer -= Time.deltaTime;
        if (timer < 0f)
        {
            gameObject.GetComponent<NetworkObject>().Despawn(true);
        }
    }
}
