/*
 * A draggable research item carrying an id. It records its parent and local position when a drag
 * starts and restores them on release, so it never stays where it was dropped.
 */
using UnityEngine;

public class TechDragObj : UIDragDropItem
{
    public int id;
    private Transform oldParent;
    private Vector3 oldPosition;

    protected override void OnDragStart()
    {
        oldParent = transform.parent;
        oldPosition = transform.localPosition;
        base.OnDragStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        // 放下后回到原位置
        transform.parent = oldParent;
        transform.localPosition = oldPosition;
    }
}
