/*
 * Holds the scene's player reference behind a static instance; the first Core to wake keeps it and
 * later ones leave it unchanged.
 */
using UnityEngine;

public class Core : MonoBehaviour
{
    [SerializeField] private Entity _player;
    public Entity Player { get { return _player; } }

    public static Core instance;

    private void Awake()
    {
        if (instance == null)
            instance = this;
    }
}
