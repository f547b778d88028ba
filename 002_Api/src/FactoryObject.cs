/*
 * Makes sure this object has at least a given number of child components built from componentBase.
 */
using UnityEngine;
using System.Collections.Generic;

public class FactoryObject : MonoBehaviour
{
    public GameObject componentBase;
    public List<GameObject> listComponents;
    public bool isResetOnload = false;
    public void CreateObj(int amount)
    {
    	// When set, rebuilds the list from the HeroVersusScroll children already present. Inactive
    	// ones count too, because of the true argument.
    	if (isResetOnload)
    	{
    		listComponents = new List<GameObject>();
            HeroVersusScroll[] scrolls = this.gameObject.GetComponentsInChildren<HeroVersusScroll>(true);
            for (int i = 0; i < scrolls.Length; i++)
            {
                listComponents.Add(scrolls[i].gameObject);
            }
    	}
        // Starts from the current count, so only missing entries are created and extra ones are
        // never removed, e.g. 3 present and amount 5 creates 2.
        for (int i = listComponents.Count; i < amount; i++)
        {
            GameObject created = Instantiate(componentBase, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
            created.transform.SetParent(this.transform);
            // Resets the local position after parenting, so each new child sits at the parent's
            // origin.
            created.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            listComponents.Add(created);
        }
    }

}
