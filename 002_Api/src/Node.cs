/*
 * A clickable map node that draws line objects to each of its next nodes. On click it forwards
 * itself to FormLanding.instance.ClickToNode. DrawLineNode depends on state held elsewhere:
 * objNode supplies the targets, and the static FormLanding.nodeListAll must be indexed so that
 * each Node's id equals its position in that array. Every line is stored in this node's lineNode
 * array and also added to the target node's lineNodeBehind list.
 */
using UnityEngine;
using UnityEngine.UI;
using EvneLin;
using System.Collections.Generic;

public class Node :MonoBehaviour
{
    bool isNextNode;
    bool isPast;
    public int id;
    public GameObject linePrefab;
    public GameObject lineParent;
    public GalaxyEnemyNode objNode;
    public LineNode[] lineNode;
    public List<LineNode> lineNodeBehind;

    public void Awake()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(() => {
            FormLanding.instance.ClickToNode(this);
        });
    }

    public void DrawLineNode()
    {
        if(objNode.nextNodes.Length > 0)
        {
            // Lines are built only when none exist yet, so clearing lineNode to null is what
            // forces a redraw.
            if(lineNode == null || lineNode.Length == 0)
            {
                lineNode = new LineNode[objNode.nextNodes.Length];
                Debug.Log(gameObject.name + "Có số Node là:" + objNode.nextNodes.Length);
                for (int i = 0; i < objNode.nextNodes.Length; i++)
                {
                    lineNode[i] = Instantiate(linePrefab).GetComponent<LineNode>();
                    lineNode[i].idStart = id;
                    lineNode[i].idEnd = objNode.nextNodes[i].GetComponent<Node>().id;
                    lineNode[i].transform.SetParent(lineParent.transform);
                    lineNode[i].transform.position = transform.position;
                    lineNode[i].transform.localScale = Vector3.one;
                    // Each line starts at this node and is rotated toward its target.
                    lineNode[i].transform.rotation = Quaternion.Euler(0,0, Utils.Get2DRotationToward(objNode.nextNodes[i].transform.position, transform.position));

                    // The line's length converts world distance into local units. For example,
                    // targets 200 world units apart with a line lossyScale.x of 2 give a
                    // sizeDelta.x of 100. The height is kept as it is.
                    lineNode[i].transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = 
                        new Vector2((objNode.nextNodes[i].transform.position - transform.position).magnitude / 
                        lineNode[i].GetComponent<RectTransform>().lossyScale.x, 
                        lineNode[i].GetComponent<RectTransform>().sizeDelta.y);
                    Debug.Log(gameObject.name + "-" + FormLanding.nodeListAll[lineNode[i].idEnd].name);
                    // The target's list is created on first use, and each incoming line is added
                    // to it.
                    if(FormLanding.nodeListAll[lineNode[i].idEnd].lineNodeBehind == null)
                    {
                        FormLanding.nodeListAll[lineNode[i].idEnd].lineNodeBehind = new List<LineNode>();
                    }

                    FormLanding.nodeListAll[lineNode[i].idEnd].lineNodeBehind.Add(lineNode[i]);
                }
            }
        }
    }
}
