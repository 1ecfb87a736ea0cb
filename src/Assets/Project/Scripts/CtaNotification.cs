/*
 * Shows a one-shot call-to-action effect: Activate places the object, starts its sound and
 * particles and reveals the first text, then Update fades the texts for animationTime seconds and
 * hides the object. Activate uses the components cached in Start, so it needs Start to have run
 * first.
 */
using UnityEngine;

public class CtaNotification : MonoBehaviour {
    ParticleSystem _particles;
    AudioSource _audio;

    public float animationTime = 2f;
    public TextMesh[] _textMeshes;
    private bool _activated;
    private float _elapsedTime;

    void Start() {
        _particles = gameObject.GetComponent<ParticleSystem>();
        _audio = gameObject.GetComponent<AudioSource>();
    }

    public void Activate(Vector3 position){
        transform.position = position;
        // Vector3.up * position.y is (0, y, 0), so the object turns to face the vertical axis
        // through the world origin at its own height.
        transform.LookAt(Vector3.up * position.y);
        
        _audio.Play();
        _particles.Play();
        _textMeshes[0].gameObject.SetActive(true);

        _activated = true;
    }

    void Update() {
        if (!_activated) {
            return;
        }

        _elapsedTime += Time.deltaTime;
        // Both lerps below move a fraction Time.deltaTime of the remaining gap each frame, so
        // values ease out rather than finishing on time. For example, at 0.02 s per frame, an
        // alpha of 1 becomes 0.98.
        if (_elapsedTime < animationTime) {
            for (int i = 0; i < _textMeshes.Length; i++) {
                TextMesh textMesh = _textMeshes[i];
                if (i == 0) {
                    // Only the first text mesh drifts toward local (0, 2, 0); the others just
                    // fade.
                    textMesh.transform.localPosition = Vector3.Lerp(textMesh.transform.localPosition, Vector3.up * 2, Time.deltaTime);
                }

                Color newColor = textMesh.color;
                newColor.a = Mathf.Lerp(newColor.a, 0, Time.deltaTime);
                
                textMesh.color = newColor;
            }
        }
        else {
            // Once animationTime has elapsed, the whole object is hidden, and Update stops running
            // while it is inactive.
            gameObject.SetActive(false);
        }
    }
}
