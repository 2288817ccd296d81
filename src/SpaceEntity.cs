/*
 * In Start, SpaceEntity collects the SpacePoint of each child under its first child and links each
 * point back to itself; Execute is an empty virtual hook. SpacePoint holds a slider, an NPC, a
 * cost cap and its owning entity.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpaceEntity : MonoBehaviour
{
    [HideInInspector]
    public List<SpacePoint> points;
    void Start()
    {
        for (int i = 0; i < transform.GetChild(0).childCount; i++)
        {
          
            // points[i] refers to the entry just added only while points starts empty, so indexes
            // then match child order.
            points.Add(transform.GetChild(0).GetChild(i).GetComponent<SpacePoint>());
            points[i].parentEntity = this;
        }
    }
    public virtual void Execute()
    {
    }
}
public class SpacePoint : MonoBehaviour
{
    [HideInInspector]
    public int currB=0;
    public int maxCost = 10000;
    public UISlider slider;
    public NpcEntity currNpc;
    [HideInInspector]
    public SpaceEntity parentEntity;
}
