using UnityEngine;
using DG.Tweening;

public class Yurayura : MonoBehaviour
{
    public float range;
    public float elapsed;
    public float speed;
    private Vector3 ini;

    // Start is called before the first frame update
    void Start()
    {
        ini=transform.position;
        
    }

    // Update is called once per frame
    void Update()
    {
        elapsed=elapsed+Time.deltaTime*speed;
        var newPos= new Vector3(ini.x,ini.y+Mathf.Sin(elapsed)*range,ini.z);
        transform.position=newPos;
        
    }
}
