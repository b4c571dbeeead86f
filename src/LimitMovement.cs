/*
 * Trigger volume that limits the movement of listed target objects while they are inside. On entry
 * it calls LimitMovement(true) on a Player in the object, or else on a MovementBiped, and on exit
 * it calls LimitMovement(false).
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class LimitMovement : MonoBehaviour
{
    public List<GameObject> targets;
    /// <summary>
    /// Objects currently inside. This stops a repeated enter from limiting twice and an exit from
    /// releasing an object that was never limited.
    /// </summary>
    List<GameObject> area = new List<GameObject>();

    void OnTriggerEnter(Collider col)
    {
        // Compares against the collider's own GameObject, so a target must be the exact object
        // that carries the collider.
        if (!targets.Contains(col.gameObject))
            return;

        if (!area.Contains(col.gameObject))
        {
            area.Add(col.gameObject);

            // A Player takes priority; the MovementBiped is used only when no Player is found.
            Player player = col.gameObject.GetComponentInChildren<Player>();
            if (player != null)
            {
                player.LimitMovement(true);
            }
            else
            {
                MovementBiped movement = col.gameObject.GetComponentInChildren<MovementBiped>();
                if(movement != null)
                {
                    movement.LimitMovement(true);
                }
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (area.Contains(col.gameObject))
        {
            area.Remove(col.gameObject);

            Player player = col.gameObject.GetComponentInChildren<Player>();
            if (player != null)
            {
                player.LimitMovement(false);
            }
            else
            {
                MovementBiped movement = col.gameObject.GetComponentInChildren<MovementBiped>();
                if (movement != null)
                {
                    movement.LimitMovement(false);
                }
            }
        }
    }
}
