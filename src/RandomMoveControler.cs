/*
 * Flies a burst of pooled sprites from a point to a target transform. ShowAnimation calls Boom
 * count times, and each sprite is tinted by id. A coroutine on StaticUpdater first throws the
 * sprite a random distance in a random direction, then moves it along a curved path to the end
 * point. When a sprite arrives, the action runs and the sprite is parked off-screen and returned
 * to the pool, so the action runs once per sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class RandomMoveControler : SingletonMonoBehaviour<RandomMoveControler>
{
    public UISprite obj;
    /// <summary>
    /// Each range is (min, max) for Random.Range: the burst duration, the burst distance, and the
    /// sideways offset of the path's bend point.
    /// </summary>
    public Vector2 boomrandomTime = new Vector2(0.2f, 0.7f);
    public Vector2 boomRandmRange = new Vector2(0.13f, 0.5f);
    public Vector2 moveRandmPoint = new Vector2(0, 0.22f);
    public Transform rootPanel;
    public AnimationCurve boomCurve;
    public AnimationCurve moveCurve;

    private List<UISprite> usingList = new List<UISprite>();
    private List<UISprite> poolList = new List<UISprite>();

    Vector3 endPoint;

    public static void ShowAnimation(int id, int count, Vector3 startVector, Transform endTransform, Action action)
    {
        // The target position is read once here, so sprites fly to where it was when the call was
        // made.
        var endPoint = endTransform.position;

        for (int i = 0; i < count; i++)
        {
            Instance.Boom(id, Instance.rootPanel, startVector, endPoint, action);
        }
    }

    void Boom(int id, Transform panel, Vector3 vector, Vector3 endPoint, Action action)
    {
        var t = GetNewObj(panel);
        // Ids 0 to 3 set the tint; any other id keeps whatever gradient a reused sprite already
        // had.
        switch (id)
        {
            case 0:
                t.gradientBottom = Color.white;
                t.gradientTop = Color.white;
                break;
            case 1:
                t.gradientBottom = Color.magenta;
                t.gradientTop = Color.magenta;
                break;
            case 2:
                t.gradientBottom = Color.red;
                t.gradientTop = Color.red;
                break;
            case 3:
                t.gradientBottom = Color.red;
                t.gradientTop = Color.green;
                break;
        }

        t.transform.parent = panel;
        t.transform.position = vector;
        StaticUpdater.Instance.StartCoroutine(StartMove(t, endPoint, action));
    }

    UISprite GetNewObj(Transform panel)
    {

        if (poolList.Count > 0)
        {
            UISprite t = poolList[0];
            poolList.RemoveAt(0);
            usingList.Add(t);
            return t;
        }
        else
        {
            UISprite t = GameObject.Instantiate(obj.gameObject, panel).GetComponent<UISprite>();
            usingList.Add(t);
            return t;
        }
    }
    /// <summary>
    /// Runs on StaticUpdater rather than on this component, since Boom starts it there.
    /// </summary>
    IEnumerator StartMove(UISprite sprite, Vector3 endPoint, Action action)
    {
        GameObject obj = sprite.gameObject;
        // Each axis is drawn from -0.5 to 0.5, then normalized to a unit direction.
        Vector3 randomBoom = new Vector3(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f, 0).normalized;
        Vector3 boomEndPoint = obj.transform.position + randomBoom * UnityEngine.Random.Range(boomRandmRange.x, boomRandmRange.y);
        bool isleft = randomBoom.x < 0;
        Vector3 boomStartPoint = obj.transform.position;
        var currTime = 0f; var maxTime = UnityEngine.Random.Range(boomrandomTime.x, boomrandomTime.y);
        do
        {

            currTime += Time.deltaTime;
            // Clamping makes the last frame land exactly on the curve's end (t = 1) before the
            // loop exits.
            if (currTime > maxTime)
                currTime = maxTime;
            float bufDur = boomCurve.Evaluate(currTime / maxTime);
            obj.transform.position = (boomEndPoint - boomStartPoint) * bufDur + boomStartPoint;
            yield return 0;

        } while (currTime < maxTime);
        currTime = 0f; maxTime = 1f;
        // The bend point sits beside the target, to the left when the burst went left and to the
        // right otherwise, so the path bows toward the burst's side.
        Vector3 randPoint = endPoint + Vector3.left * UnityEngine.Random.Range(moveRandmPoint.x, moveRandmPoint.y) * (isleft ? 1 : -1);
        do
        {

            currTime += Time.deltaTime;
            if (currTime > maxTime)
                currTime = maxTime;
            float bufDur = moveCurve.Evaluate(currTime / maxTime);
            // The nested Lerps form a quadratic Bézier from boomEndPoint to endPoint, with
            // randPoint as the control point, sampled at the curve value.
            Vector3 bufVector1 = Vector3.Lerp(boomEndPoint, randPoint, bufDur);
            Vector3 bufVector2 = Vector3.Lerp(randPoint, endPoint, bufDur);
            obj.transform.position = Vector3.Lerp(bufVector1, bufVector2, bufDur);
            yield return 0;

        } while (currTime < maxTime);
        if (action != null)
            action.Invoke();
        obj.transform.position = Vector3.one * 10000;
        usingList.Remove(sprite);
        poolList.Add(sprite);
    }

}
