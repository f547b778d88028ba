/*
 * An editor-time tool that rebuilds one map under FormLanding whenever the inspector changes with
 * isOpen ticked. It finds the target map from nameTarget's text, makes sure the map has a
 * PitchZoom, and numbers its Nodes. If an origin name is set, it moves each matching node's
 * visuals and references over from the origin map and adds Nodes where they are missing. Finally
 * it moves the old lines out of LineParent, resets every node's line state, and draws the lines
 * again through Node.DrawLineNode.
 */
using UnityEngine;
using EvneLin;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class OnValidateFormLanding : MonoBehaviour
{
    public Text nameOrigin;
    public Text nameTarget;
    public Image imageActive;
    public GameObject linePrefab;
    public Transform guiManager2;
    public bool isOpen;

    /// <summary>
    /// Unity calls OnValidate in the editor when a serialized field changes, so ticking isOpen runs
    /// the rebuild, and unticking only hides imageActive.
    /// </summary>
    private void OnValidate()
    {
        if (isOpen)
        {
            imageActive.gameObject.SetActive(true);
            // Every lookup uses the same path under FormLanding.instance plus the map name. The
            // map must have LineParent and NodeParent children, because Find returns null for a
            // missing path and .gameObject would then throw.
            GameObject mapTarget = FormLanding.instance.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + nameTarget.text).gameObject;
            GameObject lineTargetParent = FormLanding.instance.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + nameTarget.text + "/LineParent").gameObject;
            // nodeListAll is static and shared with Node.DrawLineNode, which indexes it by node
            // id.
            FormLanding.nodeListAll = FormLanding.instance.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + nameTarget.text + "/NodeParent").GetComponentsInChildren<Node>();
            GalaxyEnemyNode[] nodeList = FormLanding.instance.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + nameTarget.text + "/NodeParent").GetComponentsInChildren<GalaxyEnemyNode>();
            if (mapTarget.GetComponent<PitchZoom>() == null)
            {
                mapTarget.AddComponent<PitchZoom>();
            }
            // Ids follow array position. With an origin map, a GalaxyEnemyNode without a Node yet
            // gets one and every node its id below, and nodeListAll is read again.
            for (int i = 0; i < FormLanding.nodeListAll.Length; i++)
            {
                FormLanding.nodeListAll[i].id = i;
            }

            // The origin map is used only when nameOrigin holds some text.
            if (nameOrigin.text != string.Empty)
            {
                GameObject mapDe = FormLanding.instance.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + nameOrigin.text).gameObject;
                GalaxyEnemyNode[] nodeListDe = FormLanding.instance.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + nameOrigin.text + "/NodeParent").GetComponentsInChildren<GalaxyEnemyNode>();
                if (!nameTarget.text.Contains("_0"))
                {
                    // First moves an Image from the origin map into the target map, then moves the
                    // first Image found under the target into guiManager2. BG becomes the first
                    // sibling so that it draws behind the others.
                    mapDe.GetComponentInChildren<Image>().transform.SetParent(mapTarget.transform);
                    mapTarget.GetComponentInChildren<Image>().transform.SetParent(guiManager2);
                    mapTarget.transform.FindChild("BG").transform.SetAsFirstSibling();
                }

                for (int i = 0; i < nodeList.Length; i++)
                {
                    for (int z = 0; z < nodeListDe.Length; z++)
                    {
                        // Nodes in the two maps are paired by GameObject name. Every target node
                        // is checked against every origin node.
                        if (nodeList[i].name == nodeListDe[z].name)
                        {
                            nodeList[i].rectTransform().sizeDelta = new Vector2(140, 140);
                            int childCount = nodeList[i].transform.childCount;
                            for (int c = 0; c < childCount; c++)
                            {
                                // childCount is read once because it shrinks as children leave.
                                // Each SetParent moves the next child down to index 0, so
                                // repeating GetChild(0) moves all of them into guiManager2.
                                nodeList[i].transform.GetChild(0).SetParent(guiManager2);

                            }
                            // These references point at the origin node's children, which the loop
                            // below moves under this node.
                            nodeList[i].xMark = nodeListDe[z].xMark;
                            nodeList[i].starList = nodeListDe[z].starList;
                            nodeList[i].currentPathLink = nodeListDe[z].currentPathLink;
                            nodeList[i].textName= nodeListDe[z].textName;
                            nodeList[i].textPower = nodeListDe[z].textPower;
                            nodeList[i].imgCore = nodeListDe[z].imgCore;
                            nodeList[i].imgAvatar = nodeListDe[z].imgAvatar;
                            nodeList[i].imgItemTrap = nodeListDe[z].imgItemTrap;
                            nodeList[i].imgClass = nodeListDe[z].imgClass;
                            nodeList[i].basicObj = nodeListDe[z].basicObj;
                            nodeList[i].detailObj = nodeListDe[z].detailObj;
                            nodeList[i].textNameBoss2 = nodeListDe[z].textNameBoss2;
                            nodeList[i].twnAlpha_reward = nodeListDe[z].twnAlpha_reward;
                            nodeList[i].twnPos_reward = nodeListDe[z].twnPos_reward;
                            childCount = nodeListDe[z].transform.childCount;
                            for (int c = 0; c < childCount; c++)
                            {
                                // The local position is saved before SetParent and restored after
                                // it, because SetParent keeps the world position by default, which
                                // would shift the child under its new parent.
                                Vector3 pos = nodeListDe[z].transform.GetChild(0).localPosition;
                                Transform child = nodeListDe[z].transform.GetChild(0);
                                child.SetParent(nodeList[i].transform);
                                child.localPosition = pos;
                            }
                            
                        }
                    }
                    if (!nodeList[i].gameObject.HasComponent<Node>())
                    {
                        nodeList[i].gameObject.AddComponent<Node>();

                    }
                    // Each target node gets a Node wired to this map's line prefab, line parent
                    // and its own GalaxyEnemyNode.
                    nodeList[i].GetComponent<Node>().lineNodeBehind = new List<LineNode>();
                    nodeList[i].GetComponent<Node>().id = i;
                    nodeList[i].GetComponent<Node>().linePrefab = linePrefab;
                    nodeList[i].GetComponent<Node>().lineParent = lineTargetParent;
                    nodeList[i].GetComponent<Node>().objNode = nodeList[i];

                }
                // Read again so that nodeListAll includes any Nodes added above.
                FormLanding.nodeListAll = FormLanding.instance.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + nameTarget.text + "/NodeParent").GetComponentsInChildren<Node>();
                
            }
            LineNode[] lineNodeData = lineTargetParent.GetComponentsInChildren<LineNode>();
            for (int i = lineNodeData.Length, a = 0; a < i; a++)
            {
                // Old lines are moved out of LineParent into guiManager2 so the map keeps only the
                // lines drawn next.
                lineNodeData[a].transform.SetParent(guiManager2);
            }
            for (int i = 0; i < FormLanding.nodeListAll.Length; i++)
            {
                // This must run before the drawing loop. DrawLineNode skips any node whose
                // lineNode is non-empty, and drawing one node adds entries to other nodes'
                // lineNodeBehind.
                FormLanding.nodeListAll[i].lineNode = null;
                FormLanding.nodeListAll[i].lineNodeBehind = null;
            }
            for (int i = 0; i < nodeList.Length; i++)
            {
                // Every GalaxyEnemyNode needs a Node here, and only the origin branch adds the
                // missing ones.
                nodeList[i].GetComponent<Node>().DrawLineNode();
            }            
            Debug.Log("OnValidate");
        }
        else
        {
            imageActive.gameObject.SetActive(false);
        }
    }
}
