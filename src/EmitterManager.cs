using UnityEngine;

/// <summary>
/// A small pool of spark emitters, played in turn where the character hits the ground.
/// </summary>
public class EmitterManager : Singleton<EmitterManager> {

    public ParticleSystem[] emitters;

    private int m_nextEmitter;

    public void Play(Vector3 point) {
        ParticleSystem emitter = emitters[m_nextEmitter];
        m_nextEmitter = (m_nextEmitter + 1) % emitters.Length;
        emitter.transform.position = point;
        emitter.gameObject.SetActive(true);
        emitter.Play();
    }
}
