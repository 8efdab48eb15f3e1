/*
 * Lets the player draw a loop with the mouse while the cursor is in magic mode, and catches every
 * glowworm not already bottled whose screen position falls inside it. Update records screen-space
 * points while the button is held and reports each segment length to main.SetMagic. On release
 * with more than two points, ResponseCrossCircle decides whether the stroke closed and trims it to
 * the loop. IsPolygonPoint then tests each glowworm from main.GetGlow, calling SetBottle and
 * feedback methods on main according to the catch count. Everything runs only while main reports
 * StateGame.play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicPaint : MonoBehaviour {

    /// <summary>
    /// Pixel-space mouse points of the current stroke, with no two consecutive points equal.
    /// </summary>
    private List<Vector2> circleMagic = new List<Vector2>();
    /// <summary>
    /// The largest pixel gap between the stroke's start and end that still counts as closed; also
    /// scales the minimum stroke length.
    /// </summary>
    public float spaceCloseCircle = 5f;
    public Color colorOne;
    public Color colorTwo;
    private bool circleClosed;
    private bool click;
    private Vector2 mousePos;
    private MainGlowworm main;
    private Camera cam;
    private float currLenght;
    /// <summary>
    /// The sum of segment lengths; it is reset only when a stroke of more than two points is
    /// released.
    /// </summary>
    private float totalLenght;
    void Start()
    {
        main = Camera.main.GetComponent<MainGlowworm>();
        cam = Camera.main;
        circleMagic.Clear();
        StartCoroutine("Paint");
    }

    void Update()
    {
        if (main.GetState == StateGame.play)
        {
            if (Input.GetMouseButton(0))
            {
                click = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                click = false;
            }
            if (click && main.Cursor == IdCursor.magicOn)
            {
                mousePos.x = Input.mousePosition.x;
                mousePos.y = Input.mousePosition.y;
                if (circleMagic.Count > 0)
                {
                    // Repeated positions are skipped, so no zero-length segment is added or
                    // reported.
                    if (circleMagic[circleMagic.Count - 1] != mousePos)
                    {
                        circleMagic.Add(mousePos);
                        currLenght = Vector2.Distance(mousePos, circleMagic[circleMagic.Count - 2]);
                        totalLenght += currLenght;
                        main.SetMagic(currLenght);
                    }
                }
                else
                {
                    circleMagic.Add(mousePos);
                    main.SetTrailColor(colorOne);

                }
            }
            if (!click)
            {
                if (circleMagic.Count > 2)
                {
                    // Passed by ref because a crossing replaces the list with just its looped part
                    // before the hit tests.
                    circleClosed = ResponseCrossCircle(ref circleMagic);
                    int count = main.GetGlow.Count;
                    totalLenght = 0;
                    if (circleClosed)
                    {

                        int counterCircleDestroy = 0;
                        Vector3 posForCombo = new Vector3(0, 0, 0);
                        main.SetTrailColor(colorTwo);
                        for (int i = 0; i < count; i++)
                        {
                            // WorldToScreenPoint gives pixel coordinates in the same space as
                            // Input.mousePosition; IsPolygonPoint ignores z.
                            if (main.GetGlow[i] != null && !main.GetGlow[i].IsBottle && IsPolygonPoint(circleMagic, cam.WorldToScreenPoint(main.GetGlow[i].transform.position)))
                            {
                                posForCombo.x += main.GetGlow[i].transform.position.x;
                                posForCombo.y += main.GetGlow[i].transform.position.y;
                                posForCombo.z += main.GetGlow[i].transform.position.z;
                                main.UpScore(main.GetGlow[i].gameObject.tag);
                                main.GetGlow[i].SetBottle();
                                counterCircleDestroy++;

                            }
                        }
                        // Two or more catches trigger a combo at their average world position,
                        // e.g. catches at x = 2 and x = 6 give x = 4.
                        if (counterCircleDestroy > 1)
                        {
                            main.SetCombo(new Vector3(posForCombo.x / counterCircleDestroy, posForCombo.y / counterCircleDestroy, posForCombo.z / counterCircleDestroy));
                            main.SetMatchGlow();
                        }
                        if (counterCircleDestroy > 0)
                        {
                            main.SmallShake(-1);
                        }
                        if (counterCircleDestroy == 0)
                        {
                            main.SetCoolCircle();
                        }
                        if (counterCircleDestroy == 1)
                        {
                            main.SetOneGlow();
                        }
                    }
                    else
                    {
                        main.SetBadCircle();
                    }
                }
                circleMagic.Clear();
                circleClosed = false;
            }
        }

    }
    /// <summary>
    /// Even-odd ray casting on integer-truncated coordinates: each edge that straddles the point's
    /// y flips c when the point lies right of the edge at that y. The straddle test keeps yj - yi
    /// from being zero. For the square (0,0),(10,0),(10,10),(0,10) and point (5,5), only the edge
    /// at x = 0 flips, so the point is inside.
    /// </summary>
    private bool IsPolygonPoint(List<Vector2> circle, Vector3 point)
    {

        int x = (int)point.x;
        int y = (int)point.y;
        int N = circle.Count;
        int i, j = N - 1;
        bool c = false;
        int xi, yi, xj, yj;
        for (i = 0; i < N; i++)
        {
            xi = (int)circle[i].x;
            yi = (int)circle[i].y;
            xj = (int)circle[j].x;
            yj = (int)circle[j].y;
            if ((((yi <= y) && (y < yj)) || ((yj <= y) && (y < yi))))
            {
                if (x > ((xj - xi) * (y - yi) / (yj - yi) + xi))
                    c = !c;
            }
            j = i;
        }
        return c;



    }

    /// <summary>
    /// Returns true if the stroke closes. A segment pair counts as crossing when their bounding
    /// boxes overlap and they are not parallel, which is looser than an exact intersection test.
    /// Otherwise it falls back to a near-closed stroke: more than 20 points, total length over
    /// spaceCloseCircle / 0.2 (25 px for 5), and one of the first 7 points within spaceCloseCircle
    /// of its mirror from the end.
    /// </summary>
    private bool ResponseCrossCircle(ref List<Vector2> circle)
    {
        int count = circle.Count;
        bool isCross = true;
        for (int i = 0; i < count - 1; i++)
        {
            // Each segment is compared against every later, non-adjacent segment.
            for (int j = i + 2; j < count - 1; j++)
            {
                isCross = true;
                float p1x = circle[i].x;
                float p1y = circle[i].y;
                float p2x = circle[i + 1].x;
                float p2y = circle[i + 1].y;
                float p3x = circle[j].x;
                float p3y = circle[j].y;
                float p4x = circle[j + 1].x;
                float p4y = circle[j + 1].y;
                float maxBigX = Mathf.Max(p1x, p2x);
                float maxBigY = Mathf.Max(p1y, p2y);
                float minSmallX = Mathf.Min(p1x, p2x);
                float minSmallY = Mathf.Min(p1y, p2y);
                float maxBigX1 = Mathf.Max(p3x, p4x);
                float maxBigY1 = Mathf.Max(p3y, p4y);
                float minSmallX1 = Mathf.Min(p3x, p4x);
                float minSmallY1 = Mathf.Min(p3y, p4y);
                if (minSmallX > maxBigX1 || maxBigX < minSmallX1 || minSmallY > maxBigY1 || maxBigY < minSmallY1)
                {
                    isCross = false;
                }
                // D * A - C * B is the 2D cross product of the two direction vectors; zero means
                // parallel.
                float A = p2x - p1x;
                float B = p2y - p1y;
                float C = p4x - p3x;
                float D = p4y - p3y;
                if (D * A - C * B == 0)
                {
                    isCross = false;
                }
                if (isCross)
                {
                    // Keeps points i through j - 1, the part of the stroke between the crossing
                    // segments.
                    circle = circle.GetRange(i, j - i);
                    return true;
                }
            }
        }
        if (count > 20 && totalLenght * 0.2f > spaceCloseCircle)
        {
            for (int i = 0; i < 7; i++)
            {
                if (Vector2.Distance(circle[i], circle[count - (i + 1)]) < spaceCloseCircle)
                {
                    return true;

                }
            }
        }
        return false;
    }
    /// <summary>
    /// Yields once per frame and does nothing else.
    /// </summary>
    private IEnumerator Paint()
    {
        while (true)
        {
            yield return null;
        }
    }
    private void OnDrawGizmos()
    {

        
    }

    
}
