/*
 * Ray-casting point-in-polygon test: it counts how many edges a horizontal ray going right from p
 * crosses, with the modulo closing the last edge back to the first vertex, and an odd count means
 * inside.
 */
using UnityEngine;
using System.Collections.Generic;

public class MathTool{


    /// <summary>
    /// 判断点是否在多边形中
    /// </summary>
    /// <param name="p">The point.</param>
    /// <param name="vertexs">The poly.</param>
    /// <returns></returns>
    public static bool IsPointInPolygon(Vector2 p, List<Vector2> vertexs)
    {
        //交点数
        int pointCount = 0;

        int lenVertex = vertexs.Count;
        for (int i = 0; i < lenVertex; i++)
        {
            // 取当前顶点和下一个顶点组成的边
            
            var p1 = vertexs[i];
            var p2 = vertexs[(i + 1) % lenVertex];

            // The half-open test counts a vertex at exactly p.y for only one of its two edges and
            // skips horizontal edges, so the division below never divides by zero.
            if (((p1.y <= p.y) &&   p2.y > p.y) || ((p1.y > p.y) && p2.y <= p.y))
            {
                if (p.x < p1.x + (p.y - p1.y)/ (p2.y - p1.y) * (p2.x - p1.x))
                {

                    //相交次数
                    pointCount++;
                }
            }
        }

        if ((pointCount % 2) == 0)
            return false; //偶数在多边形外 
        else return true; //奇数在多边形内  
    }
}
