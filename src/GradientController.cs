/*
 * Cycles a hue over time and writes the resulting HSV color into the shared materials of a list of
 * objects, also whenever a value is edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class GradientController : MonoBehaviour
{
    [SerializeField] private List<Transform> objects = new List<Transform>();
    [Range(0,1)]
    public float hue;
    [Range(0,1)]
    public float saturation;
    [Range(0,1)]
    public float value;

    private void OnValidate()
    {
        UpdateColorsInMaterials();
    }

    private void FixedUpdate()
    {
        hue += 0.001f;
        // These two loops wrap hue back into 0..1. At 0.001 per step and Unity's default 50 fixed
        // steps a second, a full cycle takes 20 seconds.
        while (hue >= 1)
        {
            hue--;
        }

        while (hue <= 0)
        {
            hue++;
        }
        UpdateColorsInMaterials();
    }

    private void UpdateColorsInMaterials()
    {
        Color color = Color.HSVToRGB(hue, saturation, value);
        foreach (Transform t in objects)
        {
            // sharedMaterial changes the material asset itself, so every renderer using that
            // material gets the new color.
            t.GetComponent<Renderer>()?.sharedMaterial.SetColor("CustomColor", color);
        }
    }
}
