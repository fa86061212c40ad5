/*
 * Spawns clouds at random points inside the rectangle from topLeft to bottomRight, places them
 * under parentObject, and keeps a list of live clouds. Each Cloud removes itself from that list
 * when it is disabled. Start places one cloud without any spacing check, tries four more, then
 * tries one more after each random wait, for as long as the object runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CloudsGenerator : MonoBehaviour
{
    public Cloud[] cloudPrefabs;

    public float baseGenerateInterval;
    public float generateIntervalRandomize;

    public float baseMoveSpeed;
    public float speedRandomize;

    public float baseAppearSpeed;
    public float appearSpeedRandomize;

    public float minXDistance;
    public float minYDistance;

    public Vector3 topLeft;
    public Vector3 bottomRight;

    public Transform parentObject;

    public List<Cloud> generatedCloudList;

    IEnumerator Start()
    {
        // The y range is drawn from bottomRight.y up to topLeft.y.
        Vector3 pos = new Vector3(Random.Range(topLeft.x, bottomRight.x), Random.Range(bottomRight.y, topLeft.y));
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
        // be picked.
        Cloud c = Instantiate(cloudPrefabs[Random.Range(0, cloudPrefabs.Length)]);
        c.Setup(this, pos, baseMoveSpeed + Random.Range(0f, speedRandomize), baseAppearSpeed + Random.Range(0f, appearSpeedRandomize));
        c.transform.SetParent(parentObject);
        // By default SetParent keeps the world transform and adjusts the local scale, so the scale
        // is set back to one.
        c.transform.localScale = Vector3.one;
        generatedCloudList.Add(c);

        for (int i = 0; i < 4; i++)
        {
            CreateCloud();
        }
		while (true) {
            // With a base of 2 and a randomize of 1, each wait lasts between 2 and 3 seconds.
            yield return new WaitForSeconds(baseGenerateInterval + Random.Range(0f, generateIntervalRandomize));
            CreateCloud();
        }
	}

    void CreateCloud()
    {
        Vector3 pos = new Vector3(Random.Range(topLeft.x, bottomRight.x), Random.Range(bottomRight.y, topLeft.y));
        bool tooClose = false;
        // The candidate point is compared with the world positions of every cloud still in the
        // list.
        foreach (var item in generatedCloudList)
        {
            if (Mathf.Abs(item.transform.position.x - pos.x) < minXDistance || Mathf.Abs(item.transform.position.y - pos.y) < minYDistance)
            {
                // A cloud closer than minXDistance on x OR minYDistance on y blocks creation.
                tooClose = true;
            }
        }
        // A rejected point is not retried. The next attempt comes on the next timer tick.
        if (!tooClose)
        {
            Cloud c = Instantiate(cloudPrefabs[Random.Range(0, cloudPrefabs.Length)]);
            c.Setup(this, pos, baseMoveSpeed + Random.Range(0f, speedRandomize), baseAppearSpeed + Random.Range(0f, appearSpeedRandomize));
            c.transform.SetParent(parentObject);
            c.transform.localScale = Vector3.one;
            generatedCloudList.Add(c);
        }
    }

    public void RemoveFromList(Cloud cloud)
    {
        generatedCloudList.Remove(cloud);
    }
}
