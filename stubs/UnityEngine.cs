// Stand-in for the Unity engine: no drawing or physics, a flat floor at y = 0; Engine runs frames.
using System.Collections;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    // A destroyed object compares equal to null, as in Unity.
    public static bool operator ==(Object a, Object b) => a?.destroyed != false ? b?.destroyed != false : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Instantiate(original, null, position, rotation);

    // Copies the components but the Transform, with their fields.
    public static GameObject Instantiate(GameObject original, Transform parent, Vector3 position = default, Quaternion rotation = default)
    {
        // The copy is always active, has no children, and holds shallow MemberwiseClone copies of
        // the components. Unity's copy keeps the original's active state and also clones
        // serialized fields and children.
        GameObject copy = new GameObject();
        (copy.transform.position, copy.transform.rotation, copy.transform.parent) = (position, rotation, parent);
        foreach (Component component in original.components.Skip(1))
        {
            copy.Attach((Component)component.MemberwiseClone());
        }
        return copy;
    }

    /// <summary>
    /// Takes effect at once and accepts only a GameObject, so passing a component throws on the
    /// cast. Unity defers destruction to the end of the frame and can also destroy a single
    /// component.
    /// </summary>
    public static void Destroy(Object obj)
    {
        GameObject gameObject = (GameObject)obj;
        foreach (Component component in gameObject.components)
        {
            component.Call("OnDisable");
            component.Call("OnDestroy");
            component.destroyed = true;
        }
        gameObject.destroyed = true;
        Engine.scene.Remove(gameObject);
    }

    /// <summary>
    /// Empty here; Unity keeps the object alive across scene loads.
    /// </summary>
    public static void DontDestroyOnLoad(Object target)
    {
    }

    public static T[] FindObjectsOfType<T>() where T : Object => Engine.scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public string tag;
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;

    public GameObject()
    {
        transform = AddComponent<Transform>();
        Engine.scene.Add(this);
    }

    /// <summary>
    /// Only sets the flag; Unity also sends OnEnable or OnDisable to the components.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
    public static GameObject FindGameObjectWithTag(string tag) => Engine.scene.Find(g => g.tag == tag);

    // Awake, then OnEnable unless Awake destroyed it.
    internal Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        // Awake and OnEnable run even on an inactive object; Unity holds both until the object
        // becomes active.
        component.Call("Awake");
        if (!component.destroyed)
        {
            component.Call("OnEnable");
        }
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    // Unity calls the scripts' private messages by name.
    internal void Call(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
}

public class MonoBehaviour : Component
{
    internal bool started;
}

public class Transform : Component, IEnumerable
{
    public Vector3 position;
    public Quaternion rotation;
    public Transform parent;
    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 forward => rotation * Vector3.forward;
    public IEnumerator GetEnumerator() => Engine.scene.Select(g => g.transform).Where(t => t.parent == this).GetEnumerator();
}

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 forward => new Vector3(0f, 0f, 1f);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : default;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

// Kept as Euler angles in degrees: Unity turns z, then x, then y.
public struct Quaternion
{
    public Vector3 eulerAngles { get; private set; }

    public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };

    public static Vector3 operator *(Quaternion rotation, Vector3 v)
    {
        Vector3 a = rotation.eulerAngles * (1f / Mathf.Rad2Deg);
        N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), N.Quaternion.CreateFromYawPitchRoll(a.y, a.x, a.z));
        return new Vector3(r.X, r.Y, r.Z);
    }
}

public static class Mathf
{
    public const float Rad2Deg = 180f / MathF.PI;
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

    // A critically damped spring towards the nearest turn to target.
    public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
    {
        float change = -(((target - current) % 360f + 540f) % 360f - 180f), omega = 2f / smoothTime;
        float step = (currentVelocity + omega * change) * Time.deltaTime, decay = MathF.Exp(-omega * Time.deltaTime);
        currentVelocity = (currentVelocity - omega * step) * decay;
        return current - change + (change + step) * decay;
    }
}

public static class Time
{
    public static float deltaTime { get; internal set; }
}

public enum KeyCode
{
    Return
}

// The frame's input: an axis or "-" and an axis, "Mouse" and a button, a KeyCode.
public static class Input
{
    internal static string[] held = [];

    public static float GetAxisRaw(string axisName) => held.Contains(axisName) ? 1f : held.Contains("-" + axisName) ? -1f : 0f;
    public static bool GetMouseButtonDown(int button) => held.Contains("Mouse" + button);
    public static bool GetKeyDown(KeyCode key) => held.Contains(key.ToString());
}

public class CharacterController : Component
{
    public bool isGrounded { get; private set; }

    public void Move(Vector3 motion)
    {
        Vector3 p = transform.position;
        isGrounded = p.y + motion.y <= 0f;
        transform.position = new Vector3(p.x + motion.x, MathF.Max(p.y + motion.y, 0f), p.z + motion.z);
    }
}

public class Rigidbody : Component
{
    public Vector3 velocity;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message, Object context) => Console.Error.WriteLine(message);
}

public record struct Color32(byte r, byte g, byte b, byte a);

public struct LayerMask
{
}

public struct RaycastHit
{
}

public class SerializeField : Attribute
{
}

public class RequireComponent(Type requiredComponent) : Attribute
{
}

public static class Application
{
    /// <summary>
    /// Only sends OnApplicationQuit to active behaviours and does not end the process, unlike
    /// Unity.
    /// </summary>
    public static void Quit() => Array.ForEach(Object.FindObjectsOfType<MonoBehaviour>(), b => b.Call("OnApplicationQuit"));
}

public static class Engine
{
    internal static readonly List<GameObject> scene = new();

    // Start once, then Update, on each behaviour of an active object.
    public static void Step(float deltaTime, params string[] input)
    {
        (Time.deltaTime, Input.held) = (deltaTime, input);
        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (!behaviour.started)
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            behaviour.Call("Update");
        }
    }

    public static void Clear() => scene.ToList().ForEach(Object.Destroy);
}
