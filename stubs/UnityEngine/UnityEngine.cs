// A plain stand-in for the Unity engine, not Unity: only the members that src/ calls, plus
// Engine.Frame, which advances one frame, and Engine.NewScene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    public static readonly List<GameObject> objects = new();
    static readonly HashSet<(Collider, Collider)> touching = new();

    /// <summary>
    /// Drops every object and releases the keys, as loading a new scene does.
    /// </summary>
    public static void NewScene()
    {
        objects.Clear();
        touching.Clear();
        Input.Release();
    }

    /// <summary>
    /// Start once before the first Update, Update, agents, animation events, trigger enters, then
    /// due coroutines.
    /// </summary>
    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        Input.Advance(deltaTime);
        foreach (var behaviour in Live<MonoBehaviour>())
        {
            if (!behaviour.started)
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            behaviour.Send("Update");
        }
        foreach (var agent in Live<AI.NavMeshAgent>())
            agent.Advance();
        foreach (var animator in Live<Animator>())
            animator.Advance();
        var colliders = Live<Collider>().ToList();
        foreach (var a in colliders)
        {
            foreach (var b in colliders.Skip(colliders.IndexOf(a) + 1))
            {
                if (Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius)
                    touching.Remove((a, b));
                else if (touching.Add((a, b)))
                {
                    a.gameObject.Send("OnTriggerEnter", b);
                    b.gameObject.Send("OnTriggerEnter", a);
                }
            }
        }
        foreach (var behaviour in Live<MonoBehaviour>())
            behaviour.RunDueCoroutines();
    }

    static IEnumerable<T> Live<T>() where T : Component =>
        objects.ToArray().SelectMany(o => o.components.OfType<T>().ToArray()).Where(c => objects.Contains(c.gameObject));
}

public class Object
{
    /// <summary>
    /// Takes a GameObject and its children out of every later frame.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is GameObject gameObject && Engine.objects.Remove(gameObject))
        {
            foreach (var child in gameObject.transform.children)
                Destroy(child.gameObject);
        }
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public Transform transform { get; }

    public GameObject()
    {
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    /// <summary>
    /// Adds a component; a MonoBehaviour's Awake runs at once.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        (component as MonoBehaviour)?.Send("Awake");
        return component;
    }

    internal void Send(string method, params object[] args)
    {
        foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            behaviour.Send(method, args);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : class => gameObject.components.OfType<T>().FirstOrDefault();
    public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();
    public T GetComponentInChildren<T>() where T : class => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>() where T : class =>
        gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    Transform _parent;
    Vector3 _position;
    public Quaternion rotation;

    public Transform parent
    {
        get { return _parent; }
        set { _parent = value; value.children.Add(this); }
    }

    /// <summary>
    /// Moving a transform moves its children with it.
    /// </summary>
    public Vector3 position
    {
        get { return _position; }
        set
        {
            foreach (var child in children)
                child.position += value - _position;
            _position = value;
        }
    }

    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 forward => new(MathF.Sin(eulerAngles.y * MathF.PI / 180), 0, MathF.Cos(eulerAngles.y * MathF.PI / 180));
}

public class MonoBehaviour : Component
{
    internal bool started;
    readonly List<Coroutine> coroutines = new();

    /// <summary>
    /// Runs the routine to its first yield; the frames resume it when it is due.
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine { routine = routine };
        coroutines.Add(coroutine);
        Resume(coroutine);
        return coroutine;
    }

    public void StopCoroutine(Coroutine routine) => coroutines.Remove(routine);

    internal void RunDueCoroutines()
    {
        foreach (var coroutine in coroutines.Where(c => c.resumeAt <= Time.time).ToArray())
            Resume(coroutine);
    }

    void Resume(Coroutine coroutine)
    {
        if (!coroutine.routine.MoveNext())
            coroutines.Remove(coroutine);
        else
            coroutine.resumeAt = Time.time + ((coroutine.routine.Current as WaitForSeconds)?.seconds ?? 0);
    }

    // Calls the script's own method of that name, if it has one, as the engine's messages do.
    internal void Send(string method, params object[] args)
    {
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        GetType().GetMethod(method, flags)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}

public class Coroutine
{
    internal IEnumerator routine;
    internal float resumeAt;
}

public class WaitForSeconds(float seconds)
{
    internal readonly float seconds = seconds;
}

public class ScriptableObject : Object { }

public class Texture2D : Object { }

public class SerializeField : Attribute { }

public class HeaderAttribute(string header) : Attribute
{
    public readonly string header = header;
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    internal static float time;
}

public enum KeyCode { A, D, LeftArrow, RightArrow, Space }

public static class Input
{
    static HashSet<KeyCode> held = new(), wasHeld = held, down = held;
    static float horizontal;

