/*
 * On Start, downloads an image from url and sets it as the main texture of this object's Renderer
 * material; a network or HTTP error is only logged, leaving the material unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class TextureLoader : MonoBehaviour
{
    public string url = "";
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(GetTexture());
    }

    IEnumerator GetTexture()
    {
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }

            else
            {
                Texture myTexture = ((DownloadHandlerTexture)www.downloadHandler).texture;
                // Renderer.material gives this renderer its own material instance, so other
                // renderers sharing the material keep their texture.
                this.GetComponent<Renderer>().material.mainTexture = myTexture;
            }
        }
    }
}
