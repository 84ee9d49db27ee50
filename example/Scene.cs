using System.Reflection;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The scene that the scripts expect, built as a scene file would build it, and the frames that
/// play it at 60 a second.
/// </summary>
public class Scene
{
    public Core core;
    public Witch witch;
    public Enemy enemy;
    public int frame;

    public static Scene Build()
    {
        Engine.NewScene();
        // A play starts with no Core yet, as a fresh load of the scripts does.
        Core.instance = null;
        var scene = new Scene();
        scene.core = new GameObject().AddComponent<Core>();

        var witchObject = new GameObject();
        witchObject.AddComponent<CharacterController>();
        var model = new GameObject();
        model.transform.parent = witchObject.transform;
        model.AddComponent<Animator>();
        model.AddComponent<Renderer>();
        scene.witch = witchObject.AddComponent<Witch>();
        Set(scene.witch, ("rotationSpeed", 720f), ("maxHP", 3), ("invincibilityFrame", 1f));
        Set(scene.core, ("_player", scene.witch));

        var enemyObject = new GameObject();
        var weapon = new GameObject();
        weapon.transform.parent = enemyObject.transform;
        weapon.AddComponent<Collider>().radius = 0.7f;
        Set(weapon.AddComponent<MeleeWeapon>(), ("damage", 1));
        enemyObject.transform.position = new Vector3(0, 0, 8);
        enemyObject.transform.rotation = Quaternion.Euler(0, 180, 0);
        enemyObject.AddComponent<NavMeshAgent>().speed = 1.5f;
        enemyObject.AddComponent<Animator>().clips["Attack"] = new[] { (0.2f, "StartDamage"), (0.6f, "EndDamage"), (1f, "EndAttack") };
        enemyObject.AddComponent<Renderer>();
        scene.enemy = enemyObject.AddComponent<Enemy>();
        Set(scene.enemy, ("rotationSpeed", 360f), ("aggroRadius", 5f), ("attackRadius", 2f), ("maxHP", 3), ("invincibilityFrame", 0.5f));
        return scene;
    }

    /// <summary>
    /// Holds the keys for that many frames.
    /// </summary>
    public void Run(int frames, params KeyCode[] keys)
    {
        Input.Hold(keys);
        for (int i = 0; i < frames; i++, frame++)
            Engine.Frame(1f / 60);
    }

    public bool WitchLit => witch.GetComponentInChildren<Renderer>().materials[0].GetColor(Shader.PropertyToID("_EmissionColor")).r > 0;

    public static int HP(DestroyableEntity entity) => (int)Field(entity, "currentHP").GetValue(entity);

    /// <summary>
    /// Sets serialized fields by name, as a scene file does.
    /// </summary>
    static void Set(object target, params (string name, object value)[] fields)
    {
        foreach (var (name, value) in fields)
            Field(target, name).SetValue(target, value);
    }

    static FieldInfo Field(object target, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;
        for (var type = target.GetType(); ; type = type.BaseType)
        {
            var field = type.GetField(name, flags);
            if (field != null)
                return field;
        }
    }
}
