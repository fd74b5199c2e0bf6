/*
 * Each frame eases this object toward the world point under the mouse, using the main camera's y
 * position as the distance from the camera.
 */
using UnityEngine;

public class FollowMouse : MonoBehaviour
{
    void Update()
    {
        Vector3 mousePos = Input.mousePosition;
        Vector3 screenPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Camera.main.transform.position.y));
        // A lerp factor of 4 * deltaTime closes about a fifteenth of the gap per frame at 60
        // frames a second.
        transform.position = Vector3.Lerp(transform.position, screenPos, 4f * Time.deltaTime);

    }
}
