// A plain stand-in for the Unity engine: the objects, components and assets that the game's scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    /// <summary>
    /// Only null tests false here. In Unity a destroyed object also tests false, while here it
    /// stays true after Destroy.
    /// </summary>
    public static implicit operator bool(Object o) => o != null;

    /// <summary>Copies the original's GameObject into the scene; returns the copy's counterpart of the original.</summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
    {
        GameObject source = original as GameObject ?? (original as Component).gameObject;
        var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
        copy.components.Clear();
        foreach (Component component in source.components)
        {
            // Copies only the source object's own components, not its children, and each copy
            // shares the original's lists and other reference fields. Unity instead copies the
            // whole hierarchy and gives the copy its own serialized lists.
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        Transform placed = copy.transform;
        (placed.parent, placed.children, placed.position, placed.rotation) = (null, new List<Transform>(), position, rotation);
        placed.SetParent(parent, true);
        return original is GameObject ? copy as T : copy.components[source.components.IndexOf(original as Component)] as T;
    }

    /// <summary>Removes a GameObject at the end of the frame.</summary>
    public static void Destroy(Object obj)
    {
        // A component passed in is ignored, unlike Unity, which removes that component.
        if (obj is GameObject gameObject)
        {
            Host.doomed.Add(gameObject);
        }
    }

    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

    public static T FindObjectOfType<T>() where T : Component =>
        Host.objects.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

    public static T[] FindObjectsOfType<T>() where T : Component =>
        Host.objects.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal readonly bool fromScene = Host.building;
    internal bool kept, dead;
    public string name;
    public string tag = "Untagged";

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Host.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    /// <summary>A Transform added replaces the object's own, as a RectTransform does.</summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        if (component is Transform && components.Count > 0)
        {
            components[0] = component;
        }
        else
        {
            components.Add(component);
        }
        return component;
    }

    public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.name == name);

    public static GameObject FindGameObjectWithTag(string tag) => Host.objects.FirstOrDefault(g => g.tag == tag);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

/// <summary>Positions are world positions; a parent only groups its children.</summary>
public class Transform : Component
{
    internal Transform parent;
    internal List<Transform> children = new List<Transform>();
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 localScale = new Vector3(1, 1, 1);

    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        this.parent?.children.Remove(this);
        this.parent = parent;
        parent?.children.Add(this);
    }

    /// <summary>Turns about the object's own axes.</summary>
    public void Rotate(float xAngle, float yAngle, float zAngle) => rotation *= Quaternion.Euler(xAngle, yAngle, zAngle);
}

public class RectTransform : Transform { }

public class MonoBehaviour : Component
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Host.Resume(this, routine);

    public void StartCoroutine(string methodName) =>
        StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Host.Members).Invoke(this, null));
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class Material
{
    private readonly Dictionary<string, object> values;

    public Material() => values = new Dictionary<string, object>();

    public Material(Material source) => values = new Dictionary<string, object>(source.values);

    public void SetColor(string name, Color value) => values[name] = value;

    public void SetVector(string name, Vector4 value) => values[name] = value;

    public Color GetColor(string name) => (Color)(values.GetValueOrDefault(name) ?? new Color());

    public Vector4 GetVector(string name) => (Vector4)(values.GetValueOrDefault(name) ?? new Vector4());
}

public class Renderer : Component
{
    private bool ownCopy;
    public Material sharedMaterial;

    /// <summary>Copies the shared material on first use; the renderer keeps and uses the copy from then on.</summary>
    public Material material
    {
        get
        {
            if (!ownCopy)
            {
                sharedMaterial = new Material(sharedMaterial);
                ownCopy = true;
            }
            return sharedMaterial;
        }
    }
}

public class MeshRenderer : Renderer { }

public class SpriteRenderer : Renderer
{
    public Color color;
}

public class Collider : Component { }
public class AudioSource : Component { }

public class Camera : Component
{
    public static Camera main => Host.objects.Where(g => g.tag == "MainCamera")
        .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

    /// <summary>
    /// For a camera looking straight down: the screen's centre lies under it and screen up is +z, with a
    /// vertical field of view of 60 degrees on a 1920 x 1080 screen; the point lies z below the camera.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        float perPixel = position.z * (float)Math.Tan(Math.PI / 6) / 540;
        return transform.position + new Vector3((position.x - 960) * perPixel, -position.z, (position.y - 540) * perPixel);
    }
}

public class SerializeField : Attribute { }
/// <summary>
/// AddComponent adds nothing for this attribute, unlike Unity, which adds the required component
/// along with the script.
/// </summary>
public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
