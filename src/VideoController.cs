/*
 * Each time it is enabled, plays the VideoPlayer on its direct child named Plane.
 */
using UnityEngine;
using UnityEngine.Video;

public class VideoController : MonoBehaviour
{   

    void OnEnable()
    {
        GameObject videoObject = gameObject.transform.Find("Plane").gameObject;
        VideoPlayer video = videoObject.GetComponent<VideoPlayer>();
        video.Play();
    }


}
