/*
 * Passes each physics collision on this object to PlayerControl's Collision handler.
 */
using UnityEngine;

public class Dino : MonoBehaviour
{
    [SerializeField] private PlayerControl pc;

    void OnCollisionEnter(Collision collision)
    {
        pc.Collision(collision);
    }
}
