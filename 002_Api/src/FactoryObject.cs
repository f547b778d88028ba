using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps at least `amount` children made from componentBase; it only adds and never removes extras.
/// </summary>
public class FactoryObject : MonoBehaviour
{
    public GameObject componentBase;
    public List<GameObject> listComponents;
    public bool isResetOnload = false;
    public void CreateObj(int amount)
    {
    	if (isResetOnload)
    	{
    		// Rebuilds the list from the HeroVersusScroll children already present so existing
    		// entries are reused, not duplicated.
    		listComponents = new List<GameObject>();
            HeroVersusScroll[] list = this.gameObject.GetComponentsInChildren<HeroVersusScroll>(true);
            for (int i = 0; i < list.Length; i++)
            {
                listComponents.Add(list[i].gameObject);
            }
    	}
        // Starts at the current count, so an amount at or below it creates nothing.
        for (int i = listComponents.Count; i < amount; i++)
        {
            GameObject obj = Instantiate(componentBase, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
            obj.transform.SetParent(this.transform);
            obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            listComponents.Add(obj);
        }
    }

}
