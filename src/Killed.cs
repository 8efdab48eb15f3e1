/*
 * Removes its object mTimeKilled seconds after Start. Update first switches off any particle
 * emitter, then either fades the vertex alpha of a mesh or destroys the object. With an emitter,
 * destruction is delayed one more second so the particles can finish.
 */
using UnityEngine;

public class Killed : MonoBehaviour {

    public float mTimeKilled = 3;
    public bool alpha = false;
    public float timeFade;
    public string nameTextureOfShader = "_Color";

    private float mCreateTime;
    private Color color;
    private float time;
    private bool destroy = false;
    private MeshFilter mFilter;
    private ParticleEmitter mParticle;
    private Mesh mesh;

	void Start () {
        mCreateTime = Time.time;
        if (alpha)
        {
            // Looks for a mesh on this object, then on children; without one alpha is dropped and
            // the object is simply destroyed on timeout.
            mFilter = GetComponent<MeshFilter>();
            if (mFilter)
            {
                mesh = mFilter.mesh;
            }
            else
            {
                mFilter = GetComponentInChildren<MeshFilter>();
                if (mFilter)
                {
                    mesh = mFilter.mesh;
                }
                else
                {
                    alpha = false;
                }
            }           

            // Alpha removed per 0.25 s step, so full alpha lasts about timeFade seconds; for
            // example timeFade 2 gives 0.125 over 8 steps.
            time = 1f / (timeFade * 4f);
        }
	}

    void Destroy()
    {
        CancelInvoke("Alpha");
        CancelInvoke("Vertex");
        // First call with an emitter only sets destroy; Update then schedules the real removal one
        // second later.
        if (mParticle == null || destroy)
        {
            Destroy(gameObject);
        }
        else
        {
            destroy = true;
        }
    }

    void Update()
    {
        if (!destroy)
        {
            if (Time.time - mTimeKilled > mCreateTime)
            {
                OffParticle();
                if (alpha)
                {
                    // When the fade ends, alpha becomes false and the next Update destroys the
                    // object.
                    VertexChange();
                }
                else
                {
                    Destroy();
                }
            }
        }
        else
        {
            if (!IsInvoking("Destroy"))
			    Invoke("Destroy", 1);
        }
    }

    void OffParticle()
    {
        mParticle = particleEmitter;
        if (mParticle == null)
        {
            mParticle = GetComponentInChildren<ParticleEmitter>();
        }
        if (mParticle != null)
        {
            mParticle.emit = false;
        }
    }


    void VertexChange()
    {
        if (!IsInvoking("Vertex"))
            Invoke("Vertex", 0.25f);
    }

    void Vertex()
    {
        Color[] qua = mesh.colors;

        for (int i = 0; i < qua.Length; i++)
        {
            // Stops at the first vertex that reaches zero and ends the fade.
            if (qua[i].a - time > 0f)
            {
                qua[i].a -= time;
            }
            else
            {
                qua[i].a = 0f;
                alpha = false;
                break;
            }
        }
        mesh.colors = qua;
    }

    void Alpha()
    {
        color.a -= time;
    }
}
