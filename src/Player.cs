/*
 * Holds the player's health, speed and turn rate and runs the restart sequence. Setting Health
 * shows the value as tail segments through TailController, adding or removing one per point of
 * change; a negative value starts Restart instead. Restart moves the player to the origin,
 * disables Movement and clears the tail and the level. It then waits a second before restoring
 * health 4, base speed and turn rate and resetting the gate timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    private int _health;

    public int Health
    {
        get => _health;
        set
        {
            if (value < 0)
            {
                Restart();
            }
            else
            {
                // Clamped to 0..4. Example: going from 2 to 4 adds two parts, and going from 4 to
                // 3 removes one.
                value = Mathf.Min(Mathf.Max(value, 0), 4);
                for (int i = 0; i < (value - _health); ++i)
                {
                    GetComponent<TailController>().AddPart();
                }

                for (int i = 0; i < (_health - value); ++i)
                {
                    GetComponent<TailController>().RemovePart();
                }
            }
            
            // A negative value is stored as it is until RestartRoutine sets _health back to 0.
            _health = value; 
        }
    }

    public float Speed { get; set; } = 1;
    public float TurnRate { get; set; } = 1;

    void Start()
    {
        Health = 4;
    }

    void Update()
    {
    }

    public void Restart()
    {
        StartCoroutine(RestartRoutine(1));
    }

    private IEnumerator RestartRoutine(float delay)
    {
        transform.position = new Vector3();
        transform.GetComponent<Movement>().Disable();
        transform.GetComponent<TailController>().RemoveAllParts();

        GameObject level = GameObject.FindGameObjectWithTag("LevelGenerator");
        if (level)
        {
            level.GetComponent<LevelGenerator>().ResetLevel();
        }

        yield return new WaitForSeconds(delay);
        // _health is zeroed first so that setting Health to 4 adds exactly four parts to the tail
        // that was just cleared.
        _health = 0;
        Health = 4;
        Speed = 1;
        TurnRate = 1;
        transform.GetComponent<Movement>().Enable();
        GameObject.Find("Timer").GetComponent<GateTimer>().Reset();
    }
}
