/*
 * Steps a list of iterators by hand rather than through Unity's coroutine scheduler. While node is
 * set, CoroutineManager calls CoroutineNodo.Update once per frame, and each call advances every
 * iterator by one step. The context-menu entry loads the test iterator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utility;

 public class CoroutineManager : MonoBehaviour
{

    public CoroutineNodo node;
    /// <summary>
    /// Context-menu entry: replaces node with a fresh one holding TestCoroutine.
    /// </summary>
    [ContextMenu("sasda")]
    public void CreateTestNode()
    {
        node = new CoroutineNodo();
        node.enumerators.Add(TestCoroutine());
        
    }
    void Update()
    {
        if (node == null)
        {
            return;
        }
        node.Update();
    }

    System.Collections.IEnumerator TestCoroutine()
    {
        Debug.Log("开始");
        for (int i = 0; i < 10; i++)
        {
            Debug.Log("循环");
        }
        yield return new WaitForSeconds(3);

        new WaitForSeconds(3);
        Debug.Log("结束");
        yield return 0;
    }


    
}

public class CoroutineNodo
{
    public struct EnumeratorInfo
    {
        public int queue;
        public System.Collections.IEnumerator method;
    }

    public List<System.Collections.IEnumerator> enumerators = new List<System.Collections.IEnumerator>();


    public void Update()
    {
        for (int i = 0; i < enumerators.Count; i++)
        {
            if (!enumerators[i].MoveNext())
            {
                enumerators.RemoveAt(i);
                // Stepping the index back after RemoveAt keeps the element that slid into slot i
                // from being skipped in this pass.
                i--;
            }
            else
            {

                // The yielded value is only logged; every live iterator advances again on the next
                // call, whatever it yielded.
                Debug.Log(enumerators[i].Current);
            }
        }
    }
}
