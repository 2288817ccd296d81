/*
 * A drag handle that dismisses a hero. Dropping it on an NPC entry removes that NPC from the
 * player group and broadcasts DestoryHero. The handle is put back where the drag began.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;
public class DestoryNpcUIObj : UIDragDropItem
{
    Transform oldParent;
    Vector3 oldPosition;
    protected override void OnDragStart()
    {
        // Stored here so the release can snap the item back, whatever surface it lands on.
        oldParent = transform.parent;
        oldPosition = transform.localPosition;
        base.OnDragStart();
    }
    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        NPCUIobj npcObj = surface != null ? surface.GetComponent<NPCUIobj>() : null;
        transform.parent = oldParent;
        transform.localPosition = oldPosition;
        PowerGroupEntity groupEntity = GameControler.Instance.playerGroup;
        // The ContainsKey check keeps a drop on an entry that is not in the player's map from
        // removing or dispatching anything.
        if (npcObj != null && groupEntity.npcMap.ContainsKey(npcObj.owner.guid))
        {
            GameControler.Instance.playerGroup.npcMap.Remove(npcObj.owner.guid);
            EventManager.Instance.DispatchEvent(EventID.DestoryHero, npcObj.owner.guid);

        }
    }
}
