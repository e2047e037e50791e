/*
 * Records where the scene's drill enemies stand at Start. Each ResetDrill spawns a fresh enemy at
 * every recorded spot with 25 health and zero melee damage, parented to the drill.
 */
using UnityEngine;
using System.Collections.Generic;
using pritatia.game;

public class TrainingDrill : MonoBehaviour
{
    public GameObject enemyBase;
    public List<GameObject> drillEnemies = new List<GameObject>();
    public Vector3[] positions;

    void Start()
    {
        // Positions are recorded once, so later moves of the original enemies do not change where
        // resets spawn.
        positions = new Vector3[drillEnemies.Count];

        for(int i = 0; i < drillEnemies.Count; i++)
        {
            positions[i] = drillEnemies[i].transform.position;
        }

        
    }

    public void ResetDrill()
    {
        foreach(Vector3 pos in positions)
        {
            GameObject temp = Instantiate(enemyBase, pos, Quaternion.Euler(Vector3.zero)) as GameObject;
            temp.GetComponentInChildren<Enemy>().health = 25;
            temp.GetComponentInChildren<EnemyMelee>().damage = 0;
            temp.transform.parent = transform;
        }
    }
}
