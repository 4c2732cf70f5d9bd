/*
 * Each frame rotates the object by random per-axis angles, 0 to 179 degrees per second, scaled by
 * speed.
 */
using UnityEngine;

public class RandomRota : MonoBehaviour
{
    public float speed;

    void Start()
    {
        
    }

    void Update()
    {
        transform.Rotate(new Vector3(UnityEngine.Random.Range(0, 180), UnityEngine.Random.Range(0, 180), UnityEngine.Random.Range(0, 180)) * Time.deltaTime * speed);
    }
}
