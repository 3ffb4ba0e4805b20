/*
 * Spawns and maintains scene items from prefab lists. Each GameItem places random prefabs on the
 * child points of its pointsContainer, under a container created on the first Spawn, and records
 * each spawned object with its point. Awake spawns every GameItem once. Every Update checks one
 * recorded entry per GameItem; a destroyed object's entry is dropped and, with keepCount, a
 * replacement is spawned. usefulPoints holds the points that have no live item.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GamePrefabs : MonoBehaviour
{
    static GamePrefabs instance;

    public static GamePrefabs Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<GamePrefabs>();
            return instance;
        }
    }

    [Serializable]
    public class GameItem
    {
        public string name;
        public string tag;
        public GameObject[] items;
        public Transform pointsContainer;
        [HideInInspector]
        public Transform container;
        [HideInInspector]
        public Transform[] points;
        public bool spawnAll = true;
        public int spawnCount;
        public bool keepCount;
        public bool randomYRotation = true;

        int checkIndex;
        List<Spawned> spawned;

        List<Transform> usefulPoints;

        public void Spawn()
        {
            // Points are read again on each call, but usefulPoints and spawned are created only
            // together with the container, so a later Spawn adds to the same lists.
            points = pointsContainer.Childs();
            if (container == null) {
                container = new GameObject(name).transform;
                container.parent = GamePrefabs.Instance.transform;
                usefulPoints = new List<Transform>(points);
                spawned = new List<Spawned>();
            }
            // spawnAll puts one item on every point, including points already used. Otherwise
            // spawnCount items go to random free points, and each chosen point leaves the free
            // list.
            if(spawnAll) {
                for(int i = 0; i < points.Length; i++) {
                    SpawnItem(points[i]);
                }
            } else {
                for(int i = 0; i < spawnCount; i++) {
                    SpawnItem(usefulPoints.RandomItem());
                }
            }
        }

        void SpawnItem(Transform point) {
            var spawnRotation = randomYRotation ? QuaternionExtensions.RandomYRotation() : point.rotation;
            var newItem = Instantiate(items.RandomItem(), point.position, spawnRotation);
            newItem.transform.parent = container;
            // An empty tag leaves the prefab's own tag unchanged.
            if (!string.Equals(tag, string.Empty))
                newItem.tag = tag;
            var spawnedItem = new Spawned(newItem, point);
            spawned.Add(spawnedItem);
            // Removing a point that is not in the list changes nothing.
            usefulPoints.Remove(point);
        }

        public void CheckSpawned()
        {
            // One entry is checked per frame, in a cycle. After the last index the counter wraps
            // to 0 and that frame checks nothing, so with 10 entries each is seen every 11 frames.
            if(checkIndex >= spawned.Count || checkIndex < 0) {
                checkIndex = 0;
                return;
            }
            if(spawned[checkIndex].go == null) {
                // Respawn happens before the freed point is returned, so the new item goes to
                // another free point; with none free it goes back to the freed one.
                bool noneFree = usefulPoints.Count == 0;
                if (keepCount)
                    SpawnItem(noneFree ? spawned[checkIndex].point : usefulPoints.RandomItem());
                // Without keepCount the point simply becomes free. With keepCount it is returned
                // only if the replacement took a different point.
                if (!keepCount || !noneFree)
                    usefulPoints.Add(spawned[checkIndex].point);
                spawned.RemoveAt(checkIndex);
                // Stepping back cancels the increment below, so the next frame checks the entry
                // that moved into this slot.
                checkIndex--;
            }
            checkIndex++;
        }

        /// <summary>
        /// Pairs a spawned object with its point. go compares equal to null once Unity has
        /// destroyed the object, which CheckSpawned relies on.
        /// </summary>
        public class Spawned
        {
            public GameObject go;
            public Transform point;

            public Spawned(GameObject _go, Transform _point)
            {
                go = _go;
                point = _point;
            }
        }
    }

    public List<GameItem> items;
    public Bot[] bots;
    public GameObject[] allys;
    public GameObject makeChildParticles;
    public GameObject childBot;
    public GameObject childGrowUpParticles;
    public GameObject mapMark;
    public GameObject mannequinCamera;
    public GameObject FoodBag;

    void Awake()
    {
        foreach (var item in items)
        {
            item.Spawn();
        }
    }

    void Start()
    {
    }

    void Update()
    {
        foreach (var item in items)
        {
            item.CheckSpawned();
        }
    }
}
