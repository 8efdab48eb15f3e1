/*
 * Shows a magic bar like MagicLine, plus warnings on its parent bulb. Start takes the sound
 * controller from the "Music" object into a static field and stores the bulb's normal color.
 * MinusMagic shakes the bulb once when the count reads 95, and below 20 turns it awareColor and
 * shakes it once until the count rises again.
 */
using UnityEngine;
using System.Collections;

public class MagicLineShaking : MonoBehaviour
{
    public float fullOffsetX;

    public string shakeSound = "hint";

    public Color awareColor = Color.red;

    public float shakeTime = 1f;
    public Vector2 shakeAmplitude = new Vector2(10f, 10f);

    private float countMagic;

    private float oneUnitMagic;
    private Vector3 currentPos;
    private float maxMagicX;
    private float minMagicX;

    private Transform bulb;
    private Material bulbMat;
    private Color normalColor;

    /// <summary>
    /// Static, so every instance shares the last controller found.
    /// </summary>
    public static SoundControl soundCtrl;

    public float CountMagic
    {
        get { return countMagic; }
    }

    private bool firstShake = true;
    private bool lastShake = true;

    // Use this for initialization
    void Awake()
    {
        oneUnitMagic = fullOffsetX / 100f;
        currentPos = transform.localPosition;
        maxMagicX = transform.localPosition.x + fullOffsetX;
        minMagicX = transform.localPosition.x;//dowm x
    }

    public float AddMagic(float addMagic)
    {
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

    void Start()
    {
        soundCtrl = GameObject.Find("Music").GetComponent<SoundControl>();
        bulb = transform.parent;
        // Needs a child named "in" under the parent, whose material color is stored as normal.
        bulbMat = bulb.Find("in").renderer.material;
        normalColor = bulbMat.color;
    }

    IEnumerator Shake()
    {
        soundCtrl.PlaySound("click_magic_sound", bulb.position, null);
        Vector3 savePos = bulb.position;
        float t = 0;
        while (t < shakeTime)
        {
            // Skips moving while time is paused; each frame picks a fresh offset in X and Z from 0
            // up to shakeAmplitude, and the position is restored afterward.
            if (Time.deltaTime != 0)
                bulb.position = savePos + new Vector3(Random.Range(0f, shakeAmplitude.x), 0f, Random.Range(0f, shakeAmplitude.y));
            yield return null;
            t += Time.deltaTime;
        }
        bulb.position = savePos;
    }

    public float MinusMagic(float minusMagic)
    {
        // Checked before subtracting; firstShake makes this happen at most once per instance.
        if (firstShake && (int)countMagic == 95)
        {
            firstShake = false;
            StartCoroutine(Shake());
        }

        if (countMagic > 0f)
        {
            countMagic -= minusMagic;
            
            // lastShake is set again only on a later call that leaves the count at 20 or more.
            if (countMagic < 20f)
            {
				bulbMat.color = awareColor;
                if (lastShake)
                {
                    lastShake = false;
                    StartCoroutine(Shake());
                }
            }else{
				bulbMat.color = normalColor;
				lastShake = true;
			}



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
