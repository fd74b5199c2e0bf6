/*
 * Keeps a plane centered under the player on x and z, and scrolls its material's texture against
 * the player's movement to fake parallax.
 */
using System;
using UnityEngine;

public class PlaneController : MonoBehaviour
{
    [SerializeField] private Transform player;
    [SerializeField, Range(0,1)] private float parallaxEffect;

    private Material material;
    
    private void Start()
    {
        // .material gives this renderer its own material instance, so the offset does not reach
        // other objects that share the material.
        material = GetComponent<MeshRenderer>().material;
    }

    private void Update()
    {
        if (player == null)
        {
            return;
        }
        transform.position = new Vector3(player.position.x, transform.position.y, player.position.z);
        // For Unity's built-in plane, which is 10 units across at scale 1, this offset is measured
        // in plane widths. parallaxEffect 0 cancels the plane's movement so the texture stays
        // fixed in the world; 1 leaves the texture moving with the plane.
        Vector4 uvOffset =
            new Vector4(
                    (1 - parallaxEffect) * -player.position.x / (transform.localScale.x * 10),
                    (1 - parallaxEffect) * -player.position.z / (transform.localScale.z * 10),
                    0,
                    0
                );
        material.SetVector("Vector2_64637ACA", uvOffset);
    }
}
