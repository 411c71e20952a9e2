/*
 * Emits pooled particle objects while playing and moves every live particle down its local y at
 * speed, returning each to the pool once it has fallen maxDistance. Emission accumulates elapsed
 * time and spawns one particle per 1/rate seconds, with at most totalParticles alive. isEnding
 * reports that emission has stopped while particles are still falling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OilEmitter : MonoBehaviour {
	public float minScale = 0.5f;
	public float maxScale = 1;
	public float speed;
	public float maxDistance = 5;
	public float totalParticles = 100;
	public float rate;
	public Vector3 emitterSize;
	public GameObject prefab;

	bool _isPlaying;
	public bool isPlaying {
		get { return _isPlaying; }
	}

	public bool isEnding {
		get { return !_isPlaying && _particles.Count > 0; }
	}

	float _emitterCounter;

	List<Transform> _particles = new List<Transform>();


    void Start() {
        CreatePoolInstances();
    }

    void CreatePoolInstances ()
    {
        if (!ObjectPool.allowCreateNecessaryInstances)
        {
            return;
        }
        Recycle rcy = prefab.GetComponent<Recycle>();
        if (rcy != null)
        {
            var pool = ObjectPool.GetObjectPool(rcy);
            pool.CreateNecessaryInstances();
        }
    }

    public void Play() {
		if (!_isPlaying) {
			_isPlaying = true;
		}
	}

	public void Stop() {
		if (_isPlaying) {
			_isPlaying = false;
			// Resetting the accumulator means a later Play does not carry over time from the
			// previous run.
			_emitterCounter = 0;
		}
	}

	void Update() {
		if (_isPlaying) {
			if (rate > 0) {
				// For example, rate 20 gives one particle per 0.05 s; a 0.12 s frame spawns two
				// and carries 0.02 s over.
				float rateOfLifetime = 1 / rate;

				if (_particles.Count < totalParticles) {
					_emitterCounter += Time.deltaTime;

					while (_particles.Count < totalParticles && _emitterCounter > rateOfLifetime) {
						addParticle();

						_emitterCounter -= rateOfLifetime;
					}
				}
			}
		}

		// This loop runs even when stopped, so existing particles finish falling.
		int i = 0;
		while (i < _particles.Count) {
			Transform tr = _particles [i];

			Vector3 pos = tr.localPosition;
			pos.y -= speed * Time.deltaTime;

			// The index advances only when the particle is kept, because RemoveAt shifts the next
			// particle into slot i.
			if (-pos.y < maxDistance) {
				tr.localPosition = pos;
				++i;
			} else {
				_particles.RemoveAt (i);
				ObjectPool.Destroy(tr.gameObject);
			}
		}
	}

	void addParticle() {
		Transform tr = ObjectPool.Create (prefab).transform;
		tr.SetParent (transform);
		// Random offset inside a box of emitterSize centered on the emitter.
		tr.localPosition = new Vector3(UnityEngine.Random.Range (-emitterSize.x / 2, emitterSize.x / 2), UnityEngine.Random.Range (-emitterSize.y / 2, emitterSize.y / 2), UnityEngine.Random.Range (-emitterSize.z / 2, emitterSize.z / 2));
		tr.localRotation = prefab.transform.localRotation;

		tr.localScale = Vector3.one * UnityEngine.Random.Range (minScale, maxScale);


		_particles.Add (tr);
	}

}
