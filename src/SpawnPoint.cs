/*
 * Marks a scene object with the kind of character spawn it stands for.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {
    public enum SpawnPointType {
        CHARACTER_SPAWN_F4A,
        CHARACTER_SPAWN_TEAM_1,
        CHARACTER_SPAWN_TEAM_2,
    }

    public SpawnPointType type;
}
