using UnityEngine;
using DG.Tweening;

public class Yurayura : MonoBehaviour
{
    public float range;
    public float elapsed;
    public float speed;
    private Vector3 initialPosition;

    // Start is called before the first frame update
    void Start()
    {
        initialPosition=transform.position;
        
    }

    // Update is called once per frame
    void Update()
    {
        elapsed=elapsed+Time.deltaTime*speed;
        var newPos= new Vector3(initialPosition.x,initialPosition.y+Mathf.Sin(elapsed)*range,initialPosition.z);
        transform.position=newPos;
        
    }
}
