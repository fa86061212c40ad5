/*
 * Creates character view objects at building entrances, either at once or through a static queue
 * that releases one spawn per spawnDelay of game time. Each request pairs a building with a
 * callback. Update spawns at the entrance of the head request, hands the new object to that
 * request's callback and then removes the request. The queue is static but is created in Awake, so
 * enqueueing and counting need Awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

class SpawnRequest
{
    public Building building;
    public Action<GameObject> callback;
    public SpawnRequest(Building d, Action<GameObject> a)
    {
        building = d;
        callback = a;
    }
}
public class CharacterFactory : MonoBehaviour
{

    public static CharacterFactory Instance;

    private static List<SpawnRequest> spawnQueue;

    private float progressTime;

    private float spawnDelay;

    public static bool IsQueueBusy()
    {
        return spawnQueue != null && spawnQueue.Count > 0;
    }

    private void Awake()
    {
        Instance = this;
        spawnQueue = new List<SpawnRequest>();

        // Read once from the global settings.
        spawnDelay = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().spawnDelay;
    }

    void Update()
    {
        // Frozen time pauses the countdown, and progressTime keeps what it had accumulated.
        if (!TimeManager.IsTimeFrozen())
        {
            if (spawnQueue.Count > 0)
            {
                progressTime += TimeManager.deltaTime;
                if (progressTime >= spawnDelay)
                {
                    // With spawnDelay 2 and three requests, one object appears about every 2
                    // seconds of game time. The callback runs before removal, so IsQueueBusy is
                    // still true inside it.
                    spawnQueue[0].callback(Spawn(GetBuildingSpawnPoint(spawnQueue[0].building)));
                    spawnQueue.RemoveAt(0);
                    progressTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// Counts the queued requests whose building belongs to the given fraction.
    /// </summary>
    public static int GetQueuedEmployeeSpawnCount(int fraction)
    {
        int result = 0;
        foreach (var rq in spawnQueue)
        {
            if (rq.building.fraction == fraction)
            {
                result++;
            }
        }
        return result;
    }

    public static void EnqueueSpawnRequest(Building building, Action<GameObject> callback)
    {
        spawnQueue.Add(new SpawnRequest(building, callback));
    }

    public static GameObject SpawnImmediate(Building building)
    {
        return Spawn(GetBuildingSpawnPoint(building));
    }

    public static Vector3 GetBuildingSpawnPoint(Building building)
    {
        return building.layout.GetEntranceCell().CharacterPosition();
    }

    public static GameObject SpawnImmediateInPoint(Vector3 spawnPoint)
    {
        return Spawn(spawnPoint);
    }

    private static GameObject Spawn(Vector3 spawnPoint)
    {
        // Every spawn clones the same "CharacterView" prefab; callers configure it afterwards.
        return Instantiate(Database<NamedGameObject>.GetInstance().GetItem("CharacterView").gameObject, spawnPoint, Quaternion.identity);
    }
}
