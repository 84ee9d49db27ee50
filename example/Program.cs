using System;
using System.Linq;
using UnityEngine;

// The start: plays the scene from lines of the keys held and a frame count, such as "D 30",
// "A D 10", "Space 1" or "- 60", and prints where things stand after each line.
var scene = Scene.Build();
var keyNames = Enum.GetNames<KeyCode>().Append("-");
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length < 2 || !int.TryParse(words[^1], out int frames) || frames < 0 || words[..^1].Except(keyNames).Any())
    {
        Console.WriteLine($"skipped \"{line}\": give keys held ({string.Join(" ", keyNames)}) and a frame count");
        continue;
    }
    scene.Run(frames, words[..^1].Where(w => w != "-").Select(Enum.Parse<KeyCode>).ToArray());
    Transform witch = scene.witch.transform, enemy = scene.enemy.transform;
    Console.WriteLine($"frame {scene.frame}: " + State(scene.witch, "witch", $"z={witch.position.z:F2} y={witch.position.y:F2} facing={witch.eulerAngles.y:F0} hp={Scene.HP(scene.witch)} grounded={scene.witch.GetComponent<CharacterController>().isGrounded} lit={scene.WitchLit}")
        + " | " + State(scene.enemy, "enemy", $"z={enemy.position.z:F2} facing={enemy.eulerAngles.y:F0} attacking={scene.enemy.AttackingNow} hp={Scene.HP(scene.enemy)}"));
}

string State(Component entity, string name, string state) => $"{name} " + (Engine.objects.Contains(entity.gameObject) ? state : "destroyed");
