using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Body of a content list (the "Content" prefab). Its first child is the item template, kept
/// inactive; max copies of it are made, switched on, and each is handed its index with
/// Item.UpdateItem.
/// </summary>
public class ItemControllerLimited : MonoBehaviour
{
    //表示する件数（Instantiate前にContentControllerが設定する）
    public int max;

    IEnumerator Start()
    {
        GameObject template = transform.GetChild(0).gameObject;
        template.SetActive(false);

        List<Item> items = new List<Item>();
        for (int i = 0; i < max; i++)
        {
            GameObject entry = Instantiate(template);
            entry.transform.SetParent(transform, false);
            entry.SetActive(true);
            items.Add(entry.GetComponent<Item>());
        }

        // Item.Start schedules GetInformation, which picks the JSON that UpdateItem reads, so the
        // entries get two frames to start before they are filled.
        yield return null;
        yield return null;

        for (int i = 0; i < items.Count; i++)
        {
            items[i].UpdateItem(i);
        }
    }
}