    /// <summary>
    /// Holds exactly these keys from the next frame on.
    /// </summary>
    public static void Hold(params KeyCode[] keys) => held = new(keys);

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : 0;

    internal static void Release()
    {
        held = wasHeld = new();
        horizontal = 0;
    }

    /// <summary>
    /// Keys held now and not last frame are down; the axis ramps toward right - left at 3 a second.
    /// </summary>
    internal static void Advance(float deltaTime)
    {
        down = new(held.Except(wasHeld));
        wasHeld = held;
        int right = GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0;
        int left = GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0;
        horizontal += Math.Clamp(right - left - horizontal, -3 * deltaTime, 3 * deltaTime);
    }
}

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 down => new(0, -1, 0);
    public Vector3 normalized => this == zero ? zero : this * (1 / Distance(this, zero));

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt(Dot(a - b, a - b));
    public override string ToString() => $"({x}, {y}, {z})";
}

/// <summary>
/// A turn about y, the only axis the scripts turn on, kept in [0, 360).
/// </summary>
public struct Quaternion
{
    float yaw;

    public Vector3 eulerAngles => new(0, yaw, 0);
    public static Quaternion Euler(float x, float y, float z) => new() { yaw = y % 360 < 0 ? y % 360 + 360 : y % 360 };
    public static Quaternion LookRotation(Vector3 forward) => Euler(0, MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI, 0);
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Exp(float power) => MathF.Exp(power);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

    public static float DeltaAngle(float current, float target) => ((target - current) % 360 + 540) % 360 - 180;

    public static float MoveTowardsAngle(float current, float target, float maxDelta)
    {
        float delta = DeltaAngle(current, target);
        return Math.Abs(delta) <= maxDelta ? target : current + Math.Sign(delta) * maxDelta;
    }
}

public static class Physics
{
    public static readonly Vector3 gravity = new(0, -9.81f, 0);
}

/// <summary>
/// The project's own layer names are not in this stand-in: every name is unknown, so -1.
/// </summary>
public struct LayerMask
{
    public static implicit operator LayerMask(int layer) => new();
    public static int NameToLayer(string layerName) => -1;
}

/// <summary>
/// A trigger sphere: the frames call OnTriggerEnter when two begin to overlap.
/// </summary>
public class Collider : Component
{
    public float radius = 0.5f;
}

/// <summary>
/// A collider that moves by Move and stands on the ground plane y = 0.
/// </summary>
public class CharacterController : Collider
{
    public bool isGrounded { get; private set; }

    public void Move(Vector3 motion)
    {
        var position = transform.position + motion;
        isGrounded = position.y <= 0;
        transform.position = isGrounded ? position with { y = 0 } : position;
    }
}

public class Animator : Component
{
    public readonly Dictionary<string, object> parameters = new();
    /// <summary>
    /// Clips by the trigger that plays them; each event calls a method of this object's scripts at
    /// its time in the clip.
    /// </summary>
    public readonly Dictionary<string, (float time, string function)[]> clips = new();
    (float time, string function)[] playing;
    float clipTime;

    public void SetBool(string name, bool value) => parameters[name] = value;
    public void SetFloat(string name, float value) => parameters[name] = value;

    public void SetTrigger(string name)
    {
        parameters[name] = true;
        if (clips.TryGetValue(name, out var clip))
            (playing, clipTime) = (clip, 0);
    }

    internal void Advance()
    {
        if (playing == null)
            return;
        float from = clipTime;
        clipTime += Time.deltaTime;
        foreach (var (time, function) in playing.Where(e => e.time >= from && e.time < clipTime))
            gameObject.Send(function);
        if (clipTime > playing.Max(e => e.time))
            playing = null;
    }
}

public class Renderer : Component
{
    public Material[] materials = { new() };
}

public class Material
{
    readonly HashSet<string> keywords = new();
    readonly Dictionary<int, Color> colors = new();

    public void EnableKeyword(string keyword) => keywords.Add(keyword);
    public void SetColor(int nameID, Color value) => colors[nameID] = value;
    public Color GetColor(int nameID) => colors.GetValueOrDefault(nameID);
}

public static class Shader
{
    public static int PropertyToID(string name) => name.GetHashCode();
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color red => new(1, 0, 0, 1);
    public static Color black => new(0, 0, 0, 1);

    public static Color operator *(Color c, float d) => new(c.r * d, c.g * d, c.b * d, c.a * d);
}
