using UnityEngine;
using UnityEngine.Video;

public class S_VideoController : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }
    void OnEnable()
    {
        GameObject spherevideo = gameObject.transform.Find("360").gameObject;
        VideoPlayer video = spherevideo.GetComponent<VideoPlayer>();
        video.Play();
        
    }
}
