/*
 * Groups the fields of one message: text, a time, a rectangle, a scale, a fly-to-score flag and a
 * GText type.
 */
using UnityEngine;

struct MessageStruct
{
    public string text;
    public float time;
    public Rect rect;
    public float scale_factor;
    public bool fly_to_score;
    public GText.MessageType type;
}
