using UnityEngine;

/// <summary>
/// Drag handle that always snaps back to its saved parent and position on release.
/// </summary>
public class TechDragObj : UIDragDropItem
{
    public int id;
    private Transform oldp;
    private Vector3 oldVec3;

    /// <summary>
    /// Parent and position are saved before the base call, so the release can restore them.
    /// </summary>
    protected override void OnDragStart()
    {
        oldp = transform.parent;
        oldVec3 = transform.localPosition;
        base.OnDragStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        // 放下后回到原位置
        transform.parent = oldp;
        transform.localPosition = oldVec3;
    }
}
