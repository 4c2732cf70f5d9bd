/*
 * Emits one particle at each mouse-button-down point, placed 10 units in front of the camera.
 */
using UnityEngine;

public class TapEffect : MonoBehaviour
{
    //タップ時に出るエフェクトのパーティクル

    [SerializeField]
    ParticleSystem tapEffect;

    [SerializeField]
    Camera _camera;
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))//タップ感知
        {
            // ScreenToWorldPoint uses the z as the distance from the camera, so the effect sits at
            // depth 10.
            Vector3 tapPoint = _camera.ScreenToWorldPoint(Input.mousePosition + Vector3.forward * 10f);
            tapEffect.transform.position = tapPoint;
            tapEffect.Emit(1); 
        }
    }
}
