using UnityEngine;
using UnityEngine.Video;

public class VideoController : MonoBehaviour
{   

    void OnEnable()
    {
        GameObject Videoobj = gameObject.transform.Find("Plane").gameObject;
        VideoPlayer video = Videoobj.GetComponent<VideoPlayer>();
        video.Play();
    }


}
