/*
 * Moves a bar between its start local X and start X plus fullOffsetX to show a magic count from 0
 * to 100. Adding and subtracting clamp both the count and the position, and each returns the new
 * count.
 */
using UnityEngine;

public class MagicLine : MonoBehaviour
{
    public float fullOffsetX;

    float countMagic;

    float oneUnitMagic;
    Vector3 currentPos;
    float maxMagicX;
    float minMagicX;

    public float CountMagic
    {
        get { return countMagic; }
    }

    // Use this for initialization
    void Awake()
    {
        // For example fullOffsetX 5 gives 0.05 per unit, so AddMagic(10) moves the bar 0.5.
        oneUnitMagic = fullOffsetX / 100f;
        currentPos = transform.localPosition;
        maxMagicX = transform.localPosition.x + fullOffsetX;
        minMagicX = transform.localPosition.x;//dowm x
    }

    public float AddMagic(float addMagic)
    {
        // Does nothing once full; otherwise the count and position are clamped separately.
        if (countMagic < 100f)
        {
            countMagic += addMagic;
            if (countMagic > 100f)
            {
                countMagic = 100f;
            }

            currentPos.x += oneUnitMagic * addMagic;
            if (maxMagicX < currentPos.x)
            {
                currentPos.x = maxMagicX;
            }
            transform.localPosition = currentPos;
        }
        return countMagic;
    }

    public float MinusMagic(float minusMagic)
    {
        // Does nothing once empty; the position is clamped to the start X.
        if (countMagic > 0f)
        {
            countMagic -= minusMagic;
            if (countMagic < 0f)
            {
                countMagic = 0f;
            }

            currentPos.x -= oneUnitMagic * minusMagic;
            if (minMagicX > currentPos.x)
            {
                currentPos.x = minMagicX;
            }
            transform.localPosition = currentPos;
        }
        return countMagic;
    }
}
