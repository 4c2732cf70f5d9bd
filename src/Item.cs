/*
 * Fills one list entry's UI from a content record chosen by index. Start finds the
 * ContentController object and schedules GetInformation, which picks one of ContentController's
 * static JSON result sets by its current mode. UpdateItem then stores the index and starts a
 * coroutine. The coroutine reads result.contents_info[index] and writes each known key into fixed
 * child widgets, downloading the thumbnail on the way. Clicking the entry forwards to
 * ContentController.Onclick_toSelect, and json must already be assigned when the coroutine reaches
 * its check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using VRM;
using System;
using SimpleJSON;

public class Item : UIBehaviour
{
    private readonly Color[] colors = new Color[] { new Color(1f, 1f, 1f, 1f), new Color(0.9f, 0.9f, 1f, 1f) };
    private List<string> BlockList = new List<string>();

    private string Mode;
    private JSONNode jsonHome;
    private JSONNode jsonFavo;
    private JSONNode jsonHis;
    private JSONNode jsonSear;

    /// <summary>
    /// Result set chosen by GetInformation; HomecontentsLoad reads it and needs it to be non-null
    /// by then.
    /// </summary>
    private JSONNode json;

    /// <summary>
    /// Position in result.contents_info that this entry displays, set by UpdateItem.
    /// </summary>
    private int index;

    private GameObject ContentControllerObj;

    private string infoName;

    private RawImage thumbnail;
    private Text title;
    private Text creator;
    private Text date;
    private Text views;
    private Text favos;
    private Text description;
    private Text date_detailed;
    private Text controller;
    private Text contentsize;

    private string thumbPath;
    /// <summary>
    /// Scratch int shared by the view and favorite cases.
    /// </summary>
    private int N;

    private RectTransform item;
    GameObject item2;

    /// <summary>
    /// Shown while the thumbnail downloads and again when the download fails.
    /// </summary>
    public Texture2D thumbnailDefault;

    // Use this for initialization
    protected override void Start()
    {
        // Kept for Onclick_toSelect; GameObject.Find returns null when no active object has this
        // name.
        ContentControllerObj = GameObject.Find("ContentController");
        // A zero-delay Invoke defers the mode lookup instead of calling it directly here.
        Invoke("GetInformation", 0.0f);
    }

    public void UpdateItem(int count)
    {
        // Stored before the coroutine starts, which reads index only after its first yield.
        index = count;
        StartCoroutine(HomecontentsLoad());
    }

    private IEnumerator HomecontentsLoad()
    {
        // Waits one frame before touching json.
        yield return null;

        // Only an object-shaped result is rendered; anything else ends the coroutine with no
        // widget changed.
        if (json.Tag == JSONNodeType.Object)
        {
            int countonefile = json["result"]["contents_info"].AsArray.Count;


            item2 = this.gameObject;
            JSONNode contentInfo = (JSONObject)json["result"]["contents_info"][index];

            // Listeners accumulate: each UpdateItem call on the same entry adds one more.
            item2.GetComponent<Button>().onClick.AddListener(Onclick_toSelect);

            // Widgets are found by child position, so the prefab must keep this order: 0
            // thumbnail, 1 title, 2 creator, 4 views, 6 date, 8 favorites, 10 description, 11
            // detailed date, 12 controller, 13 title copy, 14 size.
            thumbnail = item2.transform.GetChild(0).gameObject.GetComponent<RawImage>();
            title = item2.transform.GetChild(1).gameObject.GetComponent<Text>();
            creator = item2.transform.GetChild(2).gameObject.GetComponent<Text>();
            date = item2.transform.GetChild(6).gameObject.GetComponent<Text>();
            views = item2.transform.GetChild(4).gameObject.GetComponent<Text>();
            favos = item2.transform.GetChild(8).gameObject.GetComponent<Text>();
            description = item2.transform.GetChild(10).gameObject.GetComponent<Text>();
            date_detailed = item2.transform.GetChild(11).gameObject.GetComponent<Text>();
            controller = item2.transform.GetChild(12).gameObject.GetComponent<Text>();
            contentsize = item2.transform.GetChild(14).gameObject.GetComponent<Text>();//サイズ確認追加分

            // Keys are handled in the record's own order and unknown keys are ignored; since the
            // thumbnail case yields until its download ends, keys after it are filled only then.
            foreach (var pair in (JSONObject)contentInfo)
            {
                infoName = pair.Key;
                switch (infoName)
                {
                    case "contents_id":
                        item2.name = pair.Value;
                        break;
                    case "thumb_path":
                        thumbPath = pair.Value;
                        using (UnityWebRequest wwwPath = new UnityWebRequest(thumbPath))
                        {
                            // true asks for a readable texture.
                            DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
                            wwwPath.downloadHandler = texDl;

                            thumbnail.texture = thumbnailDefault;

                            yield return wwwPath.SendWebRequest();

                            if (wwwPath.isNetworkError || wwwPath.isHttpError)
                            {
                                Debug.Log(wwwPath.error);
                                thumbnail.texture = thumbnailDefault;
                            }
                            else
                            {
                                thumbnail.texture = texDl.texture;
                            }
                        }
                        break;
                    case "contents_name":
                        title.text = pair.Value;

                        // The first child of child 13 mirrors the title text.
                        item2.transform.GetChild(13).gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = title.text;
                        break;
                    case "creator_name":
                        creator.text = pair.Value;
                        break;
                    case "view_num":
                        // SimpleJSON converts the node to int; N0 adds the current culture's digit
                        // grouping, so 12345 shows as 12,345 in English cultures.
                        N = pair.Value;
                        views.text = N.ToString("N0");
                        break;
                    case "favorite_num":
                        N = pair.Value;
                        favos.text = N.ToString("N0");
                        break;
                    case "description":
                        description.text = pair.Value;
                        break;
                    case "post_date":
                        // Parsed with the current culture; an unparseable string throws and ends
                        // the coroutine, leaving later keys unfilled.
                        DateTime dateTime = DateTime.Parse((string)pair.Value);
                        // In these formats "/" is the culture's date separator.
                        date.text = dateTime.ToString("yyyy/MM/dd");
                        date_detailed.text = dateTime.ToString("yyyy/MM/dd HH:mm");
                        break;

                    // サイズ確認用追加処理
                    case "contents_size":
                        // After an ignored first digit, the second digit is the content type and
                        // the remaining digits are the size in hundredths of a megabyte. Example:
                        // 21250 gives type "1" and tail "250", shown as 2.5 MB.
                        int contents_size = pair.Value;
                        string contents_size_num = contents_size.ToString();
                        string contents_type;

                        if (contents_size_num.Length > 1)
                        {
                            contents_type = contents_size_num.Substring(1, 1);
                            string contents_size_text = contents_size_num.Substring(2);

                            // Example: 3100 leaves the tail "00", which is 0, so the label shows
                            // 0.01 MB instead of 0; a two-digit value, with no tail, shows the same.
                            if (contents_size_text == "" || float.Parse(contents_size_text) == 0f)
                            {
                                // 0埋めで0.01表示になってしまうため追加処理で判定
                                contentsize.text = "サイズ：0.01 MB";
                            }
                            else
                            {
                                // Float formatting drops trailing zeros, so a tail of 120 shows as
                                // 1.2 and 105 as 1.05.
                                contents_size_text = (float.Parse(contents_size_text) / 100).ToString();
                                contentsize.text = "サイズ：" + contents_size_text + " MB";
                            }
                        }
                        else
                        {
                            // A one-digit value has no size part, so the digit itself is the type
                            // and the size label is cleared.
                            contents_type = contents_size_num;
                            contentsize.text = "";
                        }

                        // コンテンツの種別判定（VRコンかその他か）処理
                        if (contents_type == "1" || contents_type == "3")
                        {
                            // Types 1 and 3 are marked usable; every other type digit is marked
                            // unusable.
                            controller.text = "使用可能";
                        } else
                        {
                            controller.text = "使用不可";
                        }
                        break;
                }
            }
            item2.SetActive(true);
            yield return null;
        }
    }

    public void Onclick_toSelect()
    {
        // Forwards the click without arguments to the component on the object found in Start.
        ContentControllerObj.GetComponent<ContentController>().Onclick_toSelect();
    }

    /// <summary>
    /// "Home" is the key for home. Unknown modes fall back to home, and both search modes share
    /// jsonSear. The mode is read only when this runs, so a later mode change is not seen.
    /// </summary>
    public void GetInformation()
    {
        Mode = ContentController.Mode;

        switch (Mode)
        {
            case "Home":
                json = ContentController.jsonHome;
                break;
            case "Favo":
                json = ContentController.jsonFavo;
                break;
            case "History":
                json = ContentController.jsonHis;
                break;
            case "Search":
                json = ContentController.jsonSear;
                break;
            case "SearchByName":
                json = ContentController.jsonSear;
                break;
            default:
                json = ContentController.jsonHome;
                break;
        }
    }
}
