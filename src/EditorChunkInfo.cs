using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Node of an editor graph. fatherEditorId and fatherGroupId point back to the node and group that
/// produced it; childNode holds one ChunkConnectDotGroup per group. Unity's serializer skips
/// object-typed fields, so targetObject is not saved.
/// </summary>
[System.Serializable]
/// <summary>
/// 编辑器文件夹里的脚本，不能被反射处理。被反射的话，会被弹出如下的错误：
/// GetComponents should not be used on CustomEditors
/// </summary>
public class EditorChunkInfo
{
    /// <summary>
    /// 节点的名字
    /// </summary>
    public string editorName;
    /// <summary>
    /// 节点的Id
    /// </summary>
    [HideInInspector]
    public int editorId;
    /// <summary>
    /// 绑定的数据对象
    /// </summary>
    [HideInInspector]
    public object targetObject;
    /// <summary>
    /// 绘制的贴图的名字
    /// </summary>
    [HideInInspector]
    public string drawTextrueName;
    /// <summary>
    /// 编辑器下面的位置
    /// </summary>
    [HideInInspector]
    public Vector2 editorPos;
    /// <summary>
    /// 由谁产生的
    /// </summary>
    [HideInInspector]
    public int fatherEditorId;
    /// <summary>
    /// 父节点的哪一个组产生的
    /// </summary>
    [HideInInspector]
    public int fatherGroupId;
    /// <summary>
    /// 产生的子节点
    /// </summary>
    [HideInInspector]
    public List<ChunkConnectDotGroup> childNode = new List<ChunkConnectDotGroup>();
    /// <summary>
    /// 会对谁造成影响，无父子关系，互相影响。
    /// </summary>
    [HideInInspector]
    public List<int> effectFatherEditorId = new List<int>();
    /// <summary>
    /// 会对谁父节点 的那一组班城影响，
    /// </summary>
    [HideInInspector]
    public List<int> effectFatherGroupId = new List<int>();
}
