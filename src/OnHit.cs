/*
 * Reacts to trigger entries by the other collider's tag. Obstacles cost one health; finish lines
 * raise the Player's speed by 25% and turn rate by 5% and reset the gate timer.
 */
using UnityEngine;

public class OnHit : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Obstacle")
        {
            transform.GetComponent<Player>().Health--;
        }

        else if (other.gameObject.tag == "FinishLine")
        {
            transform.GetComponent<Player>().Speed *= 1.25f;
            transform.GetComponent<Player>().TurnRate *= 1.05f;
            // Needs a scene object named Timer that carries a GateTimer.
            GameObject.Find("Timer").GetComponent<GateTimer>().Reset();
        }
    }
}
