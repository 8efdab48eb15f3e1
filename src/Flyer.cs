/*
 * Moves an object onto the spot where it was placed. Initialize records that spot as the
 * destination and picks a random start beyond one edge of a 1024 by 768 field; Update then eases
 * position, yaw and scale toward the destination between startTime and endTime in level time.
 * About half the flights spiral in around the destination instead of going straight. After
 * arrival, an optional effect is spawned once and a child trail's tint fades out before the
 * component disables itself.
 */
using UnityEngine;
public class Flyer : MonoBehaviour
{
    public float timeToKillTrail = 0.5f;
    public Transform arrivedEffect;
	Transform arriveTrail; // no arrival if null
	float arriveTime = -1;
    
    float startTime;
    float endTime;
    
    Vector3 startPos;
    Vector3 endPos;

    float startAngle;
    float endAngle;
    bool isRotative;

    float startLocalAngle;

    Vector3 initialAngles;
    Vector3 initialScale;

    float startScale;
	
	void Start() {
		Component comp = GetComponentInChildren(typeof(TrailRenderer));
		if (comp) {
			arriveTrail = comp.transform;
		}
	}

    void Update()
    {
        float globalAngle;
        Vector3 pos;
        float localAngle;
        float mult = 1;
        if (Time.timeSinceLevelLoad >= endTime)
        {
            if (arriveTime < 0) {
				arriveTime = Time.timeSinceLevelLoad;
			}
            pos = endPos;
            localAngle = 0;
            if (arrivedEffect)
            {
                Instantiate(arrivedEffect, transform.position, new Quaternion(0, 0, 0, 1));
                arrivedEffect = null;
            }
        }
        else
        {
            // Sine easing of progress: 0 at startTime, 1 at endTime and about 0.71 at the halfway
            // point, so movement slows near the end.
            float val = Mathf.Sin((Time.timeSinceLevelLoad - startTime) / (endTime - startTime) * 3.1415925f / 2);
            if (isRotative)
            {
                // Spiral path: the start-to-end direction is rotated in the XZ plane by an angle
                // eased from startAngle to endAngle while its length shrinks to zero, so the
                // object winds into endPos.
                globalAngle = (startAngle + (endAngle - startAngle) * val);
                float len = (startPos - endPos).magnitude * (1 - val);
                Vector3 vect = (startPos - endPos).normalized;
                float sin = Mathf.Sin(globalAngle * Mathf.Deg2Rad);
                float cos = Mathf.Cos(globalAngle * Mathf.Deg2Rad);
                Vector3 vectt = new Vector3(0, 0, 0);
                vectt.x = vect.x * cos - vect.z * sin;
                vectt.z = vect.x * sin + vect.z * cos;
                pos = (endPos + vectt * len);
            }
            else pos = (startPos + (endPos - startPos) * val);
            localAngle = startLocalAngle + (0 - startLocalAngle) * val;
            mult = startScale + (1 - startScale) * val;
        }
        transform.position = pos;
        Quaternion q = Quaternion.Euler(initialAngles.x, localAngle, initialAngles.z);
        transform.rotation = q;
        transform.localScale = new Vector3(initialScale.x * mult, initialScale.y * mult, initialScale.z * mult);
		// Trail alpha falls linearly from 1; with timeToKillTrail at 0.5 it is 0.5 a quarter
		// second after arrival, and once the time has passed the component turns itself off.
		if (arriveTrail && arriveTime > 0) {
			float alpha = 0;
			float dt = Time.timeSinceLevelLoad - arriveTime;
			if (dt < timeToKillTrail) {
				alpha = 1 - dt / timeToKillTrail;
			} else {
				enabled = false;
			}
			TrailRenderer trail = (TrailRenderer)arriveTrail.GetComponent (typeof(TrailRenderer));
			Color col = trail.material.GetColor("_TintColor");
            trail.material.SetColor("_TintColor", new Color(col.r, col.g, col.b, alpha));
		}
    }

    /// <summary>
    /// Must be called once the object sits at its destination, since that position becomes endPos
    /// and the current scale and rotation become the base values.
    /// </summary>
    public void Initialize(float startTime_, float endTime_, bool isScale, float _startGlobalAngle, float _endGlobalAngle, float _startLocalAngle, int _type)
    {
        isRotative = false;
        if (Random.value > 0.5f)
            isRotative = true;
        startTime = startTime_;
        endTime = endTime_;
        endPos = transform.position;
        Vector3 fieldSize = new Vector3(1024, 0, 768);
        float inc = 300;
		switch (Random.Range (0, 4)) {
			case 0:
		        startPos = new Vector3(Random.Range(-inc, fieldSize.x + inc), 0, 900); 
				break;
			case 1:
        		startPos = new Vector3(1300, 0, Random.Range(-inc, fieldSize.z + inc));
                break;
            case 2:
                startPos = new Vector3(Random.Range(-inc, fieldSize.x + inc), 0, -100);
                break;
            case 3:
                startPos = new Vector3(-150, 0, Random.Range(-inc, fieldSize.z + inc));
                break;
            default:
                startPos = endPos;
                break;
        }
        if (isRotative)
        {
            inc = 400;
            // Equal bounds make this start at x 1424, z 0, replacing the edge chosen above.
            this.startPos = new Vector3(Random.Range(fieldSize.x + inc, fieldSize.x + inc), 0, 0);
        }

        startAngle = _startGlobalAngle;
        endAngle = _endGlobalAngle;
        startLocalAngle = _startLocalAngle;
        if (isScale)
            this.startScale = 0;
        else this.startScale = 1;
        initialScale = transform.localScale;
        initialAngles = transform.rotation.eulerAngles;
        
    }
}
