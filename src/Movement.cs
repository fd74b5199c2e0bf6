/*
 * Moves the player forward each frame while the left and right keys bend its heading. PollInput
 * changes rightLength, the sideways part of the direction, within ±maxRightLength and scaled by
 * the Player's TurnRate. UpdateDirection turns the object to face that heading, and Update then
 * moves it using the Player's Speed and a slow-down while S is held. Disable stops input and
 * straightens the heading; Player calls it during a restart.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Player))]
public class Movement : MonoBehaviour
{
    [Header("Controls")]
    [SerializeField] private KeyCode left = KeyCode.A;
    [SerializeField] private KeyCode right = KeyCode.D;

    [Header("Configuration")] 
    [SerializeField] private float speed = 1;
    [SerializeField, Range(0,1)] private float slowEffect = 0.5f;
    [SerializeField] private float turnRate = 0.1f;
    [SerializeField, Range(0, 5), Tooltip("0.5 = 45 deg, 1 = 90 deg")] private float maxRightLength;
    
    private float rightLength;
    private bool isEnabled = true;
    
    private Player player;
    private bool isSlowed;

    /// <summary>
    /// Example: rightLength 1 gives (1, 0, 1) normalized, a heading 45° right of +z.
    /// </summary>
    private Vector3 Direction => (Vector3.forward + Vector3.right * rightLength).normalized;

    public void Enable()
    {
        isEnabled = true;
    }
    
    public void Disable()
    {
        isEnabled = false;
        rightLength = 0;
        UpdateDirection();
    }
    
    void Start()
    {
        // RequireComponent ensures a Player exists on this object; it is read once here.
        player = GetComponent<Player>();
    }

    void Update()
    {
        if (!isEnabled)
        {
            return;
        }
        
        PollInput(Time.deltaTime);
        UpdateDirection();
        // speed is the step of a frame at 60 frames a second; scaling by deltaTime keeps the distance
        // travelled per second the same at any frame rate.
        transform.position += (isSlowed ? slowEffect : 1) * speed * player.Speed * 60 * Time.deltaTime * Direction;
    }

    void PollInput(float delta)
    {
        if (Input.GetKey(left)) // Turn left
        {
            // Left is checked first, so holding both keys turns left.
            rightLength = Mathf.Max(rightLength - turnRate * player.TurnRate * delta, -maxRightLength);
        }
        else if (Input.GetKey(right)) // Turn right
        {
            rightLength = Mathf.Min(rightLength + turnRate * player.TurnRate * delta, maxRightLength);
        }

        isSlowed = Input.GetKey(KeyCode.S); // Slow
    }

    void UpdateDirection()
    {
        // The Euler(90, 0, 0) factor applies in the heading's local frame, tilting the object 90°
        // about its own x axis after it faces the heading.
        transform.rotation = Quaternion.LookRotation(Direction) * Quaternion.Euler(90, 0, 0);
    }
}
