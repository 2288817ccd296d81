using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 节点连接的点，
/// 一组连接的通常是一个功能，比如任务系统，dialog.. 
/// 其中功能会有多种方式，同一个功能，由一个数据对象处理，
/// 有多个数据对象处理，每一个数据对象，作为一组，
/// 组中留有参数，用来填写配置初始化时的id。这样节点的连接
/// 就不会互相干扰，相同功能的不同模式的连接，可以互相区分
/// </summary>
[System.Serializable]
/// <summary>
/// 编辑器文件夹里的脚本，不能被反射处理。被反射的话，会被弹出如下的错误：
/// GetComponents should not be used on CustomEditors
/// </summary>
public class ChunkConnectDotGroup
{
    /// <summary>
    /// 组的唯一Id
    /// </summary>
    public int groupId;
    /// <summary>
    /// 子集路线
    ///     也分为两个，第一个，
    ///     产生的子节点列表，就是一个功能中，一个处理对象，处理几个对象。
    /// </summary>
    public List<int> childNode = new List<int>();
}
